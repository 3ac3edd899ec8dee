/*
 * Shrinks a 2D Toolkit text mesh until its estimated bounds fit Width by Height. Awake caches the
 * mesh and its starting scale. In play mode, Update reruns the fit each time the text changes.
 * Each fit starts again from the starting scale, so shorter text can grow back. Reset sizes the
 * box to the current text.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AutoTextResizer : MonoBehaviour
{
	private const float kRescaleSteps = 0.05f;
	/// <summary>
	/// Slack in the fit test: bounds up to 5 units larger than Width or Height are accepted.
	/// </summary>
	private const float kSensibility = 5.0f;

	public float Width = 0.0f;
	public float Height = 0.0f;

	#region Private Variables
	private Transform _cachedTransform = null;
	private tk2dTextMesh _resizableText = null;
	private Vector3 _defaultLocalScale;
	private float _previousWidth = 0.0f;
	private string _previousText;
	#endregion

	#region Unity
	private void Awake()
	{
		_cachedTransform = transform;

		_resizableText = gameObject.GetComponent<tk2dTextMesh>();
		_defaultLocalScale = _resizableText.scale;
		_previousWidth = Width;
	}

	private void Reset()
	{
		// Extents are half-sizes, so they are doubled to get the full width and height.
		Bounds estimatedSize = _resizableText.GetEstimatedMeshBoundsForString(_resizableText.text);
		Width = estimatedSize.extents.x * 2.0f;
		Height = estimatedSize.extents.y * 2.0f;
	}

	private void Update()
	{
		if (Application.isPlaying && _resizableText.text != _previousText)
		{
			UpdateText();
			_previousText = _resizableText.text;
		}
	}
	#endregion

	#region Events
	private void UpdateText()
	{
		// Negative sizes are clamped to zero before fitting.
		if (Height < 0.0f)
		{
			Height = 0.0f;
		}

		if (Width < 0.0f)
		{
			Width = 0.0f;
		}

		AutoResizeText();
	}
	#endregion

	#region Private Methods
	private void AutoResizeText()
	{
		Vector3 previousLocalScale = _resizableText.scale;
		_resizableText.scale = _defaultLocalScale;

		Bounds estimatedSize = _resizableText.GetEstimatedMeshBoundsForString(_resizableText.text);

		// Each pass lowers the x and y scale by 0.05 and measures again, until both sides fit
		// within their limit plus 5. The z scale is kept.
		while (estimatedSize.extents.x * 2.0f - kSensibility > Width ||
			estimatedSize.extents.y * 2.0f - kSensibility > Height)
		{
			_resizableText.scale = new Vector3(_resizableText.scale.x - kRescaleSteps,
				_resizableText.scale.y - kRescaleSteps,
				_resizableText.scale.z);

			estimatedSize = _resizableText.GetEstimatedMeshBoundsForString(_resizableText.text);
		}

		// Commit runs only when the final scale differs from the scale in place before this call.
		if (_resizableText.scale != previousLocalScale)
			_resizableText.Commit();
	}
	#endregion
}
