/*
 * Drives UI animations through a state machine: Hidden, EasingIn, Shown, EasingOut and back to
 * Hidden, or Looping. Each frame Update waits out any delay, picks the next state, then advances a
 * progress value that rises toward 1 while easing in and falls to 0 while easing out. The value is
 * handed to every component in Animations, and they offset the position, scale and text values
 * captured in Start. Delegates can force showing or hiding, and callbacks fire when Shown,
 * EasingOut or Hidden is entered.
 */
using UnityEngine;
using System;

public class UIAnimator : MonoBehaviour
{
	public enum States
	{
		Hidden,
		EasingIn,
		Shown,
		EasingOut,
		Looping
	}
	
	/// <summary>
	/// While this returns true, Update leaves Hidden, UpdateState starts easing in, and Shown is
	/// kept past StayTime.
	/// </summary>
	public Func<bool> MustStayShownDelegate { get; set; }
	
	/// <summary>
	/// When this returns true, any state other than Hidden and EasingOut eases out, unless
	/// MustStayShownDelegate is also true, since that check runs first.
	/// </summary>
	public Func<bool> MustStayHiddenDelegate { get; set; }
	
    public Action OnShown { get; set; }

	public Action  OnEasingOut { get; set; }

    public Action OnHidden { get; set; }
	
    [Tooltip ("Speed of the ease-in animation")]
    public float EaseInSpeed = 1.0f;

    [Tooltip ("Speed of the ease-out animation")]
	public float  EaseOutSpeed = 1.0f;
	
    [Tooltip ("Speed of the loop animation")]
    public float LoopSpeed = 1.0f;
	
    [Tooltip("Time spend shown, without any animation, before easing out")]
    public float StayTime = 2.0f;

    [Tooltip ("If null, will use the game object this script is on.")]
    public GameObject Target = null;

    [Tooltip ("Add a component where the name ends with UIAnimation, then drag that component in this list.")]
    public BaseUIAnimation [] Animations = null;

    [Tooltip ("If the animation is looping, it will never stay at the hidden state.")]	
    public bool Loop = false;

    [Tooltip ("If non-zero, will take some time to ramp up.")]
    public float Acceleration = 0.0f;

    [Tooltip ("If checked, will not take StayTime into account, and will always stay (unless asked to EaseOut programmatically).")]
	public bool AlwaysStay = false;
	
    [Tooltip ("Delay for the animation.")]
	public float AnimationDelay = 0.0f;

    [Tooltip ("Starts the animation when enabled.")]
	public bool PlayOnEnable = false;
	
	private States _currentState = States.Hidden;
	public States CurrentState { get { return _currentState; } }
	private float _elapsedTimeInState = 0.0f;
	/// <summary>
	/// Progress passed to the animations. It is snapped to exactly 1 on Shown and 0 on Hidden, and
	/// grows without limit while Looping.
	/// </summary>
	private float _elapsedTimeForAnimation = 0.0f;
	
	/// <summary>
	/// Speed multiplier from 0 to 1 that rises by Acceleration per second, so animations ramp up
	/// instead of starting at full speed.
	/// </summary>
	private float _currentDeltaRatio = 0.0f;
	
	private Vector3 _originalLocalPosition;
	public Vector3 OriginalLocalPosition { get { return _originalLocalPosition; } }

	private Vector3 _originalLocalScale;
	public Vector3 OriginalLocalScale { get { return _originalLocalScale; } }

	private float _originalTextWavingScale;
	public float OriginalTextWavingScale { get { return _originalTextWavingScale; } }
	
	private Transform _cachedTransform = null;
	public Transform CachedTransform { get { return _cachedTransform; } }
	
	private tk2dBaseSprite[] _cachedSprites = null;
	public tk2dBaseSprite [] CachedSprites
	{
		get
		{
			if (_cachedSprites != null)
			{
				return _cachedSprites;
			}
			
			// Resolved once from Target on first access, so Awake must have set Target already;
			// later children are not picked up.
			_cachedSprites = Target.GetComponentsInChildren<tk2dBaseSprite>();
			
			if (_cachedSprites == null)
			{
				_cachedSprites = new tk2dBaseSprite[0];
			}
			
			return _cachedSprites;
		}
	}

