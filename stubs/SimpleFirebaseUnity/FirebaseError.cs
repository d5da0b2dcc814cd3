// Stands in for SimpleFirebaseUnity's FirebaseError: why a request failed, with its HTTP status.
using System;
using System.Net;

namespace SimpleFirebaseUnity
{
	public class FirebaseError : Exception
	{
		public HttpStatusCode Status { get; private set; }

		public FirebaseError(string message) : base(message) { }

		public FirebaseError(HttpStatusCode status, string message) : base(message)
		{
			Status = status;
		}

		public override string ToString() { return "FirebaseError " + (int)Status + ": " + Message; }
	}
}
