// Stand-in for NGUI: EventDelegate.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A call to make later: either a parameterless callback, or a method of a behaviour named by a
/// string and found by reflection, with the arguments the inspector set. Two delegates for the same
/// call are equal. A prefab's copy keeps the named call and its arguments, aimed at the copies.
/// </summary>
[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    /// <summary>
    /// An argument the inspector set: the object passed for one of the method's parameters.
    /// </summary>
    [Serializable]
    public class Parameter
    {
        public UnityEngine.Object obj;
    }

    readonly Callback callback;
    [SerializeField] MonoBehaviour target;
    [SerializeField] string methodName;
    public Parameter[] parameters = new Parameter[0];

    public EventDelegate(Callback call)
    {
        callback = call;
        // A behaviour's method keeps its name too, so it equals the same call named.
        target = call.Target as MonoBehaviour;
        methodName = target != null ? call.Method.Name : null;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    /// <summary>
    /// Makes the call; false when there is nothing to call (no callback, a destroyed target or no
    /// such method).
    /// </summary>
    public bool Execute()
    {
        if (callback != null)
        {
            callback();
            return true;
        }
        if (target == null || string.IsNullOrEmpty(methodName))
        {
            return false;
        }
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (System.Type type = target.GetType(); type != null; type = type.BaseType)
        {
            foreach (MethodInfo method in type.GetMethods(flags))
            {
                if (method.Name == methodName)
                {
                    // Parameters the inspector left unset are passed as their type's default.
                    ParameterInfo[] pars = method.GetParameters();
                    object[] args = new object[pars.Length];
                    for (int i = 0; i < pars.Length; i++)
                        args[i] = i < parameters.Length && parameters[i].obj != null ? parameters[i].obj
                            : pars[i].ParameterType.IsValueType ? Activator.CreateInstance(pars[i].ParameterType) : null;
                    method.Invoke(target, args);
                    return true;
                }
            }
        }
        Debug.LogWarning("EventDelegate: " + target.GetType().Name + " has no method " + methodName);
        return false;
    }

    /// <summary>
    /// Runs every delegate of the list. The list may change while it runs (a callback may clear it
    /// or add to it); the delegates it held at the start are the ones run.
    /// </summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (EventDelegate del in list.ToArray())
        {
            if (del != null)
            {
                del.Execute();
            }
        }
    }

    public override bool Equals(object obj)
    {
        EventDelegate other = obj as EventDelegate;
        if (other == null)
        {
            return false;
        }
        if (target == null && other.target == null)
        {
            return Equals(callback, other.callback);
        }
        return ReferenceEquals(target, other.target) && methodName == other.methodName;
    }

    public override int GetHashCode()
    {
        if (target == null && callback != null)
        {
            return callback.GetHashCode();
        }
        return methodName != null ? methodName.GetHashCode() : 0;
    }
}
