// Stand-in for the Unity engine: Physics.Raycast and RaycastHit.
using System;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Transform transform { get; set; }
		public float distance { get; set; }
	}

	// There is no geometry: a ray hits only the object the host is tapping this frame (a UI object only for
	// rays from the UI camera, a scene object for the others).
	public static class Physics
	{
		public static bool Raycast(Ray ray) { return Raycast(ray, out _, float.PositiveInfinity); }
		public static bool Raycast(Ray ray, float maxDistance) { return Raycast(ray, out _, maxDistance); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(ray, out hitInfo, maxDistance); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			GameObject target = HostInput.rayTarget;
			if (!target || !target.activeInHierarchy)
				return false;
			if (HostInput.IsUIObject(target) != Camera.IsUIRay(ray))
				return false;
			// An object whose colliders are all turned off is not hit (one with none stands for art that had one).
			bool hasCollider = false, enabled = false;
			foreach (Component c in target.components)
				if (c is Collider col && !c.destroyed)
				{
					hasCollider = true;
					enabled |= col.enabled;
				}
			if (hasCollider && !enabled)
				return false;
			hitInfo.transform = target.transform;
			hitInfo.point = target.transform.position;
			hitInfo.distance = Vector3.Distance(ray.origin, hitInfo.point);
			return true;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, float.PositiveInfinity);
		}
	}
}
