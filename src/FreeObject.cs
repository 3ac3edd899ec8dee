/*
 * Moves a released object through a state machine stepped in Update. From Idle it enters Lifting
 * when ShouldGoToGoal is set, otherwise GoingUp. Lifting grows the object and hands off to
 * GoingToGoal, which pulls it to GoalPosition, runs OnRecycle and recycles it; GoingUp eases it
 * upward and recycles it. SetState restarts the state clock and runs OnStateChange, and Reset
 * restores pool defaults.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class FreeObject : LevelObject
{
	protected enum State
	{
		Idle,
		MovingToMiddle,
		GoingUp,
		Lifting,
		GoingToGoal
	}

	public const float FoompFreeLevelObjectScalingRateMultiplier = 1f;

	public const float FoompFreeLevelObjectScalingRateMax = 0.6f;

	public Transform TransformFreeLevelObject;

	[HideInInspector]
	public Vector3 GoalPosition;

	[HideInInspector]
	public Vector3 GoalStartScale;

	[HideInInspector]
	public Vector3 GoalFinalScale;

	[HideInInspector]
	public bool ShouldGoToGoal;

	protected State _state;

	protected float _stateTime;

	protected Vector3 _freeingMovementStart;

	protected Vector3 _freeingMovementEnd;

	protected float _scalingRate;

	protected int _defaultLayer;

	protected int _uitempLayer;

	[HideInInspector]
	public Action OnRecycle;

	public override bool IsStable => false;

	protected override void Awake()
	{
		base.Awake();
		_defaultLayer = LayerMask.NameToLayer("Default");
		_uitempLayer = LayerMask.NameToLayer("UItemp");
	}

	public override void Reset()
	{
		base.Reset();
		_state = State.Idle;
		ShouldGoToGoal = false;
		_stateTime = 0f;
		_scalingRate = 0f;
		_cachedTransform.localScale = new Vector3(1f, 1f, 1f);
		OnRecycle = null;
		SetLayerRecursively(_cachedGameObject, _defaultLayer);
	}

	private void Update()
	{
		_stateTime += Time.deltaTime;
		switch (_state)
		{
		case State.Idle:
			// Goal fields must be set before the first Update, because the branch is chosen then.
			SetState(ShouldGoToGoal ? State.Lifting : State.GoingUp);
			break;
		case State.Lifting:
		{
			// The rate grows by 1 per second and doubles as the Lerp factor, so scale eases toward
			// 1.25 × GoalStartScale for 0.6 s.
			_scalingRate += Time.deltaTime * 1f;
			_cachedTransform.localScale = Vector3.Lerp(_cachedTransform.localScale, 1.25f * GoalStartScale, _scalingRate);
			if (!(_scalingRate >= 0.6f))
			{
				break;
			}
			_scalingRate = 0f;
			SetState(State.GoingToGoal);
			Vector3 position = _cachedTransform.position;
			// Keeps the object 100 units below the goal in z while it travels.
			position.z = GoalPosition.z - 100f;
			_cachedTransform.position = position;
			break;
		}
		case State.MovingToMiddle:
		{
			float duration = 1f;
			_cachedTransform.position = GetProgress(_freeingMovementStart, _freeingMovementEnd, duration, Mathf.Min(_stateTime, duration));
			// Movement ends at 1 s; the extra half second holds the object at the target before
			// GoingUp.
			if (_stateTime > 1.5f)
			{
				SetState(State.GoingUp);
			}
			break;
		}
		case State.GoingUp:
		{
			float duration = 2f;
			_cachedTransform.position = GetProgress(_freeingMovementStart, _freeingMovementEnd, duration, Mathf.Min(_stateTime, duration));
			// Recycles at 1.5 s, before the 2 s ease ends, so a 15-unit rise stops at about 13.1.
			if (_stateTime > 1.5f)
			{
				LevelManager.Instance.RecycleObject(this);
			}
			break;
		}
		case State.GoingToGoal:
			_scalingRate += Time.deltaTime * 0.6f;
			// Vector3.Lerp clamps the factor at 1, reached after about 1.67 s, where the position
			// equals GoalPosition and the check below passes.
			_cachedTransform.position = Vector3.Lerp(_cachedTransform.position, GoalPosition, _scalingRate);
			_cachedTransform.localScale = Vector3.Lerp(_cachedTransform.localScale, GoalFinalScale, _scalingRate);
			if (VectorsApproximatelyEqual(_cachedTransform.position, GoalPosition))
			{
				_cachedTransform.position = GoalPosition;
				// Recycling here happens only when OnRecycle is set; otherwise the object rests at
				// the goal.
				if (OnRecycle != null)
				{
					OnRecycle();
					LevelManager.Instance.RecycleObject(this);
				}
			}
			break;
		}
		// Frame-rate independent damping that closes 90% of the gap to upright each second; at 60
		// fps the factor is about 0.038 per frame.
		float damping = Mathf.Pow(0.1f, Time.deltaTime);
		TransformFreeLevelObject.rotation = Quaternion.Lerp(TransformFreeLevelObject.rotation, Quaternion.identity, 1f - damping);
	}

	private bool VectorsApproximatelyEqual(Vector3 vectorOne, Vector3 vectorTwo)
	{
		// Tolerance scales with the vector's length: near (100, 0, 0), points within 0.1 units
		// count as equal.
		return (vectorOne - vectorTwo).sqrMagnitude <= (vectorOne * 0.001f).sqrMagnitude;
	}

	private void SetState(State newState)
	{
		_state = newState;
		_stateTime = 0f;
		OnStateChange(_state);
	}

	private static void SetLayerRecursively(GameObject go, int layerNumber)
	{
		if (go == null)
		{
			return;
		}
		// includeInactive makes hidden children change layer too.
		Transform[] componentsInChildren = go.GetComponentsInChildren<Transform>(includeInactive: true);
		foreach (Transform transform in componentsInChildren)
		{
			transform.gameObject.layer = layerNumber;
		}
	}

	private void OnStateChange(State newState)
	{
		switch (newState)
		{
		case State.Lifting:
			_scalingRate = 0f;
			SetLayerRecursively(_cachedGameObject, _uitempLayer);
			break;
		case State.MovingToMiddle:
		{
			Vector3 position = new Vector3((float)Screen.width / 2f, (float)Screen.height / 2f, 0f);
			position = LevelManager.Instance.GameCamera.ScreenToWorldPoint(position);
			_freeingMovementStart = _cachedTransform.position;
			// The target is the screen centre in game-camera world space, jittered by up to 0.8 in
			// x and y, at the current z.
			_freeingMovementEnd = new Vector3(position.x + Random.Range(-0.8f, 0.8f), position.y + Random.Range(-0.8f, 0.8f), _cachedTransform.position.z);
			break;
		}
		case State.GoingUp:
			_freeingMovementStart = _cachedTransform.position;
			_freeingMovementEnd = _freeingMovementStart + new Vector3(0f, 15f, 0f);
			break;
		case State.GoingToGoal:
			_scalingRate = 0f;
			break;
		case State.Idle:
			break;
		}
	}

	private Vector3 GetProgress(Vector3 startValue, Vector3 endValue, float duration, float timeSinceStarted)
	{
		return new Vector3(GetProgress(startValue.x, endValue.x, duration, timeSinceStarted), GetProgress(startValue.y, endValue.y, duration, timeSinceStarted), GetProgress(startValue.z, endValue.z, duration, timeSinceStarted));
	}

	/// <summary>
	/// Quadratic ease-in-out that accelerates in the first half and decelerates in the second. For
	/// start 0, end 15 and duration 2, t 0.5 gives 1.875, t 1 gives 7.5 and t 1.5 gives 13.125.
	/// </summary>
	protected float GetProgress(float startValue, float endValue, float duration, float timeSinceStarted)
	{
		float delta = endValue - startValue;
		timeSinceStarted /= duration / 2f;
		if (timeSinceStarted < 1f)
		{
			return delta / 2f * timeSinceStarted * timeSinceStarted + startValue;
		}
		timeSinceStarted -= 1f;
		return (0f - delta) / 2f * (timeSinceStarted * (timeSinceStarted - 2f) - 1f) + startValue;
	}
}
