/*
 * Shows the player's creative songs as a pooled stack of posters and keeps the publish controls in
 * step with the top one. GetSongs returns every poster to its pool, reloads creative data and lays
 * out one poster per saved song file, oldest write first. The newest therefore ends up last in
 * currentPosters, and the last entry is treated as the top. ShuffleToNextPoster moves the top
 * poster to the bottom and lays out the stack again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;
using System.Linq;

public class NewCreateSongMenu : MonoBehaviorSingleton<NewCreateSongMenu>
{
	public GameObject[] posterPrefabs;
	public Transform posterParent;
	public GameObject songOptionsParent;

	/// <summary>
	/// One pool per poster prefab; a poster's pool index is its song's bandScene minus
	/// bandSceneIndexOffset.
	/// </summary>
	private PoolManager[] posterPools;
	private List<CreatePoster> currentPosters;
	/// <summary>
	/// Depth step between stacked posters: poster n sits at z = -0.6 * n, so poster 2 is at z =
	/// -1.2.
	/// </summary>
	private float offsetAmount = -0.6f;
	/// <summary>
	/// Maps bandScene to a prefab index by subtraction, e.g. bandScene 13 uses pool 2;
	/// GetTopPosterBandScene adds it back.
	/// </summary>
	private int bandSceneIndexOffset = 11;
	/// <summary>
	/// Each poster gets a random z tilt between -5 and 5 degrees.
	/// </summary>
	float rotationRange = 5.0f;

	public Button publishButton;
	public Text publishButtonText;
	public Button deletePublished;

	void Awake()
	{
		posterPools = new PoolManager[posterPrefabs.Length];
		for(int i = 0; i < posterPrefabs.Length; i++)
		{
			posterPools[i] = new PoolManager(posterPrefabs[i]);
		}
		currentPosters = new List<CreatePoster>();
	}

	void OnEnable()
	{
		// Calls the base class's OnEnable first, then rebuilds the poster stack every time the
		// menu is enabled.
		base.OnEnable();
		GetSongs();
	}

	public void GetSongs()
	{
		// Each poster from the previous build goes back to the pool recorded in its poolIndex.
		for(int i = 0; i < currentPosters.Count; i++)
		{
			posterPools[currentPosters[i].poolIndex].ReturnObjectToPool(currentPosters[i].gameObject);
		}
		currentPosters.Clear();
		if(MonoBehaviorSingleton<GameManager>.SingletonExists())
			MonoBehaviorSingleton<GameManager>.singleton.LoadCreativeData();
		int posterNum = 0;
		// Only .xml files in the creative song folder are listed, ordered by last write time; a
		// file becomes a poster only if its name is also a key in the creative song data.
		List<string> orderedSongKeys = (from f in new DirectoryInfo(MonoBehaviorSingleton<GameManager>.singleton.creativeModeSongPath).GetFiles("*.xml")
										orderby f.LastWriteTime
										select Path.GetFileNameWithoutExtension(f.Name)).ToList<string>();
		foreach(string songName in orderedSongKeys)
		{
			if(MonoBehaviorSingleton<GameManager>.singleton.creativeGameData.songData.ContainsKey(songName))
			{
				// The song's saved file is loaded before its GameSongData is read for the counts
				// below.
				MonoBehaviorSingleton<GameManager>.singleton.LoadSongDataOnlyFullPath(GlobalUtils.GetXMLSavePath(GameManager.songDataPath + GlobalUtils.SanitizeFileName(songName))
					, songName);
				
				GameSongData data = MonoBehaviorSingleton<GameManager>.singleton.creativeGameData.songData[songName];
				int poolIndex = data.bandScene - bandSceneIndexOffset;
				// A bandScene below the offset falls back to the first pool, e.g. bandScene 5
				// gives -6, so pool 0.
				if(poolIndex < 0)
				{
					poolIndex = 0;
				}
				GameObject poster = posterPools[poolIndex].GetObjectFromPool();
				// Passing false keeps the local transform values, so the position and tilt set
				// next are relative to posterParent.
				poster.transform.SetParent(posterParent, false);
				poster.transform.localPosition = new Vector3(0.0f, 0.0f, offsetAmount * posterNum);
				posterNum++;
				poster.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, Random.Range(-1.0f * rotationRange, rotationRange));

				CreatePoster poolObject = poster.GetComponent<CreatePoster>();
				poolObject.SetSongData(songName, poolIndex, data.GetNumUniqueLoops(), data.GetNumPuzzles());
				currentPosters.Add(poolObject);
			}
		}
		// The song options are hidden when there are no posters, since every top-poster getter fails
		// on an empty list.
		songOptionsParent.SetActive(currentPosters.Count > 0);
		if(currentPosters.Count > 0)
		{
			CheckIfTopPosterIsPublishable();
		}
	}

	/// <summary>
	/// A non-empty key from FirebaseHelper.GetSongKey marks the top song as already published;
	/// otherwise publishing needs at least one unique loop.
	/// </summary>
	void CheckIfTopPosterIsPublishable()
	{
		string posterName = GetTopPosterName();
		GameSongData data = MonoBehaviorSingleton<GameManager>.singleton.creativeGameData.songData[posterName];
		
		string songKey = MonoBehaviorSingleton<FirebaseHelper>.singleton.GetSongKey(posterName);
		if(!string.IsNullOrEmpty(songKey))
		{
			AlreadyPublished();
		}
		else
		{
			if(data.GetNumUniqueLoops() == 0)
			{
				CantPublishYet();
			}
			else
			{
				CanPublish();
			}
		}
	}

	/// <summary>
	/// Each publish-state setter fixes the button's interactability, its label and the
	/// delete-published button; Publishing and AlreadyPublished leave the button's scale as it is.
	/// </summary>
	public void CantPublishYet()
	{
		publishButton.interactable = false;
		publishButtonText.text = "Publish";
		publishButton.transform.localScale = Vector3.one;
		deletePublished.gameObject.SetActive(false);
	}

	public void CanPublish()
	{
		publishButton.interactable = true;
		publishButtonText.text = "Publish";
		publishButton.transform.localScale = Vector3.one;
		deletePublished.gameObject.SetActive(false);
	}

	public void Publishing()
	{
		publishButton.interactable = false;
		publishButtonText.text = "Publishing";
		deletePublished.gameObject.SetActive(false);
	}

	public void JustPublished()
	{
		publishButton.interactable = false;
		publishButtonText.text = "Published";
		publishButton.transform.localScale = Vector3.one;
		deletePublished.gameObject.SetActive(true);
	}

	public void AlreadyPublished()
	{
		publishButton.interactable = true;
		publishButtonText.text = "Update published song";
		deletePublished.gameObject.SetActive(true);
	}

	/// <summary>
	/// Needs at least two posters. The top entry moves to index 0, and each poster is laid out
	/// again at offsetAmount * index, so with posters A, B, C (C on top) the order becomes C, A, B
	/// and B is the new top.
	/// </summary>
	public void ShuffleToNextPoster()
	{
		if(currentPosters.Count > 1)
		{
			CreatePoster poolObject = currentPosters[currentPosters.Count - 1];
			currentPosters.Remove(poolObject);
			poolObject.transform.localPosition = Vector3.zero;
			poolObject.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, Random.Range(-1.0f * rotationRange, rotationRange));
			currentPosters.Insert(0, poolObject);
			for(int i = 0; i < currentPosters.Count; i++)
			{
				currentPosters[i].transform.localPosition = new Vector3(0.0f, 0.0f, offsetAmount * i);
			}
			CheckIfTopPosterIsPublishable();
			MonoBehaviorSingleton<SFXManager>.singleton.PlaySFX(SFXManager.SFX.PosterShuffle);
		}
	}

	public void LoadTopPosterToEdit()
	{
		MonoBehaviorSingleton<GameManager>.singleton.LoadGameMode(GameModes.create, GetTopPosterName());
	}

	public void LoadTopPosterToPlay()
	{
		MonoBehaviorSingleton<GameManager>.singleton.LoadCreativeSongToPlay(GetTopPosterName());
	}

	/// <summary>
	/// The last entry of currentPosters is the top of the stack, matching the order that GetSongs
	/// and ShuffleToNextPoster build.
	/// </summary>
	public CreatePoster GetTopPoster()
	{
		return currentPosters[currentPosters.Count - 1];
	}

	public string GetTopPosterName()
	{
		CreatePoster topPoster = currentPosters[currentPosters.Count - 1];
		return topPoster.songName;
	}

	/// <summary>
	/// Reverses the pool mapping, so a song whose bandScene was clamped to pool 0 reports 11 here.
	/// </summary>
	public int GetTopPosterBandScene()
	{
		CreatePoster topPoster = currentPosters[currentPosters.Count - 1];
		return topPoster.poolIndex + bandSceneIndexOffset;
	}
}
