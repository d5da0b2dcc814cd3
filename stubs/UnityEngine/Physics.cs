// Stand-in for UnityEngine (engine absent): colliders and rigidbodies keep their settings and give world bounds; no simulation.
// Physics.Raycast and RaycastAll test the ray against the enabled colliders' shapes (box, sphere; others by their bounds).
namespace UnityEngine {
	public class Collider : Component {
		public bool enabled { get; set; } = true;
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
		// Entry distance along the ray.
		internal virtual bool Hit(Ray ray, out float t) => Slab(ray.origin, ray.direction, bounds, out t);
		internal static bool Slab(Vector3 o, Vector3 d, Bounds b, out float t) {
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			Vector3 mn = b.min, mx = b.max; t = 0f;
			for (int i = 0; i < 3; i++) {
				if (Mathf.Abs(d[i]) < 1e-12f) { if (o[i] < mn[i] || o[i] > mx[i]) return false; continue; }
				float t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
				tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
				tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
				if (tmin > tmax) return false;
			}
			if (tmax < 0f || tmin < 0f) return false;
			t = tmin;
			return true;
		}
	}

	public static class Physics {
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray, out hit, Mathf.Infinity, DefaultRaycastLayers);
		// Nearest hit among enabled colliders on active objects in the layer mask (a ray starting inside a collider does not hit it).
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) {
			hit = default(RaycastHit); bool any = false; float best = maxDistance;
			foreach (var h in Hits(ray, layerMask)) {
				if (h.distance <= best) {
					best = h.distance; any = true;
					hit = h;
				}
			}
			return any;
		}
		// Every hit along the ray, in no particular order.
		public static RaycastHit[] RaycastAll(Ray ray) => System.Linq.Enumerable.ToArray(Hits(ray, DefaultRaycastLayers));
		static System.Collections.Generic.IEnumerable<RaycastHit> Hits(Ray ray, int layerMask) {
			foreach (var c in Object.FindObjectsOfType<Collider>()) {
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Hit(ray, out float t)) {
					yield return new RaycastHit { collider = c, distance = t };
				}
			}
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds => Renderer.TransformBounds(transform, new Bounds(center, size));
		// Tested in the box's own space, so rotation and scale count.
		internal override bool Hit(Ray ray, out float t) {
			Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			return Slab(o, d, new Bounds(center, size), out t);
		}
	}

	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		public override Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
				return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
			}
		}
		internal override bool Hit(Ray ray, out float t) {
			Vector3 c = bounds.center, oc = ray.origin - c; float r = bounds.extents.x;
			float b = Vector3.Dot(oc, ray.direction), disc = b * b - (oc.sqrMagnitude - r * r);
			t = -b - Mathf.Sqrt(Mathf.Max(disc, 0f));
			return disc >= 0f && t >= 0f;
		}
	}

	public class Rigidbody : Component {
		public bool useGravity = true, isKinematic;
	}

	public class Collider2D : Behaviour {
		public Vector2 offset;
		// The collider's own shape in its local space; a plain Collider2D has none.
		protected virtual bool LocalContains(Vector2 p) => false;
		public bool OverlapPoint(Vector2 point) {
			Vector3 l = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
			return enabled && LocalContains(new Vector2(l.x, l.y) - offset);
		}
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = Vector2.one;
		protected override bool LocalContains(Vector2 p) => Mathf.Abs(p.x) <= size.x / 2f && Mathf.Abs(p.y) <= size.y / 2f;
	}
}
