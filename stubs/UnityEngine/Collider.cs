// Stands in for UnityEngine.Collider and BoxCollider: 3D shapes that Physics.Raycast finds where their transforms put them.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// Distance along the ray to where it enters the shape (0 when the origin is inside).
		internal virtual bool Raycast(Ray ray, out float distance)
		{
			distance = 0f;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override bool Raycast(Ray ray, out float distance)
		{
			// The box in its local space; the ray's parameter is the same after an affine map.
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 dir = toLocal.MultiplyVector(ray.direction);
			float scale = dir.magnitude;
			// A box scaled flat to nothing has no inverse (all zeros): the engine's ray never hits it.
			if (scale == 0f) { distance = 0f; return false; }
			Ray local = new Ray(toLocal.MultiplyPoint3x4(ray.origin), dir);
			if (!new Bounds(center, size).IntersectRay(local, out distance))
				return false;
			distance /= scale;
			return true;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}
}
