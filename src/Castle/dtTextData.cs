namespace Castle {
	/// <summary>
	/// Saved form of a text: its uid and raw value.
	/// </summary>
	public class dtTextData {
		public string _uid = string.Empty;
		public string _value = string.Empty;

		public dtTextData() { }
	}
}
