/*
 * Moves the object within its parent using a smoothed reading of the device accelerometer's x and
 * y, scaled per object by MovementRatio. The smoothing state is static and shared by every
 * instance. It advances at most once per frame, so all layers move in step. The static
 * UseAccelerometerParallax flag stops every instance from updating.
 */
using UnityEngine;

public class AccelerometerParallax : MonoBehaviour 
{

	public static bool UseAccelerometerParallax = true;

	Vector3 _originalLocalPosition;
	Transform _cachedTransform;

	public float MovementRatio = 1.0f;
	
	/// <summary>
	/// Frame of the last smoothing step; starting at -1 means the first call always computes.
	/// </summary>
	static int _lastFrameCalculated = -1;
	static Vector2 _lastCalculatedValue = Vector2.zero;
	static Vector2 _destinationParallax = Vector2.zero;
	static Vector3 GetSmoothedAccelerometerIntensity()
	{
		// Later calls in the same frame return the cached value, so the shared filter advances
		// once per frame however many instances call it.
		if (_lastFrameCalculated == Time.frameCount)
			return _lastCalculatedValue;
	
		float x = Input.acceleration.x;
		float y = Input.acceleration.y;
	
		// The target only moves when an axis changes by more than 0.01, which filters out small
		// sensor jitter.
		if (Mathf.Abs(x - _destinationParallax.x) > 0.01f ||
			Mathf.Abs(y - _destinationParallax.y) > 0.01f)
		{
			_destinationParallax = new Vector2(x,y);
		}
	
		// The value moves toward the target by a share of the remaining distance. At 0.02 s per
		// frame the factor is 0.1. The cap at maximumDeltaTime limits the jump after a long frame.
		_lastCalculatedValue = Vector2.Lerp(_lastCalculatedValue, _destinationParallax, Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime) * 5.0f);
	
		_lastFrameCalculated = Time.frameCount;
	
		return _lastCalculatedValue;
	}

	static Vector3 GetDestinationParallax()
	{
		return _destinationParallax;
	}

	void Start()
	{
		_cachedTransform = transform;
		_originalLocalPosition = _cachedTransform.localPosition;
		_cachedTransform.localPosition = _originalLocalPosition + GetDestinationParallax();
	}

	void Update()
	{
		if (!UseAccelerometerParallax)
			return;

		// The Vector2 becomes a Vector3 with z 0, so only x and y shift.
		Vector3 movement = GetSmoothedAccelerometerIntensity() * MovementRatio;
		_cachedTransform.localPosition = _originalLocalPosition + movement;
	}	
}
