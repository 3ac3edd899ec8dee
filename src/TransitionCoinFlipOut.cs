/*
 * Flips an object out by shrinking its X scale to zero over Duration in unscaled time. It then
 * runs the callback, deactivates the object and restores its scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TransitionCoinFlipOut : TransitionEffect {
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
        Vector3 startVector = _cachedTransform.localScale;
        Vector3 endVector = new Vector3(0, startVector.y, startVector.z);

        float ratio = 0.0f;

        _isAnimating = true;

        while (ratio < 1)
        {
            yield return null;

            ratio += Time.unscaledDeltaTime / Duration;
            _cachedTransform.localScale = Vector3.Lerp(startVector, endVector, ratio);
        }

        _isAnimating = false;

        if (callback != null)
        {
            callback();
        }

        gameObject.SetActive(false);
        // Restoring the scale leaves the object at full size, which is what a later flip-in reads
        // as its target.
        _cachedTransform.localScale = startVector;
    }
}
