/*
 * Base HUD widget for one goal. It shows remaining progress as text and drives a small state
 * machine from the goal's state each frame. Init stores the goal and level, writes the first text
 * and starts in Inactive, then lets subclasses set up through InitUI and runs one Update.
 * Subclasses override IsForGoal to claim goals, and override HasProgressChanged, GetCompletionText
 * and UpdateProgress to change what is tracked and shown.
 */
using UnityEngine;

public class GoalUI : MonoBehaviour
{
    public tk2dTextMesh CompletionTextMesh;
    public tk2dSprite SuccessIcon;
    public GameObject HideOnCompletion;

    protected Level _level;
    protected GoalBase _goal;
    protected GoalState _currentState;

    private Transform _cachedTransform;
    private Renderer _cachedCompletionTextMeshRenderer;
    protected PulseAnimator[] _pulsers;
    private bool _inGoalBanner;
    /// <summary>
    /// Starting at int.MinValue makes the first comparison in HasProgressChanged normally report a
    /// change.
    /// </summary>
    protected int _oldCount = int.MinValue;

    protected enum GoalState
    {
        InProgress,
        Completed,
        Inactive,
        InGoalBanner
    }

    public bool InGoalBanner
    {
        get
        {
            return _inGoalBanner;
        }
        set
        {
            // Entering the banner state freezes the widget, because Update has no transitions out
            // of InGoalBanner; setting false does not switch the state back.
            if (value)
                SwitchState(GoalState.InGoalBanner);

            _inGoalBanner = value;
        }
    }

    public Renderer CachedCompletionTextMeshRenderer
    {
        get
        {
            if (_cachedCompletionTextMeshRenderer == null)
                _cachedCompletionTextMeshRenderer = CompletionTextMesh.renderer;

            return _cachedCompletionTextMeshRenderer;
        }
    }

    public Transform CachedTransform
    {
        get
        {
            if (_cachedTransform == null)
                _cachedTransform = transform;

            return _cachedTransform;
        }
    }

    /// <summary>
    /// The base claims no goal; each subclass returns true for the goal kinds it can display.
    /// </summary>
    public virtual bool IsForGoal(GoalBase goalBase, bool isForTopHUDUI = true)
    {
        return false;
    }

    public virtual Vector3 GetIconPosition()
    {
        return CachedTransform.position;
    }

    public bool IsCompleted()
    {
        return _goal.IsAchieved();
    }

    private void Awake()
    {
        _pulsers = GetComponentsInChildren<PulseAnimator>();
    }

    public virtual void Init(GoalBase goal, Level level)
    {
        _level = level;
        _goal = goal;

        UpdateProgress();

        SwitchState(GoalState.Inactive);

        InitUI();

        Update();
    }

    public GoalBase GetGoal()
    {
        return _goal;
    }

    public virtual float GetWidth()
    {
        return CachedCompletionTextMeshRenderer.bounds.extents.x * 2;
    }

    public virtual float GetHeight()
    {
        return CachedCompletionTextMeshRenderer.bounds.extents.y * 2;
    }

    protected virtual void InitUI()
	{
        // Nothing to be done
	}

    protected void SwitchState(GoalState state)
    {
        // The success icon shows only in Completed, and HideOnCompletion shows in every other
        // state.
        SuccessIcon.gameObject.SetActive(state == GoalState.Completed);
        HideOnCompletion.SetActive(state == GoalState.InProgress || state == GoalState.Inactive || state == GoalState.InGoalBanner);
        _currentState = state;
    }

    protected virtual bool HasProgressChanged()
    {
        var curCount = _goal.GetCompletedValue();

        if (_oldCount != curCount)
        {
            _oldCount = curCount;
            return true;
        }

        return false;
    }

    protected virtual string GetProgressChangedSound()
    {
        return "sfx_ui_score_subtract";
    }

    protected virtual void Update()
    {
        if (_goal == null)
        {
            return;
        }

        // InProgress refreshes the text on a change and moves to Completed once the goal is
        // achieved. Completed falls back if the goal stops being achieved. Inactive waits for the
        // goal to become active.
        switch (_currentState)
        {
            case GoalState.InProgress:
                if (HasProgressChanged())
                {
                    UpdateProgress();

                    // No sound plays while the level has no state or is still initializing, so
                    // setup changes stay silent.
                    if (LevelManager.Instance.CurrentState != LevelManager.GameLogicStates.None && LevelManager.Instance.CurrentState != LevelManager.GameLogicStates.Initializing)
                        AudioController.Play(GetProgressChangedSound());
                }
                if (_goal.IsAchieved())
                {
                    SwitchState(GoalState.Completed);
                }
                break;
            case GoalState.Completed:
                if (!_goal.IsAchieved())
                {
                    SwitchState(GoalState.InProgress);
                }
                break;
            case GoalState.Inactive:
                if (_goal.Active)
                {
                    SwitchState(GoalState.InProgress);
                }
                break;
            default:
                break;
        }
    }

    protected virtual void UpdateProgress()
    {
        for (int i = 0; i < _pulsers.Length; ++i)
            _pulsers[i].Pulse();

        if (CompletionTextMesh != null)
            CompletionTextMesh.text = GetCompletionText();
    }

    protected virtual string GetCompletionText()
    {
        var completionValue = _goal.GetCompletionValueForLevel(_level);
        // Shows what remains, floored at zero: with 10 needed, 12 done gives "0" and 4 done gives
        // "6".
        return Mathf.Max(completionValue - _goal.GetCompletedValue(), 0).ToString();
    }

    /// <summary>
    /// Rewrites the text and returns to Inactive, so the widget waits for the goal to activate
    /// again.
    /// </summary>
    public virtual void ResetGoalUI()
    {
        UpdateProgress();
        SwitchState(GoalState.Inactive);
    }
}
