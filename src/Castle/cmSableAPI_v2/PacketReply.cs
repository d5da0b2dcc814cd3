namespace cmSableAPI_v2 {
	/// <summary>
	/// The JSON fields every SABLE v2 reply has: {"success": true, "message": ""}.
	/// </summary>
	public class PacketReply {
		public bool success;
		public string message = string.Empty;
	}
}
