namespace Castle {
	/// <summary>
	/// The SABLE v1 client: sign-in, assignment attempts and metrics at the configuration's URLs.
	/// </summary>
	public class cmWebConnection_SableAPI_v1 : cmWebConnection {
		public cmWebConnection_SableAPI_v1(cmConfiguration config, string appName)
			: base(config.AuthenticationURL, config.AssignmentURL, config.MetricURL, config.ForgotPasswordURL, appName, string.Empty, string.Empty) {
			ProxyServer = config.ProxyURL;
		}
	}
}
