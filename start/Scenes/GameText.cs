// GameTextManager's collection: the shipped Resources text `GameText`, one `key: text` a line.
using System.Collections.Generic;
using UnityEngine;

public static partial class GameStart {
	static GameText[] LoadGameTexts() {
		var texts = new List<GameText>();
		foreach (string line in Resources.Load<TextAsset>("GameText").text.Split('\n')) {
			int colon = line.IndexOf(':');
			if (colon > 0) {
				texts.Add(new GameText { key = line.Substring(0, colon).Trim(), text = line.Substring(colon + 1).Trim() });
			}
		}
		return texts.ToArray();
	}
}
