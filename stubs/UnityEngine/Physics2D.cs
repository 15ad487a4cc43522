// Stand-in for the Unity engine: 2D physics (bodies move by velocity, dynamic ones also by forces and gravity; overlapping or
// touching collider bounds give trigger and collision messages; static solids push dynamic bodies out).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class PhysicsMaterial2D : Object
	{
		public float friction = 0.4f;
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
		// Unity's layer collision matrix, a project setting: two layers set apart give each other no contacts.
		internal static readonly bool[,] _ignoredLayers = new bool[32, 32];
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { _ignoredLayers[layer1, layer2] = _ignoredLayers[layer2, layer1] = ignore; }
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity, centerOfMass;
		public float angularVelocity, mass = 1f, gravityScale = 1f;
		public bool isKinematic, fixedAngle;
		internal Vector2 _force;
		// As in Unity, a force acts at the next physics step.
		public void AddForce(Vector2 force) { _force += force; }
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public PhysicsMaterial2D sharedMaterial;
		public Vector2 offset;
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		// The collider's outline in its local space (before the offset).
		internal abstract Vector2[] Outline();
		internal Vector2[] WorldOutline() { return Outline().Select(p => (Vector2)transform.TransformPoint(p + offset)).ToArray(); }
		public Bounds bounds
		{
			get
			{
				Vector2[] pts = Outline();
				return Bounds.Enclosing((pts.Length > 0 ? pts : new[] { Vector2.zero }).Select(p => transform.TransformPoint(p + offset)).ToArray());
			}
		}
		public bool OverlapPoint(Vector2 point)
		{
			Vector2 p = (Vector2)transform.InverseTransformPoint(point) - offset;
			Vector2[] v = Outline();
			bool inside = false;
			for (int i = 0, j = v.Length - 1; i < v.Length; j = i++)
				if ((v[i].y > p.y) != (v[j].y > p.y) && p.x < (v[j].x - v[i].x) * (p.y - v[i].y) / (v[j].y - v[i].y) + v[i].x)
					inside = !inside;
			return inside;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);
		internal override Vector2[] Outline()
		{
			float x = size.x / 2, y = size.y / 2;
			return new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) };
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override Vector2[] Outline()
		{
			return Enumerable.Range(0, 16).Select(i => new Vector2(Mathf.Cos(i * Mathf.PI / 8), Mathf.Sin(i * Mathf.PI / 8)) * radius).ToArray();
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = new Vector2[0];
		internal override Vector2[] Outline() { return points; }
	}

	public class AreaEffector2D : Behaviour
	{
		public float forceMagnitude, forceAngle;
	}

	public struct ContactPoint2D
	{
		public Vector2 point, normal;
	}

	public class Collision2D
	{
		public Collider2D collider;
		public ContactPoint2D[] contacts;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	// One physics step: move the bodies, push dynamic bodies out of static solids, apply area effectors, send contact
	// messages for bounds that overlap or touch.
	internal static class Physics2DHost
	{
		const float Touching = 1e-3f;
		static HashSet<(Collider2D, Collider2D)> _pairs = new HashSet<(Collider2D, Collider2D)>();

		internal static void Reset() { _pairs.Clear(); }

		internal static void Step(float dt)
		{
			foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
			{
				// A kinematic body moves by its velocity alone; a dynamic one also takes its forces and gravity.
				if (!rb.isKinematic)
					rb.velocity += rb._force * (dt / rb.mass) + Physics2D.gravity * (rb.gravityScale * dt);
				rb._force = Vector2.zero;
				rb.transform.position += (Vector3)(rb.velocity * dt);
				if (!rb.fixedAngle && rb.angularVelocity != 0)
					rb.transform.rotation = Quaternion.Euler(0, 0, rb.angularVelocity * dt) * rb.transform.rotation;
			}
			Collider2D[] cols = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).OrderBy(c => c._id).ToArray();
			Bounds[] bs = cols.Select(c => c.bounds).ToArray();
			Rigidbody2D[] rbs = cols.Select(c => c.attachedRigidbody).ToArray();
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < cols.Length; i++)
				for (int j = i + 1; j < cols.Length; j++)
				{
					if ((rbs[i] == null && rbs[j] == null) || rbs[i] == rbs[j] || Physics2D._ignoredLayers[cols[i].gameObject.layer, cols[j].gameObject.layer]) continue;
					Bounds a = bs[i], b = bs[j];
					if (a.min.x <= b.max.x + Touching && b.min.x <= a.max.x + Touching && a.min.y <= b.max.y + Touching && b.min.y <= a.max.y + Touching)
						now.Add((cols[i], cols[j]));
				}
			foreach ((Collider2D a, Collider2D b) in now) { PushOut(a, b); PushOut(b, a); }
			foreach ((Collider2D a, Collider2D b) in now) { Effect(a, b, dt); Effect(b, a, dt); }
			foreach ((Collider2D a, Collider2D b) in now) Send(a, b, _pairs.Contains((a, b)) ? "Stay" : "Enter");
			foreach ((Collider2D a, Collider2D b) in _pairs.Where(p => !now.Contains(p)))
				if (a != null && b != null) Send(a, b, "Exit");
			_pairs = now;
		}

		// The one resolution: a dynamic body's solid collider, taken as the circle inside its bounds, is pushed out of a static
		// solid collider's outline and loses its velocity into it.
		static void PushOut(Collider2D body, Collider2D solid)
		{
			Rigidbody2D rb = body.attachedRigidbody;
			if (rb == null || rb.isKinematic || body.isTrigger || solid.isTrigger || solid.attachedRigidbody != null) return;
			Bounds bb = body.bounds;
			Vector2 c = bb.center, closest = c;
			float r = Mathf.Min(bb.extents.x, bb.extents.y), best = float.MaxValue;
			Vector2[] v = solid.WorldOutline();
			for (int i = 0, j = v.Length - 1; v.Length > 1 && i < v.Length; j = i++)
			{
				Vector2 e = v[i] - v[j];
				Vector2 q = v[j] + e * (e.sqrMagnitude > 0 ? Mathf.Clamp01(Vector3.Dot(c - v[j], e) / e.sqrMagnitude) : 0);
				if ((c - q).sqrMagnitude < best) { best = (c - q).sqrMagnitude; closest = q; }
			}
			float dist = Mathf.Sqrt(best);
			bool inside = solid.OverlapPoint(c);
			if (best == float.MaxValue || dist < 1e-6f || (!inside && dist >= r)) return;
			Vector2 n = (inside ? closest - c : c - closest) / dist;
			rb.transform.position += (Vector3)(n * (inside ? r + dist : r - dist));
			float into = Vector3.Dot(rb.velocity, n);
			if (into < 0) rb.velocity -= n * into;
		}

		static void Effect(Collider2D area, Collider2D other, float dt)
		{
			AreaEffector2D e = area.GetComponent<AreaEffector2D>();
			Rigidbody2D rb = other.attachedRigidbody;
			if (e == null || !e.enabled || rb == null || rb.isKinematic) return;
			Vector2 dir = Quaternion.Euler(0, 0, e.forceAngle + area.transform.eulerAngles.z) * Vector3.right;
			rb.velocity += dir * (e.forceMagnitude / rb.mass * dt);
		}

		static void Send(Collider2D a, Collider2D b, string phase)
		{
			bool trigger = a.isTrigger || b.isTrigger;
			Notify(a, trigger ? "OnTrigger" + phase + "2D" : "OnCollision" + phase + "2D", trigger ? b : Hit(a, b));
			Notify(b, trigger ? "OnTrigger" + phase + "2D" : "OnCollision" + phase + "2D", trigger ? a : Hit(b, a));
		}

		static void Notify(Collider2D c, string message, object arg)
		{
			Messages.Send(c.gameObject, message, arg);
			Rigidbody2D rb = c.attachedRigidbody;
			if (rb != null && rb.gameObject != c.gameObject) Messages.Send(rb.gameObject, message, arg);
		}

		// The collision as `self` sees it: one contact in the middle of the overlap, normal pointing from the other towards self.
		static Collision2D Hit(Collider2D self, Collider2D other)
		{
			Bounds s = self.bounds, o = other.bounds;
			Vector3 min = Vector3.Max(s.min, o.min), max = Vector3.Min(s.max, o.max);
			Vector2 d = s.center - o.center;
			Vector2 normal = max.x - min.x < max.y - min.y ? new Vector2(d.x < 0 ? -1 : 1, 0) : new Vector2(0, d.y < 0 ? -1 : 1);
			return new Collision2D { collider = other, contacts = new[] { new ContactPoint2D { point = (min + max) / 2, normal = normal } } };
		}
	}
}
