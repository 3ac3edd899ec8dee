/*
 * Slides an object in along local Y from StartPositionY to FinalPositionY after an optional delay.
 * It then runs the callback and bounces BouncingContainerTransform by driving its Y scale from
 * BouncingCurve. An interrupted slide-out is stopped and the slide resumes from the current Y.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TransitionSlideFromTop : TransitionEffect 
{
    public float StartPositionY;
    public float FinalPositionY;
    public float Duration;
    public float Delay;
    public Transform BouncingContainerTransform;
    public AnimationCurve BouncingCurve;


    private Transform _cachedTransform;
    private TransitionSlideToTop _closeTransition;
    private Action _currentCallback;

    void Awake()
    {
        _cachedTransform = transform;
        _closeTransition = GetComponent<TransitionSlideToTop>();
    }

    public override void StartEffect(Action callback)
    {
        gameObject.SetActive(true);

        _currentCallback = callback;

        StartCoroutine("SlideFromTop");
    }

    public void StopEffect()
    {
        if (_isAnimating)
        {
            StopCoroutine("SlideFromTop");
            _isAnimating = false;
        }
    }

    IEnumerator SlideFromTop()
    {
        _isAnimating = true;

        Vector3 endPosition = new Vector3(_cachedTransform.localPosition.x, FinalPositionY, _cachedTransform.localPosition.z);
        Vector3 startPosition = new Vector3(endPosition.x, StartPositionY, endPosition.z);
        float ratio = 0.0f;

        if (_closeTransition != null && _closeTransition.IsAnimating)
        {
            _closeTransition.StopEffect();
            // Example: a start of 5, an end of 0 and a current Y of 2 give a ratio of |(2 - 5) /
            // (0 - 5)| = 0.6.
            ratio = Mathf.Abs((_cachedTransform.localPosition.y - startPosition.y) / (endPosition.y - startPosition.y));
        }

        float elapsedTime = 0.0f;

        // The delay applies even when resuming an interrupted slide-out.
        while (elapsedTime < Delay)
        {
            yield return null;
            elapsedTime += Time.unscaledDeltaTime;
        }

        while (ratio < 1)
        {
            ratio += Time.unscaledDeltaTime / Duration;
            _cachedTransform.localPosition = Vector3.Lerp(startPosition, endPosition, ratio);

            yield return null;
        }

        // This is cleared before the bounce, so IsAnimating reads false and StopEffect will not
        // stop the coroutine while it bounces.
        _isAnimating = false;

        if (_currentCallback != null)
        {
            _currentCallback();
        }
        
        float bounceAnimTime = 0.0f;
        // The bounce lasts until the curve's last key, so BouncingCurve needs at least one key.
        float timeLimit = BouncingCurve.keys[BouncingCurve.length - 1].time;
        while(bounceAnimTime < timeLimit)
        {
            yield return null;
            
            bounceAnimTime += Time.unscaledDeltaTime;
            BouncingContainerTransform.localScale = new Vector3(1.0f, BouncingCurve.Evaluate(bounceAnimTime), 1.0f);
        }
    }
}
