/*
 * Defines a goal of reaching a fixed score: the target is MinimumScore and progress is the current
 * score minus the baseline captured when the goal began.
 */
using System;
using UnityEngine;

[Serializable]
public class EarnMinimumScore : GoalBase
{
    public int MinimumScore;

    public override int GetCompletedValue()
    {
        // An inactive goal reports no progress.
        if(Active)
        {
            return LevelManager.Instance.CurrentScore - _startingValue;
        }

        return 0;
    }

    public override int GetCompletionValueForLevel(Level level)
    {
        return MinimumScore;
    }

    public override string GetLocalizationKey()
    {
        return "Goal_EarnMinimumScore";
    }

    public override string GetSpecificObjectiveKey()
    {
        return GetLocalizationKey();
    }

    public override string GetIconName()
    {
        return string.Empty;
    }
}
