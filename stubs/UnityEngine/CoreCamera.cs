// Stand-in for the Unity engine: Camera.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Holds its settings. Screen and world points map straight through (no perspective): one world unit
	// is Screen.height / (2 * orthographicSize) pixels around the camera's position.
	public class Camera : Behaviour
	{
		static readonly List<Camera> all = new List<Camera>();
		static readonly List<KeyValuePair<Ray, bool>> recentRays = new List<KeyValuePair<Ray, bool>>();

		public float depth;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public float orthographicSize = 5f;

		public Camera()
		{
			all.Add(this);
		}

		// The enabled camera tagged MainCamera; failing that, the first enabled camera not drawing the UI.
		public static Camera main
		{
			get
			{
				all.RemoveAll(c => c.destroyed);
				Camera fallback = null;
				foreach (Camera c in all)
				{
					if (ReferenceEquals(c.owner, null) || !c.isActiveAndEnabled)
						continue;
					if (c.owner.tag == "MainCamera")
						return c;
					if (fallback == null && !c.DrawsUI)
						fallback = c;
				}
				return fallback;
			}
		}

		float PixelsPerUnit
		{
			get { return orthographicSize > 0f ? Screen.height / (2f * orthographicSize) : 1f; }
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 cam = transform.position;
			float ppu = PixelsPerUnit;
			return new Vector3((position.x - cam.x) * ppu + Screen.width / 2f, (position.y - cam.y) * ppu + Screen.height / 2f, position.z - cam.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 cam = transform.position;
			float ppu = PixelsPerUnit;
			return new Vector3((position.x - Screen.width / 2f) / ppu + cam.x, (position.y - Screen.height / 2f) / ppu + cam.y, position.z + cam.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Ray ray = new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), Vector3.forward);
			recentRays.Add(new KeyValuePair<Ray, bool>(ray, DrawsUI));
			if (recentRays.Count > 16)
				recentRays.RemoveAt(0);
			return ray;
		}

		// A camera carrying NGUI's UICamera, or one in the UI hierarchy.
		bool DrawsUI
		{
			get
			{
				if (ReferenceEquals(owner, null))
					return false;
				foreach (Component c in owner.components)
					if (c.GetType().Name == "UICamera")
						return true;
				return HostInput.IsUIObject(owner);
			}
		}

		// Whether a ray came from a camera drawing the UI (rays made elsewhere count as scene rays).
		internal static bool IsUIRay(Ray ray)
		{
			for (int i = recentRays.Count - 1; i >= 0; i--)
			{
				Ray r = recentRays[i].Key;
				if (r.origin == ray.origin && r.direction == ray.direction)
					return recentRays[i].Value;
			}
			return false;
		}

		// The camera that draws an object: the UI camera for UI objects, else the main camera.
		internal static Camera For(GameObject go)
		{
			bool ui = HostInput.IsUIObject(go);
			if (!ui)
				return main;
			foreach (Camera c in all)
				if (!c.destroyed && !ReferenceEquals(c.owner, null) && c.isActiveAndEnabled && c.DrawsUI)
					return c;
			return null;
		}
	}
}
