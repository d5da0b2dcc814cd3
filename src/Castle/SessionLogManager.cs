using System;

namespace Castle {
	/// <summary>
	/// The session's event log: the first get() once CastleSetup has started (its Start calls get())
	/// starts its local writers, once, with the prefix "session_&lt;start time&gt;".
	/// </summary>
	public class SessionLogManager {
		private static SessionLogManager inst = null;

		private bool writerStarted = false;
		private readonly string sessionPrefix;

		protected SessionLogManager() {
			sessionPrefix = "session_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
		}

		public static SessionLogManager get() {
			if (inst == null) inst = new SessionLogManager();
			inst.startWriter();
			return inst;
		}

		private void startWriter() {
			if (writerStarted) return;
			CastleSetup setup = CastleSetup.get();
			if (setup == null) return;
			writerStarted = true;
			setup.startLocalWriter(sessionPrefix);
		}
	}
}
