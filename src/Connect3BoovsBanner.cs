/*
 * Animates a looping hint in which a hand sweeps left along the lower half of an ellipse, pauses
 * on the first piece, then slides right while a link stretches behind it and each piece it passes
 * takes the activated color. A private HandState machine, advanced from Update and changed only
 * through SetState, cycles CircularMoving, Paused, Selecting, Finished and back. SetState sets the
 * hand speed for each phase and resets the colors and link at the start of every loop. On the
 * second loop a close button scales in, and its dot spins on every frame it is active.
 */
using UnityEngine;
using System;
using System.Collections;
public class Connect3BoovsBanner : MonoBehaviour
{
    /// <summary>
    /// Starts as a no-op delegate, so invoking it needs no subscriber; Hide passes this banner to
    /// it after deactivating the object.
    /// </summary>
    public Action<Connect3BoovsBanner> OnHidden = (_) => { };
    public GameObject Hand;
    public tk2dSprite Boov1, Boov2, Boov3;
    public GameObject LinkContainer;
    public GameObject Link;
    public tk2dUIItem CloseButton;
    public UIAnimator CloseButtonAnimator;
    public Transform ButtonDot;
    private Transform _cachedHandTransform;
    private Vector3 _cachedZAxis = new Vector3(0, 0, 1);
    /// <summary>
    /// Ellipse centre and half-axes; _xLeft and _xRight equal _xCenter minus and plus _halfWidth
    /// (25 − 101 = −76, 25 + 101 = 126), so both ends of the path sit at y = _yCenter.
    /// </summary>
    private float _xCenter = 25, _yCenter = 18, _halfHeight = 36, _halfWidth = 101;
    private float _xLeft = -76, _xRight = 126;
    private float _speed;
    private HandState _handState;
    private float _timeSpendWaiting;
    private Color _originalColor, _activatedColor;
    private float _originalLinkWidth;
    /// <summary>
    /// Counts entries into CircularMoving; the SetState call in Awake makes it 1, so the value 2
    /// marks the second loop.
    /// </summary>
    private int _handLoopCounter;
    private void Awake()
    {
        //set transform
        this._cachedHandTransform = Hand.transform;
        this._cachedHandTransform.localPosition = new Vector3(this._xRight, this._yCenter, -2);

        //set initial color
        this._originalColor = Boov1.color;
        this._activatedColor = new Color(0.4f, 0.9137f, 0.9255f, 1);

        //set speed and State
        this._speed = -800; //for the first cycle it has angular speed
        // Measured before SetState resets the container scale; TraceInstructionsLink divides by it
        // to turn a target width into a scale factor.
        _originalLinkWidth = Link.renderer.bounds.extents.x * 2;
        SetState(HandState.CircularMoving);
    }
    private void Update()
    {
        //close button: rotate dot
        if(CloseButton.gameObject.activeSelf)
        {
            float framesPerSecond = 1 / Time.deltaTime;
            // Turns 360 / fps / 2 = 180 × deltaTime degrees per frame, half a turn per second
            // clockwise; at 60 fps that is 3 degrees a frame.
            ButtonDot.Rotate(_cachedZAxis, -((360 / framesPerSecond / 2)));
        }

        //move hand weirdly
        switch(this._handState)
        {
            case HandState.CircularMoving:
                // The button pops in once, on the first frame of the second loop: the coroutine
                // activates it at once, and the counter stays at 2 for the whole loop.
                if(this._handLoopCounter == 2 && !CloseButton.gameObject.activeSelf) StartCoroutine(ScaleCloseButton());
                MoveAroundEllipse();
            break;
            case HandState.Paused:
                this._timeSpendWaiting += Time.deltaTime;
                if(this._timeSpendWaiting >= 0.25f) SetState(HandState.Selecting);
            break;
            case HandState.Selecting:
                MoveInStraightLine();
                TraceInstructionsLink();
                if(_cachedHandTransform.localPosition.x >= Boov2.transform.localPosition.x) Boov2.color = _activatedColor;
                if(_cachedHandTransform.localPosition.x >= Boov3.transform.localPosition.x) Boov3.color = _activatedColor;
            break;
            case HandState.Finished:
                this._timeSpendWaiting += Time.deltaTime;
                if(this._timeSpendWaiting >= 0.5f) SetState(HandState.CircularMoving);
            break;
        }
    } 
    private void Hide()
    {
        this.gameObject.SetActive(false);
        if(OnHidden != null) OnHidden.Invoke(this);
    }
    private void SetState(HandState newState)
    {
        this._handState = newState;
        _timeSpendWaiting = 0;

        switch(newState)
        {
            case HandState.Paused: 
                this._speed = 400;
                this.Boov1.color = this._activatedColor; 
                StartCoroutine(ScaleFirstBoov());
                break;
            case HandState.Finished: this._speed = -800; break;
            case HandState.CircularMoving:
                this._handLoopCounter++;
                ResetInstructions();
            break;
        }
    }
    IEnumerator ScaleFirstBoov()
    {
        float ratio = 0;
        Vector3 scaleVector = new Vector3(1.1f, 1.1f, 1.1f);
        while(ratio < 1)
        {
            // Each phase lasts about 0.05 s; Lerp clamps the overshoot on the last frame, so the
            // scale ends exactly at 1.1 and then at one.
            ratio += Time.deltaTime/0.05f;
            Boov1.transform.localScale = Vector3.Lerp(Vector3.one, scaleVector, ratio);
            yield return null;
        }
        ratio = 0;
        while(ratio < 1)
        {
            ratio += Time.deltaTime/0.05f;
            Boov1.transform.localScale = Vector3.Lerp(scaleVector, Vector3.one, ratio);
            yield return null;
        }
    }
    IEnumerator ScaleCloseButton()
    {
        CloseButton.gameObject.SetActive(true);
        float ratio = 0;
        Vector3 scaleVector = new Vector3(1.1f, 1.1f, 1.1f);
        while(ratio < 1)
        {
            ratio += Time.deltaTime/0.2f;
            CloseButton.transform.localScale = Vector3.Lerp(Vector3.zero, scaleVector, ratio);
            yield return null;
        }
        ratio = 0;
        while(ratio < 1)
        {
            ratio += Time.deltaTime/0.1f;
            CloseButton.transform.localScale = Vector3.Lerp(scaleVector, Vector3.one, ratio);
            yield return null;
        }
        // Runs only after the scale has settled at one, so the animator receives the final scale
        // before EaseIn starts.
        CloseButtonAnimator.UpdateOriginalValues();
        CloseButtonAnimator.EaseIn();
    }
    void MoveAroundEllipse()
    {
        float x = this._cachedHandTransform.localPosition.x + this._speed * Time.deltaTime;
        if(x < this._xLeft)
        {
            x = this._xLeft;
            // Clamping before y is computed keeps the square root's argument at zero or above at
            // the left end.
            SetState(HandState.Paused);
        }
        // Lower half of the ellipse: y = _yCenter − _halfHeight·√(1 − ((x −
        // _xCenter)/_halfWidth)²). At x = 126 or −76 the root is 0 and y = 18; at x = 25 it is 36
        // and y = −18, the lowest point.
        float y = -Mathf.Sqrt(_halfHeight*_halfHeight*(-((x-_xCenter)*(x-_xCenter))/(_halfWidth*_halfWidth)+1)) + _yCenter;
        this._cachedHandTransform.localPosition = new Vector3(x, y, -2);
    }
    void MoveInStraightLine()
    {
        float x = this._cachedHandTransform.localPosition.x + this._speed * Time.deltaTime;
        if(x > this._xRight)
        {
            x = this._xRight;
            SetState(HandState.Finished);
        }
        this._cachedHandTransform.localPosition = new Vector3(x, this._yCenter, -2);
    }
    void TraceInstructionsLink()
    {
        // Link length is the hand's distance from the container minus a 22-unit margin; a 122-unit
        // gap gives 100, applied as 100 / _originalLinkWidth on x with y held at 0.6.
        float width = Mathf.Abs(this._cachedHandTransform.localPosition.x - LinkContainer.transform.localPosition.x) - 22;
        LinkContainer.transform.localScale = new Vector3(width / _originalLinkWidth, 0.6f, 1);
    }
    void ResetInstructions()
    {
        Boov1.color = this._originalColor;
        Boov2.color = this._originalColor;
        Boov3.color = this._originalColor;
        // Undoes TraceInstructionsLink so each loop starts with the link at its unscaled width.
        LinkContainer.transform.localScale = Vector3.one;
    }
    private enum HandState
    {
        CircularMoving,
        Paused,
        Selecting,
        Finished
    }
}
