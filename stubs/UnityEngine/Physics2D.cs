// Stands in for UnityEngine.Physics2D: ray, circle-cast and overlap queries over the enabled 2D colliders of
// active objects. Queries that start inside a collider find it at distance 0, as in the engine. Nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static int velocityIterations = 8;
		public static int positionIterations = 3;

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity); }

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
		{
			return Raycast(origin, direction, distance, DefaultRaycastLayers);
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			List<RaycastHit2D> hits = Cast(origin, 0f, direction, distance, layerMask);
			return hits.Count > 0 ? hits[0] : new RaycastHit2D();
		}

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) { return RaycastAll(origin, direction, float.PositiveInfinity); }

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
		{
			return Cast(origin, 0f, direction, distance, DefaultRaycastLayers).ToArray();
		}

		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction)
		{
			return CircleCastAll(origin, radius, direction, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
		{
			return Cast(origin, radius, direction, distance, layerMask).ToArray();
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) { return OverlapCircleAll(point, radius, DefaultRaycastLayers); }

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
		{
			List<Collider2D> found = new List<Collider2D>();
			foreach (Collider2D c in Colliders(layerMask))
				if (c.Overlap(point, radius))
					found.Add(c);
			return found.ToArray();
		}

		private static List<Collider2D> Colliders(int layerMask)
		{
			List<Collider2D> list = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
				if (c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0)
					list.Add(c);
			return list;
		}

		// Nearest first.
		private static List<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float maxDistance, int layerMask)
		{
			Vector2 dir = direction.normalized;
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			foreach (Collider2D c in Colliders(layerMask))
			{
				float d;
				if (!c.Cast(origin, dir, radius, out d) || d > maxDistance)
					continue;
				RaycastHit2D hit = new RaycastHit2D();
				hit.collider = c;
				hit.distance = d;
				hit.fraction = float.IsInfinity(maxDistance) || maxDistance <= 0f ? 0f : d / maxDistance;
				// For a circle cast, this is the circle's centre at the moment of the hit, not the
				// contact point on the collider's surface that Unity gives.
				hit.point = origin + dir * d;
				// Unity gives the surface normal at the contact; here it is always the reverse of
				// the cast direction.
				hit.normal = -dir;
				hits.Add(hit);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}
	}
}
