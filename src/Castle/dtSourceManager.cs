using System.Collections.Generic;

namespace Castle {
	/// <summary>
	/// The texts and fonts of one source file, put into the linked manager (the global one when none is
	/// linked) and taken out again by destroy.
	/// </summary>
	public class dtSourceManager {
		protected dtManager manager = null;
		protected List<dtTextInterface> texts = new List<dtTextInterface>();
		protected List<dtFontInterface> fonts = new List<dtFontInterface>();

		public dtSourceManager() { }

		public void linkManager(dtManager manager) {
			this.manager = manager;
		}

		/// <summary>
		/// Fonts come first so aliases find them; a text whose uid is already known takes the new value.
		/// </summary>
		public void readSourceFile(dtReader_CSharpXML reader) {
			dtManager target = manager != null ? manager : dtManager.getDTManager();
			foreach (dtFontData f in reader.Fonts) fonts.Add(new dtFont(target, f));
			foreach (dtFontAliasData a in reader.FontAliases) fonts.Add(new dtFontAlias(target, a));
			foreach (dtTextData t in reader.Texts) texts.Add(dtText.makeText(target, t._uid, t._value));
		}

		public void destroy() {
			dtManager target = manager != null ? manager : dtManager.getDTManager();
			foreach (dtTextInterface t in texts) target.removeText(t);
			foreach (dtFontInterface f in fonts) target.removeFont(f);
			texts.Clear();
			fonts.Clear();
		}
	}
}
