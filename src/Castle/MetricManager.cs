using System.Collections.Generic;

namespace Castle {
	/// <summary>
	/// Sends the session's events (cmManager.AddEvent, e.g. puzzle answers) as metrics of the current
	/// assignment attempt. Events wait in a buffer until the connection is signed in with a real attempt;
	/// a failed send puts them back. The connection in use is CastleSetup's current one, so a new sign-in
	/// after logging out is followed.
	/// </summary>
	public class MetricManager : cmWriter {
		private readonly cmWebConnection_SableAPI_v2 connection;
		private readonly cmEventQueueBuffer buffer = new cmEventQueueBuffer();
		private readonly object sendLock = new object();
		private bool sending = false;

		/// <summary>
		/// Waiting metrics stay in memory; persistentDataPath is not needed for that.
		/// </summary>
		public MetricManager(cmWebConnection_SableAPI_v2 connection, string persistentDataPath) {
			this.connection = connection;
			cmManager.AddWriter(this);
		}

		private cmWebConnection_SableAPI_v2 Connection {
			get {
				cmWebConnection_SableAPI_v2 current = CastleSetup.get() != null ? CastleSetup.get().castleConnection as cmWebConnection_SableAPI_v2 : null;
				return current != null ? current : connection;
			}
		}

		/// <summary>
		/// Requests a new assignment attempt for the connection's rubric; waiting metrics go once it is given.
		/// </summary>
		public void StartFresh() {
			cmWebConnection_SableAPI_v2 conn = Connection;
			conn.onAssignmentRequestReply -= onAssignmentReply;
			conn.onAssignmentRequestReply += onAssignmentReply;
			conn.requestAssignmentAttempt();
		}

		/// <summary>
		/// Goes on with the current attempt: waiting metrics are sent.
		/// </summary>
		public void Continue() {
			send();
		}

		public void onNewEvent(cmEvent eventItem) {
			buffer.addToQueue(new List<cmEvent>() { eventItem });
			send();
		}

		private void onAssignmentReply(cmWebConnectionInterface sender, bool success, string assignmentID) {
			if (success) send();
		}

		private void send() {
			cmWebConnection_SableAPI_v2 conn = Connection;
			string attempt = conn.AssignmentID;
			if (conn.AuthenticationStatus != cmWebConnectionState.AUTH_SUCCESS || string.IsNullOrEmpty(attempt) || attempt.StartsWith("New")) return;
			List<cmEvent> events;
			lock (sendLock) {
				if (sending) return;
				buffer.addToBuffer();
				events = new List<cmEvent>(buffer.getBuffer());
				if (events.Count == 0) {
					buffer.clearBuffer();
					return;
				}
				sending = true;
			}
			conn.sendMetrics(events, success => {
				if (success) buffer.clearBuffer();
				else buffer.returnBufferToQueue();
				lock (sendLock) sending = false;
				// Events that came while this batch was out go now; after a failure they wait for the next event.
				if (success) send();
			});
		}
	}
}
