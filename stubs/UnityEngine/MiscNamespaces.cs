// Stand-in for the Unity engine: the UnityEngine.UI and UnityEngine.Rendering.PostProcessing namespaces, named in `using` lines only.
namespace UnityEngine.UI
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace UnityEngine.Rendering.PostProcessing
{
	internal static class NamespacePlaceholder
	{
	}
}
