/*
 * Runs the story poster row: it unlocks posters in song order and turns mouse or touch drags into
 * swipes between posters while the story song menu is current. Only one swipe fires per press or
 * touch, because swiped stays set until release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Xml.Serialization;

public class NewStoryMenu : MonoBehaviorSingleton<NewStoryMenu>
{
	public CampaignPoster[] posters;
	public bool swiped = false;
	// used to determine time to establish intent to swipe
	Vector3 previousMousePosition;
	float clickTime;

	private void Start()
	{
		UnlockPosters();
	}

	/// <summary>
	/// Posters unlock in order up to and including the first song below 100 percent; every later
	/// poster is locked. For songs at 100, 60, 100, the first two are unlocked and the third
	/// locked. An empty song name hides that poster and locks the rest.
	/// </summary>
	public void UnlockPosters()
	{
		if(MonoBehaviorSingleton<GameManager>.SingletonExists())
			MonoBehaviorSingleton<GameManager>.singleton.LoadCampaignData();
		bool isLocked = false;
		for(int i = 0; i < posters.Length; i++)
		{
			if(isLocked)
			{
				posters[i].SetLocked(true);
			}
			else
			{
				string songName = MonoBehaviorSingleton<NewMenuManager>.singleton.GetSongNameAtIndex(i, MonoBehaviorSingleton<GameManager>.singleton.campaignGameData);
				if(songName == string.Empty)
				{
					posters[i].gameObject.SetActive(false);
					isLocked = true;
				}
				else
				{
					MonoBehaviorSingleton<GameManager>.singleton.LoadSongDataOnlyFromResources(songName);
					GameSongData data = MonoBehaviorSingleton<GameManager>.singleton.campaignGameData.songData[songName];
					posters[i].SetLocked(false);
					posters[i].SetSongData(data);
					if(data.GetCompletionPercent() != 100)
					{
						isLocked = true;
					}
				}
			}
		}
	}

	void Update()
	{
		if(MonoBehaviorSingleton<NewMenuManager>.singleton.currentMenuType != NewMenuManager.Menu.StorySongSeclectionMenu) {
			return;
		}
		// mouse input is only used when no touches are active
		if(Input.mousePresent && (!Input.touchSupported || Input.touchCount == 0))
		{
			if(Input.GetMouseButtonDown(0)) {
				clickTime = Time.realtimeSinceStartup;
			}
			else if(!swiped && Input.GetMouseButton(0) && Time.realtimeSinceStartup - clickTime > CydedorDefines.swipeTime) {
				if(Input.mousePosition.x < previousMousePosition.x) {
					swiped = true;
					MonoBehaviorSingleton<NewMenuManager>.singleton.SwipeToNextPoster();
				}
				if(Input.mousePosition.x > previousMousePosition.x) {
					swiped = true;
					MonoBehaviorSingleton<NewMenuManager>.singleton.SwipeToPreviousPoster();
				}
			}
			else if(Input.GetMouseButtonUp(0)) {
				swiped = false;
			}
			// Stored every frame so the next frame compares against this position.
			previousMousePosition = Input.mousePosition;
		}
		if(Input.touchSupported && Input.touches.Length > 0) {
			Touch t = Input.GetTouch(0);
			if(t.phase == TouchPhase.Began) {
				clickTime = Time.realtimeSinceStartup;
			}
			// Touch uses the same timing rule with the first touch's per-frame deltaPosition, and
			// leftward again means the next poster.
			if(!swiped && t.phase == TouchPhase.Moved && Time.realtimeSinceStartup - clickTime > CydedorDefines.swipeTime) {
				if(t.deltaPosition.x < 0.0f) {
					swiped = true;
					MonoBehaviorSingleton<NewMenuManager>.singleton.SwipeToNextPoster();
				}
				if(t.deltaPosition.x > 0.0f) {
					swiped = true;
					MonoBehaviorSingleton<NewMenuManager>.singleton.SwipeToPreviousPoster();
				}
			}
			else if(t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
				// Ending or cancelling the touch allows the next swipe.
				swiped = false;
			}
		}
	}
}
