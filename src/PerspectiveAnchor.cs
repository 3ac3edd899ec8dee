using UnityEngine;

/// <summary>
/// This class place any objects in 3D space to look as if they are referenced from a 2D Space
/// </summary>
[ExecuteInEditMode]
public class PerspectiveAnchor : MonoBehaviour 
{
	/// <summary>
	/// Defines the Anchors in 2D Space
	/// </summary>
	[System.FlagsAttribute]
	public enum Anchors
	{
		Top         = 1 << 0,
		Bottom      = 1 << 1,
		Left        = 1 << 2,
		Right       = 1 << 3,
		Center      = 1 << 4,
		Custom		= 1 << 5,
		TopRight    = Top    | Right,
		TopLeft     = Top    | Left,
		BottomRight = Bottom | Right,
		BottomLeft  = Bottom | Left,
	}

	public Camera UnityCamera;						// Current Camera
	public Anchors Anchor;							// Currently Selected Anchor


	public Vector2 CustomAnchor;

	private Transform _cachedTransform;

	//--------------------------------------------------------------------------------------------

	private void Awake()
	{
		_cachedTransform = transform;
	}

	private void Start()
	{
		UpdatePosition();
	}
	
	// For Edit Time Debugging
	private void Update () {
	}
	
	//Made Public for Editor Test
	public void UpdatePosition()
	{
		if (UnityCamera == null) return; 
		
		// The current screen position is computed only to keep its z depth; x and y are
		// overwritten below.
		Vector3 screenSpace = UnityCamera.WorldToScreenPoint(_cachedTransform.position);
        
		//* Scale position of the object so it remains Correctly placed.
		screenSpace.x = (ContainsAnchor(Anchors.Custom    ) ? CustomAnchor.x   :
						(ContainsAnchor(Anchors.Left   ) ? 0 :
						(ContainsAnchor(Anchors.Right  ) ? 1 : 0.5f)))
						 * UnityCamera.pixelWidth;
                
		screenSpace.y = (ContainsAnchor(Anchors.Custom    ) ? CustomAnchor.y :
						(ContainsAnchor(Anchors.Bottom ) ? 0 : 
						(ContainsAnchor(Anchors.Top    ) ? 1 : 0.5f)))
						 * UnityCamera.pixelHeight;
		
		Vector3 worldSpace     = UnityCamera.ScreenToWorldPoint(screenSpace);
		// The original z is restored so the object stays at its depth after the round trip through
		// screen space.
		worldSpace.z = _cachedTransform.position.z;
		_cachedTransform.position     = worldSpace;
	}

	//ugly work around of .NET's untrustworthy "containsFlag" function
	private bool ContainsAnchor(Anchors anchor)
	{
		// True if any bit of the given anchor is set; with a single-flag argument this is an exact
		// membership test.
		return ((Anchor & anchor) != 0);
	}
}
