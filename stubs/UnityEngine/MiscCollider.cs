// Stand-in for the Unity engine: Collider and BoxCollider (an enabled flag; no physics shapes).
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
	}
}
