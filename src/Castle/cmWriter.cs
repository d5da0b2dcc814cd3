namespace Castle {
	/// <summary>
	/// Receives every event cmManager keeps.
	/// </summary>
	public interface cmWriter {
		void onNewEvent(cmEvent eventItem);
	}
}
