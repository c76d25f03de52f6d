// Stand-in for the Unity engine: Gizmos and GUI (editor and immediate-mode drawing; nothing is shown here).
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}

	public static class GUI
	{
		// No immediate-mode GUI here, so no button is ever pressed.
		public static bool Button(Rect position, string text)
		{
			return false;
		}
	}
}
