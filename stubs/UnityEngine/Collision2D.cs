// Stands in for UnityEngine.Collision2D.
namespace UnityEngine
{
	// What OnCollisionEnter2D receives; the host (or a test) makes one for the collider that was hit.
	public class Collision2D
	{
		public Collision2D(Collider2D collider, Vector2 relativeVelocity)
		{
			this.collider = collider;
			this.relativeVelocity = relativeVelocity;
		}

		public Collider2D collider { get; private set; }
		public Vector2 relativeVelocity { get; private set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}
}
