/*
 * Flips an object in by growing its X scale from zero to the scale it had when the effect started,
 * after an optional delay, using unscaled time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TransitionCoinFlipIn : TransitionEffect {
    public float Duration;
    public float Delay;

    private Transform _cachedTransform;

    void Awake()
    {
        _cachedTransform = transform;
    }

    public override void StartEffect(Action callback)
    {
        gameObject.SetActive(true);
        StartCoroutine(FlipCoin(callback));
    }

    IEnumerator FlipCoin(Action callback)
    {
        // The target is read from the current scale, so the object must be at full size when
        // StartEffect is called.
        Vector3 endVector = _cachedTransform.localScale;
        Vector3 startVector = new Vector3(0, endVector.y, endVector.z);

        _isAnimating = true;

        _cachedTransform.localScale = startVector;

        float ratio = 0.0f;
        float elapsedTime = 0.0f;

        while (elapsedTime < Delay)
        {
            yield return null;
            elapsedTime += Time.unscaledDeltaTime;
        }

        while (ratio < 1)
        {
            yield return null;

            ratio += Time.unscaledDeltaTime / Duration;
            // Lerp clamps the ratio, so overshooting 1 on the last frame still lands exactly on
            // the target.
            _cachedTransform.localScale = Vector3.Lerp(startVector, endVector, ratio);
        }

        _isAnimating = false;

        if (callback != null)
        {
            callback();
        }
    }
}
