using System.Globalization;
using UnityEngine;

namespace Castle {
	/// <summary>
	/// A font kept in a dtManager: size and colour from its data make the GUI style controls draw with.
	/// </summary>
	public class dtFont : dtManagedObject, dtFontInterface {
		protected dtFontData data;
		private GUIStyle style = null;

		public dtFont(dtManager manager, dtFontData data) : base(manager, data._uid) {
			this.data = data;
			if (manager != null) manager.addFont(this);
		}

		public dtFontData getFontData() {
			return data;
		}

		public GUIStyle UnityStyle {
			get {
				if (style == null) {
					style = new GUIStyle();
					style.fontSize = data._size;
					style.wordWrap = true;
					style.normal.textColor = parseColor(data._color);
				}
				return style;
			}
		}

		/// <summary>
		/// "#RRGGBB" or "#RRGGBBAA"; anything else gives black.
		/// </summary>
		private static Color parseColor(string hex) {
			uint v;
			if (hex == null || !hex.StartsWith("#") || !uint.TryParse(hex.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v)) {
				return new Color(0f, 0f, 0f, 1f);
			}
			if (hex.Length == 7) v = (v << 8) | 0xFF;
			else if (hex.Length != 9) return new Color(0f, 0f, 0f, 1f);
			return new Color(((v >> 24) & 0xFF) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
		}
	}
}
