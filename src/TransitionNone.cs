using System;
using UnityEngine;

/// <summary>
/// Transition that changes nothing and runs the callback immediately.
/// </summary>
public class TransitionNone : TransitionEffect 
{
    public override void StartEffect(Action callback = null)
    {
        if (callback != null)
        {
            callback();
        }
    }
}
