// Stand-in for UnityEngine.LayerMask (engine absent). The project's layer settings are absent: Unity's built-in
// layers are known, and another name gets the next free user layer (8-31) when first asked for, as the project
// defines the layers its code names. Owned by the core engine stand-in.
using System;

namespace UnityEngine {
	public struct LayerMask {
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
			null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null };
		int mask;
		public int value { get => mask; set => mask = value; }
		public static implicit operator int(LayerMask m) => m.mask;
		public static implicit operator LayerMask(int i) => new LayerMask { mask = i };

		public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] ?? "" : "";
		public static int NameToLayer(string layerName) {
			lock (names) {
				int i = Array.IndexOf(names, layerName);
				if (i >= 0 || string.IsNullOrEmpty(layerName)) return i;
				i = Array.FindIndex(names, 8, n => n == null);
				if (i >= 0) names[i] = layerName;
				return i;
			}
		}
		public static int GetMask(params string[] layerNames) {
			int m = 0;
			foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
			return m;
		}
	}
}
