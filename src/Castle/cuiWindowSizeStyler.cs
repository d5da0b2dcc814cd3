namespace Castle {
	/// <summary>
	/// A styler that computes a window's size; the window asks it on every pose update.
	/// </summary>
	public interface cuiWindowSizeStyler {
		bool calculateSize(cuiWindow window, WindowRegion region, out WindowRegion newRegion);
	}
}
