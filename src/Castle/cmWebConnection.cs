using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Castle.Threading;
using cmSableAPI_v2;
using Newtonsoft.Json;

namespace Castle {
	/// <summary>
	/// The client all connections share: JSON POSTs to the server's URLs through a packet worker.
	/// Authentication: {email, password, app_name, app_key, app_version} to AuthURL, answered by an
	/// AuthenticationPacketReply. Assignment attempt: {token, course_section_id, rubric_version_id} to
	/// AssignmentURL, answered by an AssignmentAttemptPacketReply. Metrics: {token, assignment_attempt_id,
	/// metrics: [{id, class, priority, type, description, value, time, access}]} to MetricURL.
	/// No HTTP answer at all is CANNOT_FIND_SERVER; any other failure of authentication is AUTH_FAILED.
	/// </summary>
	public abstract class cmWebConnection : cmWebConnectionInterface {
		protected cmPacketWorker worker = new cmPacketWorker();
		protected cmSessionInfo session = new cmSessionInfo();
		protected AuthenticationPacketReply authenticationReply = null;
		private volatile cmWebConnectionState status = cmWebConnectionState.NOT_AUTHENTICATED;
		private string lastError = string.Empty;
		protected string appName;
		protected string appKey;
		protected string appVersion;

		public event Defines.AssignmentRequestDelegate onAssignmentRequestReply;

		protected cmWebConnection(string authURL, string assignmentURL, string metricURL, string forgotPasswordURL,
		                          string appName, string appKey, string appVersion) {
			AuthURL = authURL ?? string.Empty;
			AssignmentURL = assignmentURL ?? string.Empty;
			MetricURL = metricURL ?? string.Empty;
			ForgotPasswordURL = forgotPasswordURL ?? string.Empty;
			this.appName = appName ?? string.Empty;
			this.appKey = appKey ?? string.Empty;
			this.appVersion = appVersion ?? string.Empty;
		}

		public string AuthURL { get; }
		public string AssignmentURL { get; }
		public string MetricURL { get; }
		public string ForgotPasswordURL { get; }

		public cmWebConnectionState AuthenticationStatus {
			get { return status; }
		}

		public AuthenticationPacketReply AuthenticationReply {
			get { return authenticationReply; }
		}

		/// <summary>
		/// "New" while an attempt is being requested, empty when there is none.
		/// </summary>
		public string AssignmentID {
			get { return session.assignment_attempt; }
		}

		public string CourseSectionID {
			get { return session.course_section_id; }
			set { session.course_section_id = value ?? string.Empty; }
		}

		public string LastError {
			get { return lastError; }
		}

		public string ProxyServer {
			get { return worker.ProxyServer; }
			set { worker.ProxyServer = value; }
		}

		public void startAuthenication(string email, string password) {
			lastError = string.Empty;
			authenticationReply = null;
			session = new cmSessionInfo() { rubric_version_id = session.rubric_version_id };
			status = cmWebConnectionState.ATTEMPT_AUTH;
			post(AuthURL, new { email = email, password = password, app_name = appName, app_key = appKey, app_version = appVersion }, onAuthenticationReply);
		}

		private void onAuthenticationReply(cmPacket packet) {
			AuthenticationPacketReply reply = parse<AuthenticationPacketReply>(packet);
			if (noAnswer(packet)) {
				lastError = describe(packet);
				status = cmWebConnectionState.CANNOT_FIND_SERVER;
			} else if (packet.Status == cmPacket.STATUS.SUCCESS && reply != null && reply.success) {
				session.token = reply.token ?? string.Empty;
				authenticationReply = reply;
				status = cmWebConnectionState.AUTH_SUCCESS;
			} else {
				lastError = reply != null && !string.IsNullOrEmpty(reply.message) ? reply.message : describe(packet);
				status = cmWebConnectionState.AUTH_FAILED;
			}
		}

		/// <summary>
		/// Asks for a new attempt at the current rubric; the reply raises onAssignmentRequestReply.
		/// </summary>
		public void requestAssignmentAttempt() {
			session.assignment_attempt = "New";
			post(AssignmentURL, new { token = session.token, course_section_id = session.course_section_id, rubric_version_id = session.rubric_version_id }, packet => {
				AssignmentAttemptPacketReply reply = parse<AssignmentAttemptPacketReply>(packet);
				bool success = packet.Status == cmPacket.STATUS.SUCCESS && reply != null && reply.success && !string.IsNullOrEmpty(reply.assignment_attempt_id);
				session.assignment_attempt = success ? reply.assignment_attempt_id : string.Empty;
				if (!success) lastError = describe(packet);
				if (onAssignmentRequestReply != null) onAssignmentRequestReply(this, success, session.assignment_attempt);
			});
		}

		public void sendMetrics(List<cmEvent> events, Action<bool> done) {
			List<object> metrics = new List<object>();
			foreach (cmEvent e in events) {
				metrics.Add(new { id = e.ID, @class = e.Class, priority = e.Priority, type = e.Type, description = e.Description, value = e.Value, time = e.Time, access = e.Access });
			}
			post(MetricURL, new { token = session.token, assignment_attempt_id = session.assignment_attempt, metrics = metrics }, packet => {
				PacketReply reply = parse<PacketReply>(packet);
				done(packet.Status == cmPacket.STATUS.SUCCESS && reply != null && reply.success);
			});
		}

		public void close() {
			worker.stop();
		}

		protected cmPacket post(string url, object body, cmPacket.ReplyDelegate onReply) {
			cmPacket packet = new cmPacket(url, null, JsonConvert.SerializeObject(body));
			packet.OnReply += onReply;
			worker.send(packet);
			return packet;
		}

		protected static T parse<T>(cmPacket packet) where T : class {
			try {
				return JsonConvert.DeserializeObject<T>(packet.ReplyMessage);
			} catch (JsonException) {
				return null;
			}
		}

		/// <summary>
		/// The reply when it came, else one with success false and the error as message.
		/// </summary>
		protected T parseOrFail<T>(cmPacket packet) where T : PacketReply, new() {
			T reply = packet.Status == cmPacket.STATUS.SUCCESS ? parse<T>(packet) : null;
			if (reply == null) {
				reply = new T();
				reply.success = false;
				reply.message = describe(packet);
			}
			return reply;
		}

		private static bool noAnswer(cmPacket packet) {
			return packet.Status == cmPacket.STATUS.FAILED && string.IsNullOrEmpty(packet.ReplyStatusCode);
		}

		/// <summary>
		/// A failed name lookup through a configured proxy starts with "ProxyNameResolution".
		/// </summary>
		protected string describe(cmPacket packet) {
			Exception e = packet.ReplyException;
			if (e == null) return packet.ReplyStatusCode + " " + packet.ReplyStatus;
			string text = e.GetType().Name + ": " + e.Message;
			for (Exception inner = e.InnerException; inner != null; inner = inner.InnerException) {
				text += " (" + inner.Message + ")";
				SocketException socket = inner as SocketException;
				if (socket != null && socket.SocketErrorCode == SocketError.HostNotFound && !string.IsNullOrEmpty(ProxyServer)) {
					text = "ProxyNameResolutionFailure: " + text;
				}
			}
			return text;
		}
	}
}