	private tk2dTextMesh[] _cachedTextMesh = null;
	public tk2dTextMesh [] CachedTextMeshes
	{
		get
		{
			if (_cachedTextMesh != null)
			{
				return _cachedTextMesh;
			}
			
			_cachedTextMesh = Target.GetComponentsInChildren<tk2dTextMesh>();
			
			if (_cachedTextMesh == null)
			{
				_cachedTextMesh = new tk2dTextMesh[0];
			}
			
			return _cachedTextMesh;
		}
	}

	private MeshFilter _cachedMeshFilter = null;
	/// <summary>
	/// A separate flag is needed because GetComponent may return null, and a null field could not
	/// tell "not looked up" from "none found".
	/// </summary>
	private bool _cachedMeshFilterWorkDone = false;
	public MeshFilter CachedMeshFilter
	{
		get
		{
			if (_cachedMeshFilterWorkDone)
			{
				return _cachedMeshFilter;
			}
			
			_cachedMeshFilter = Target.GetComponent<MeshFilter>();
			
			_cachedMeshFilterWorkDone = true;
			
			return _cachedMeshFilter;
		}
	}
	
	private void Awake()
	{
		if (Target == null)
		{
			Target = gameObject;
		}
		
		_cachedTransform = Target.transform;
	}
	
	/// <summary>
	/// Resets each animation, optionally starts easing in, and restarts the delay and the progress,
	/// so every enable plays from the beginning.
	/// </summary>
	private void OnEnable()
	{
		if (Animations != null && Animations.Length > 0)
		{
			for (int i = 0; i < Animations.Length; i++)
			{
				Animations[i].Reset();
			}
		}
		
		if (PlayOnEnable)
		{
			EaseIn();
		}
		
		if (Acceleration == 0.0f)
		{
			_currentDeltaRatio = 1.0f;
		}
		else
		{
			_currentDeltaRatio = 0.0f;
		}

		_delayLeft = AnimationDelay;

		_elapsedTimeForAnimation = float.MinValue;
		_elapsedTimeForAnimation = 0.0f;
	}
	
	private void Start()
	{
		// Captures the pose before applying time 0, because the animations offset these captured
		// values. _oldElapsedTimeForAnimation starts at float.MinValue, so this first
		// UpdateAnimations call is not skipped.
		UpdateOriginalValues();
		
		_elapsedTimeForAnimation = float.MinValue;
		_elapsedTimeForAnimation = 0.0f;
		
		UpdateAnimations();
	}

	float _delayLeft = 0.0f;
	
	private void Update()
	{
		// Uses unscaled time, so a zero timeScale does not freeze the UI, and clamps it to
		// maximumDeltaTime to avoid jumps after a stall.
		float deltaTime = Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);

		if (_delayLeft > 0.0f)
		{
			_delayLeft -= deltaTime;
			return;
		}
		
		_elapsedTimeInState += deltaTime;
		
		// Loop only switches from a state other than Hidden, so a looping animator still needs
		// EaseIn or PlayOnEnable to start.
		if (_currentState == States.Hidden)
		{
			if (MustStayShownDelegate == null || !MustStayShownDelegate())
			{
				// Nothing to do, everything is 100% static;
				return;
			}
		}
		
