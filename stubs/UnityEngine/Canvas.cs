// Stand-in for UnityEngine's UI layout types (engine absent): Canvas, CanvasGroup, RectTransform with Unity's anchor
// math, RectTransformUtility and ICanvasRaycastFilter. Nothing is drawn.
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

	// Holds anchors, pivot and size; the position is the Transform's localPosition, read relative to the anchors.
	public sealed class RectTransform : Transform {
		public enum Axis { Horizontal, Vertical }
		Vector2 aMin = new Vector2(0.5f, 0.5f), aMax = new Vector2(0.5f, 0.5f), piv = new Vector2(0.5f, 0.5f), size = new Vector2(100f, 100f);

		Rect ParentRect => parent is RectTransform p ? p.rect : default(Rect);
		Vector2 AnchorRef { get { Rect r = ParentRect; return r.position + Vector2.Scale(r.size, (aMin + Vector2.Scale(aMax - aMin, piv))); } }

		public Rect rect {
			get {
				Vector2 s = Vector2.Scale(ParentRect.size, aMax - aMin) + size;
				return new Rect(-Vector2.Scale(piv, s), s);
			}
		}
		public Vector2 anchoredPosition {
			get => (Vector2)localPosition - AnchorRef;
			set { Vector2 p = AnchorRef + value; localPosition = new Vector3(p.x, p.y, localPosition.z); }
		}
		public Vector2 sizeDelta { get => size; set => size = value; }
		// Changing anchors or pivot keeps anchoredPosition and sizeDelta, as in Unity.
		public Vector2 anchorMin { get => aMin; set { Vector2 a = anchoredPosition; aMin = value; anchoredPosition = a; } }
		public Vector2 anchorMax { get => aMax; set { Vector2 a = anchoredPosition; aMax = value; anchoredPosition = a; } }
		public Vector2 pivot { get => piv; set { Vector2 a = anchoredPosition; piv = value; anchoredPosition = a; } }
		public Vector2 offsetMin {
			get => anchoredPosition - Vector2.Scale(size, piv);
			set {
				Vector2 d = value - offsetMin;
				size -= d;
				anchoredPosition += Vector2.Scale(d, Vector2.one - piv);
			}
		}
		public Vector2 offsetMax {
			get => anchoredPosition + Vector2.Scale(size, Vector2.one - piv);
			set {
				Vector2 d = value - offsetMax;
				size += d;
				anchoredPosition += Vector2.Scale(d, piv);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size) {
			int i = (int)axis;
			Vector2 s = this.size;
			s[i] = size - ParentRect.size[i] * (aMax[i] - aMin[i]);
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
