using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ProtoBuf;
using ProtoBuf.Meta;
using UnityEngine;

namespace Utils {

	/// <summary>
	/// Logging, save files and protobuf, settings helpers and the name filter.
	/// </summary>
	public class GlobalUtils : MonoBehaviorSingleton<GlobalUtils> {

		public bool applicationQuitting;

		public static int recommendedQuality;
		public Resolution[] resolutions;
		public Resolution nativeRes;

		// Words a song name may not contain, matched at the start of a word in any case.
		static readonly string[] badWords = {"fuck", "shit", "cunt", "bitch", "asshole", "bastard", "whore", "slut", "wank", "twat"};
		static readonly Regex badWordPattern = new Regex(@"\b(" + string.Join("|", badWords) + @")\w*", RegexOptions.IgnoreCase);

		static readonly char[] badFileNameChars = Path.GetInvalidFileNameChars().Union("<>:\"/\\|?*").ToArray();

		/// <summary>
		/// The save model: GameData is written as its subtypes and read back as GameData, and the
		/// engine's Vector2 and Color32 go through their surrogates.
		/// </summary>
		static GlobalUtils() {
			RuntimeTypeModel model = RuntimeTypeModel.Default;
			model[typeof(GameData)].AddSubType(10, typeof(CampaignGameData)).AddSubType(11, typeof(CreativeGameData));
			model.Add(typeof(Vector2), false).SetSurrogate(typeof(Vector2Surrogate));
			model.Add(typeof(Color32), false).SetSurrogate(typeof(Color32Surrogate));
		}

		void Awake() {
			resolutions = Screen.resolutions;
			nativeRes = Screen.currentResolution;
			int top = QualitySettings.names.Length - 1;
			recommendedQuality = SystemInfo.systemMemorySize >= 8192 ? top : top / 2;
		}

		void OnApplicationQuit() {
			applicationQuitting = true;
		}

		public static void DebugLog(object message) { Debug.Log(message); }
		public static void DebugLog(object message, UnityEngine.Object context) { Debug.Log(message, context); }
		public static void DebugLogWarning(object message) { Debug.LogWarning(message); }
		public static void DebugLogWarning(object message, UnityEngine.Object context) { Debug.LogWarning(message, context); }
		public static void DebugLogError(object message) { Debug.LogError(message); }
		public static void DebugLogError(object message, UnityEngine.Object context) { Debug.LogError(message, context); }

		public void SetQualityLevel(int level) {
			QualitySettings.SetQualityLevel(level, true);
		}

		#region Save files

		/// <summary>
		/// The save file for a path relative to persistentDataPath, e.g. "Songs/My Song" gives
		/// ".../Songs/My Song.xml".
		/// </summary>
		public static string GetXMLSavePath(string relativePath) {
			return Path.Combine(Application.persistentDataPath, relativePath + ".xml");
		}

		public static bool XMLFileExists(string relativePath) {
			return File.Exists(GetXMLSavePath(relativePath));
		}

		/// <summary>
		/// Replaces characters that are not allowed in file names on any platform with '_'.
		/// </summary>
		public static string SanitizeFileName(string name) {
			char[] chars = name.ToCharArray();
			for (int i = 0; i < chars.Length; i++) {
				if (Array.IndexOf(badFileNameChars, chars[i]) >= 0) chars[i] = '_';
			}
			return new string(chars);
		}

		// fileExtension: both forms name the same file, relativePath + ".xml", so the *.xml folder
		// listings and GetXMLSavePath find what was saved either way (robots pass false).
		public static void SaveProtoBuf<T>(T obj, string relativePath, bool fileExtension = true) {
			string path = GetXMLSavePath(relativePath);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (FileStream stream = File.Create(path)) {
				Serializer.Serialize(stream, obj);
			}
		}

