// Stands in for 2D Toolkit's camera (tk2dCamera, tk2dCameraResolutionOverride) and camera anchor
// (tk2dCameraAnchor). They keep their values; the camera's extents follow its native resolution, its scale mode
// and the screen size; an anchor does not move what it holds.
using UnityEngine;

[System.Serializable]
public class tk2dCameraResolutionOverride
{
	public enum AutoScaleMode
	{
		None,
		FitWidth,
		FitHeight
	}

	public AutoScaleMode autoScaleMode = AutoScaleMode.None;
}

public class tk2dCamera : MonoBehaviour
{
	public int nativeResolutionWidth = 960;
	public int nativeResolutionHeight = 640;
	public tk2dCameraResolutionOverride[] resolutionOverride = new tk2dCameraResolutionOverride[0];

	static readonly tk2dCameraResolutionOverride DefaultOverride = new tk2dCameraResolutionOverride();

	public Vector2 NativeResolution { get { return new Vector2(nativeResolutionWidth, nativeResolutionHeight); } }

	public tk2dCameraResolutionOverride CurrentResolutionOverride
	{
		get { return resolutionOverride.Length > 0 ? resolutionOverride[0] : DefaultOverride; }
	}

	// The visible area in world units, centred on the camera: FitHeight keeps the native height, FitWidth the
	// native width, and None shows one unit per screen pixel.
	public Rect ScreenExtents
	{
		get
		{
			float aspect = (float)Screen.width / (float)Screen.height;
			float w = Screen.width;
			float h = Screen.height;
			if (CurrentResolutionOverride.autoScaleMode == tk2dCameraResolutionOverride.AutoScaleMode.FitHeight)
			{
				h = nativeResolutionHeight;
				w = h * aspect;
			}
			else if (CurrentResolutionOverride.autoScaleMode == tk2dCameraResolutionOverride.AutoScaleMode.FitWidth)
			{
				w = nativeResolutionWidth;
				h = w / aspect;
			}
			return new Rect(-w * 0.5f, -h * 0.5f, w, h);
		}
	}
}

public class tk2dCameraAnchor : MonoBehaviour
{
	[SerializeField] Camera _anchorCamera;
	[SerializeField] Vector2 _anchorOffsetPixels = Vector2.zero;

	public Camera AnchorCamera { get { return _anchorCamera; } set { _anchorCamera = value; } }
	public Vector2 AnchorOffsetPixels { get { return _anchorOffsetPixels; } set { _anchorOffsetPixels = value; } }

	public void ForceUpdateTransform()
	{
	}
}
