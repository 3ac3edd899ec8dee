using UnityEngine;

/// <summary>
/// Runs in the editor too, so layers follow the map while editing.
/// </summary>
[ExecuteInEditMode]   
public class MapParallax : MonoBehaviour
{
	public MapScreen Map;
	public float MovementRatio = 1;
	public bool LoadingMovingEffect = true;
	public float OriginalLocalPositionX;
	public float OriginalLocalPositionY;
	
	private Transform _cachedTransform;
	
	private float _lastMapOffsetX;
	private float _lastMapOffsetY;
	
	void Awake()
	{
		_cachedTransform = transform;
		
		// careful, the default value is zero. if the original local position X and Y end up to be ZERO, 
		// it will mean that the values will never be updated and cause positionning issue
		_lastMapOffsetX = float.MinValue;
		_lastMapOffsetY = float.MinValue;
	}
	
	void Update()
	{
		if(Map != null) {
			// Keeps updating every frame during the loading animation, even when the offset is
			// still.
			if(_lastMapOffsetX != Map.Offset.localPosition.x || _lastMapOffsetY != Map.Offset.localPosition.y ||
			   (LoadingMovingEffect &&
			 Loading.IsValid &&
			Loading.Instance.LoadingAnimationRatio != 0))
			{
				UpdateParallax();
			}
		}
	}
	
	public void UpdateParallax()
	{
		// Example: origin 100, map offset -200, ratio 0.5 gives x = 0.
		float positionX = OriginalLocalPositionX  + Map.Offset.localPosition.x * MovementRatio;
		
		float positionY = OriginalLocalPositionY + Map.Offset.localPosition.y * MovementRatio;
		float distFromMapHolder = positionY + _cachedTransform.parent.position.y - Map.CachedTransform.position.y; // we focus so that the map holder is in the center
		
		// slightly complicated logic as we want to make a small correction to the map if the speed isnt lerped not-linearly - by default, it is linear
		float loadingRatio = Loading.IsValid
			? (Map.ParallaxLoadingCurve == null 
				? Loading.Instance.LoadingAnimationRatio 
				: 1 - Map.ParallaxLoadingCurve.Evaluate(1 - Loading.Instance.LoadingAnimationRatio))
				: 0; // fully loaded and curve = no u-turn parallax effect!
		
		// The correction is skipped the very first time the game is played.
		float compensate = Loading.IsValid && LoadingMovingEffect && !HomePlayerProfile.Progression.FirstTimeEver
			? Mathf.Pow(loadingRatio, 1.2f) * distFromMapHolder * 4
				: 0;
		
		_cachedTransform.localPosition = new Vector3(positionX,
			                                             positionY + compensate,
			                                             _cachedTransform.localPosition.z);
		
		_lastMapOffsetX = Map.Offset.localPosition.x;
		_lastMapOffsetY = Map.Offset.localPosition.y;
	}
	
	/// <summary>
	/// Copies setup only; LoadingMovingEffect and cached offsets are not copied.
	/// </summary>
	public void Clone(MapParallax destination)
	{
		destination.Map = Map;
		destination.MovementRatio = MovementRatio;
		destination.OriginalLocalPositionX = OriginalLocalPositionX;
		destination.OriginalLocalPositionY = OriginalLocalPositionY;
	}
}
