using System.Collections.Generic;

namespace Castle {
	/// <summary>
	/// A styler that is saved in layouts as a type name and attribute pairs.
	/// </summary>
	public interface cuiStylerSerializable {
		cuiStylerDataType getSerialData();
		void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo);
	}
}
