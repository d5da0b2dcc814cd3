namespace cmSableAPI_v2 {
	/// <summary>
	/// Reply to a data store write.
	/// </summary>
	public class StoreDatePacketReply : PacketReply {
	}
}
