namespace cmSableAPI_v2 {
	/// <summary>
	/// A course section of the authentication reply: {"id": "12", "name": "Music 1"}.
	/// </summary>
	public class CourseSection {
		public string id = string.Empty;
		public string name = string.Empty;
	}
}
