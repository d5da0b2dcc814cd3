namespace cmSableAPI_v2 {
	/// <summary>
	/// Reply to a data store read: the saved string.
	/// </summary>
	public class RetrieveDatePacketReply : PacketReply {
		public string data = string.Empty;
	}
}
