/*
 * Runs the options screen's delete flow. ShowConfirmDelete stores what to delete in dataToClear,
 * sets the prompt and the cancel target, and swaps the options panel for the confirm panel.
 * ActuallyDelete then acts on that stored choice, so ShowConfirmDelete must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using CSharpSynthHelpers;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public class OptionsMenu : MonoBehaviorSingleton<OptionsMenu> {

	public GameObject options;
	public GameObject confirm;
	public Text confirmDeleteText;
	public BackMenuButton confirmCancelButton;

	DataToClear dataToClear;

	/// <summary>
	/// Each time the menu is enabled it opens on the options panel, not the confirm panel.
	/// </summary>
	void OnEnable() {
		Reset();
		base.OnEnable();
	}

	public void Reset() {
		options.SetActive(true);
		confirm.SetActive(false);
	}

	public void ShowConfirmDelete(DataToClear dataToClear) {

		this.dataToClear = dataToClear;

		if(dataToClear == DataToClear.Campaign) {
			confirmDeleteText.text = "Are you sure you want to delete your campaign mode data?";
		} else if (dataToClear == DataToClear.Creative) {
			confirmDeleteText.text = "Are you sure you want to delete your creative mode data?";
		} else if (dataToClear == DataToClear.Song) {
			confirmDeleteText.text = "Are you sure you want to delete the song \"" + SongMenuButton.editSongName + "\"?";
		}

		// Cancelling a song deletion returns to the creative selection menu; other cancels return
		// to options.
		if(dataToClear == DataToClear.Song) {
			confirmCancelButton.backMenu = MenuManager.Menu.CreativeSelectionMenu;
		} else {
			confirmCancelButton.backMenu = MenuManager.Menu.OptionsMenu;
		}

		options.SetActive(false);
		confirm.SetActive(true);
	}

	public void ActuallyDelete() {
		
		if(dataToClear == DataToClear.Campaign) {
			GameManager.singleton.DeleteCampainData(true);
			Reset();
		} else if(dataToClear == DataToClear.Creative) {
			GameManager.singleton.DeleteCreativeData();
			MenuManager.singleton.ReloadCreativeMenuSongButtons();
			Reset();
		} else if(dataToClear == DataToClear.Song) {
			GameManager.singleton.DeleteCreativeModeSong(SongMenuButton.editSongName);
			MenuManager.singleton.ReloadCreativeMenuSongButtons();
			// When the last creative song has been deleted, the main menu is shown instead of the
			// empty song list.
			if(GameManager.singleton.creativeGameData.songData.Count == 0) {
				MenuManager.singleton.ShowMenu(MenuManager.Menu.MainMenu);
			} else {
				MenuManager.singleton.ShowMenu(MenuManager.Menu.CreativeSelectionMenu);
			}
		}
	}

}
