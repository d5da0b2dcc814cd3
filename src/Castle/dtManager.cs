using System.Collections.Generic;

namespace Castle {
	/// <summary>
	/// Registry of texts and fonts by uid. getDTManager() is the global registry; a text unknown to another
	/// manager is looked up in the global one as well.
	/// </summary>
	public class dtManager {
		private static dtManager global = null;

		protected Dictionary<string, dtTextInterface> texts = new Dictionary<string, dtTextInterface>();
		protected Dictionary<string, dtFontInterface> fonts = new Dictionary<string, dtFontInterface>();

		public dtManager() { }

		public static dtManager getDTManager() {
			if (global == null) global = new dtManager();
			return global;
		}

		/// <summary>
		/// Texts without a uid are not kept; a new text under a known uid replaces the old entry.
		/// </summary>
		public void addText(dtTextInterface text) {
			string id = text.getUID();
			if (string.IsNullOrEmpty(id)) return;
			texts[id] = text;
		}

		public void removeText(dtTextInterface text) {
			string id = text.getUID();
			dtTextInterface known;
			if (id != null && texts.TryGetValue(id, out known) && known == text) texts.Remove(id);
		}

		public bool hasText(string uid) {
			return uid != null && texts.ContainsKey(uid);
		}

		public bool existsText(string uid) {
			return hasText(uid) || (this != getDTManager() && getDTManager().hasText(uid));
		}

		/// <summary>
		/// Finds the text here, then in the global manager; when missing and createIfMissing, an empty text
		/// is made here, else null.
		/// </summary>
		public dtTextInterface getText(string uid, bool createIfMissing) {
			dtTextInterface text = null;
			if (uid != null) texts.TryGetValue(uid, out text);
			if (text == null && this != getDTManager()) text = getDTManager().getText(uid, false);
			if (text == null && createIfMissing) text = dtText.makeText(this, uid, string.Empty);
			return text;
		}

		public void addFont(dtFontInterface font) {
			if (!string.IsNullOrEmpty(font.getUID())) fonts[font.getUID()] = font;
		}

		public void removeFont(dtFontInterface font) {
			dtFontInterface known;
			if (fonts.TryGetValue(font.getUID(), out known) && known == font) fonts.Remove(font.getUID());
		}

		public dtFontInterface getFont(string uid) {
			dtFontInterface font = null;
			if (uid != null) fonts.TryGetValue(uid, out font);
			if (font == null && this != getDTManager()) font = getDTManager().getFont(uid);
			return font;
		}
	}
}
