using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Level definition asset: colours, limit, goals, star thresholds, obstacle packs and unlock rules,
/// plus a per-level A/B override copy.
/// </summary>
public class Level : ScriptableObject
{
    public enum RestrictionType
    {
        //Time limit
        TimeLimit,
        //Finite amount of moves
        LimitedMoves
    }

    public bool IsTestLevel;

	public string LevelNumber = "-";

    //Used for levels that have a specific title in localization that is not just named after the level, but rather some other key.
    //This has no effect on the title of the level editor asset file.  It will be a separate field and we can change it at any time
    //without affecting existing levels.
    public string OptionalTitleKey = string.Empty;

    /*
    Level scoring, ranking, and goal completion
    */
    //A level ending automatically means the goal is met and therefore the level is marked completed, or should be
    [HideInInspector]
    public bool EndOnGoalCompletion = true;
    //Maximum FB multiplier allowed in this level.
    public int MaximumFeelingBoovieMultiplier = 3;

    /// <summary>
    /// Ascending score thresholds, one per star; see GetStarRatingForScore.
    /// </summary>
    public System.Collections.Generic.List<int> StarRatingRequirements = new System.Collections.Generic.List<int>();

    /*
    Tutorials and objectives
    */
    //Variable used to attach one or more tutorials to this level.  If no tutorials
    //are wanted to be attached to this level, then it is safe to just leave this alone.
    public Level TutorialAttached;

    //Used to get the sequence of tutorial(s) for any level.  In the event that
    //a level should have more than one tutorial attached it, should contain
    //the name of the first tutorial file.  .Next will be populated with the next
    //tutorial file in the chain for recursion.
    public string TutorialId;

    //If a tutorial for this level is using the same obstacle pack as 
    //this level uses, then flip the toggle.  Otherwise, leave it false.
    public bool TutorialUsesSameObstaclePackAsLevel;

    public bool ProgressionGateAfterLevel;
    public string ProgressionGateId;

    //Colors that are allowed to spawn
    [HideInInspector]
    public bool Orange, Purple, Blue, Green, Yellow, Red, Pink, DarkBlue;

    //Chance for a rainbow Boov to appear.
    //Is the count down to the next rainbow boov
    [HideInInspector]
    public int RainbowSpawnRate;

    //Restriction to the level - Must be completed in x seconds, x moves etc
    [HideInInspector]
    public RestrictionType RestrictionSelected;

    [HideInInspector]
    public float TimeLimitValue;

    [HideInInspector]
    public int LimitedMovesValue;

    //Gameplay goals that need to be met to complete the level.
    [HideInInspector]
    [SerializeField]
    private List<string> _serializedGoals;

    //Objective objects to spawn on level.
    [HideInInspector]
    public int MaxObjectiveOnScreen;

    //Count down to the next objective to spawn
    [HideInInspector]
    public int ObjectiveSpawnRate;

    [HideInInspector]
    public bool SpawnObjectAtBeginning;

    [HideInInspector]
    [SerializeField]
    private int _arraySizeGoals;
    [HideInInspector]
    public bool CompleteGoalsInOrder;

    [System.Serializable]
    public class DifferentSizedBoovOdds
    {
        public float Size;
        [Range(0f, 100f)]
        public float Odds;
    }

    public List<DifferentSizedBoovOdds> DifferentSizedBoovOddsList = new List<DifferentSizedBoovOdds>();

    [System.Serializable]
    public class OtherObjectToSpawn
    {
        public LevelObject Prefab;
        public int MaxOnScreen;
        public int SpawnRate;
    }

    public List<OtherObjectToSpawn> OtherObjectsToSpawn = new List<OtherObjectToSpawn>();

    [HideInInspector]
    [SerializeField]
    private List<int> _goalSelected = new List<int>();

    [HideInInspector]
    [SerializeField]
    private List<int> _obstacleSelected = new List<int>();

    [HideInInspector]
    [SerializeField]
    private List<bool> _clearAll = new List<bool>();

    [HideInInspector]
    [SerializeField]
    private List<int> _matchNumberClearObstacle = new List<int>();

    [HideInInspector]
    [SerializeField]
    private List<int> _objectDeliveryIcon = new List<int>();

    [HideInInspector]
    [SerializeField]
    private List<int> _minimumScore = new List<int>();

    [HideInInspector]
    [SerializeField]
    private List<int> _colorSelected = new List<int>();

    [HideInInspector]
    [SerializeField]
    private List<int> _matchNumberMatchGoal = new List<int>();

    [HideInInspector]
    [SerializeField]
    private List<int> _completionScore = new List<int>();

    [HideInInspector]
    public List<RequirementBase> Requirements = new List<RequirementBase>();

    public List<InspectorVar.Resource> ObstaclePacks = new List<InspectorVar.Resource>();

