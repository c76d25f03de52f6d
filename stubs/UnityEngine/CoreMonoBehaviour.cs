// Stand-in for the Unity engine: MonoBehaviour (coroutines, Invoke by name).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Scheduler.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.FindCoroutineMethod(GetType(), methodName);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
				return null;
			}
			object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
			IEnumerator routine = (IEnumerator)Messages.Call(m, this, args);
			if (routine == null)
				return null;
			return Scheduler.Start(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine) { Scheduler.Stop(this, routine); }
		public void StopCoroutine(Coroutine routine) { Scheduler.Stop(this, routine); }
		public void StopCoroutine(string methodName) { Scheduler.Stop(this, methodName); }

		public void Invoke(string methodName, float time) { Scheduler.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Scheduler.AddInvoke(this, methodName, time, repeatRate); }
		/// <summary>
		/// Unity's IsInvoking and StopAllCoroutines have no counterpart in this stub.
		/// </summary>
		public void CancelInvoke() { Scheduler.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }
	}
}
