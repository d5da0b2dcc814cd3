// Stand-in for the SABLE learning portal, a sign-in service that is not here: an HTTP server on 127.0.0.1 that
// answers the JSON POSTs of the game's SABLE v2 client. It knows the accounts of its settings file, gives each
// sign-in a token and the account's course sections, creates assignment attempts, keeps data-store entries per
// attempt, and records the attempts it gives with their user and rubric version id (Attempts, also printed) and the
// metrics it gets (Metrics) so tests can read them. Replies are {"success": bool, "message": string, ...}; a refused
// request answers 401 or 404 with success false.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SablePortal {
	public class PortalServer : IDisposable {
		public const string AuthPath = "api/v2/users/authenticate";
		public const string AssignmentPath = "api/v2/assignment_attempts";
		public const string MetricPath = "api/v2/metrics";
		public const string DataSavePath = "api/v2/assignment_attempts";
		public const string ForgotPasswordPath = "users/password/new";

		public class Section { public string id, name; }
		public class Account { public string email, password; public Section[] course_sections = new Section[0]; }
		class Settings { public Account[] accounts = new Account[0]; }
		class Attempt { public string id, email, courseSection, rubricVersionId, data, updated; }
		public class AttemptRecord { public string Id, Email, RubricVersionId; }
		public class MetricRecord { public string AttemptId; public JObject Metric; }

		readonly Account[] accounts;
		readonly object gate = new object();
		readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
		readonly Dictionary<string, Attempt> attempts = new Dictionary<string, Attempt>();
		readonly List<MetricRecord> metrics = new List<MetricRecord>();
		HttpListener listener;
		int nextAttempt = 1;

		public PortalServer(string settingsPath) {
			accounts = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(settingsPath)).accounts ?? new Account[0];
		}

		public int Port { get; private set; }
		public string BaseURL { get { return "http://127.0.0.1:" + Port + "/"; } }
		public string AuthenticationURL { get { return BaseURL + AuthPath; } }
		public string AssignmentURL { get { return BaseURL + AssignmentPath; } }
		public string MetricURL { get { return BaseURL + MetricPath; } }
		public string DataSaveURL { get { return BaseURL + DataSavePath; } }
		public string ForgotPasswordURL { get { return BaseURL + ForgotPasswordPath; } }

		// Listens on the port, or on a free one when port is 0.
		public void Start(int port = 0) {
			if (port == 0) {
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			listener = new HttpListener();
			listener.Prefixes.Add(BaseURL);
			listener.Start();
			new Thread(serve) { IsBackground = true, Name = "SablePortal" }.Start();
		}

		public void Stop() {
			if (listener == null) return;
			listener.Close();
			listener = null;
		}

		public void Dispose() {
			Stop();
		}

		public List<MetricRecord> Metrics {
			get { lock (gate) return metrics.ToList(); }
		}

		public List<AttemptRecord> Attempts {
			get { lock (gate) return attempts.Values.Select(a => new AttemptRecord { Id = a.id, Email = a.email, RubricVersionId = a.rubricVersionId }).ToList(); }
		}

		public string StoredData(string attemptId) {
			lock (gate) return attempts.TryGetValue(attemptId, out Attempt a) ? a.data : null;
		}

		// The game's server.conf (cmConfiguration as XML) pointing at this server.
		public void WriteServerConf(string path) {
			string[][] fields = {
				new[] { "Server", "SABLEv2" }, new[] { "AuthenticationURL", AuthenticationURL }, new[] { "AssignmentURL", AssignmentURL },
				new[] { "MetricURL", MetricURL }, new[] { "ForgotPasswordURL", ForgotPasswordURL }, new[] { "DataSaveURL", DataSaveURL } };
			StringBuilder xml = new StringBuilder("<?xml version=\"1.0\"?>\n<cmConfiguration>\n");
			foreach (string[] f in fields) xml.Append("  <" + f[0] + ">" + f[1] + "</" + f[0] + ">\n");
			File.WriteAllText(path, xml.Append("</cmConfiguration>\n").ToString());
		}

		void serve() {
			HttpListener l = listener;
			while (l.IsListening) {
				HttpListenerContext context;
				try {
					context = l.GetContext();
				} catch (Exception) {
					return;
				}
				try {
					handle(context);
				} catch (Exception e) {
					Console.Error.WriteLine("SablePortal: " + e.Message);
					try { answer(context, 500, fail(e.Message)); } catch (Exception) { }
				}
			}
		}

		void handle(HttpListenerContext context) {
			string path = context.Request.Url.AbsolutePath.Trim('/');
			// This serves only a fixed notice, and no password can be reset through it.
			if (path == ForgotPasswordPath) {
				byte[] page = Encoding.UTF8.GetBytes("<html><body>Password reset is not available on the stand-in.</body></html>");
				context.Response.ContentType = "text/html";
				context.Response.OutputStream.Write(page, 0, page.Length);
				context.Response.Close();
				return;
			}
			JObject body;
			using (StreamReader reader = new StreamReader(context.Request.InputStream)) {
				string text = reader.ReadToEnd();
				body = text.Length > 0 ? JObject.Parse(text) : new JObject();
			}
			lock (gate) {
				if (path == AuthPath) {
					answer(context, authenticate(body));
					return;
				}
				string email;
				if (!tokens.TryGetValue((string)body["token"] ?? string.Empty, out email)) {
					answer(context, 401, fail("invalid token"));
					return;
				}
				JObject reply;
				if (path == AssignmentPath) reply = newAttempt(email, body);
				else if (path == MetricPath) reply = addMetrics(email, body);
				else if (path == DataSavePath + "/data_store/list") reply = list(email, body);
				else if (path == DataSavePath + "/data_store/retrieve") reply = retrieve(email, body);
				else if (path == DataSavePath + "/data_store/store") reply = store(email, body);
				else {
					answer(context, 404, fail("no such endpoint"));
					return;
				}
				answer(context, reply);
			}
		}

		JObject authenticate(JObject body) {
			Account account = accounts.FirstOrDefault(a => a.email == (string)body["email"] && a.password == (string)body["password"]);
			if (account == null) return null;
			string token = Guid.NewGuid().ToString("N");
			tokens[token] = account.email;
			JObject reply = ok();
			reply["token"] = token;
			reply["available_course_sections"] = JArray.FromObject(account.course_sections);
			return reply;
		}

		JObject newAttempt(string email, JObject body) {
			Attempt a = new Attempt { id = (nextAttempt++).ToString(), email = email, courseSection = (string)body["course_section_id"], rubricVersionId = (string)body["rubric_version_id"] };
			attempts[a.id] = a;
			Console.WriteLine("SablePortal: assignment attempt " + a.id + " for " + email + ", rubric version id " + a.rubricVersionId);
			JObject reply = ok();
			reply["assignment_attempt_id"] = a.id;
			return reply;
		}

		JObject addMetrics(string email, JObject body) {
			Attempt a = attemptOf(email, body);
			if (a == null) return null;
			foreach (JObject m in (body["metrics"] as JArray ?? new JArray()).OfType<JObject>()) {
				metrics.Add(new MetricRecord { AttemptId = a.id, Metric = m });
			}
			return ok();
		}

		// The account's saved attempts in the course section.
		JObject list(string email, JObject body) {
			string section = (string)body["course_section_id"];
			JArray packages = new JArray();
			foreach (Attempt a in attempts.Values.Where(a => a.email == email && a.data != null && a.courseSection == section)) {
				packages.Add(new JObject { ["assignID"] = a.id, ["courseID"] = a.courseSection, ["updatedDate"] = a.updated });
			}
			JObject reply = ok();
			reply["packages"] = packages;
			return reply;
		}

		JObject retrieve(string email, JObject body) {
			Attempt a = attemptOf(email, body);
			if (a == null || a.data == null) return null;
			JObject reply = ok();
			reply["data"] = a.data;
			return reply;
		}

		JObject store(string email, JObject body) {
			Attempt a = attemptOf(email, body);
			if (a == null) return null;
			a.data = (string)body["data"] ?? string.Empty;
			a.updated = DateTime.UtcNow.ToString("o");
			return ok();
		}

		Attempt attemptOf(string email, JObject body) {
			Attempt a;
			return attempts.TryGetValue((string)body["assignment_attempt_id"] ?? string.Empty, out a) && a.email == email ? a : null;
		}

		static JObject ok() {
			return new JObject { ["success"] = true, ["message"] = string.Empty };
		}

		static JObject fail(string message) {
			return new JObject { ["success"] = false, ["message"] = message };
		}

		// A null reply is a refusal: 401 for sign-in, 404 for an unknown attempt.
		void answer(HttpListenerContext context, JObject reply) {
			if (reply != null) answer(context, 200, reply);
			else if (context.Request.Url.AbsolutePath.Trim('/') == AuthPath) answer(context, 401, fail("invalid email or password"));
			else answer(context, 404, fail("no such assignment attempt"));
		}

		static void answer(HttpListenerContext context, int status, JObject reply) {
			byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}
}