    public bool IsSlushiousChallenge;

    [HideInInspector]
    public int BombDetonationCounter = 5;

    public InspectorVar.Resource BackgroundTexture;

    public InspectorVar.Resource GroundPrefab;

    public int BoovCount;

    public ScoringTable Scoring;

    // private variables
    private Dictionary<string, int> _obstacleCounts = null;
    /// <summary>
    /// Filled in together with _obstacleCounts on the first GetObstacleCount call and never reset
    /// afterwards.
    /// </summary>
    private int _totalObstacleCount;
    private List<Boov.Colors> _colors = new List<Boov.Colors>();
    private float _minBoovSize;
    private RestrictionBase _cachedRestriction;
    private List<GoalBase> _cachedGoals;

    // public accessors
    public RestrictionBase Restriction
    {
        get
        {
            return GetRestriction();
        }
    }

    public List<GoalBase> Goals
    {
        get
        {
            return GetGoals();
        }
    }

    public int DifferentBoovTypeCount
    {
        get
        {
            return _colors.Count;
        }
    }

    public float MinBoovSize
    {
        get { return _minBoovSize; }
    }

    /// <summary>
    /// Clears every cache and rebuilds the colour list and minimum size from the serialized fields
    /// each time the asset is enabled.
    /// </summary>
    private void OnEnable()
    {
        _currentAbTestingInstanceVersion = -1;
        _currentAbTestingInstance = null;
        _cachedRestriction = null;
        _cachedGoals = null;
        _colors.Clear();

        // The list order is fixed by these lines, not by the order the fields are declared in.
        if (Blue) { _colors.Add(Boov.Colors.Blue); }
        if (Green) { _colors.Add(Boov.Colors.Green); }
        if (Orange) { _colors.Add(Boov.Colors.Orange); }
        if (Pink) { _colors.Add(Boov.Colors.Pink); }
        if (Purple) { _colors.Add(Boov.Colors.Purple); }
        if (Red) { _colors.Add(Boov.Colors.Red); }
        if (Yellow) { _colors.Add(Boov.Colors.Yellow); }
        if (DarkBlue) { _colors.Add(Boov.Colors.DarkBlue); }

        // With no size odds every boov counts as size 1.
        if (DifferentSizedBoovOddsList != null && DifferentSizedBoovOddsList.Count > 0)
        {
            float minSize = float.MaxValue;
            foreach (Level.DifferentSizedBoovOdds sizeOdds in DifferentSizedBoovOddsList)
            {
                if (sizeOdds.Size < minSize)
                {
                    minSize = sizeOdds.Size;
                }
            }
            _minBoovSize = minSize;
        }
        else
        {
            _minBoovSize = 1f;
        }
    }

    /// <summary>
    /// Resets only a restriction that has already been built; before the first Restriction access
    /// this does nothing.
    /// </summary>
    public void Reset()
    {
        if (_cachedRestriction != null)
        {
            _cachedRestriction.Reset();
        }
    }

    public List<Boov.Colors> GetColors()
    {
        return _colors;
    }

    /// <summary>
    /// Built once and cached. An A/B override can put its own restriction into the copy's cache,
    /// and that is then returned in place of one built from the fields.
    /// </summary>
    private RestrictionBase GetRestriction()
    {
        if (_cachedRestriction == null)
        {
            if (RestrictionSelected == RestrictionType.TimeLimit)
            {
                TimeLimit restriction = new TimeLimit();
                restriction.Limit = TimeLimitValue;
                _cachedRestriction = restriction;
            }
            else if (RestrictionSelected == RestrictionType.LimitedMoves)
            {
                LimitedMoves restriction = new LimitedMoves();
                restriction.MaximumMoves = LimitedMovesValue;
                _cachedRestriction = restriction;
            }
        }
        return _cachedRestriction;
    }

    private List<GoalBase> GetGoals()
    {
        if (_cachedGoals == null)
        {
            _cachedGoals = new List<GoalBase>();

            // Each entry is "json;TypeName". Unknown type names are skipped; an entry with no ';'
            // throws on parts[1].
            for (int i = 0; i < _serializedGoals.Count; i++)
            {
                string[] parts = _serializedGoals[i].Split(';');
                switch (parts[1])
                {
                    case "ClearObstacles":
                        _cachedGoals.Add(MirrorsJson.DeserializeObject<ClearObstacles>(parts[0]));
                        break;
                    case "EarnMinimumScore":
                        _cachedGoals.Add(MirrorsJson.DeserializeObject<EarnMinimumScore>(parts[0]));
                        break;
                    case "MatchGoal":
                        _cachedGoals.Add(MirrorsJson.DeserializeObject<MatchGoal>(parts[0]));
                        break;
                }
            }
        }

        return _cachedGoals;
    }

