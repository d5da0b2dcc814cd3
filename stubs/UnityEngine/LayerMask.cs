// Stand-in for UnityEngine.LayerMask (engine absent). The project's layer settings are absent: Unity's built-in
// layers are known, and another name gets the next free user layer (8-31) when first asked for, as the project
// defines the layers its code names.
using System;

namespace UnityEngine {
	public struct LayerMask {
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
			null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null };
		public static int NameToLayer(string layerName) {
			lock (names) {
				int i = Array.IndexOf(names, layerName);
				if (i >= 0 || string.IsNullOrEmpty(layerName)) return i;
				i = Array.FindIndex(names, 8, n => n == null);
				if (i >= 0) names[i] = layerName;
				return i;
			}
		}
	}
}
