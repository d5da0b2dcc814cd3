using UnityEngine;

namespace Castle {
	/// <summary>
	/// A font uid that stands for another font of the same manager.
	/// </summary>
	public class dtFontAlias : dtManagedObject, dtFontInterface {
		protected dtFontAliasData data;

		public dtFontAlias(dtManager manager, dtFontAliasData data) : base(manager, data._uid) {
			this.data = data;
			if (manager != null) manager.addFont(this);
		}

		public dtFontAliasData getFontAliasData() {
			return data;
		}

		/// <summary>
		/// The aliased font's style, looked up on each use so a font loaded later is found.
		/// </summary>
		public GUIStyle UnityStyle {
			get {
				dtFontInterface font = manager != null ? manager.getFont(data._aliasedFont) : null;
				if (font == null || font == this) return GUIStyle.none;
				return font.UnityStyle;
			}
		}
	}
}
