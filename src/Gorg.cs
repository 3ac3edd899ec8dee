/*
 * Gorg is a damageable boss ship driven by a state machine in Update. It may fly in from a start
 * point, then cycles through a fixed list of positions. After HitsBeforeMove hits, every Gorg in
 * the level moves on together: it grows in MovingStart, glides in Moving, then shrinks in
 * MovingEnd and smashes nearby Boovs on landing. After HitsBeforeReshuffle hits it requests a
 * board reshuffle and flashes its HP bar material. Damage shakes it and picks a visual tier from
 * GorgDamageStates, and below a HP threshold its glow flickers. Death plays an animation and
 * effects, registers an obstacle match and reports an achievement and an analytics event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(Damageable))]
public class Gorg : LevelObject
{

    /// <summary>
    /// One visual damage tier; UpdateVisual indexes the list by lost HP, so the first entry is full
    /// health and the last is no health.
    /// </summary>
    [System.Serializable]
    public class GorgDamageState
    {
        public string HPBarSpriteName;
        public string HitEffectName;
        public int HolesCount;
        public GameObject LineEffect;
        public Color LowerBodyColor = new Color(1f, 1f, 1f, 1f);
    }

    protected tk2dClippedSprite _hpBarSprite;
    private Vector3 _cachedFlyInFromPosition;
    private Animator _cachedAnimator;
    private Renderer _cachedHPBarRenderer;
    private List<Vector3> _cachedPositionSequences;
    private int _positionIndex;
    private Vector3 _movingToPosition;
    private float _rate;
    private bool _needToMoveToNextPosition;
    /// <summary>
    /// Counted only while in Normal; GoToNextPosition clears it.
    /// </summary>
    private int _hitsSinceLastMove;
    /// <summary>
    /// Cleared on every Gorg at once when any of them triggers a reshuffle.
    /// </summary>
    private int _hitsSinceLastReshuffle;
    private States _currentState;
    private bool _smashActivated = false;
    private bool _needToFlyIn = false;
    private float _currentFlyInDelayTimer = 0;
    private bool _needToFlyOut = false;
    private Vector3 _hitShakingOriginalPosition;
    private float _hitShakingIntensity;
    private bool _hasPlayedMoveSound = false;
    private GameObject _lineSystem;

    public List<GorgDamageState> GorgDamageStates = new List<GorgDamageState>();
    public int HitsBeforeMove = 1;
    public float DefaultMovingSpeed = 1f;
    public float FlyInSpeed = 0.5f;
    public Vector3 MaxScaling = new Vector3(1.5f, 1.5f, 1.5f);
    public Vector3 MaxScalingOnFlyOff = new Vector3(1.15f, 1.15f, 1.15f);
    public float SmashIntensity = 0.3f;
    public float SmashDecay = 0.01f;
    public float HitShakingIntensity = 0.3f;
    public float HitShakingDecay = 0.01f;
	/// <summary>
	/// Fraction of remaining HP below which the glow starts to flicker.
	/// </summary>
	public float PowerFailureHpStart = 0.5f;
    public float PowerFailureSpeed = 1.5f;
    public float PowerFailureFrequency = 0.1f;
    public float PowerFailureIntensity = 0.75f;
	public float GlowSpeed = 4f;
	public float GlowIntensity = 0.5f;
	private float _movingSpeed = 1f;

    public Transform FlyInFromPosition;
    public List<Transform> PositionSequence;
    public GameObject Body;
    public List<GameObject> Holes;
    public tk2dSprite LowerBodySprite;
    public GameObject HPBarUI;
    public int HitsBeforeReshuffle;
    public float FlyInDelay;
	/// <summary>
	/// 1 means no flicker; lower values dim the glow and pull alpha toward the flicker level.
	/// </summary>
	private float _powerFailureRatio = 1f;
	private float _powerFailureRatioGoal = 1f;
    private string _hitEffectName = "FX_GorgHit_Green";

    public enum States
    {
        FlyIn,
        Normal,
        Shaking,
        MovingStart,
        Moving,
        MovingEnd,
        FlyOutStart,
        FlyOutMoving
    }

    #region Unity events

    protected override void Awake()
    {
        base.Awake();

        IsRecyclable = false;

        _cachedAnimator = Body.GetComponent<Animator>();
        _hpBarSprite = HPBarUI.GetComponent<tk2dClippedSprite>();
        
        _cachedPositionSequences = new List<Vector3>();
        
        _cachedHPBarRenderer = HPBarUI.GetComponent<Renderer>();

        _cachedDamageable.OnDamaged += OnDamaged;
        _cachedDamageable.OnDestruction += OnDeath;

        if (FlyInFromPosition != null)
        {
            // Hidden so the body is not seen at its placed spot before Start moves it to the
            // fly-in point.
            Body.SetActive(false);
        }

        _currentState = States.Normal;
        UpdateVisual();
    }

    public override bool IsStable
    {
        get
        {
            // Stable when no damage is being processed and the Gorg is either alive or its death
            // animation has reached its end (normalizedTime 1).
            return _damageProcessCount == 0 && (_cachedDamageable.HP > 0 || _cachedAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
        }
    }

    protected void Start()
    {
        Body.SetActive(true);

        if (FlyInFromPosition != null)
        {
            _cachedFlyInFromPosition = FlyInFromPosition.position;
            _needToFlyIn = true;
        }

        // Without a sequence the current position is the only entry, so the move check in Normal
        // (Count > 1) never passes.
        if (PositionSequence.Count > 0)
        {
            for (var i = 0; i < PositionSequence.Count; ++i)
            {
                _cachedPositionSequences.Add(PositionSequence[i].position);
            }
        }
        else
        {
            _cachedPositionSequences.Add(_cachedTransform.position);
        }

        // Flying in starts at the fly-in point, targets the first sequence position and uses
        // FlyInSpeed until GoToNextPosition restores DefaultMovingSpeed.
        if (_needToFlyIn)
        {
            _cachedTransform.position = _cachedFlyInFromPosition;
            _movingToPosition = _cachedPositionSequences[0];
            _movingSpeed = FlyInSpeed;
            _currentState = States.FlyIn;
        }
        else
        {
            _cachedTransform.position = _cachedPositionSequences[0];
            _movingSpeed = DefaultMovingSpeed;
        }
    }

    protected void Update()
    {
		// The flicker ratio scales the glow, so a dimmed ratio also weakens the pulse.
		var glowAmount = 1f * _powerFailureRatio * (Mathf.Sin(Time.time * GlowSpeed) + 1f) / 2f;
		var alpha = 1f - glowAmount * GlowIntensity;
		
		if (_cachedDamageable.RemainingHPRatio < PowerFailureHpStart && Random.value < PowerFailureFrequency)
		{
			// Sets a floor on the random goal; with PowerFailureHpStart 0.5, RemainingHPRatio 0.25
			// and intensity 0.75 the floor is 1 - 0.5 * 0.75 = 0.625, so more damage allows deeper
			// dips.
			_powerFailureRatioGoal = Random.Range(1f - (1f - _cachedDamageable.RemainingHPRatio / PowerFailureHpStart) * PowerFailureIntensity, 1f);
		}
		
		if (_powerFailureRatio > _powerFailureRatioGoal)
		{
			// Moves toward the goal at PowerFailureSpeed per second and clamps, so the ratio never
			// overshoots the goal.
			_powerFailureRatio = Mathf.Max(_powerFailureRatioGoal, _powerFailureRatio - Time.deltaTime * PowerFailureSpeed);
		}
		else if (_powerFailureRatio < _powerFailureRatioGoal)
		{
			_powerFailureRatio = Mathf.Min(_powerFailureRatioGoal, _powerFailureRatio + Time.deltaTime * PowerFailureSpeed);
		}
		
		if (_powerFailureRatio < 1f)
		{
			// Blends by remaining HP: at 25% HP, alpha is 0.25 of the glow value plus 0.75 of the
			// flicker ratio.
			alpha = _cachedDamageable.RemainingHPRatio * alpha + (1f - _cachedDamageable.RemainingHPRatio) * _powerFailureRatio;
		}
		
		LowerBodySprite.color = new Color(LowerBodySprite.color.r, LowerBodySprite.color.g, LowerBodySprite.color.b, alpha);
		
		_hpBarSprite.color = new Color(_hpBarSprite.color.r, _hpBarSprite.color.g, _hpBarSprite.color.b, alpha);
	
		
        switch (_currentState)
        {
            // Holds the enlarged scale for FlyInDelay seconds, then goes straight to Moving and
            // skips MovingStart; MovingEnd later shrinks it back to 1.
            case States.FlyIn:
                _cachedTransform.localScale = MaxScaling;

                if (_currentFlyInDelayTimer < FlyInDelay)
                {
                    _currentFlyInDelayTimer += Time.deltaTime;
                }
                else
                {
                    SetState(States.Moving);
                }
                break;

            case States.Normal:
                if (HitsBeforeMove > 0 && _cachedPositionSequences.Count > 1 && _cachedDamageable.HP > 0)
                {
                    // Setting the flag on every Gorg makes all of them move together; each one
                    // then calls GoToNextPosition in its own next Normal update, and the return
                    // skips the reshuffle check for that frame.
                    if (_needToMoveToNextPosition)
                    {
                        GoToNextPosition();
                        return;
                    }
                    else if (_hitsSinceLastMove >= HitsBeforeMove)
                    {
                        for (var i = 0; i < LevelManager.Instance.Objects.Count; ++i)
                        {
                            if (LevelManager.Instance.Objects[i] is Gorg)
                            {
                                (LevelManager.Instance.Objects[i] as Gorg)._needToMoveToNextPosition = true;
                            }
                        }
                    }
                }

                if (!_needToMoveToNextPosition && HitsBeforeReshuffle > 0 && _cachedDamageable.HP > 0)
                {
                    // Clearing the counter on all Gorgs first ensures only one reshuffle request;
                    // OnReshuffle unsubscribes itself after the reshuffle fires.
                    if (_hitsSinceLastReshuffle >= HitsBeforeReshuffle)
                    {
                        for (var i = 0; i < LevelManager.Instance.Objects.Count; ++i)
                        {
                            if (LevelManager.Instance.Objects[i] is Gorg)
                            {
                                (LevelManager.Instance.Objects[i] as Gorg)._hitsSinceLastReshuffle = 0;
                            }
                        }
                        LevelManager.Instance.OnReshuffle += OnReshuffle;
                        LevelManager.Instance.RequestReshuffle();
                    }
                }
                break;

            case States.Shaking:
                // Decays per frame, not per second: intensity 0.3 with decay 0.01 shakes for about
                // 30 frames.
                if (_hitShakingIntensity > 0)
                {
                    _cachedTransform.position = _hitShakingOriginalPosition + Random.insideUnitSphere * _hitShakingIntensity;
                    _hitShakingIntensity -= HitShakingDecay;
                }
                else
                {
                    _cachedTransform.position = _hitShakingOriginalPosition;
                    SetState(States.Normal);
                }
                break;

            case States.MovingStart:
                // SetState resets _rate to 0, so each phase lasts at most 1/_movingSpeed seconds.
                _rate += Time.deltaTime * _movingSpeed;

                _cachedTransform.localScale = Vector3.Lerp(_cachedTransform.localScale, MaxScaling, _rate);

                if (_cachedTransform.localScale == MaxScaling || _rate >= 1f)
                {
                    SetState(States.Moving);
                }
                break;

            case States.Moving:
                // Skipped while time is paused, so neither the sound nor the glide starts until
                // time runs.
                if (Time.deltaTime > 0)
                {
                    if (!_hasPlayedMoveSound)
                    {
                        AudioController.Play("sfx_gorg_move");
                        _hasPlayedMoveSound = true;
                    }

                    _rate += Time.deltaTime * _movingSpeed;
                    // Lerping from the current position with a growing factor gives an ease-out
                    // that ends on target once _rate reaches 1.
                    _cachedTransform.position = Vector3.Lerp(_cachedTransform.position, _movingToPosition, _rate);
                    if (_cachedTransform.position == _movingToPosition || _rate >= 1f)
                    {
                        SetState(States.MovingEnd);
                    }
                }
                break;

            case States.MovingEnd:
                _rate += Time.deltaTime * _movingSpeed;
                // exp(4r) - 1 passes 1 near r ≈ 0.17, and Vector3.Lerp clamps its factor, so the
                // scale reaches 1 quickly; the smash window closes at r 0.15.
                _cachedTransform.localScale = Vector3.Lerp(_cachedTransform.localScale, Vector3.one, Mathf.Exp(4 * _rate) - 1);
                if (_smashActivated && _rate >= 0.15f)
                {
                    _smashActivated = false;
                }

                if (_cachedTransform.localScale == Vector3.one || _rate >= 1f)
                {
                    SetState(States.Normal);
                }
                break;
        }

    }

    #endregion



    #region Private methods

    protected void OnReshuffle()
    {
        LevelManager.Instance.OnReshuffle -= OnReshuffle;
        StartCoroutine(CoroutineReshuffle());
    }

    /// <summary>
    /// Ramps the shared HP bar material's _Intensity from 0 to 1 over about one second, then back
    /// to 0; starting at -deltaTime makes the first frame write 0.
    /// </summary>
    protected IEnumerator CoroutineReshuffle()
    {
        var material = _cachedHPBarRenderer.sharedMaterial;

        float elapsedTime = -Time.deltaTime;
        while (elapsedTime < 1.0f)
        {
            elapsedTime += Time.deltaTime;
            material.SetFloat("_Intensity", elapsedTime);
            yield return null;
        }

        material.SetFloat("_Intensity", 1.0f);
        yield return null;

        elapsedTime = -Time.deltaTime;
        while (elapsedTime < 1.0f)
        {
            elapsedTime += Time.deltaTime;
            material.SetFloat("_Intensity", Mathf.Lerp(1.0f, 0.0f, elapsedTime));
            yield return null;
        }
    }

    protected virtual void OnStateChange(States oldState, States newState)
    {
        // Leaving MovingEnd means the ship has landed, so a living Gorg shakes the camera.
        switch (oldState)
        {
            case States.MovingEnd:
                if (_cachedDamageable.HP > 0)
                {
                    AudioController.Play("sfx_gorg_shake");
                    GameCamera.Instance.Shake(SmashIntensity, SmashDecay);
                }
                break;
        }

        switch (newState)
        {
            case States.Normal:
                _cachedRigidBody.gravityScale = 1.0f;
                break;

            case States.Shaking:
                _hitShakingOriginalPosition = _cachedTransform.position;
                _hitShakingIntensity = HitShakingIntensity;
                break;

            case States.MovingStart:
                // While moving, the collider is off and gravity is zero, so physics neither pushes
                // nor pulls the ship; Moving also disables damage.
                _cachedCollider2D.enabled = _cachedRigidBody.isKinematic = false;
                _cachedRigidBody.gravityScale = 0f;
                break;

            case States.Moving:
                _hasPlayedMoveSound = false;
                _cachedDamageable.enabled = false;
                break;

            case States.MovingEnd:
                // On landing the body turns kinematic, can take damage again and opens the smash
                // window checked in OnCollisionEnter2D.
                _cachedRigidBody.isKinematic = _cachedDamageable.enabled = _smashActivated = true;
                if (_cachedDamageable.HP > 0)
                {
                    _cachedCollider2D.enabled = true;

                    var bombFx = FXHelper.Instance.GetOrCreateEffect("Bomb", false);
                    FXHelper.Instance.PlayInstantEffect(bombFx, _cachedTransform.position + new Vector3(0, 0, 20), bombFx.CachedTransform.rotation, null);

                    for (var i = 0; i < LevelManager.Instance.Objects.Count; ++i)
                    {
                        var boov = LevelManager.Instance.Objects[i] as Boov;
                        if (boov != null)
                        {
                            var distance = (Vector2)(boov.CachedTransform.position - _cachedTransform.position);
                            // power * distance equals the unit direction times SmashIntensity *
                            // 30, so each Boov gets the same push (9 with SmashIntensity 0.3) away
                            // from the ship, whatever its distance.
                            var power = 1f / distance.magnitude * SmashIntensity * 30f;
                            if (!boov.IsObstacle() && !boov.CachedRigidBody.isKinematic)
                            {
                                boov.CachedRigidBody.velocity += power * distance;
                            }
                        }
                    }
                }
                break;
        }

        _rate = 0f;

        UpdateVisual();
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // During the smash window a touched Boov is removed and a new one is spawned; a Bomb is
        // foomped first.
        if (_currentState == States.MovingEnd && _smashActivated)
        {
            var boov = collision.gameObject.GetComponent<LevelObject>();
            if (boov is Boov)
            {
                if (boov is Bomb)
                {
                    (boov as Bomb).BombFoomped();
                }
                (boov as Boov).EffectStop(string.Empty, true);
                LevelManager.Instance.RecycleObject(boov);
                LevelManager.Instance.SpawnBoov(false);
            }
        }
    }

    protected void OnDamaged(Damageable.DamageContext context, int oldHP, int newHP)
    {
        UpdateVisual();

        // Side-match damage skips the hit effect but still counts toward moving and reshuffling
        // below.
        if (context.DamageType != Damageable.DamageTypes.SideMatch)
        {
            Hit();
        }

        // Hits landing while shaking or moving lower HP but do not count toward a move or
        // reshuffle.
        if (_currentState == States.Normal)
        {
            ++_hitsSinceLastMove;
            ++_hitsSinceLastReshuffle;
            SetState(States.Shaking);
        }
    }

    public void OnAttackByBoov()
    {
        Hit();
    }

    protected void Hit()
    {
        AudioController.Play("sfx_impact_metal");
        if (CachedDamageable.HP > 0)
        {
            var hitFx = FXHelper.Instance.GetOrCreateEffect(_hitEffectName, false);
            FXHelper.Instance.PlayInstantEffect(hitFx, _cachedTransform.position - new Vector3(0f, 0f, 10f), hitFx.CachedTransform.rotation, null);
        }
        // Restarts the shake at full strength; only the Shaking state reads this value.
        _hitShakingIntensity = HitShakingIntensity;
    }

    private void GoToNextPosition()
    {
        _hitsSinceLastMove = 0;
        _needToMoveToNextPosition = false;
        // Wraps to index 0 after the last position.
        _positionIndex = (++_positionIndex) % _cachedPositionSequences.Count;
        _movingToPosition = _cachedPositionSequences[_positionIndex];
        _movingSpeed = DefaultMovingSpeed;
        SetState(States.MovingStart);
    }

    protected IEnumerator CoroutinePlayDeathMoveSound()
    {
        AudioController.Play("sfx_gorg_destroy");
        yield return new WaitForSeconds(1.5f);
        AudioController.Play("sfx_gorg_move");
    }

    protected void OnDeath(Damageable.DamageContext context)
    {
        _cachedAnimator.SetBool("Defeated", true);
        HPBarUI.SetActive(false);

        _cachedCollider2D.enabled = false;

        LevelManager.Instance.RegisterObstacleMatch(GetType().ToString());

        StartCoroutine(CoroutinePlayDeathMoveSound());

        var defeatedFx = FXHelper.Instance.GetOrCreateEffect("GorgDefeated", false);
        FXHelper.Instance.PlayInstantEffect(defeatedFx, _cachedTransform.position - new Vector3(0f, 0f, 10f), defeatedFx.CachedTransform.rotation, null);
        defeatedFx.CachedTransform.parent = Body.transform;

        GamePlatformServicesManager.Instance.ReportAchievementCounter("Defeat the Gorg ship for the first time", 1);
        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("22_beat_the_gorg_ship"));
    }

    protected void UpdateVisual()
    {
        // With 4 tiers and half HP left, floor(0.5 * 3) = 1; full HP gives 0 and zero HP gives the
        // last index.
        var damageStateIndex = Mathf.FloorToInt((1f - _cachedDamageable.RemainingHPRatio) * (GorgDamageStates.Count - 1));
        var damageState = GorgDamageStates[damageStateIndex];

        _hitEffectName = damageState.HitEffectName;
        _hpBarSprite.SetSprite(damageState.HPBarSpriteName);
        LowerBodySprite.color = damageState.LowerBodyColor;

        _lineSystem = damageState.LineEffect;

        // Hides every line effect, then shows only the current tier's.
        foreach (GameObject go in LineEffects)
        {
            go.SetActive(false);
        }
        _lineSystem.SetActive(true);

        for (var i = 0; i < Holes.Count; ++i)
        {
            Holes[i].SetActive(i < damageState.HolesCount);
        }
    }

    /// <summary>
    /// _currentState is updated before OnStateChange runs, which also resets _rate for the new
    /// phase.
    /// </summary>
    protected void SetState(States newState)
    {
        var oldState = _currentState;
        _currentState = newState;
        OnStateChange(oldState, newState);
    }

    public bool NeedToFlyIn
    {
        get
        {
            return _needToFlyIn;
        }
    }

    public bool NeedToFlyOut
    {
        get
        {
            return _needToFlyOut;
        }
    }
	
    public List<GameObject> LineEffects = new List<GameObject>();
    #endregion

}
