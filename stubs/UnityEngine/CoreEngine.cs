// Stand-in for the Unity engine: the scene (its root objects), the life of components, Destroy and the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Engine
	{
		/// <summary>
		/// Each Frame call moves simulated time on by this fixed 0.02 seconds; in Unity a frame's
		/// delta time is the real time it took.
		/// </summary>
		public const float FrameStep = 0.02f;

		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<Component> pendingStart = new List<Component>();
		static readonly List<Component> updaters = new List<Component>();
		static readonly List<Component> lateUpdaters = new List<Component>();
		static readonly List<Component> fixedUpdaters = new List<Component>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static int deadInLists;

		public static bool inFrame;
		public static int pendingScene = -1;
		public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();

		// Removes by reference (a destroyed object equals null, and so every other destroyed one).
		public static void RemoveRef<T>(List<T> list, T item) where T : class
		{
			int i = list.FindIndex(x => ReferenceEquals(x, item));
			if (i >= 0)
				list.RemoveAt(i);
		}

		// ---- the scene ----

		public static void AddRoot(GameObject go)
		{
			if (!go.isAsset && !go.destroyed)
				roots.Add(go);
		}

		public static void RemoveRoot(GameObject go)
		{
			RemoveRef(roots, go);
		}

		// The object and all its children, parents first.
		public static List<GameObject> Subtree(GameObject go)
		{
			List<GameObject> list = new List<GameObject>();
			CollectSubtree(go.transform, list);
			return list;
		}

		static void CollectSubtree(Transform t, List<GameObject> list)
		{
			list.Add(t.owner);
			foreach (Transform child in t.children)
				CollectSubtree(child, list);
		}

		public static IEnumerable<Component> ActiveComponents()
		{
			foreach (GameObject root in roots.ToArray())
				foreach (GameObject go in Subtree(root))
					if (go.activeInHierarchy)
						foreach (Component c in go.components.ToArray())
							if (!c.destroyed)
								yield return c;
		}

		// "a/b" names the first active b under the first active a.
		public static GameObject FindActive(string name)
		{
			string[] parts = name.Split('/');
			foreach (GameObject root in roots.ToArray())
			{
				GameObject found = FindActive(root, parts[0]);
				for (int i = 1; found != null && i < parts.Length; i++)
					found = found.transform.children.Select(c => FindActive(c.owner, parts[i])).FirstOrDefault(g => g != null);
				if (found != null)
					return found;
			}
			return null;
		}

		static GameObject FindActive(GameObject go, string name)
		{
			if (!go.activeSelf || go.destroyed)
				return null;
			if (go.name == name)
				return go;
			foreach (Transform child in go.transform.children)
			{
				GameObject found = FindActive(child.owner, name);
				if (found != null)
					return found;
			}
			return null;
		}

		// ---- components ----

		public static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
			{
				Debug.LogError("AddComponent: cannot add " + type);
				return null;
			}
			Component c = (Component)CreateInstance(type);
			c.owner = go;
			go.components.Add(c);
			if (go.isPlaceholder)
				Placeholders.Fill(c);
			if (go.activeInHierarchy)
				Wake(c);
			return c;
		}

		public static object CreateInstance(Type type)
		{
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				return RuntimeHelpers.GetUninitializedObject(type);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return RuntimeHelpers.GetUninitializedObject(type);
			}
		}

		// Awake the first time the component is in an active object, then OnEnable when enabled.
		static void Wake(Component c)
		{
			if (c.destroyed || c is Transform || !c.owner.activeInHierarchy)
				return;
			if (!c.awoken)
			{
				c.awoken = true;
				MessageSet m = Messages.For(c.GetType());
				c.messages = m;
				if (m.Update != null) updaters.Add(c);
				if (m.LateUpdate != null) lateUpdaters.Add(c);
				if (m.FixedUpdate != null) fixedUpdaters.Add(c);
				pendingStart.Add(c);
				Messages.Run(c, m.Awake);
			}
			if (!c.destroyed && c.IsEnabledFlag && !c.enabledState && c.owner.activeInHierarchy)
			{
				c.enabledState = true;
				Messages.Run(c, c.messages.OnEnable);
			}
		}

		static void Sleep(Component c)
		{
			if (!c.enabledState)
				return;
			c.enabledState = false;
			Messages.Run(c, c.messages.OnDisable);
		}

		public static void EnabledChanged(Behaviour b)
		{
			if (b.destroyed || ReferenceEquals(b.owner, null) || !b.owner.activeInHierarchy)
				return;
			if (b.IsEnabledFlag)
				Wake(b);
			else
				Sleep(b);
		}

		public static void ActivationChanged(GameObject go, bool active)
		{
			foreach (GameObject g in Subtree(go))
			{
				if (active)
				{
					if (!g.activeInHierarchy)
						continue;
					foreach (Component c in g.components.ToArray())
						Wake(c);
				}
				else
				{
					foreach (Component c in g.components.ToArray())
					{
						Sleep(c);
						if (c is MonoBehaviour mb)
							Scheduler.StopAll(mb);
					}
				}
			}
		}

		// ---- Destroy ----

		public static void ScheduleDestroy(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed || obj.destroyPending)
				return;
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
				return;
			}
			obj.destroyPending = true;
			destroyQueue.Add(obj);
		}

		public static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed)
				return;
			if (obj is GameObject go)
				DestroyGameObject(go);
			else if (obj is Component c)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the transform component is not allowed.");
					return;
				}
				DestroyComponent(c);
				if (!ReferenceEquals(c.owner, null))
					RemoveRef(c.owner.components, c);
			}
			else
				obj.destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			List<GameObject> all = Subtree(go);
			foreach (GameObject g in all)
				foreach (Component c in g.components.ToArray())
					if (c.enabledState)
						Sleep(c);
			foreach (GameObject g in all)
				foreach (Component c in g.components.ToArray())
					DestroyComponent(c);
			Transform t = go.transform;
			if (ReferenceEquals(t.parentTransform, null))
				RemoveRef(roots, go);
			else
				RemoveRef(t.parentTransform.children, t);
			foreach (GameObject g in all)
				g.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed)
				return;
			Sleep(c);
			if (c.awoken && c.messages != null)
				Messages.Run(c, c.messages.OnDestroy);
			c.destroyed = true;
			if (c is MonoBehaviour mb)
			{
				Scheduler.StopAll(mb);
				Scheduler.CancelInvoke(mb, null);
			}
			if (c.awoken)
				deadInLists++;
		}

		static void FlushDestroyQueue()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] batch = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in batch)
				{
					o.destroyPending = false;
					DestroyNow(o);
				}
			}
		}

		// ---- scenes ----

		// Every object goes, those kept with DontDestroyOnLoad too: a fresh start for the host.
		public static void Reset()
		{
			foreach (GameObject root in roots.ToArray())
				DestroyNow(root);
			FlushDestroyQueue();
		}

		public static void LoadScene(int index)
		{
			Action build;
			if (!scenes.TryGetValue(index, out build))
			{
				Debug.LogError("Scene " + index + " couldn't be loaded: no scene is registered for it.");
				return;
			}
			foreach (GameObject root in roots.ToArray())
				if (!root.dontDestroyOnLoad)
					DestroyNow(root);
			FlushDestroyQueue();
			// The scene is whatever the action registered for this index builds; Unity loads a
			// scene saved in the build settings.
			build();
		}

		// ---- the frame ----

		static void Compact(List<Component> list)
		{
			list.RemoveAll(c => c.destroyed);
		}

		static void Each(List<Component> list, Func<MessageSet, MethodInfo> pick)
		{
			foreach (Component c in list.ToArray())
				if (!c.destroyed && c.started && c.enabledState)
					Messages.Run(c, pick(c.messages));
		}

		public static void Frame(Action beforeScripts)
		{
			if (inFrame)
				throw new InvalidOperationException("A frame is already running.");
			inFrame = true;
			try
			{
				Time.Advance(FrameStep);
				if (beforeScripts != null)
					beforeScripts();

				// Start, just before a component's first update.
				Component[] batch = pendingStart.ToArray();
				pendingStart.Clear();
				List<Component> waiting = new List<Component>();
				foreach (Component c in batch)
				{
					if (c.destroyed)
						continue;
					if (!c.enabledState)
					{
						waiting.Add(c);
						continue;
					}
					c.started = true;
					Messages.Run(c, c.messages.Start);
				}
				pendingStart.InsertRange(0, waiting);

				Time.BeginFixed();
				while (Time.NextFixedStep())
					Each(fixedUpdaters, m => m.FixedUpdate);
				Time.EndFixed();

				Each(updaters, m => m.Update);
				Scheduler.RunInvokes();
				Scheduler.ResumeCoroutines(false);
				Each(lateUpdaters, m => m.LateUpdate);
				// End-of-frame coroutines resume right after LateUpdate, with no rendering in
				// between; Unity resumes them after the frame has rendered.
				Scheduler.ResumeCoroutines(true);

				FlushDestroyQueue();
				if (deadInLists > 200)
				{
					Compact(updaters);
					Compact(lateUpdaters);
					Compact(fixedUpdaters);
					pendingStart.RemoveAll(c => c.destroyed);
					deadInLists = 0;
				}
				if (pendingScene >= 0)
				{
					int index = pendingScene;
					pendingScene = -1;
					LoadScene(index);
				}
				PlayerPrefs.Flush();
			}
			finally
			{
				inFrame = false;
			}
		}

		// Sends OnApplicationPause / OnApplicationQuit to every active component that declares it.
		public static void Broadcast(bool quit, bool paused)
		{
			foreach (Component c in ActiveComponents())
			{
				if (c is Transform)
					continue;
				MessageSet m = c.messages ?? Messages.For(c.GetType());
				MethodInfo method = quit ? m.OnApplicationQuit : m.OnApplicationPause;
				if (method == null)
					continue;
				Messages.Call(method, c, method.GetParameters().Length == 1 ? new object[] { paused } : null);
			}
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original, Transform parent)
		{
			if (ReferenceEquals(original, null) || original.destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if (original is Component comp)
				source = comp.owner;
			if (ReferenceEquals(source, null))
			{
				Object copy = original.CloneAsset();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(source, map);
			root.name = source.name + "(Clone)";
			root.fillDepth = 0; // a copy is a new object of its own: its blanks fill as deep as a scene object's
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component from && !(from is Transform))
					Cloner.CopyFields(from, (Component)pair.Value, map);

			root.transform.parentTransform = parent;
			if (ReferenceEquals(parent, null))
				AddRoot(root);
			else
				parent.children.Add(root.transform);
			if (root.activeInHierarchy)
				ActivationChanged(root, true);

			Object result;
			map.TryGetValue(original, out result);
			return result;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name, true);
			dst.isAsset = false;
			dst.activeSelfFlag = src.activeSelfFlag;
			dst.layer = src.layer;
			dst.tag = src.tag;
			dst.isPlaceholder = src.isPlaceholder;
			dst.fillDepth = src.fillDepth;
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component copy = (Component)CreateInstance(c.GetType());
				copy.owner = dst;
				copy.filled = true;
				if (c is Behaviour b)
					((Behaviour)copy).SetEnabledSilently(b.enabled);
				dst.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.children)
			{
				if (child.destroyed)
					continue;
				GameObject childCopy = CloneTree(child.owner, map);
				childCopy.transform.parentTransform = dst.transform;
				dst.transform.children.Add(childCopy.transform);
			}
			return dst;
		}
	}
}
