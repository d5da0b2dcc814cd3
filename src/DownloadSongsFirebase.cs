using UnityEngine;
using System.Collections.Generic;
using SimpleFirebaseUnity;
using UnityEngine.UI;
using System;
using Utils;

/// <summary>
/// Shows one page of shared songs as a stack of posters; the last entry in currentPosters is the
/// top poster.
/// </summary>
public class DownloadSongsFirebase : MonoBehaviorSingleton<DownloadSongsFirebase> {
	public GameObject[] posterPrefabs;
	public Transform posterParent;
	public GameObject songOptionsParent;

	private PoolManager[] posterPools;
	private List<CreatePoster> currentPosters;
	[HideInInspector]
	public DataSnapshot snapshot;


	public Button previousButton;
	public Button nextButton;
	public Text pageNumber;

	float offsetAmount = -0.6f;	//each poster is placed further in z by this amount
	/// <summary>
	/// Example: a stored bandScene of 13 maps to pool index 2; values below 11 fall back to pool 0.
	/// </summary>
	int bandSceneIndexOffset = 11;	//band scene indeces used for firebase start at 11 so we need to remove some offset
	float rotationRange = 5f;	//every poster will be rotataed a random amount on the z axis between -this and this value

	void Awake() {
		posterPools = new PoolManager[posterPrefabs.Length];
		for (int i = 0; i < posterPrefabs.Length; i++) {
			posterPools[i] = new PoolManager(posterPrefabs[i]);
		}
		currentPosters = new List<CreatePoster>();
	}

	protected override void OnEnable() {
		base.OnEnable ();
		// Passing true is expected to fill snapshot and lead to GetSongsFirebase being called.
		FirebaseHelper.singleton.GetLatestSongs (true);
	}

	public void GetSongsFirebase() {

		//remove old
		for (int i = 0; i < currentPosters.Count; i++) {
			// Each poster goes back to the pool it came from, so poolIndex must stay valid for
			// posterPools.
			posterPools[currentPosters[i].poolIndex].ReturnObjectToPool(currentPosters[i].gameObject);
		}
		currentPosters.Clear();

		int posterIndex = 0;

		var data = snapshot.Value<Dictionary<string, object>>();
		List<string> keys = snapshot.Keys;

		// A full page holds 6 keys; key 0 is skipped and only kept as the pagination cursor, so 5
		// posters show. Any other count is treated as the final page and every key is shown.
		int start = 1;
		int end = FirebaseHelper.numPosters + 1;

		bool last = false;
		if (keys.Count != end) {
			last = true;
			start = 0;
			end = keys.Count;
			nextButton.interactable = false;
		} else {
			nextButton.interactable = true;
		}
		// Previous is disabled on page 1 or when pagination reports the beginning.
		previousButton.interactable = !(FirebaseHelper.singleton.paginationAtBeginning || FirebaseHelper.singleton.pageNumber == 1);
		pageNumber.text = "page " + FirebaseHelper.singleton.pageNumber.ToString();

		for (int i = start; i < end; i++) {

			Dictionary<string, object> songInfo = data[keys[i]] as Dictionary<string, object>;

			int bandScene = Convert.ToInt32(songInfo["bandScene"]);
			string songName = songInfo["songName"].ToString();
			int numLoops = Convert.ToInt32(songInfo["numLoops"]);
			int numPuzzles = Convert.ToInt32(songInfo["numPuzzles"]);
			
			string userName = string.Empty;
			object result;
			// userName may be absent from older entries, so it is read optionally and defaults to
			// empty.
			songInfo.TryGetValue("userName", out result);
			if (result != null) {
				userName = result.ToString();
			} 


			int poolIndex = bandScene - bandSceneIndexOffset;
			if (poolIndex < 0)
				poolIndex = 0;

			//create poster
			var obj = posterPools[poolIndex].GetObjectFromPool ();
			obj.transform.SetParent(posterParent, false);
			// Example: the third poster (index 2) sits at z = -1.2, so later posters stack nearer
			// in local space.
			obj.transform.localPosition = new Vector3(0f, 0f, offsetAmount*posterIndex);
			posterIndex++;

			//random z rotation
			obj.transform.localRotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(-1f*rotationRange, rotationRange));

			//info for shuffling poster + loading in the game
			CreatePoster createPoster = obj.GetComponent<CreatePoster>();
			createPoster.SetSongData(songName, poolIndex, numLoops, numPuzzles, userName);
			createPoster.key = keys[i];
			currentPosters.Add(createPoster);
		}

		//last key for pagination sake
		if (!last) {
			FirebaseHelper.singleton.lastKey = keys[0];
		}
		// The newest key shown is the cursor of the page before.
		if (keys.Count > 0) {
			FirebaseHelper.singleton.firstKey = keys[keys.Count - 1];
		}
	}

	public void ShuffleToNextPoster() {
		// With one poster or none there is nothing to reorder.
		if (currentPosters.Count > 1) {
			//get current top poster
			CreatePoster poster = currentPosters[currentPosters.Count - 1];
			//remove it from the list
			currentPosters.Remove(poster);
			//bring it to 0,0,0
			poster.transform.localPosition = Vector3.zero;
			//give it a random rotation
			poster.transform.localRotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(-1f*rotationRange, rotationRange));
			//put it at the bottom of the list
			currentPosters.Insert(0, poster);


			//move all posters to their new spot
			for (int i = 0; i < currentPosters.Count; i++) {
				// Reassigning depths from list order keeps index 0 farthest back and the last
				// entry on top.
				currentPosters[i].transform.localPosition = new Vector3(0f, 0f, offsetAmount*i);
			}

			MonoBehaviorSingleton<SFXManager>.singleton.PlaySFX(SFXManager.SFX.PosterShuffle);
		}
	}

	public void LoadTopPosterToEdit() {
		// 11 matches bandSceneIndexOffset.
		GameManager.singleton.LoadGameMode (GameModes.create, GetTopPosterName(), true, 11);
	}

	public void LoadTopPosterToPlay() {
		GameManager.singleton.LoadCreativeSongToPlay (GetTopPosterName ());
	}

	public string GetTopPosterName() {
		if (currentPosters == null || currentPosters.Count == 0) {
			return null;
		}

		CreatePoster topPoster = currentPosters[currentPosters.Count-1];
		return topPoster.songName;
	}

	public string GetTopPosterKey() {
		if (currentPosters == null || currentPosters.Count == 0) {
			return null;
		}

		CreatePoster topPoster = currentPosters[currentPosters.Count-1];
		return topPoster.key;
	}

	public int GetTopPosterBandScene() {
		if (currentPosters == null || currentPosters.Count == 0) {
			return -1;
		}
		
		CreatePoster topPoster = currentPosters[currentPosters.Count-1];
		// Reverses the bandScene-to-pool mapping; entries clamped to pool 0 come back as 11.
		return topPoster.poolIndex + bandSceneIndexOffset;
	}

	public void Download() {
		string songName = GetTopPosterName ();
		string key = GetTopPosterKey ();

		if (string.IsNullOrEmpty (songName) || string.IsNullOrEmpty(key)) {
			GlobalUtils.DebugLog ("couldn't find song info to download");
			return;
		}

		GlobalUtils.DebugLog ("download song " + songName + " " + key);
		FirebaseHelper.singleton.DownloadSong (key, songName);
	}
}
