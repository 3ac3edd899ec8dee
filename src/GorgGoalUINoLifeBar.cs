/// <summary>
/// Claims Gorg clear-obstacle goals only when isForTopHUDUI is false, and inherits all display
/// behavior from GorgGoalUI.
/// </summary>
public class GorgGoalUINoLifeBar : GorgGoalUI
{
    public override bool IsForGoal(GoalBase goalBase, bool IsForTopHUDUI = true)
    {
        var clearObstaclesGoal = goalBase as ClearObstacles;

        if (clearObstaclesGoal == null) return false;

        return clearObstaclesGoal.Obstacle == ClearObstacles.ObstacleType.Gorg && !IsForTopHUDUI;
    }
}
