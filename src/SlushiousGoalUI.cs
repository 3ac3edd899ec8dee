/*
 * Goal HUD entry for object-delivery goals with a slush icon. Init empties the progress bar and
 * tints it and the icon by slush colour. Each progress update sets a target ratio of completed
 * over required value and starts a coroutine that eases the bar's clip toward it. Width and height
 * come from the icon and completion text bounds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SlushiousGoalUI : GoalUI {

	public tk2dSprite Icon;
	public tk2dClippedSprite ProgressBarFill;	

	private UnityEngine.Renderer _cachedIconRenderer;
	private float _ratio;
	private bool _updatingProgressBar;

    public UnityEngine.Renderer CachedIconRenderer
    {
        get
        {
            if (_cachedIconRenderer == null)
            {
                _cachedIconRenderer = Icon.renderer;
            }
            return _cachedIconRenderer;
        }
    }

	// Use this for Initialization
    public override void Init(GoalBase goal, Level level)
    {
		// An x clip of 0 starts the bar empty, and the fill coroutine eases from whatever x is
		// current.
		ProgressBarFill.clipTopRight = new Vector2(0,1);
		base.Init(goal, level);
		// Icons other than the three slush values leave the bar colour and the icon sprite
		// unchanged.
		ClearObstacles g = goal as ClearObstacles;
		switch (g.ObjectDeliveryIcon) {
		case ClearObstacles.ObjectDeliveryIcons.PurpleSlush:
			ProgressBarFill.color = new Color(201f / 255f, 15f / 255f, 222f / 255f); // C90FDE
			Icon.SetSprite("icon_SlushPurple");
			break;
		case ClearObstacles.ObjectDeliveryIcons.OrangeSlush:
			ProgressBarFill.color = new Color(1f, 78f / 255f, 27f / 255f); // FF4E1B
			Icon.SetSprite("icon_SlushOrange");
			break;
		case ClearObstacles.ObjectDeliveryIcons.GreenSlush:
			ProgressBarFill.color = new Color(131f / 255f, 211f / 255f, 0f / 255f); // 83d300
			Icon.SetSprite("icon_SlushGreen");
			break;
		}
	}

	public override bool IsForGoal(GoalBase goalBase, bool isForTopHUDUI = true) {
		ClearObstacles g = goalBase as ClearObstacles;
		if(g == null) {
			return false;
		}
		return g.Obstacle == ClearObstacles.ObstacleType.ObjectDelivery &&
			(g.ObjectDeliveryIcon == ClearObstacles.ObjectDeliveryIcons.GreenSlush || g.ObjectDeliveryIcon == ClearObstacles.ObjectDeliveryIcons.OrangeSlush || g.ObjectDeliveryIcon == ClearObstacles.ObjectDeliveryIcons.PurpleSlush);
	}

    // for resizing the boxes
    public override float GetWidth()
    {
        // Twice the larger half-width of the icon and the text, which is the wider of the two.
        return Mathf.Max(CachedIconRenderer.bounds.extents.x, CachedCompletionTextMeshRenderer.bounds.extents.x) * 2;
    }

    // for the position of the goal Icon
    public override UnityEngine.Vector3 GetIconPosition()
    {
        return Icon.transform.position;
    }

    // for resizing the boxes
    public override float GetHeight()
    {
        // Start from the icon's bounds so the height covers only the icon and the text.
        UnityEngine.Bounds b = CachedIconRenderer.bounds;

        // The height is the vertical span of the icon and text bounds together. For example, an
        // icon spanning 0 to 40 and text spanning -20 to 10 give 60.
        b.Encapsulate(CachedIconRenderer.bounds);
        b.Encapsulate(CachedCompletionTextMeshRenderer.bounds);

        return b.extents.y * 2;
    }

    protected override void InitUI()
    {
        // set the icon sprite we want to use
        if (Icon != null)
        {
            string iconName = null;

            iconName = (_goal as ClearObstacles).GetIconName();

            if (iconName != null)
            {
                Icon.SetSprite(iconName);
            }
        }
    }

    protected override void UpdateProgress()
    {
        base.UpdateProgress();
		//updating the progress bar !
        _ratio = (float)_goal.GetCompletedValue() / (float)_goal.GetCompletionValueForLevel(_level);
		StartCoroutine (UpdateProgressBar ());
    }

	public IEnumerator UpdateProgressBar() {
		// Only one fill coroutine runs at a time, and a call made during a run exits. The running
		// coroutine reads _ratio every frame, so it still heads toward the newest target.
		if (_updatingProgressBar) {
				yield break;
		}
		_updatingProgressBar = true;
				
		float oldRatio = ProgressBarFill.clipTopRight.x;
		float elapsedTime = 0;
		// Each frame lerps from the clip x read at the start toward _ratio by the elapsed seconds,
		// over about one second.
		while (elapsedTime <= 1) {
			float ratio = Mathf.Lerp(oldRatio, _ratio, elapsedTime);  
			ProgressBarFill.clipTopRight = new Vector2(ratio, 1);
			yield return null;
			elapsedTime += Time.deltaTime;
		}

		_updatingProgressBar = false;
	}
}
