namespace Castle {
	/// <summary>
	/// The research server client: one server URL with "/authenticate", "/assignment_attempts",
	/// "/metrics" and "/password/new" under it.
	/// </summary>
	public class cmWebConnection_ResearchAPI : cmWebConnection {
		protected cmWebConnection_ResearchAPI(string serverURL, string appName, string appKey)
			: base(serverURL + "/authenticate", serverURL + "/assignment_attempts", serverURL + "/metrics", serverURL + "/password/new", appName, appKey, string.Empty) { }

		public static cmWebConnectionInterface makeWebConnection(string serverURL, string appName, string appKey) {
			return new cmWebConnection_ResearchAPI((serverURL ?? string.Empty).TrimEnd('/'), appName, appKey);
		}
	}
}
