using System.Collections.Generic;

namespace Castle {
	/// <summary>
	/// Saved form of a window tree: type, attributes, stylers and children, as layouts hold it.
	/// </summary>
	public class cuiWindowDataType {
		public string name = string.Empty;
		public string type = string.Empty;
		public List<cuiAttributePair> attributes = new List<cuiAttributePair>();
		public List<cuiStylerDataType> stylers = new List<cuiStylerDataType>();
		public List<cuiWindowDataType> children = new List<cuiWindowDataType>();

		public cuiWindowDataType() { }
	}
}
