// Stands in for UnityEngine.Collider2D, BoxCollider2D and CircleCollider2D: flat shapes in the XY plane that
// Physics2D finds where their transforms put them (position, rotation and scale; z is ignored).
using System;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger;

		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

		// Whether a circle of the radius (0: a point) around p touches the shape.
		internal virtual bool Overlap(Vector2 p, float radius) { return false; }

		// Sweeps a circle of the radius from origin along the unit direction; distance is where it first touches
		// (0 when it touches at the start).
		internal virtual bool Cast(Vector2 origin, Vector2 direction, float radius, out float distance)
		{
			distance = 0f;
			return Overlap(origin, radius);
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		public Vector2 offset = Vector2.zero;

		private Vector2 WorldCenter { get { return transform.localToWorldMatrix.MultiplyPoint3x4(offset); } }

		private float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			}
		}

		internal override bool Overlap(Vector2 p, float r)
		{
			float reach = WorldRadius + r;
			return (p - WorldCenter).sqrMagnitude <= reach * reach;
		}

		internal override bool Cast(Vector2 origin, Vector2 direction, float r, out float distance)
		{
			distance = 0f;
			if (Overlap(origin, r))
				return true;
			if (direction.sqrMagnitude < 1E-12f)
				return false;
			Vector2 m = origin - WorldCenter;
			float reach = WorldRadius + r;
			float b = Vector2.Dot(m, direction), c = m.sqrMagnitude - reach * reach;
			float disc = b * b - c;
			if (b > 0f || disc < 0f)
				return false;
			distance = -b - (float)Math.Sqrt(disc);
			return true;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public Vector2 offset = Vector2.zero;

		internal override bool Overlap(Vector2 p, float r)
		{
			Vector3 local = transform.worldToLocalMatrix.MultiplyPoint3x4(new Vector3(p.x, p.y, transform.position.z));
			Vector3 closest = new Vector3(
				Mathf.Clamp(local.x, offset.x - size.x / 2f, offset.x + size.x / 2f),
				Mathf.Clamp(local.y, offset.y - size.y / 2f, offset.y + size.y / 2f), local.z);
			Vector2 world = transform.localToWorldMatrix.MultiplyPoint3x4(closest);
			return (world - p).sqrMagnitude <= r * r + 1E-10f;
		}

		// Slab test in the box's local space, the box grown by the radius (corners not rounded).
		internal override bool Cast(Vector2 origin, Vector2 direction, float r, out float distance)
		{
			distance = 0f;
			if (Overlap(origin, r))
				return true;
			if (direction.sqrMagnitude < 1E-12f)
				return false;
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 o = toLocal.MultiplyPoint3x4(new Vector3(origin.x, origin.y, transform.position.z));
			Vector3 d = toLocal.MultiplyVector(new Vector3(direction.x, direction.y, 0f));
			Vector3 s = transform.lossyScale;
			float hx = size.x / 2f + (s.x != 0f ? r / Math.Abs(s.x) : 0f);
			float hy = size.y / 2f + (s.y != 0f ? r / Math.Abs(s.y) : 0f);
			Bounds box = new Bounds(new Vector3(offset.x, offset.y, o.z), new Vector3(hx * 2f, hy * 2f, 1f));
			float localDistance;
			if (!box.IntersectRay(new Ray(o, d), out localDistance))
				return false;
			distance = localDistance / d.magnitude;
			return true;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
		public float distance { get; internal set; }
		public float fraction { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}
}
