/*
 * Drives the in-game heads-up display: a top bar of five animated elements (score meter, goal
 * container, pause button, lives, currency), a row of powerup buttons, a power move caption and a
 * tinted background. Awake registers the singleton, collects the five top-bar animators into an
 * indexed array and fits the middle layout between two anchor points. Start binds score updates
 * from LevelManager and records the powerup panel's resting position. Public methods start
 * coroutines that move powerups along PowerupHideCurve, slide the powerup container 415 units left
 * or right, and blend the background between white and a fixed dark tint. Shared fields such as
 * _powerUpsHidden, _backgroundLerpRatio and _powerupsSlidingIsAnimating let these overlapping
 * animations see and cancel each other, and powerup colliders are switched off while the buttons
 * move.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameHUD : MonoBehaviour
{
    /// <summary>
    /// Slots in _topElementsAnimators. HideGameHUD loops over every index below
    /// kLifeContainerAnimatorIndex, so score meter, goal container and pause button must stay at 0
    /// to 2, with lives and currency at 3 and 4.
    /// </summary>
    private const int kScoreMeterAnimatorIndex = 0;
    private const int kGoalContainerAnimatorIndex = 1;
    private const int kPauseButtonAnimatorIndex = 2;
    private const int kLifeContainerAnimatorIndex = 3;
    private const int kVirtualCurrencyContainerIndex = 4;

	//----------------------------
	// Public Vars
	//----------------------------
	public ScoreMeter ScoreMeter;
    public GoalContainer GoalContainer;
    public tk2dUIItem PauseButton;
    public NewLivesBox LifeContainer;
    public VirtualCurrencyBox VirtualCurrencyContainer;
    public GameObject CarDashBottom;
    public GameObject CarDashTop;
    public SpecialMoveMeter SpecialMoveMeter;
    public tk2dCameraAnchor AnchorTopLeft;
    public tk2dCameraAnchor AnchorTopRight;
    public tk2dUILayout TopBarMiddleLayout;
    public GameObject GoalContainerAnchorPointLeft;
    public GameObject GoalContainerAnchorPointRight;
    public CharacterMoveBuyPrompt CharacterMoveBuyPrompt;
    public PowerUp[] Powerups;
    public AnimationCurve PowerupHideCurve;
    public tk2dTextMesh PowerupText;
    public tk2dTextMesh PowerMoveText;
    public GameObject Background;
    public EaseInEaseOutAnimator PowerupsAnimator;
    public GameObject PowerupsContainer;

    //----------------------------
	// Public Properties
	//----------------------------
	public TopMenuState TopElementState { get; protected set; }
    public bool PlayRestrictionSounds { get; set; }

	//----------------------------
	// Private Vars
	//----------------------------
	private bool _powerupActivated = false;
    private float _backgroundLerpRatio = 0;
    private float _backgroundLerpDuration = 0.6f;
    private bool _backgroundLerpingIn =  true;
    private Color _minBackgroundColor;
    private Color _maxBackgroundColor;
    /// <summary>
    /// Starts true, so the first ShowPowerUps or SlidePowerupsToTheRight acts, while a hide or left
    /// slide is ignored until then. Both the ease methods and the slide methods read and write this
    /// one flag.
    /// </summary>
    private bool _powerUpsHidden = true;
    private Transform _powerupsContainerTransform;
    /// <summary>
    /// True while a slide coroutine runs; the opposite slide reads it to stop the running one and
    /// continue from the container's current X.
    /// </summary>
    private bool _powerupsSlidingIsAnimating;
    private Vector3 _powerupsContainerInitialPosition;
    private EaseInEaseOutAnimator[] _topElementsAnimators;

	//----------------------------
	// Static Vars
	//----------------------------
	public static GameHUD Instance;


    //----------------------------
	// Unity Methods
	//----------------------------
    private void Awake()
    {
        Instance = this;
        TopElementState = TopMenuState.Normal;

        PlayRestrictionSounds = true;
		
		// HIDE THIS NOW (any point earlier doesn't work)
		CarDashBottom.SetActive(false);
		CarDashTop.SetActive(false);

        // The size 5 must match the five index constants above.
        _topElementsAnimators = new EaseInEaseOutAnimator[5];
        _topElementsAnimators[kScoreMeterAnimatorIndex] = ScoreMeter.GetComponent<EaseInEaseOutAnimator>();
        _topElementsAnimators[kGoalContainerAnimatorIndex] = GoalContainer.GetComponent<EaseInEaseOutAnimator>();
        _topElementsAnimators[kPauseButtonAnimatorIndex] = PauseButton.GetComponent<EaseInEaseOutAnimator>();
        _topElementsAnimators[kLifeContainerAnimatorIndex] = LifeContainer.GetComponent<EaseInEaseOutAnimator>();
        _topElementsAnimators[kVirtualCurrencyContainerIndex] = VirtualCurrencyContainer.GetComponent<EaseInEaseOutAnimator>();

        _minBackgroundColor = Color.white;
        // Full powerup tint. Update and the two background coroutines blend between this and white
        // or _minBackgroundColor.
        _maxBackgroundColor = new Color(0.0353f, 0.1059f, 0.1843f, 1);

        _powerupsContainerTransform = PowerupsContainer.transform;

        // Runs after FixTopMenuWidth so the goal container's animator records the position and
        // scale produced by the new layout bounds.
        FixTopMenuWidth();
        _topElementsAnimators[kGoalContainerAnimatorIndex].UpdateOriginalPositionAndScale();

        // Special moves meter should start hidden, until characters are used and purchased
        SpecialMoveMeter.ForceHidden = true;
    }

    private void Update()
    {
        // Pulses the background while a powerup is active. Each leg advances the ratio by
        // deltaTime / 0.6, so it lasts about 0.6 s. Color.Lerp clamps its t, so the frame that
        // overshoots 1 still lands exactly on the end colour.
        if (_powerupActivated)
        {
            if (_backgroundLerpRatio < 1)
            {
                _backgroundLerpRatio += Time.deltaTime / _backgroundLerpDuration;
                Color lerpedColor;
                if (_backgroundLerpingIn)
                {
                    lerpedColor = Color.Lerp(_minBackgroundColor, _maxBackgroundColor, _backgroundLerpRatio);
                }
                else
                {
                    lerpedColor = Color.Lerp(_maxBackgroundColor, _minBackgroundColor, _backgroundLerpRatio);
                }

                // The same colour goes to the background and to every renderer in
                // LevelManager.Instance.ItemsToFadeOutWithBackground, so they tint together.
                Background.renderer.material.SetColor("_Color", lerpedColor);

                for (int i = 0; i < LevelManager.Instance.ItemsToFadeOutWithBackground.Count; i++)
                {
                    LevelManager.Instance.ItemsToFadeOutWithBackground[i].material.SetColor("_Color", lerpedColor);
                }
            }

            // A separate check rather than an else, so the leg resets in the same frame the ratio
            // reaches 1. _minBackgroundColor becomes halfway between white and the tint and the
            // direction flips. After the first white-to-tint leg, the pulse therefore runs tint,
            // half, tint, half instead of returning to white.
            if (_backgroundLerpRatio >= 1)
            {
                _minBackgroundColor = Color.Lerp(Color.white, _maxBackgroundColor, .5f);
                _backgroundLerpingIn = !_backgroundLerpingIn;
                _backgroundLerpRatio = 0;
            }
        }
    }

	private void Start()
    {
        ScoreMeter.Init(LevelManager.Instance.Level);
        // Keeps ScoreMeter.Score in step with the level score through OnScoreChanged.
        LevelManager.Instance.OnScoreChanged += OnScoreChanged;

        GoalContainer.Level = LevelManager.Instance.Level;

        // The saved rest position keeps the current local X and Z and adds the animator's OffsetY
        // to Y. Both slide coroutines use it as the right-hand end, with the left end 415 units to
        // its left.
        float panelInitialY = _powerupsContainerTransform.localPosition.y + PowerupsContainer.GetComponent<EaseInEaseOutAnimator>().OffsetY;

        _powerupsContainerInitialPosition =  new Vector3(_powerupsContainerTransform.localPosition.x,
                                                         panelInitialY,
                                                         _powerupsContainerTransform.localPosition.z);
    }

    /// <summary>
    /// Forces both top anchors to update so the anchor points read current world positions. It then
    /// stretches TopBarMiddleLayout between the two goal anchor points at the layout's own Y, and
    /// uses their horizontal gap as the goal container's maximum width. Example: anchor points at x
    /// = -3 and x = 2 give a ContainerMaxWidth of 5.
    /// </summary>
    private void FixTopMenuWidth()
    {
        AnchorTopLeft.ForceUpdateTransform();
        AnchorTopRight.ForceUpdateTransform();

        float yPos = TopBarMiddleLayout.transform.position.y;
        float goalContainerAnchorPointLeftX = GoalContainerAnchorPointLeft.transform.position.x;
        float goalContainerAnchorPointRightX = GoalContainerAnchorPointRight.transform.position.x;

        TopBarMiddleLayout.SetBounds(new Vector3(goalContainerAnchorPointLeftX, yPos, 0),
                                     new Vector3(goalContainerAnchorPointRightX, yPos, 0));

        GoalContainer.ContainerMaxWidth = Mathf.Abs(goalContainerAnchorPointRightX - goalContainerAnchorPointLeftX);
    }

    private void OnPauseClicked()
    {
        PauseGame();
    }

    private void OnTryAgainClicked()
    {
    }

    private void OnContinueClicked()
    {
    }

    private void OnQuitClicked()
    {
    }

    private void OnScoreChanged(int newScore)
    {
        ScoreMeter.Score = newScore;
    }

	//----------------------------
	// Public Methods
	//----------------------------
    public void ActivatePowerup(PowerUp activatedPowerup, System.Action callback = null)
    {
        StartCoroutine(AnimatePowerups(activatedPowerup, callback, true));
    }

	/// <summary>
	/// The powerup's InitialPosition passed through PowerupsAnimator's offset calculation.
	/// </summary>
	public Vector3 GetPowerupNormalPosition(PowerUp powerup)
	{
		return PowerupsAnimator.GetPositionWithOffsets(powerup.InitialPosition);
	}

	// Public method controlled in HIDE and the PowerUp button press
	public void ShowPowerupsAndSpecialMovesMeter()
	{
        // Dirty, dirty hack to make Slushious hide top elements until powerups are fixed (independent from the rest of the UI, etc)
        if (LevelManager.Instance.Level.IsSlushiousChallenge == false)
        {
            ShowPowerUps();
            SpecialMoveMeter.ForceHidden = false;
            SpecialMoveMeter.Show();
            if (LevelManager.Instance.CurrentCharacter.MustHideSpecialMove() == false)
            {
                SpecialMoveMeter.ForceHidden = false;

            }
            CharacterMoveBuyPrompt.Hide();

            if (LevelManager.Instance.InTutorial == false)
            {
				ShowTopElements(TopMenuState.Normal);
            }
        }
	}
	
	/// <summary>
	/// Guarded by _powerUpsHidden, so repeated calls don't restart the ease. Because the slide
	/// methods share the flag, a left slide also counts as hidden here.
	/// </summary>
	public void HidePowerUps()
    {
        if (_powerUpsHidden == false)
        {
            _powerUpsHidden = true;
            PowerupsAnimator.EaseOut();
        }
    }
	
	// This is for every other state, I'm using this because HIDE was used elsewhere
	public void ShowPowerUps()
	{
		if (_powerUpsHidden)
		{
			_powerUpsHidden = false;
			PowerupsAnimator.EaseIn();
		}
	}
	
	/// <summary>
	/// Swaps the powerup row for the buy prompt and switches the top bar to the Currency state.
	/// </summary>
	public void ShowCharacterMovePrompt()
    {
        HidePowerUps();
        CharacterMoveBuyPrompt.Show(); 
        ShowTopElements(TopMenuState.Currency);
        AudioController.Play("sfx_ui_powerup_character_select");
    }

    public void HidePowerUpsAndCharacterMovePrompt()
    {
        // The prompt is hidden and the top bar reset only while the prompt is shown or easing in.
        // The meter and powerups are hidden in every case.
        if (CharacterMoveBuyPrompt.AnimatorState != EaseInEaseOutAnimator.States.Hidden && CharacterMoveBuyPrompt.AnimatorState != EaseInEaseOutAnimator.States.EasingOut)
        {
            CharacterMoveBuyPrompt.Hide();

			ShowTopElements(TopMenuState.Normal);
        }

        SpecialMoveMeter.Hide();
        HidePowerUps();
    }

	/// <summary>
	/// Acts only on settled states: while the prompt is easing in or out neither branch runs, so a
	/// tap mid-animation is ignored.
	/// </summary>
	public void ToggleCharacterMovePrompt()
	{
		if(CharacterMoveBuyPrompt.AnimatorState == EaseInEaseOutAnimator.States.Hidden)
		{
			ShowCharacterMovePrompt();
		}
		else if(CharacterMoveBuyPrompt.AnimatorState == EaseInEaseOutAnimator.States.Shown)
		{
			ShowPowerupsAndSpecialMovesMeter();
		}
	}

    /// <summary>
    /// Runs AnimatePowerups in reverse: the other powerups come back in reverse order and the
    /// activated one returns to its own InitialPosition.
    /// </summary>
    public void DeactivatePowerup(PowerUp activatedPowerup, System.Action callback = null)
    {
        StartCoroutine(AnimatePowerups(activatedPowerup, callback, false));
    }

    public void ActivateCharacterPowerMove(Character characterUsed, System.Action callback = null)
    {
        StartCoroutine(AnimateCharPowerMove(characterUsed, callback));
    }

	// Powerups PopUp
    private IEnumerator AnimatePowerups(PowerUp activatedPowerup, System.Action callback, bool activateState)
    {
        DisablePowerupsColliders();

        // activatedPowerup must appear in Powerups exactly once, since these arrays hold Length -
        // 1 entries. Activation fills them in forward order and deactivation in reverse, which
        // reverses the stagger.
        PowerUp[] nonActivatedPowerups = new PowerUp[Powerups.Length - 1];
        Vector3[] initialPositions = new Vector3[Powerups.Length - 1];
        float[] elapsedTimes = new float[Powerups.Length - 1];

        int nonActivatedPowerupIndex = 0;
        for (int i = 0; i < Powerups.Length; i++)
        {
            int index = activateState ? i : Powerups.Length - 1 - i;
            if (Powerups[index] != activatedPowerup)
            {
                nonActivatedPowerups[nonActivatedPowerupIndex] = Powerups[index];
                initialPositions[nonActivatedPowerupIndex] = Powerups[index].CachedTransform.localPosition;
                elapsedTimes[nonActivatedPowerupIndex] = 0;
                ++nonActivatedPowerupIndex;
            }
        }

        // When activating, the chosen powerup slides to the slot of Powerups[0]; when
        // deactivating, it goes back to its own InitialPosition.
        Vector3 destination = activateState ? Powerups[0].InitialPosition : activatedPowerup.InitialPosition;
        Vector3 initialPosition = activatedPowerup.CachedTransform.localPosition;
        float ratio = 0;
        // Ratio gained per second for an 800 units/s move. Example: 400 units apart gives 2, so
        // the lerp takes 0.5 s. If both X values are equal, float division yields infinity and the
        // clamped lerp finishes on the first frame it runs.
        float velocity = 800 / Mathf.Abs(destination.x - initialPosition.x);

        Color originalColor = PowerupText.color;
        float alphaRatio = 0;

        // Curve keys are kept sorted by time, so the last key's time is the curve's length in
        // seconds.
        float hideDuration = PowerupHideCurve.keys[PowerupHideCurve.length - 1].time;

        // Last powerup start time = 0.1 seconds, total last time = start time + duration
        float totalElapsedTime = 0;
        // Example: four powerups leave three others, and with a 0.5 s curve the staggered phase
        // lasts 0.5 + 0.3 = 0.8 s.
        float totalHideDuration = hideDuration + (0.1f * nonActivatedPowerups.Length);

        if (activateState)
        {
            // The new message starts fully transparent so the fade-in below begins from zero.
            PowerupText.color = new Color(PowerupText.color.r, PowerupText.color.g, PowerupText.color.b, 0.0f);
            PowerupText.text = activatedPowerup.ActivationMessage;
            PowerupText.gameObject.SetActive(true);
        }

        else
        {
            // Dividing by 2.5 lets the fade-out start partway in; for example a ratio of 0.5
            // becomes 0.2. Clearing _powerupActivated stops Update's pulse so it doesn't also
            // advance the shared ratio.
            _backgroundLerpRatio /= 2.5f;
            _minBackgroundColor = Color.white;
            StartCoroutine(LerpBackgroundOut());
            _powerupActivated = false;
        }

        while (totalElapsedTime < totalHideDuration || ratio < 1 || alphaRatio < 1)
        {
            totalElapsedTime += Time.deltaTime;
            for (int i = 0; i < nonActivatedPowerups.Length; i++)
            {
                PowerUp powerup = nonActivatedPowerups[i];
                float powerupStartTime = 0.1f * i;
                // Each other powerup starts 0.1 × i s in and is only updated until its own time
                // passes the curve length. The curve value is added to its starting Y when
                // activating and subtracted when deactivating.
                if (totalElapsedTime >= powerupStartTime && elapsedTimes[i] < hideDuration)
                {
                    elapsedTimes[i] += Time.deltaTime;
                    if (elapsedTimes[i] <= hideDuration)
                    {
                        float deltaY = PowerupHideCurve.Evaluate(elapsedTimes[i]);
                        float newYPosition = initialPositions[i].y + (activateState ? deltaY : -deltaY);
                        powerup.CachedTransform.localPosition = new Vector3(initialPositions[i].x, newYPosition, initialPositions[i].z);
                    }

                    else
                    {
                        // On the frame a powerup's time passes the curve length, it is snapped to
                        // its exact end height instead of keeping the last sampled one. Activating
                        // uses InitialPosition.y plus the last key's value; deactivating uses
                        // InitialPosition.y.
                        float hiddenYPosition = powerup.InitialPosition.y + PowerupHideCurve.keys[PowerupHideCurve.length - 1].value;
                        float finalPosition = activateState ? hiddenYPosition : powerup.InitialPosition.y;
                        powerup.CachedTransform.localPosition = new Vector3(initialPositions[i].x, finalPosition, initialPositions[i].z);
                    }
                }
            }

            if (totalElapsedTime >= 0.1f * nonActivatedPowerups.Length && ratio < 1)
            {
                ratio += Time.deltaTime * velocity;
                activatedPowerup.CachedTransform.localPosition = Vector3.Lerp(initialPosition, destination, ratio);
            }

            else if (ratio >= 1 && alphaRatio < 1)
            {
                alphaRatio += Time.deltaTime / 0.25f;
                float newAlpha = activateState ? Mathf.Lerp(0, 1, alphaRatio) : Mathf.Lerp(1, 0, alphaRatio);
                PowerupText.color = new Color(originalColor.r, originalColor.g, originalColor.b, newAlpha);
                PowerupText.Commit();
            }

            yield return null;
        }

        // The caption stays visible only after an activation.
        PowerupText.gameObject.SetActive(activateState);

        if (activateState)
        {
            _powerupActivated = true;
        }

        // callback runs before any collider is re-enabled.
        if (callback != null)
        {
            callback();
        }

        // After activation only the chosen powerup becomes tappable again. The others stay
        // disabled until a deactivation re-enables all of them.
        if (activateState)
        {
            activatedPowerup.collider.enabled = true;
        }

        else
        {
            EnablePowerupsColliders();
        }
    }

    public void ShowHidePowerup(List<PowerUp> powerups, bool hide = true)
    {
        StartCoroutine(CoroutineShowHidePowerup(powerups, hide));
    }

    /// <summary>
    /// Colliders switch at once, before any motion. The movement repeats the staggered curve logic
    /// of AnimatePowerups, with hide adding the curve and show subtracting it. Even an empty list
    /// keeps the coroutine alive for the curve's length.
    /// </summary>
    private IEnumerator CoroutineShowHidePowerup(List<PowerUp> powerups, bool hide = true)
    {
        for (int i = 0; i < powerups.Count; i++)
        {
            powerups[i].collider.enabled = !hide;
        }

        Vector3[] initialPositions = new Vector3[powerups.Count];
        float[] elapsedTimes = new float[powerups.Count];

        for (int i = 0; i < powerups.Count; i++)
        {
            initialPositions[i] = powerups[i].CachedTransform.localPosition;
            elapsedTimes[i] = 0;
        }

        float totalElapsedTime = 0;
        float hideDuration = PowerupHideCurve.keys[PowerupHideCurve.length - 1].time;
        // Last powerup start time = 0.1 seconds, total last time = start time + duration
        float totalHideDuration = hideDuration + (0.1f * powerups.Count);

        while (totalElapsedTime < totalHideDuration)
        {
            totalElapsedTime += Time.deltaTime;
            for (int i = 0; i < powerups.Count; i++)
            {
                PowerUp powerup = powerups[i];
                float powerupStartTime = 0.1f * i;
                if (totalElapsedTime >= powerupStartTime && elapsedTimes[i] < hideDuration)
                {
                    elapsedTimes[i] += Time.deltaTime;
                    if (elapsedTimes[i] <= hideDuration)
                    {
                        float deltaY = PowerupHideCurve.Evaluate(elapsedTimes[i]);
                        float newYPosition = initialPositions[i].y + (hide ? deltaY : -deltaY);
                        powerup.CachedTransform.localPosition = new Vector3(initialPositions[i].x, newYPosition, initialPositions[i].z);
                    }

                    else
                    {
                        float hiddenYPosition = powerup.InitialPosition.y + PowerupHideCurve.keys[PowerupHideCurve.length - 1].value;
                        float finalPosition = hide ? hiddenYPosition : powerup.InitialPosition.y;
                        powerup.CachedTransform.localPosition = new Vector3(initialPositions[i].x, finalPosition, initialPositions[i].z);
                    }
                }
            }

            yield return null;
        }
    }

    public void PlayHornSound()
    {
        AudioController.Play("sfx_car_klaxon");
    }

    private IEnumerator AnimateCharPowerMove(Character characterUsed, System.Action callback)
    {
        yield return null;
    }

    /// <summary>
    /// Always starts from white and advances the shared _backgroundLerpRatio, which Update also
    /// advances while _powerupActivated is true. At the end it sets up the next Update leg to run
    /// from the tint downward.
    /// </summary>
    private IEnumerator LerpBackgroundIn()
    {
        while (_backgroundLerpRatio < 1)
        {
            _backgroundLerpRatio += Time.deltaTime / _backgroundLerpDuration;
            Color lerpedColor = Color.Lerp(Color.white, _maxBackgroundColor, _backgroundLerpRatio);

            Background.renderer.material.SetColor("_Color", lerpedColor);
            for (int i = 0; i < LevelManager.Instance.ItemsToFadeOutWithBackground.Count; i++)
            {
                LevelManager.Instance.ItemsToFadeOutWithBackground[i].material.SetColor("_Color", lerpedColor);
            }

            yield return null;
        }

        _backgroundLerpingIn = false;
        _backgroundLerpRatio = 0;
    }

    /// <summary>
    /// Always starts from the full tint. At the end it resets to lerping in from zero, ready for
    /// the next activation's pulse.
    /// </summary>
    private IEnumerator LerpBackgroundOut()
    {
        while (_backgroundLerpRatio < 1)
        {
            _backgroundLerpRatio += Time.deltaTime / _backgroundLerpDuration;
            Color lerpedColor = Color.Lerp(_maxBackgroundColor, Color.white, _backgroundLerpRatio);

            Background.renderer.material.SetColor("_Color", lerpedColor);
            for (int i = 0; i < LevelManager.Instance.ItemsToFadeOutWithBackground.Count; i++)
            {
                LevelManager.Instance.ItemsToFadeOutWithBackground[i].material.SetColor("_Color", lerpedColor);
            }

            yield return null;
        }

        _backgroundLerpingIn = true;
        _backgroundLerpRatio = 0;
    }

    /// <summary>
    /// Covers every entry in Powerups, including a powerup that was just activated.
    /// </summary>
    private void DisablePowerupsColliders()
    {
        foreach (PowerUp powerup in Powerups)
        {
            powerup.collider.enabled = false;
        }
    }

    private void EnablePowerupsColliders()
    {
        foreach (PowerUp powerup in Powerups)
        {
            powerup.collider.enabled = true;
        }
    }

    /// <summary>
    /// Pauses only when LevelManager allows it, then opens the "PauseMenu" view.
    /// </summary>
    public void PauseGame()
    {
        if (LevelManager.Instance.CanUserPauseGame())
        {
            LevelManager.Instance.Pause();
            ViewManager.Instance.ShowView("PauseMenu", null);
        }
    }

    /// <summary>
    /// Stores the state, then calls the five animators; immediate picks Hide or Show over EaseOut
    /// or EaseIn. Normal calls EaseOut on all five and LifeAndCurrency calls EaseIn on all five.
    /// None, Life and Currency first run HideGameHUD, which calls EaseIn on slots 0 to 2. None then
    /// eases out lives and currency, Life eases lives in and currency out, and Currency does the
    /// reverse.
    /// </summary>
    public void ShowTopElements(TopMenuState state, bool immediate = false)
    {
        TopElementState = state;
        switch (state)
        {
            case TopMenuState.None:
                HideGameHUD(immediate);

                if (immediate)
                {
                    _topElementsAnimators[kLifeContainerAnimatorIndex].Hide();
                    _topElementsAnimators[kVirtualCurrencyContainerIndex].Hide();
                }

                else
                {
                    _topElementsAnimators[kLifeContainerAnimatorIndex].EaseOut();
                    _topElementsAnimators[kVirtualCurrencyContainerIndex].EaseOut();
                }
                break;



            case TopMenuState.Normal:
                for (int i = 0; i < _topElementsAnimators.Length; i++)
                {
                    if (immediate)
                    {
                        _topElementsAnimators[i].Hide();
                    }

                    else
                    {
                        _topElementsAnimators[i].EaseOut();
                    }
                }
                break;



            case TopMenuState.LifeAndCurrency:
                for (int i = 0; i < _topElementsAnimators.Length; i++)
                {
                    if (immediate)
                    {
                        _topElementsAnimators[i].Show();
                    }

                    else
                    {
                        _topElementsAnimators[i].EaseIn();
                    }
                }
                break;



            case TopMenuState.Life:
                HideGameHUD(immediate);

                if (immediate)
                {
                    _topElementsAnimators[kLifeContainerAnimatorIndex].Show();
                    _topElementsAnimators[kVirtualCurrencyContainerIndex].Hide();
                }

                else
                {
                    _topElementsAnimators[kLifeContainerAnimatorIndex].EaseIn();
                    _topElementsAnimators[kVirtualCurrencyContainerIndex].EaseOut();
                }
                break;



            case TopMenuState.Currency:
                HideGameHUD(immediate);

                if (immediate)
                {
                    _topElementsAnimators[kLifeContainerAnimatorIndex].Hide();
                    _topElementsAnimators[kVirtualCurrencyContainerIndex].Show();
                }

                else
                {
                    _topElementsAnimators[kLifeContainerAnimatorIndex].EaseOut();
                    _topElementsAnimators[kVirtualCurrencyContainerIndex].EaseIn();
                }
                break;



            default:
                break;
        }
    }

    /// <summary>
    /// Covers only slots 0 to 2, calling Show or EaseIn on each; lives and currency are set by the
    /// caller.
    /// </summary>
    private void HideGameHUD(bool immediate = false)
    {
        for (int i = 0; i < kLifeContainerAnimatorIndex; i++)
        {
            if (immediate)
            {
                _topElementsAnimators[i].Show();
            }

            else
            {
                _topElementsAnimators[i].EaseIn();
            }
        }
    }

    /// <summary>
    /// Resets both dash pieces to fixed base scales and positions before scaling, so repeated calls
    /// don't compound. The factor is aspect / 0.75, so a 768×1024 screen gives exactly 1 and no
    /// change.
    /// </summary>
    public void SetCarDash()
    {
        CarDashBottom.SetActive(true);
        CarDashTop.SetActive(true);

        float screenRatio = ((float)Screen.width / (float)Screen.height);

        float scaledAlter1 = screenRatio / 0.75f;

        Transform cashDashBottomTransform = CarDashBottom.transform;
        Transform cashDashTopTransform = CarDashTop.transform;

        cashDashBottomTransform.localScale = new Vector3(875, 875, 875);
        cashDashTopTransform.localScale = new Vector3(850, 850, 850);

        cashDashBottomTransform.localPosition = new Vector3(0f, 0f, 10f);
        cashDashTopTransform.localPosition = new Vector3(0f, 20.16f, 12f);

        // Example: 640×1136 gives about 0.751, so the bottom scale becomes about 657 and the top
        // about 639.
        cashDashBottomTransform.localScale = new Vector3(cashDashBottomTransform.localScale.x * scaledAlter1, cashDashBottomTransform.localScale.y * scaledAlter1, cashDashBottomTransform.localScale.z * scaledAlter1);
        cashDashTopTransform.localScale = new Vector3(cashDashTopTransform.localScale.x * scaledAlter1, cashDashTopTransform.localScale.y * scaledAlter1, cashDashTopTransform.localScale.z * scaledAlter1);

        // With that 0.751 factor, the bottom piece moves down about 17.4 units to y ≈ -17.4, and
        // the top moves up about 24.9 units to y ≈ 45.0.
        cashDashBottomTransform.localPosition = new Vector3(cashDashBottomTransform.localPosition.x, cashDashBottomTransform.localPosition.y - (1 - scaledAlter1) * 70, cashDashBottomTransform.localPosition.z);
        cashDashTopTransform.localPosition = new Vector3(cashDashTopTransform.localPosition.x, cashDashTopTransform.localPosition.y + (1 - scaledAlter1) * 100, cashDashTopTransform.localPosition.z);
    }

    /// <summary>
    /// Started by name so the opposite slide can stop it with StopCoroutine(string).
    /// </summary>
    public void SlidePowerupsToTheLeft()
    {
        if (_powerUpsHidden == false)
        {
            _powerUpsHidden = true;
            StartCoroutine("SlidePowerupsToTheLeftCoroutine");
        }
    }

    /// <summary>
    /// Fades the background in, shows PowerMoveText and disables colliders for the duration of the
    /// slide.
    /// </summary>
    private IEnumerator SlidePowerupsToTheLeftCoroutine()
    {
        StartCoroutine(LerpBackgroundIn());
        PowerMoveText.gameObject.SetActive(true);
        DisablePowerupsColliders();

        bool powerupsWereAnimatingIn = _powerupsSlidingIsAnimating;
        _powerupsSlidingIsAnimating = true;

        Vector3 initialPosition = _powerupsContainerInitialPosition;
        Vector3 finalPosition = new Vector3(initialPosition.x - 415f, initialPosition.y, initialPosition.z);

        Color initialTextColor = new Color(PowerMoveText.color.r, PowerMoveText.color.g, PowerMoveText.color.b, 0.0f);
        Color finalTextColor = new Color(initialTextColor.r, initialTextColor.g, initialTextColor.b, 1);


        float ratio = 0;

        // Interrupting a right slide resumes from the container's current X. Example: 100 units
        // left of rest gives a ratio of 100 / 415 ≈ 0.24, leaving about 0.38 of the 0.5 s slide.
        // The stopped coroutine never reaches its own cleanup, so this one clears the flag and
        // restores colliders.
        if (powerupsWereAnimatingIn)
        {
            StopCoroutine("SlidePowerupsToTheRightCoroutine");

            float x = _powerupsContainerTransform.localPosition.x;

            ratio = Mathf.Abs((x - initialPosition.x) / (finalPosition.x - initialPosition.x));
        }

        while (ratio < 1)
        {
            ratio += Time.deltaTime / 0.5f;
            _powerupsContainerTransform.localPosition = Vector3.Lerp(initialPosition, finalPosition, ratio);

            PowerMoveText.color = Color.Lerp(initialTextColor, finalTextColor, ratio);

            yield return null;
        }

        _powerupsSlidingIsAnimating = false;
        EnablePowerupsColliders();
    }

    public void SlidePowerupsToTheRight()
    {
        if (_powerUpsHidden)
        {
            _powerUpsHidden = false;
            StartCoroutine("SlidePowerupsToTheRightCoroutine");
        }
    }

    /// <summary>
    /// Mirror of the left slide. It resets _minBackgroundColor to white, fades the background out,
    /// and hides PowerMoveText at the end.
    /// </summary>
    private IEnumerator SlidePowerupsToTheRightCoroutine()
    {
        _minBackgroundColor = Color.white;
        StartCoroutine(LerpBackgroundOut());
        DisablePowerupsColliders();


        bool powerupsWereAnimatingOut = _powerupsSlidingIsAnimating;
        _powerupsSlidingIsAnimating = true;

        Vector3 finalPosition = _powerupsContainerInitialPosition;
        Vector3 initialPosition = new Vector3(finalPosition.x - 415f, finalPosition.y, finalPosition.z);
        Color initialTextColor = new Color(PowerMoveText.color.r, PowerMoveText.color.g, PowerMoveText.color.b, 1);
        Color finalTextColor = new Color(initialTextColor.r, initialTextColor.g, initialTextColor.b, 0.0f);


        float ratio = 0;

        // Same resume rule as the left slide: the ratio comes from how far the container already
        // is from the left end.
        if (powerupsWereAnimatingOut)
        {
            StopCoroutine("SlidePowerupsToTheLeftCoroutine");

            float x = _powerupsContainerTransform.localPosition.x;

            ratio = Mathf.Abs((x - initialPosition.x) / (finalPosition.x - initialPosition.x));
        }

        while (ratio < 1)
        {
            ratio += Time.deltaTime / 0.5f;
            _powerupsContainerTransform.localPosition = Vector3.Lerp(initialPosition, finalPosition, ratio);
            PowerMoveText.color = Color.Lerp(initialTextColor, finalTextColor, ratio);

            yield return null;
        }

        _powerupsSlidingIsAnimating = false;
        EnablePowerupsColliders();

        PowerMoveText.gameObject.SetActive(false);
    }

    public void SetPowerMoveText(string text)
    {
        PowerMoveText.text = text;
    }
	
	//----------------------------
	// Public Labels
	//----------------------------
    public enum TopMenuState
    {
        /// <summary>
        /// Passed to ShowTopElements, which maps each value to animator calls.
        /// </summary>
        None,
        Normal,
        LifeAndCurrency,
        Life,
        Currency
    }
}
