// Stand-in for UnityEngine.Time (engine absent): clocks advanced by Player.Frame in fixed steps.
namespace UnityEngine {
	public static class Time {
		internal static double t, ut, fixedT;
		internal static float dt;
		internal static int frames;
		internal static bool inFixed;

		public static float time => (float)(inFixed ? fixedT : t);
		public static float deltaTime => inFixed ? fixedDeltaTime : dt;
		public static float realtimeSinceStartup => (float)ut;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount => frames;

		/// <summary>
		/// Unity's Time has no Reset; restores start values.
		/// </summary>
		internal static void Reset() {
			t = ut = fixedT = 0; dt = 0; frames = 0; inFixed = false;
			fixedDeltaTime = 0.02f; timeScale = 1f;
		}
	}
}
