namespace Castle {
	/// <summary>
	/// Saved form of a font. _color is "#RRGGBB" or "#RRGGBBAA".
	/// </summary>
	public class dtFontData {
		public string _uid = string.Empty;
		public string _file = string.Empty;
		public int _size = 14;
		public string _color = "#000000";
		public string _style = "Normal";
		public string _hAlign = "Left";
		public string _vAlign = "Top";

		public dtFontData() { }
	}
}
