/*
 * Builds a SABLE connection from four separately given URLs and an app name, and passes empty
 * strings to the shared cmWebConnection base as the app key and version.
 */
namespace Castle {
	/// <summary>
	/// The first SABLE client, made from its four URLs.
	/// </summary>
	public class cmWebConnection_SableAPI : cmWebConnection {
		protected cmWebConnection_SableAPI(string authURL, string assignmentURL, string metricURL, string forgotPasswordURL, string appName)
			: base(authURL, assignmentURL, metricURL, forgotPasswordURL, appName, string.Empty, string.Empty) { }

		public static cmWebConnection_SableAPI makeWebConnection(string authURL, string assignmentURL, string metricURL, string forgotPasswordURL, string appName) {
			return new cmWebConnection_SableAPI(authURL, assignmentURL, metricURL, forgotPasswordURL, appName);
		}
	}
}