		/// <summary>
		/// Null when there is no such file or it can't be read.
		/// </summary>
		public static T LoadProtoBuf<T>(string relativePath, bool fileExtension = true) where T : class {
			return DeserializeTextAssetFromPath<T>(GetXMLSavePath(relativePath));
		}

		public static T DeserializeTextAssetFromPath<T>(string fullPath) where T : class {
			try {
				using (FileStream stream = File.OpenRead(fullPath)) {
					return Serializer.Deserialize<T>(stream);
				}
			} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ProtoException) {
				DebugLogWarning("Couldn't read " + typeof(T).Name + " from " + fullPath + ": " + e.Message);
				return null;
			}
		}

		/// <summary>
		/// Reads a TextAsset under Resources, e.g. "Songs/001 Holo-Horizon"; null when it is missing.
		/// </summary>
		public static T DeserializeTextAssetFromResources<T>(string resourcePath) where T : class {
			TextAsset asset = Resources.Load<TextAsset>(resourcePath.Replace(Path.DirectorySeparatorChar, '/'));
			if (asset == null) {
				DebugLogWarning("No resource " + resourcePath);
				return null;
			}
			return ProtoBufFromByteArray<T>(asset.bytes);
		}

		public static T ProtoBufFromByteArray<T>(byte[] data) {
			using (MemoryStream stream = new MemoryStream(data)) {
				return Serializer.Deserialize<T>(stream);
			}
		}

		/// <summary>
		/// Base64 of the protobuf bytes, which survives JSON strings and the sign-in data store.
		/// </summary>
		public static string ProtoBufToString<T>(T obj) {
			using (MemoryStream stream = new MemoryStream()) {
				Serializer.Serialize(stream, obj);
				return Convert.ToBase64String(stream.ToArray());
			}
		}

		public static T ProtoBufFromString<T>(string data) {
			return ProtoBufFromByteArray<T>(Convert.FromBase64String(data));
		}

		[ProtoContract]
		public struct Vector2Surrogate {
			[ProtoMember(1)] public float x;
			[ProtoMember(2)] public float y;
			public static implicit operator Vector2Surrogate(Vector2 v) { return new Vector2Surrogate { x = v.x, y = v.y }; }
			public static implicit operator Vector2(Vector2Surrogate s) { return new Vector2(s.x, s.y); }
		}

		[ProtoContract]
		public struct Color32Surrogate {
			[ProtoMember(1)] public byte r;
			[ProtoMember(2)] public byte g;
			[ProtoMember(3)] public byte b;
			[ProtoMember(4)] public byte a;
			public static implicit operator Color32Surrogate(Color32 c) { return new Color32Surrogate { r = c.r, g = c.g, b = c.b, a = c.a }; }
			public static implicit operator Color32(Color32Surrogate s) { return new Color32(s.r, s.g, s.b, s.a); }
		}

		#endregion

		public static T StringToEnum<T>(string value) {
			return (T)Enum.Parse(typeof(T), value, true);
		}

		/// <summary>
		/// Where value lies between min and max, as 0 to 1.
		/// </summary>
		public static float Normalize(float value, float min, float max) {
			return (value - min) / (max - min);
		}

		public static float Denormalize(float t, float min, float max) {
			return min + t * (max - min);
		}

		/// <summary>
		/// Gives every vertex of the mesh the colour.
		/// </summary>
		public static void ChangeVertColor(Mesh mesh, Color color) {
			Color[] colors = new Color[mesh.vertexCount];
			for (int i = 0; i < colors.Length; i++) colors[i] = color;
			mesh.colors = colors;
		}

		public bool ContainsBadFuckingWords(string text) {
			return badWordPattern.IsMatch(text);
		}

		/// <summary>
		/// Stars out each bad word, keeping the length.
		/// </summary>
		public string ReplaceBadFuckingWords(string text) {
			return badWordPattern.Replace(text, m => new string('*', m.Length));
		}
	}

	public static class StringExtensions {

		public static bool ContainsCaseInsensitive(this string text, string value) {
			return text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
		}
	}
}
