/*
 * Defines a goal of making MatchNumber matches of one Boov colour; progress is LevelManager's
 * count for that colour minus the baseline recorded when the goal started.
 */
using System;
using UnityEngine;

[Serializable]
public class MatchGoal : GoalBase
{
    public Boov.Colors Color;

    public int MatchNumber;

    public override int GetCompletedValue()
    {
        return LevelManager.Instance.GetNumberOfMatches(Color) - _startingValue;
    }

    public override int GetCompletionValueForLevel(Level level)
    {
        return MatchNumber;
    }

    public override string GetLocalizationKey()
    {
        return "Goal_MatchGoal";
    }

    public override string GetSpecificObjectiveKey()
    {
        return GetLocalizationKey();
    }

    public override string GetIconName()
    {
        return "icon_boov";
    }
}
