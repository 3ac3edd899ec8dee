/*
 * Controls the wheel entry button through a state machine. Awake destroys the button when the
 * WheelOfSmek test feature is off; otherwise it picks the first state from unlock status,
 * progression gate, bundle download and cooldown. Update checks the same conditions each frame and
 * moves one step at a time through Hidden, Locked, NotDownloaded, then Available or Cooldown.
 * SetState runs OnStateChange only on a real change, which sets which parts are visible, and
 * OnClick opens the popup or flow matching the current state.
 */
using UnityEngine;
using System;

public class WheelOfSmekButton : MonoBehaviour
{
    public GameObject Body;
    public GameObject DisableOverlay;
    public DotsRotator DotsRotator;
    public tk2dTextMesh TimerText;
    public GameObject Lock;

    public AnimationCurve AvailableScaleCurve;

    private Transform _cachedBodyTransform = null;
    private GameObject _cachedTimerGameObject = null;

    private enum State
    {
        Initializing,
        Hidden,
        Locked,
        Cooldown,
        NotDownloaded,
        Available,
    }

    /// <summary>
    /// Initializing is never a target state, so the first SetState in Awake always triggers
    /// OnStateChange.
    /// </summary>
    private State _currentState = State.Initializing;

    void Awake()
    {
        if (!Database.Instance.ABTestingData.IsABTestedFeatureEnabled(ABTestingData.ABTestedFeatures.WheelOfSmek))
        {
            Destroy(gameObject);
            return;
        }
        
        _cachedBodyTransform = Body.transform;
        _cachedTimerGameObject = TimerText.gameObject;

        if (!HomePlayerProfile.WheelOfSmek.IsWheelUnlocked)
        {
            // Before unlock, the locked button is shown only once gate 01 has been passed and is
            // no longer the current gate; otherwise it stays hidden.
            if (HomePlayerProfile.Progression.ProgressionGateWasAlreadyTriggered("ProgressionGate_01") && HomePlayerProfile.Progression.ProgressionGateId != "ProgressionGate_01")
            {
                SetState(State.Locked);
            }
            else
            {
                SetState(State.Hidden);
            }
        }
        else if (!BundleManager.IsMasterBundleDownloaded("WheelOfSmek"))
        {
            SetState(State.NotDownloaded);
        }
        else
        {
            SetState(GetTimeRemainingBeforeWheelAvailable() == TimeSpan.Zero ? State.Available : State.Cooldown);
        }
    }

    void Update()
    {
        switch (_currentState)
        {
            case State.Hidden:
                // Passing the gate or unlocking both lead to Locked first, so unlocking from
                // Hidden reaches NotDownloaded one frame later.
                if (HomePlayerProfile.WheelOfSmek.IsWheelUnlocked || 
                    (HomePlayerProfile.Progression.ProgressionGateWasAlreadyTriggered("ProgressionGate_01") && HomePlayerProfile.Progression.ProgressionGateId != "ProgressionGate_01"))
                {
                    SetState(State.Locked);
                }
                break;
            case State.Locked:
                if (HomePlayerProfile.WheelOfSmek.IsWheelUnlocked)
                {
                    SetState(State.NotDownloaded);
                }
                break;
            case State.NotDownloaded:
                if (BundleManager.IsMasterBundleDownloaded("WheelOfSmek"))
                {
                    SetState(GetTimeRemainingBeforeWheelAvailable() == TimeSpan.Zero ? State.Available : State.Cooldown);
                }
                break;
            case State.Available:
                // Pulses the body by sampling the curve at game time; Locked and Cooldown reset
                // the scale to one.
                float scale = AvailableScaleCurve.Evaluate(Time.time);
                _cachedBodyTransform.localScale = new Vector3(scale, scale, 1.0f);
                TimeSpan availableRemainingTime = GetTimeRemainingBeforeWheelAvailable();
                if (availableRemainingTime > TimeSpan.Zero)
                {
                    SetState(State.Cooldown);
                }
                break;
            case State.Cooldown:
                TimeSpan elapsedTime = GetTimeRemainingBeforeWheelAvailable();
                string formattedTime = FormatTimeRemainingBeforeWheelAvailable(elapsedTime);
                // Updates the text only when the formatted string changes, so the mesh is not
                // rewritten every frame.
                if (_previousFormattedTime != formattedTime)
                {
                    _previousFormattedTime = formattedTime;
                    TimerText.text = formattedTime;
                }
                if (elapsedTime <= TimeSpan.Zero)
                {
                    SetState(State.Available);
                }
                break;
        }
    }

