using UnityEngine;
using UnityEngine.UI;

public class CampaignPoster : MonoBehaviour 
{
	public int index;
	public Text songNameLabel;
	public Text completionPercentLabel;
	string songName;
	GameSongData songData;
	public bool locked = false;

	/// <summary>
	/// Sets the locked.
	/// </summary>
	/// <param name="locked">If set to <c>true</c> locked.</param>
	public void SetLocked(bool locked)
	{
		// The locked text overwrites the completion text. Unlocking leaves the label to
		// SetSongData, which puts the completion text back.
		this.locked = locked;
		if (locked)
		{
			completionPercentLabel.text = "locked";
		}
	}
	
	public void SetSongData(GameSongData songData)
	{
		this.songData = songData;
		songName = songData.songName;
		completionPercentLabel.text = songData.GetCompletionPercent().ToString() + "% complete";
	}

	public void OnClick()
	{
		// A swipe over the poster must not count as a click.
		if(!MonoBehaviorSingleton<NewStoryMenu>.singleton.swiped)
		{
			MonoBehaviorSingleton<NewMenuManager>.singleton.StoryPosterClicked(index, locked);
		}
	}
}