		UpdateState();
		UpdateAnimationTime();
		UpdateAnimations();
	}
	
	private void UpdateAnimationTime()
	{
		float deltaTime = Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);

		// With EaseInSpeed 2 at about 60 fps and a ratio of 1, each frame adds about 0.033, so
		// progress reaches 1 in about 0.5 s. It may overshoot 1 slightly until Shown snaps it.
		if (_currentState == States.EasingIn && _elapsedTimeForAnimation < 1.0f)
		{
			_elapsedTimeForAnimation += deltaTime * EaseInSpeed * _currentDeltaRatio;
		}
		else if (_currentState == States.EasingOut && _elapsedTimeForAnimation > 0.0f)
		{
			_elapsedTimeForAnimation -= deltaTime * EaseOutSpeed * _currentDeltaRatio;
		}
		else if (_currentState == States.Looping)
		{
			_elapsedTimeForAnimation += deltaTime * _currentDeltaRatio * LoopSpeed;
		}
		
		// The ratio grows after it is used, so with a non-zero Acceleration the first frame adds
		// nothing. For example, Acceleration 4 reaches full speed after 0.25 s.
		_currentDeltaRatio = Mathf.Min(1.0f, _currentDeltaRatio + Acceleration * deltaTime);
	}
	
	private void UpdateState()
	{
		if (Loop && _currentState != States.Hidden && _currentState != States.Looping)
		{
			SetState(States.Looping);
			return;
		}
		
		// The order of these checks sets their priority: forced show, then forced hide, then the
		// natural transitions.
		if (_currentState != States.Shown && _currentState != States.EasingIn && MustStayShownDelegate != null && MustStayShownDelegate())
		{
			SetState(States.EasingIn);
		}
		else if (_currentState != States.Hidden && _currentState != States.EasingOut && MustStayHiddenDelegate != null && MustStayHiddenDelegate())
		{
			SetState(States.EasingOut);
		}
		else if (_currentState == States.EasingIn && _elapsedTimeForAnimation >= 1.0f)
		{
			SetState(States.Shown);
		}
		else if (_currentState == States.Shown && _elapsedTimeInState > StayTime && !AlwaysStay && (MustStayShownDelegate == null || !MustStayShownDelegate()))
		{
			SetState(States.EasingOut);
		}
		else if (_currentState == States.EasingOut && _elapsedTimeForAnimation <= 0.0f)
		{
			SetState(States.Hidden);
		}
	}
	
	private float _oldElapsedTimeForAnimation = float.MinValue;
	
	private void UpdateAnimations()
	{
		// Skips frames where the progress has not changed, such as while Shown or Hidden, so the
		// transforms are not rewritten needlessly.
		if (_oldElapsedTimeForAnimation == _elapsedTimeForAnimation)
		{
			return;
		}

		float newAnimationTime = _elapsedTimeForAnimation;
		
		if (newAnimationTime < 0.0f)
		{
			newAnimationTime = 0.0f;
		}
		
		if (Animations != null && Animations.Length > 0)
		{
			for (int i = 0; i < Animations.Length; i++)
			{
				Animations[i].UpdateAnimation(this, newAnimationTime);
			}
		}

		_oldElapsedTimeForAnimation = _elapsedTimeForAnimation;
	}
	
	/// <summary>
	/// Call this after moving or scaling the target from outside; otherwise the animations keep
	/// offsetting the old pose.
	/// </summary>
	public void UpdateOriginalValues()
	{
		_originalLocalPosition = CachedTransform.localPosition;
		_originalLocalScale = CachedTransform.localScale;
		
		if (CachedTextMeshes != null && CachedTextMeshes.Length > 0)
		{
			_originalTextWavingScale = CachedTextMeshes[0].WavingScale;
		}
	}
	
	public void SetOriginalLocalScale(Vector3 scale)
	{
		_originalLocalScale = scale;
	}
	
	private void SetState(States newState)
	{
		// The time in state is reset even when the same state is set again, which restarts
		// StayTime.
		_elapsedTimeInState = 0;
		_currentState = newState;
		
		OnStateChange(newState);
	}
	
	/// <summary>
	/// EasingIn, EasingOut and Looping keep the current progress, so reversing mid-ease continues
	/// from where it was.
	/// </summary>
	private void OnStateChange(States newState)
	{
		if (newState == States.Hidden)
		{
			_elapsedTimeForAnimation = 0;

			if (OnHidden != null)
				OnHidden();
		}
		else if (newState == States.Shown)
		{
			_elapsedTimeForAnimation = 1;
			
			if (OnShown != null)
				OnShown();
		}
		else if (newState == States.EasingOut)
		{
			if (OnEasingOut != null)
				OnEasingOut();
		}
	}
	
	public void EaseIn()
	{
		SetState(States.EasingIn);
	}
	
	public void EaseOut()
	{
		SetState(States.EasingOut);
	}
}
