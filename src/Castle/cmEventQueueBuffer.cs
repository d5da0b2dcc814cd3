using System;
using System.Collections.Generic;
using System.Threading;

using UnityEngine;

namespace Castle {
	/// <summary>
	/// This class is a buffer for event sending.
	/// 
	/// Events are stored in evList. For the duration of the transaction
	/// the events are transferred into evSendingList. evSendingList can then be extracted
	/// and the list cleared.
	/// </summary>
	public class cmEventQueueBuffer {
		protected bool preventBufferWrite = false;
		protected List<cmEvent> evList = new List<cmEvent>();
		protected List<cmEvent> evSendingList = new List<cmEvent>();
		/// <summary>
		/// One mutex guards both lists and the flag so events are not lost or duplicated while
		/// moving between them.
		/// </summary>
		protected Mutex evListLock = new Mutex();

		public cmEventQueueBuffer() {}

		/// <summary>
		/// This adds the specified events to the queue. Note that events may already
		/// be in the queue depending on scheduling.
		/// </summary>
		/// <param name="ev">Ev.</param>
		public void addToQueue( List<cmEvent> ev )
		{
			evListLock.WaitOne();
			evList.AddRange( ev );
			evListLock.ReleaseMutex();
		} // addToQueue

		/// <summary>
		/// This is utilized to initiate the transaction in which a web call
		/// will occur. This allows us to still add events
		/// </summary>
		public void addToBuffer()
		{
			evListLock.WaitOne();
			// While a send is pending, further calls add nothing, so the buffer keeps exactly the
			// batch being sent.
			if (!preventBufferWrite)
			{
				this.preventBufferWrite = true;
				evSendingList.AddRange(evList);
				evList.Clear();
				Debug.Log("evLinst: " + evList.Count);
			}
			evListLock.ReleaseMutex();
		}

		/// <summary>
		/// Call this function when you want to return events back to the standard queue, for instance
		/// this should be done in error cases.
		/// </summary>
		public void returnBufferToQueue()
		{
			evListLock.WaitOne();
			// Failed events are appended after newer ones, so the queue is no longer in time
			// order.
			evList.AddRange(evSendingList);
			evSendingList.Clear();
			this.preventBufferWrite = false;
			evListLock.ReleaseMutex();
		}

		/// <summary>
		/// This is used to clear the buffer after a web call has completed accepting all
		/// of the events in the buffer.
		/// </summary>
		public void clearBuffer()
		{
			evListLock.WaitOne();
			evSendingList.Clear();
			this.preventBufferWrite = false;
			evListLock.ReleaseMutex();
		}

		/// <summary>
		/// This is used to read the buffer, use this for all web calls that need to send events.
		/// </summary>
		/// <returns>The buffer.</returns>
		public List<cmEvent> getBuffer()
		{
			// Returned without the lock; the caller reads this same list, not a copy.
			return evSendingList;
		} // getBuffer
	} // class cmEventQueueBuffer
}
