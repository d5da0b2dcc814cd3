namespace Castle {
	/// <summary>
	/// A styler that computes a window's whole region; true when it changed it.
	/// </summary>
	public interface cuiWindowRegionStyler {
		bool calculateRegion(cuiWindow window, WindowRegion region, out WindowRegion newRegion);
	}
}
