/*
 * Slides an object out along local Y from StartPositionY to FinalPositionY over Duration in
 * unscaled time and runs the callback, leaving the object at the final position. A running
 * slide-in is stopped and the slide continues from the current Y.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TransitionSlideToTop : TransitionEffect 
{
    public float StartPositionY;
    public float FinalPositionY;
    public float Duration;

    private Transform _cachedTransform;
    private TransitionSlideFromTop _openTransition;
    private Action _currentCallback;

    void Awake()
    {
        _cachedTransform = transform;
        _openTransition = GetComponent<TransitionSlideFromTop>();
    }

    public override void StartEffect(Action callback = null)
    {
        gameObject.SetActive(true);

        _currentCallback = callback;

        StartCoroutine("SlideToTop");
    }

    public void StopEffect()
    {
        if (_isAnimating)
        {
            StopCoroutine("SlideToTop");
            _isAnimating = false;
        }
    }

    IEnumerator SlideToTop()
    {
        _isAnimating = true;

        Vector3 startPosition = new Vector3(_cachedTransform.localPosition.x, StartPositionY, _cachedTransform.localPosition.z);
        Vector3 endPosition = new Vector3(startPosition.x, FinalPositionY, startPosition.z);
        float ratio = 0.0f;

        if (_openTransition != null && _openTransition.IsAnimating)
        {
            _openTransition.StopEffect();
            // With a start of 0, an end of 8 and a current Y of 2, the ratio starts at 0.25.
            ratio = Mathf.Abs((_cachedTransform.localPosition.y - startPosition.y) / (endPosition.y - startPosition.y));
        }

        while (ratio < 1)
        {
			// Lerp clamps, so a ratio past 1 on the last step lands exactly on FinalPositionY.
			ratio += Time.unscaledDeltaTime / Duration;
            _cachedTransform.localPosition = Vector3.Lerp(startPosition, endPosition, ratio);
            
			yield return null;
        }

        if (_currentCallback != null)
        {
            // IsAnimating is still true while the callback runs.
            _currentCallback();
        }

        _isAnimating = false;
    }
}
