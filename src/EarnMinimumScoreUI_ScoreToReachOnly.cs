/// <summary>
/// Claims score goals only when isForTopHUDUI is false and shows just the required score, such as
/// "3000", with no progress.
/// </summary>
public class EarnMinimumScoreUI_ScoreToReachOnly : EarnMinimumScoreUI
{
    public override bool IsForGoal(GoalBase goalBase, bool isForTopHUDUI = true)
    {
        return goalBase is EarnMinimumScore && !isForTopHUDUI;
    }

    protected override string GetCompletionText()
    {
        return (_goal as EarnMinimumScore).MinimumScore.ToString();
    }
}
