// Stand-in for UnityEngine: Random, the engine's shared random source.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random source = new System.Random();

		public static void InitState(int seed)
		{
			source = new System.Random(seed);
		}

		public static float value { get { return (float)source.NextDouble(); } }

		// Max is exclusive; an empty range gives min.
		public static int Range(int min, int max)
		{
			if (max <= min) {
				return min;
			}
			return source.Next(min, max);
		}

		// Both ends are inclusive.
		public static float Range(float min, float max)
		{
			return min + source.Next(0, 16777217) / 16777216f * (max - min);
		}
	}
}
