// Stand-in for Unity's physics, kept plain: box and sphere colliders, Rigidbody velocity integration (gravity when
// useGravity), trigger and collision enter/exit messages between overlapping colliders where one has a Rigidbody (overlap
// is tested in the x-y plane, the game being flat), Physics.Raycast against the colliders' bounds, and Camera with the
// orthographic/perspective point conversions (ScreenPointToRay, ViewportToWorldPoint, WorldToScreenPoint).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool isTrigger;
		public PhysicMaterial material;
		internal override bool IsEnabledFlag { get { return true; } }
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }
		public Bounds bounds { get { Vector3 min, max; WorldBox(out min, out max); Bounds b = new Bounds(); b.SetMinMax(min, max); return b; } }
		internal virtual void WorldBox(out Vector3 min, out Vector3 max) { min = max = transform.position; }
		internal virtual bool IsSphere { get { return false; } }
		internal override void OnAwake() { Physics.Add(this); }
	}

	public class PhysicMaterial : Object { }

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }

		internal override void WorldBox(out Vector3 min, out Vector3 max)
		{
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = -min;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
				Vector3 p = transform.TransformPoint(corner);
				min = Vector3.Min(min, p);
				max = Vector3.Max(max, p);
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal override bool IsSphere { get { return true; } }
		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		internal float WorldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
		}
		internal override void WorldBox(out Vector3 min, out Vector3 max)
		{
			Vector3 r = Vector3.one * WorldRadius;
			min = WorldCenter - r;
			max = WorldCenter + r;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float drag;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void Sleep() { velocity = Vector3.zero; }
		public void WakeUp() { }
		internal override void OnAwake() { Physics.Add(this); }
	}


	public struct Bounds
	{
		public Vector3 center, extents;
		public Vector3 size { get { return extents * 2f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
		public void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) * 0.5f; center = min + extents; }
		public bool Contains(Vector3 p) { return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z; }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
		public Collider otherCollider { get; internal set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Vector3 relativeVelocity { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public const int DefaultRaycastLayers = -5;
		static readonly List<Collider> colliders = new List<Collider>();
		static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void Add(Collider c) { colliders.Add(c); }
		internal static void Add(Rigidbody r) { bodies.Add(r); }
		internal static void Forget(Component c)
		{
			if (c is Collider) colliders.Remove((Collider)c);
			else if (c is Rigidbody) bodies.Remove((Rigidbody)c);
		}
		internal static void Reset() { colliders.Clear(); bodies.Clear(); touching.Clear(); gravity = new Vector3(0f, -9.81f, 0f); }

		static bool Live(Collider c) { return !c.destroyed && c.enabled && c.gameObject.activeInHierarchy; }

		internal static void Simulate(float dt)
		{
			foreach (Rigidbody rb in bodies.ToArray())
			{
				if (rb.destroyed || rb.isKinematic || !rb.gameObject.activeInHierarchy) continue;
				if (rb.useGravity) rb.velocity += gravity * dt;
				if (rb.drag > 0f) rb.velocity *= Mathf.Clamp01(1f - rb.drag * dt);
				rb.transform.position += rb.velocity * dt;
				if (!rb.freezeRotation && rb.angularVelocity != Vector3.zero)
					rb.transform.rotation = Quaternion.Euler(rb.angularVelocity * Mathf.Rad2Deg * dt) * rb.transform.rotation;
			}

			// Contacts need a Rigidbody on one side: without any, and with nothing touching before, there is nothing to report.
			if (touching.Count == 0 && !bodies.Exists(rb => !rb.destroyed)) return;
			List<Collider> live = colliders.FindAll(Live);
			Vector3[] min = new Vector3[live.Count], max = new Vector3[live.Count];
			Rigidbody[] body = new Rigidbody[live.Count];
			for (int i = 0; i < live.Count; i++) { live[i].WorldBox(out min[i], out max[i]); body[i] = live[i].attachedRigidbody; }

			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			List<(Collider, Collider, bool)> enters = new List<(Collider, Collider, bool)>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					Rigidbody a = body[i], b = body[j];
					if (a == null && b == null || a != null && a == b) continue;
					if (max[i].x < min[j].x || max[j].x < min[i].x || max[i].y < min[j].y || max[j].y < min[i].y) continue;
					if (!Overlap(live[i], live[j])) continue;
					bool trigger = live[i].isTrigger || live[j].isTrigger;
					if (!trigger && (a == null || a.isKinematic) && (b == null || b.isKinematic)) continue;
					var key = (live[i], live[j]);
					now.Add(key);
					if (!touching.Contains(key)) enters.Add((live[i], live[j], trigger));
				}
			}
			HashSet<(Collider, Collider)> before = touching;
			touching = now;
			foreach (var e in enters) Notify(e.Item1, e.Item2, e.Item3, "Enter");
			foreach (var pair in before)
				if (!now.Contains(pair) && !pair.Item1.destroyed && !pair.Item2.destroyed)
					Notify(pair.Item1, pair.Item2, pair.Item1.isTrigger || pair.Item2.isTrigger, "Exit");
		}

		static bool Overlap(Collider a, Collider b)
		{
			if (a.IsSphere && b.IsSphere)
			{
				SphereCollider sa = (SphereCollider)a, sb = (SphereCollider)b;
				Vector2 d = (Vector2)(sa.WorldCenter - sb.WorldCenter);
				return d.magnitude <= sa.WorldRadius + sb.WorldRadius;
			}
			if (a.IsSphere || b.IsSphere)
			{
				SphereCollider s = (SphereCollider)(a.IsSphere ? a : b);
				Collider box = a.IsSphere ? b : a;
				Vector3 min, max;
				box.WorldBox(out min, out max);
				Vector3 c = s.WorldCenter;
				float dx = Mathf.Max(min.x - c.x, Mathf.Max(0f, c.x - max.x)), dy = Mathf.Max(min.y - c.y, Mathf.Max(0f, c.y - max.y));
				return dx * dx + dy * dy <= s.WorldRadius * s.WorldRadius;
			}
			return true;
		}

		static void Notify(Collider a, Collider b, bool trigger, string phase)
		{
			if (trigger)
			{
				Deliver(a, "OnTrigger" + phase, b);
				Deliver(b, "OnTrigger" + phase, a);
			}
			else
			{
				Vector3 point = (a.bounds.center + b.bounds.center) * 0.5f;
				Vector3 va = a.attachedRigidbody != null ? a.attachedRigidbody.velocity : Vector3.zero;
				Vector3 vb = b.attachedRigidbody != null ? b.attachedRigidbody.velocity : Vector3.zero;
				Deliver(a, "OnCollision" + phase, new Collision { collider = b, relativeVelocity = vb - va, contacts = new[] { new ContactPoint { point = point, thisCollider = a, otherCollider = b } } });
				Deliver(b, "OnCollision" + phase, new Collision { collider = a, relativeVelocity = va - vb, contacts = new[] { new ContactPoint { point = point, thisCollider = b, otherCollider = a } } });
			}
		}

		// Unity sends the message to the collider's object and, when it differs, to its rigidbody's object.
		static void Deliver(Collider self, string message, object arg)
		{
			if (self.destroyed || !self.gameObject.activeInHierarchy) return;
			Send(self.gameObject, message, arg);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) Send(rb.gameObject, message, arg);
		}

		static void Send(GameObject go, string message, object arg)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed && go.activeInHierarchy) Messages.Invoke(c, message, arg, true);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			float best = distance;
			bool found = false;
			foreach (Collider c in colliders.ToArray())
			{
				if (!Live(c)) continue;
				float t;
				if (!Hits(ray, c, out t) || t > best) continue;
				best = t;
				found = true;
				hitInfo = new RaycastHit { collider = c, distance = t, point = ray.GetPoint(t), normal = -ray.direction };
			}
			return found;
		}
		public static bool Raycast(Ray ray) { RaycastHit hit; return Raycast(ray, out hit); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity) { return Raycast(new Ray(origin, direction), out hitInfo, distance); }

		static bool Hits(Ray ray, Collider c, out float t)
		{
			Vector3 min, max;
			c.WorldBox(out min, out max);
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i];
				if (Mathf.Abs(d) < 1e-8f) { if (o < min[i] || o > max[i]) { t = 0f; return false; } continue; }
				float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
				tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
				tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
			}
			t = Mathf.Max(tmin, 0f);
			return tmax >= tmin && tmax >= 0f;
		}
	}

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in allCameras) { if (c.CompareTag("MainCamera")) return c; if (first == null) first = c; }
				return first;
			}
		}
		public static Camera[] allCameras { get { return (Camera[])FindObjectsOfType(typeof(Camera)); } }

		// Half the view's height at the given distance in front of the camera.
		float HalfHeight(float distance) { return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = HalfHeight(v.z);
			return transform.position + transform.right * ((v.x * 2f - 1f) * h * aspect) + transform.up * ((v.y * 2f - 1f) * h) + transform.forward * v.z;
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(local.z);
			return new Vector3((local.x / (h * aspect) + 1f) / 2f, (local.y / h + 1f) / 2f, local.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 v = ScreenToViewportPoint(p);
			if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), transform.forward);
			Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, 1f));
			return new Ray(transform.position, far - transform.position);
		}
	}
}
