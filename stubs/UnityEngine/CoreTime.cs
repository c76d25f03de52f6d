// Stand-in for the Unity engine: Time, on a simulated clock that advances a fixed step each frame (nothing sleeps).
using System;

namespace UnityEngine
{
	public static class Time
	{
		static double scaledTime;
		static double fixedTotal;
		static float savedDeltaTime;

		public static float time { get { return (float)scaledTime; } }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		/// <summary>
		/// The step is fixed at 0.02 seconds and is not public, unlike Unity's Time.fixedDeltaTime,
		/// which can be read and set.
		/// </summary>
		internal const float fixedDeltaTime = 0.02f;

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			scaledTime += deltaTime;
		}

		internal static void BeginFixed()
		{
			savedDeltaTime = deltaTime;
		}

		internal static bool NextFixedStep()
		{
			if (fixedTotal + fixedDeltaTime > scaledTime + 1e-6)
				return false;
			fixedTotal += fixedDeltaTime;
			deltaTime = fixedDeltaTime;
			return true;
		}

		internal static void EndFixed()
		{
			deltaTime = savedDeltaTime;
		}
	}
}
