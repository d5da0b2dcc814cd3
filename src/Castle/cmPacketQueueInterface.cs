namespace Castle {
	/// <summary>
	/// A queue of request packets waiting for the connection's worker.
	/// </summary>
	public interface cmPacketQueueInterface {
		void enqueue(cmPacket packet);
		cmPacket dequeue();
		bool has(cmPacket packet);
		int Count { get; }
		void clear();
	}
}
