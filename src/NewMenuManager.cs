using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Utils;

public class NewMenuManager : MonoBehaviorSingleton<NewMenuManager> {
    static bool firstLoad = true;

    public enum Menu { MainMenu, StorySongSeclectionMenu, CreativeMenu, CreativeSongSelectionMenu, StoreMenu, OptionsMenu, QualityMenu, SableMenu, CreditsMenu, DataMenu, ConfirmDataMenu, SongSettings, ConfirmSongMenu, RobotEditor, DevSettings, DownloadSongs, ResolutionSettings};

    public Dictionary<Menu, MenuCanvas> menus = new Dictionary<Menu, MenuCanvas>();

	public MenuCanvas mainMenu;
	public MenuCanvas storySongSeclectionMenu;
	public MenuCanvas creativeMenu;
    public MenuCanvas creativeSongSelectionMenu;
	public MenuCanvas storeMenu;
	
	public MenuCanvas optionsMenu;
	
	public MenuCanvas qualityMenu;
	
	public MenuCanvas sableMenu;
	
	public MenuCanvas creditsMenu;

	public MenuCanvas dataMenu;
	
	public MenuCanvas confirmDataMenu;
	
	public MenuCanvas songSettingsMenu;
	
	public MenuCanvas confirmSongMenu;
	
	public MenuCanvas robotEditorMenu;

	public MenuCanvas devSettingsMenu;

    public MenuCanvas downloadSongsMenu;

    public MenuCanvas resolutionMenu;

	public RectTransform[] storyPosters;

	public GameObject quitButton;

	
	
	[ReadOnly]
	public MenuCanvas currentMenu;
	[ReadOnly]
	public Menu currentMenuType;

    WaitForSeconds waitAQuaterSecond = new WaitForSeconds(0.25f);

    void Awake ()
    {
        Cursor.visible = true;

        LoadMenu ();
    }

	public void LoadMenu () {
        if (mainMenu != null) {
            menus.Add(Menu.MainMenu, mainMenu);
        }

        if (storySongSeclectionMenu != null) {
            menus.Add(Menu.StorySongSeclectionMenu, storySongSeclectionMenu);
        }

        if (creativeMenu != null) {
            menus.Add(Menu.CreativeMenu, creativeMenu);
        }

        if (creativeSongSelectionMenu != null) {
            menus.Add(Menu.CreativeSongSelectionMenu, creativeSongSelectionMenu);
        }

        if (storeMenu != null) {
            menus.Add(Menu.StoreMenu, storeMenu);
        }

        if (optionsMenu != null) {
            menus.Add(Menu.OptionsMenu, optionsMenu);
        }

        if (qualityMenu != null) {
            menus.Add(Menu.QualityMenu, qualityMenu);
        }

        if (sableMenu != null) {
            menus.Add(Menu.SableMenu, sableMenu);
        }

        if (creditsMenu != null) {
            menus.Add(Menu.CreditsMenu, creditsMenu);
        }

        if (dataMenu != null) {
            menus.Add(Menu.DataMenu, dataMenu);
        }

        if (confirmDataMenu != null) {
            menus.Add(Menu.ConfirmDataMenu, confirmDataMenu);
        }

        if (songSettingsMenu != null) {
            menus.Add(Menu.SongSettings, songSettingsMenu);
        }

        if (confirmSongMenu != null) {
            menus.Add(Menu.ConfirmSongMenu, confirmSongMenu);
        }

        if (robotEditorMenu != null) {
            menus.Add (Menu.RobotEditor, robotEditorMenu);
        }

        if (devSettingsMenu != null) {
            menus.Add(Menu.DevSettings, devSettingsMenu);
        }

        if (downloadSongsMenu != null) {
            menus.Add(Menu.DownloadSongs, downloadSongsMenu);
        }

        if (resolutionMenu != null) {
            menus.Add(Menu.ResolutionSettings, resolutionMenu);
        }

        DisableInactiveMenus ();
    }

    void Start () {
#if UNITY_WEBGL && !UNITY_EDITOR
        quitButton.SetActive (false);
#endif
            
        if (MonoBehaviorSingleton<UnitySynthTest>.SingletonExists ()) {
            MonoBehaviorSingleton<UnitySynthTest>.singleton.cacheData.Clear ();
        }

        StartCoroutine (WaitAndShowMainMenu ());
    }

    public static bool unlockPoster = false;

    IEnumerator WaitAndShowMainMenu ()
    {
        yield return waitAQuaterSecond;

        if (unlockPoster) {
            unlockPoster = false;
            ShowMenu (Menu.StorySongSeclectionMenu);
        } else {
            ShowMenu (Menu.MainMenu);
        }
    }

