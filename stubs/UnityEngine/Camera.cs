// Stand-in for UnityEngine (engine absent): Camera with its projection math; it renders nothing.
namespace UnityEngine {
	public class Camera : Behaviour {
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float depth;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		// The first enabled camera tagged MainCamera, in the order the cameras were made.
		public static Camera main { get { foreach (var c in Object.FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c; return null; } }

		float TargetW => targetTexture != null ? targetTexture.width : Screen.width;
		float TargetH => targetTexture != null ? targetTexture.height : Screen.height;
		public Rect pixelRect {
			get => new Rect(rect.x * TargetW, rect.y * TargetH, rect.width * TargetW, rect.height * TargetH);
			set => rect = new Rect(value.x / TargetW, value.y / TargetH, value.width / TargetW, value.height / TargetH);
		}
		public int pixelWidth => (int)pixelRect.width;
		public int pixelHeight => (int)pixelRect.height;
		/// <summary>
		/// Here the ratio comes only from pixelRect and cannot be set, while Unity's aspect can
		/// also be assigned and then overrides the ratio until ResetAspect is called.
		/// </summary>
		public float aspect => pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f;

		// Camera space here: x right, y up, z forward along the transform (scale ignored).
		Vector3 ToCam(Vector3 w) => Quaternion.Inverse(transform.rotation) * (w - transform.position);
		Vector3 FromCam(Vector3 c) => transform.rotation * c + transform.position;
		float HalfH(float z) => orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

		public Vector3 WorldToViewportPoint(Vector3 p) {
			Vector3 c = ToCam(p);
			float hh = HalfH(orthographic ? 1f : c.z), hw = hh * aspect;
			if (!orthographic && c.z == 0f) return new Vector3(float.NaN, float.NaN, 0f);
			return new Vector3((c.x / hw + 1f) * 0.5f, (c.y / hh + 1f) * 0.5f, c.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v) {
			float hh = HalfH(v.z), hw = hh * aspect;
			return FromCam(new Vector3((v.x * 2f - 1f) * hw, (v.y * 2f - 1f) * hh, v.z));
		}
		public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		public Vector3 ScreenToViewportPoint(Vector3 s) { Rect r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
		public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
		public Ray ViewportPointToRay(Vector3 v) {
			Vector3 o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return orthographic ? new Ray(o, transform.rotation * Vector3.forward) : new Ray(o, o - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
	}
}
