/*
 * Toggle that turns rename mode for creative song buttons on or off through the shared static
 * flag, with a green background while on.
 */
using UnityEngine;
using UnityEngine.UI;

public class RenameCreativeSongButton : MonoBehaviour {

	public Toggle toggle;
	public Image background;

	public void Click() {
		if(toggle == null) {
			toggle = GetComponent<Toggle>();
		}

		SongMenuButton.editCreativeModeSong = toggle.isOn;

		if(toggle.isOn) {
			background.color = Color.green;
		} else {
			background.color = Color.white;
		}
	}

	/// <summary>
	/// Clears the flag and tint directly, without going through Click.
	/// </summary>
	public void TurnOff() {
		toggle.isOn = false;
		SongMenuButton.editCreativeModeSong = false;
		background.color = Color.white;
	}

}