    /// <summary>
    /// Level "1" is always open. A level already completed stays open. Otherwise the previous level
    /// has to be completed and no progression gate may be active.
    /// </summary>
    public bool AreRequirementsMet()
    {
        if (LevelNumber == "1")
        {
            return true;
        }

        //Get whether the previous level has been completed
        if (HomePlayerProfile.Progression.GetLevelIsCompleted("Level " + (StringExtensions.ToInt(LevelNumber)).ToString(), false))
        {
            return true;
        }

        //Or just whether the level before this one has been completed if its this level is not the current for the player
        return HomePlayerProfile.Progression.GetLevelIsCompleted("Level " + (StringExtensions.ToInt(LevelNumber) - 1).ToString(), false) && !HomePlayerProfile.Progression.ProgressionGate;
    }

    /// <summary>
    /// Same as AreRequirementsMet but without the gate check; ignoreDebugFlag is passed on to
    /// GetLevelIsCompleted.
    /// </summary>
    public bool AreRequirementsMetIgnoreProgressionGate(bool ignoreDebugFlag = false)
    {
        if (LevelNumber == "1")
        {
            return true;
        }

        //Get whether the previous level has been completed
        if (HomePlayerProfile.Progression.GetLevelIsCompleted("Level " + (StringExtensions.ToInt(LevelNumber)).ToString(), ignoreDebugFlag))
        {
            return true;
        }

        //Or just whether the level before this one has been completed if its this level is not the current for the player
        return HomePlayerProfile.Progression.GetLevelIsCompleted("Level " + (StringExtensions.ToInt(LevelNumber) - 1).ToString(), ignoreDebugFlag);
    }

    /// <summary>
    /// Counts thresholds met in order and stops at the first one missed. Example: thresholds 100,
    /// 200, 300 and a score of 250 give 2 stars; an empty list gives 0.
    /// </summary>
    public int GetStarRatingForScore(int score)
    {
        int stars = 0;
        for (int i = 0; i < StarRatingRequirements.Count; i++)
        {
            if (score < StarRatingRequirements[i])
            {
                break;
            }
            stars = i + 1;
        }
        return stars;
    }

    //Counts the number of obstacles in the level (based on the obstacle packs)
    //If type is not null - will return the count only for the objectacle of the specified type instead of the total count
    public int GetObstacleCount(System.Type type = null)
    {
        // Loads every pack once and caches the counts per type name; later changes to
        // ObstaclePacks are not picked up.
        if (_obstacleCounts == null)
        {
            _obstacleCounts = new Dictionary<string, int>();
            for (int i = 0; i < ObstaclePacks.Count; i++)
            {
                GameObject pack = Resources.Load(ObstaclePacks[i].Path, typeof(GameObject)) as GameObject;

				LevelObject[] objectsInPack = pack.transform.GetComponentsInChildren<LevelObject>(true);
                for (int j = 0; j < objectsInPack.Length; j++)
                {
                    System.Type objectType = objectsInPack[j].GetType();
                    string key = objectType.ToString();
                    if (!_obstacleCounts.ContainsKey(key))
                    {
                        _obstacleCounts[key] = 0;
                    }

                    _obstacleCounts[key]++;

                    // A Boov with no cached rigidbody is counted a second time under
                    // "ClusteredBoov", and stays in its own type count as well.
                    if (typeof(Boov).IsAssignableFrom(objectType) && (objectsInPack[j] as Boov).CachedRigidBody == null)
                    {
                        // hackily, track clustered boovs as their own type
                        if (!_obstacleCounts.ContainsKey("ClusteredBoov"))
                        {
                            _obstacleCounts["ClusteredBoov"] = 0;
                        }

                        _obstacleCounts["ClusteredBoov"]++;
                    }

                    _totalObstacleCount++;
                }
            }
        }

        int count;

        // An unknown type, or a null one, falls through to the total. For "BoovCluster" the
        // clustered boov count is returned, or the total if there is none.
        if (type != null && _obstacleCounts.TryGetValue(type.ToString(), out count))
        {
            if (type.ToString() != "BoovCluster")
            {
                return count;
            }

            if (_obstacleCounts.TryGetValue("ClusteredBoov", out count))
            {
                return count;
            }
        }

        return _totalObstacleCount;
    }

	public string GetLeaderboardName()
	{
        // Uses the selected level from GameFlowManager, not this asset. Example: "Level 12"
        // becomes "level12".
        return GameFlowManager.Instance.SelectedLevel.name.Replace(" ", string.Empty).ToLower();
	}

    // ab testing
    private Level _currentAbTestingInstance;
    private int _currentAbTestingInstanceVersion = -1;

