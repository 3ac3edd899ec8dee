/*
 * Shows a Gorg-clearing goal as an icon, a count and an animated health bar averaged over every
 * Gorg in the level. HasProgressChanged sums all Gorg HP to detect hits. UpdateProgress computes
 * the average remaining HP ratio and starts the bar coroutine, which eases the bar, the percentage
 * and the color toward that ratio. The Gorg list is found by scanning the level objects and is
 * cleared on reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GorgGoalUI : GoalUI
{
    public tk2dSprite Icon;
    public tk2dClippedSprite ProgressBarFill;
    public tk2dSprite IconBackground;
    public tk2dTextMesh PercentText;

    public Color FullColor = Color.green;
    public Color HalfColor = Color.yellow;
    public Color EmptyColor = Color.red;

    private List<Gorg> _gorgs;
    private Bounds _bounds;
    private Renderer _cachedIconRenderer;
    private float _ratio;
    private bool _updatingProgressBar;

    /// <summary>
    /// A default Bounds has zero extents, so the children's bounds are measured on first use and
    /// kept afterwards.
    /// </summary>
    public Bounds CachedBounds
    {
        get
        {
            if (_bounds.extents.x == 0f)
                _bounds = BoundsHelper.GetRendererBoundsInChildren(CachedTransform, CachedTransform);

            return _bounds;
        }
    }

    public Renderer CachedIconRenderer
    {
        get
        {
            if (_cachedIconRenderer == null)
                _cachedIconRenderer = Icon.renderer;

            return _cachedIconRenderer;
        }
    }

    public override void Init(GoalBase goal, Level level)
    {
        // base.Init calls UpdateProgress, and the bar animation starts from the current clip, so
        // the bar is set full first and drains from there.
        ProgressBarFill.clipTopRight = new Vector2(1, 1);
        base.Init(goal, level);
    }

    public override bool IsForGoal(GoalBase goalBase, bool isForTopHUDUI = true)
    {
        var clearObstaclesGoal = goalBase as ClearObstacles;

        if (clearObstaclesGoal == null) return false;

        return clearObstaclesGoal.Obstacle == ClearObstacles.ObstacleType.Gorg;
    }

    public override float GetWidth()
    {
        return CachedBounds.extents.x * 2;
    }

    public override Vector3 GetIconPosition()
    {
        return Icon.transform.position;
    }

    public override float GetHeight()
    {
        Bounds allBounds = CachedIconRenderer.bounds;
        allBounds.Encapsulate(CachedIconRenderer.bounds);
        allBounds.Encapsulate(CachedCompletionTextMeshRenderer.bounds);
        return allBounds.extents.y * 2;
    }

    protected override void InitUI()
    {
        if (Icon != null)
        {
            string iconName = null;

            iconName = (_goal as ClearObstacles).GetIconName();

            if (iconName != null)
                Icon.SetSprite(iconName);
        }
    }	

    /// <summary>
    /// Null outside Gorg battles or when no Gorg exists. The list is created only on the first Gorg
    /// found, so a non-null list is never empty.
    /// </summary>
    private List<Gorg> Gorgs
    {
        get
        {
            if (!LevelManager.Instance.IsGorgBattle)
            {
                return null;
            }

            if (_gorgs == null)
            {
                for (int i = 0; i < LevelManager.Instance.Objects.Count; ++i)
                {
                    if (LevelManager.Instance.Objects[i] is Gorg)
                    {
                        if (_gorgs == null)
                            _gorgs = new List<Gorg>();

                        _gorgs.Add((Gorg)LevelManager.Instance.Objects[i]);
                    }
                }
            }

            return _gorgs;
        }
    }

    protected override bool HasProgressChanged()
    {
        // Without Gorgs the count stays -1; with them it is the HP total, so a hit on any Gorg
        // changes it.
        int curCount = -1;

        if (Gorgs != null)
        {
            curCount = 0;
            for (int i = 0; i < Gorgs.Count; ++i)
                curCount += Gorgs[i].CachedDamageable.HP;
        }

        if (_oldCount != curCount)
        {
            _oldCount = curCount;
            return true;
        }

        return false;
    }

	protected override void UpdateProgress()
	{
        if (Gorgs == null)
            _ratio = 1f;
        else
        {
            _ratio = 0f;
            for (int i = 0; i < Gorgs.Count; ++i)
                _ratio += Gorgs[i].CachedDamageable.RemainingHPRatio;


            // Average remaining HP: two Gorgs at 1.0 and 0.5 give 0.75. Outside a battle the bar
            // stays full at 1; the non-empty list rules out division by zero.
            _ratio = _ratio / Gorgs.Count;
        }

        var completionValue = _goal.GetCompletionValueForLevel(_level);
        if (CompletionTextMesh != null)
        {
            CompletionTextMesh.text = completionValue.ToString();
            // The count is shown only when the completion value is above 1.
            CachedCompletionTextMeshRenderer.enabled = completionValue > 1;
        }
        

        StartCoroutine(UpdateProgressBar());
    }

    public IEnumerator UpdateProgressBar()
    {
        // Only one animation runs at a time. The running one reads _ratio every frame, so a newer
        // ratio still becomes its target.
        if (_updatingProgressBar) yield break;

        _updatingProgressBar = true;

        Vector2 clipTopRight = ProgressBarFill.clipTopRight;
        float oldRatio = clipTopRight.x;
        float elapsedTime = 0f;
        int lastPercent = -1;
        while (elapsedTime <= 1)
        {
            var ratio = Mathf.Lerp(oldRatio, _ratio, elapsedTime);
            ProgressBarFill.clipTopRight = new Vector2(ratio, 1f);
            var newPercent = (int)(ratio * 100);

            if (lastPercent != newPercent)
            {
                if (PercentText != null) PercentText.text = string.Format("{0}%", newPercent);	

                for (int i = 0; i < _pulsers.Length; ++i)
                    _pulsers[i].Pulse();

                lastPercent = newPercent;
            }

            yield return null;
            // Time is tripled, so the ease takes about a third of a second of unscaled time.
            elapsedTime += Time.unscaledDeltaTime * 3;
        }

        ProgressBarFill.clipTopRight = new Vector2(_ratio, 1f);
        var percentage = (int)(_ratio * 100);
        // Any remaining health shows as at least 1%: a ratio of 0.004 would otherwise print 0%.
        if (percentage == 0 && _ratio > 0)
        {
            percentage = 1;
        }

        if (PercentText != null) PercentText.text = string.Format("{0}%", percentage);

        // The color runs from empty through half to full. A ratio of 0.25 blends halfway from
        // EmptyColor to HalfColor, and 0.75 blends halfway from HalfColor to FullColor.
        if (_ratio < 0.5f)
        {
            Color col = Color.Lerp(EmptyColor, HalfColor, _ratio*2);
            ProgressBarFill.color = col;
            IconBackground.color = col;
        }
        else
        {
            Color col = Color.Lerp(HalfColor, FullColor, (_ratio-0.5f)*2);
            ProgressBarFill.color = col;
            IconBackground.color = col;       
        }

        _updatingProgressBar = false;
    }

    public override void ResetGoalUI()
    {
        // Clearing the cache makes the next access rescan the level objects.
        _gorgs = null;
        base.ResetGoalUI();
    }
}
