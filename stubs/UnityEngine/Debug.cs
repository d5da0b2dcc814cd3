// Stand-in for UnityEngine.Debug (engine absent): the log goes to the console.
using System;

namespace UnityEngine {
	public static class Debug {
		// False as in a release player; a test may set it.
		public static bool isDebugBuild { get; set; }

		public static void Log(object message) => Write("", message);
		public static void Log(object message, Object context) => Write("", message);
		public static void LogWarning(object message) => Write("Warning: ", message);
		public static void LogWarning(object message, Object context) => Write("Warning: ", message);
		public static void LogError(object message) => Write("Error: ", message);
		public static void LogError(object message, Object context) => Write("Error: ", message);
		public static void LogException(Exception exception) => Write("Exception: ", exception);
		public static void LogException(Exception exception, Object context) => Write("Exception: ", exception);

		static void Write(string kind, object message) {
			var o = Console.Out;
			lock (o) o.WriteLine(kind + (message == null ? "Null" : message.ToString()));
		}
	}
}
