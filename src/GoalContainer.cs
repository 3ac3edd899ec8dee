/*
 * Builds a horizontal row of goal widgets for a level and shows queued "+score" pop-ups. Assigning
 * Level clears the goal parent's children, creates one widget per goal from the first matching
 * prefab, lays them out with padding and separation bars, and can resize the background. Gameplay
 * code asks it for the unachieved goal widget that a given boov or an object delivery counts
 * toward. Scores passed to ShowScore wait in a queue, and Update shows them one at a time: it
 * scales each one in, holds it, scales it out, then hides it.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoalContainer : MonoBehaviour
{
    //******************************************************************************** Public members 
    public GameObject GoalSeparationBar;
    /// <summary>
    /// Order matters here. GetGoalUIObject takes the first prefab whose IsForGoal accepts the goal,
    /// so more specific prefabs must come before general ones.
    /// </summary>
    public List<GoalUI> GoalUIPrefabsMoreSpecificFirst = new List<GoalUI>();
    public tk2dSlicedSprite Background;

    public GameObject ScoreLabel;
    public float Padding = 4;
    public float ScorePopTime = 0.25f;
    public float ScoreStayTime = 3;
    public GameObject GoalsParent;
    public bool ContainerResize = false;
    public float ContainerMinWidth = 0;
    public float ContainerMaxWidth = 0;

    private Level _level;
    /// <summary>
    /// This value is passed to IsForGoal when prefabs are chosen, so it must be set before Level is
    /// assigned to have any effect.
    /// </summary>
    private bool _isFullFormat = true;
    /// <summary>
    /// Holds the inspector Padding from the first layout. CreateGoalsUI widens Padding to fill the
    /// container, so each rebuild must start again from this original value.
    /// </summary>
    private float? _basePadding;

    private tk2dTextMesh _cachedScoreLabelText;
    private float _originalScoreScaling;
    private float _scoreEndTime;
    private float _scoreDisappearTime;
    private float _currentScoreTimer;

    private Transform _goalsParentTransform;

    private List<GoalUI> _goalUIs = new List<GoalUI>();
    private Queue<int> _queuedScoresToShow = new Queue<int>();

    public bool IsFullFormat
    {
        get
        {
            return _isFullFormat;
        }
        set
        {
            _isFullFormat = value;        
        }
    }


    /// <summary>
    /// Fetched lazily so it works even when Level is assigned before Awake runs.
    /// </summary>
    public Transform CachedGoalsParentTransform
    {
        get
        {
            if (_goalsParentTransform == null)
            {
                _goalsParentTransform = GoalsParent.transform;
            }
            return _goalsParentTransform;
        }
    }

    void Awake()
    {
        if (ScoreLabel != null)
        {
            _cachedScoreLabelText = ScoreLabel.GetComponent<tk2dTextMesh>();
            _originalScoreScaling = _cachedScoreLabelText.scale.x;
            // Total label lifetime is a pop-in, a stay and a pop-out. With the defaults of 0.25
            // and 3, shrinking starts at 3.25 seconds and the label hides after 3.5 seconds.
            _scoreEndTime = ScoreStayTime + 2 * ScorePopTime;
            _scoreDisappearTime = ScoreStayTime + ScorePopTime;

            ScoreLabel.SetActive(false);
  
        }
    }

    private void Update()
    {
        // During a Slushious challenge no score is shown, and queued scores stay in the queue.
        if (ScoreLabel != null && !LevelManager.Instance.Level.IsSlushiousChallenge)
        {
            //show queued score
            if (ScoreLabel.activeSelf)
            {
                _currentScoreTimer += Time.deltaTime;

                //hide at the end.
                if (_currentScoreTimer > _scoreEndTime)
                {
                    _currentScoreTimer = 0;
                    ScoreLabel.SetActive(false);
                }
                //if needs to disappear hide
                else if (_currentScoreTimer > _scoreDisappearTime)
                {
                    // The label shrinks linearly during the last ScorePopTime. With the defaults,
                    // at a timer of 3.375 the scale is 1 - 0.125/0.25 = 0.5 of the original.
                    float scale = _originalScoreScaling * (1 - Mathf.Min(1, (_currentScoreTimer - _scoreDisappearTime) / ScorePopTime));
                    _cachedScoreLabelText.scale = new Vector3(scale, scale, 1);

                }

                //if pop in pop in pop in
                else if (_currentScoreTimer <= ScorePopTime)
                {
                    // The label grows from zero to full size over the first ScorePopTime. Between
                    // the pop-in and pop-out windows, the scale is left at its last value.
                    float scale = _originalScoreScaling * Mathf.Min(1, _currentScoreTimer / ScorePopTime);
                    _cachedScoreLabelText.scale = new Vector3(scale, scale, 1);
                }
            }
            else if (_queuedScoresToShow.Count > 0)
            {
                // Starting at zero scale makes the pop-in grow from nothing. The timer is already
                // back at zero from the previous hide.
                _cachedScoreLabelText.scale = Vector3.zero;
                _cachedScoreLabelText.text = "+" + _queuedScoresToShow.Dequeue();
                ScoreLabel.SetActive(true);
            }
        }
    }

    public void ShowScore(int score)
    {
        if (ScoreLabel == null)
        {
            return;
        }
        
        // A new score never interrupts the label on screen; it waits until the previous one has
        // hidden.
        _queuedScoresToShow.Enqueue(score);
        
    }

    /// <summary>
    /// Copied onto each widget as it is created, so changing it later only affects later rebuilds.
    /// </summary>
    public bool InGoalBanner { get; set; }

    //******************************************************************************** Public methods
    public GoalUI GetGoalUIForBoov(Boov boov)
    {
        // Bombs and boov babies map to clear-obstacle goals, and the first unachieved goal of the
        // matching obstacle kind is returned. Every other boov maps to the first unachieved match
        // goal of the same color.
        if (boov is Bomb || boov is BoovBaby)
        {
            foreach (GoalUI goalUI in _goalUIs)
            {
                ClearObstacles clearObstacleGoal = goalUI.GetGoal() as ClearObstacles;
                if (clearObstacleGoal != null)
                {
                    if (clearObstacleGoal.Obstacle == ClearObstacles.ObstacleType.Bomb && boov is Bomb && !clearObstacleGoal.IsAchieved())
                    {
                        return goalUI;
                    }

                    if (clearObstacleGoal.Obstacle == ClearObstacles.ObstacleType.Switch && boov is Switch && !clearObstacleGoal.IsAchieved())
                    {
                        return goalUI;
                    }

                    if (clearObstacleGoal.Obstacle == ClearObstacles.ObstacleType.BoovBaby && boov is BoovBaby && !clearObstacleGoal.IsAchieved())
                    {
                        return goalUI;
                    }
                }
            }
        }
        else
        {
            foreach (GoalUI goalUI in _goalUIs)
            {
                MatchGoal matchGoal = goalUI.GetGoal() as MatchGoal;
                if (matchGoal != null && !matchGoal.IsAchieved() && matchGoal.Color == boov.Color)
                {
                    return goalUI;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first object-delivery goal widget whether or not its goal is achieved, or null
    /// if there is none.
    /// </summary>
    public GoalUI GetGoalUIForObjectDelivery()
    {
        foreach (GoalUI goalUI in _goalUIs)
        {
            ClearObstacles clearObstacleGoal = goalUI.GetGoal() as ClearObstacles;
            if (clearObstacleGoal != null && clearObstacleGoal.Obstacle == ClearObstacles.ObstacleType.ObjectDelivery)
            {
                return goalUI;
            }
        }
        return null;
    }

    //******************************************************************************** Private methods
    public Level Level
    {
        get
        {
            return _level;
        }

        set
        {
            // The previous widgets and bars are destroyed first, so assigning the same level again
            // still recreates everything.
            Clear();

            _level = value;

            CreateGoalsUI();
        }
    }

    private float GetContainerWidth()
    {
        return ContainerMaxWidth;
    }

    private void CreateGoalsUI()
    {
        int i;
        float totalGoalsWidth = 0;
        float currentTransformX = 0;

        if (_basePadding == null)
        {
            _basePadding = Padding;
        }
        // Padding is reset on every build so that padding added to fill an earlier layout does not
        // keep adding up.
        Padding = _basePadding.Value;

        _goalUIs.Clear();

        GoalUI goalUI = null;

        for (i = 0; i < _level.Goals.Count; i++)
        {
            goalUI = GetGoalUIObject(_level.Goals[i]);

            if (goalUI != null)
            {
                // Setting parent keeps the object's world scale by changing its localScale, so the
                // prefab's local scale is put back afterwards.
                Vector3 oldScale = goalUI.CachedTransform.localScale;

                goalUI.CachedTransform.parent = CachedGoalsParentTransform;

                goalUI.CachedTransform.localScale = oldScale;
                totalGoalsWidth += goalUI.GetWidth();

                _goalUIs.Add(goalUI);
            }
        }

        // One padding gap sits before, between and after the widgets, so n goals have n+1 gaps.
        // For example, goals 50 and 70 wide with padding 4 give a total of 120 + 12 = 132.
        totalGoalsWidth += Padding * (_goalUIs.Count + 1);
        float newBackgroundDimensionsX = totalGoalsWidth;
        
        //find the container's new width.
        if (!ContainerResize)
        {
            newBackgroundDimensionsX = GetContainerWidth();

            // When the container is wider than the goals, the extra width is split evenly across
            // the gaps. For example, 40 extra units with 3 goals adds 10 to each gap. Padding is
            // restored to its original value at the start of every rebuild.
            if (newBackgroundDimensionsX > totalGoalsWidth)
            {
                Padding += (newBackgroundDimensionsX - totalGoalsWidth) / (_goalUIs.Count + 1);
            }
        }else
        {
            // With resizing on, the row's natural width is raised to ContainerMinWidth here. The
            // maximum is applied only to the background, in ResizeContainer.
            newBackgroundDimensionsX = Mathf.Max(newBackgroundDimensionsX, ContainerMinWidth);

            if (newBackgroundDimensionsX > totalGoalsWidth)
            {
                Padding += (newBackgroundDimensionsX - totalGoalsWidth) / (_goalUIs.Count + 1);
            }
        }

        currentTransformX = Padding;

        for (i = 0; i < _goalUIs.Count; i++)
        {
            goalUI = _goalUIs[i];

            float goalWidth = goalUI.GetWidth();

            // The formula is x = currentTransformX - (width - goalWidth)/2. With width 132, a
            // 50-wide first goal at 4 lands at -37, which is 4 + 25 from the left edge at -66.
            // That is its centre if the widget's pivot is centred.
            goalUI.transform.localPosition = new Vector3(currentTransformX - (newBackgroundDimensionsX - goalWidth) * 0.5f, 0, 0);

            // Bars go only between widgets, so n goals get n-1 bars.
            if (i != _goalUIs.Count - 1)
            {
                GameObject newSeparationBar = (GameObject)(GameObject.Instantiate(GoalSeparationBar));
                newSeparationBar.name = "GoalSeparationBar" + i;
                newSeparationBar.transform.parent = CachedGoalsParentTransform;
                // An offset of half the widget width plus half the padding puts the bar in the
                // middle of the gap to the widget's right.
                newSeparationBar.transform.localPosition = goalUI.transform.localPosition + new Vector3((goalWidth + Padding) * 0.5f, 0, 0);
                if (LevelManager.Instance.Level.CompleteGoalsInOrder)
                {
                    // Set Cyan arrows
                    tk2dSprite arrow = newSeparationBar.GetComponentInChildren<tk2dSprite>();
                    arrow.SetSprite("ArrowMissions");
                    arrow.color = new Color(66 / 255.0f, 218 / 255.0f, 249 / 255.0f);
                }
                newSeparationBar.SetActive(true);
            }

            currentTransformX += goalWidth + Padding;
        }

        if (ContainerResize)
        {
            // The row's right end includes the trailing padding and is used as the background
            // width.
            ResizeContainer(currentTransformX);
        }
    }

    private void ResizeContainer(float totalGoalWidth)
    {
        if (Background == null)
        {
            return;
        }

        // The width is clamped to the range from ContainerMinWidth to ContainerMaxWidth. If the
        // minimum is larger than the maximum, the minimum wins because it is applied last.
        if (totalGoalWidth > ContainerMaxWidth)
        {
            totalGoalWidth = ContainerMaxWidth;
        }

        if (totalGoalWidth < ContainerMinWidth)
        {
            totalGoalWidth = ContainerMinWidth;
        }

        Background.dimensions = new Vector2(totalGoalWidth, Background.dimensions.y); 
    }

    private void Clear()
    {
        GameObject goalUIToDelete;

        // The loop runs backwards because unparenting a child removes it from the child list,
        // which would shift the later indices.
        for (int i = CachedGoalsParentTransform.childCount - 1; i >= 0; i--)
        {
            goalUIToDelete = CachedGoalsParentTransform.GetChild(i).gameObject;
            if (goalUIToDelete == Background || goalUIToDelete == ScoreLabel)
            {
                continue;
            }
            
            // Detaching removes the object from the parent right away, while the destroy only
            // takes effect at the end of the frame.
            goalUIToDelete.transform.parent = null;
            GameObject.DestroyObject(goalUIToDelete);
        }

        _goalUIs.Clear();
    }

    private GoalUI GetGoalUIObject(GoalBase goal)
    {
        GoalUI goalUIPrefab;

        for (int i = 0; i < GoalUIPrefabsMoreSpecificFirst.Count; i++)
        {
            goalUIPrefab = GoalUIPrefabsMoreSpecificFirst[i];

            //we loop in the reference goalUIs to see if one needs this goal
            if (goalUIPrefab.IsForGoal(goal, _isFullFormat))
            {
                GoalUI instantiatedGoalUI = (GoalUI)GameObject.Instantiate(goalUIPrefab);
                instantiatedGoalUI.Init(goal, _level);
                instantiatedGoalUI.InGoalBanner = InGoalBanner;
                return instantiatedGoalUI;
            }
        }

        // When no prefab accepts the goal, that goal gets no widget and is skipped in the layout.
        return null;
    }

    // This is to fix scaling bug regarding goal failed state
    public void ResetGoalUIs()
    {
        foreach (GoalUI goal in _goalUIs)
        {
            goal.ResetGoalUI();
        }
    }
}
