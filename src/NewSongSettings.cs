/*
 * Backs the settings form for creating or editing a creative song: name, band-scene toggle, save,
 * delete and clearing play progress. SetEditExisting must run first, since it sets the mode and,
 * when editing, takes the song name and scene from NewCreateSongMenu's top poster. OnSaveClick
 * either renames that song or creates a new one. The two delete buttons only store what to delete
 * and open the confirm menu, and ActuallyDelete then acts on that stored choice.
 */
using UnityEngine;
using System.Xml.Serialization;
using UnityEngine.UI;

public class NewSongSettings : MonoBehaviorSingleton<NewSongSettings>
{
	private bool editExisting = false;
	private string editOldSongName;

	public InputField input;
	public Toggle basementToggle, clubToggle, arenaToggle, spaceToggle;
	public Text saveButtonLabel;
	public GameObject deleteSongButton;
	public Text confirmDeleteText;
	public Button clearPlayProgressButton;

	private enum ThingsToDelete
	{
		song,
		playProgress
	}

	/// <summary>
	/// Set by DeleteSongClick or ClearPlayProgressClick, and read by ActuallyDelete.
	/// </summary>
	ThingsToDelete thingToDelete;

	public void OnSaveClick()
	{
		string inputName = input.text;
		// A name that the word filter rejects plays the Nope sound and clears the field before any
		// other check.
		if(GlobalUtils.singleton.ContainsBadFuckingWords(inputName))
		{
			MonoBehaviorSingleton<SFXManager>.singleton.PlaySFX(SFXManager.SFX.Nope);
			input.text = string.Empty;
			return;
		}
		// The toggles map to band scenes 11 to 14, checked club, arena, space in turn; with none
		// of those on, the default 11 stays, so basement needs no check.
		int bandScene = 11;
		if(clubToggle.isOn)
		{
			bandScene = 12;
		}
		else if(arenaToggle.isOn)
		{
			bandScene = 13;
		}
		else if(spaceToggle.isOn)
		{
			bandScene = 14;
		}
		if(editExisting)
		{
			// A rename needs only a non-empty name; a new song also needs a name that is not
			// already in the creative song data, or else the field is cleared.
			if(inputName.Length > 0)
			{
				MonoBehaviorSingleton<GameManager>.singleton.RenameCreativeModeSong(editOldSongName, inputName, bandScene);
				MonoBehaviorSingleton<NewCreateSongMenu>.singleton.GetSongs();
				MonoBehaviorSingleton<NewMenuManager>.singleton.ShowMenu(NewMenuManager.Menu.CreativeSongSelectionMenu);
			}
		}
		else if(inputName.Length > 0 && !MonoBehaviorSingleton<GameManager>.singleton.creativeGameData.songData.ContainsKey(inputName))
		{
			MonoBehaviorSingleton<GameManager>.singleton.LoadGameMode(GameModes.create, inputName, true, bandScene);
		}
		else
		{
			input.text = string.Empty;
		}
	}

	public void DeleteSongClick()
	{
		thingToDelete = ThingsToDelete.song;
		confirmDeleteText.text = "Are you sure you want to delete the song \"" + editOldSongName  + "\"?";
		MonoBehaviorSingleton<NewMenuManager>.singleton.ShowMenu(NewMenuManager.Menu.ConfirmSongMenu);
		// The settings panel hides itself once the confirm menu is shown.
		gameObject.SetActive(false);
	}

	public void ClearPlayProgressClick()
	{
		thingToDelete = ThingsToDelete.playProgress;
		confirmDeleteText.text = "Are you sure you want to clear play progress for the song \"" + editOldSongName  + "\"?";
		MonoBehaviorSingleton<NewMenuManager>.singleton.ShowMenu(NewMenuManager.Menu.ConfirmSongMenu);
		gameObject.SetActive(false);
	}

