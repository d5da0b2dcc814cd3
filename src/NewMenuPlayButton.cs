using UnityEngine;
using UnityEngine.EventSystems;

public class NewMenuPlayButton : MonoBehaviour
{
	private string firstSongName = "001 Holo-Horizon";

	public void OnClick()
	{
		MonoBehaviorSingleton<GameManager>.singleton.LoadCampaignData();
		CampaignGameData data = MonoBehaviorSingleton<GameManager>.singleton.campaignGameData as CampaignGameData;
		// check if the first song brain 0 level's first channel's first tutorial level is complete to decide if we want to show cutscenes
		SongData firstSongFirstLoopData = GlobalUtils.DeserializeTextAssetFromResources<SongData>(GameManager.songDataPath + firstSongName);
		// Unlike NewGameButton, firstTimePlaying is always recomputed here from the tutorial
		// puzzle, so it can switch back to true.
		bool firstTutorialPuzzleComplete = MonoBehaviorSingleton<GameManager>.singleton.campaignGameData.songData[firstSongName].brainData[0].levels[firstSongFirstLoopData.channels[0].levels[0]].complete;
		(MonoBehaviorSingleton<GameManager>.singleton.campaignGameData as CampaignGameData).firstTimePlaying = !firstTutorialPuzzleComplete;

		// New players, or those with only one unlocked song, see the first cutscene instead of
		// song selection.
		if(data.firstTimePlaying || data.songData.Keys.Count == 1)
		{
			MonoBehaviorSingleton<GameManager>.singleton.LoadCutscene(0);
		}
		else
		{
			MonoBehaviorSingleton<NewMenuManager>.singleton.ShowMenu(NewMenuManager.Menu.StorySongSeclectionMenu);
		}
	}
}
