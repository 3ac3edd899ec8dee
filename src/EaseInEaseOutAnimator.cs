/*
 * Drives a four-state show/hide cycle and applies curve-driven scale, position and alpha to match
 * it. An animation clock runs from 0 up to 1 plus AnimationDelay while easing in and back down
 * while easing out, and the curves are sampled at that clock minus the delay, clamped at 0. Update
 * advances time using unscaled, capped frame time, lets UpdateState pick at most one transition,
 * then moves the clock and reapplies the pose. Positions and scales are offsets from the originals
 * captured in Start, so moves made from outside need UpdateOriginalPositionAndScale.
 */
using UnityEngine;
using System;

/// <summary>
/// Automatically animates sprite alpha, local scale and/or local position in and out
/// Animation curve should be 0.0 to 1.0 time - with time 0.0 being hidden, and time 1.0 being Shown
/// </summary>
public class EaseInEaseOutAnimator : MonoBehaviour
{
    public enum States
    {
        Hidden = 0,
        EasingIn = 1,
        Shown = 2,
        EasingOut = 3
    }

    public float EaseInSpeed = 2f;
    public float EaseOutSpeed = 2f;
    public float StayTime = 2f;
    public bool AnimateScale;
    public AnimationCurve Scale;
    public bool AnimateScaleY;
    public AnimationCurve ScaleY;
    public bool AnimateAlpha;
    public AnimationCurve Alpha;
    public bool AnimateY;
    public AnimationCurve Y;
    public bool AnimateX;
    public AnimationCurve X;
    public Func<bool> MustStayShownDelegate { get; set; }
    public Func<bool> MustStayHiddenDelegate { get; set; }
    public Action OnShown { get; set; }
    public Action OnEasingOut { get; set; }
    public Action OnHidden { get; set; }
    public bool AlwaysStay;
    public float OffsetY;
    public float OffsetX;
    public float AnimationDelay;

    private States _currentState;
    private float _elapsedTimeInState;
    private float _elapsedTimeForAnimation;
    /// <summary>
    /// Starts at float.MinValue so the first UpdateAnimation call always applies the pose.
    /// </summary>
    private float _oldElapsedTimeForAnimation = float.MinValue;

    private Transform _cachedTransform;
    private tk2dBaseSprite[] _childSprites;
    private tk2dTextMesh[] _childTextMeshes;
    private MeshFilter _cachedMeshFilter;
    /// <summary>
    /// float.MinValue marks a value not yet captured, which GetPositionWithOffsets checks for.
    /// </summary>
    private Vector3 _originalLocalPosition = new Vector3(float.MinValue, float.MinValue, float.MinValue);
    private Vector3 _originalLocalScale = new Vector3(float.MinValue, float.MinValue, float.MinValue);
    
    public States CurrentState
    {
        get { return _currentState; }
    }

    private void Awake()
    {
        _cachedTransform = transform;
        _childSprites = GetComponentsInChildren<tk2dBaseSprite>();
        _childTextMeshes = GetComponentsInChildren<tk2dTextMesh>();
        _cachedMeshFilter = GetComponent<MeshFilter>();
    }

    private void Start()
    {
        UpdateOriginalPositionAndScale();
        UpdateAnimation();
    }

    private void Update()
    {
        // While Hidden, only the first frame after entering the state runs a full update, which
        // applies the hidden pose; later frames just count time unless MustStayShownDelegate asks
        // for the element to appear.
        if (_currentState == States.Hidden && _elapsedTimeInState > 0f)
        {
            if (MustStayShownDelegate == null || !MustStayShownDelegate.Invoke())
            {
                _elapsedTimeInState += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
                return;
            }
        }
        // Unscaled time keeps the cycle running while the game's time scale is 0, and the cap
        // stops one long frame from skipping the whole ease.
        _elapsedTimeInState += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
        UpdateState();
        UpdateAnimationTime();
        UpdateAnimation();
    }

    private void UpdateAnimationTime()
    {
        var dt = Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
        // With EaseInSpeed 2 and AnimationDelay 0.5, the clock must cover 1.5 units, so easing in
        // takes 0.75 s, with the first 0.25 s held at the start of the curves. Easing out runs the
        // same range backwards, so the delay then comes at the end, held at curve time 0.
        if (_currentState == States.EasingIn && _elapsedTimeForAnimation - AnimationDelay < 1f)
        {
            _elapsedTimeForAnimation += dt * EaseInSpeed;
        }
        else if (_currentState == States.EasingOut && _elapsedTimeForAnimation > 0f)
        {
            _elapsedTimeForAnimation -= dt * EaseOutSpeed;
        }
    }

    private void UpdateState()
    {
        // Branches are checked in priority order and only one applies per frame: a stay-shown
        // request beats a stay-hidden request, which beats the normal timeouts.
        if (_currentState != States.Shown && _currentState != States.EasingIn && MustStayShownDelegate != null && MustStayShownDelegate.Invoke())
        {
            SetState(States.EasingIn);
        }
        else if (_currentState != States.Hidden && _currentState != States.EasingOut && MustStayHiddenDelegate != null && MustStayHiddenDelegate.Invoke())
        {
            SetState(States.EasingOut);
        }
        else if (_currentState == States.EasingIn && _elapsedTimeForAnimation - AnimationDelay >= 1f)
        {
            SetState(States.Shown);
        }
        else if (_currentState == States.Shown && _elapsedTimeInState > StayTime && !AlwaysStay && (MustStayShownDelegate == null || !MustStayShownDelegate.Invoke()))
        {
            SetState(States.EasingOut);
        }
        else if (_currentState == States.EasingOut && _elapsedTimeForAnimation <= 0f)
        {
            SetState(States.Hidden);
        }
    }