	void OnDisable () {
		StopAllCoroutines ();
	}

	public void ShowMenu (Menu type) {
		GlobalUtils.DebugLog(type.ToString());
		if (type == Menu.CreativeSongSelectionMenu) {
			MonoBehaviorSingleton<GameManager>.singleton.LoadCreativeData ();
			if (MonoBehaviorSingleton<GameManager>.singleton.creativeGameData.songData.Count == 0) {
				if (currentMenuType == Menu.SongSettings) {
					type = Menu.CreativeMenu;
				} else {
					type = Menu.SongSettings;
				}
			}
		}

		MenuCanvas selectedMenu = menus [type];

		if (currentMenu) currentMenu.SetActiveMenu (false);
        
		selectedMenu.SetActiveMenu (true);
		currentMenu = selectedMenu;
		currentMenuType = type;

		if (type == Menu.SongSettings && MonoBehaviorSingleton<GameManager>.singleton.creativeGameData.songData.Count == 0) {
			MonoBehaviorSingleton<NewSongSettings>.singleton.SetEditExisting (false);
		}

		if (type == Menu.CreditsMenu) {
			AchievementManager.CompleteAchievement ("thanksForPlaying");
		}

		if (type == Menu.StorySongSeclectionMenu) {
			selectedStoryPoster = 0;

			for (int i = 0; i < MonoBehaviorSingleton<NewStoryMenu>.singleton.posters.Length; i++) {
				if (!MonoBehaviorSingleton<NewStoryMenu>.singleton.posters[i].locked) {
					selectedStoryPoster = i;
				} else {
					break;
				}
			}

			MonoBehaviorSingleton<MenuCameraController>.singleton.MoveTo (storyPosters [selectedStoryPoster]);
		} else if (type == Menu.RobotEditor) {
			MonoBehaviorSingleton<ModularRobotCustomizeUI>.singleton.Show (true);
		} else {
			MonoBehaviorSingleton<ModularRobotCustomizeUI>.singleton.Show (false);
			MonoBehaviorSingleton<MenuCameraController>.singleton.MoveTo (selectedMenu.rectTransform);
		}
	}

	void DisableInactiveMenus () {
		foreach (Menu m in System.Enum.GetValues(typeof(Menu))) {
			MenuCanvas canvas;
			if (currentMenuType != m && menus.TryGetValue (m, out canvas)) {
				canvas.SetActiveMenu (false);
			}
		}
	}


	int currentlyPlaying, selectedStoryPoster;

	public void StoryPosterClicked (int index, bool locked = false) {
		if (index == selectedStoryPoster && !locked) {
			LoadCampaignSong (index);
		} else {
			selectedStoryPoster = index;

			MonoBehaviorSingleton<MenuCameraController>.singleton.MoveTo (storyPosters [selectedStoryPoster]);
		}
	}

	public void SwipeToNextPoster () {
		if (selectedStoryPoster + 1 < storyPosters.Length) {
			StoryPosterClicked (selectedStoryPoster + 1);
		}
	}

	public void SwipeToPreviousPoster () {
		if (selectedStoryPoster - 1 >= 0) {
			StoryPosterClicked (selectedStoryPoster - 1);
		}
	}

	public void LoadCampaignSong (int songNumber) {
		MonoBehaviorSingleton<GameManager>.singleton.ShowLoadingScreen (true);
		MonoBehaviorSingleton<GameManager>.singleton.LoadCampaignData ();
		MonoBehaviorSingleton<GameManager>.singleton.LoadGameMode (GameModes.campaign, GetSongNameAtIndex (songNumber, MonoBehaviorSingleton<GameManager>.singleton.campaignGameData));
	}

	public void LoadCreativeSong (int songNumber) {
        MonoBehaviorSingleton<GameManager>.singleton.LoadCreativeData ();
		MonoBehaviorSingleton<GameManager>.singleton.LoadGameMode (GameModes.create, GetSongNameAtIndex (songNumber, MonoBehaviorSingleton<GameManager>.singleton.creativeGameData));
	}

	public string GetSongNameAtIndex (int index, GameData gameData) {

		Dictionary<string, GameSongData>.Enumerator em = gameData.songData.GetEnumerator();
		while (index-- >= 0) {
			if (!em.MoveNext ()) {
				return string.Empty;
			}
		}

		return em.Current.Key;
	}

	public void OpenAchievements () {
		AchievementManager.OpenAchievements ();
	}

	public void EscapeKey () {
		if (currentMenuType == Menu.MainMenu) {
			Application.Quit();
		} else {
			
			bool isSableMenu = (currentMenuType == Menu.SableMenu && !Debug.isDebugBuild);

			ShowMenu (Menu.MainMenu);
		}
	}
}
