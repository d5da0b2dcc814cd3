using System;
using System.IO;
using UnityEngine;

namespace Castle {
	/// <summary>
	/// Appends each event to "&lt;filePrefix&gt;.log", one line an event:
	/// time, priority, class, type, id, value, description (the cmEvent Safe* fields, newlines escaped).
	/// The file is in the package directory (Application.dataPath) unless a directory is given.
	/// </summary>
	public class cmWriter_Local : cmWriter {
		private readonly string path;

		public cmWriter_Local(string filePrefix) : this(Application.dataPath, filePrefix) { }

		public cmWriter_Local(string directory, string filePrefix) {
			path = Path.Combine(directory, filePrefix + ".log");
		}

		public void onNewEvent(cmEvent eventItem) {
			string line = string.Join(", ", new string[] {
				eventItem.SafeTime, eventItem.SafePriority, eventItem.SafeClass, eventItem.SafeType,
				eventItem.SafeID, eventItem.SafeValue, eventItem.SafeDescription
			}).Replace("\r", "").Replace("\n", "%newline%");
			// A log that cannot be written is reported and the event is dropped; the game goes on.
			try {
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.AppendAllText(path, line + Environment.NewLine);
			} catch (Exception e) {
				Debug.LogWarning("cmWriter_Local - cannot write " + path + ": " + e.Message);
			}
		}
	}
}
