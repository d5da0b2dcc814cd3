using System;
using System.Collections.Generic;
using System.Threading;

namespace Castle
{
	/// <summary>
	/// A wrapper for a packetQueue to allow easy switching between threadsafe (currently) and singlethreadsafe (maybeDebug Only)
	/// </summary>
	public class cmPacketQueue : cmPacketQueueInterface
	{
		/// <summary>
		/// All calls forward here, so swapping this implementation changes locking for every
		/// caller.
		/// </summary>
		private cmPacketQueueInterface ops;
		public cmPacketQueue()
		{
			ops = new cmPacketQueue_ThreadSafe();
		}
		
		public void enqueue(cmPacket packet)
		{
			ops.enqueue(packet);
		}
		public cmPacket dequeue()
		{
			return ops.dequeue();
		}
		public bool has(cmPacket packet)
		{
			return ops.has( packet );
		}
		
		public int Count
		{
			get { return ops.Count; }
		}
		
		public void clear()
		{
			ops.clear();
		}
	}
	/// <summary>
	/// A packet queue guarded by a mutex so it can be shared between threads.
	/// </summary>
	public class cmPacketQueue_ThreadSafe : cmPacketQueueInterface
	{
		/// <summary>
		/// Every member takes this mutex and releases it on the same thread, so no two operations
		/// on the queue overlap.
		/// </summary>
		Mutex mutex;
		private Queue<cmPacket> packets;
		public cmPacketQueue_ThreadSafe()
		{
			mutex = new Mutex();
			mutex.WaitOne();
			packets = new Queue<cmPacket>();
			mutex.ReleaseMutex();
		}
		
		public void enqueue(cmPacket packet)
		{
			mutex.WaitOne();
			packets.Enqueue(packet);
			mutex.ReleaseMutex();
		}
		/// <summary>
		/// Dequeue on an empty queue throws from Queue.Dequeue while the mutex is held, and the
		/// mutex is still released before the exception leaves.
		/// </summary>
		public cmPacket dequeue()
		{
			cmPacket packet = null;
			mutex.WaitOne();
			try
			{
				packet = packets.Dequeue();
			}
			finally
			{
				mutex.ReleaseMutex();
			}
			return packet;
		}
		
		public bool has(cmPacket packet)
		{
			bool has = false;
			mutex.WaitOne();
			has = packets.Contains(packet);
			mutex.ReleaseMutex();
			return has;
		}
		
		/// <summary>
		/// The count can be stale by the time the caller uses it, since other threads may enqueue
		/// or dequeue right after the release.
		/// </summary>
		public int Count
		{
			get
			{
				int count = 0;
				mutex.WaitOne();
				count = packets.Count;
				mutex.ReleaseMutex();
				return count;
			}
		}
		
		public void clear()
		{
			mutex.WaitOne();
			packets.Clear();
			mutex.ReleaseMutex();
		}
	}
}
