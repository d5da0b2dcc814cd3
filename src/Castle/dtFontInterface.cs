using UnityEngine;

namespace Castle {
	/// <summary>
	/// A font as the controls use it: the engine GUI style to draw and measure with.
	/// </summary>
	public interface dtFontInterface {
		GUIStyle UnityStyle { get; }
		string getUID();
	}
}
