/*
 * Changes this object's local X and Y scale by a fixed amount for each move LevelManager reports.
 * Awake works out the total change per axis from Maximum and the per-move change from Step. Scale
 * counts pending moves per axis, and Update runs ScaleByAxis for each axis independently. In
 * Return mode each axis pauses on reaching its total, and Direction flips only once both axes have
 * arrived; in Stop mode scaling ends there.
 */
using UnityEngine;

public class ScaleAnimator : MonoBehaviour {

	public enum ScaleDirection
	{
		Up, Down
	}
	public enum ScaleType
	{
		Stop, Return
	}
	private enum Axis
	{
		x,y
	}

	public ScaleDirection Direction;
	public ScaleType Type;
	public float Maximum;
	public float Step;
	public float Speed;

	private Transform _cachedTransform;
	
	private int _scaleCounterX;
	private int _scaleCounterY;
	private float _cumulatedStepsX;
	private float _cumulatedInnerStepsX;
	private float _cumulatedStepsY;
	private float _cumulatedInnerStepsY;

	private bool _stoppedX;
	private bool _stoppedY;
	private bool _shouldChangeDirectionX;
	private bool _shouldChangeDirectionY;
	private float _maximumX;
	private float _maximumY;
	private float _stepX;
	private float _stepY;

	private void Awake()
	{
		LevelManager.Instance.OnMovePlayed += Scale;
		_cachedTransform = this.transform;

		if(Direction == ScaleDirection.Up) {
			// Maximum is a scale factor: a starting x of 2 with Maximum 1.5 allows a change of
			// 1.0; for Down, Maximum 2 on an x of 2 gives |1 - 2| = 1.0.
			_maximumX = _cachedTransform.localScale.x*Maximum-_cachedTransform.localScale.x;
			_maximumY = _cachedTransform.localScale.y*Maximum-_cachedTransform.localScale.y;
		}
		else if(Direction == ScaleDirection.Down) {
			_maximumX = Mathf.Abs(_cachedTransform.localScale.x*(1/Maximum)-_cachedTransform.localScale.x);
			_maximumY = Mathf.Abs(_cachedTransform.localScale.y*(1/Maximum)-_cachedTransform.localScale.y);
		}
		// Step is the number of moves needed to cover the total, so 1.0 over Step 4 is 0.25 per
		// move.
		_stepX = _maximumX / Step;
		_stepY = _maximumY / Step;
	}

	private void OnDestroy()
	{
		LevelManager.Instance.OnMovePlayed -= Scale;
	}

	private void Scale()
	{
		// Moves played while an axis is stopped are not counted for it.
		if(!_stoppedX) {
			_scaleCounterX++;
		}
		if(!_stoppedY) {
			_scaleCounterY++;
		}
	}

	private void Update()
	{
		ScaleByAxis(ref _scaleCounterX, ref _cumulatedStepsX, ref _cumulatedInnerStepsX, ref _stepX, ref _maximumX, ref _stoppedX, Axis.x);
		ScaleByAxis(ref _scaleCounterY, ref _cumulatedStepsY, ref _cumulatedInnerStepsY, ref _stepY, ref _maximumY, ref _stoppedY, Axis.y);
		// Both axes must reach their limit before reversing, so axes that finish at different
		// times stay in step.
		if(_shouldChangeDirectionX && _shouldChangeDirectionY) {
			ChangeDirection();
		}
	}

	private void ScaleByAxis(ref int scaleCounter,ref float cumulatedSteps,ref float cumulatedInnerSteps,ref float step,ref float maximum, ref bool stopped, Axis axis)
	{
		if(!stopped && scaleCounter > 0 && cumulatedSteps < maximum && cumulatedInnerSteps < step) {
			float delta = Speed * Time.deltaTime;
			cumulatedInnerSteps += delta;
			cumulatedSteps += delta;
			
			// When the total is overshot, the negative correction trims delta so the axis lands
			// exactly on maximum.
			float correction = Mathf.Abs(maximum) - Mathf.Abs(cumulatedSteps);
			if(correction<=0) { // Đến giới hạn so với max khi scale
				delta += correction;
				scaleCounter--;
				if(Type == ScaleType.Return) {
					if(axis == Axis.x) {
						_shouldChangeDirectionX = true;
						stopped = true;
					}
					else if(axis == Axis.y) {
						_shouldChangeDirectionY = true;
						stopped = true;
					}
					// Counters restart at zero, and the same maximum is used in both directions,
					// so the axis swings between its starting scale and that scale plus or minus
					// maximum.
					cumulatedSteps = 0;
					cumulatedInnerSteps = 0;
				}
				else if(Type == ScaleType.Stop) {
					// Stop mode never sets the change-direction flags, so this axis stays stopped.
					stopped = true;
				}
			}
			else {
				// E.g. a per-move step of 0.25 with 0.2 done and a delta of 0.1: the correction of
				// -0.05 cuts delta to 0.05, so this move adds exactly 0.25.
				correction = Mathf.Abs(step) - Mathf.Abs(cumulatedInnerSteps);
				if(correction<=0) { // Đến giới hạn so với step tiếp theo
					cumulatedSteps += correction;
					delta += correction;
					cumulatedInnerSteps = 0;
					scaleCounter--;
				} 
			}
			
			if(Direction == ScaleDirection.Up) {
				if(axis == Axis.x) {
					_cachedTransform.localScale = new Vector3(_cachedTransform.localScale.x + delta, _cachedTransform.localScale.y, _cachedTransform.localScale.z);
				}
				else if(axis == Axis.y) {
					_cachedTransform.localScale = new Vector3(_cachedTransform.localScale.x, _cachedTransform.localScale.y + delta, _cachedTransform.localScale.z);
				}
			}
			else if(Direction == ScaleDirection.Down) {
				if(axis == Axis.x) {
					_cachedTransform.localScale = new Vector3(_cachedTransform.localScale.x - delta, _cachedTransform.localScale.y, _cachedTransform.localScale.z);
				}
				else if(axis == Axis.y) {
					_cachedTransform.localScale = new Vector3(_cachedTransform.localScale.x, _cachedTransform.localScale.y - delta, _cachedTransform.localScale.z);
				}
			}
		}
	}

	private void ChangeDirection()
	{
		if(Direction == ScaleDirection.Up) { 
			Direction = ScaleDirection.Down;
		}
		else {
			Direction = ScaleDirection.Up;
		}
		// Clearing both stopped flags lets each axis resume with any moves still counted.
		_shouldChangeDirectionX = false;
		_shouldChangeDirectionY = false;
		_stoppedX = false;
		_stoppedY = false;
	}
}
