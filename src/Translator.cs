/*
 * Moves this object along X or Y by Step units for each move LevelManager reports, up to Maximum
 * in total. Translate counts moves and Update spends them. When DestroysBoovs is set, each frame's
 * motion also sweeps ahead and removes Boov objects in the path. Return mode reverses Speed at the
 * limit; Stop mode halts there.
 */
using UnityEngine;

public class Translator : MonoBehaviour {

	public enum DirectionType
	{
		Vertical,Horizontal
	}
	public enum TranslationType
	{
		Stop, Return
	}

	public DirectionType Direction;
	public TranslationType Type;
	public float Maximum;
	public float Step;
	public float Speed;

	private Transform _cachedTransform;
	public bool DestroysBoovs = true;

	private int _translationCounter;
	/// <summary>
	/// Signed like Speed, so it is compared by absolute value.
	/// </summary>
	private float _cumulatedSteps;
	private float _cumulatedInnerSteps;
	private bool _stopped;
	
	private void Awake()
	{
		LevelManager.Instance.OnMovePlayed += Translate;
		_cachedTransform = this.transform;
	}

	private void OnDestroy()
	{
		LevelManager.Instance.OnMovePlayed -= Translate;
	}

	private void Translate()
	{
		if(!_stopped) {
			_translationCounter++;
		}
	}

	private void Update()
	{
		if(_translationCounter > 0 && Mathf.Abs(_cumulatedSteps)<Maximum && Mathf.Abs(_cumulatedInnerSteps)<Mathf.Abs(Step)) {
			float delta = Speed * Time.deltaTime;
			_cumulatedInnerSteps += delta;
			_cumulatedSteps += delta;

			float correction = Mathf.Abs(Maximum) - Mathf.Abs(_cumulatedSteps);
			if(correction<=0) { // Đến giới hạn so với max khi trans
				if(Speed<0) {
					correction *= -1;
				}
				delta += correction;
				_translationCounter--;
				// In Stop mode _cumulatedSteps is left at or past Maximum, which alone keeps
				// Update from moving again.
				if(Type == TranslationType.Return) {
					// Reversing Speed and zeroing the counters sends the next moves back over the
					// full Maximum.
					Speed *= -1;
					_cumulatedSteps = 0;
					_cumulatedInnerSteps = 0;
				}
				else if(Type == TranslationType.Stop) {
					_stopped = true;
				}
			}
			else {
				correction = Mathf.Abs(Step) - Mathf.Abs(_cumulatedInnerSteps);
				if(correction<=0) { // Đến giới hạn so với step tiếp theo
					// The correction is worked out on magnitudes, so it takes the sign of Speed to
					// shrink delta toward zero: Speed -2 with 0.9 of a Step of 1 done and delta
					// -0.2 gives correction 0.1 and delta -0.1.
					if(Speed<0) {
						correction *= -1;
					}
					_cumulatedSteps += correction;
					delta += correction;
					_cumulatedInnerSteps = 0;
					_translationCounter--;
				}
			}

			if(Direction == DirectionType.Horizontal) {
				_cachedTransform.position = new Vector3(_cachedTransform.position.x + delta, _cachedTransform.position.y, _cachedTransform.position.z);
			}
			else {
				_cachedTransform.position = new Vector3(_cachedTransform.position.x, _cachedTransform.position.y + delta, _cachedTransform.position.z);
			}
			
			if(DestroysBoovs)
			{
				DestroyBoovsAhead(Direction, delta);
			}
		}
	} 

	private void DestroyBoovsAhead(DirectionType direction, float offset)
	{
		Vector2 vector;
		if(direction == DirectionType.Horizontal)
		{
			// A delta of exactly zero picks the negative direction.
			if(offset > 0)
				vector = Vector2.right;
			else
				vector = -Vector2.right;
		}
		else
		{
			if(offset > 0)
				vector = Vector2.up;
			else
				vector = -Vector2.up;	
		}

		Debug.DrawRay(this.transform.position, vector * 1.0f);
		// Casts a circle of radius 0.3 one unit ahead from the current position, with 11 passed as
		// the layer mask.
		RaycastHit2D[] hits = Physics2D.CircleCastAll(_cachedTransform.position.ToVector2(), 0.3f, vector, 1.0f, 11);
		
		foreach(RaycastHit2D hit in hits)
		{
			Boov boov = hit.collider.gameObject.GetComponent<Boov>();
			if(boov != null)
			{
				// Each Boov hit is stopped and given its effect, then handed to LevelManager to
				// recycle before SpawnBoov(false) is called.
				boov.EffectStop(string.Empty, true);
				boov.CreateFoompEffect();
				LevelManager.Instance.RecycleObject(boov);
				LevelManager.Instance.SpawnBoov(false);

			}
		}
	}
}
