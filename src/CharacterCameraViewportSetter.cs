/*
 * Once, on Start, keeps the camera's full width and sets its height to screen aspect over
 * BaseAspectRatio, capped at 1: a 480 by 800 screen gives 0.6 / 0.75 = 0.8.
 */
using UnityEngine;

public class CharacterCameraViewportSetter : MonoBehaviour
{
	private Camera _unityCamera;
	public float BaseAspectRatio = 0.75f;

	private void Awake()
	{
		this._unityCamera = base.camera;
	}

	private void Start()
	{
		this.UpdateViewport();
	}

	private void UpdateViewport()
	{
		float num = (float)Screen.width / (float)Screen.height;
		this._unityCamera.rect = new Rect(this._unityCamera.rect.xMin, this._unityCamera.rect.yMin, 1f, Mathf.Min(1f, num / this.BaseAspectRatio));
	}
}