    private void SetState(State state)
    {
        if (state != _currentState)
        {
            State oldState = _currentState;
            _currentState = state;

            OnStateChange(oldState, _currentState);
        }
    }

    /// <summary>
    /// Cache of the last timer text written during Cooldown.
    /// </summary>
    private string _previousFormattedTime = string.Empty;

    private void OnStateChange(State oldState, State newState)
    {
        switch (newState)
        {
            case State.Hidden:
                Body.SetActive(false);
                break;
            case State.Locked:
                Body.SetActive(true);
                DotsRotator.enabled = false;
                Lock.SetActive(true);
                DisableOverlay.SetActive(true);
                _cachedTimerGameObject.SetActive(false);
                _cachedBodyTransform.localScale = Vector3.one;
                break;
            case State.Available:
                Body.SetActive(true);
                DotsRotator.enabled = true;
                Lock.SetActive(false);
                DisableOverlay.SetActive(false);
                _cachedTimerGameObject.SetActive(false);
                break;
            case State.NotDownloaded:
                Body.SetActive(true);
                DotsRotator.enabled = true;
                Lock.SetActive(false);
                DisableOverlay.SetActive(false);
                _cachedTimerGameObject.SetActive(false);
                break;
            case State.Cooldown:
                Body.SetActive(true);
                DotsRotator.enabled = false;
                Lock.SetActive(false);
                DisableOverlay.SetActive(true);
                _cachedTimerGameObject.SetActive(true);
                TimerText.text = FormatTimeRemainingBeforeWheelAvailable(GetTimeRemainingBeforeWheelAvailable());
                _cachedBodyTransform.localScale = Vector3.one;
                break;
        }
    }

    void OnClick()
    {
        // Locked opens the unlock popup, Cooldown shows an unavailable message, and NotDownloaded
        // opens the download view. Every other state logs the enter event and enters the wheel.
        if (_currentState == State.Locked)
        {
            ViewManager.Instance.ShowView("UnlockWheelOfSmekPopup");
        }
        else if (_currentState == State.Cooldown)
        {
            ViewManager.Instance.ShowGenericPopup(
                SellariaLocalization.Instance.GetValue("WheelOfSmek_Unavailable_Title"),
                string.Format(SellariaLocalization.Instance.GetValue("WheelOfSmek_Unavailable_Message")),                
                null);
        }
        else if (_currentState == State.NotDownloaded)
        {
            ViewManager.Instance.ShowView("CDN_MoreLevel");
        }
        else
        {
            UnityService<AnalyticsService>.Instance.LogEvent(
                    new Analytics.WheelOfSmekFlowEvent(Analytics.WheelOfSmekFlowEvent.FlowPoints.WheelEnter, HomePlayerProfile.WheelOfSmek.FirstTimeEntered));
            GameFlowManager.Instance.EnterWheelOfSmek();
        }
    }

    private TimeSpan GetTimeRemainingBeforeWheelAvailable()
    {
        // A start equal to DateTime.MinValue counts as no cooldown ever started, so the wheel is
        // available.
        if (HomePlayerProfile.WheelOfSmek.AvailabilityTimerStart == DateTime.MinValue)
        {
            return TimeSpan.Zero;
        }
        // The configured cooldown in seconds minus the time since the timer started. For example,
        // 3600 s with 1000 s elapsed leaves 2600 s; this turns negative once the cooldown has
        // passed.
        return TimeSpan.FromSeconds(Database.Instance.WheelOfSmekData.Cooldown) - (DateTime.UtcNow - HomePlayerProfile.WheelOfSmek.AvailabilityTimerStart); 
    }

    private string FormatTimeRemainingBeforeWheelAvailable(TimeSpan remainingTime)
    {
        // Under an hour the result is minutes:seconds, so 2600 s gives "43:20". Otherwise it is
        // hours:minutes, so 5400 s gives "01:30".
        if (remainingTime.Hours == 0)
        {
            return string.Format("{0:D2}:{1:D2}", remainingTime.Minutes, remainingTime.Seconds);
        }
        else
        {
            return string.Format("{0:D2}:{1:D2}", remainingTime.Hours, remainingTime.Minutes);
        }
    }
}
