/*
 * Slides an object out along local X from StartPositionX to FinalPositionX over Duration in
 * unscaled time, runs the callback, then puts the object back at StartPositionX. A running
 * slide-in is stopped and the slide-out continues from the current X.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TransitionSlideToSide : TransitionEffect 
{
    public float StartPositionX;
    public float FinalPositionX;
    public float Duration;

    private Transform _cachedTransform;
    private TransitionSlideFromSide _openTransition;
    private Action _currentCallback;

    void Awake()
    {
        _cachedTransform = transform;
        _openTransition = GetComponent<TransitionSlideFromSide>();
    }

    public override void StartEffect(Action callback = null)
    {
        // The object is activated first so that the coroutine can run.
        gameObject.SetActive(true);

        _currentCallback = callback;

        StartCoroutine("SlideToSide");
    }

    public void StopEffect()
    {
        if (_isAnimating)
        {
            StopCoroutine("SlideToSide");
            _isAnimating = false;
        }
    }

    IEnumerator SlideToSide()
    {
        _isAnimating = true;

        Vector3 startPosition = new Vector3(StartPositionX, _cachedTransform.localPosition.y, _cachedTransform.localPosition.z);
        Vector3 endPosition = new Vector3(FinalPositionX, startPosition.y, startPosition.z);
        float ratio = 0.0f;

        if (_openTransition != null && _openTransition.IsAnimating)
        {
            _openTransition.StopEffect();
            // With a start of 0, an end of 10 and a current X of 3, the ratio starts at 0.3.
            ratio = Mathf.Abs((_cachedTransform.localPosition.x - startPosition.x) / (endPosition.x - startPosition.x));
        }

        while (ratio < 1)
        {
			ratio += Time.unscaledDeltaTime / Duration;
            _cachedTransform.localPosition = Vector3.Lerp(startPosition, endPosition, ratio);
            
			yield return null;
        }

        // The callback sees the object at the final position with IsAnimating still true; the
        // reset to the start comes after it.
        if (_currentCallback != null)
        {
            _currentCallback();
        }

        //reset position
        _cachedTransform.localPosition = startPosition;

        _isAnimating = false;
    }
}
