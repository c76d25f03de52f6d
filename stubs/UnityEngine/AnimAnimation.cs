// Stand-in for the Unity engine: legacy Animation, AnimationState, AnimationClip, WrapMode and PlayMode (state only; no poses).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public class AnimationClip : Object
	{
		// The clips are art that is not here; a blank one lasts one second.
		public const float BlankLength = 1f;

		public AnimationClip()
		{
		}

		public float length { get; set; } = BlankLength;
	}

	public class AnimationState
	{
		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			this.clip = clip;
		}

		public string name { get; }
		public AnimationClip clip { get; }
		public bool enabled { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float weight { get; set; }
		public float length { get { return clip.length; } }
	}

	public class Animation : Behaviour
	{
		// Kept outside the component so that a copy made by Instantiate starts with its own states.
		static readonly ConditionalWeakTable<Animation, Dictionary<string, AnimationState>> statesOf =
			new ConditionalWeakTable<Animation, Dictionary<string, AnimationState>>();

		Dictionary<string, AnimationState> states { get { return statesOf.GetValue(this, a => new Dictionary<string, AnimationState>()); } }

		public WrapMode wrapMode { get; set; }

		// Play() plays the default clip, which is art that is not here.
		const string DefaultClip = "";

		// A clip the art would hold is answered with a blank state, never null.
		public AnimationState this[string name]
		{
			get { return State(name); }
		}

		public AnimationClip GetClip(string name)
		{
			return State(name).clip;
		}

		public bool Play()
		{
			return Play(DefaultClip);
		}

		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			// One layer here, so both modes stop every other state.
			foreach (AnimationState s in states.Values)
				s.enabled = false;
			AnimationState state = State(animation);
			state.enabled = true;
			state.time = 0f;
			state.weight = 1f;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in states.Values)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void Sample()
		{
		}

		AnimationState State(string name)
		{
			AnimationState s;
			if (!states.TryGetValue(name, out s))
			{
				s = new AnimationState(name, new AnimationClip { name = name });
				states[name] = s;
			}
			return s;
		}
	}

	public class Animator : Behaviour
	{
		string stateName;

		public void Play(string stateName)
		{
			this.stateName = stateName;
		}
	}
}
