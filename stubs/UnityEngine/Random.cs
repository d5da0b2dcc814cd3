// Stand-in for UnityEngine.Random (engine absent): a seeded generator, so runs repeat.
namespace UnityEngine {
	public static class Random {
		static System.Random rng = new System.Random(0);

		public static void InitState(int seed) { rng = new System.Random(seed); }
		// min inclusive, max exclusive; min when they are equal.
		public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min > max ? rng.Next(max + 1, min + 1) : min;
		// Both ends inclusive.
		public static float Range(float min, float max) => min + (max - min) * (float)rng.NextDouble();
	}
}
