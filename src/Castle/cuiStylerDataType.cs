using System.Collections.Generic;

namespace Castle {
	/// <summary>
	/// Saved form of a styler: its name, type name (without "Castle.") and attributes.
	/// </summary>
	public class cuiStylerDataType {
		public string name = string.Empty;
		public string type = string.Empty;
		public List<cuiAttributePair> attributes = new List<cuiAttributePair>();

		public cuiStylerDataType() { }
	}
}
