// Stands in for SimpleFirebaseUnity's DataSnapshot: a reply's JSON as plain values (Dictionary<string, object>
// in reply order, List<object>, long, double, bool, string), its keys and a typed view.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SimpleFirebaseUnity
{
	public class DataSnapshot
	{
		readonly object value;

		public DataSnapshot(string json)
		{
			value = string.IsNullOrEmpty(json) ? null : Plain(JToken.Parse(json));
		}

		public object RawValue { get { return value; } }

		public List<string> Keys {
			get {
				var dict = value as Dictionary<string, object>;
				return dict == null ? null : new List<string>(dict.Keys);
			}
		}

		public T Value<T>()
		{
			return value is T ? (T)value : default(T);
		}

		static object Plain(JToken token)
		{
			switch (token.Type) {
				case JTokenType.Object:
					var dict = new Dictionary<string, object>();
					foreach (var p in (JObject)token) dict[p.Key] = Plain(p.Value);
					return dict;
				case JTokenType.Array:
					var list = new List<object>();
					foreach (var t in (JArray)token) list.Add(Plain(t));
					return list;
				case JTokenType.Integer: return token.Value<long>();
				case JTokenType.Float: return token.Value<double>();
				case JTokenType.Boolean: return token.Value<bool>();
				case JTokenType.Null: return null;
				default: return token.ToString();
			}
		}
	}
}
