/*
 * Base for view transitions. Each effect starts through StartEffect and may call back when done,
 * reports progress through IsAnimating, and is placed in a view's slot by its TransitionType.
 */
using System;
using UnityEngine;

public abstract class TransitionEffect : MonoBehaviour {
    
    protected bool _isAnimating;

    public TransitionType TransitionEffectType;

    protected bool _animationEnabled = true;

    public enum TransitionType
    {
        Show = 0,
        Close,
        RecoverFocus,
        LostFocus
    }

    public bool IsAnimating
    {
        get
        {
            return _isAnimating;
        }
    }

    public void EnableAnimation(bool state)
    {
        _animationEnabled = state;
    }

    public abstract void StartEffect(Action callback = null);
}
