// Stands in for the Firebase Realtime Database server behind SimpleFirebaseUnity: the database of a host is a
// JSON tree kept in <FIREBASE_DIR or persistentDataPath/firebase>/<host>.json; reads answer the REST query
// parameters FirebaseParam makes (orderBy $key or a child, limitToFirst/Last, startAt, endAt, equalTo) as Firebase
// defines them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace SimpleFirebaseUnity
{
	internal static class FirebaseStore
	{
		const string PushChars = "-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz";
		static long lastPushTime = -1;
		static readonly int[] lastRandom = new int[12];
		static readonly Random random = new Random();

		public static string Folder {
			get {
				string dir = Environment.GetEnvironmentVariable("FIREBASE_DIR");
				return string.IsNullOrEmpty(dir) ? Path.Combine(UnityEngine.Application.persistentDataPath, "firebase") : dir;
			}
		}

		public static string FileFor(string host)
		{
			foreach (char c in Path.GetInvalidFileNameChars()) host = host.Replace(c, '_');
			return Path.Combine(Folder, host + ".json");
		}

		static JObject Load(string host)
		{
			string file = FileFor(host);
			return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
		}

		static void Save(string host, JObject root)
		{
			Directory.CreateDirectory(Folder);
			File.WriteAllText(FileFor(host), root.ToString());
		}

		static string[] Segments(string path)
		{
			return path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
		}

		// The node at the path under node, or null.
		static JToken Node(JToken node, string path)
		{
			foreach (string s in Segments(path)) {
				node = node is JObject ? ((JObject)node)[s] : null;
				if (node == null) return null;
			}
			return node;
		}

		public static JToken Get(string host, string path, string query)
		{
			return Query(Node(Load(host), path), ParseQuery(query));
		}

		public static void Set(string host, string path, JToken value)
		{
			JObject root = Load(host);
			string[] segs = Segments(path);
			if (segs.Length == 0) {
				// Only an object can become the whole database here. Any other value leaves it
				// empty, including a primitive that Firebase would store at the root, and this
				// branch does no pruning.
				root = value as JObject ?? new JObject();
			} else {
				JObject parent = root;
				for (int i = 0; i < segs.Length - 1; i++) {
					var next = parent[segs[i]] as JObject;
					if (next == null) { next = new JObject(); parent[segs[i]] = next; }
					parent = next;
				}
				if (IsEmpty(value)) parent.Remove(segs[segs.Length - 1]);
				else parent[segs[segs.Length - 1]] = value.DeepClone();
				Prune(root);
			}
			Save(host, root);
		}

		public static string Push(string host, string path, JToken value)
		{
			string key = NextPushKey();
			Set(host, path.TrimEnd('/') + "/" + key, value);
			return key;
		}

		static bool IsEmpty(JToken t)
		{
			return t == null || t.Type == JTokenType.Null || (t is JObject && !((JObject)t).HasValues);
		}

		// Firebase keeps no empty objects: a parent whose last child went goes too.
		static void Prune(JObject o)
		{
			foreach (var p in o.Properties().ToList()) {
				var child = p.Value as JObject;
				if (child == null) continue;
				Prune(child);
				if (!child.HasValues) p.Remove();
			}
		}

		// 8 characters of the push time in milliseconds, then 12 random ones, raised by one for pushes in
		// the same millisecond, so keys sort in push order.
		static string NextPushKey()
		{
			long now = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), lastPushTime);
			if (now == lastPushTime) {
				int i = 11;
				while (i >= 0 && lastRandom[i] == 63) lastRandom[i--] = 0;
				if (i >= 0) lastRandom[i]++; else now++;
			} else {
				for (int i = 0; i < 12; i++) lastRandom[i] = random.Next(64);
			}
			lastPushTime = now;
			var chars = new char[20];
			for (int i = 7; i >= 0; i--) { chars[i] = PushChars[(int)(now % 64)]; now /= 64; }
			for (int i = 0; i < 12; i++) chars[8 + i] = PushChars[lastRandom[i]];
			return new string(chars);
		}

		static Dictionary<string, JToken> ParseQuery(string query)
		{
			var result = new Dictionary<string, JToken>();
			foreach (string part in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)) {
				int eq = part.IndexOf('=');
				string name = part.Substring(0, eq), raw = Uri.UnescapeDataString(part.Substring(eq + 1));
				result[name] = JToken.Parse(raw);
			}
			return result;
		}

		static JToken Query(JToken node, Dictionary<string, JToken> q)
		{
			// Firebase rejects limit or range parameters that come without orderBy; here they are
			// ignored and the whole node comes back.
			if (!q.ContainsKey("orderBy")) return node;
			if (q.ContainsKey("equalTo") && (q.ContainsKey("startAt") || q.ContainsKey("endAt")))
				throw new FirebaseError(HttpStatusCode.BadRequest, "equalTo cannot be combined with startAt or endAt");
			var obj = node as JObject;
			if (obj == null) return node;
			string orderBy = q["orderBy"].ToString();
			// Any orderBy other than "$key" is read as a child path, so "$value" finds no child
			// and every entry ranks as null, whereas Firebase orders by the values themselves.
			bool byKey = orderBy == "$key";
			Func<JProperty, JToken> orderValue = p => byKey ? new JValue(p.Name) : Node(p.Value, orderBy);
			Comparison<JToken> cmp = (a, b) => byKey ? CompareKeys(a.ToString(), b.ToString()) : CompareValues(a, b);
			var children = obj.Properties().ToList();
			children.Sort((a, b) => {
				int c = cmp(orderValue(a), orderValue(b));
				return c != 0 ? c : CompareKeys(a.Name, b.Name);
			});
			JToken v;
			if (q.TryGetValue("startAt", out v)) children = children.Where(p => cmp(orderValue(p), v) >= 0).ToList();
			if (q.TryGetValue("endAt", out v)) children = children.Where(p => cmp(orderValue(p), v) <= 0).ToList();
			if (q.TryGetValue("equalTo", out v)) children = children.Where(p => cmp(orderValue(p), v) == 0).ToList();
			if (q.TryGetValue("limitToFirst", out v)) children = children.Take(v.Value<int>()).ToList();
			if (q.TryGetValue("limitToLast", out v)) children = children.Skip(Math.Max(0, children.Count - v.Value<int>())).ToList();
			// The reply keeps the sorted order, while Firebase's REST replies give filtered
			// children in no set order.
			var result = new JObject();
			foreach (var p in children) result[p.Name] = p.Value.DeepClone();
			return result;
		}

		// Keys that are 32-bit integers come first in numeric order, then the rest in string order.
		static int CompareKeys(string a, string b)
		{
			int ia, ib;
			bool na = int.TryParse(a, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out ia);
			bool nb = int.TryParse(b, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out ib);
			if (na && nb) return ia.CompareTo(ib);
			if (na != nb) return na ? -1 : 1;
			return string.CompareOrdinal(a, b);
		}

		// Firebase's order: null, false, true, numbers, strings, objects.
		static int CompareValues(JToken a, JToken b)
		{
			int ra = Rank(a), rb = Rank(b);
			if (ra != rb) return ra.CompareTo(rb);
			switch (ra) {
				case 1: return a.Value<bool>().CompareTo(b.Value<bool>());
				case 2: return a.Value<double>().CompareTo(b.Value<double>());
				case 3: return string.CompareOrdinal(a.ToString(), b.ToString());
				default: return 0;
			}
		}

		static int Rank(JToken t)
		{
			switch (t == null ? JTokenType.Null : t.Type) {
				case JTokenType.Null: return 0;
				case JTokenType.Boolean: return 1;
				case JTokenType.Integer: case JTokenType.Float: return 2;
				case JTokenType.String: return 3;
				default: return 4;
			}
		}
	}
}
