using System.Collections.Generic;

namespace Castle {
	/// <summary>
	/// Collects texts, fonts and font aliases and saves them to a file.
	/// </summary>
	public interface dtWriterInterface {
		void addText(List<dtTextInterface> addText);
		void addFont(List<dtFont> addFonts);
		void addFontAlias(List<dtFontAlias> addFontAlia);
		void addText(List<dtTextData> addText);
		void addFont(List<dtFontData> addFonts);
		void addFontAlias(List<dtFontAliasData> addFontAlia);
		void addText(dtTextData addText);
		void addFont(dtFontData addFonts);
		void addFontAlias(dtFontAliasData addFontAlia);
		void saveToPath(string path);
	}
}
