using System.Globalization;
using Castle.Units;

namespace Castle {
	/// <summary>
	/// Makes and parses the attribute pairs of windows and stylers; vectors are written "x,y".
	/// </summary>
	public static class cuiFactory {
		public static cuiAttributePair makeAttr(string key, string value) {
			return new cuiAttributePair(key, value);
		}

		public static cuiAttributePair makeAttr(string key, Vector2i value) {
			return new cuiAttributePair(key, value.ToString());
		}

		public static cuiAttributePair makeAttr(string key, Vector2f value) {
			return new cuiAttributePair(key, value.ToString());
		}

		public static cuiAttributePair makeTextAttr(string value) {
			return new cuiAttributePair("Text", value);
		}

		public static cuiAttributePair makeDTTextAttr(dtTextInterface text) {
			return new cuiAttributePair("dtText", text.getUID());
		}

		public static cuiAttributePair makeFontAttr(dtFontInterface font) {
			return new cuiAttributePair("Font", font.getUID());
		}

		/// <summary>
		/// The font of that uid in the global text manager, or null.
		/// </summary>
		public static dtFontInterface parseFont(string uid) {
			return dtManager.getDTManager().getFont(uid);
		}

		public static Vector2i parseVector2i(string value) {
			string[] p = value.Split(',');
			return new Vector2i(int.Parse(p[0].Trim(), CultureInfo.InvariantCulture), int.Parse(p[1].Trim(), CultureInfo.InvariantCulture));
		}

		public static Vector2f parseVector2f(string value) {
			string[] p = value.Split(',');
			return new Vector2f(float.Parse(p[0].Trim(), CultureInfo.InvariantCulture), float.Parse(p[1].Trim(), CultureInfo.InvariantCulture));
		}
	}
}
