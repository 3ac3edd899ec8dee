/*
 * Slides an object in along local X from StartPositionX to FinalPositionX over Duration in
 * unscaled time, keeping Y and Z. If the paired slide-out is midway, it is stopped and the slide
 * resumes from the object's current X.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TransitionSlideFromSide : TransitionEffect {
    public float StartPositionX;
    public float FinalPositionX;
    public float Duration;

    private Transform _cachedTransform;
    private TransitionSlideToSide _closeTransition;
    private Action _currentCallback;

    void Awake()
    {
        _cachedTransform = transform;
        _closeTransition = GetComponent<TransitionSlideToSide>();
    }

    public override void StartEffect(Action callback = null)
    {
        gameObject.SetActive(true);

        _currentCallback = callback;

        StartCoroutine("SlideFromSide");
    }

    public void StopEffect()
    {
        if (_isAnimating)
        {
            StopCoroutine("SlideFromSide");
            _isAnimating = false;
        }
    }

    IEnumerator SlideFromSide()
    {
        _isAnimating = true;

        Vector3 endPosition = new Vector3(FinalPositionX, _cachedTransform.localPosition.y, _cachedTransform.localPosition.z);
        Vector3 startPosition = new Vector3(StartPositionX, endPosition.y, endPosition.z);

        float ratio = 0.0f;

        if (_closeTransition != null && _closeTransition.IsAnimating)
        {
            _closeTransition.StopEffect();
            // Resume point: a start of 10, an end of 0 and a current X of 4 give |(4 - 10) / (0 -
            // 10)| = 0.6.
            ratio = Mathf.Abs((_cachedTransform.localPosition.x - startPosition.x) / (endPosition.x - startPosition.x));
        }

        while (ratio < 1)
        {
            
			// The position is updated before yielding, so the first step happens in the frame
			// StartEffect is called.
			ratio += Time.unscaledDeltaTime / Duration;
            _cachedTransform.localPosition = Vector3.Lerp(startPosition, endPosition, ratio);
			
			yield return null;
        }

        if (_currentCallback != null)
        {
            // The callback runs while IsAnimating is still true.
            _currentCallback();
        }

        _isAnimating = false;
    }
}
