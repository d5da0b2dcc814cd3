namespace Castle {
	/// <summary>
	/// What a layout shows: its window tree, loaded on first use (LayoutModelBase).
	/// </summary>
	public interface LayoutModelReadonly {
	}
}
