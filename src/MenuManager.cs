/*
 * Registers the menu panels present in the scene, slides them in and out with DOTween, and plays a
 * looping menu song through the synth singleton. Awake builds the button pool and calls LoadMenu.
 * LoadMenu fills menus, parks each panel on the right, and builds the song buttons from
 * GameManager data before deactivating every panel. Start then runs PlayMenuSong, which shows the
 * main menu, loads the menu song and subscribes LoadNext to the sequencer so the song's levels
 * play in a cycle. ShowMenu swaps the visible panel and fades instrument channels other than
 * channel 0 out on the main menu and in on every other menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CSharpSynth.Sequencer;
using DG.Tweening;
using UnityEngine;
using Utils;

public class MenuManager : MonoBehaviorSingleton<MenuManager>
{
	public enum Menu
	{
		MainMenu,
		SongSelectionMenu,
		CreativeSelectionMenu,
		InputMenu,
		OptionsMenu,
		SableMenu
	}

	/// <summary>
	/// Holds only the panels assigned in the inspector, and ShowMenu indexes it directly, so a
	/// requested menu must already be registered. LoadMenu uses Add, so running it a second time
	/// throws on the repeated keys.
	/// </summary>
	public Dictionary<Menu, GameObject> menus = new Dictionary<Menu, GameObject>();

	private Vector3 menuPosition = Vector3.zero;

	/// <summary>
	/// These are the off-screen parking spots, 1500 units to either side of menuPosition.
	/// </summary>
	private Vector3 menuPositionLeft = new Vector3(-1500f, 0f, 0f);

	private Vector3 menuPositionRight = new Vector3(1500f, 0f, 0f);

	private float animationTime = 1.5f;

	private WaitForSeconds waitAQuaterSecond = new WaitForSeconds(0.25f);

	public GameObject mainMenu;

	public GameObject songSelectionMenu;

	public GameObject creativeSelectionMenu;

	public GameObject inputMenu;

	public GameObject optionsMenu;

	public GameObject sableMenu;

	public Transform playSongScrollPanel;

	public Transform createSongScrollPanel;

	public Menu? currentMenu;

	public GameObject songButtonPrefab;

	public PoolManager songButtonPool;

	/// <summary>
	/// Index of the next level that LoadNext plays; it wraps to 0 after the last level of channel
	/// 0.
	/// </summary>
	private int currentlyPlaying;

	public RenameCreativeSongButton renameCreativeSongButton;

	private void Awake()
	{
		songButtonPool = new PoolManager(songButtonPrefab);
		LoadMenu();
	}

	public void LoadMenu()
	{
		if (mainMenu != null)
		{
			menus.Add(Menu.MainMenu, mainMenu);
			mainMenu.transform.localPosition = menuPositionRight;
		}
		if (songSelectionMenu != null)
		{
			menus.Add(Menu.SongSelectionMenu, songSelectionMenu);
			songSelectionMenu.transform.localPosition = menuPositionRight;
			if (MonoBehaviorSingleton<GameManager>.singleton.campaignGameData != null)
			{
				GetMenuSongButtons(MonoBehaviorSingleton<GameManager>.singleton.campaignGameData, GameModes.campaign, playSongScrollPanel);
			}
		}
		if (creativeSelectionMenu != null)
		{
			menus.Add(Menu.CreativeSelectionMenu, creativeSelectionMenu);
			creativeSelectionMenu.transform.localPosition = menuPositionRight;
			if (MonoBehaviorSingleton<GameManager>.singleton.creativeGameData != null)
			{
				GetMenuSongButtons(MonoBehaviorSingleton<GameManager>.singleton.creativeGameData, GameModes.create, createSongScrollPanel);
			}
		}
		if (inputMenu != null)
		{
			menus.Add(Menu.InputMenu, inputMenu);
			inputMenu.transform.localPosition = menuPositionRight;
		}
		if (optionsMenu != null)
		{
			menus.Add(Menu.OptionsMenu, optionsMenu);
			optionsMenu.transform.localPosition = menuPositionRight;
		}
		if (sableMenu != null)
		{
			menus.Add(Menu.SableMenu, sableMenu);
			sableMenu.transform.localPosition = menuPositionRight;
		}
		DisableInactiveMenus();
	}

	private void Start()
	{
		MonoBehaviorSingleton<UnitySynthTest>.singleton.cacheData.Clear();
		StartCoroutine(PlayMenuSong());
	}

	private void OnDisable()
	{
		StopAllCoroutines();
		// While the application is quitting, the handler is not removed.
		if (!GlobalUtils.singleton.applicationQuitting)
		{
			MidiSequencer.SequencerLoadNext -= LoadNext;
		}
	}

	public void GetMenuSongButtons(GameData gameData, GameModes gameMode, Transform scrollParent)
	{
		// Campaign buttons are built only once. Create mode rebuilds them, so
		// ReloadCreativeMenuSongButtons clears the panel first.
		if (gameMode == GameModes.campaign && scrollParent.childCount > 0)
		{
			return;
		}
		int buttonIndex = 0;
		float topMargin = 30f;
		float buttonSpacing = 110f;
		foreach (string key in gameData.songData.Keys)
		{
			// Release builds hide campaign songs whose key contains " old". Skipped keys do not
			// advance buttonIndex, so they leave no gap.
			if (!Debug.isDebugBuild && gameMode == GameModes.campaign && key.Contains(" old"))
			{
				continue;
			}
			GameObject objectFromPool = songButtonPool.GetObjectFromPool();
			objectFromPool.name = key + " Button";
			RectTransform obj = objectFromPool.transform as RectTransform;
			obj.SetParent(scrollParent, worldPositionStays: false);
			// Buttons stack downward: index 0 sits at y -30 and index 2 at -250.
			obj.anchoredPosition = new Vector2(0f, (float)(-buttonIndex) * buttonSpacing - topMargin);
			obj.SetAsLastSibling();
			SongMenuButton component = objectFromPool.GetComponent<SongMenuButton>();
			component.gameMode = gameMode;
			component.songName = key;
			buttonIndex++;
		}
	}

	public void ReloadCreativeMenuSongButtons()
	{
		// Destroy takes effect at the end of the frame, so childCount does not shrink during this
		// loop and every child is visited.
		for (int i = 0; i < createSongScrollPanel.childCount; i++)
		{
			UnityEngine.Object.Destroy(createSongScrollPanel.GetChild(i).gameObject);
		}
		if (MonoBehaviorSingleton<GameManager>.singleton.creativeGameData != null)
		{
			GetMenuSongButtons(MonoBehaviorSingleton<GameManager>.singleton.creativeGameData, GameModes.create, createSongScrollPanel);
		}
	}

	public void ShowMenu(Menu type)
	{
		menus[type].SetActive(value: true);
		if (type != Menu.InputMenu && renameCreativeSongButton != null)
		{
			renameCreativeSongButton.TurnOff();
		}
		if (type == Menu.OptionsMenu)
		{
			MonoBehaviorSingleton<OptionsMenu>.singleton.Reset();
		}
		// When there are no creative songs, a request for the creative menu falls back to the main
		// menu, even though the creative panel was already activated above.
		if (type == Menu.CreativeSelectionMenu && (MonoBehaviorSingleton<GameManager>.singleton.creativeGameData == null || MonoBehaviorSingleton<GameManager>.singleton.creativeGameData.songData == null || MonoBehaviorSingleton<GameManager>.singleton.creativeGameData.songData.Count == 0))
		{
			type = Menu.MainMenu;
		}
		if (type != currentMenu || !currentMenu.HasValue)
		{
			// If the incoming panel is parked on the right (x > 0), the leaving panel exits to the
			// left, and the other way round.
			Vector3 endValue = ((!(menus[type].transform.localPosition.x > 0f)) ? menuPositionRight : menuPositionLeft);
			if (currentMenu.HasValue)
			{
				// Both transforms' tweens are killed first, so half-finished slides cannot fight
				// the new ones.
				DOTween.Kill(menus[currentMenu.Value].transform);
			}
			DOTween.Kill(menus[type].transform);
			if (currentMenu.HasValue && menus.ContainsKey(currentMenu.Value))
			{
				// Once the slide-out finishes, DisableInactiveMenus deactivates every panel except
				// the current one.
				menus[currentMenu.Value].transform.DOLocalMove(endValue, animationTime).SetEase(Ease.OutQuint).OnComplete(DisableInactiveMenus);
			}
			menus[type].SetActive(value: true);
			// The incoming panel waits 0.5 s, then slides in over animationTime (1.5 s) with a
			// slight OutBack overshoot.
			menus[type].transform.DOLocalMove(menuPosition, animationTime).SetEase(Ease.OutBack).SetDelay(0.5f);
		}
		currentMenu = type;
		// Channel 0 is never faded. Channels 1 and up fade to silence on the main menu and to full
		// volume on any other menu.
		for (int i = 1; i < UnitySynthTest.INSTRUMENTS; i++)
		{
			if (!(currentMenu != Menu.MainMenu) || !currentMenu.HasValue)
			{
				MonoBehaviorSingleton<UnitySynthTest>.singleton.audioSourcesA[i].DOFade(0f, 1f);
				MonoBehaviorSingleton<UnitySynthTest>.singleton.audioSourcesB[i].DOFade(0f, 1f);
			}
			else
			{
				MonoBehaviorSingleton<UnitySynthTest>.singleton.audioSourcesA[i].DOFade(1f, 1f);
				MonoBehaviorSingleton<UnitySynthTest>.singleton.audioSourcesB[i].DOFade(1f, 1f);
			}
		}
	}

	private void DisableInactiveMenus()
	{
		foreach (Menu menu in Enum.GetValues(typeof(Menu)))
		{
			// Every registered panel except currentMenu is deactivated; before any menu has been
			// shown, this means all of them.
			if ((currentMenu != menu || !currentMenu.HasValue) && menus.ContainsKey(menu))
			{
				// Enum values without an entry in menus are skipped.
				menus[menu].SetActive(value: false);
			}
		}
	}

	private IEnumerator PlayMenuSong()
	{
		ShowMenu(Menu.MainMenu);
		yield return waitAQuaterSecond;
		MonoBehaviorSingleton<GameManager>.singleton.LoadSongFromResources("menu");
		MonoBehaviorSingleton<UnitySynthTest>.singleton.songData = MonoBehaviorSingleton<GameManager>.singleton.songData;
		for (int i = 0; i < UnitySynthTest.INSTRUMENTS; i++)
		{
			MonoBehaviorSingleton<UnitySynthTest>.singleton.SetMidiFileProgram(i, MonoBehaviorSingleton<GameManager>.singleton.songData.channels[i].instrumentName);
		}
		MonoBehaviorSingleton<UnitySynthTest>.singleton.ChangeBPM(MonoBehaviorSingleton<GameManager>.singleton.songData.bpm);
		// From here on, the sequencer's SequencerLoadNext event calls LoadNext; OnDisable removes
		// the handler.
		MidiSequencer.SequencerLoadNext += LoadNext;
		// Channels 1 and up start silent in both audio source sets and in the song data, so only
		// channel 0 plays on the main menu.
		for (int j = 1; j < UnitySynthTest.INSTRUMENTS; j++)
		{
			MonoBehaviorSingleton<UnitySynthTest>.singleton.audioSourcesA[j].volume = 0f;
			MonoBehaviorSingleton<UnitySynthTest>.singleton.audioSourcesB[j].volume = 0f;
			MonoBehaviorSingleton<GameManager>.singleton.songData.channels[j].volume = 0f;
		}
		MonoBehaviorSingleton<UnitySynthTest>.singleton.StopAudio(false);
	}

	private void LoadNext()
	{
		for (int i = 0; i < UnitySynthTest.INSTRUMENTS; i++)
		{
			// The channel's level entry at currentlyPlaying is the key into loops; a null loop
			// leaves that channel quiet for this step.
			LevelData levelData = MonoBehaviorSingleton<GameManager>.singleton.songData.loops[MonoBehaviorSingleton<GameManager>.singleton.songData.channels[i].levels[currentlyPlaying]];
			if (levelData != null)
			{
				// Each loop plays at the current volume of that channel's audio source, so faded
				// channels stay at their faded level.
				MonoBehaviorSingleton<UnitySynthTest>.singleton.PlayLoop(i, currentlyPlaying, new GameLevelData(levelData.name, i, currentlyPlaying), MonoBehaviorSingleton<UnitySynthTest>.singleton.audioSources[i].volume);
			}
		}
		currentlyPlaying++;
		// Channel 0's level count sets the cycle length: with 3 levels, the index runs 0, 1, 2, 0.
		if (currentlyPlaying >= MonoBehaviorSingleton<GameManager>.singleton.songData.channels[0].levels.Count)
		{
			currentlyPlaying = 0;
		}
	}
}