	public void ActuallyDelete()
	{
		if(thingToDelete == ThingsToDelete.song)
		{
			MonoBehaviorSingleton<GameManager>.singleton.DeleteCreativeModeSong(editOldSongName);
			MonoBehaviorSingleton<NewCreateSongMenu>.singleton.GetSongs();
			// With no songs left, the creative menu is shown instead of an empty song selection.
			if(MonoBehaviorSingleton<GameManager>.singleton.creativeGameData.songData.Count == 0)
			{
				MonoBehaviorSingleton<NewMenuManager>.singleton.ShowMenu(NewMenuManager.Menu.CreativeMenu);
			}
			else
			{
				MonoBehaviorSingleton<NewMenuManager>.singleton.ShowMenu(NewMenuManager.Menu.CreativeSongSelectionMenu);
			}
		}
		else if(thingToDelete == ThingsToDelete.playProgress)
		{
			// Clearing progress resets the song's completion and, for every level of every brain,
			// its completion, score and unlocked flag.
			MonoBehaviorSingleton<GameManager>.singleton.creativeGameData.songData[editOldSongName].complete = false;
			for(int i = 0; i < MonoBehaviorSingleton<GameManager>.singleton.creativeGameData.songData[editOldSongName].brainData.Length; i++)
			{
				foreach(string levelName in MonoBehaviorSingleton<GameManager>.singleton.creativeGameData.songData[editOldSongName].brainData[i].levels.Keys)
				{
					MonoBehaviorSingleton<GameManager>.singleton.creativeGameData.songData[editOldSongName].brainData[i].levels[levelName].complete = false;
					MonoBehaviorSingleton<GameManager>.singleton.creativeGameData.songData[editOldSongName].brainData[i].levels[levelName].score = 0;
					MonoBehaviorSingleton<GameManager>.singleton.creativeGameData.songData[editOldSongName].brainData[i].levels[levelName].unlocked = false;
				}
			}
			// refresh the posters so they show the correct completion
			MonoBehaviorSingleton<NewMenuManager>.singleton.ShowMenu(NewMenuManager.Menu.CreativeSongSelectionMenu);
		}
	}

	public void SetEditExisting(bool val)
	{
		editExisting = val;
		// The delete and clear-progress buttons are shown only in edit mode.
		deleteSongButton.SetActive(editExisting);
		clearPlayProgressButton.gameObject.SetActive(editExisting);
		if(editExisting)
		{
			editOldSongName = MonoBehaviorSingleton<NewCreateSongMenu>.singleton.GetTopPosterName();
			input.text = editOldSongName;
			int topPosterBandScene = MonoBehaviorSingleton<NewCreateSongMenu>.singleton.GetTopPosterBandScene();
			// Scene values other than 11 to 14 leave the toggles as they were.
			switch(topPosterBandScene)
			{
				case 11:
				basementToggle.isOn = true;
				break;
				case 12:
				clubToggle.isOn = true;
				break;
				case 13:
				arenaToggle.isOn = true;
				break;
				case 14:
				spaceToggle.isOn = true;
				break;
			}
			saveButtonLabel.text = "Save Song";
			MonoBehaviorSingleton<GameManager>.singleton.LoadCreativeData();
			string path = GlobalUtils.GetXMLSavePath(GameManager.songDataPath + GlobalUtils.SanitizeFileName(editOldSongName));
			// The edited song's saved file is deserialized into GameManager.songData.
			MonoBehaviorSingleton<GameManager>.singleton.songData = GlobalUtils.DeserializeTextAssetFromPath<SongData>(path);
			// Clearing progress is offered only if the song has puzzles and a completion percent
			// above zero.
			clearPlayProgressButton.interactable = 	MonoBehaviorSingleton<GameManager>.singleton.creativeGameData.songData[editOldSongName].HasPuzzles()
													&& MonoBehaviorSingleton<GameManager>.singleton.creativeGameData.songData[editOldSongName].GetCompletionPercent() > 0;
		}
		else
		{
			input.text = string.Empty;
			basementToggle.isOn = true;
			saveButtonLabel.text = "Create Song";
		}
		// The name field gets focus in both modes.
		input.Select();
	}
}
