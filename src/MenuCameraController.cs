/*
 * Tweens the menu camera to frame a chosen canvas or transform, on top of a slow endless vertical
 * bob that Awake starts. MoveTo finds the distance at which the canvas diagonal fits the field of
 * view and tweens position and rotation over the same duration. PositionCamera instead moves the
 * camera to a fixed z offset from its target. Both pause the running move and rotate tweens before
 * starting new ones, and both store the target in lastPosition, so a repeated MoveTo to the same
 * canvas does nothing.
 */
using DG.Tweening;
using Utils;
using UnityEngine;

public class MenuCameraController : MonoBehaviorSingleton<MenuCameraController>
{
	public Camera menuCamera;

	private Transform lookAt;

	private Vector3[] canvasCorners;

	public Vector3 lastPosition;

	private Tweener move;

	private Tweener rotate;

	public float speedFactor = 1f;

	private void Awake()
	{
		if (!menuCamera)
		{
			menuCamera = GetComponent<Camera>();
		}
		base.transform.DOBlendableMoveBy(Vector3.up * 0.02f, 5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
	}

	public void MoveTo(RectTransform rectTransform)
	{
		GlobalUtils.DebugLog("MenuCameraController MoveTo " + rectTransform.gameObject.name);
		if (!(rectTransform.position == lastPosition))
		{
			GlobalUtils.DebugLog("MenuCameraController valid new position");
			lookAt = rectTransform;
			float duration = Vector3.Distance(base.transform.position, lookAt.position - lookAt.forward * 2f) * (0.2f / speedFactor);
			float rotateDuration = Quaternion.Angle(base.transform.rotation, lookAt.rotation) * (0.02f / speedFactor);
			// The longer estimate wins: a 1 s move and a 1.8 s rotation give 1.8 s for both
			// tweens.
			duration = ((!(rotateDuration >= duration)) ? duration : rotateDuration);
			canvasCorners = new Vector3[4];
			rectTransform.GetWorldCorners(canvasCorners);
			// Half the world-space diagonal divided by tan of half the FOV: a diagonal of 2 units
			// at 60 degrees gives about 1.73.
			float viewDistance = Vector3.Distance(canvasCorners[0], canvasCorners[2]) / 2f / Mathf.Tan(Mathf.Deg2Rad * (menuCamera.fieldOfView * 0.5f));
			move.Pause();
			rotate.Pause();
			move = base.transform.DOMove(lookAt.position - lookAt.forward * viewDistance, duration).SetEase(Ease.OutCirc);
			rotate = base.transform.DORotate(lookAt.eulerAngles, duration).SetEase(Ease.OutCirc);
			lastPosition = rectTransform.position;
		}
	}

	public void PositionCamera(Transform lookAt, float distZ, float speed)
	{
		GlobalUtils.DebugLog("Position Camera look at " + lookAt.gameObject.name);
		move.Pause();
		rotate.Pause();
		Vector3 vector = new Vector3(lookAt.position.x, lookAt.position.y, lookAt.position.z + distZ);
		move = base.transform.DOMove(vector, speed).SetEase(Ease.OutCirc);
		lastPosition = vector;
		// The rotation is set at once here; only the position is tweened.
		menuCamera.transform.forward = -lookAt.forward;
	}

	public void PositionCamera(Transform lookAt)
	{
		PositionCamera(lookAt, 4f, 1f);
	}
}
