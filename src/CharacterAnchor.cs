/*
 * Keeps this object at the bottom-right corner of UnityCamera's viewport, at depth 350 shifted by
 * Offset, facing the camera; it also runs in edit mode. Position is set on Start and on each
 * UpdatePosition call.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CharacterAnchor : MonoBehaviour
{
	public Camera UnityCamera;
	public Vector2 Offset;
	private Transform _cachedTransform;
	private Transform _cachedCameraTransform;

	private void Awake()
	{
		this._cachedTransform = this.transform;
		if (this.UnityCamera != null)
		{
			this._cachedCameraTransform = this.UnityCamera.transform;
		}
	}

	private void Start()
	{
		this.UpdatePosition();
	}

	private void Update()
	{
	}

	public void UpdatePosition()
	{
		if (this.UnityCamera == null)
		{
			return;
		}
		this._cachedCameraTransform = this.UnityCamera.transform;
		Vector3 position = this.UnityCamera.ViewportToWorldPoint(new Vector3(1f, 0f, 350f));
		position.x += this.Offset.x;
		position.y += this.Offset.y;
		if (this._cachedTransform.position != position)
		{
			this._cachedTransform.position = position;
			this._cachedTransform.LookAt(this._cachedCameraTransform.position);
			// LookAt points the forward axis at the camera; adding 180 degrees about y turns it
			// back round, and 5 about x tilts it.
			this._cachedTransform.eulerAngles = new Vector3(this._cachedTransform.eulerAngles.x + 5f, this._cachedTransform.eulerAngles.y + 180f, this._cachedTransform.eulerAngles.z);
		}
	}
}
