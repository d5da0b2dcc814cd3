namespace cmSableAPI_v2 {
	/// <summary>
	/// Reply to a new assignment attempt: its id.
	/// </summary>
	public class AssignmentAttemptPacketReply : PacketReply {
		public string assignment_attempt_id = string.Empty;
	}
}
