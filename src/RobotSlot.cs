/*
 * Manages one Studio slot that holds a pooled robot model. It places the model from saved per-slot
 * rotation and x/z position. It sizes a box collider and a tinted procedural cube to the robot's
 * renderers. On a click it zooms the main camera to the robot and loads its brain when the tween
 * ends. In rearrange mode, FixedUpdate makes the slot draggable and retints it red or green by
 * checking overlap with other slots and the BandBounds area, while the touch overrides count
 * touches so one touch drags or key-rotates and two touches rotate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Utils;

/// <summary>
/// This is a slot where a single robot can be placed in the Studio.
/// </summary>
public class RobotSlot : ObjectInputManager {

	/// <summary>
	/// Selects this slot's entries in the saved rotations, positions and brain data and its
	/// completion label; the unlock rule reads robotIndex-1.
	/// </summary>
	public int robotIndex;
	
	public GameObject robotModel;
	public BoxCollider boxCollider;
	public MeshFilter slotMeshFilter;
	public Robot robot;
	public RobotAnimator robotAnimator {
		get {
			return robot != null ? robot.robotAnimator : null;
		}
	}
	
	public Material tintMat;

	public Texture2D detailMaskColorTexture;
	
	/// <summary>
	/// When true, ResizeCollider uses a unit box at the slot position instead of renderer bounds,
	/// and Clicked does nothing in create mode.
	/// </summary>
	public bool emptySlot;


	/// <summary>
	/// Set by CheckBounds on overlap with another slot or on leaving the band area; ResizeCollider
	/// picks the red or green tint from it.
	/// </summary>
	public bool isColliding;
	
	/// <summary>
	/// Counted only in rearrange mode: 1 means drag or key rotation, 2 means two-finger rotation;
	/// FixedUpdate zeroes it outside rearrange mode.
	/// </summary>
	private int currentTouches;
	/// <summary>
	/// Finger positions from the previous two-touch step; touchBegin appends one per touch and
	/// touchRelease drops the last entry.
	/// </summary>
	private List<Vector2> lastTouches = new List<Vector2>();
	/// <summary>
	/// Fills with one position per touchHold call until both fingers have reported, then is
	/// compared with lastTouches and cleared.
	/// </summary>
	private List<Vector2> currTouches = new List<Vector2>();
	private const string scrollWheelAxisName = "Mouse ScrollWheel";

	/// <summary>
	/// Quarter-alpha vertex tints: red for an invalid placement, green for a valid one.
	/// </summary>
	private Color red = new Color(1f, 0f, 0f, 0.25f);
	private Color green = new Color(0f, 1f, 0f, 0.25f);

	/// <summary>
	/// Outside the campaign every slot counts as unlocked, and slot 0 always does. Any other slot
	/// unlocks once the previous slot's brain is complete or the previous slot's robot is inactive
	/// in the hierarchy. So robotIndex-1 must be a valid index into both brainData and robots.
	/// </summary>
	public bool unlocked {
		get {
			if (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode != GameModes.campaign)
				return true;
			
			if (robotIndex == 0)
				return true;

			if (MonoBehaviorSingleton<GameManager>.singleton.currentGameData.brainData[robotIndex-1].complete 
					|| !MonoBehaviorSingleton<StudioManager>.singleton.robots[robotIndex-1].gameObject.activeInHierarchy) {
				return true;
			}

			return false;
		}
	}

	void OnEnable() {
		if (slotMeshFilter == null) {
			slotMeshFilter = GetComponent<MeshFilter>();
		}
		if (boxCollider == null) {
			boxCollider = GetComponent<BoxCollider>();
		}
		// Paired with the removal in OnDisable so a disabled slot ignores taps and re-enabling
		// does not add the handler twice.
		OnTouchReleaseAsButton += Clicked;
	}

	void OnDisable() {
		OnTouchReleaseAsButton -= Clicked;
	}
	
	public override TouchableObject touchBegin(Vector2 inputPos) {
		if (MonoBehaviorSingleton<StudioManager>.singleton.rearrangeMode) {
			currentTouches++;
			lastTouches.Add(inputPos);
		}

		return base.touchBegin(inputPos);
	}
	
	public override TouchableObject touchHold(Vector2 inputPos) {
		if (MonoBehaviorSingleton<StudioManager>.singleton.rearrangeMode) {
			
			// Arrow keys turn 2 degrees per hold call and the scroll wheel 20 degrees per axis
			// unit, so a scroll of 0.1 turns 2 degrees; dragging still happens below.
			if (currentTouches == 1) {
				if (Input.GetKey(KeyCode.RightArrow)) {
					RotateRobot(2f);
				}
				if (Input.GetKey(KeyCode.LeftArrow)) {
					RotateRobot(-2f);
				}

				float scroll = Input.GetAxis(scrollWheelAxisName);
				if (scroll != 0f) {
					RotateRobot(scroll * 20);
				}
			}

			if (currentTouches == 2) {
				if (currTouches.Count < 2) {
					currTouches.Add(inputPos);
				}

				if (currTouches.Count == 2) {
					// Rotates by the angle between the old and new finger-to-finger directions,
					// then makes the new positions the baseline for the next step.
					RotateRobot((lastTouches[0] - lastTouches[1]).normalized, (currTouches[0] - currTouches[1]).normalized);
					lastTouches[0] = currTouches[0];
					lastTouches[1] = currTouches[1];
					currTouches.Clear();
				}

				// Returning null skips the base drag, so a two-finger gesture only rotates.
				return null;
			}
			
			TouchableObject retobj = base.touchHold(inputPos);
			// Dragging can push the slot past the band area, so it is pulled back after every
			// move.
			KeepWithinBounds(MonoBehaviorSingleton<BandBounds>.singleton.collider);
			return retobj;
		}
		
		return base.touchHold(inputPos);
	}

	public override TouchableObject touchRelease(Vector2 inputPos) {
		if (MonoBehaviorSingleton<StudioManager>.singleton.rearrangeMode) {
			currentTouches--;
			lastTouches.RemoveAt(lastTouches.Count-1);
			currTouches.Clear();
		}
		else {
			// Outside rearrange mode no touches are tracked, so both lists are emptied.
			lastTouches.Clear();
			currTouches.Clear();
		}
		
		TouchableObject retobj = base.touchRelease(inputPos);
		if (MonoBehaviorSingleton<StudioManager>.singleton.rearrangeMode) {
			KeepWithinBounds(MonoBehaviorSingleton<BandBounds>.singleton.collider);
		}
		
		return retobj;
	}

	private void RotateRobot(Vector2 fromVector2, Vector2 toVector2) {
		// Vector2.Angle is unsigned (0 to 180); a positive cross-product z marks the other turn
		// direction, mapped to 360 minus the angle, so 30 becomes 330.
		float angle = Vector2.Angle(fromVector2, toVector2);
		
		if (Vector3.Cross(fromVector2, toVector2).z > 0.0f) {
			angle = 360.0f - angle;
		}

		RotateRobot(angle);
	}

	private void RotateRobot(float angle) {
		// Spins the model about the collider's world centre on the vertical axis, then refits the
		// collider because the rotated renderers' bounds change.
		Vector3 robotCenter = transform.position + boxCollider.center;
		robotModel.transform.RotateAround(robotCenter, Vector3.up, angle);
		ResizeCollider();
	}

	public void Clicked(TouchableObject sender) {
		if (MonoBehaviorSingleton<StudioManager>.singleton.rearrangeMode)
			return;
		
		if (MonoBehaviorSingleton<StudioManager>.singleton.isPlaying)
			return;
		
		if (!unlocked)
			return;
		
		if (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create) {

			if(emptySlot || (MonoBehaviorSingleton<Rack>.SingletonExists() && MonoBehaviorSingleton<Rack>.singleton.IsOpen()))
				return;
			
			if (MonoBehaviorSingleton<Rack>.SingletonExists())
				MonoBehaviorSingleton<Rack>.singleton.HideAllUI();
			else
				GlobalUtils.DebugLogWarning("Missing Rack singleton");

		}

		
		// Flags the brain load and hides the Studio UI before the 1.5 s camera move; with no robot
		// the flag is still set but no tween or load follows.
		MonoBehaviorSingleton<StudioManager>.singleton.isLoadingBrain = true;
		MonoBehaviorSingleton<StudioManager>.singleton.ShowUI(false);
		
		if (robot != null) {
			// Target is the robot's zoom point moved 0.75 units back on z.
			Camera.main.transform.DOMove(new Vector3(robot.ZoomTransform.position.x, robot.ZoomTransform.position.y, robot.ZoomTransform.position.z - .75f), 1.5f).SetEase(Ease.InQuint).OnComplete(TweenComplete);
		}
		
		MonoBehaviorSingleton<SFXManager>.singleton.PlaySFX(SFXManager.SFX.StudioZoom);
	}

	/// <summary>
	/// Fits the collider to the union of the robot's child renderer bounds, seeded with a zero-size
	/// box at the robot position and raised by floorBoundsYOffset, then rebuilds the cube to match;
	/// renderers spanning x 1 to 3 give a width of 2.
	/// </summary>
	public void ResizeCollider() {
		Bounds bounds;
		
		if (emptySlot) {
			bounds = new Bounds(transform.position, Vector3.one);
		}
		else {
			bounds = new Bounds(robot.transform.position, Vector3.zero);
			Renderer[] rends = robot.GetComponentsInChildren<Renderer>();

			for (int i = 0; i < rends.Length; ++i) {
				bounds.Encapsulate(rends[i].bounds);
			}
			
			bounds.center = new Vector3(bounds.center.x, bounds.center.y + robot.floorBoundsYOffset, bounds.center.z);
			
			if(boxCollider == null)
				boxCollider = GetComponent<BoxCollider>();
			
			// The collider centre is local, so the slot position is subtracted from the world
			// bounds centre.
			boxCollider.center = bounds.center - transform.position;
			
			boxCollider.size = bounds.size;
		}

		SimpleProceduralCube cc = GetComponent<SimpleProceduralCube>();
		
		// Arguments are height, width and depth, taken from the y, x and z spans.
		cc.Rebuild(bounds.max.y - bounds.min.y, bounds.max.x - bounds.min.x, bounds.max.z - bounds.min.z);
		
		//visualize collider with mesh
		if (slotMeshFilter == null) {
			slotMeshFilter = GetComponent<MeshFilter>();
		}
		
		Mesh slotMesh = slotMeshFilter.mesh;
		
		Vector3[] newVertices = slotMesh.vertices;

		// Shifts every vertex by the offset from the slot origin to the bounds centre so the
		// visible cube lines up with the collider.
		Vector3 difference = transform.position - bounds.center;
		for (int i = 0; i < newVertices.Length; i++) {
			newVertices[i] -= difference;
		}
		
		slotMesh.vertices = newVertices;
		
		slotMeshFilter.mesh = slotMesh;

		slotMesh.RecalculateBounds();
		
		GlobalUtils.ChangeVertColor(slotMesh, isColliding ? red : green);
	}

	/// <summary>
	/// Depth-first walk that grows bounds with each child renderer that is enabled, not named
	/// groundPlane, not at the world origin, and whose parent is active; hasBounds tells whether
	/// bounds is seeded, so the first match replaces it.
	/// </summary>
	void RecursiveCheckBounds(GameObject go, ref Bounds bounds, ref bool hasBounds) {
		for (int i = 0; i < go.transform.childCount; i++) {
			Transform childTransform = go.transform.GetChild(i);

			//To find which children to ignore (avoids empty transforms influencing the bounds, also avoids anything renderer related
			//that shouldn't be there and ignores renderers that are disabled)
			Renderer renderer = childTransform.GetComponent<Renderer>();
			if (go.activeSelf && renderer != null && renderer.enabled && !renderer.name.Contains("groundPlane") &&
			    childTransform.position != Vector3.zero) {
				if (hasBounds) {
					bounds.Encapsulate(renderer.bounds);
				}
				else {
					bounds = renderer.bounds;
					hasBounds = true;
				}
			}

			RecursiveCheckBounds(childTransform.gameObject, ref bounds, ref hasBounds);
		}
	}
	
	/// <summary>
	/// Hands the current robot back to its pool and clears the model reference, so a second call
	/// does nothing.
	/// </summary>
	public void ReturnRobotModelToPool() {
		if (robotModel != null) {
			robot.ReturnRobotToPool();
		}

		robotModel = null;
	}
	
	public void ChangeRobot(GameObject robotGO) {

		//assumes that gameobject is already instantiated
		ReturnRobotModelToPool();

		robot = null;
		robotModel = robotGO;
		robotModel.transform.SetParent(transform, false);
		robotModel.transform.localPosition = Vector3.zero;
		robotModel.transform.localRotation = Quaternion.identity;
		robot = robotModel.GetComponent<Robot>();

		// The saved Vector2 holds x and z; the slot's height is fixed afterwards by SetYPosition.
		robotModel.transform.rotation = Quaternion.Euler(0.0f, MonoBehaviorSingleton<GameManager>.singleton.currentGameData.robotRotations[robotIndex], 0);
		Vector2 position = MonoBehaviorSingleton<GameManager>.singleton.currentGameData.robotPositions[robotIndex];
		transform.localPosition = new Vector3(position.x, transform.position.y, position.y);

		// Must precede SetYPosition, which reads the collider's size and centre.
		ResizeCollider();
		SetYPosition();
		MonoBehaviorSingleton<StudioManager>.singleton.channelCompletionlabels[robotIndex].UpdateLabel(false);
		SetRobotStartAnimation();
	}

	/// <summary>
	/// Locked slots power off. A campaign robot at 0% complete powers up, and so does a create-mode
	/// robot with no unique loops while the instrument panel is closed or absent. Every other case
	/// stops animating.
	/// </summary>
	private void SetRobotStartAnimation() {
		if (robotAnimator != null) {
			if (!unlocked) {
				robotAnimator.PowerOffAnimation();
			}
			else if ((MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.campaign &&
			          MonoBehaviorSingleton<GameManager>.singleton.currentGameData.brainData[robotIndex]
				          .GetCompletionPercent() == 0)
			         || (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create &&
			             (!MonoBehaviorSingleton<SwitchInstrumentPanel>.SingletonExists() ||
			              !MonoBehaviorSingleton<SwitchInstrumentPanel>.singleton.isOpen)
			             && MonoBehaviorSingleton<GameManager>.singleton.currentGameData.brainData[robotIndex]
				             .GetNumberOfUniqueLoops() == 0)) {
				robotAnimator.PowerUpAnimation();
			}
			else {
				robotAnimator.StopAnimating();
			}
		}
		else {
			GlobalUtils.DebugLogWarning("robotAnimator is null");
		}
	}

	/// <summary>
	/// Runs each physics step; in rearrange mode it only retints (false means no nudging),
	/// otherwise it disables dragging and resets the touch count.
	/// </summary>
	void FixedUpdate() {
		if (MonoBehaviorSingleton<StudioManager>.singleton.rearrangeMode) {
			Draggable = true;
			CheckBounds(false);
		} else {
			currentTouches = 0;
			Draggable = false;
		}
	}

	/// <summary>
	/// Tests this collider against every other slot's and against the band area; any failure sets
	/// isColliding and tints red, and with rearrange true also nudges the slot. Only a clean pass
	/// clears isColliding and tints green.
	/// </summary>
	public void CheckBounds(bool rearrange) {
		bool collided = false;

		for (int i = 0; i < MonoBehaviorSingleton<StudioManager>.singleton.robots.Length; i++) {
			RobotSlot slot = MonoBehaviorSingleton<StudioManager>.singleton.robots[i];

			if (slot.gameObject != gameObject) {
				if (boxCollider.bounds.Intersects(slot.boxCollider.bounds)) {
					isColliding = true;

					GlobalUtils.ChangeVertColor(slotMeshFilter.mesh, red);

					if (rearrange) {
						AvoidPenetration(slot.boxCollider);
					}

					collided = true;
				}
			}
		}

		if (!MonoBehaviorSingleton<BandBounds>.singleton.collider.bounds.ContainBounds(boxCollider.bounds)) {
			isColliding = true;
			GlobalUtils.ChangeVertColor(slotMeshFilter.mesh, red);
			
			if (rearrange) {
				KeepWithinBounds(MonoBehaviorSingleton<BandBounds>.singleton.collider);
			}
			
			collided = true;
			// Red state is already set, so the green reset below is skipped.
			return;
		}

		if (collided)
			return;

		isColliding = false;
		GlobalUtils.ChangeVertColor(slotMeshFilter.mesh, green);
	}

	/// <summary>
	/// Takes x/z overlap as combined half-sizes minus the centre gap, moves 1.1 times that along
	/// one of four randomly chosen offsets, then re-snaps to the floor; extents 1.0 and a gap of
	/// 0.6 give 0.4 and a 0.44 move.
	/// </summary>
	void AvoidPenetration(Collider other) {
		Vector3 combinedExtents = other.bounds.extents + boxCollider.bounds.extents;
		
		Vector3 ourCenter = transform.position + boxCollider.center;
		Vector3 otherCenter = other.transform.position + boxCollider.center;
		
		Vector3 headDirection = otherCenter - ourCenter;

		Vector3 penDepth = combinedExtents - new Vector3(Mathf.Abs(headDirection.x), 0, Mathf.Abs(headDirection.z));

		if (Convert.ToBoolean(UnityEngine.Random.Range(0, 2))) {
			if (Convert.ToBoolean(UnityEngine.Random.Range(0,2))) {
				transform.localPosition += new Vector3(penDepth.x * 1.1f, 0, 0);
			}
			else {
				transform.localPosition -= new Vector3(penDepth.x * 1.1f, 0, 0);
			}
		}
		else {
			if (Convert.ToBoolean(UnityEngine.Random.Range(0,2))) {
				transform.localPosition -= new Vector3(0, 0, -penDepth.z * 1.1f);
			}
			else {
				transform.localPosition += new Vector3(penDepth.x * 1.1f, 0, -penDepth.z * 1.1f);
			}
		}
		
		SetYPosition();
	}

	/// <summary>
	/// Seats the collider bottom 0.001 above the band collider's bottom face: a band of size 2
	/// centred at 0 has its floor at -1, and a slot collider of size 1 centred at 0.5 puts the slot
	/// at -1 + 0.5 - 0.5 + 0.001 = -0.999.
	/// </summary>
	private void SetYPosition() {
		float floorHeight = MonoBehaviorSingleton<BandBounds>.singleton.transform.position.y + MonoBehaviorSingleton<BandBounds>.singleton.collider.center.y - 0.5f*MonoBehaviorSingleton<BandBounds>.singleton.collider.size.y + 0.5f*boxCollider.size.y - boxCollider.center.y + 0.001f;
		transform.position = new Vector3(transform.position.x, floorHeight, transform.position.z);
	}

	/// <summary>
	/// Moves the slot on x and z only, by the overshoot plus 0.01; a min x 0.3 past the edge gives
	/// an offset of -0.31, and subtracting it moves the slot +0.31.
	/// </summary>
	private void KeepWithinBounds(Collider bounds) {

		if (!bounds.bounds.Contains(boxCollider.bounds.min)) {
			Vector3 boundsDifference = boxCollider.bounds.min - bounds.bounds.min;
			Vector3 transformOffset =
				new Vector3(boundsDifference.x < 0 ? boundsDifference.x - 0.01f : 0, 0,
					boundsDifference.z < 0 ? boundsDifference.z - 0.01f : 0);
			

			transform.localPosition -= transformOffset;
		}
		
		if (!bounds.bounds.Contains(boxCollider.bounds.max)) {
			Vector3 boundsDifference = boxCollider.bounds.max - bounds.bounds.max;
			Vector3 transformOffset =
				new Vector3(boundsDifference.x > 0 ? boundsDifference.x + 0.01f : 0, 0,
					boundsDifference.z > 0 ? boundsDifference.z + 0.01f : 0);
			

			transform.localPosition -= transformOffset;
		}
	}

	/// <summary>
	/// Runs when the camera zoom started in Clicked finishes.
	/// </summary>
	void TweenComplete() {
		MonoBehaviorSingleton<GameManager>.singleton.LoadBrain(robotIndex, false);
	}
}

public static class BoundsExtension {

	/// <summary>
	/// True only when both corners of target lie inside bounds, which for axis-aligned boxes means
	/// full containment.
	/// </summary>
	public static bool ContainBounds(this Bounds bounds, Bounds target) {
		return bounds.Contains(target.min) && bounds.Contains(target.max);
	}
}
