/*
 * Shows one level as a tappable tile on the brain's loop sphere. SetLevelData stores the level and
 * its owning sphere, maps the loop picture to its region in the shared atlas, and tints the
 * background and frame by game mode and puzzle state. It also marks the channel's start or end
 * arrow and shows score stars. In create mode, taps wait before zooming or rotate the sphere; in
 * campaign, only the selected, unlocked, non-empty level zooms, and only while audio is stopped.
 * The camera tween's completion opens the loop editor or the puzzle. Awake must run before
 * SetLevelData, because it creates the property blocks and shader IDs that the color methods use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// \cond
public class BrainLoop : ObjectInputManager
{
	public GameObject loopTexture;
	public Quad loopTextureQuad;
	public Renderer loopTextureRenderer;

	public GameLevelData data;
	private BrainLoopSphere sphere;

	public Quad cubeBGQuad;
	public Renderer cubeBGRenderer;
	/// <summary>
	/// Property blocks let each tile override the color and texture on a shared material without
	/// creating its own material instance.
	/// </summary>
	private MaterialPropertyBlock cubeBGmpb;
	private const string cubeBGColorProperty = "_Color";
	private const string cubeBGTextureProperty = "_MainTex";
	private int cubeBGColorPropertyID;
	private int cubeBGTexturePropertyID;
	

	public TextMesh creativeLabel;

	public Texture multipassTexture;
	public Texture multipassTextureDesaturated;

	public Renderer[] multipassRenderers;
	private MaterialPropertyBlock multipassmpb;
	private const string multipassTextureProperty = "_MainTex";
	private int multipassTexturePropertyID;


	public SpriteRenderer statusQuadSprite;
	public Sprite lockedSprite;
	public Sprite unlockedSprite;
	public Sprite checkmarkSprite;
	public GameObject whiteBG;

	public bool unlinked = false;

	public bool isSelected = false;

	public TextMesh scoreLabel;
	public SpriteRenderer[] stars;
	public Sprite activeStarSprite;
	public Sprite inActiveStarSprite;

	public GameObject startArrow;
	public GameObject endArrow;

	public int index;

	/// <summary>
	/// One cached half-second wait, reused by every delayed zoom.
	/// </summary>
	WaitForSeconds wait = new WaitForSeconds(0.5f);

	/// <summary>
	/// Lets repeated create-mode taps within the wait start only one zoom; it is reset in OnDisable
	/// so a tile disabled mid-wait can be tapped again.
	/// </summary>
	private bool zoomPending = false;

	void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable keeps the handler attached at most once
		// across enable cycles.
		OnClick += Clicked;
	}

	void OnDisable()
	{
		OnClick -= Clicked;
		zoomPending = false;
	}

	void Awake()
	{
		// When loopTexture is unset, loopTextureQuad and loopTextureRenderer must already be
		// assigned, because SetLevelData uses both.
		if (loopTexture != null)
		{
			loopTextureQuad = loopTexture.GetComponent<Quad>();
			loopTextureRenderer = loopTexture.GetComponent<Renderer>();
		}

		startArrow.SetActive(false);
		endArrow.SetActive(false);


		cubeBGmpb = new MaterialPropertyBlock();
		cubeBGColorPropertyID = Shader.PropertyToID(cubeBGColorProperty);
		cubeBGTexturePropertyID = Shader.PropertyToID(cubeBGTextureProperty);


		multipassmpb = new MaterialPropertyBlock();
		multipassTexturePropertyID = Shader.PropertyToID(multipassTextureProperty);
	}

	public void SetLevelData(string key, int index, GameLevelData ld, BrainLoopSphere bls)
	{
	    this.data = ld;
	    this.sphere = bls;

	    loopTextureQuad.Rebuild(1f, 2f);
		cubeBGQuad.Rebuild(1.2f, 2.2f);

	    // This writes to the shared material, so every renderer using that material gets the
	    // atlas.
	    loopTextureRenderer.sharedMaterial.SetTexture(cubeBGTextureProperty, BrainManager.singleton.loopTextureAtlas);
	    loopTextureRenderer.sortingLayerName = "Default";
	    loopTextureRenderer.sortingOrder = 1;

		// With an unknown key, a warning is logged and the quad keeps its previous UVs.
		if (BrainManager.singleton.loopTextureAtlasPositions.ContainsKey(key))
		{
	        loopTextureQuad.changeUVCoords(BrainManager.singleton.loopTextureAtlasPositions[key]);
		}
		else
		{
	        Utils.GlobalUtils.DebugLogWarning("key not found: " + key);
		}

		creativeLabel.gameObject.SetActive(false);

		whiteBG.SetActive(false);

	    if (GameManager.singleton.currentGameMode == GameModes.create)
	    {
			creativeLabel.gameObject.SetActive(true);
			whiteBG.SetActive(true);
			// An empty slot shows a blank label instead of the placeholder name.
			creativeLabel.text = data.name != GameManager.empty ? data.name : string.Empty;

			{
				if (data.name == GameManager.empty)
				{
					SetNotPuzzleColor ();
				}
				else if (!data.data.isPuzzle)
				{
					SetLockedColor ();
				}
				else 
				{
					SetUnLockedColor ();
				}
			}
		}
		else 
		{
			{
				whiteBG.SetActive(false);
			
				// Outside create mode, the status icon shows nothing, a checkmark, an open lock or
				// a closed lock, and completion is checked before unlock state.
				if (!data.data.isPuzzle)
				{
					statusQuadSprite.sprite = null;
					SetNotPuzzleColor ();
				}
				else
				{
					if (data.complete)
					{
						statusQuadSprite.sprite = checkmarkSprite;
						SetUnLockedColor ();
					}
					else
					{
						if (data.unlocked)
						{
							statusQuadSprite.sprite = unlockedSprite;
							SetUnLockedColor ();
						}
						else
						{
							statusQuadSprite.sprite = lockedSprite;
							SetLockedColor ();
						}
					}
				}
			}
		}

		// BrainLoopSphere.Open passes -1, so sphere tiles keep their previous index and get no
		// arrow here. The end index is checked first, so when start and end are the same index
		// only the end arrow shows.
		if (index != -1)
		{
			this.index = index;

			if (index == GameManager.singleton.songData.channels[BrainManager.singleton.brainIndex].endPuzzleIndex)
			{
				endArrow.SetActive(true);
			}
			else if (index == GameManager.singleton.songData.channels[BrainManager.singleton.brainIndex].startPuzzleIndex)
			{
				startArrow.SetActive(true);
			}
		}


		// if not in create mode, show score 
		if (GameManager.singleton.currentGameMode == GameModes.campaign && !GameManager.singleton.tutorialMode && data.complete && data.name != GameManager.empty)
		{
			scoreLabel.gameObject.SetActive(true);
			scoreLabel.text = data.score.ToString();

			for (int i = 0; i < stars.Length; i++)
			{
				stars[i].gameObject.SetActive(true);

				// Star i lights at i * starScoreStep; with a step of 100 and a score of 150, stars
				// 0 and 1 light and star 2 stays inactive.
				if (data.score >= i * WinPanelUI.starScoreStep)
				{
					stars[i].sprite = activeStarSprite;
				}
				else
				{
					stars[i].sprite = inActiveStarSprite;
				}
			}
		}
		else 
		{
			scoreLabel.gameObject.SetActive(false);

			for (int i = 0; i < stars.Length; i++)
			{
				stars[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Locked uses white with the still cube texture; unlocked uses the brain color with the render
	/// texture; non-puzzle tiles use white with the desaturated frame.
	/// </summary>
	void SetLockedColor()
	{
		cubeBGmpb.SetColor(cubeBGColorPropertyID, Color.white);
		cubeBGmpb.SetTexture(cubeBGTexturePropertyID, BrainManager.singleton.stillbgCubesTexture);
		cubeBGRenderer.SetPropertyBlock(cubeBGmpb);

		SetFrameTexture (multipassTexture);
	}

	void SetUnLockedColor()
	{
		cubeBGmpb.SetColor(cubeBGColorPropertyID, GameManager.singleton.brainGD.color);
		cubeBGmpb.SetTexture(cubeBGTexturePropertyID, BrainManager.singleton.bgCubesRenderTexture);
		cubeBGRenderer.SetPropertyBlock(cubeBGmpb);

		SetFrameTexture (multipassTexture);
	}

	void SetNotPuzzleColor()
	{
		cubeBGmpb.SetColor(cubeBGColorPropertyID, Color.white);
		cubeBGmpb.SetTexture(cubeBGTexturePropertyID, BrainManager.singleton.stillbgCubesTexture);
		cubeBGRenderer.SetPropertyBlock(cubeBGmpb);

		SetFrameTexture (multipassTextureDesaturated);
	}

	/// <summary>
	/// One block is shared by all frame renderers, so they always show the same texture.
	/// </summary>
	void SetFrameTexture(Texture tex)
	{
		multipassmpb.SetTexture(multipassTexturePropertyID, tex);

		for (int i = 0; i < multipassRenderers.Length; i++)
		{
			multipassRenderers[i].SetPropertyBlock (multipassmpb);
		}
	}

	public void Clicked(TouchableObject sender)
	{

		// in create mode, tapping any loop should move there

		if (!BrainManager.singleton.uiRoot.activeInHierarchy)
			return;

		if (GameManager.singleton.currentGameMode == GameModes.create) 
		{
			// move to any level under a single pass
			if (BrainManager.singleton.data.levelSequence.Count <= 1)
			{
				if (!zoomPending)
				{
					zoomPending = true;
					StartCoroutine (waitAndZoomLoad());
				}
			}
			else
			{
				// move to level, can swap
				if (sphere.isOpen)
				{
					sphere.RotateToTag(this.gameObject);
				}
			}

			return;
		}

		// otherwise, load level if main tag is selected and level is not empty

		if (index == BrainSeq.singleton.selectedIndex && data.data.name != GameManager.empty && data.unlocked && !UnitySynthTest.singleton.playAudio)
		{
			ZoomAndLoadLevel ();
		}
	}

	private IEnumerator waitAndZoomLoad()
	{
		yield return wait;

		zoomPending = false;
		ZoomAndLoadLevel ();
	}

	public void ZoomAndLoadLevel()
	{
		
		BrainManager.singleton.ShowUI(false);

		// Target point 2.25 units behind the loop node, measured along its forward axis.
		Vector3 toPos = BrainNav.singleton.loopNode.transform.position + (-BrainNav.singleton.loopNode.transform.forward * 2.25f);
		// Only this tween triggers the load; both tweens use zoomTime with linear easing, so they
		// finish together.
		BrainManager.singleton.foregroundCamerasParentTransform.DOMove(toPos, GameManager.zoomTime).SetEase(Ease.Linear).OnComplete(TweenComplete);


		// The background camera moves 100 units along its own forward axis.
		Vector3 toPosBg = BrainManager.singleton.brainBGCamera.transform.position + (BrainManager.singleton.brainBGCamera.transform.forward * 100f);
		BrainManager.singleton.brainBGCamera.transform.DOMove(toPosBg, GameManager.zoomTime).SetEase(Ease.Linear);


		SFXManager.singleton.PlaySFX(SFXManager.SFX.BrainZoom);
	}

	private void TweenComplete()
	{
		 
		// in create mode, start the editor

		if (GameManager.singleton.currentGameMode == GameModes.create)
		{
			// Create mode opens the editor on this level; other modes load it as a puzzle.
			GameManager.singleton.LoadLoopEditor (data);
		}
		else
		{
			// load the puzzle

			GameManager.singleton.LoadPuzzle (data);
		}
	}
}
/// \endcond
