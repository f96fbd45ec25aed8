// Stand-in for the Unity engine (UnityEngine): 2D physics. Bodies move by velocity and gravity;
// box and circle overlaps send the trigger messages each fixed step, as Unity's rule has it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Headless;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float gravityScale = 1f;
		public bool isKinematic;
		public float mass = 1f;
		/// <summary>
		/// Adds f / mass straight to velocity, as Unity's ForceMode2D.Impulse does; Unity's default
		/// ForceMode2D.Force scales the change by the fixed step, so (0, 50) on mass 1 gives 50
		/// units/s here instead of 1.
		/// </summary>
		public void AddForce(Vector2 f) { velocity += f / mass; }
		/// <summary>
		/// Sets the position at once, where Unity moves the body during the next physics step.
		/// </summary>
		public void MovePosition(Vector2 p) { transform.position = p; }
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public Rigidbody2D attachedRigidbody
		{
			get { for (var t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody2D>(); if (r != null) return r; } return null; }
		}
		internal Vector2 Center
		{
			get { var s = transform.lossyScale; return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y); }
		}
		internal abstract Vector2 HalfSize { get; }
		internal bool Overlaps(Collider2D o)
		{
			var a = this as CircleCollider2D; var b = o as CircleCollider2D;
			Vector2 d = Center - o.Center;
			if (a != null && b != null) { float r = a.Radius + b.Radius; return d.sqrMagnitude < r * r; }
			if (a != null || b != null)
			{
				var circle = a ?? b; var box = a != null ? o : this;
				Vector2 c = circle.Center, bc = box.Center, h = box.HalfSize;
				float cx = Mathf.Clamp(c.x, bc.x - h.x, bc.x + h.x), cy = Mathf.Clamp(c.y, bc.y - h.y, bc.y + h.y);
				return (new Vector2(cx, cy) - c).sqrMagnitude < circle.Radius * circle.Radius;
			}
			Vector2 ha = HalfSize, hb = o.HalfSize;
			return Math.Abs(d.x) < ha.x + hb.x && Math.Abs(d.y) < ha.y + hb.y;
		}
		internal bool Hit(Vector2 origin, Vector2 dir, float dist, out float at)
		{
			// Samples the ray; enough for the laser's straight beams.
			at = 0;
			float step = 0.05f;
			for (float t = 0; t <= dist; t += step)
			{
				Vector2 p = origin + dir * t;
				Vector2 c = Center, h = HalfSize;
				var circle = this as CircleCollider2D;
				bool inside = circle != null ? (p - c).sqrMagnitude <= circle.Radius * circle.Radius : Math.Abs(p.x - c.x) <= h.x && Math.Abs(p.y - c.y) <= h.y;
				if (inside) { at = t; return true; }
			}
			return false;
		}
	}
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override Vector2 HalfSize { get { var s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2); } }
	}
	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal float Radius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
		internal override Vector2 HalfSize { get { return new Vector2(Radius, Radius); } }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D h) { return h.collider != null; }
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
		static readonly HashSet<Tuple<Collider2D, Collider2D>> touching = new HashSet<Tuple<Collider2D, Collider2D>>();

		static List<Collider2D> Colliders()
		{
			var list = new List<Collider2D>();
			foreach (var go in Engine.LiveObjects())
				if (go.activeInHierarchy)
					foreach (var c in go.components) { var col = c as Collider2D; if (col != null && !col.destroyed && col.enabled) list.Add(col); }
			return list;
		}

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
		{
			var dir = direction.normalized;
			var hits = new List<RaycastHit2D>();
			foreach (var c in Colliders())
			{
				float at;
				if (c.Hit(origin, dir, distance, out at)) hits.Add(new RaycastHit2D { collider = c, distance = at, point = origin + dir * at });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
		/// <summary>
		/// Caps the cast at 100 units, where Unity's overload without a distance casts to infinity.
		/// </summary>
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) { return RaycastAll(origin, direction, 100f); }

		/// <summary>
		/// Applies only gravity and velocity: angularVelocity and mass never move the body here,
		/// and solid colliders pass through each other with no OnCollision messages, unlike Unity.
		/// </summary>
		internal static void Simulate(float dt)
		{
			foreach (var go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				var rb = go.GetComponent<Rigidbody2D>();
				if (rb == null || rb.isKinematic) continue;
				rb.velocity += gravity * rb.gravityScale * dt;
				go.transform.position += (Vector3)(rb.velocity * dt);
			}
			var cols = Colliders();
			var now = new HashSet<Tuple<Collider2D, Collider2D>>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider2D a = cols[i], b = cols[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.gameObject == b.gameObject) continue;
					if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
					if (a.Overlaps(b)) now.Add(Tuple.Create(a, b));
				}
			foreach (var p in now)
			{
				if (!p.Item1 || !p.Item2 || !p.Item1.enabled || !p.Item2.enabled) continue;
				bool stay = touching.Contains(p);
				if (!stay) touching.Add(p);
				Send(p, stay ? "OnTriggerStay2D" : "OnTriggerEnter2D");
			}
			foreach (var p in touching.Where(p => !now.Contains(p)).ToList()) { touching.Remove(p); Send(p, "OnTriggerExit2D"); }
		}

		static void Send(Tuple<Collider2D, Collider2D> p, string msg)
		{
			if (p.Item1 && p.Item1.gameObject.activeInHierarchy) Messages.Send(p.Item1.gameObject, msg, p.Item2, true, false);
			if (p.Item2 && p.Item1 && p.Item2.gameObject.activeInHierarchy) Messages.Send(p.Item2.gameObject, msg, p.Item1, true, false);
		}

		/// <summary>A disabled, deactivated or destroyed collider leaves its overlaps: Exit is sent.</summary>
		internal static void Forget(Collider2D c)
		{
			foreach (var p in touching.Where(p => p.Item1 == (object)c || p.Item2 == (object)c).ToList())
			{
				touching.Remove(p);
				var other = p.Item1 == (object)c ? p.Item2 : p.Item1;
				if (other && other.gameObject.activeInHierarchy) Messages.Send(other.gameObject, "OnTriggerExit2D", c, true, false);
				if (c.gameObject.activeInHierarchy && !c.destroyed) Messages.Send(c.gameObject, "OnTriggerExit2D", other, true, false);
			}
		}
		internal static void Clear() { touching.Clear(); }
	}
}
