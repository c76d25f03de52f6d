// Stand-in for the Unity engine: GameObject (components, activation, messages by name).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool isAsset;              // loaded from Resources (a prefab): not in the scene, never active
		internal bool dontDestroyOnLoad;
		internal int fillDepth;             // how many placeholder fills deep this blank object was made

		// A blank object standing for art that carried components: a component it lacks is added blank when asked for.
		public bool isPlaceholder;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			Transform t = new Transform();
			t.owner = this;
			components.Add(t);
			transform = t;
			if (!asset)
				Engine.AddRoot(this);
		}

		public Transform transform { get; private set; }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return activeSelfFlag; } }

		// Active itself and through all its parents, not counting whether it is in the scene.
		internal bool ActiveChain
		{
			get
			{
				for (Transform t = transform; !ReferenceEquals(t, null); t = t.parentTransform)
					if (!t.owner.activeSelfFlag)
						return false;
				return true;
			}
		}

		internal bool InScene { get { return !transform.root.gameObject.isAsset; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed)
					return false;
				Transform t = transform;
				while (true)
				{
					if (!t.owner.activeSelfFlag)
						return false;
					if (ReferenceEquals(t.parentTransform, null))
						return !t.owner.isAsset;
					t = t.parentTransform;
				}
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value)
				return;
			bool before = activeInHierarchy;
			activeSelfFlag = value;
			bool after = activeInHierarchy;
			if (before != after)
				Engine.ActivationChanged(this, after);
		}

		public static GameObject Find(string name)
		{
			return Engine.FindActive(name);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)Engine.AddComponent(this, typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponent(this, componentType);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			// On a placeholder the missing component is added and returned, so Awake and OnEnable
			// can run inside this lookup; Unity's GetComponent never adds and gives null when none
			// is found.
			if (isPlaceholder && Placeholders.CanAdd(type))
				return Engine.AddComponent(this, type);
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T found = FindInChildren<T>(this, includeInactive);
			// Here too a placeholder gets the missing component added on itself, not on a child;
			// Unity's lookup never adds one.
			if (found == null && isPlaceholder && Placeholders.CanAdd(typeof(T)))
				return (T)(object)Engine.AddComponent(this, typeof(T));
			return found;
		}

		static T FindInChildren<T>(GameObject go, bool includeInactive)
		{
			if (!includeInactive && !go.ActiveChain)
				return default(T);
			foreach (Component c in go.components)
				if (c is T t && !c.destroyed)
					return t;
			foreach (Transform child in go.transform.children)
			{
				T found = FindInChildren<T>(child.owner, includeInactive);
				if (found != null)
					return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			if (includeInactive || ActiveChain)
				CollectInChildren(this, includeInactive, list);
			return list.ToArray();
		}

		static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
		{
			foreach (Component c in go.components)
				if (c is T t && !c.destroyed)
					list.Add(t);
			foreach (Transform child in go.transform.children)
				if (includeInactive || child.owner.activeSelfFlag)
					CollectInChildren(child.owner, includeInactive, list);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; !ReferenceEquals(t, null); t = t.parentTransform)
			{
				if (!t.owner.ActiveChain)
					continue;
				foreach (Component c in t.owner.components)
					if (c is T found && !c.destroyed)
						return found;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Send(this, methodName, value, true, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null, false, options); }
	}
}
