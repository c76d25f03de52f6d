// Stand-in for the Unity engine: the messages (Awake, Update, OnEnable...) found by name on each component type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// The engine messages one component type declares (private ones too), looked up once per type.
	internal sealed class MessageSet
	{
		public MethodInfo Awake, Start, Update, LateUpdate, FixedUpdate, OnEnable, OnDisable, OnDestroy;
		public MethodInfo OnApplicationPause, OnApplicationQuit;
	}

	internal static class Messages
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<Type, MessageSet> sets = new Dictionary<Type, MessageSet>();
		static readonly Dictionary<(Type, string, bool), MethodInfo> sendCache = new Dictionary<(Type, string, bool), MethodInfo>();
		static readonly Dictionary<(Type, string), MethodInfo> invokeCache = new Dictionary<(Type, string), MethodInfo>();

		static bool IsEngineBase(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
		}

		// The most derived method of that name, searched up the type's bases, private ones included.
		static IEnumerable<MethodInfo> Named(Type type, string name)
		{
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Declared))
					if (m.Name == name && !m.IsGenericMethodDefinition)
						yield return m;
		}

		static MethodInfo Find(Type type, string name, int paramCount)
		{
			foreach (MethodInfo m in Named(type, name))
				if (m.GetParameters().Length == paramCount)
					return m;
			return null;
		}

		public static MessageSet For(Type type)
		{
			MessageSet s;
			if (sets.TryGetValue(type, out s))
				return s;
			s = new MessageSet
			{
				Awake = Find(type, "Awake", 0),
				Start = Find(type, "Start", 0),
				Update = Find(type, "Update", 0),
				LateUpdate = Find(type, "LateUpdate", 0),
				FixedUpdate = Find(type, "FixedUpdate", 0),
				OnEnable = Find(type, "OnEnable", 0),
				OnDisable = Find(type, "OnDisable", 0),
				OnDestroy = Find(type, "OnDestroy", 0),
				OnApplicationPause = Find(type, "OnApplicationPause", 1) ?? Find(type, "OnApplicationPause", 0),
				OnApplicationQuit = Find(type, "OnApplicationQuit", 0),
			};
			sets[type] = s;
			return s;
		}

		// Calls a method; an exception is logged and the caller goes on, as the engine does.
		public static object Call(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		// Calls an engine message; Start may be a coroutine.
		public static void Run(Component c, MethodInfo m)
		{
			if (m == null)
				return;
			object result = Call(m, c, null);
			if (result is IEnumerator routine && c is MonoBehaviour mb)
				Scheduler.Start(mb, routine, null);
		}

		public static MethodInfo FindInvokeMethod(Type type, string name)
		{
			MethodInfo m;
			if (!invokeCache.TryGetValue((type, name), out m))
			{
				m = Find(type, name, 0);
				invokeCache[(type, name)] = m;
			}
			return m;
		}

		public static MethodInfo FindCoroutineMethod(Type type, string name)
		{
			foreach (MethodInfo m in Named(type, name))
				if (typeof(IEnumerator).IsAssignableFrom(m.ReturnType) && m.GetParameters().Length <= 1)
					return m;
			return null;
		}

		// The receiver of a SendMessage: with a value, a one-parameter method if there is one, else a
		// method without parameters; without a value, the other way round.
		static MethodInfo FindReceiver(Type type, string name, bool hasValue)
		{
			MethodInfo m;
			if (sendCache.TryGetValue((type, name, hasValue), out m))
				return m;
			m = hasValue ? (Find(type, name, 1) ?? Find(type, name, 0)) : (Find(type, name, 0) ?? Find(type, name, 1));
			sendCache[(type, name, hasValue)] = m;
			return m;
		}

		public static bool Send(GameObject go, string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			if (!go.activeInHierarchy)
				return false;
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed || c is Transform)
					continue;
				MethodInfo m = FindReceiver(c.GetType(), methodName, hasValue);
				if (m == null)
					continue;
				received = true;
				object[] args = null;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1)
				{
					object arg = value;
					if (arg == null && ps[0].ParameterType.IsValueType)
						arg = Activator.CreateInstance(ps[0].ParameterType);
					args = new object[] { arg };
				}
				Call(m, c, args);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			return received;
		}
	}
}
