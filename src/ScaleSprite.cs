using UnityEngine;

namespace CSharpSynthHelpers {
	/// <summary>
	/// Inspector pair of a scale and its rack picture.
	/// </summary>
	[System.Serializable]
	public class ScaleSprite {
		public Scales scale;
		public Sprite sprite;
	}
}
