/*
 * Debug menu section that unlocks the Wheel of Smek, skips its cooldown by marking it available,
 * or invalidates its current reward selection, dispatching on the reflected action field name.
 */
using System;
using System.Reflection;
using UnityEngine;

public class DebugSectionWheel : DebugSection
{
    [DebugAction]
    public Action UnlockWheel;

    [DebugAction]
    public Action SkipCooldown;

    [DebugAction]
    public Action ResetWheel;
    
    public override void OnValueChanged(FieldInfo fieldInfo)
    {
        switch (fieldInfo.Name)
        {
            case "UnlockWheel":
                HomePlayerProfile.WheelOfSmek.SetAsUnlocked();
                break;

            case "SkipCooldown":
                HomePlayerProfile.WheelOfSmek.SetAsAvailable();
                break;
                
            case "ResetWheel":
                HomePlayerProfile.WheelOfSmek.InvalidateRewardSelection();
                break;
        }
    }
}
