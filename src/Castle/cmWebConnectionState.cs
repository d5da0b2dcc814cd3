namespace Castle {
	/// <summary>
	/// Sign-in state of a web connection.
	/// </summary>
	public enum cmWebConnectionState {
		NOT_AUTHENTICATED,
		ATTEMPT_AUTH,
		AUTH_SUCCESS,
		AUTH_FAILED,
		CANNOT_FIND_SERVER
	}
}
