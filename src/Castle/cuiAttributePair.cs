namespace Castle {
	/// <summary>
	/// One saved setting of a window or styler.
	/// </summary>
	public class cuiAttributePair {
		public string Key { get; set; }
		public string Value { get; set; }

		public cuiAttributePair(string key, string value) {
			Key = key;
			Value = value ?? string.Empty;
		}
	}
}
