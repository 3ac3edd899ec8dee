/*
 * Defines a goal of clearing one kind of obstacle, plus the icon and text keys that the goal
 * shows. The target is either a fixed count or, with ClearAll, the number of obstacles of the
 * chosen type in the level. Progress is LevelManager's running count for that type minus the
 * baseline that GoalBase keeps, so IsAchieved compares the two. Obstacle drives every switch here,
 * and for delivery goals ObjectDeliveryIcon also picks the icon.
 */
using System;
using UnityEngine;

[Serializable]
public class ClearObstacles : GoalBase
{
    /// <summary>
    /// GetCompletedValue passes a member's name to LevelManager as a lookup key, so renaming a
    /// member changes which match count it reads.
    /// </summary>
    public enum ObstacleType
    {
        Frozen,
        BoovCluster,
        ObjectDelivery,
        Bomb,
        BoovBaby,
        Switch,
        Gorg
    }

    public enum ObjectDeliveryIcons
    {
        Default,
        PurpleSlush,
        OrangeSlush,
        GreenSlush
    }
    
    public ObstacleType Obstacle;
    /// <summary>
    /// When true, MatchNumber is ignored and the target comes from the level's obstacle count.
    /// </summary>
    public bool ClearAll;
    public int MatchNumber;
    public ObjectDeliveryIcons ObjectDeliveryIcon;

    /// <summary>
    /// Each case maps the enum value to the obstacle class of the same name. For example, Bomb with
    /// ClearAll set returns however many Bomb obstacles the level reports, and without it returns
    /// MatchNumber. Only a value outside the enum reaches the final 0.
    /// </summary>
    public override int GetCompletionValueForLevel(Level level)
    {
        switch (Obstacle)
        {
            case ObstacleType.Frozen:
                return ClearAll ? level.GetObstacleCount(typeof(Frozen)) : MatchNumber;
            case ObstacleType.BoovCluster:
                return ClearAll ? level.GetObstacleCount(typeof(BoovCluster)) : MatchNumber;
            case ObstacleType.ObjectDelivery:
                return ClearAll ? level.GetObstacleCount(typeof(ObjectDelivery)) : MatchNumber;
            case ObstacleType.Bomb:
                return ClearAll ? level.GetObstacleCount(typeof(Bomb)) : MatchNumber;
            case ObstacleType.BoovBaby:
                return ClearAll ? level.GetObstacleCount(typeof(BoovBaby)) : MatchNumber;
            case ObstacleType.Switch:
                return ClearAll ? level.GetObstacleCount(typeof(Switch)) : MatchNumber;
            case ObstacleType.Gorg:
                return ClearAll ? level.GetObstacleCount(typeof(Gorg)) : MatchNumber;
        }
        return 0;
    }

    public override int GetCompletedValue()
    {
        // The enum's name is the key, e.g. "Gorg". Subtracting the count recorded when the goal
        // started leaves out matches made before that point.
        return LevelManager.Instance.GetNumberOfObstacleMatches(Obstacle.ToString()) - _startingValue;
    }

    public override string GetLocalizationKey()
    {
        return "Goal_ClearObstacles";
    }

    /// <summary>
    /// ObjectDelivery, BoovBaby and Gorg get their own objective text; the other types reuse the
    /// general key.
    /// </summary>
    public override string GetSpecificObjectiveKey()
    {
        switch (Obstacle)
        {
            case ObstacleType.Frozen:
                return GetLocalizationKey();
            case ObstacleType.BoovCluster:
                return GetLocalizationKey();
            case ObstacleType.ObjectDelivery:
                return "Goal_ClearObstaclesDeliverObjective";
            case ObstacleType.Bomb:
                return GetLocalizationKey();
            case ObstacleType.BoovBaby:
                return "Goal_ClearObstaclesFreeObjective";
            case ObstacleType.Switch:
                return GetLocalizationKey();
            case ObstacleType.Gorg:
                return "Goal_ClearObstaclesDefeatObjective";
        }
        return string.Empty;
    }

    public override string GetIconName()
    {
        switch (Obstacle)
        {
            case ObstacleType.Frozen:
                return "icon_frozen";
            case ObstacleType.BoovCluster:
                return "icon_boovcluster";
            case ObstacleType.ObjectDelivery:
            // Every branch of this inner switch returns, so control never falls through into the
            // Bomb case.
            switch (ObjectDeliveryIcon)
            {
                case ObjectDeliveryIcons.Default:
                    // With Default, the delivery icon follows the selected character; no
                    // selection, or a name other than the three listed, falls back to the
                    // locked-level image.
                    if (!string.IsNullOrEmpty(GameFlowManager.Instance.SelectedCharacter))
                    {
                        switch (GameFlowManager.Instance.SelectedCharacter)
                        {
                            case "Oh":
                                return "icon_MotorOil";
                            case "Smek":
                                return "icon_Football";
                            case "Tip":
                                return "icon_SoftDrink";
                            default:
                                return "map_level_locked";
                        }
                    }
                    else
                    {
                        return "map_level_locked";
                    }
                case ObjectDeliveryIcons.PurpleSlush:
                    return "icon_SlushPurple";
                case ObjectDeliveryIcons.OrangeSlush:
                    return "icon_SlushOrange";
                case ObjectDeliveryIcons.GreenSlush:
                    return "icon_SlushGreen";
                default:
                    return "map_level_locked";
            }
            case ObstacleType.Bomb:
                return "icon_bomb";
            case ObstacleType.BoovBaby:
                return "icon_boovbaby";
            case ObstacleType.Switch:
                return "icon_switch";
            case ObstacleType.Gorg:
                return "icon_gorg";
        }
        // Reached only for a value outside the enum, which gives an empty icon name.
        return string.Empty;
    }
}
