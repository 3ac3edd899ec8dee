/*
 * Gives an object a one-shot pulse. Pulse ramps a progress value from 0 up to 1 and back down, and
 * the object's scale, and optionally its color, follow that value. Update advances the states with
 * unscaled time, so pulses keep running while time is scaled to zero. LateUpdate applies the
 * pulsed scale, and a coroutine restores the original values at the end of the frame, after
 * rendering, so each frame begins from the unpulsed scale.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// This is a pulse effect that is attactched to any object
/// that you want to pulse, mainly used in the lifebox buttons
/// in game scene.
/// </summary>
public class PulseAnimator : MonoBehaviour
{
    // Public
    public float PulseFactor = 0.15f;
    /// <summary>
    /// Progress units per unscaled second: at 50, each ramp takes about 0.02 s, so a full
    /// in-and-out pulse lasts about 0.04 s.
    /// </summary>
    public float PulseSpeed = 50;
    public bool PulseColor = false;

    
    // Private
    private enum States
    {
        Hidden,
        PulseIn,
        PulseOut
    }
    
    /// <summary>
    /// MinValue never equals the starting progress of 0, so the first LateUpdate runs and caches
    /// the original scale.
    /// </summary>
    private float _oldElapsedTimeForAnimation = float.MinValue;
    private States _currentState = States.Hidden;
    
    private float _elapsedTimeInState = 0.0f;
    private float _elapsedTimeForAnimation = 0.0f;
    
    private Color _originalColor;
    private Vector3 _originalLocalScale;
    
    private Transform _cachedTransform;
    
    private tk2dBaseSprite _sprite;
    private tk2dTextMesh _textMeshes;


    // Methods
    void Awake()
    {
        _cachedTransform = transform;

        _sprite = GetComponent<tk2dBaseSprite>();
        _textMeshes = GetComponent<tk2dTextMesh>();
    }


    public void UpdateOriginalColorAndScale()
    {
        _originalLocalScale = _cachedTransform.localScale;

        if (PulseColor)
        {
            // With PulseColor on, the text mesh is used when there is no sprite, so one of the two
            // must exist.
            _originalColor = (_sprite != null) ? _sprite.color : _textMeshes.color;
        }
    }
    
    void Update()
    {
        _elapsedTimeInState += Time.unscaledDeltaTime;

        if (_currentState == States.Hidden)
            return;

        // Turning around here and advancing below in the same frame avoids a stall, e.g. PulseIn
        // at 1.02 becomes PulseOut with progress set back to exactly 1.
        if ((_currentState == States.PulseIn) && (_elapsedTimeForAnimation >= 1.0f))
        {
            SetState(States.PulseOut);
        }
        else if ((_currentState == States.PulseOut) && (_elapsedTimeForAnimation <= 0.0f))
        {
            SetState(States.Hidden);
        }

        if ((_currentState == States.PulseIn) && (_elapsedTimeForAnimation < 1.0f))
        {
            _elapsedTimeForAnimation += Time.unscaledDeltaTime * this.PulseSpeed;
        }
        else if ((_currentState == States.PulseOut) && (_elapsedTimeForAnimation > 0.0f))
        {
            _elapsedTimeForAnimation -= Time.unscaledDeltaTime * this.PulseSpeed;
        }
    }


    private void SetScaleAndColor(float elapsedTimeForAnimation)
    {
        // Clamp01 stops overshoot from growing the object beyond PulseFactor; e.g. progress 1.2
        // with a factor of 0.15 adds just 0.15 on each axis.
        _cachedTransform.localScale = _originalLocalScale + (Mathf.Clamp01(elapsedTimeForAnimation) * new Vector3(PulseFactor, PulseFactor, PulseFactor));

        if (PulseColor)
        {
            if (_sprite != null)
            {
                // The color blends on half the progress, so at the peak it is halfway to white.
                _sprite.color = Color.Lerp(_originalColor, Color.white, (elapsedTimeForAnimation * 0.5f));
            }
            else if (_textMeshes != null)
            {
                _textMeshes.color = Color.Lerp(_originalColor, Color.white, (elapsedTimeForAnimation * 0.5f));
            }
        }
    }


    void LateUpdate()
    {
        if (_oldElapsedTimeForAnimation != _elapsedTimeForAnimation)
        {
            UpdateOriginalColorAndScale();
            SetScaleAndColor(_elapsedTimeForAnimation);
            _oldElapsedTimeForAnimation = _elapsedTimeForAnimation;
            StartCoroutine(ResetScaleAndColor());
        }
    }


    IEnumerator ResetScaleAndColor()
    {
        yield return new WaitForEndOfFrame();
        SetScaleAndColor(0.0f);
    }


    void SetState(States newState)
    {
        if (newState == States.Hidden)
        {
            _elapsedTimeForAnimation = 0.0f;
        }
        else if (newState == States.PulseOut)
        {
            // PulseOut always restarts at the peak and Hidden at rest, while PulseIn keeps the
            // current progress, so calling Pulse during PulseOut rises from the current value.
            _elapsedTimeForAnimation = 1.0f;
        }

        _elapsedTimeInState = 0.0f;
        _currentState = newState;
    }

    public void Pulse()
    {
        SetState(States.PulseIn);
    }
}
