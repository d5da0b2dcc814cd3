namespace Castle {
	/// <summary>
	/// A styler that computes a window's whole region (cuiStylerTextWidthSize.calculateRegion).
	/// </summary>
	public interface cuiWindowRegionStyler {
	}
}
