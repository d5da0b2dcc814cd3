namespace Castle {
	/// <summary>
	/// Something that shapes a target window (its position, size or look) and is kept in the window's stylers.
	/// </summary>
	public interface cuiStyler {
		cuiWindow Target { get; set; }
		string Name { get; set; }
		void apply();
		void destroy();
		cuiStyler copy();
	}
}
