// Engine stand-in (UnityEngine): Rigidbody, colliders, Collision, RaycastHit and Physics (integration, overlap messages, raycasts). Not the real engine.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, Acceleration = 5 }
	public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1 }

	public class Rigidbody : Component
	{
		Vector3 _velocity, _angular_velocity, _pending_dv;
		bool _asleep;
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;

		public Vector3 velocity {
			get { return _velocity; }
			set { _velocity = value; if (PhysMath.NonZero(value)) _asleep = false; }
		}
		public Vector3 angularVelocity {
			get { return _angular_velocity; }
			set { _angular_velocity = value; if (PhysMath.NonZero(value)) _asleep = false; }
		}

		// Force and Acceleration are applied over the next step (Δv = F / mass × step), like the engine does.
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (!PhysMath.NonZero(force)) return;
			_asleep = false;
			float m = mass > 0f ? mass : 1f;
			switch (mode) {
				case ForceMode.Force: _pending_dv += force / m * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: _pending_dv += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: _velocity += force / m; break;
				default: _velocity += force; break;
			}
		}
		public void Sleep() { _asleep = true; _velocity = Vector3.zero; _angular_velocity = Vector3.zero; _pending_dv = Vector3.zero; }
		public void WakeUp() { _asleep = false; }

		internal void Step(float dt)
		{
			// useGravity is never read and no gravity is added here, unlike the engine, which
			// accelerates a non-kinematic body that has useGravity set by Physics.gravity.
			if (isKinematic || _asleep) { _pending_dv = Vector3.zero; return; }
			_velocity += _pending_dv;
			_pending_dv = Vector3.zero;
			_velocity = _velocity * Math.Clamp(1f - drag * dt, 0f, 1f);
			_angular_velocity = _angular_velocity * Math.Clamp(1f - angularDrag * dt, 0f, 1f);
			transform.position = transform.position + _velocity * dt;
			float w = _angular_velocity.magnitude;
			if (w > 0f) {
				// world-space turn by |w|·dt radians about w
				float h = w * dt * 0.5f, k = MathF.Sin(h) / w;
				Quaternion q = new Quaternion(_angular_velocity.x * k, _angular_velocity.y * k, _angular_velocity.z * k, MathF.Cos(h));
				transform.rotation = q * transform.rotation;
			}
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		internal virtual void WorldBox(out Vector3 min, out Vector3 max) { min = max = transform.position; }
		// Nearest hit along the world ray within maxDistance (direction normalized); false when none.
		internal virtual bool RayHit(Vector3 o, Vector3 d, float maxDistance, out float dist, out Vector3 normal)
		{ dist = 0f; normal = Vector3.zero; return false; }

		internal static void BoxOf(Transform t, Vector3 lmin, Vector3 lmax, out Vector3 min, out Vector3 max)
		{
			min = PhysMath.Far(1f); max = PhysMath.Far(-1f);
			for (int i = 0; i < 8; i++) {
				Vector3 p = t.TransformPoint(new Vector3((i & 1) == 0 ? lmin.x : lmax.x, (i & 2) == 0 ? lmin.y : lmax.y, (i & 4) == 0 ? lmin.z : lmax.z));
				PhysMath.Grow(ref min, ref max, p);
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override void WorldBox(out Vector3 min, out Vector3 max) { BoxOf(transform, center - size * 0.5f, center + size * 0.5f, out min, out max); }

		// Slab test in the box's local space; a ray starting inside does not hit it (as in the engine).
		internal override bool RayHit(Vector3 o, Vector3 d, float maxDistance, out float dist, out Vector3 normal)
		{
			dist = 0f; normal = Vector3.zero;
			Vector3 lo = transform.InverseTransformPoint(o);
			Vector3 ld = transform.InverseTransformPoint(o + d) - lo;  // local t equals world distance
			float[] o3 = { lo.x, lo.y, lo.z }, d3 = { ld.x, ld.y, ld.z };
			float[] min = { center.x - size.x * 0.5f, center.y - size.y * 0.5f, center.z - size.z * 0.5f };
			float[] max = { center.x + size.x * 0.5f, center.y + size.y * 0.5f, center.z + size.z * 0.5f };
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1; float sign = 0f;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(d3[i]) < 1e-9f) {
					if (o3[i] < min[i] || o3[i] > max[i]) return false;
					continue;
				}
				float t1 = (min[i] - o3[i]) / d3[i], t2 = (max[i] - o3[i]) / d3[i];
				float s = -1f;
				if (t1 > t2) { float tt = t1; t1 = t2; t2 = tt; s = 1f; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				if (t2 < tmax) tmax = t2;
			}
			if (axis < 0 || tmin > tmax || tmin < 0f || tmin > maxDistance) return false;
			Vector3 ln = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
			Vector3 lp = lo + ld * tmin;
			normal = (transform.TransformPoint(lp + ln) - transform.TransformPoint(lp)).normalized;
			dist = tmin;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		internal float WorldRadius {
			get {
				Vector3 c = WorldCenter;
				float s = Math.Max((transform.TransformPoint(center + Vector3.right) - c).magnitude,
					Math.Max((transform.TransformPoint(center + Vector3.up) - c).magnitude, (transform.TransformPoint(center + Vector3.forward) - c).magnitude));
				return radius * s;
			}
		}
		internal override void WorldBox(out Vector3 min, out Vector3 max) { float r = WorldRadius; Vector3 c = WorldCenter, e = new Vector3(r, r, r); min = c - e; max = c + e; }

		internal override bool RayHit(Vector3 o, Vector3 d, float maxDistance, out float dist, out Vector3 normal)
		{
			dist = 0f; normal = Vector3.zero;
			Vector3 c = WorldCenter; float r = WorldRadius;
			Vector3 m = o - c;
			float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
			if (cc <= 0f) return false;  // starts inside
			float disc = b * b - cc;
			if (b > 0f || disc < 0f) return false;
			float t = -b - MathF.Sqrt(disc);
			if (t > maxDistance) return false;
			dist = t; normal = (o + d * t - c).normalized;
			return true;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		internal override void WorldBox(out Vector3 min, out Vector3 max)
		{
			Vector3[] vs = sharedMesh != null ? sharedMesh.vertices : null;
			if (vs == null || vs.Length == 0) { base.WorldBox(out min, out max); return; }
			min = PhysMath.Far(1f); max = PhysMath.Far(-1f);
			foreach (Vector3 v in vs) PhysMath.Grow(ref min, ref max, transform.TransformPoint(v));
		}

		// Both faces of every triangle count.
		internal override bool RayHit(Vector3 o, Vector3 d, float maxDistance, out float dist, out Vector3 normal)
		{
			dist = float.PositiveInfinity; normal = Vector3.zero;
			if (sharedMesh == null) return false;
			Vector3[] vs = sharedMesh.vertices; int[] tris = sharedMesh.triangles;
			if (vs == null || tris == null) return false;
			Vector3[] w = new Vector3[vs.Length];
			for (int i = 0; i < vs.Length; i++) w[i] = transform.TransformPoint(vs[i]);
			bool found = false;
			// Back faces are hit too, whereas the engine's raycasts by default hit only the front
			// faces of a mesh collider.
			for (int i = 0; i + 2 < tris.Length; i += 3) {
				Vector3 a = w[tris[i]], b = w[tris[i + 1]], c = w[tris[i + 2]];
				Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(d, e2);
				float det = Vector3.Dot(e1, p);
				if (Math.Abs(det) < 1e-12f) continue;
				float inv = 1f / det;
				Vector3 s = o - a;
				float u = Vector3.Dot(s, p) * inv;
				if (u < 0f || u > 1f) continue;
				Vector3 q = Vector3.Cross(s, e1);
				float v = Vector3.Dot(d, q) * inv;
				if (v < 0f || u + v > 1f) continue;
				float t = Vector3.Dot(e2, q) * inv;
				if (t < 0f || t > maxDistance || t >= dist) continue;
				dist = t; found = true;
				Vector3 n = Vector3.Cross(e1, e2).normalized;
				normal = Vector3.Dot(n, d) > 0f ? -n : n;
			}
			return found;
		}
	}

	public class Collision
	{
		public Collider collider;
		public Rigidbody rigidbody;
		public Vector3 relativeVelocity;
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform {
			get {
				if (collider == null) return null;
				Rigidbody rb = collider.attachedRigidbody;
				return rb != null ? rb.transform : collider.transform;
			}
		}
	}

	static class PhysMath
	{
		public static bool NonZero(Vector3 v) { return v.x != 0f || v.y != 0f || v.z != 0f; }
		public static Vector3 Far(float s) { float f = s * float.PositiveInfinity; return new Vector3(f, f, f); }
		public static void Grow(ref Vector3 min, ref Vector3 max, Vector3 p)
		{
			min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
			max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		sealed class RefPairComparer : IEqualityComparer<(Collider, Collider)>
		{
			public bool Equals((Collider, Collider) x, (Collider, Collider) y) { return ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2); }
			public int GetHashCode((Collider, Collider) p) { return RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2); }
		}
		// Pairs overlapping after the last step; the value tells whether it was a trigger pair.
		static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>(new RefPairComparer());

		internal static void ResetState() { touching.Clear(); }

		static bool Live(Collider c) { return c && c.enabled && c.gameObject.activeInHierarchy; }

		internal static void Simulate(float dt)
		{
			foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
				if (rb && rb.gameObject.activeInHierarchy) rb.Step(dt);

			List<Collider> cols = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
				if ((c is BoxCollider || c is SphereCollider) && Live(c)) cols.Add(c);
			int n = cols.Count;
			Vector3[] mins = new Vector3[n], maxs = new Vector3[n]; Rigidbody[] rbs = new Rigidbody[n];
			for (int i = 0; i < n; i++) { cols[i].WorldBox(out mins[i], out maxs[i]); rbs[i] = cols[i].attachedRigidbody; }

			// Overlapping bodies are not pushed apart or bounced, so only messages result, while
			// the engine also resolves the contact.
			var now = new Dictionary<(Collider, Collider), bool>(new RefPairComparer());
			var begun = new List<(Collider, Collider, bool)>();
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++) {
					// A pair in which only kinematic bodies or static colliders take part still
					// gets OnCollisionEnter here; the engine sends collision messages only when a
					// non-kinematic rigidbody is involved.
					if (rbs[i] == null && rbs[j] == null) continue;
					if (rbs[i] != null && ReferenceEquals(rbs[i], rbs[j])) continue;
					if (cols[i].gameObject == cols[j].gameObject) continue;
					if (!Overlap(mins[i], maxs[i], mins[j], maxs[j])) continue;
					var key = (cols[i], cols[j]);
					bool was, trig = cols[i].isTrigger || cols[j].isTrigger;
					if (touching.TryGetValue(key, out was)) { now[key] = was; continue; }
					var rev = (cols[j], cols[i]);
					if (touching.TryGetValue(rev, out was)) { now[rev] = was; continue; }
					now[key] = trig;
					begun.Add((cols[i], cols[j], trig));
				}
			var ended = new List<(Collider, Collider, bool)>();
			foreach (var kv in touching)
				if (!now.ContainsKey(kv.Key)) ended.Add((kv.Key.Item1, kv.Key.Item2, kv.Value));
			touching = now;

			// Only Enter messages and collision Exit messages are sent here: there are no Stay
			// messages and no OnTriggerExit, both of which the engine sends.
			foreach (var e in begun) {
				if (e.Item3) { Send(e.Item1, "OnTriggerEnter", e.Item2); Send(e.Item2, "OnTriggerEnter", e.Item1); }
				else { Send(e.Item1, "OnCollisionEnter", MakeCollision(e.Item1, e.Item2)); Send(e.Item2, "OnCollisionEnter", MakeCollision(e.Item2, e.Item1)); }
			}
			// Exit only for collision pairs whose two objects are still alive and active.
			foreach (var e in ended) {
				if (e.Item3 || !e.Item1 || !e.Item2 || !e.Item1.gameObject.activeInHierarchy || !e.Item2.gameObject.activeInHierarchy) continue;
				Send(e.Item1, "OnCollisionExit", MakeCollision(e.Item1, e.Item2));
				Send(e.Item2, "OnCollisionExit", MakeCollision(e.Item2, e.Item1));
			}
		}

		static bool Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax)
		{
			return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
		}

		static Collision MakeCollision(Collider self, Collider other)
		{
			Rigidbody rs = self ? self.attachedRigidbody : null, ro = other ? other.attachedRigidbody : null;
			Vector3 vs = rs != null ? rs.velocity : Vector3.zero, vo = ro != null ? ro.velocity : Vector3.zero;
			return new Collision { collider = other, rigidbody = ro, relativeVelocity = vs - vo };
		}

		// To the collider's object, and to its rigidbody's object when that is another one.
		static void Send(Collider to, string method, object arg)
		{
			if (!to) return;
			GameObject go = to.gameObject;
			Rigidbody rb = to.attachedRigidbody;
			if (go) go.SendMessage(method, arg);
			if (rb && rb.gameObject != go && rb.gameObject) rb.gameObject.SendMessage(method, arg);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
			int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = new RaycastHit();
			Vector3 o = ray.origin, d = ray.direction.normalized;
			if (!PhysMath.NonZero(d)) return false;
			bool found = false;
			float best = float.PositiveInfinity;
			foreach (Collider c in Object.FindObjectsOfType<Collider>()) {
				if (!Live(c)) continue;
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
				float dist; Vector3 normal;
				if (!c.RayHit(o, d, maxDistance, out dist, out normal) || dist >= best) continue;
				best = dist; found = true;
				hitInfo = new RaycastHit { point = o + d * dist, normal = normal, distance = dist, collider = c };
			}
			return found;
		}
	}
}
