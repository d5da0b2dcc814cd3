/*
 * Drives a name-entry panel that either renames the creative-mode song chosen elsewhere or starts
 * a new one. OnEnable reads the static SongMenuButton.editCreativeModeSong flag to set the field
 * text, the button label and the delete button. OnClick reads the same flag, so it must be set
 * before the panel is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuInputButton: MonoBehaviour
{
	public delegate void MenuInputEventHandler(string name);
	/// <summary>
	/// Raised with the entered name just before create mode loads for a new song; having no
	/// subscribers is allowed.
	/// </summary>
	public static event MenuInputEventHandler MenuInputEvent;

	public InputField input;
	public Text buttonLabel;
	public GameObject deleteButton;

	void OnEnable()
	{
		if(SongMenuButton.editCreativeModeSong)
		{
			// editing and exisiting song
			input.text = SongMenuButton.editSongName;
			buttonLabel.text = "Rename";
			deleteButton.SetActive(true);
		}
		else
		{
			//editing a new song
			input.text = string.Empty;
			buttonLabel.text = "Create";
			deleteButton.SetActive(false);
		}
	}

	public void OnClick()
	{
		string inputName = input.text;
		if(SongMenuButton.editCreativeModeSong)
		{
			// editing existing song
			MonoBehaviorSingleton<GameManager>.singleton.RenameCreativeModeSong(SongMenuButton.editSongName, inputName);
			// The button list is rebuilt after the rename so that the selection menu shown next
			// lists the new name.
			MonoBehaviorSingleton<MenuManager>.singleton.ReloadCreativeMenuSongButtons();
			MonoBehaviorSingleton<MenuManager>.singleton.ShowMenu(MenuManager.Menu.CreativeSelectionMenu);
		}
		else
		{
			// new song
			if(inputName.Length > 0 && !MonoBehaviorSingleton<GameManager>.singleton.creativeGameData.songData.ContainsKey(inputName)) {
				if(MenuInputEvent != null) {
					MenuInputEvent(inputName);
				}
				MonoBehaviorSingleton<GameManager>.singleton.LoadGameMode(GameModes.create, inputName);
			}
			else {
				// A rejected name (empty, or already a key in the creative song data) is only
				// cleared; no menu change or load happens.
				input.text = string.Empty;
			}
		}
	}
}
