// Stands in for SimpleFirebaseUnity's Firebase reference: a path in a host's database with Child, GetValue,
// SetValue, Push and Delete. Each request is answered by the file-backed FirebaseStore on the next frame, on the
// main thread, through the success or failure callbacks (which Child(key, true) copies from its parent).
using System;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace SimpleFirebaseUnity
{
	public class Firebase
	{
		public Action<Firebase, DataSnapshot> OnGetSuccess, OnSetSuccess, OnPushSuccess, OnDeleteSuccess;
		public Action<Firebase, FirebaseError> OnGetFailed, OnSetFailed, OnPushFailed, OnDeleteFailed;

		readonly string host, fullKey;

		Firebase(string host, Firebase parent, string key)
		{
			this.host = host;
			fullKey = parent == null ? string.Empty : parent.fullKey + "/" + key.Trim('/');
		}

		public static Firebase CreateNew(string host, string credential = "")
		{
			return new Firebase(host, null, string.Empty);
		}

		public Firebase Child(string childKey, bool inheritCallback = false)
		{
			var child = new Firebase(host, this, childKey);
			if (inheritCallback) {
				child.OnGetSuccess = OnGetSuccess; child.OnGetFailed = OnGetFailed;
				child.OnSetSuccess = OnSetSuccess; child.OnSetFailed = OnSetFailed;
				child.OnPushSuccess = OnPushSuccess; child.OnPushFailed = OnPushFailed;
				child.OnDeleteSuccess = OnDeleteSuccess; child.OnDeleteFailed = OnDeleteFailed;
			}
			return child;
		}

		public void GetValue(FirebaseParam query) { GetValue(query.Parameter); }

		public void GetValue(string param = "")
		{
			Request(() => Json(FirebaseStore.Get(host, fullKey, param)), OnGetSuccess, OnGetFailed);
		}

		public void SetValue(object value, string param = "")
		{
			JToken data = ToToken(value);
			Request(() => { FirebaseStore.Set(host, fullKey, data); return Json(data); }, OnSetSuccess, OnSetFailed);
		}

		public void Push(object value, string param = "")
		{
			JToken data = ToToken(value);
			Request(() => new JObject { { "name", FirebaseStore.Push(host, fullKey, data) } }.ToString(), OnPushSuccess, OnPushFailed);
		}

		public void Delete(string param = "")
		{
			Request(() => { FirebaseStore.Set(host, fullKey, null); return "null"; }, OnDeleteSuccess, OnDeleteFailed);
		}

		static JToken ToToken(object value)
		{
			return value == null ? JValue.CreateNull() : JToken.FromObject(value);
		}

		static string Json(JToken token)
		{
			return token == null ? "null" : token.ToString(Formatting.None);
		}

		// The callbacks are taken when the request is made, as the library does.
		void Request(Func<string> answer, Action<Firebase, DataSnapshot> success, Action<Firebase, FirebaseError> failed)
		{
			Runner.Instance.StartCoroutine(Answer(answer, success, failed));
		}

		IEnumerator Answer(Func<string> answer, Action<Firebase, DataSnapshot> success, Action<Firebase, FirebaseError> failed)
		{
			yield return null;
			string json = null;
			FirebaseError error = null;
			try {
				json = answer();
			} catch (FirebaseError e) {
				error = e;
			} catch (Exception e) {
				error = new FirebaseError(e.Message);
			}
			if (error != null) {
				if (failed != null) failed(this, error);
			} else if (success != null) {
				success(this, new DataSnapshot(json));
			}
		}

		// The hidden object whose coroutines answer the requests.
		class Runner : MonoBehaviour
		{
			static Runner instance;

			public static Runner Instance {
				get {
					if (instance == null) {
						var go = new GameObject("SimpleFirebaseUnity");
						UnityEngine.Object.DontDestroyOnLoad(go);
						instance = go.AddComponent<Runner>();
					}
					return instance;
				}
			}
		}
	}
}
