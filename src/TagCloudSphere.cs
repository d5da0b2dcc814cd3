/*
 * Lays pooled tag objects evenly over a sphere and animates the sphere open, closed and rotating
 * toward a chosen tag. Open rebuilds the current number of tags along a golden-angle spiral;
 * CalculateSize, CalculateTagPosition and IterateZandLon share the dz, dlong, z and lon fields, so
 * they must run in that order. EndOpen then tweens the tags out to openRadius. Picking a tag turns
 * the sphere so the tag faces local -z and moves it to the center, and picking it again closes the
 * sphere. Close shrinks everything toward closePosition, and a coroutine later pools every tag
 * except the selected one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Utils;

public class TagCloudSphere : ObjectInputManager {

	protected bool _isOpen = false;
	/// <summary>
	/// These flags block overlapping transitions. closing stays set until WaitAndReturnUnSelected
	/// finishes, one animation time after Close.
	/// </summary>
	protected bool opening = false;
	protected bool closing = false;
	protected float radius;
	public bool draggingSphere = false;
	public GameObject tagPrefab;
	/// <summary>
	/// Keyed by prefab name, so prefabs that share a name share a pool.
	/// </summary>
	public Dictionary<string, PoolManager> tagPools;

	/// <summary>
	/// Holds the tags laid out on the sphere. The selected tag is taken out of this list while it
	/// is selected.
	/// </summary>
	protected List<GameObject> currentTags;
	public SphereCollider sphereCollider;
	public GameObject selectedTag;
	protected GameObject newSelectedTag;
	/// <summary>
	/// The local-space slot the selected tag returns to when another tag is picked. ChangeRadius
	/// and RotateToTagSetSelectionAndRotate update it.
	/// </summary>
	protected Vector3 selectedSpherePosition;
	protected Transform myTransform;
	public Vector3 closePosition;
	public Camera mainCamera;

	protected const float openCloseAnimationTime = 1.0f;
	protected WaitForSeconds waitOpenCloseAnimationTime;
	protected int openRadius = 3;


	public bool isOpen {
		get {
			return _isOpen;
		}
	}

	protected void Awake() {
		mainCamera = Camera.main;

		if(tagPools == null) {
			tagPools = new Dictionary<string , PoolManager>();
		}
		if(!tagPools.ContainsKey(tagPrefab.name)) {
			tagPools.Add(tagPrefab.name , new PoolManager(tagPrefab));
		}

		currentTags = new List<GameObject>();

		if(sphereCollider == null) {
			sphereCollider = GetComponent<SphereCollider>();
		}
		sphereCollider.radius = radius * 1.5f;
		myTransform = transform;

		waitOpenCloseAnimationTime = new WaitForSeconds(openCloseAnimationTime);
	}

	#region ObjectPooling
	public GameObject GetObjectFromPool() {
		if(!tagPools.ContainsKey(tagPrefab.name)) {
			Utils.GlobalUtils.DebugLog("added " + tagPrefab.name + " to tagPools" , gameObject);
			tagPools.Add(tagPrefab.name , new PoolManager(tagPrefab));
		}
		return tagPools[tagPrefab.name].GetObjectFromPool();
	}
	public GameObject GetObjectFromPool(Vector3 pos) {
		if(!tagPools.ContainsKey(tagPrefab.name)) {
			Utils.GlobalUtils.DebugLog("added " + tagPrefab.name + " to tagPools" , gameObject);
			tagPools.Add(tagPrefab.name , new PoolManager(tagPrefab));
		}
		GameObject tmp = tagPools[tagPrefab.name].GetObjectFromPool();
		tmp.transform.position = pos;
		return tmp;
	}

	/// <summary>
	/// Always returns to the current tagPrefab's pool, whichever pool go came from.
	/// </summary>
	public void ReturnObjectToPool(GameObject go) {
		if(tagPrefab != null)
			tagPools[tagPrefab.name].ReturnObjectToPool(go);
	}
	#endregion

	void OnDisable() {
		opening = false;
		closing = false;
		_isOpen = false;

		// Skipped while quitting or loading a level, when the pooled objects may already be gone.
		if(!GlobalUtils.singleton.applicationQuitting && !Application.isLoadingLevel) {
            ClearAllTags();
        }
	}

    public void ClearAllTags(bool clearSelected = false) {
        if(clearSelected) {
            ClearSelectedTag();
        }
        for(int i = 0; i < currentTags.Count; i++) {
			ReturnObjectToPool(currentTags[i]);
		}
        currentTags.Clear();
    }
    public void ClearSelectedTag() {
        if(selectedTag != null) {
            ReturnObjectToPool(selectedTag);
            selectedTag = null;
        }
    }

	/// <summary>
	/// Taking the tag out of currentTags keeps later layouts and ClearAllTags from touching it.
	/// With setPosition it is parented at the sphere's center.
	/// </summary>
	public void SetSelectedTag(GameObject tag, bool setPosition = true) {
		tag.SetActive(true);
		selectedTag = tag;
		currentTags.Remove(tag);

		if (setPosition) {
			selectedTag.transform.parent = myTransform;
			selectedTag.transform.localPosition = Vector3.zero;
		}
	}

	#region Open/Close
	public virtual void Open() {
		// The count is read before StartOpen clears currentTags, so the sphere reopens with as
		// many tags as it held.
		int numTags = currentTags.Count;
		StartOpen(numTags);
		for(int i=0;i<numTags;i++) {
			OpenGetTag();

			IterateZandLon();
		}
		EndOpen();
	}

	protected void StartOpen(int numTags) {
		if(closing || isOpen) {
			return;
		}
		opening = true;
		_isOpen = true;
		ClearAllTags();

		CalculateSize(numTags);

		SFXManager.singleton.PlaySFX(SFXManager.SFX.SphereOpen);
	}

	#region helper methods
	protected void CalculateSize(int numTags) {
		sphereCollider.radius = radius * 1.5f;
		// Uses the golden angle as the longitude step and evenly spaced heights. For 4 tags, dz is
		// 0.5 and the tags sit at z 0.75, 0.25, -0.25 and -0.75.
		dlong = Mathf.PI * (3 - Mathf.Sqrt(5));
		dz = 2.0f / numTags;
		lon = 0;
		z = 1 - dz / 2;
	}
	protected Vector3 CalculateTagPosition(Vector3 pos) {
		float r = 1 - z * z;
		// Rounding can push 1 - z*z slightly below zero at the poles, and clamping it to zero
		// avoids a NaN from Sqrt.
		r = Mathf.Sqrt(((r < 0) ? 0 : r));
		// The spiral's pole is the world z axis, offset by pos and not rotated by the transform.
		Vector3 itemPos = new Vector3(Mathf.Cos(lon) * r*radius + pos.x , Mathf.Sin(lon) * r*radius + pos.y , z * radius + pos.z);
		return itemPos;
	}
	protected GameObject OpenGetTag() {
		Vector3 itemPos = CalculateTagPosition(myTransform.position);
		GameObject tag = GetObjectFromPool(itemPos);

		currentTags.Add(tag);
		tag.transform.parent = myTransform;
		return tag;
	}
	protected void IterateZandLon() {
		z -= dz;
		lon += dlong;
	}
	protected float dlong;
	protected float dz;
	protected float lon;
	protected float z;
	protected void EndOpen() {
		opening = false;
		ChangeRadius(openRadius , openCloseAnimationTime);
		BrainCamBGColor.singleton.BrainSphereZoomIn(openCloseAnimationTime);
	}
	#endregion

	public virtual void Close() {
		if(!_isOpen) {
			return;
		}

		opening = false;
		closing = true;
		_isOpen = false;

		// A radius of 0 gathers every tag at one point 0.5 beyond closePosition on z.
		ChangeRadius(0 , openCloseAnimationTime , new Vector3(closePosition.x , closePosition.y , closePosition.z+.5f));
		BrainCamBGColor.singleton.BrainSphereZoomOut(openCloseAnimationTime);
		SFXManager.singleton.PlaySFX(SFXManager.SFX.SphereClose);

		StartCoroutine(WaitAndReturnUnSelected());
	}
	#endregion

	#region input
	public override TouchableObject touchBegin(Vector2 inputPos) {
		return base.touchBegin(inputPos);
	}

	public override TouchableObject touchHold(Vector2 inputPos) {
		// Only a hold longer than the click time counts as a drag, so a short tap can still select
		// a tag.
		if(Time.time - touchTime > CydedorDefines.clickTime) {
			draggingSphere = true;
		}
		if(draggingSphere && isOpen) {
			// Projects the pointer at the sphere's depth, and its offset from the sphere's center
			// drives the world-space rotation below.
			Vector3 newPos = mainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x , Input.mousePosition.y , transform.position.z - mainCamera.transform.position.z));

			Vector3 destination = new Vector3(transform.position.x - newPos.x , transform.position.y - newPos.y , transform.position.z - radius * Time.deltaTime);
			BrainCamBGColor.singleton.RotateBrainSphere(new Vector3(destination.y - transform.position.x , transform.position.y - destination.x , 0));
			transform.Rotate(new Vector3(-destination.y , destination.x , 0) , Space.World);
		}
		return base.touchHold(inputPos);
	}
	public override TouchableObject touchRelease(Vector2 inputPos) {
		draggingSphere = false;
		return base.touchRelease(inputPos);
	}
	#endregion

	public void ChangeRadius(int newRadius , float animationTime) {
		ChangeRadius(newRadius , animationTime , myTransform.position);
	}
	public void ChangeRadius(int newRadius , float animationTime , Vector3 position) {
		radius = newRadius;

		// Reserves one extra spiral slot after the visible tags; its local position is kept as the
		// selected tag's return spot instead of being tweened.
		CalculateSize(currentTags.Count + 1);
		for(int i = 0; i < currentTags.Count+1; i ++) {
			Vector3 itemPos = CalculateTagPosition(position);

			if(i == currentTags.Count) {
				selectedSpherePosition = myTransform.InverseTransformPoint(itemPos);
			}else {
				currentTags[i].transform.DOMove(itemPos , animationTime);
			}

			IterateZandLon();
		}
	}

	public virtual void RotateToTag(GameObject tag) {
		if(tag == selectedTag) {
			Close();
		}else {
			RotateToTagSetSelectionAndRotate(tag);
		}
	}
	protected void RotateToTagSetSelectionAndRotate(GameObject tag) {
		if(closing || opening) {
			return;
		}

		SFXManager.singleton.PlaySFX(SFXManager.SFX.SphereSelect);

		newSelectedTag = tag;

		// The rotation maps the tag's local direction onto the local -z axis, bringing the tag to
		// the sphere's front.
		Quaternion rot = Quaternion.FromToRotation(tag.transform.localPosition , new Vector3(0,0,radius*-.5f));
		Vector3 endRot = rot.eulerAngles;


		BrainCamBGColor.singleton.TweenBrainSphereRotation(myTransform.eulerAngles - endRot, openCloseAnimationTime);

		if(selectedTag != null) {
			// we always want to set it to open position, so we can know where to first open it when the sphere opens.
			if(!currentTags.Contains(selectedTag))
				currentTags.Add(selectedTag);
			
			selectedTag.transform.DOLocalMove(selectedSpherePosition , openCloseAnimationTime);
		}
		// The tag leaving the sphere frees its slot, and that slot becomes the return spot for the
		// tag after it.
		selectedSpherePosition = newSelectedTag.transform.localPosition;
		
		myTransform.DORotate(endRot , openCloseAnimationTime);

		newSelectedTag.transform.DOLocalMove(Vector3.zero , openCloseAnimationTime);

		selectedTag = newSelectedTag;
		currentTags.Remove(selectedTag);
	}
	/// <summary>
	/// Runs after Close once the shrink animation ends. It makes sure a selected tag exists, taking
	/// a fresh one from the pool if needed, re-centers it, pools all other tags and clears closing
	/// so the sphere can open again.
	/// </summary>
	public IEnumerator WaitAndReturnUnSelected() {
		yield return waitOpenCloseAnimationTime;
		if(selectedTag == null) {
            selectedTag = GetObjectFromPool();
		}
		selectedTag.transform.localPosition = Vector3.zero;

		for(int i = 0; i < currentTags.Count; i ++) {
			if(currentTags[i] == selectedTag) {
				continue;
			} else {
				ReturnObjectToPool(currentTags[i]);
			}
		}
		currentTags.Clear();

		closing = false;
	}
}
