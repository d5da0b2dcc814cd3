namespace cmSableAPI_v2 {
	/// <summary>
	/// Reply to a data store listing: the stored packages of the student.
	/// </summary>
	public class ListStoreDataPacketReply : PacketReply {
		public StoreDataPackage[] packages = new StoreDataPackage[0];
	}
}
