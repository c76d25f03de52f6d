// Stand-in for the Unity engine: Object, the base of every engine object (lifetime, ==null after Destroy, Instantiate).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceId;

		internal bool destroyed;
		internal bool destroyPending;
		int instanceId;
		string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID()
		{
			if (instanceId == 0)
				instanceId = ++nextInstanceId;
			return instanceId;
		}

		public override string ToString()
		{
			return (destroyed ? "null" : name) + " (" + GetType().FullName + ")";
		}

		internal Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.instanceId = 0;
			copy.destroyed = false;
			copy.destroyPending = false;
			return copy;
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override bool Equals(object other)
		{
			if (other is Object o)
				return this == o;
			return other == null && IsNull(this);
		}

		public override int GetHashCode()
		{
			return GetInstanceID();
		}

		// Instantiate: a GameObject (or a component's GameObject) is copied with its children and
		// components, references inside the copy pointing at the copies; any other object is copied
		// field by field.
		public static Object Instantiate(Object original)
		{
			return Engine.Instantiate(original, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Engine.Instantiate(original, parent);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Engine.Instantiate(original, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Engine.Instantiate(original, parent);
		}

		// Destroyed at the end of the current frame.
		public static void Destroy(Object obj)
		{
			Engine.ScheduleDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		/// <summary>
		/// The flag is ignored here; Unity refuses to destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			Engine.DestroyNow(obj);
		}

		[Obsolete("use Object.Destroy instead.")]
		public static void DestroyObject(Object obj)
		{
			Engine.ScheduleDestroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (ReferenceEquals(go, null) && target is Component c)
				go = c.owner;
			if (ReferenceEquals(go, null))
				return;
			// Here a child object, or a component on one, marks its whole root as kept; Unity
			// keeps only root objects and just warns for others.
			go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		/// <summary>
		/// Only active components are searched here, so asking for a GameObject or another
		/// non-component type finds nothing, unlike Unity.
		/// </summary>
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (Component c in Engine.ActiveComponents())
				if (c is T t)
					return t;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Component c in Engine.ActiveComponents())
				if (c is T t)
					list.Add(t);
			return list.ToArray();
		}
	}
}
