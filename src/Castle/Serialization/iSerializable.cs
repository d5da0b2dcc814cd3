namespace Castle.Serialization {
	/// <summary>
	/// Marks the Castle classes that are saved and loaded (events, texts, viewports).
	/// </summary>
	public interface iSerializable {
	}
}
