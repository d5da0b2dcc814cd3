namespace Castle {
	/// <summary>
	/// Shared drawing resources of the controls: the default font.
	/// </summary>
	public static class caMaterialPool {
		private static dtFont defaultFontInstance = null;

		public static dtFontInterface defaultFont() {
			if (defaultFontInstance == null) {
				dtFontData data = new dtFontData();
				data._uid = "default";
				data._color = "#FFFFFF";
				defaultFontInstance = new dtFont(dtManager.getDTManager(), data);
			}
			return defaultFontInstance;
		}
	}
}
