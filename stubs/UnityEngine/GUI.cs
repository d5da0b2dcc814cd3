// Stand-in for UnityEngine (engine absent): immediate-mode GUI that draws nothing; styles measure text with a fixed-advance font model.
using System;

namespace UnityEngine {
	public class GUIContent {
		public string text;
		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyleState {
		public Color textColor = Color.black;
	}

	public class GUIStyle {
		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;
		public bool wordWrap;
		public static GUIStyle none => new GUIStyle();
		// Text metrics: each character advances half the font size; a line is 1.2 font sizes high (13 px default font).
		int Size => fontSize > 0 ? fontSize : 13;
		float Advance => Size * 0.5f;
		public float lineHeight => Mathf.Round(Size * 1.2f);
		/// <summary>
		/// Sizes come from character counts rather than from font glyphs as in Unity: "abc" at the
		/// default size 13 is 3 × 6.5 = 19.5 wide and Round(15.6) = 16 high.
		/// </summary>
		public Vector2 CalcSize(GUIContent c) {
			string[] lines = (c?.text ?? "").Split('\n');
			int longest = 0; foreach (var l in lines) longest = Math.Max(longest, l.Length);
			return new Vector2(longest * Advance, lines.Length * lineHeight);
		}
		public void CalcMinMaxWidth(GUIContent c, out float minWidth, out float maxWidth) {
			maxWidth = CalcSize(c).x;
			if (!wordWrap) { minWidth = maxWidth; return; }
			int word = 0; foreach (var w in (c?.text ?? "").Split(' ', '\n')) word = Math.Max(word, w.Length);
			minWidth = word * Advance;
		}
		public float CalcHeight(GUIContent c, float width) {
			string text = c?.text ?? "";
			if (!wordWrap) return text.Split('\n').Length * lineHeight;
			int perLine = Math.Max(1, (int)(width / Advance)), lines = 0;
			foreach (var para in text.Split('\n')) {
				int col = 0; lines++;
				foreach (var w in para.Split(' ')) {
					int need = col == 0 ? w.Length : col + 1 + w.Length;
					if (need > perLine && col > 0) { lines++; col = w.Length; } else col = need;
					while (col > perLine) { lines++; col -= perLine; }
				}
			}
			return lines * lineHeight;
		}
	}

	public sealed class GUISettings {
		public Color cursorColor = Color.white;
	}

	public sealed class GUISkin : ScriptableObject {
		public GUISettings settings = new GUISettings();
	}

	public static class GUI {
		public static Color color = Color.white;
		public static GUISkin skin = new GUISkin();
		/// <summary>
		/// These draw nothing, unlike Unity, whose GUI calls render during OnGUI.
		/// </summary>
		public static void Box(Rect r, string text) { }
		public static void Box(Rect r, string text, GUIStyle style) { }
		public static void Label(Rect r, string text, GUIStyle style) { }
	}

	// No on-screen keyboard exists here.
	public class TouchScreenKeyboard { }
}