    /// <summary>
    /// Rebuilds the override copy only when the A/B data version changes. Returns the copy when an
    /// override exists, otherwise this asset.
    /// </summary>
    public Level GetABTestingInstance()
    {
        if (_currentAbTestingInstanceVersion != Database.Instance.ABTestingData.Version)
        {
            _currentAbTestingInstanceVersion = Database.Instance.ABTestingData.Version;

            ABTestingData.LevelDataOverride overrideLevelData = Database.Instance.ABTestingData.GetLevelDataOverride(name);
            if (overrideLevelData == null)
            {
                if (_currentAbTestingInstance != null)
                {
                    Destroy(_currentAbTestingInstance);
                }

                _currentAbTestingInstance = null;
            }
            else
            {
                // Works on a copy so the overrides never touch the shared asset; Instantiate runs
                // OnEnable on the copy, which clears its caches.
                _currentAbTestingInstance = Instantiate(this) as Level;
                _currentAbTestingInstance.name = name;

                if (overrideLevelData.StarRequirements != null)
                {
                    _currentAbTestingInstance.StarRatingRequirements.Clear();
                    _currentAbTestingInstance.StarRatingRequirements.AddRange(overrideLevelData.StarRequirements);
                }

                if (overrideLevelData.Restriction != null)
                {
                    _currentAbTestingInstance._cachedRestriction = overrideLevelData.Restriction;
                }

                // Goal counts are applied by index, so they are used only when their count matches
                // this level's goal count. int.MaxValue means leave the number as it is, and for
                // ClearObstacles it means clear all.
                if (overrideLevelData.GoalCounts != null && Goals.Count == overrideLevelData.GoalCounts.Count)
                {
                    for (int i = 0; i < _currentAbTestingInstance.Goals.Count; i++)
                    {
                        GoalBase goal = _currentAbTestingInstance.Goals[i];
                        int goalCount = overrideLevelData.GoalCounts[i];

                        if (goal is ClearObstacles)
                        {
                            if (goalCount == int.MaxValue)
                            {
                                (goal as ClearObstacles).ClearAll = true;
                            }
                            else
                            {
                                (goal as ClearObstacles).ClearAll = false;
                                (goal as ClearObstacles).MatchNumber = goalCount;
                            }
                        }
                        else if (goal is EarnMinimumScore)
                        {
                            if (goalCount != int.MaxValue)
                            {
                                (goal as EarnMinimumScore).MinimumScore = goalCount;
                            }
                        }
                        else if (goal is MatchGoal)
                        {
                            if (goalCount != int.MaxValue)
                            {
                                (goal as MatchGoal).MatchNumber = goalCount;
                            }
                        }
                    }
                }

                // A negative override value means no override for that field.
                if (overrideLevelData.RainbowSpawnRate >= 0)
                {
                    _currentAbTestingInstance.RainbowSpawnRate = overrideLevelData.RainbowSpawnRate;
                }

                if (overrideLevelData.BombDetonationCounter >= 0)
                {
                    _currentAbTestingInstance.BombDetonationCounter = overrideLevelData.BombDetonationCounter;
                }

                if (overrideLevelData.BoovCount >= 0)
                {
                    _currentAbTestingInstance.BoovCount = overrideLevelData.BoovCount;
                }

                //goals
                if (overrideLevelData.GoalObjectSpawnAtStart != null)
                {
                    _currentAbTestingInstance.SpawnObjectAtBeginning = overrideLevelData.GoalObjectSpawnAtStart.Value;
                }

                if (overrideLevelData.GoalObjectSpawnEvery >= 0)
                {
                    _currentAbTestingInstance.ObjectiveSpawnRate = overrideLevelData.GoalObjectSpawnEvery;
                }

                if (overrideLevelData.MaxGoalObjectOnScreen >= 0)
                {
                    _currentAbTestingInstance.MaxObjectiveOnScreen = overrideLevelData.MaxGoalObjectOnScreen;
                }

                //other items
                for (int i = 0; i < _currentAbTestingInstance.OtherObjectsToSpawn.Count; ++i)
                {
                    Level.OtherObjectToSpawn otherObject = _currentAbTestingInstance.OtherObjectsToSpawn[i];
                    ABTestingData.OtherObjectToSpawnOverride overrideOtherObjectData;
                    // Keyed by prefab name; objects with no matching entry keep the values from
                    // the asset.
                    if (overrideLevelData.OtherObjectToSpawnOverrides.TryGetValue(otherObject.Prefab.name, out overrideOtherObjectData))
                    {
                        otherObject.SpawnRate = overrideOtherObjectData.SpawnEvery;
                        otherObject.MaxOnScreen = overrideOtherObjectData.MaxOnScreen;
                    }
                }
            }
        }

        return (_currentAbTestingInstance != null) ? _currentAbTestingInstance : this;
    }
}
