/*
 * Opens a view by scaling ObjectTransform along the X and Y curves, with a white overlay shown
 * until near the end, then runs the callback. If the paired close transition is still running, it
 * is stopped and the open resumes from a matching time, mirroring TransitionDistortClose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TransitionDistortOpen : TransitionEffect
{
    public AnimationCurve XCurve;
    public AnimationCurve YCurve;
    public Transform ObjectTransform;
    public GameObject WhiteOverlay;

	public float Duration;

    private Transform _cachedTransform;
    private TransitionDistortClose _closeTransition;
    private Action _currentCallback;
    private float _animationRatio;

    public float AnimationRatio
    {
        get
        {
            return _animationRatio;
        }
    }

    void Awake()
    {
        _cachedTransform = ObjectTransform;
        TransitionDistortClose[] transEffects = GetComponents<TransitionDistortClose>();

        for (int i = 0; i < transEffects.Length; i++)
        {
            // Only a sibling transition typed Close is paired; the first match wins.
            if (transEffects[i].TransitionEffectType == TransitionType.Close)
            {
                _closeTransition = transEffects[i];
                break;
            }
        }
    }

    public override void StartEffect(Action callback)
    {
        if (_animationEnabled)
        {
            ObjectTransform.gameObject.SetActive(true);
            WhiteOverlay.SetActive(true);

            _currentCallback = callback;

            StartCoroutine("DistortOpen");
        }
        else
        {
            // With animation disabled the callback runs first and the object is simply activated.
            if (callback != null)
            {
                callback();
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
    }

    public void StopEffect()
    {
        if (_isAnimating)
        {
            StopCoroutine("DistortOpen");
            _isAnimating = false;
        }
    }

    IEnumerator DistortOpen()
    {
        _isAnimating = true;

        float animTime = 0.0f;
        // The overlay is switched off during the last 0.25 seconds.
        float switchPoint = Duration - 0.25f;

        // The scale is set to the curves' start before the interruption check, so the catch-up
        // below compares against that start size.
        ObjectTransform.localScale = new Vector3(XCurve.Evaluate(animTime), YCurve.Evaluate(animTime), 1.0f);

		AudioController.Play("sfx_ui_open");

        if (_closeTransition != null && _closeTransition.IsAnimating)
        {
            _closeTransition.StopEffect();
            // Close progress is mirrored: with a Duration of 0.4 and the close 25% done, the open
            // starts at 0.3 seconds.
            animTime = Duration * (1.0f - _closeTransition.AnimationRatio);

            float newX = XCurve.Evaluate(animTime);
            float newY = YCurve.Evaluate(animTime);

            // Without yielding, time advances in whole frame steps until both curves reach at
            // least the current scale, or until Duration is hit.
            while ((newX < _cachedTransform.localScale.x || newY < _cachedTransform.localScale.y) && animTime < Duration)
            {
                animTime += Time.unscaledDeltaTime;

                newX = XCurve.Evaluate(animTime);
                newY = YCurve.Evaluate(animTime);
            }
        }

        while (animTime < Duration)
        {
            animTime += Time.unscaledDeltaTime;

            _animationRatio = animTime > Duration ? 1.0f : animTime / Duration;

            ObjectTransform.localScale = new Vector3(XCurve.Evaluate(animTime), YCurve.Evaluate(animTime), 1.0f);
            if (animTime >= switchPoint)
            {
                WhiteOverlay.SetActive(false);
            }

            yield return null;
        }

        _isAnimating = false;

        if (_currentCallback != null)
        {
            _currentCallback();
        }
    }
}
