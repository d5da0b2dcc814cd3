/*
 * Builds a key-to-text dictionary from the assigned collection in Awake, then looks text up by
 * key, returning empty and logging a warning when a key is missing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameTextManager : MonoBehaviorSingleton<GameTextManager> 
{
	public GameTextCollection gameTextCollection;
	Dictionary<string, string> gameTextDictionary;
	
	void Awake()
	{
		LoadGameTextCollection();
	}

	public void LoadGameTextCollection() {
		gameTextDictionary = new Dictionary<string, string> ();
		for (int i = 0; i < gameTextCollection.gameTexts.Length; i++) {
			if (!string.IsNullOrEmpty (gameTextCollection.gameTexts[i].key)) {
				// Entries with null or empty keys are skipped; a duplicate key makes
				// Dictionary.Add throw an ArgumentException.
				gameTextDictionary.Add (gameTextCollection.gameTexts [i].key, gameTextCollection.gameTexts [i].text);
			}
		}
	}

	public string GetGameText(string key) {
		string gameText = string.Empty;
		if (!gameTextDictionary.TryGetValue (key, out gameText)) {
			gameText = string.Empty;
			Utils.GlobalUtils.DebugLogWarning ("couldn't find GameText with key: " + key);
		} else {
			// A literal backslash-n typed in the asset text becomes a real line break.
			gameText = gameText.Replace ("\\n", System.Environment.NewLine);
		}

		return gameText;
	}
}
