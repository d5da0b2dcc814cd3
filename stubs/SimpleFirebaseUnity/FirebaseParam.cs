// Stands in for SimpleFirebaseUnity's FirebaseParam: builds the REST query string (orderBy, limits, ranges)
// that the database stand-in answers as Firebase does.
using System.Globalization;
using Newtonsoft.Json;

namespace SimpleFirebaseUnity
{
	public struct FirebaseParam
	{
		string param;

		public string Parameter { get { return param ?? string.Empty; } }

		public static FirebaseParam Empty { get { return new FirebaseParam(); } }

		FirebaseParam Add(string parameter)
		{
			param = string.IsNullOrEmpty(param) ? parameter : param + "&" + parameter;
			return this;
		}

		FirebaseParam Add(string name, string value) { return Add(name + "=" + JsonConvert.ToString(value)); }
		FirebaseParam Add(string name, int value) { return Add(name + "=" + value.ToString(CultureInfo.InvariantCulture)); }

		public FirebaseParam OrderByKey() { return Add("orderBy", "$key"); }
		public FirebaseParam OrderByChild(string child) { return Add("orderBy", child); }
		public FirebaseParam LimitToFirst(int limit) { return Add("limitToFirst", limit); }
		public FirebaseParam LimitToLast(int limit) { return Add("limitToLast", limit); }
		public FirebaseParam StartAt(string start) { return Add("startAt", start); }
		public FirebaseParam EndAt(string end) { return Add("endAt", end); }
		public FirebaseParam EqualTo(string value) { return Add("equalTo", value); }
		public FirebaseParam EqualTo(int value) { return Add("equalTo", value); }
	}
}
