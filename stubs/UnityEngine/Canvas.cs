// Stand-in for UnityEngine's UI layout types (engine absent): Canvas, CanvasGroup, RectTransform (size and centred
// anchors), RectTransformUtility and ICanvasRaycastFilter. Nothing is drawn.
namespace UnityEngine {
	public interface ICanvasRaycastFilter {
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour {
	}

	public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter {
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
		public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => blocksRaycasts;

		// Whether the groups on t and above let its UI be interacted with, as Selectable checks.
		internal static bool AllowsInteraction(Transform t) {
			for (; t != null; t = t.parent)
				foreach (var g in t.GetComponents<CanvasGroup>()) {
					if (!g.isActiveAndEnabled) continue;
					if (!g.interactable) return false;
					if (g.ignoreParentGroups) return true;
				}
			return true;
		}
	}

	// Holds its size. Anchors and pivot stay at the centre, Unity's defaults (nothing here moves them), so the rect is
	// centred on the position and anchoredPosition is the Transform's localPosition.
	public sealed class RectTransform : Transform {
		public enum Axis { Horizontal, Vertical }
		Vector2 size = new Vector2(100f, 100f);

		public Rect rect => new Rect(size * -0.5f, size);
		public Vector2 anchoredPosition {
			get => localPosition;
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
		public Vector2 sizeDelta { get => size; set => size = value; }

		public void SetSizeWithCurrentAnchors(Axis axis, float size) {
			Vector2 s = this.size;
			s[(int)axis] = size;
			this.size = s;
		}

		// Bottom left, top left, top right, bottom right.
		public void GetWorldCorners(Vector3[] fourCornersArray) {
			if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements."); return; }
			Rect r = rect;
			fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
			fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
			fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
			fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
		}
	}

	public static class RectTransformUtility {
		public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos) {
			if (cam != null) return cam.ScreenPointToRay(screenPos);
			return new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
		}

		// Intersects the screen ray with the plane of the rectangle.
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint) {
			worldPoint = Vector2.zero;
			Ray ray = ScreenPointToRay(cam, screenPoint);
			Vector3 n = rect.rotation * Vector3.back;
			float den = Vector3.Dot(ray.direction, n);
			if (Mathf.Approximately(den, 0f)) return false;
			float enter = Vector3.Dot(rect.position - ray.origin, n) / den;
			if (enter < 0f) return false;
			worldPoint = ray.GetPoint(enter);
			return true;
		}
	}
}
