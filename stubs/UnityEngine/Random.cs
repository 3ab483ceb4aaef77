// Stand-in for UnityEngine.Random: Range(int, int) excludes max, Range(float, float) includes it.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random rng = new System.Random();

		public static int Range(int min, int max)
		{
			if (min < max) return (int)(min + rng.NextInt64((long)max - min));
			return min > max ? (int)(min - rng.NextInt64((long)min - max)) : min;
		}

		// A value of [0, 1] with both ends included.
		public static float Range(float min, float max) => min + (max - min) * (rng.Next(0x1000001) / (float)0x1000000);
	}
}
