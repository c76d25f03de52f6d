// Stand-in for the Unity engine: coroutines, their yield instructions, and Invoke by name, on simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { NextFrame, Seconds, EndOfFrame, Other }

		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal Wait wait;
		internal int resumeFrame;
		internal float resumeTime;
		internal Coroutine other;

		internal Coroutine() { }
	}

	internal static class Scheduler
	{
		sealed class Invocation
		{
			public MonoBehaviour owner;
			public string name;
			public MethodInfo method;
			public float due;
			public float rate;
			public int createdFrame;
			public bool cancelled;
		}

		const float Epsilon = 1e-5f;

		static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly List<Invocation> invocations = new List<Invocation>();
		static bool inEndOfFrame;

		// ---- coroutines ----

		public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (owner.destroyed || ReferenceEquals(owner.owner, null) || !owner.owner.activeInHierarchy)
			{
				string who = ReferenceEquals(owner.owner, null) ? owner.GetType().Name : owner.owner.name;
				Debug.LogError("Coroutine couldn't be started because the the game object '" + who + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, root = routine, methodName = methodName };
			co.stack.Push(routine);
			running.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.done = true;
					return;
				}
				if (co.done)
					return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0)
					{
						co.done = true;
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					co.stack.Push(nested);
					continue;
				}
				if (y is WaitForSeconds w)
				{
					co.wait = Coroutine.Wait.Seconds;
					co.resumeTime = Time.time + w.seconds;
					co.resumeFrame = Time.frameCount + 1;
				}
				else if (y is WaitForEndOfFrame)
				{
					co.wait = Coroutine.Wait.EndOfFrame;
					co.resumeFrame = inEndOfFrame || !Engine.inFrame ? Time.frameCount + 1 : Time.frameCount;
				}
				else if (y is Coroutine other && !other.done)
				{
					co.wait = Coroutine.Wait.Other;
					co.other = other;
					co.resumeFrame = Time.frameCount + 1;
				}
				else
				{
					// Any other yielded value, null included, resumes on the next frame here;
					// Unity waits on some such values, such as an AsyncOperation until it
					// finishes.
					co.wait = Coroutine.Wait.NextFrame;
					co.resumeFrame = Time.frameCount + 1;
				}
				return;
			}
		}

		// After Update (endOfFrame false) and after LateUpdate (endOfFrame true).
		public static void ResumeCoroutines(bool endOfFrame)
		{
			inEndOfFrame = endOfFrame;
			try
			{
				foreach (Coroutine co in running.ToArray())
				{
					if (co.done)
						continue;
					if (co.owner.destroyed)
					{
						co.done = true;
						continue;
					}
					if (Time.frameCount < co.resumeFrame)
						continue;
					bool ready;
					switch (co.wait)
					{
						case Coroutine.Wait.Seconds: ready = !endOfFrame && Time.time + Epsilon >= co.resumeTime; break;
						case Coroutine.Wait.EndOfFrame: ready = endOfFrame; break;
						case Coroutine.Wait.Other: ready = !endOfFrame && co.other.done; break;
						default: ready = !endOfFrame; break;
					}
					if (ready)
						Step(co);
				}
				running.RemoveAll(c => c.done);
			}
			finally
			{
				inEndOfFrame = false;
			}
		}

		public static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in running)
				if (ReferenceEquals(co.owner, owner) && ReferenceEquals(co.root, routine))
					co.done = true;
		}

		public static void Stop(MonoBehaviour owner, Coroutine routine)
		{
			if (routine != null && ReferenceEquals(routine.owner, owner))
				routine.done = true;
		}

		public static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in running)
				if (ReferenceEquals(co.owner, owner) && co.methodName == methodName)
					co.done = true;
		}

		public static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in running)
				if (ReferenceEquals(co.owner, owner))
					co.done = true;
		}

		// ---- Invoke ----

		public static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
		{
			MethodInfo m = Messages.FindInvokeMethod(owner.GetType(), name);
			if (m == null)
			{
				Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
				return;
			}
			if (rate == 0f || (rate > 0f && rate < 0.00001f))
			{
				Debug.LogError("Invoke repeat rate has to be larger than 0.00001F)");
				return;
			}
			invocations.Add(new Invocation { owner = owner, name = name, method = m, due = Time.time + time, rate = rate, createdFrame = Time.frameCount });
		}

		public static void RunInvokes()
		{
			foreach (Invocation inv in invocations.ToArray())
			{
				if (inv.cancelled || inv.owner.destroyed)
				{
					inv.cancelled = true;
					continue;
				}
				if (Time.frameCount <= inv.createdFrame || Time.time + Epsilon < inv.due)
					continue;
				if (inv.rate < 0f)
					inv.cancelled = true;
				else
				{
					inv.due += inv.rate;
					if (inv.due + Epsilon < Time.time)
						inv.due = Time.time + inv.rate;
				}
				Messages.Call(inv.method, inv.owner, null);
			}
			invocations.RemoveAll(i => i.cancelled);
		}

		public static void CancelInvoke(MonoBehaviour owner, string name)
		{
			foreach (Invocation inv in invocations)
				if (ReferenceEquals(inv.owner, owner) && (name == null || inv.name == name))
					inv.cancelled = true;
		}
	}
}