    private void UpdateAnimation()
    {
        // Skips the work when the clock has not moved, as in the Shown and Hidden states.
        if (_oldElapsedTimeForAnimation == _elapsedTimeForAnimation)
            return;
        var timeForAnim = _elapsedTimeForAnimation - AnimationDelay;
        if (timeForAnim < 0f) timeForAnim = 0f;
        var scale = _cachedTransform.localScale;
        if (AnimateScaleY)
            scale = new Vector3(_originalLocalScale.x, _originalLocalScale.y * (ScaleY == null || ScaleY.keys.Length == 0 ? 1f : ScaleY.Evaluate(timeForAnim)), _originalLocalScale.z);
        // Runs after the ScaleY branch, so uniform Scale wins when both are set; a ScaleY curve
        // with no keys keeps the original height.
        if (AnimateScale)
            scale = _originalLocalScale * Scale.Evaluate(timeForAnim);
        if (_cachedTransform.localScale != scale)
            _cachedTransform.localScale = scale;
        // Position is rewritten every time the clock moves, even when neither axis is animated,
        // which puts the object back at its original position.
        _cachedTransform.localPosition = _originalLocalPosition + new Vector3(AnimateX ? X.Evaluate(timeForAnim) * OffsetX : 0f, AnimateY ? Y.Evaluate(timeForAnim) * OffsetY : 0f, 0f);
        if (AnimateAlpha)
        {
            var alpha = Alpha.Evaluate(timeForAnim);
            SetAlpha(alpha);
        }
        _oldElapsedTimeForAnimation = _elapsedTimeForAnimation;
    }

    /// <summary>
    /// Returns the world point of the original local position plus the full OffsetX/OffsetY and the
    /// extra offset, falling back to the current position before Start has run; the transform needs
    /// a parent.
    /// </summary>
    public Vector3 GetPositionWithOffsets(Vector3 additionnalOffset)
    {
        var position = _originalLocalPosition;
        if (position.x == float.MinValue)
            position = _cachedTransform.localPosition;
        position += new Vector3(OffsetX, OffsetY, 0f);
        position += additionnalOffset;
        return _cachedTransform.parent.TransformPoint(position);
    }

    public void SetAlpha(float alpha)
    {
        for (int i = 0; i < _childSprites.Length; i++)
        {
            var sprite = _childSprites[i];
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
        }
        for (int i = 0; i < _childTextMeshes.Length; i++)
        {
            var textMesh = _childTextMeshes[i];
            textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, alpha);
            if (textMesh.useGradient)
            {
                textMesh.color2 = new Color(textMesh.color2.r, textMesh.color2.g, textMesh.color2.b, alpha);
            }
        }
        // Vertex colors are used only when there are no child sprites or text meshes; an alpha of
        // 0.5 becomes byte 127 because the cast truncates 127.5.
        if ((_childSprites.Length == 0 && _childTextMeshes.Length == 0) && _cachedMeshFilter != null)
        {
            Color32[] meshColors = _cachedMeshFilter.mesh.colors32;
            for (int i = 0; i < meshColors.Length; i++)
            {
                meshColors[i].a = (byte)(alpha * 255);
            }
            _cachedMeshFilter.mesh.colors32 = meshColors;
        }
    }

    /// <summary>
    /// Call this after moving or rescaling the object from outside, otherwise the next animated
    /// frame snaps it back to the old values.
    /// </summary>
    public void UpdateOriginalPositionAndScale()
    {
        _originalLocalPosition = _cachedTransform.localPosition;
        _originalLocalScale = _cachedTransform.localScale;
    }

    public void SetOriginalLocalScale(Vector3 scale)
    {
        _originalLocalScale = scale;
    }

    /// <summary>
    /// Callbacks run before _currentState changes, so CurrentState still reports the old state
    /// inside them. EasingIn and EasingOut keep the clock, so reversing mid-ease continues from the
    /// current pose, while Hidden and Shown jump the clock to one end.
    /// </summary>
    private void SetState(States newState)
    {
        if (newState == States.Hidden)
        {
            _elapsedTimeForAnimation = 0f;
            if (OnHidden != null)
                OnHidden();
        }
        else if (newState == States.Shown)
        {
            _elapsedTimeForAnimation = 1f + AnimationDelay;
            if (OnShown != null)
                OnShown();
        }
        else if (newState == States.EasingOut)
        {
            if (OnEasingOut != null)
                OnEasingOut.Invoke();
        }
        _elapsedTimeInState = 0.0f;
        _currentState = newState;
    }

    /// <summary>
    /// Gradually make the element appear
    /// </summary>
    public void EaseIn()
    {
        // From Shown the clock is already at its end, so the next Update switches straight back to
        // Shown and fires OnShown again.
        SetState(States.EasingIn);
    }

    /// <summary>
    /// Gradually make the element disappear
    /// </summary>
    public void EaseOut()
    {
        SetState(States.EasingOut);
    }

    /// <summary>
    /// Hide the element instantly
    /// </summary>
    public void Hide()
    {
        // Time in state becomes 0, so the next Update still runs once in full and applies the
        // hidden pose.
        SetState(States.Hidden);
    }

    /// <summary>
    /// Show the element instantly
    /// </summary>
    public void Show()
    {
        SetState(States.Shown);
    }
}
