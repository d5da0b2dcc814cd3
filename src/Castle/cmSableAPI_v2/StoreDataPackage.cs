namespace cmSableAPI_v2 {
	/// <summary>
	/// One data store entry: the assignment attempt it is saved under, its course section and when it
	/// was last saved (ISO 8601).
	/// </summary>
	public class StoreDataPackage {
		public string assignID = string.Empty;
		public string courseID = string.Empty;
		public string updatedDate = string.Empty;
	}
}
