// Stands in for UnityEngine.Rigidbody2D: keeps its values; nothing moves by itself. Forces change the velocity
// as one fixed step of the engine would (unit inertia for torque).
namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public bool isKinematic;
		public bool fixedAngle;
		public float gravityScale = 1f;
		public float mass = 1f;

		public void AddForce(Vector2 force)
		{
			velocity += force / mass * Time.fixedDeltaTime;
		}

		public void AddTorque(float torque)
		{
			angularVelocity += torque * Mathf.Rad2Deg * Time.fixedDeltaTime;
		}

		// Nothing simulates, so a body never falls asleep.
		public bool IsAwake() { return true; }
	}
}
