namespace Castle {
	/// <summary>
	/// Saved form of a font alias: its uid and the uid of the font it stands for.
	/// </summary>
	public class dtFontAliasData {
		public string _uid = string.Empty;
		public string _aliasedFont = string.Empty;

		public dtFontAliasData() { }
	}
}
