namespace cmSableAPI_v2 {
	/// <summary>
	/// A course section of the authentication reply: {"id": "12", ...}.
	/// </summary>
	public class CourseSection {
		public string id = string.Empty;
	}
}
