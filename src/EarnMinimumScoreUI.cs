/*
 * Shows a minimum-score goal as "earned/required" text, plays a rising sound on each change and
 * dims the text while the goal is inactive. It replaces the base change check and text but keeps
 * the base state machine, then applies the alpha after base.Update.
 */
using UnityEngine;

public class EarnMinimumScoreUI : GoalUI
{
    public override bool IsForGoal(GoalBase goalBase, bool isForTopHUDUI = true)
    {
        return goalBase is EarnMinimumScore;
    }

    protected override string GetCompletionText()
    {
        // For 1500 earned of 3000 required, this yields "1500/3000".
        return (_goal as EarnMinimumScore).GetCompletedValue() + "/" + (_goal as EarnMinimumScore).MinimumScore.ToString();
    }

    protected override bool HasProgressChanged()
    {
        // _oldCount starts at int.MinValue, so the first check after activation normally reports a
        // change.
        int completedValue = (_goal as EarnMinimumScore).GetCompletedValue();

        if (_oldCount != completedValue)
        {
            _oldCount = completedValue;
            return true;
        }

        return false;
    }

    protected override void Update()
    {
        base.Update();
        if (_goal == null) return;

        if (_currentState == GoalState.Inactive)
        {
            if (CompletionTextMesh.color.a != 0.5f)
                CompletionTextMesh.color = new Color(CompletionTextMesh.color.r, CompletionTextMesh.color.g, CompletionTextMesh.color.b, 0.5f);
        }
        else if (_currentState != GoalState.Inactive)
        {
            if (CompletionTextMesh.color.a != 1f)
                CompletionTextMesh.color = new Color(CompletionTextMesh.color.r, CompletionTextMesh.color.g, CompletionTextMesh.color.b, 1f);
        }
    }

    protected override string GetProgressChangedSound()
    {
        return "sfx_ui_score_add";
    }
}
