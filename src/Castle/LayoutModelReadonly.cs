namespace Castle {
	/// <summary>
	/// What a layout shows: its window tree, loaded on first use.
	/// </summary>
	public interface LayoutModelReadonly {
		bool IsLoaded { get; }
		cuiWindow TopWindow { get; }
		string LayoutPath { get; }
	}
}
