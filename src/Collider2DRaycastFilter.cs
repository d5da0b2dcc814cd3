using UnityEngine;

/// <summary>
/// Limits UI hits to points inside the 2D collider rather than the whole rect.
/// </summary>
[RequireComponent(typeof(RectTransform), typeof(Collider2D))]
public class Collider2DRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
{

	Collider2D myCollider;
	RectTransform rectTransform;

	void Awake()
	{
		myCollider = GetComponent<Collider2D>();
		rectTransform = GetComponent<RectTransform>();
	}

	public bool IsRaycastLocationValid(Vector2 screenPos, Camera eventCamera)
	{
		// Convert screen position to world position
		Vector3 worldPoint = Vector3.zero;
		bool HitSuccess = RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, screenPos, eventCamera, out worldPoint);
		// A screen point that can't be projected onto the rect's plane counts as a miss.
		if (HitSuccess)
		{
			// Return if our collider overlaps the point
			// OverlapPoint tests if an object overlaps a given point - 
			// make sure that the Collider2D has been properly set up (there is no point in using an edge collider!)
			HitSuccess = myCollider.OverlapPoint(worldPoint);
		}

		return HitSuccess;
	}

}
