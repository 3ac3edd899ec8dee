using System;
using UnityEngine;

/// <summary>
/// Transition that deactivates the object immediately and then runs the callback.
/// </summary>
public class TransitionHide : TransitionEffect 
{
    public override void StartEffect(Action callback = null)
    {
        gameObject.SetActive(false);

        if (callback != null)
        {
            callback();
        }
    }
}
