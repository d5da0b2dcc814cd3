/*
 * Song list button: the songName setter stores and displays the name, and a pointer release loads
 * that song or opens the input menu. The static fields carry rename mode and the chosen song name
 * to other screens.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CSharpSynthHelpers;
using UnityEngine.EventSystems;

public class SongMenuButton : MonoBehaviour, IPointerUpHandler {

	public static bool editCreativeModeSong;
	public static string editSongName;

	public Text text;
	public GameModes gameMode;

	string _songName = "New Song";
	public string songName {
		get {
			return _songName;
		}
		set {
			_songName = value;
			try {
				if(gameMode == GameModes.campaign) {
					// A campaign name starting with a number and a space, e.g. "012 Sunrise",
					// shows as "Sunrise". Any exception, or create mode, falls back to the full
					// name.
					Convert.ToInt32(_songName.Split(' ')[0]);
					text.text = _songName.Substring(4);
				} else {
					throw new Exception();
				}
			} catch {
				text.text = _songName;
			}
		}
	}

	void Awake() {
        if(text == null) {
            text = transform.GetChild(0).GetComponent<Text>();
        }
		// Shows the field directly, so the campaign prefix is stripped only once the setter is
		// used.
		text.text = songName;
	}

    public void OnPointerUp(PointerEventData eventData) {
	    OnClick();
	}

    void OnClick() {
        if(gameMode == GameModes.campaign) {
            GameManager.singleton.LoadGameMode(gameMode, songName);
        } else if(gameMode == GameModes.create) {
			if(editCreativeModeSong) {
				editSongName = songName;
				MenuManager.singleton.ShowMenu(MenuManager.Menu.InputMenu);
			} else if(songName == string.Empty || songName == null || songName == "New Song") {
				MenuManager.singleton.ShowMenu(MenuManager.Menu.InputMenu);
            } else {
                GameManager.singleton.LoadGameMode(GameModes.create, songName);
            }
        }
    }

}
