// Stand-in for the Unity engine: Random (one generator, seeded by the host through InitState).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random generator = new System.Random();

		public static void InitState(int seed)
		{
			generator = new System.Random(seed);
		}

		// The upper bound is excluded for ints.
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return generator.Next(min, max);
		}

		// Both bounds are included for floats.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// In [0, 1], both ends included.
		public static float value => (float)(generator.Next(0, (1 << 24) + 1) / (double)(1 << 24));
	}
}
