/*
 * Holds one request and its reply: the target address, query parameters and message body going
 * out, and the reply text, status strings and any exception coming back. Setting Status records
 * timestamps: SENDING stamps the send time, and SUCCESS or FAILED stamps the reply time. Callers
 * subscribe through OnReply and are invoked together when sendOnReplyEvent is called.
 */
using System;
using System.Collections.Generic;
using Generic = System.Collections.Generic;

namespace Castle
{
	/// <summary>
	/// A Series of http methods, methods, and paramenters that entail a single request and response lifecycle,
	/// which can have a callback assigned on reply.
	/// All Data transferred between castle and other systems will be in <c>cmPacket</c> format.
	/// </summary>
	public class cmPacket
	{
    	private DateTime timeSent; 
    	private DateTime timeReplied; 
		
		public enum STATUS
		{
			UNSENT,
			SENDING,
			SUCCESS,
			FAILED
		}
		protected STATUS status = STATUS.UNSENT;
		public delegate void ReplyDelegate(cmPacket packet);
		private ReplyDelegate mp;
		public event ReplyDelegate OnReply
		{
		    // The compare-exchange loop retries when another thread changes the delegate between
		    // the read and the swap, so that change is not overwritten.
		    add { 
				ReplyDelegate newMp, oldMp;
	            do {
	                oldMp = mp;
	                newMp = (ReplyDelegate)Delegate.Combine(oldMp, value);
	            } while (System.Threading.Interlocked.CompareExchange(ref mp, newMp, oldMp) != oldMp);
		    }
			remove {
				ReplyDelegate newMp, oldMp;
	            do {
	                oldMp = mp;
	                newMp = (ReplyDelegate)Delegate.Remove(oldMp, value);
	            } while (System.Threading.Interlocked.CompareExchange(ref mp, newMp, oldMp) != oldMp);
		    }
		}
		public Exception ReplyException;
		
		public string TargetAddress = string.Empty;
		public Dictionary<string, string> GetParameters = new Dictionary<string, string>();
		public string SendMessage = string.Empty;
		
		public string ReplyMessage = string.Empty;
        public string ReplyStatus = string.Empty;
        public string ReplyStatusCode = string.Empty;

		public cmPacket(){}
		public cmPacket(string targetAddress, Generic.Dictionary<string, string> getParameters = null, string message = "")
		{
			this.TargetAddress = targetAddress;
			// A null argument keeps the empty dictionary, so getCompleteURL can read Count without
			// a null check.
			if (getParameters != null) {
				this.GetParameters = getParameters;
			}
			this.SendMessage = message;
		}
		/// <summary>
		/// Only the request side is copied; reply fields, status, timestamps and subscribers start
		/// at their defaults. The dictionary is cloned, so later edits to one packet's parameters
		/// do not reach the other.
		/// </summary>
		public cmPacket(cmPacket copy)
		{
			this.TargetAddress = copy.TargetAddress;
			if (copy.GetParameters != null) {
				this.GetParameters = new Generic.Dictionary<string, string>(copy.GetParameters);
			}
			this.SendMessage = copy.SendMessage;
		}
		
		public DateTime TimeSent {
			get{ return timeSent; }
		}
		public DateTime TimeReplied {
			get{ return timeReplied; }
		}
		
		public STATUS Status {
			get { return this.status;             }
			// UNSENT stamps nothing. Setting SUCCESS or FAILED again overwrites the earlier reply
			// time.
			set { if (value == STATUS.SENDING)
				  {
				  		this.timeSent = DateTime.Now;
				  }
				  else if (value == STATUS.SUCCESS ||
				  			 value == STATUS.FAILED)
				  {
				  		this.timeReplied = DateTime.Now;
				  }
				  
				  this.status = value;
				}
		}
		
		public void sendOnReplyEvent()
		{
			// With no subscribers this does nothing.
			if (mp != null) {
				mp(this);
			}
		}
		
		
		/// <summary>
		/// Parameters are added in the dictionary's enumeration order, with keys and values
		/// appended as given. Example: address "a" with x=1 and y=2 gives "a//?x=1&amp;y=2"; with
		/// no parameters the result is just "a".
		/// </summary>
		public string getCompleteURL()
		{
			string url = TargetAddress;
			if (GetParameters.Count > 0)
			{
				url += "//?";
			}
			bool first = true;
			foreach(KeyValuePair<string, string> kvp in GetParameters)
			{
				if (!first)
				{
					url += "&";
				}
				else
				{
					first = false;
				}
				url += string.Format("{0}={1}", kvp.Key, kvp.Value);
			}
			
			return url;
		}
	}
}
