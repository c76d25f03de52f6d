// Stand-in for the Unity engine: serialized fields, the field copy made by Instantiate, and placeholder blanks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serialization
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

		public static readonly Assembly StandIns = typeof(Object).Assembly;

		public static bool IsEngineBase(Type t)
		{
			return t == null || t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
				|| t == typeof(Behaviour) || t == typeof(MonoBehaviour);
		}

		// Base classes first, as the engine writes them.
		public static List<Type> Chain(Type type)
		{
			List<Type> chain = new List<Type>();
			for (Type t = type; !IsEngineBase(t); t = t.BaseType)
				chain.Insert(0, t);
			return chain;
		}

		// Public or [SerializeField], not static, const, readonly or [NonSerialized], of a type the
		// engine can serialize.
		public static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] fields;
			if (cache.TryGetValue(type, out fields))
				return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			foreach (Type t in Chain(type))
				foreach (FieldInfo f in t.GetFields(Declared))
					if (IsSerialized(f))
						list.Add(f);
			fields = list.ToArray();
			cache[type] = fields;
			return fields;
		}

		public static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
				return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
				return false;
			return IsSerializableType(f.FieldType, true);
		}

		public static bool IsSerializableType(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
			if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t))
				return false;
			if (t.IsValueType)
				return t.Assembly == StandIns || t.IsDefined(typeof(SerializableAttribute), false);
			return t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace != "System" && !(t.Namespace ?? "").StartsWith("System.");
		}

		public static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		public static Type ElementType(Type t)
		{
			return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
		}
	}

	// The copy Instantiate makes of a component's fields: the engine's serialized fields for the game's
	// classes; every field but delegates for the stand-ins' own classes (their state lives in them).
	// References to objects inside the copied hierarchy point at the copies.
	internal static class Cloner
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			foreach (Type t in Serialization.Chain(from.GetType()))
			{
				bool standIn = t.Assembly == Serialization.StandIns;
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (f.IsLiteral || f.IsInitOnly && !standIn)
						continue;
					if (standIn ? typeof(Delegate).IsAssignableFrom(f.FieldType) : !Serialization.IsSerialized(f))
						continue;
					f.SetValue(to, Copy(f.GetValue(from), map, 0));
				}
			}
		}

		static object Copy(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
				return null;
			if (value is Object o)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType || depth > 10)
				return value;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (Serialization.IsList(t))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					list.Add(Copy(item, map, depth + 1));
				return list;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && Serialization.IsSerializableType(t, false))
			{
				object copy = Engine.CreateInstance(t);
				foreach (FieldInfo f in Serialization.Fields(t))
					f.SetValue(copy, Copy(f.GetValue(value), map, depth + 1));
				return copy;
			}
			return value;
		}
	}

	// Blank objects standing for art: blank components and children when asked for, null serialized references filled once.
	internal static class Placeholders
	{
		const int MaxFillDepth = 3;

		public static bool CanAdd(Type t)
		{
			return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters
				&& t != typeof(Transform);
		}

		public static GameObject BlankChild(GameObject parent, string name, int fillDepth)
		{
			GameObject go = new GameObject(name, true);
			go.isAsset = false;
			go.isPlaceholder = true;
			go.fillDepth = fillDepth;
			go.layer = parent.layer;
			go.transform.parentTransform = parent.transform;
			parent.transform.children.Add(go.transform);
			return go;
		}

		// A blank engine object of the given type (not a GameObject or component), or null if it has none.
		public static Object BlankAsset(Type t, string name)
		{
			if (t.IsAbstract || t.IsInterface || !typeof(Object).IsAssignableFrom(t))
				return null;
			Object o = Engine.CreateInstance(t) as Object;
			if (o != null)
				o.name = name;
			return o;
		}

		// Fills each null serialized field of a component added to a placeholder, once.
		public static void Fill(Component c)
		{
			if (c.filled)
				return;
			c.filled = true;
			GameObject owner = c.owner;
			bool deep = owner.fillDepth < MaxFillDepth;
			foreach (FieldInfo f in Serialization.Fields(c.GetType()))
			{
				if (f.GetValue(c) != null)
					continue;
				Type t = f.FieldType;
				object blank = null;
				if (t == typeof(string))
					blank = "";
				else if (t.IsArray)
					blank = Array.CreateInstance(t.GetElementType(), 0);
				else if (Serialization.IsList(t))
					blank = Activator.CreateInstance(t);
				else if (!typeof(Object).IsAssignableFrom(t))
				{
					if (!t.IsValueType)
						blank = Engine.CreateInstance(t);
				}
				// A reference hidden from the inspector, or one its own class assigns, is state the code sets
				// at run time, not a reference wired in the scene.
				else if (!deep || f.IsDefined(typeof(HideInInspector), true) || AssignedByOwnCode(f))
					continue;
				else if (t == typeof(GameObject))
					blank = BlankChild(owner, f.Name, owner.fillDepth + 1);
				else if (t == typeof(Transform))
					blank = BlankChild(owner, f.Name, owner.fillDepth + 1).transform;
				else if (typeof(Component).IsAssignableFrom(t))
				{
					FieldInfo single = SingletonField(t);
					Component above = Above(owner, t);
					if (above != null)
						blank = above;
					else if (single != null)
					{
						Object live = single.GetValue(null) as Object;
						blank = live ? live : null;
					}
					else if (CanAdd(t))
						blank = Engine.AddComponent(BlankChild(owner, f.Name, owner.fillDepth + 1), t);
				}
				else
					blank = BlankAsset(t, f.Name);
				if (blank != null)
					f.SetValue(c, blank);
			}
		}

		// A part that refers to a game component its enclosing object carries (a widget back to its view) is
		// wired to that one, as the art is.
		static Component Above(GameObject owner, Type t)
		{
			if (t.Assembly == typeof(Object).Assembly)
				return null;
			for (Transform p = owner.transform.parentTransform; !ReferenceEquals(p, null); p = p.parentTransform)
				foreach (Component c in p.owner.components)
					if (t.IsInstanceOfType(c))
						return c;
			return null;
		}

		static readonly Dictionary<FieldInfo, bool> assigned = new Dictionary<FieldInfo, bool>();

		// Whether a method of the field's class (lambdas included, constructors and their initializers not) stores into it.
		static bool AssignedByOwnCode(FieldInfo f)
		{
			bool found;
			if (assigned.TryGetValue(f, out found))
				return found;
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			var types = new List<Type> { f.DeclaringType };
			types.AddRange(f.DeclaringType.GetNestedTypes(BindingFlags.NonPublic));
			foreach (Type t in types)
				foreach (MethodInfo m in t.GetMethods(all))
				{
					byte[] il = m.GetMethodBody()?.GetILAsByteArray();
					for (int i = 0; il != null && !found && i + 4 < il.Length; i++)
						found = il[i] == 0x7D && BitConverter.ToInt32(il, i + 1) == f.MetadataToken && m.Module == f.Module;
				}
			assigned[f] = found;
			return found;
		}

		// A class that keeps its one live instance in a static field of its own type is not made blank:
		// the field gets the live instance, if there is one.
		static FieldInfo SingletonField(Type t)
		{
			for (Type b = t; !Serialization.IsEngineBase(b); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.FieldType == t)
						return f;
			return null;
		}
	}
}
