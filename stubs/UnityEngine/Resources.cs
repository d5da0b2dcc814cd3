// Stand-in for UnityEngine.Resources and TextAsset (engine absent): any file under Resources/ beside the build output
// loads as a TextAsset; other assets are what the start registers (Resources.Register, the stand-in's own).
// Paths have no extension and match case-insensitively.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine {
	public class TextAsset : Object {
		internal string file;
		byte[] data;
		internal TextAsset(string file) { this.file = file; name = Path.GetFileNameWithoutExtension(file); }
		public byte[] bytes => data ??= File.ReadAllBytes(file);
		public string text { get { using (var r = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true)) return r.ReadToEnd(); } }
		public override string ToString() => text;
	}

	public static class Resources {
		static readonly List<(string path, Object asset)> registry = new List<(string, Object)>();
		static readonly Dictionary<string, TextAsset> loaded = new Dictionary<string, TextAsset>();
		static readonly HashSet<Object> deserialized = new HashSet<Object>();

		static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
		static string Norm(string p) => p.Replace('\\', '/').Trim('/');

		// Registers an asset under a Resources path (no extension). A GameObject becomes a prefab: it leaves its scene
		// and gets no messages (create it inside Player.Build, or register it before adding components, so no Awake runs).
		public static void Register(string path, Object asset) {
			if (asset is GameObject go) {
				if (go.transform.parent != null) go.transform.SetParent(null);
				go.PlaceRoot(null);
			}
			registry.Add((Norm(path), asset));
		}

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type systemTypeInstance) {
			path = Norm(path);
			foreach (var (p, a) in registry)
				if (a != null && string.Equals(p, path, StringComparison.OrdinalIgnoreCase) && systemTypeInstance.IsInstanceOfType(a)) return Deserialized(a);
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			var f = Files(path).FirstOrDefault(x => x.isFile);
			return f.path == null ? null : Text(f.path);
		}

		public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
		// Everything at the path or in the folder at the path, subfolders included.
		public static Object[] LoadAll(string path, Type systemTypeInstance) {
			path = Norm(path);
			var r = new List<Object>();
			foreach (var (p, a) in registry)
				if (a != null && systemTypeInstance.IsInstanceOfType(a) && (path.Length == 0 || string.Equals(p, path, StringComparison.OrdinalIgnoreCase)
					|| p.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase))) r.Add(Deserialized(a));
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				foreach (var (f, isFile) in Files(path)) {
					if (isFile) { r.Add(Text(f)); break; }
					foreach (var x in Directory.GetFiles(f, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal))
						if (!x.EndsWith(".meta")) r.Add(Text(x));
				}
			return r.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets() {
			var op = new AsyncOperation();
			Player.operations.Add(op);
			return op;
		}

		internal static void Reset() { registry.Clear(); loaded.Clear(); deserialized.Clear(); }

		// Unity deserializes an asset when it loads it.
		static Object Deserialized(Object a) {
			if (a is ISerializationCallbackReceiver r && deserialized.Add(a)) r.OnAfterDeserialize();
			return a;
		}

		static TextAsset Text(string file) {
			if (!loaded.TryGetValue(file, out var t)) loaded[file] = t = new TextAsset(file);
			return t;
		}

		// Files named path.* (isFile) and a folder named path, matched case-insensitively.
		static IEnumerable<(string path, bool isFile)> Files(string path) {
			string dir = Root;
			var parts = path.Length == 0 ? new string[0] : path.Split('/');
			for (int i = 0; i < parts.Length - 1; i++) {
				if (!Directory.Exists(dir)) yield break;
				dir = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
				if (dir == null) yield break;
			}
			if (!Directory.Exists(dir)) yield break;
			if (parts.Length == 0) { yield return (dir, false); yield break; }
			string last = parts[parts.Length - 1];
			foreach (var f in Directory.GetFiles(dir).OrderBy(x => x, StringComparer.Ordinal))
				if (!f.EndsWith(".meta") && string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase)) yield return (f, true);
			foreach (var d in Directory.GetDirectories(dir))
				if (string.Equals(Path.GetFileName(d), last, StringComparison.OrdinalIgnoreCase)) yield return (d, false);
		}
	}
}
