namespace cmSableAPI_v2 {
	/// <summary>
	/// Reply to authentication: the session token and the course sections the student may work in.
	/// </summary>
	public class AuthenticationPacketReply : PacketReply {
		public string token = string.Empty;
		public CourseSection[] available_course_sections = new CourseSection[0];
	}
}
