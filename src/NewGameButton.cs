/*
 * Starts campaign or creative play from a pointer release, choosing by gameMode. For campaign, it
 * loads campaign data, clears the first-time flag once the first song's first tutorial puzzle is
 * complete, then either loads the first song directly or shows the song list. For creative, it
 * loads creative data and shows the name-entry menu when there are no songs, or else the song
 * selection menu.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class NewGameButton : MonoBehaviour, IPointerUpHandler
{
	public GameModes gameMode;
	private string firstSongName = "001 Holo-Horizon";

	public void OnPointerUp(PointerEventData eventData)
	{
		OnClick();
	}

	void OnClick()
	{
		if(gameMode == GameModes.campaign)
		{
			MonoBehaviorSingleton<GameManager>.singleton.LoadCampaignData();
			SongData firstSongFirstLoopData;
			if((MonoBehaviorSingleton<GameManager>.singleton.campaignGameData as CampaignGameData).firstTimePlaying)
			{
				firstSongFirstLoopData = GlobalUtils.DeserializeTextAssetFromResources<SongData>(GameManager.songDataPath + firstSongName);
				// The tutorial puzzle is found in brain 0 of the first song's saved data, under
				// the level named by channel 0's first level in that song's resource file.
				bool firstTutorialPuzzleComplete = MonoBehaviorSingleton<GameManager>.singleton.campaignGameData.songData[firstSongName].brainData[0].levels[firstSongFirstLoopData.channels[0].levels[0]].complete;
				if((MonoBehaviorSingleton<GameManager>.singleton.campaignGameData as CampaignGameData).firstTimePlaying && firstTutorialPuzzleComplete)
				{
					(MonoBehaviorSingleton<GameManager>.singleton.campaignGameData as CampaignGameData).firstTimePlaying = false;
				}
			}
			
			// The first song loads directly while still first-time, or when the campaign data
			// holds exactly one song.
			if((MonoBehaviorSingleton<GameManager>.singleton.campaignGameData as CampaignGameData).firstTimePlaying || MonoBehaviorSingleton<GameManager>.singleton.campaignGameData.songData.Keys.Count == 1)
			{
				MonoBehaviorSingleton<GameManager>.singleton.LoadGameMode(GameModes.campaign, firstSongName);
				// After loading, each of the UnitySynthTest.INSTRUMENTS channels gets its MIDI
				// program from the loaded song's instrument name for that channel.
				for(int i = 0; i < UnitySynthTest.INSTRUMENTS; i++)
				{
					MonoBehaviorSingleton<UnitySynthTest>.singleton.SetMidiFileProgram(i, MonoBehaviorSingleton<GameManager>.singleton.songData.channels[i].instrumentName);
				}
			}
			else
			{
				// The list is built here too, as the menu woke before the campaign data was loaded.
				MonoBehaviorSingleton<MenuManager>.singleton.GetMenuSongButtons(MonoBehaviorSingleton<GameManager>.singleton.campaignGameData, GameModes.campaign, MonoBehaviorSingleton<MenuManager>.singleton.playSongScrollPanel);
				MonoBehaviorSingleton<MenuManager>.singleton.ShowMenu(MenuManager.Menu.SongSelectionMenu);
			}
		}
		else if(gameMode == GameModes.create)
		{
			MonoBehaviorSingleton<GameManager>.singleton.LoadCreativeData();
			if(MonoBehaviorSingleton<GameManager>.singleton.creativeGameData.songData.Count == 0)
			{
				MonoBehaviorSingleton<MenuManager>.singleton.ShowMenu(MenuManager.Menu.InputMenu);
			}
			else
			{
				// Built here too, as the menu woke before the creative data was loaded.
				MonoBehaviorSingleton<MenuManager>.singleton.ReloadCreativeMenuSongButtons();
				MonoBehaviorSingleton<MenuManager>.singleton.ShowMenu(MenuManager.Menu.CreativeSelectionMenu);
			}
		}
	}
}
