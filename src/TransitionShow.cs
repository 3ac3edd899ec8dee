using System;
using UnityEngine;

/// <summary>
/// Transition that activates the object immediately and then runs the callback.
/// </summary>
public class TransitionShow : TransitionEffect 
{
    public override void StartEffect(Action callback = null)
    {
        gameObject.SetActive(true);

        if (callback != null)
        {
            callback();
        }
    }
}
