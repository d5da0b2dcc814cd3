using System.IO;
using UnityEngine;

namespace Castle.Utilities {
	/// <summary>
	/// Paths of Resources assets: a relative path names a file under the Resources folder beside the data path.
	/// </summary>
	public static class UnityPaths {
		public static bool isResourcePath(string path) {
			return !string.IsNullOrEmpty(path) && !Path.IsPathRooted(path);
		}

		/// <summary>
		/// "Texts/main" gives "&lt;dataPath&gt;/Resources/Texts/main.xml"; an extension given is kept.
		/// </summary>
		public static string makeFullPathFromResource(string path) {
			string full = Path.Combine(Path.Combine(Application.dataPath, "Resources"), path);
			if (!Path.HasExtension(full)) full += ".xml";
			return full;
		}
	}
}
