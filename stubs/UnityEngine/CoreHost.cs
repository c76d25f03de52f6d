// Stand-in for the Unity engine: Host, not Unity's API but the class the start and the tests drive the engine with.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// Not Unity's API: the one class the start (play/) and the tests drive the engine with — data folder,
	// PlayerPrefs file, seed, scenes, frames on simulated time, and the input a player would give.
	public static class Host
	{
		static readonly List<KeyCode> pendingKeyUps = new List<KeyCode>();

		// The object under the finger during a tap or a drop (the NGUI stand-in's UICamera.hoveredObject).
		public static GameObject TappedObject;

		public static void SetResourcesRoot(string path) { Resources.SetRoot(path); }

		public static void SetPlayerPrefsFile(string path) { PlayerPrefs.SetFile(path); }

		public static void Seed(int seed) { Random.InitState(seed); }

		public static void RegisterScene(int index, Action build) { Engine.scenes[index] = build; }

		// Destroys the scene's objects (but those kept with DontDestroyOnLoad) and runs the scene's builder.
		public static void LoadScene(int index) { SceneManagement.SceneManager.LoadScene(index); }

		// An active scene object by name, searched depth first ("a/b": the first b under the first a).
		public static GameObject Find(string name) { return Engine.FindActive(name); }

		// A blank scene object standing for art that carried components (a component it lacks is added blank when asked for).
		public static GameObject CreatePlaceholder(string name)
		{
			GameObject go = new GameObject(name);
			go.isPlaceholder = true;
			return go;
		}

		// A blank prefab at a Resources path, carrying the given components (art that carried a derived component).
		public static GameObject CreatePrefab(string path, params Type[] components)
		{
			GameObject prefab = new GameObject(System.IO.Path.GetFileName(path), true);
			prefab.isPlaceholder = true;
			foreach (Type t in components)
				prefab.AddComponent(t);
			Resources.Register(path, prefab);
			return prefab;
		}

		// Destroys every object, those kept with DontDestroyOnLoad too, so a new start begins from nothing.
		public static void Reset() { Engine.Reset(); }

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
				Frame(null);
		}

		// Runs frames until s seconds of simulated (unscaled) time have passed.
		public static void RunSeconds(float s)
		{
			RunFrames((int)Math.Ceiling(s / Engine.FrameStep - 1e-4));
		}

		// One frame with the key pressed (GetKeyDown and GetKey true); GetKeyUp comes the next frame.
		public static void Key(KeyCode key)
		{
			Frame(() =>
			{
				Input.keysDown.Add(key);
				Input.keysHeld.Add(key);
			});
			pendingKeyUps.Add(key);
		}

		// Two frames: the touch goes down on the object's screen point, then comes up
		// there. In both, rays hit the object and TappedObject points at it; NGUI's OnPress(true), then
		// OnPress(false) and OnClick, are sent to it as NGUI would, and then released (a button's handler)
		// is called, before the scripts see the touch come up.
		public static void Tap(GameObject go, Action released = null)
		{
			Hold(go, 0f, released);
		}

		// A long press: as Tap, but the touch stays on the object (stationary) for the given simulated seconds
		// before it comes up.
		public static void Hold(GameObject go, float seconds, Action released = null)
		{
			Vector2 p = ScreenPoint(go);
			try
			{
				Frame(() =>
				{
					Touch(p, p, TouchPhase.Began);
					Aim(go, go);
					Messages.Send(go, "OnPress", true, true, SendMessageOptions.DontRequireReceiver);
				});
				for (int i = 1; i < Math.Ceiling(seconds / Engine.FrameStep - 1e-4); i++)
					Frame(() =>
					{
						Touch(p, p, TouchPhase.Stationary);
						Aim(go, go);
					});
				Frame(() =>
				{
					Touch(p, p, TouchPhase.Ended);
					Aim(go, go);
					Messages.Send(go, "OnPress", false, true, SendMessageOptions.DontRequireReceiver);
					Messages.Send(go, "OnClick", null, false, SendMessageOptions.DontRequireReceiver);
					if (released != null)
						released();
				});
			}
			finally
			{
				EndInput();
			}
		}

		// Three frames: the touch goes down on the item, moves to the target and comes up there, where the
		// NGUI stand-in's UIDragDropItem.HostDragTo(target) drops it. Over a scene object the finger is
		// over the UI root (as NGUI sees it) while rays hit the target.
		public static void Drag(GameObject item, GameObject target)
		{
			Vector2 from = ScreenPoint(item), to = ScreenPoint(target);
			GameObject over = HostInput.IsUIObject(target) ? target : (Find("UI Root") ?? target);
			try
			{
				Frame(() =>
				{
					Touch(from, from, TouchPhase.Began);
					Aim(item, item);
				});
				Frame(() =>
				{
					Touch(to, from, TouchPhase.Moved);
					Aim(over, target);
				});
				Frame(() =>
				{
					Touch(to, to, TouchPhase.Ended);
					Aim(over, target);
					DropOn(item, target);
				});
			}
			finally
			{
				EndInput();
			}
		}

		static void DropOn(GameObject item, GameObject target)
		{
			Type type = typeof(Object).Assembly.GetType("UIDragDropItem");
			Component drag = type == null ? null : item.GetComponent(type);
			MethodInfo drop = drag == null ? null : drag.GetType().GetMethod("HostDragTo", new[] { typeof(GameObject) });
			if (drop == null)
			{
				Debug.LogError("Host.Drag: " + item.name + " has no UIDragDropItem to drag");
				return;
			}
			Messages.Call(drop, drag, new object[] { target });
		}

		// Three frames: the touch goes down on a slider (NGUI's UISlider), moves along it and comes up; in the
		// frame it moves, the NGUI stand-in's UISlider.HostSlideTo(value) takes the value where the finger is
		// (the touch stays at the slider's screen point: there is no bar to measure here).
		public static void Slide(GameObject slider, float value)
		{
			Vector2 p = ScreenPoint(slider);
			Type type = typeof(Object).Assembly.GetType("UISlider");
			Component bar = slider.components.Find(c => type.IsInstanceOfType(c) && !c.destroyed);
			try
			{
				Frame(() =>
				{
					Touch(p, p, TouchPhase.Began);
					Aim(slider, slider);
					Messages.Send(slider, "OnPress", true, true, SendMessageOptions.DontRequireReceiver);
				});
				Frame(() =>
				{
					Touch(p, p, TouchPhase.Moved);
					Aim(slider, slider);
					if (bar == null)
						Debug.LogError("Host.Slide: " + slider.name + " has no UISlider to drag");
					else
						Messages.Call(type.GetMethod("HostSlideTo"), bar, new object[] { value });
				});
				Frame(() =>
				{
					Touch(p, p, TouchPhase.Ended);
					Aim(slider, slider);
					Messages.Send(slider, "OnPress", false, true, SendMessageOptions.DontRequireReceiver);
				});
			}
			finally
			{
				EndInput();
			}
		}

		// A touch that goes down at from, moves to to and comes up there (four frames), as for the camera.
		public static void TouchMove(Vector2 from, Vector2 to)
		{
			Vector2 mid = new Vector2((from.x + to.x) / 2f, (from.y + to.y) / 2f);
			try
			{
				Frame(() => Touch(from, from, TouchPhase.Began));
				Frame(() => Touch(mid, from, TouchPhase.Moved));
				Frame(() => Touch(to, mid, TouchPhase.Moved));
				Frame(() => Touch(to, to, TouchPhase.Ended));
			}
			finally
			{
				EndInput();
			}
		}

		// Two fingers about the screen's centre whose spread goes from from to to pixels, a frame per 20 pixels
		// or less (at least two), then lift, as for a pinch: apart zooms in, together zooms out.
		public static void Pinch(float from, float to)
		{
			Vector2 c = new Vector2(Screen.width / 2f, Screen.height / 2f);
			int steps = Math.Max(2, (int)Math.Ceiling(Math.Abs(to - from) / 20f));
			var frames = new List<(float, TouchPhase)> { (from, TouchPhase.Began) };
			for (int i = 1; i <= steps; i++)
				frames.Add((from + (to - from) * i / steps, TouchPhase.Moved));
			frames.Add((to, TouchPhase.Ended));
			try
			{
				foreach (var (spread, phase) in frames)
					Frame(() => Input.touchList = new[]
					{
						new UnityEngine.Touch { fingerId = 0, position = new Vector2(c.x - spread / 2f, c.y), phase = phase, tapCount = 1 },
						new UnityEngine.Touch { fingerId = 1, position = new Vector2(c.x + spread / 2f, c.y), phase = phase, tapCount = 1 }
					});
			}
			finally
			{
				EndInput();
			}
		}

		// Sends OnApplicationPause(paused) to every active component that has it.
		public static void Pause(bool paused)
		{
			Engine.Broadcast(false, paused);
		}

		// Sends OnApplicationQuit and writes PlayerPrefs out.
		public static void Quit()
		{
			Engine.Broadcast(true, false);
			PlayerPrefs.Flush();
		}

		// ---- input plumbing ----

		static void Frame(Action input)
		{
			Engine.Frame(() =>
			{
				Input.Clear();
				foreach (KeyCode k in pendingKeyUps)
					Input.keysUp.Add(k);
				pendingKeyUps.Clear();
				if (input != null)
					input();
			});
		}

		static void Touch(Vector2 at, Vector2 previous, TouchPhase phase)
		{
			Input.touchList = new[]
			{
				new UnityEngine.Touch
				{
					fingerId = 0,
					position = at,
					deltaPosition = new Vector2(at.x - previous.x, at.y - previous.y),
					phase = phase,
					tapCount = 1
				}
			};
		}

		static void Aim(GameObject hovered, GameObject rayTarget)
		{
			TappedObject = hovered;
			HostInput.rayTarget = rayTarget;
		}

		static void EndInput()
		{
			TappedObject = null;
			HostInput.rayTarget = null;
			Input.Clear();
		}

		// Where an object shows on screen, through the camera that draws it; never the screen's origin
		// (the game reads (0,0) as no touch).
		static Vector2 ScreenPoint(GameObject go)
		{
			Camera cam = Camera.For(go);
			Vector3 p = cam != null ? cam.WorldToScreenPoint(go.transform.position) : new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
			if (p.x == 0f && p.y == 0f)
				p = new Vector3(1f, 1f, 0f);
			return new Vector2(p.x, p.y);
		}
	}

	internal static class HostInput
	{
		// The object rays hit this frame (the one being tapped or dropped on).
		public static GameObject rayTarget;

		// Part of the NGUI interface: on the UI layer (5), or under the UI root or a UI panel.
		public static bool IsUIObject(GameObject go)
		{
			if (ReferenceEquals(go, null))
				return false;
			for (Transform t = go.transform; !ReferenceEquals(t, null); t = t.parentTransform)
			{
				GameObject g = t.owner;
				if (g.layer == 5 || g.name == "UI Root")
					return true;
				foreach (Component c in g.components)
				{
					string n = c.GetType().Name;
					if (n == "UIRoot" || n == "UIPanel")
						return true;
				}
			}
			return false;
		}
	}
}
