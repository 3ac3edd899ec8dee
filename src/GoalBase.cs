/*
 * Base for level goals. Each subclass gives a target for the level and a progress count measured
 * from the baseline set through SetStartingValue, and IsAchieved compares the two using the level
 * that LevelManager currently holds.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class GoalBase
{
    protected int _startingValue;
    public bool Active = true;
    public int CompletionScore = 2000;
    
    public abstract int GetCompletionValueForLevel(Level level);
    public abstract int GetCompletedValue();
    public abstract string GetLocalizationKey();
    public abstract string GetSpecificObjectiveKey();
    public abstract string GetIconName();

    public virtual bool IsAchieved()
    {
        return GetCompletedValue() >= GetCompletionValueForLevel(LevelManager.Instance.Level);
    }
    
    public void SetStartingValue(int value)
    {
        _startingValue = value;
    }
}
