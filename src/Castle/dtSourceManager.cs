using System.Collections.Generic;

namespace Castle {
	/// <summary>
	/// The texts and fonts of one source file, put into the linked manager and taken out again by destroy.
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
		/// A text whose uid is already known takes the new value.
		/// </summary>
		public void readSourceFile(dtReader_CSharpXML reader) {
			foreach (dtFontData f in reader.Fonts) fonts.Add(new dtFont(manager, f));
			foreach (dtFontAliasData a in reader.FontAliases) fonts.Add(new dtFontAlias(manager, a));
			foreach (dtTextData t in reader.Texts) texts.Add(dtText.makeText(manager, t._uid, t._value));
		}

		public void destroy() {
			foreach (dtTextInterface t in texts) manager.removeText(t);
			foreach (dtFontInterface f in fonts) manager.removeFont(f);
			texts.Clear();
			fonts.Clear();
		}
	}
}
