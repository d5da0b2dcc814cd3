using UnityEngine;

namespace CSharpSynthHelpers {
	/// <summary>
	/// Inspector pair of a key and its rack picture.
	/// </summary>
	[System.Serializable]
	public class KeySprite {
		public MidiMiddleRowNotes key;
		public Sprite sprite;
	}
}
