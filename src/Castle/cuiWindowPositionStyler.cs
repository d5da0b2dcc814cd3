namespace Castle {
	/// <summary>
	/// A styler that computes a window's position; the window asks it on every pose update.
	/// </summary>
	public interface cuiWindowPositionStyler {
		bool calculatePosition(cuiWindow window, WindowRegion region, out WindowRegion newRegion);
	}
}
