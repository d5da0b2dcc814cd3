namespace Castle {
	/// <summary>
	/// Something that shapes a target window (its position, size or look) and is kept in the window's stylers.
	/// </summary>
	public interface cuiStyler {
		string Name { get; set; }
		void destroy();
	}
}
