/*
 * Song button whose Awake picks a random completion value between 0 and 1 and writes it to the
 * renderer's _Scroll shader property; gameMode decides whether a click loads the song in campaign
 * or create mode.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NewSongMenuButton : MonoBehaviour, IPointerUpHandler
{
	// name's basically a copy of the filename
	string _songName = "001 Holo-Horizon";
	public string songName
	{
		get
		{
			return _songName;
		}
		set
		{
			_songName = value;
		}
	}

	public Renderer newSongButtonRenderer;
	[Range(0.0f, 1.0f)]
	public float completionPercentage;
	public GameModes gameMode;
	public GameSongData songData;

	void Awake()
	{
		if(newSongButtonRenderer == null)
		{
			newSongButtonRenderer = GetComponent<Renderer>();
		}
		completionPercentage = Random.Range(0.0f,1.0f);
		// A property block sets the value for this renderer only, without changing the shared
		// material.
		MaterialPropertyBlock mpb = new MaterialPropertyBlock();
		mpb.SetFloat("_Scroll", completionPercentage);
		newSongButtonRenderer.SetPropertyBlock(mpb);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
	}

	private void OnClick()
	{
		if(gameMode == GameModes.campaign)
		{
			MonoBehaviorSingleton<GameManager>.singleton.LoadGameMode(GameModes.campaign, songName);
		}
		else if(gameMode == GameModes.create)
		{
			MonoBehaviorSingleton<GameManager>.singleton.LoadGameMode(GameModes.create, songName);
		}
	}
}
