/*
 * Displays a clear-obstacles goal in the HUD as an icon plus the base completion text. It sizes
 * itself from both renderers and dims both to half alpha until the goal becomes active. The base
 * Init stores the goal, then InitUI picks the icon sprite from it, and Update layers the alpha
 * change on top of the base state machine.
 */
using UnityEngine;

public class ClearObstaclesUI : GoalUI
{	
	public tk2dSprite Icon;

    private Renderer _cachedIconRenderer;
    private ClearObstacles _clearObstaclesGoal;

    /// <summary>
    /// Caches the icon renderer on first read, so Icon must be assigned before the first layout
    /// query.
    /// </summary>
    public Renderer CachedIconRenderer
    {
        get
        {
            if (_cachedIconRenderer == null)
                _cachedIconRenderer = Icon.renderer;

            return _cachedIconRenderer;
        }
    }

    // Not the specific one, only used to refresh
    public override bool IsForGoal(GoalBase goalBase, bool isForTopHUDUI = true)
    {
        return goalBase is ClearObstacles;
    }

    public override float GetWidth()
    {
        // Extents are half-sizes, so the wider half is doubled: icon extents 0.4 and text extents
        // 0.6 give a width of 1.2.
        return Mathf.Max(CachedIconRenderer.bounds.extents.x, CachedCompletionTextMeshRenderer.bounds.extents.x) * 2;
    }

    public override Vector3 GetIconPosition()
    {
        return Icon.transform.position;
    }

    public override float GetHeight()
    {
        // Starts from the icon's bounds, so the result spans only the union of both renderers.
        Bounds allBounds = CachedIconRenderer.bounds;
    	allBounds.Encapsulate(CachedIconRenderer.bounds);
        allBounds.Encapsulate(CachedCompletionTextMeshRenderer.bounds);
    	return allBounds.extents.y * 2;
    }

	protected override void InitUI()
	{
        _clearObstaclesGoal = _goal as ClearObstacles;

		if (Icon != null)
		{
            string iconName = null;

            iconName = _clearObstaclesGoal.GetIconName();

            // When the goal returns no icon name, the sprite set on the prefab stays.
            if (iconName != null)
                Icon.SetSprite(iconName);
		}
	}   

    protected override void Update()
    {
        base.Update();
        if (_goal == null)
            return;

        if (_currentState == GoalState.Inactive)
        {
            // Colors are reassigned only when an alpha is off target, so steady frames write
            // nothing; inactive goals sit at half alpha.
            if (CompletionTextMesh.color.a != 0.5f || Icon.color.a != 0.5f)
            {
                CompletionTextMesh.color = new Color(CompletionTextMesh.color.r, CompletionTextMesh.color.g, CompletionTextMesh.color.b, 0.5f);
                Icon.color = new Color(Icon.color.r, Icon.color.g, Icon.color.b, 0.5f);
            }
        }
        else if (_currentState != GoalState.Inactive)
        {
            if(CompletionTextMesh.color.a != 1f || Icon.color.a != 1f)
            {
                CompletionTextMesh.color = new Color(CompletionTextMesh.color.r, CompletionTextMesh.color.g, CompletionTextMesh.color.b, 1f);
                Icon.color = new Color(Icon.color.r, Icon.color.g, Icon.color.b, 1f);
            }
        }
    }
}
