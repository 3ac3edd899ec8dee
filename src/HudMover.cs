using UnityEngine;

/// <summary>
/// This class will move its transform to avoid the finger when deposit tiles.
/// Works as long as the transform's x and y axis are the same of the view (always facing forward)
/// </summary>
class HudMover : MonoBehaviour
{
	private Vector3 _originalLocalPosition;
	private Transform _cachedTransform;
	private Bounds _boundsToCheck;
	/// <summary>
	/// Local-unit gap kept between the finger and the panel, also added below the bounds.
	/// </summary>
	private float _threshold = 10;

	void Start()
	{
		_cachedTransform = transform;
		_originalLocalPosition = _cachedTransform.localPosition;
		_boundsToCheck = GetBound();
	}

	void Update()
	{
		// Holds the panel in place while paused or after the level ends, even if it was moved.
		if( LevelManager.Instance.Paused || 
		   LevelManager.Instance.CurrentState == LevelManager.GameLogicStates.Ended )
		{
			return;
		}

		if( MustMove() )
		{
			Vector3 mousePos = Input.mousePosition;
			
			Vector3 mousePosWorld = _cachedTransform.InverseTransformPoint( LevelManager.Instance.UICamera.ScreenToWorldPoint( mousePos ) );
			// Adds back the current displacement so the point is measured against the original
			// position, not the moved one.
			mousePosWorld += (_cachedTransform.localPosition - _originalLocalPosition);
			// Example: finger at local y 40 with threshold 10 puts the panel at y 50, just above
			// the finger.
			float newY = mousePosWorld.y + _threshold;

			_cachedTransform.localPosition = new Vector3( _originalLocalPosition.x, newY, _originalLocalPosition.z );
		}
		else if( _cachedTransform.localPosition != _originalLocalPosition &&
		        GameFlowManager.Instance.CurrentState != GameFlowManager.GameFlowStates.LoadingMenus )
		{
			_cachedTransform.localPosition = _originalLocalPosition;
		}
	}

	private bool MustMove()
	{
		if( Input.GetMouseButton( 0 ) && LevelManager.Instance.CurrentState == LevelManager.GameLogicStates.Playing )
		{
			Vector3 mousePos = Input.mousePosition;
			
			Vector3 mousePosWorld = _cachedTransform.InverseTransformPoint( LevelManager.Instance.UICamera.ScreenToWorldPoint( mousePos ) );
			// Depth is flattened to zero because the bounds have no depth.
			mousePosWorld.z = 0;
			mousePosWorld += (_cachedTransform.localPosition - _originalLocalPosition);

			return _boundsToCheck.Contains( mousePosWorld ); 
		}

		return false;
	}

	public Bounds GetBound()
	{
		// Bounds are in local space, so they are checked against points converted the same way.
		Bounds bound = new Bounds(_cachedTransform.localPosition, Vector3.zero);
		tk2dBaseSprite[] sprites = GetComponentsInChildren<tk2dBaseSprite>();
		foreach (var sprite in sprites)
		{
			bound.Encapsulate( sprite.GetBounds() );
		}

		var c = bound.center;
		// Stretches the touch area 100 units above the centre and the threshold below it.
		bound.Encapsulate(new Vector3(c.x, c.y + 100, c.z)); // super mega bad hack for the purple bar in purple slush in custom level #1 - on every other case, you only want these visible
		bound.Encapsulate(new Vector3(c.x, c.y - _threshold, c.z));
		// Drops z so Contains works on x and y only.
		return new Bounds(new Vector3(bound.center.x, bound.center.y), new Vector3(bound.size.x, bound.size.y));
	}
}
