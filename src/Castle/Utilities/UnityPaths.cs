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

		/// <summary>
		/// The text of a file path, of a file under the Resources folder, or of a Resources text asset,
		/// in that order; null when none is found.
		/// </summary>
		public static string readText(string path) {
			if (File.Exists(path)) return File.ReadAllText(path);
			if (isResourcePath(path) && File.Exists(makeFullPathFromResource(path))) return File.ReadAllText(makeFullPathFromResource(path));
			TextAsset asset = Resources.Load<TextAsset>(Path.HasExtension(path) ? Path.ChangeExtension(path, null) : path);
			return asset != null ? asset.text : null;
		}
	}
}
