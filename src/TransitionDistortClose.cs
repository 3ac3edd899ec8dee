/*
 * Closes a view by scaling ObjectTransform along the X and Y curves and switching on a white
 * overlay near the end, then hides the object and runs the callback. If the paired open transition
 * on the same object is still running, it is stopped and the close continues from a matching point
 * instead of restarting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TransitionDistortClose : TransitionEffect
{
    public AnimationCurve XCurve;
    public AnimationCurve YCurve;
    public Transform ObjectTransform;
    public GameObject WhiteOverlay;

    public float Duration;

    private Transform _cachedTransform;
    private TransitionDistortOpen _openTransition;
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
        TransitionDistortOpen[] transEffects = GetComponents<TransitionDistortOpen>();

        for (int i = 0; i < transEffects.Length; i++)
        {
            if (transEffects[i].TransitionEffectType == TransitionType.Show)
            {
                _openTransition = transEffects[i];
                break;
            }
        }
    }

    public override void StartEffect(Action callback)
    {
        if (_animationEnabled)
        {
            ObjectTransform.gameObject.SetActive(true);
            _currentCallback = callback;

            StartCoroutine("DistortClose");
        }
        else
        {
            // With animation disabled the callback runs at once and the object is deactivated.
            if (callback != null)
            {
                callback();
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void StopEffect()
    {
        if (_isAnimating)
        {
            StopCoroutine("DistortClose");
            _isAnimating = false;
        }
    }

    IEnumerator DistortClose()
    {
        _isAnimating = true;

        float animTime = 0.0f;
        // The overlay turns on during the last 0.15 seconds.
        float switchPoint = Duration - 0.15f;

        AudioController.Play("sfx_ui_close");

        if (_openTransition != null && _openTransition.IsAnimating)
        {
            _openTransition.StopEffect();
            // Open progress is mirrored: with a Duration of 0.5 and the open 60% done, the close
            // starts at 0.2 seconds.
            animTime = Duration * (1.0f - _openTransition.AnimationRatio);

            float newX = XCurve.Evaluate(animTime);
            float newY = YCurve.Evaluate(animTime);

            // Without yielding, time is advanced until neither curve exceeds the current scale, so
            // the close never jumps larger; it stops at Duration.
            while ((newX > _cachedTransform.localScale.x || newY > _cachedTransform.localScale.y) && animTime < Duration)
            {
                animTime += Time.unscaledDeltaTime;

                newX = XCurve.Evaluate(animTime);
                newY = YCurve.Evaluate(animTime);
            }
        }

        while (animTime < Duration)
        {
            animTime += Time.unscaledDeltaTime;

            // The ratio is capped at 1 for the open transition to read.
            _animationRatio = animTime > Duration ? 1.0f : animTime / Duration;

            // The curves are evaluated at elapsed seconds, not at the ratio.
            ObjectTransform.localScale = new Vector3(XCurve.Evaluate(animTime), YCurve.Evaluate(animTime), 1.0f);
            if (animTime >= switchPoint)
            {
                WhiteOverlay.SetActive(true);
            }

            yield return null;
        }

        ObjectTransform.gameObject.SetActive(false);
        _isAnimating = false;

        if (_currentCallback != null)
        {
            _currentCallback();
        }
    }
}
