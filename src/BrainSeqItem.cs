/*
 * Shows one numbered row of a scrolling brain sequence and keeps a pooled loop object and one
 * pooled effect label per effect column lined up with that row. SetIndex fills the row when the
 * sequence is open, AddAllEffectLabels and AddEffectLabel take labels from each column's sphere
 * pool, and FindPositions runs every frame to place them. Update derives a depth scale from how
 * far the row sits from the sequence offset. The touch overrides drag the parent so the whole list
 * scrolls, then snap or scroll to an item on release. OnDisable and ClearAllEffectLabels return
 * pooled objects.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

/// <summary>
/// One item in the brain sequence, showing its level loop and effect labels.
/// </summary>
public class BrainSeqItem : ObjectInputManager 
{
	public TextMesh label;
	public BoxCollider boxCollider;
	private int index;
	public GameObject myGameObject;
	public Transform myTransform;
	private Transform parentTransform;
	private Camera cam;
	private Transform camTransform;
	public Transform scaleParent;
	public Transform brainBitTransform;
	GameObject loopGO;
	public BrainLoop brainLoop;
	Transform loopTransform;
	public bool dragging;
	private float scaleVal = 1;
	/// <summary>
	/// Depth reached when scaleVal is 1, so a row far from the centre sits 124.5 units along z.
	/// </summary>
	private float zeroScaleDistance = 125;
	/// <summary>
	/// Index i holds the label taken from effectNodes[i].sphere, so it must go back to that same
	/// pool.
	/// </summary>
	List<GameObject> effectLabels;
	/// <summary>
	/// Starts true so no hover sound plays until the row has first moved away from the centre.
	/// </summary>
	private bool playedHoverSFX = true;

	/// <summary>
	/// Setup this object.
	/// </summary>
	void Awake()
	{
		// The base drag is turned off; touchHold moves the parent transform itself instead.
		Draggable = false;
		myGameObject = gameObject;
		if(label == null)
		{
			label = GetComponentInChildren<TextMesh>();
		}
		Find.ComponentIfNull<BoxCollider>(ref boxCollider, myGameObject);
		myTransform = transform;
		cam = Camera.main;
		camTransform = cam.transform;
		effectLabels = new List<GameObject>();
	}

	/// <summary>
	/// Clear out pool objects.
	/// </summary>
	void OnDisable()
	{
		//only remove pool objects if we're not shutting down or loading a level, and this item isn't the selected one.
		//This is because the order that game objects are destroyed isn't deterministic - so if the loop spehres
		//are destroyed BEFORE this object is destroyed, the loop sphere's parent becomes null, resulting in a 
		//null exception on the return
		if(!GlobalUtils.singleton.applicationQuitting && !Application.isLoadingLevel && index != MonoBehaviorSingleton<BrainSeq>.singleton.selectedIndex)
		{
			if(loopGO != null)
			{
				MonoBehaviorSingleton<BrainNav>.singleton.loopSphere.ReturnObjectToPool(loopGO);
			}
			loopGO = null;
			ClearAllEffectLabels();
		}
	}

	/// <summary>
	/// Clears out the labels.
	/// </summary>
	void ClearAllEffectLabels()
	{
		for(int i=0;i<effectLabels.Count;i++)
		{
			// Labels past the current effect node count have no matching sphere, so they are
			// dropped from the list without being returned.
			if(i < MonoBehaviorSingleton<BrainNav>.singleton.effectNodes.Count)
			{
				BrainEffectSphere thisSphere = MonoBehaviorSingleton<BrainNav>.singleton.effectNodes[i].sphere;
				thisSphere.ReturnObjectToPool(effectLabels[i]);
			}
		}
		effectLabels.Clear();
	}

	/// <summary>
	/// Set the selected colors.
	/// </summary>
	public void SetSelected()
	{
		//set loop selected color
		MonoBehaviorSingleton<BrainNav>.singleton.loopSphere.ClearAllTags(true);
		if(loopGO != null)
		{
			MonoBehaviorSingleton<BrainNav>.singleton.loopSphere.SetSelectedTag(loopGO, true);
		}
		//set effect selected colors
		SetSelectedEffects();
		// The list is emptied without returning the labels to the pools, so the selected row keeps
		// its loop and labels in their selected state; OnDisable also skips the return for the
		// selected index.
		effectLabels.Clear();
		// With these cleared, FindPositions stops moving the loop and effect labels of the
		// selected row.
		brainLoop = null;
		loopTransform = null;
	}

	/// <summary>
	/// Sets the selected effects.
	/// </summary>
	void SetSelectedEffects()
	{
		// Tags are only changed while the sequence is closed; each sphere's tags are cleared and
		// the label at the same column index is marked selected.
		if(!MonoBehaviorSingleton<BrainSeq>.singleton.isOpen)
		{
			for(int i=0;i<MonoBehaviorSingleton<BrainNav>.singleton.effectNodes.Count;i++)
			{
				BrainEffectSphere thisSphere = MonoBehaviorSingleton<BrainNav>.singleton.effectNodes[i].sphere;
				thisSphere.ClearAllTags(true);
				if(i < effectLabels.Count)
				{
					thisSphere.SetSelectedTag(effectLabels[i], true);
				}
			}
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		// Distance from the sequence offset over 15, clamped to 0..1: a row 7.5 above or below the
		// offset gives 0.5 before easing, and a row 15 or more away gives 1.
		scaleVal = Easing.Linear.easeIn(Mathf.Clamp01(Mathf.Abs((myTransform.position.y - MonoBehaviorSingleton<BrainSeq>.singleton.brainSeqOffset)/15f)));
		FindPositions();
		if(MonoBehaviorSingleton<BrainManager>.singleton.stopped)
		{
			// Plays the hover sound once when a row reaches the centre (scale below 0.01) while
			// stopped, and re-arms it once the row moves away again.
			if(!playedHoverSFX && scaleVal < 0.01f)
			{
				playedHoverSFX = true;
				MonoBehaviorSingleton<SFXManager>.singleton.PlaySFXWithTimeout(SFXManager.SFX.BrainSeqHover, 0.05f, false);
			}else if(scaleVal >= 0.01f)
			{
				playedHoverSFX = false;
			}
		}
	}

	/// <summary>
	/// Finds the positions of all labels.
	/// </summary>
	void FindPositions()
	{
		// Rows far from the centre are pushed back in z: scaleVal 0 gives -0.5, scaleVal 0.5 gives
		// 62.
		float zDist = (scaleVal*zeroScaleDistance)-0.5f;
		// Distance from the camera to that depth, used as the depth for converting screen points
		// back to world points.
		float zVal = Mathf.Abs(cam.transform.position.z - zDist);
		// This row's screen position gives the y; each column node's screen position gives the x,
		// so every attached object sits on its column at this row's height and depth.
		Vector3 thisScreenPos = cam.WorldToScreenPoint(myTransform.position);
		Vector3 worldPosition = cam.ScreenToWorldPoint(new Vector3(thisScreenPos.x, thisScreenPos.y, zVal));
		Vector3 thisScreenPosX = cam.WorldToScreenPoint(MonoBehaviorSingleton<BrainNav>.singleton.seqNode.position);
		Vector3 worldPositionX = cam.ScreenToWorldPoint(new Vector3(thisScreenPosX.x, thisScreenPosX.y, zVal));

		if(brainBitTransform != null)
		{
			brainBitTransform.position = new Vector3(worldPositionX.x, worldPosition.y, zDist);
		}
		if(loopTransform != null)
		{
			thisScreenPosX = cam.WorldToScreenPoint(MonoBehaviorSingleton<BrainNav>.singleton.loopNode.position);
			worldPositionX = cam.ScreenToWorldPoint(new Vector3(thisScreenPosX.x, thisScreenPosX.y, zVal));
			loopTransform.position = new Vector3(worldPositionX.x, worldPosition.y, zDist);

			if(loopTransform.localScale != Vector3.one)
			{
				loopTransform.localScale = Vector3.one;
			}
		}

		if(MonoBehaviorSingleton<BrainSeq>.singleton.isOpen)
		{
			//position all the effect labels
			if(brainLoop != null)
			{
				if(brainLoop.data.data.name != GameManager.empty)
				{
					for(int i=0;i<MonoBehaviorSingleton<BrainNav>.singleton.effectNodes.Count;i++)
					{
						thisScreenPosX = cam.WorldToScreenPoint(MonoBehaviorSingleton<BrainNav>.singleton.effectNodes[i].myTransform.position);
						worldPositionX = cam.ScreenToWorldPoint(new Vector3(thisScreenPosX.x, thisScreenPosX.y, zVal));
						// Labels are added lazily when there are more effect columns than labels,
						// using the level key at this row's index.
						if(i >= effectLabels.Count)
						{
							AddEffectLabel(MonoBehaviorSingleton<BrainManager>.singleton.data.levelSequence[index], i);
						}
						Transform thisLab = effectLabels[i].transform;
						thisLab.position = new Vector3(worldPositionX.x, worldPosition.y, zDist);
						if(thisLab.localScale != Vector3.one)
						{
							thisLab.localScale = Vector3.one;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Sets the item.
	/// </summary>
	/// <param name="index">Index.</param>
	public void SetIndex(int index, float height)
	{
		this.index = index;
		// Row numbers shown to the player start at 1.
		label.text = (index + 1).ToString();
		boxCollider.size = new Vector3(boxCollider.size.x, height, boxCollider.size.z);
		if(MonoBehaviorSingleton<BrainSeq>.singleton.isOpen)
		{
			if(MonoBehaviorSingleton<BrainSeq>.singleton.length > index)
			{
				// Rows beyond the level sequence fall back to the empty key.
				string key = GameManager.empty;
				if(MonoBehaviorSingleton<BrainManager>.singleton.data.levelSequence.Count > index)
				{
					key = MonoBehaviorSingleton<BrainManager>.singleton.data.levelSequence[index];
				}
				// A reused row returns its previous loop before taking a new one, so each row
				// holds at most one pooled loop.
				if(loopGO != null)
				{
					MonoBehaviorSingleton<BrainNav>.singleton.loopSphere.ReturnObjectToPool(loopGO);
				}
				//Loop
				loopGO = MonoBehaviorSingleton<BrainNav>.singleton.loopSphere.GetObjectFromPool();
				loopTransform = loopGO.transform;
				loopTransform.localRotation = Quaternion.Euler(new Vector3(0,180,0));
				loopGO.SetActive(true);
				brainLoop = loopGO.GetComponent<BrainLoop>();
				// Level data is only applied when the key exists; otherwise a warning is logged
				// and the loop keeps whatever state the pool gave it.
				if(MonoBehaviorSingleton<BrainManager>.singleton.data.levels.ContainsKey(key))
				{
					brainLoop.SetLevelData(key, index, MonoBehaviorSingleton<BrainManager>.singleton.data.levels[key], MonoBehaviorSingleton<BrainNav>.singleton.loopSphere);
				}else{
					Utils.GlobalUtils.DebugLogWarning("no such key "+ key);
				}
				loopTransform.parent = scaleParent;

				AddAllEffectLabels(key);
				// Placing immediately avoids a frame with pooled objects at their old positions.
				FindPositions();
			}
		}
	}

	/// <summary>
	/// Adds the effect labels.
	/// </summary>
	public void AddAllEffectLabels(string levelKey, BrainLoop loop = null)
	{
		ClearAllEffectLabels();
		if(loop != null)
		{
			brainLoop = loop;
		}
		// Labels are built when no loop is attached yet or the key is not the empty marker.
		if(brainLoop == null || levelKey != GameManager.empty)
		{
			for(int i=0;i<MonoBehaviorSingleton<BrainNav>.singleton.effectNodes.Count;i++)
			{
				AddEffectLabel(levelKey, i);
			}
			SetSelectedEffects();
		}
	}

	void AddEffectLabel(string levelKey, int index)
	{
		BrainEffectSphere thisSphere = MonoBehaviorSingleton<BrainNav>.singleton.effectNodes[index].sphere;
		// The sphere's effect index is set before taking from its pool.
		thisSphere.effectIndex = index;
		GameObject labGO = thisSphere.GetObjectFromPool();
		BrainEffect labScript = labGO.GetComponent<BrainEffect>();
		// Columns beyond the level's effect list get a "none" label, so every column has one.
		if(index <  MonoBehaviorSingleton<BrainManager>.singleton.data.levels[levelKey].data.effects.Count)
		{
			labScript.SetType(MonoBehaviorSingleton<BrainManager>.singleton.data.levels[levelKey].data.effects[index], thisSphere);
		}else{
			labScript.SetType("none", thisSphere);
		}
		Transform labTransform = labGO.transform;
		labTransform.localRotation = Quaternion.Euler(new Vector3(0,180,0));
		labTransform.parent = scaleParent;
		effectLabels.Add(labGO);
	}

	/// <summary>
	/// Starts dragging when the sequence is open and stopped.
	/// </summary>
	/// <param name="inputPos">Input position.</param>
	public override TouchableObject touchBegin(Vector2 inputPos)
	{
		// Dragging only starts while the brain is stopped, the sequence is open and the UI root is
		// active; touchHold and touchRelease check the same conditions.
		if(MonoBehaviorSingleton<BrainManager>.singleton.stopped && MonoBehaviorSingleton<BrainSeq>.singleton.isOpen && MonoBehaviorSingleton<BrainManager>.singleton.uiRoot.activeInHierarchy)
		{
			dragging = true;
		}
		return base.touchBegin(inputPos);
	}

	/// <summary>
	/// Drags the sequence parent and rotates the brain sphere.
	/// </summary>
	/// <param name="inputPos">Input position.</param>
	public override TouchableObject touchHold(Vector2 inputPos)
	{
		if(dragging && MonoBehaviorSingleton<BrainSeq>.singleton.isOpen && MonoBehaviorSingleton<BrainManager>.singleton.stopped && MonoBehaviorSingleton<BrainManager>.singleton.uiRoot.activeInHierarchy)
		{
			if(parentTransform == null)
			{
				parentTransform = myTransform.parent;
			}
			// Converts the touch to world space at the parent's depth and adds the inherited grab
			// offset.
			float worldY = cam.ScreenToWorldPoint(new Vector3(inputPos.x, inputPos.y, parentTransform.position.z - camTransform.position.z)).y + offset.y;
			// Subtracting this row's local y keeps the touched row under the finger while the
			// parent moves.
			float newY = worldY - myTransform.localPosition.y;
			// How far the parent moves this frame; for example parent at 10 and newY 8 gives delta
			// 2 and rotates the sphere by -2.
			float delta = parentTransform.position.y - newY;
			parentTransform.position = new Vector3(parentTransform.position.x, newY, parentTransform.position.z);
			MonoBehaviorSingleton<BrainCamBGColor>.singleton.RotateBrainSphere(-1f * delta);
		}
		return base.touchHold(inputPos);
	}

	/// <summary>
	/// Ends dragging and scrolls to this item on a click, otherwise to the closest item.
	/// </summary>
	/// <param name="inputPos">Input position.</param>
	public override TouchableObject touchRelease(Vector2 inputPos)
	{
		dragging = false;
		if(MonoBehaviorSingleton<BrainSeq>.singleton.isOpen && MonoBehaviorSingleton<BrainManager>.singleton.stopped && MonoBehaviorSingleton<BrainManager>.singleton.uiRoot.activeInHierarchy)
		{
			// Releases within 0.1 real seconds of a UI button press are ignored so the button tap
			// does not also scroll the list.
			if(Time.realtimeSinceStartup - MonoBehaviorSingleton<BrainManager>.singleton.clikedUIButtonTime >= 0.1f)
			{
				// A quick tap scrolls to this row when in create mode or when its loop has a
				// non-empty, unlocked level; anything else snaps to the nearest row.
				if(Time.time - touchTime < CydedorDefines.clickTime && (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create || (brainLoop.data.name != GameManager.empty && brainLoop.data.unlocked)))
				{
					MonoBehaviorSingleton<BrainSeq>.singleton.ScrollTo(index, 0.5f);
				}else{
					MonoBehaviorSingleton<BrainSeq>.singleton.ScrollToClosestSeqItem();
				}
			}
		}
		return base.touchRelease(inputPos);
	}
}
