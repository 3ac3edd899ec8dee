/*
 * Animates a baby sprite that wobbles and blinks over the base Boov behaviour. On Foomp it swaps
 * itself for a FreeObject, which either flies into the matching goal icon on the UI or floats
 * away. Awake and Reset reseed the wobble phase and restart blinking, and Update then drives both
 * each frame.
 */
using UnityEngine;

public class BoovBaby : Boov
{
	public GameObject BabySpriteObject;
	public Transform SuckerAnchor;

	private tk2dSprite _babySprite;

	private Transform _babyTransform;

	private float _babyWobblePhase;

	private Vector3 _babyOriginalLocalPos;

	/// <summary>
	/// Counts down to the next blink while idle, then counts up through the blink frames;
	/// ResetBlinking reloads it with a fresh delay.
	/// </summary>
	private float _currentBlinkTimer;

	private float _currentBlinkSpeed;

	private bool _isBlinking;

	private readonly string[] kBlinkSprites = new string[2]
	{
		"Boov_baby_blink_01",
		"Boov_baby_blink_02"
	};

	public float BlinkMinDelay = 2f;

	public float BlinkMaxDelay = 5f;

	public float BlinkMinSpeed = 0.1f;

	public float BlinkMaxSpeed = 0.3f;

	protected override void Awake()
	{
		base.Awake();
		_babyTransform = BabySpriteObject.transform;
		_babySprite = BabySpriteObject.GetComponent<tk2dSprite>();
		_babyOriginalLocalPos = _babyTransform.localPosition;
		_babyWobblePhase = Random.Range(0f, 10f);
		ResetBlinking();
	}

	public override void Reset()
	{
		base.Reset();
		_babyWobblePhase = Random.Range(0f, 10f);
		ResetBlinking();
	}

	protected override void Update()
	{
		base.Update();
		if (!Application.isPlaying)
		{
			return;
		}
		if (BabySpriteObject.activeSelf)
		{
			_babyWobblePhase += Time.deltaTime;
			// Offsets stay within ±3 in x and ±2 in y around the stored position, plus a constant
			// 10 in z; x and y move at different rates of the phase (3 and 4).
			_babyTransform.localPosition = _babyOriginalLocalPos + new Vector3(Mathf.Cos(_babyWobblePhase * 3f + 1f) * 3f, Mathf.Cos(_babyWobblePhase * 4f + 1f) * 2f, 10f);
			_babyTransform.rotation = Quaternion.identity;
			// Rotation is reset first so the tilt is absolute, swinging between -30 and +30
			// degrees.
			_babyTransform.Rotate(new Vector3(0f, 0f, Mathf.Cos(_babyWobblePhase) * 30f));
		}
		if (_isBlinking)
		{
			if (_currentBlinkTimer >= _currentBlinkSpeed)
			{
				ResetBlinking();
				return;
			}
			// Maps elapsed blink time onto the two frames. With a speed of 0.2, a timer of 0.05
			// gives 0.5 and frame 0, and 0.15 gives 1.5 and frame 1. At 0.2 the check above
			// restarts instead, so the index stays below 2.
			int frameIndex = (int)(_currentBlinkTimer / _currentBlinkSpeed * (float)kBlinkSprites.Length);
			_babySprite.SetSprite(kBlinkSprites[frameIndex]);
			_currentBlinkTimer += Time.deltaTime;
		}
		else if (_currentBlinkTimer <= 0f)
		{
			_currentBlinkTimer = 0f;
			_isBlinking = true;
		}
		else
		{
			_currentBlinkTimer -= Time.deltaTime;
		}
	}

	protected void ResetBlinking()
	{
		_currentBlinkTimer = Random.Range(BlinkMinDelay, BlinkMaxDelay);
		_currentBlinkSpeed = Random.Range(BlinkMinSpeed, BlinkMaxSpeed);
		_isBlinking = false;
		_babySprite.SetSprite("Boov_baby");
	}

	public override void Foomp()
	{
		// Read before the baby is recycled, so the callback later uses the tutorial flag as it was
		// at release time.
		bool inTutorial = LevelManager.Instance.InTutorial;
		LevelManager.Instance.SpawnBoov(false);
		LevelManager.Instance.RecycleObject(this);
		SetHighlight(false);
		FXHelper.Instance.PlayInstantEffect("BabyBoovRelease", CachedTransform.position, CachedTransform.rotation, null);
		FreeObject freeLevelObject = LevelManager.Instance.GetOrCreateLevelObject("FreeBaby", false) as FreeObject;
		_goalui = LevelManager.Instance.GoalContainer.GetGoalUIForBoov(this);
		if ((bool)_goalui && !_goalui.IsCompleted())
		{
			Vector3 position = LevelManager.Instance.GameCamera.WorldToScreenPoint(_cachedTransform.position);
			Vector3 gameObjectStartPositionRelativeToUiCamera = LevelManager.Instance.UICamera.ScreenToWorldPoint(position);
			Vector3 iconPosition = _goalui.GetIconPosition();
			Vector3 textPosition = _goalui.CompletionTextMesh.transform.position;
			// Places the goal z halfway from the icon toward the completion text: icon z 10 and
			// text z 0 give 5.
			_goalPosition = new Vector3(iconPosition.x, iconPosition.y, iconPosition.z - (0.5f * (iconPosition - textPosition)).z);
			// With a uniform scale s under a parent of scale p, lossyScale.x is s·p, so this
			// yields 1/p and a world x scale of 1.
			_goalStartScale = _cachedTransform.localScale / _cachedTransform.lossyScale.x;
			_goalFinalScale = new Vector3(40f, 40f, 1f);
			_cachedTransform.localScale = _goalStartScale;
			freeLevelObject.CachedTransform.localScale = _goalStartScale;
			// The position goes from game-world space through screen space into UI-camera world
			// space, 100 units below the goal UI in z.
			_cachedTransform.position = new Vector3(gameObjectStartPositionRelativeToUiCamera.x, gameObjectStartPositionRelativeToUiCamera.y, _goalui.CachedTransform.position.z - 100f);
			freeLevelObject.ShouldGoToGoal = true;
			freeLevelObject.GoalPosition = _goalPosition;
			freeLevelObject.GoalStartScale = _goalStartScale;
			freeLevelObject.GoalFinalScale = _goalFinalScale;
			HomePlayerProfile.Achievements.IncrementBabiesRescued();
			// FreeObject invokes this once it reaches GoalPosition, just before recycling itself.
			freeLevelObject.OnRecycle = delegate
			{
				BoovFoomped();
				if (!inTutorial)
				{
					LevelManager.Instance.RegisterObstacleMatch(GetType().ToString());
				}
			};
		}
		// Set after the goal branch, so a goal-bound object starts from the UI-space position; the
		// inner transform copies the wobbling sprite's pose.
		freeLevelObject.CachedTransform.position = _cachedTransform.position + new Vector3(0f, 0f, -2f);
		Transform transform = BabySpriteObject.transform;
		freeLevelObject.TransformFreeLevelObject.localPosition = transform.localPosition;
		freeLevelObject.TransformFreeLevelObject.rotation = transform.rotation;
	}

	protected override void UpdateSprite()
	{
	}

	public override bool IsObstacle()
	{
		return true;
	}
}
