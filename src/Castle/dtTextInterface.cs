namespace Castle {
	/// <summary>
	/// A managed text: the raw value with "$id" references, its resolved value and DOM, change events.
	/// </summary>
	public interface dtTextInterface {
		string RawValue { get; set; }
		string Value { get; }
		string DomValue { get; }
		TextDOM Dom { get; }
		event Defines.SetStringDelegate OnValueChange;
		bool isLocal();
		dtTextData getTextData();
		string getUID();
	}
}
