namespace Castle.Utilities {
	/// <summary>
	/// Verbose trace of the window system; printed only when enabled.
	/// </summary>
	public static class DebugLight {
		public static bool Enabled = false;

		public static void log(string message) {
			if (Enabled) UnityEngine.Debug.Log(message);
		}
	}
}
