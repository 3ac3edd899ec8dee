/*
 * Shows a color-match goal as a tinted tile icon beside the remaining count, and dims both to half
 * alpha while the goal is inactive.
 */
using UnityEngine;

public class MatchGoalUI : GoalUI
{
    public tk2dSprite Icon;

    public override bool IsForGoal(GoalBase goalBase, bool isForTopHUDUI = true)
    {
        return goalBase is MatchGoal;
    }

    protected override void InitUI()
	{
		if (Icon != null)
		{
            // The tile sprite is tinted with the goal's color. Init runs Update right after
            // InitUI, which then sets the alpha for the starting Inactive state.
            Icon.color = Boov.GetColorFromBoovColors((_goal as MatchGoal).Color);
            Icon.SetSprite("icon_BoovTile");
		}
	}

    protected override void Update()
    {
        base.Update();
        if (_goal == null)
            return;

        if (_currentState == GoalState.Inactive)
        {
            // Only the alpha changes, so the goal tint is kept, and only when either alpha is off
            // target.
            if (CompletionTextMesh.color.a != 0.5f || Icon.color.a != 0.5f)
            {
                CompletionTextMesh.color = new Color(CompletionTextMesh.color.r, CompletionTextMesh.color.g, CompletionTextMesh.color.b, 0.5f);
                Icon.color = new Color(Icon.color.r, Icon.color.g, Icon.color.b, 0.5f);
            }
        }
        else if (_currentState != GoalState.Inactive)
        {
            if (CompletionTextMesh.color.a != 1f || Icon.color.a != 1f)
            {
                CompletionTextMesh.color = new Color(CompletionTextMesh.color.r, CompletionTextMesh.color.g, CompletionTextMesh.color.b, 1f);
                Icon.color = new Color(Icon.color.r, Icon.color.g, Icon.color.b, 1f);
            }
        }
    }

    public override Vector3 GetIconPosition()
    {
        return Icon.transform.position;
    }
}
