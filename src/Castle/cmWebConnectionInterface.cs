namespace Castle {
	/// <summary>
	/// One signed-in session with the learning portal (SABLE) or the research server.
	/// </summary>
	public interface cmWebConnectionInterface {
		cmWebConnectionState AuthenticationStatus { get; }
		string AssignmentID { get; }
		string CourseSectionID { get; }
		event Defines.AssignmentRequestDelegate onAssignmentRequestReply;

		/// <summary>
		/// Moves the status to ATTEMPT_AUTH at once; the reply moves it on.
		/// </summary>
		void startAuthenication(string email, string password);
		string ForgotPasswordURL { get; }
		string LastError { get; }
		string ProxyServer { get; set; }
		void close();
	}
}
