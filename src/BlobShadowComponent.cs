/*
 * Keeps this object a fixed height above a followed transform and pins its world rotation to face
 * straight down.
 */
using UnityEngine;

public class BlobShadowComponent : MonoBehaviour
{
	public Transform TransformToFollow;

	public float YOffset = 2f;

	private Transform _cachedTransform;

	private Quaternion _projectorRotation;

	private void Awake()
	{
		_cachedTransform = base.transform;
		// Forward points down with up along world X; reapplied every Update so nothing else can
		// tilt it.
		_projectorRotation = Quaternion.LookRotation(Vector3.down, Vector3.right);
	}

	private void Update()
	{
		// With no target the position is left alone, but the rotation is still reset.
		if (TransformToFollow != null)
		{
			_cachedTransform.position = new Vector3(TransformToFollow.position.x, TransformToFollow.position.y + YOffset, TransformToFollow.position.z);
		}
		_cachedTransform.rotation = _projectorRotation;
	}
}
