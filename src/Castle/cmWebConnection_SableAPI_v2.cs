using cmSableAPI_v2;

namespace Castle {
	/// <summary>
	/// The SABLE v2 client made from a cmConfiguration. Besides sign-in, assignment attempts and metrics
	/// it keeps the student's saved data, by JSON POSTs under DataSaveURL:
	/// "/data_store/list" {token, course_section_id} -> ListStoreDataPacketReply,
	/// "/data_store/retrieve" {token, assignment_attempt_id} -> RetrieveDatePacketReply,
	/// "/data_store/store" {token, assignment_attempt_id, data} -> StoreDatePacketReply.
	/// Reply delegates run on the connection's worker thread; a failed request gives success false.
	/// </summary>
	public class cmWebConnection_SableAPI_v2 : cmWebConnection {
		public delegate void ReplyDataStoreListDelegate(cmPacket sender, ListStoreDataPacketReply reply);
		public delegate void ReplyDataRetrieveDelegate(cmPacket sender, RetrieveDatePacketReply reply);
		public delegate void ReplyDataStoreDelegate(cmPacket sender, StoreDatePacketReply reply);

		protected string dataSaveURL;

		public cmWebConnection_SableAPI_v2(cmConfiguration config, string appName, string appKey, string appVersion)
			: base(config.AuthenticationURL, config.AssignmentURL, config.MetricURL, config.ForgotPasswordURL, appName, appKey, appVersion) {
			dataSaveURL = (config.DataSaveURL ?? string.Empty).TrimEnd('/');
			ProxyServer = config.ProxyURL;
		}

		public string RubricVersionID {
			get { return session.rubric_version_id; }
			set { session.rubric_version_id = value ?? string.Empty; }
		}

		public void requestDataStoreList(ReplyDataStoreListDelegate callback) {
			post(dataSaveURL + "/data_store/list", new { token = session.token, course_section_id = session.course_section_id },
			     packet => { if (callback != null) callback(packet, parseOrFail<ListStoreDataPacketReply>(packet)); });
		}

		public void loadFromDataStore(string assignID, ReplyDataRetrieveDelegate callback) {
			post(dataSaveURL + "/data_store/retrieve", new { token = session.token, assignment_attempt_id = assignID },
			     packet => { if (callback != null) callback(packet, parseOrFail<RetrieveDatePacketReply>(packet)); });
		}

		public void saveToDataStore(string assignID, string data, ReplyDataStoreDelegate callback) {
			post(dataSaveURL + "/data_store/store", new { token = session.token, assignment_attempt_id = assignID, data = data },
			     packet => { if (callback != null) callback(packet, parseOrFail<StoreDatePacketReply>(packet)); });
		}
	}
}
