/*
 * Runs one level of a chain-matching puzzle as a scene singleton. It loads a Level, unpacks its
 * obstacle prefabs, streams pooled Boovs in through Spawner objects, turns held touches into a
 * chain of neighbouring same-colour Boovs and damages that chain one Boov at a time, while
 * tracking goals, score, bombs, hints and the end of the level. Live objects sit in _objects and
 * inactive recyclable ones in _objectsPool, and AddBoovToStats and RemoveBoovFromStats keep the
 * per-colour counts and lists in step. Start calls LoadLevel and then subscribes to static Boov
 * and Bomb events. Every state change goes through SetState and OnStateChange, and Update acts on
 * the current state each frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Parent of every spawned, pooled or unpacked level object. When an obstacle pack is tagged
    /// Downscale, this transform's localScale is also copied onto that pack and onto clusters and
    /// deliveries spawned later.
    /// </summary>
    public Transform LevelObjectsParent;
    /// <summary>
    /// GameCamera maps touch positions into world space. The same world point is then turned into
    /// viewport rays for CharacterCamera, to test whether the touch is over the character, and for
    /// UICamera, where any hit stops the touch from reaching the board.
    /// </summary>
    public Camera GameCamera;
    public Camera UICamera;
    public Camera CharacterCamera;
    /// <summary>
    /// Its texture is requested asynchronously in LoadLevel, and only when the level differs from
    /// the last one and no texture is set yet.
    /// </summary>
    public MeshRenderer BackgroundMeshRenderer;

    public Transform Vaccum;
    public Transform CharacterTransformParent;

    /// <summary>
    /// LoadLevel resets its goal UIs on every load.
    /// </summary>
    public GoalContainer GoalContainer;

    /// <summary>
    /// Only its height is used. Awake copies its y into the bottom edge of the visible rectangle
    /// that IsOnScreen tests against, then hides it.
    /// </summary>
    public GameObject FloorMarker;

    /// <summary>
    /// Awake indexes these prefabs by GameObject name into _prefabs, so GetOrCreateLevelObject can
    /// create "Boov", "Bomb", "Switch", "BoovBaby", "MysteryBox" or "ScorePop" by name. Null
    /// entries are skipped, and a later entry with the same name replaces an earlier one.
    /// </summary>
    public List<GameObject> LevelObjectPrefabs = new List<GameObject>();
    private Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// Seconds that every level object must stay stable while Playing before the end-of-game checks
    /// in Update may set _canEndGame. Any unstable frame resets the wait to zero.
    /// </summary>
    public float StabilityDelay = 0.5f;
    /// <summary>
    /// Default Boov target, used whenever the level's own BoovCount is 0. It bounds initial
    /// spawning, the preload buffer (twice this value) and the spawn count after which objectives
    /// and the rainbow booster may appear.
    /// </summary>
    public int BoovCount = 65;
    [HideInInspector]
    public float TimeBeforeSpawn = 0.05f;
    /// <summary>
    /// Base delay between damaging successive Boovs of a chain. Entering Cascading divides it by
    /// one plus a tenth of the chain length, and sets each non-power chain Boov's foomped event
    /// this far ahead.
    /// </summary>
    public float TimeBeforeCascade = 0.25f;
    public float BombExplosionStrengh = 2f;
    public float BombAreaRadius = 2f;
    /// <summary>
    /// Idle seconds before a hint is shown if no Boov rigidbody is awake. The timer counts only
    /// while Playing and is reset by each touch. At twice this value the hint is shown even while
    /// Boovs still move.
    /// </summary>
    public float TimeBeforeHintShown = 5f;
    /// <summary>
    /// Delay before side-match damage lands on a living Gorg next to the chain. Other damageable
    /// neighbours are hit after 0.1 seconds instead.
    /// </summary>
    public float TimeBeforeBoovAttacksGorgShip = 0.7f;
    public float HintDuration = 3f;
    /// <summary>
    /// Coin odds for each spawned Boov. GetNextItem draws Unity's integer Random.Range(1,
    /// BoovOddCoin), whose upper bound is exclusive, and gives a coin on 1, so 30 gives a 1 in 29
    /// chance. Awake may replace the value with a non-negative override from the A/B testing data.
    /// </summary>
    public int BoovOddCoin = 30;
    /// <summary>
    /// A Boov added to a chain that already holds more than this many Boovs gets a coin as its
    /// TempItem. With 15, the sixteenth and later Boovs of the chain qualify.
    /// </summary>
    public int SpawnCoinAtBoovNumber = 15;
    public float BombingTimeout = 1f;
    public float DelayBetweenExplosionInFanfare = 1f;
    public float DelayBetweenPowerBoovCreationInFanfare = 0.2f;

    /// <summary>
    /// Both components are added to this GameObject by StartVictoryFanfare when a level is won.
    /// </summary>
    [HideInInspector]
    public PowerBoovsClearer PowerBoovsClearerComponent;
    [HideInInspector]
    public TimeOrMovesLeft TimeOrMovesLeftComponent;

    /// <summary>
    /// Largest gap between two objects' edges, in world units, at which IsNeighbour still treats
    /// them as adjacent. The gap is the centre distance minus both radii, and it must be below this
    /// value.
    /// </summary>
    public float ThresholdDistance;
    public GameObject PowerUpOneUI;
    public GameObject PowerUpTwoUI;
    public GameObject PowerUpThreeUI;
    /// <summary>
    /// LoadLevel switches these objects off for Slushious challenge levels.
    /// </summary>
    public GameObject[] DeactivateInSlushiousLevels;
    public GameObject Ceiling;
    public List<ExplosionSource> ExplosionSources;

    /// <summary>
    /// Maps a chain length to the power given to the Boov whose addition makes the chain exactly
    /// that long. Awake sorts the inspector list by BoovCount in ascending order, and
    /// SetSelectionPower takes the first exact match.
    /// </summary>
    [Serializable]
    public class PowerInMatch
    {
        public int BoovCount;
        public Boov.Powers Power;
    }

    public List<PowerInMatch> PowersInMatch = new List<PowerInMatch>();

    /// <summary>
    /// Each event starts with an empty delegate, so it can be raised without a null check even when
    /// nothing has subscribed.
    /// </summary>
    public event Action OnSelectionChanged = delegate { };
    public event Action<int> OnScoreChanged = delegate { };
    public event Action OnMovePlaying = delegate { };
    public event Action OnMovePlayed = delegate { };
    public event Action OnReshuffle = delegate { };
    public event Action OnGoodCombo = delegate { };
    public event Action OnRandomCombo = delegate { };
    public event Action OnRestart = delegate { };
    public event Action OnNearCharacter = delegate { };
    public event Action OnLeavingCharacter = delegate { };
    /// <summary>
    /// OnLevelEnd raises this with true on a win and false otherwise. The length comes from the
    /// share of moves or time left, as traced in GetAnimationLength.
    /// </summary>
    public event Action<bool, WinAnimationLength> OnGameWin = delegate { };
    public enum WinAnimationLength
    {
        Short,
        Medium,
        Long,
    }

    /// <summary>
    /// OnLevelEnd sets Completed on a win, ShowTallyScreen sets Failed or UserEnded otherwise, and
    /// ContinueGame and Reset put it back to Playing.
    /// </summary>
    public enum GameCompletionStates
    {
        Playing,
        Completed,
        Failed,
        UserEnded,
    }

    /// <summary>
    /// Values for _currentState. They change through SetState, except in LoadLevel, which writes
    /// None directly without running OnStateChange. While the state is None, Update preloads one
    /// Boov into the pool each frame until the buffer is full.
    /// </summary>
    public enum GameLogicStates
    {
        Initializing,
        InitialSpawning,
        Playing,
        Reshuffling,
        Cascading,
        Ending,
        Ended,
        AssigningDestination,
        WaitingStability,
        None,
    }

    /// <summary>
    /// Raised with each positive score increment, while OnScoreChanged carries the new total.
    /// </summary>
    public event Action<int> OnNewScore = delegate {};
    /// <summary>
    /// Update treats the device as shaken when the squared distance between the current
    /// accelerometer reading and its slow running average reaches ShakeDetectionThreshold.
    /// ShakeBoovs then adds to each free Boov a random velocity of length up to
    /// ShakeImpulseIntensity, at most once every DelayBetweenShakes seconds.
    /// </summary>
    public float ShakeDetectionThreshold = 4f;
    public float ShakeImpulseIntensity = 1f;
    public float DelayBetweenShakes = 5f;
    public float DeliveryStabilityThreshold = 0.2f;


    /// <summary>
    /// Holds the most recently awakened LevelManager. Methods here also reach CurrentCharacter and
    /// PreventMatching through it.
    /// </summary>
    public static LevelManager Instance = null;
    public bool IsGorgBattle { get; private set; }
    public Level Level { get { return _level; } }

    public float CascadeTimer
    {
        get { return _cascadeTimer; }
        set { _cascadeTimer = value; }
    }

    public List<LevelObject> Objects { get { return _objects; } }
    public List<Boov> SelectedBoovs { get { return _selectedObjs; } }
    public float TimeSinceLevelStarted { get { return _timeSinceLevelStarted; } }
    public int RestartCounter { get { return _restartCounter; } }

    public float TimeSinceTouch
    {
        get { return _timeSinceTouch; }
        set { _timeSinceTouch = value; }
    }

    public int MoveCounter { get { return _moveCounter; } }
    public GameCompletionStates CompletionState { get { return _completionState; } }
    public int CurrentScore { get { return _currentScore; } }
    public bool PromptedBoosters { get { return _promptedBoosters; } set { _promptedBoosters = value; } }
    public bool RainbowBoostEnabled { set { _rainbowBoosterEnabled = value; } }
    public bool PowerMoveBoostEnabled { set { _powerMoveBoostEnabled = value; } }

    private List<PowerInMatch> _powersInMatchOverride;
    public List<PowerInMatch> PowersInMatchOverride
    {
        get { return _powersInMatchOverride; }
        set { _powersInMatchOverride = value; }
    }

    public Character CurrentCharacter { get; set; }

    public GameLogicStates CurrentState { get { return _currentState; } }
    public bool BombExploded { get { return _bombExploded; } }
    public bool PreventSpawning { get { return _preventSpawning; } set { _preventSpawning = value; } }
    public bool PreventMatching { get; set; }
    public bool PreventPowerBoov { get; set; }
    public int ObstacleCount { get { return _obstacleCount; } }
    public bool VictoryFanfareOn { get; set; }
    public bool Paused { get { return _paused; } }
    public int MinimumMatchCount { get; set; }
    public bool InTutorial { get; set; }
    public FTUESequenceBase FTUEComponent { get { return _FTUEComponent; } }

    /// <summary>
    /// On a LimitedMoves level only a first move counts. On other levels _timeSinceLevelStarted
    /// grows only once _updateTime is set, which the first touch on a Boov does. Update uses this
    /// to mark that a relaunch should cost a life, and RestartLevel and OnLevelEnd use it to decide
    /// whether to remove one.
    /// </summary>
    public bool UserHasStartedPlaying
    {
        get
        {
            // User has not started playing yet if he has not made his first match and is on a level that has no time limit.
            return MoveCounter > 0 || (Level.RestrictionSelected != Level.RestrictionType.LimitedMoves && _timeSinceLevelStarted > 0);
        }
    }

    public bool HighscoresAreVisible
    {
        get { return _highscoresAreVisible; }
        set { _highscoresAreVisible = value; }
    }

    /// <summary>
    /// Pausing is refused if any of these checks fails. The HUD must be in its normal top state and
    /// no tutorial may run. The state must be past None and Initializing, and the booster prompt
    /// must have been shown if the booster menu is unlocked. The booster menu view must not be
    /// open, and the goals must not all be achieved.
    /// </summary>
    public bool CanUserPauseGame()
    {
        if (GameHUD.Instance.TopElementState != GameHUD.TopMenuState.Normal)
        {
            return false;
        }

        if (InTutorial)
        {
            return false;
        }

        if (_currentState == GameLogicStates.Initializing || _currentState == GameLogicStates.None)
        {
            return false;
        }

        if (HomePlayerProfile.Boosters.IsBoosterMenuUnlocked() && !_promptedBoosters)
        {
            return false;
        }

        if (ViewManager.Instance.CurrentView != null && ViewManager.Instance.CurrentView.Name == "BoosterMenu")
        {
            return false;
        }

        if (_allGoalsAchieved)
        {
            return false;
        }

        return true;
    }

    public bool IsRestarting { get; private set; }
    public bool MysteryBoxGrabbed { get; set; }
    public List<Renderer> ItemsToFadeOutWithBackground { get; protected set; }
    
    // prefabs
    private Dictionary<Boov.Colors, int> _boovCounts = new Dictionary<Boov.Colors, int>();
    /// <summary>
    /// These two hold, per colour, how many non-obstacle Boovs are live and which ones. Each Boov
    /// keeps its own LinkedListNode, so RemoveBoovFromStats can unlink it without a search. Reset
    /// creates an empty list per colour index and LoadLevel zeroes every count, so lookups by
    /// colour find a key.
    /// </summary>
    private Dictionary<Boov.Colors, LinkedList<Boov>> _boovsByColor = new Dictionary<Boov.Colors, LinkedList<Boov>>();

    private List<LevelObject> _objects = new List<LevelObject>();
    /// <summary>
    /// Inactive recyclable objects. GetOrCreateLevelObject hands out the first one whose GameObject
    /// name equals the requested prefab name.
    /// </summary>
    private List<LevelObject> _objectsPool = new List<LevelObject>();

    /// <summary>
    /// Spawner objects found while unpacking obstacle packs; SpawnBoov tries them in this order.
    /// </summary>
    private List<Spawner> _spawners = new List<Spawner>();

    /// <summary>
    /// Per-colour match counts come from RegisterBoovMatch. Per-type obstacle clear counts are
    /// keyed by the type's name string. Goals read both through GetNumberOfMatches and
    /// GetNumberOfObstacleMatches.
    /// </summary>
    private Dictionary<Boov.Colors, int> _matches = new Dictionary<Boov.Colors, int>();
    private Dictionary<string, int> _obstacleMatches = new Dictionary<string, int>();
    /// <summary>
    /// Both lists run parallel to Level.OtherObjectsToSpawn: spawn calls since that entry last
    /// spawned, and how many of its objects are live. LoadLevel appends one zero per entry after
    /// Reset has cleared them. RecycleObject and DecrementOtherObjectsCountAtIndex lower the live
    /// count.
    /// </summary>
    private List<int> _spawnLastOtherObjects = new List<int>();
    private List<int> _otherObjectsCount = new List<int>();

    private List<Boov> _selectedObjs = new List<Boov>();

    /// <summary>
    /// Boovs that ShowPossibilities left fully opaque as reachable from the chain. The second list
    /// keeps those added while the probed Boov was a rainbow, so they can be dropped once a real
    /// colour is picked.
    /// </summary>
    private List<Boov> _neighbours = new List<Boov>();
    private List<Boov> _rainbowNeighboursChoices = new List<Boov>();

    /// <summary>
    /// Templates for non-preplaced clusters and deliveries, collected from obstacle packs and
    /// handed out in round-robin order.
    /// </summary>
    private List<BoovCluster> _clusterToSpawn = new List<BoovCluster>();
    private List<ObjectDelivery> _objectDeliveryToSpawn = new List<ObjectDelivery>();

    /// <summary>
    /// Every bomb known to the level, preplaced or spawned. On-screen bombs tick down when a move's
    /// cascade ends, and OnBombCleared removes entries.
    /// </summary>
    private List<Bomb> _bombs = new List<Bomb>();

    /// <summary>
    /// How many entries of _levelColors GetNextColor draws from. LoadLevel replaces this starting
    /// value with the level's DifferentBoovTypeCount.
    /// </summary>
    [Range(1, 6)]
    private int _differentBoovTypeCount = 5;

    private List<Boov.Colors> _levelColors = new List<Boov.Colors>();

    /// <summary>
    /// False while a cascade was started by releasing a lone Boov that is already foomping. Such
    /// cascades do not count as moves, do not tick bombs, and raise neither OnMovePlaying nor
    /// OnMovePlayed.
    /// </summary>
    private bool _isCurrentCascadeAMove = true;

    private BoovCandidateFinder _boovCandidateFinder = new BoovCandidateFinder();

    private Transform _cachedTransform;
    private GameLogicStates _currentState = GameLogicStates.None;

    private Level _level;

    private Rainbowfy _rainbowfy;
    private CrossClear _crossClear;
    private MagneticPowerup _magnetic;
    
    private GameCompletionStates _completionState = GameCompletionStates.Playing;

    private int _restartCounter = 0;
    private float _cascadeTimer;
    private float _currentTimeBeforeCascade;
    private float _timeSinceLevelStarted;

    private float _timeSinceTouch;
    private float _timeSinceHintShown;
    private bool _updateTime;

    private bool _bombExploded;

    //  Keeps note if any bombs are about to explode to determine if we can end game against a Gorg or not
    private bool _bombsAboutToExplode;

    private bool _allGoalsAchieved;

    /// <summary>
    /// Bomb counter whose alert loop was last chosen. Starting at int.MaxValue makes the first real
    /// counter count as a change.
    /// </summary>
    private int _lastLowestBombCounter = int.MaxValue;

    /// <summary>
    /// Once set, the next Update drops the selection, blocks matching, stops the clock and enters
    /// Ending, whose OnLevelEnd decides between win and loss. ContinueGame and Reset clear it.
    /// </summary>
    private bool _canEndGame;
    private bool _reshuffleRequested = false;
    private bool _paused = false;
    private int _moveCounter = 0;
    private bool _canSpawnObjectAtBeginning;
    private bool _promptedBoosters;
    private bool _rainbowBoosterEnabled;
    private bool _powerMoveBoostEnabled;
    /// <summary>
    /// Toggled each frame while preloading, so in Playing a Boov is preloaded only every second
    /// frame. In None every frame preloads.
    /// </summary>
    private bool _evenFramebuffering;

    /// <summary>
    /// Score held when the win fanfare starts, and the multiplier computed in OnLevelEnd.
    /// OnVictoryFanfareEnded adds the points earned during the fanfare, times this multiplier, as a
    /// bonus.
    /// </summary>
    private int _scoreBeforeFanfare = 0;
    private int _feelingBoovieMultiplier = 0;
    private int _currentScore = 0;
    private int _spawnCounter = 0;
    /// <summary>
    /// Number of Boovs created for the pool by SpawnBoov(true). Preloading stops at twice
    /// MaxBoovCount, for example 130 with the default 65.
    /// </summary>
    private int _spawnBufferNumber = 0;
    /// <summary>
    /// These counters grow by one on every SpawnBoov call, including preload calls, and drop to
    /// zero when their kind spawns. Each kind therefore appears no more often than once every
    /// ObjectiveSpawnRate calls.
    /// </summary>
    private int _spawnLastBabyCount = 0;
    private int _spawnLastBoovClusterCount = 0;
    private int _spawnLastObjectDeliveryCount = 0;
    private int _spawnLastBombCount = 0;
    private int _spawnLastSwitchCount = 0;
    /// <summary>
    /// Next template index into _clusterToSpawn and _objectDeliveryToSpawn; it wraps to 0 after the
    /// last template.
    /// </summary>
    private int _clusterCircularIndex = 0;
    private int _objectDeliveryCircularIndex = 0;

    private Boov _currentObj;
    private Boov _latestSelected;

    private Vector2 _cursorOrigin;
    private Vector2 _cursorNew;

    private int _obstacleCount;

    private View _feelingBoovieBanner;
    private FTUESequenceBase _FTUEComponent;

    private bool _preventSpawning;

    /// <summary>
    /// World-space corners of the visible area, with the bottom moved to the floor marker's height.
    /// IsOnScreen tests against them.
    /// </summary>
    private Vector3 _screenBottomLeft;
    private Vector3 _screenTopRight;
    /// <summary>
    /// One flag per goal, so each goal's CompletionScore is paid once. LoadLevel allocates it to
    /// the goal count.
    /// </summary>
    private bool[] _goalCompletionScoreGiven;
    private float _stableTime;

    private Ray _raycastToChar;
    private RaycastHit hitObj;

    private bool _forceWin;
    private Vector3 _oldAcceleratorValue;
    /// <summary>
    /// Starts at infinity so DelayBetweenShakes does not hold back the first detected shake.
    /// </summary>
    private float _timeSinceLastShake = Mathf.Infinity;
    /// <summary>
    /// Index of the goal that must complete next when goals run in order. Update advances it by one
    /// for each achieved goal.
    /// </summary>
    private int _activeGoalIndex = 0;
    /// <summary>
    /// Set by UnpackObstacles when a pack is tagged Downscale. Clusters and deliveries spawned
    /// later then copy LevelObjectsParent's scale.
    /// </summary>
    private bool _needsDownscale = false;
    private float _timeBeforePostScoreToMirrors = 0f;
    /// <summary>
    /// Screen position where the current press began. A ray through it decides whether the press
    /// started over the character.
    /// </summary>
    Vector3 _mousePressedLocation;

    private bool _isTouchNearCharacter;
    private bool _highscoresAreVisible;

    private bool _mysteryBoxCanBeSpawned;
    private GoalBanner _goalBanner;
    private bool _playingShakeSound;
    private float _timeLastShake;

    /// <summary>
    /// Name of the level whose score post is pending; the post's completion callback reads it.
    /// </summary>
    private static string _lastLevelPlayed;
    /// <summary>
    /// Set while a shown hint includes a Boov behind the character, so MustMoveCharacter asks the
    /// character to move aside.
    /// </summary>
    private bool _mustMoveCharacterForHint;
    private bool _reshuffling;
    /// <summary>
    /// Weight buffer reused by GetNextColor, so no new list is made per spawn.
    /// </summary>
    private List<float> _tempOdds = new List<float>();
    private List<Boov> _hintMatch = new List<Boov>();

    void Awake()
    {
        // Instance is set first because the screen-bound lines below read GameCamera through it.
        Instance = this;

        _cachedTransform = gameObject.transform;
        // Screen position (0,0) maps to the bottom-left world corner. Its y is then swapped for
        // the floor marker's y, so objects below the marker count as off screen.
        _screenBottomLeft = Instance.GameCamera.ScreenToWorldPoint(Vector3.zero);
        _screenBottomLeft = new Vector3(_screenBottomLeft.x, FloorMarker.transform.position.y, _screenBottomLeft.z);
        FloorMarker.SetActive(false);
        _screenTopRight =
            Instance.GameCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));

        // Update and MustMoveCharacter read these three power-up components to check whether a
        // power-up is activated.
        _rainbowfy = PowerUpOneUI.GetComponent<Rainbowfy>();
        _crossClear = PowerUpTwoUI.GetComponent<CrossClear>();
        _magnetic = PowerUpThreeUI.GetComponent<MagneticPowerup>();

        ItemsToFadeOutWithBackground = new List<Renderer>();

        //Sorting the ascending MatchPower requirements
        PowersInMatch.Sort((PowerInMatch x, PowerInMatch y) => x.BoovCount - y.BoovCount);

        // Prefabs are indexed by GameObject name, which is also the name pooled instances carry,
        // since GetOrCreateLevelObject renames each new instance to its key.
        foreach (GameObject obj in LevelObjectPrefabs)
        {
            if (obj != null)
            {
                _prefabs[obj.name] = obj;
            }
        }

        // A negative override value keeps the inspector value, so zero is still a valid override.
        ABTestingData.LevelManagerDataOverride levelManagerOverride = Database.Instance.ABTestingData.LevelManagerOverride;
        if (levelManagerOverride != null)
        {
            if (levelManagerOverride.CoinOdd >= 0)
            {
                BoovOddCoin = levelManagerOverride.CoinOdd;
            }
            if (levelManagerOverride.SpawnCoinsAtBoovNumber >= 0)
            {
                SpawnCoinAtBoovNumber = levelManagerOverride.SpawnCoinsAtBoovNumber;
            }
        }
    }

    void Start()
    {
        // The level is loaded before the static Boov and Bomb events are subscribed. OnDestroy
        // removes the same handlers, because a static event would otherwise keep calling into a
        // destroyed manager.
        LoadLevel(GameFlowManager.Instance.SelectedLevel);

        Boov.OnBoovFoomping += OnBoovFoomping;
        Boov.OnBoovFoomped += OnBoovFoomped;

        Bomb.OnBombExplosion += OnBombExplosion;
        Bomb.OnBombCleared += OnBombCleared;

        StartCoroutine(LogTriggerEvent(Analytics.InAppMessageTrigger.Triggers.LevelStart));
    }

    /// <summary>
    /// Waits half a second of scaled time before logging, so a paused game with time scale 0 delays
    /// the log until it resumes.
    /// </summary>
    private IEnumerator LogTriggerEvent(Analytics.InAppMessageTrigger.Triggers inAppMessageTrigger)
    {
        yield return new WaitForSeconds(0.5f);
        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.InAppMessageTrigger(inAppMessageTrigger));
    }

    void OnDestroy()
    {
        Boov.OnBoovFoomping -= OnBoovFoomping;
        Boov.OnBoovFoomped -= OnBoovFoomped;
        Bomb.OnBombExplosion -= OnBombExplosion;
        Bomb.OnBombCleared -= OnBombCleared;
    }

    /// <summary>
    /// Only the move to the background is handled: the HUD pauses the game unless it is already
    /// paused. Returning to the app leaves the game paused.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            if (!_paused)
            {
                GameHUD.Instance.PauseGame();
            }
        }
    }

    /// <summary>
    /// Compiled only when SELLARIA_DEBUG_ON is defined. It recounts Boovs by colour and logs any
    /// difference from the cached counts.
    /// </summary>
    [System.Diagnostics.Conditional("SELLARIA_DEBUG_ON")]
    void EnsureCountIsRight()
    {
        Dictionary<Boov.Colors, int> actual = new Dictionary<Boov.Colors, int>();
        for (int i = 0; i < _objects.Count; i++)
        {
            Boov boov = _objects[i] as Boov;
            if (boov != null)
            {
                int val = 0;
                if (!actual.TryGetValue(boov.Color, out val))
                {
                    actual.Add(boov.Color, 1);
                }
                else
                {
                    actual[boov.Color] = val + 1;
                }
            }
        }

        // Only colours present in the recount are compared against both caches.
        foreach (KeyValuePair<Boov.Colors, int> kvp in actual)
        {
            if (kvp.Value != _boovsByColor[kvp.Key].Count)
            {
                Debug.LogError(string.Format("Internal logic doesn't match, level manager thinks there are {0} {1} Boovs, but properly there are {2}",
                    kvp.Value, kvp.Key, _boovsByColor[kvp.Key].Count));
            }
            if (kvp.Value != _boovCounts[kvp.Key])
            {
                Debug.LogError(string.Format("Internal logic doesn't match, level manager thinks there are {0} {1} Boovs, but properly there are {2}",
                    kvp.Value, kvp.Key, _boovCounts[kvp.Key]));
            }
        }
    }

    public int MaxBoovCount()
    {
        // A level BoovCount of 0 means the inspector's BoovCount is used instead. A level value of
        // 0 gives 65 by default, and a value of 40 gives 40.
        return _level.BoovCount == 0 ? BoovCount : _level.BoovCount;
    }

    /// <summary>
    /// Used to check if the screen is not already full and if the Boov count exceed a certain number
    /// </summary>
    public bool MustSpawnMoreBoovs()
    {
        // Counts every object whose type is Boov or derives from it, including those already
        // destroyed by damage, against MaxBoovCount.
        return GetObjectCount(typeof(Boov)) < MaxBoovCount();
    }

    void Update()
    {
        // Nothing runs during or after the end sequence, or while paused. Ending is entered from
        // this method or ForceLevelEnd, and OnLevelEnd moves the state on to Ended.
        if (_currentState == GameLogicStates.Ended || _currentState == GameLogicStates.Ending)
        {
            return;
        }

        if (_paused)
        {
            return;
        }


        // Remembers where the press began. Later frames cast a ray through this point to tell a
        // drag that started on the character from one that only reached it.
        if (Input.GetMouseButtonDown(0))
        {
            _mousePressedLocation = Input.mousePosition;
        }

        // Once the player has begun, a relaunch should cost a life. Reset and OnLevelEnd clear
        // this flag again.
        if (UserHasStartedPlaying)
        {
            HomePlayerProfile.Game.ShouldLoseLifeAtLaunch = true;
        }

        _timeSinceLastShake += Time.deltaTime;

        // Recomputed every frame. allGoalsAchieved stays true only if each goal reports achieved,
        // and it also stays true with no goals, which OnLevelEnd and the end check guard with a
        // goal-count test.
        bool allGoalsAchieved = true;
        for (int i = 0; i < _level.Goals.Count; i++)
        {
            allGoalsAchieved &= _level.Goals[i].IsAchieved();
            // With ordered goals, OnGoalCompleted activates and seeds the next goal. It runs
            // before this goal's completion score is paid below, which is why it adds
            // CompletionScore to a following score goal's start value.
            if (_level.CompleteGoalsInOrder && _level.Goals[i].IsAchieved() && _activeGoalIndex == i)
            {
                OnGoalCompleted(i);
                _activeGoalIndex++;
            }


            if (_level.Goals[i].IsAchieved() && !_goalCompletionScoreGiven[i])
            {
                _goalCompletionScoreGiven[i] = true;
                GiveGoalCompletionScore(_level.Goals[i].CompletionScore);
            }
        }
        _allGoalsAchieved = allGoalsAchieved;

        // Low-pass filter: each frame the running average moves by fixedDeltaTime of the gap
        // toward the new reading, which is 2 percent when fixedDeltaTime is 0.02. A sudden jolt
        // therefore leaves a large difference that crosses ShakeDetectionThreshold.
        _oldAcceleratorValue = Vector3.Lerp(_oldAcceleratorValue, Input.acceleration, Time.fixedDeltaTime);
        var currentAccel = (Input.acceleration - _oldAcceleratorValue);
        if (currentAccel.sqrMagnitude >= ShakeDetectionThreshold)
        {
            ShakeBoovs();
            
            _timeLastShake = Time.time;

            // The shake-on sound starts once per burst of shaking. The check below plays the
            // matching off sound after no shake has been detected for 0.25 seconds.
            if (CurrentCharacter != null && !_playingShakeSound)
            {
                SellariaAudioManager.PlayEvent("AudioObjectEvent_Shaking_" +
                        CurrentCharacter.Id + "_On");
                _playingShakeSound = true;
            }
        }

        // check for shake end and play anim
        if (_playingShakeSound && CurrentCharacter != null && Time.time - _timeLastShake > 0.25f)
        {
            SellariaAudioManager.PlayEvent("AudioObjectEvent_Shaking_" +
                        CurrentCharacter.Id + "_Off");
            _playingShakeSound = false;
        }

        // The stability of every object gates both the Playing-state preloading below and the
        // end-of-game wait.
        bool areAllObjectsStable = true;
        bool isreadyForInitialSpawning = _currentState == GameLogicStates.Playing;

        for (int i = 0; i < Objects.Count; i++)
        {
            if (!Objects[i].IsStable)
            {
                areAllObjectsStable = false;
                break;
            }
        }
        isreadyForInitialSpawning = isreadyForInitialSpawning && areAllObjectsStable;

        // Preload phase. While None, one pooled Boov is created each frame; while Playing with
        // every object stable, one every second frame. It stops when _spawnBufferNumber reaches
        // twice the Boov target, and SpawnBoov(true) pools its Boov without placing it.
        if (_currentState == GameLogicStates.None || isreadyForInitialSpawning)
        {
            if (_spawnBufferNumber < (_level.BoovCount == 0 ? BoovCount : _level.BoovCount) * 2)
            {
                if (_evenFramebuffering || _currentState == GameLogicStates.None)
                {
                    SpawnBoov(true);
                }
                _evenFramebuffering = !_evenFramebuffering;
            }
        }

        // After StabilityDelay seconds with every object stable while Playing, the game may end.
        // That happens when the level's restriction reports enabled, or when the level ends on
        // goal completion, has goals and all of them are achieved.
        if (isreadyForInitialSpawning)
        {
            if (_stableTime >= StabilityDelay)
            {
                if (_level.Restriction.IsEnabled())
                {
                    // Wait for Gorg before ending a game with a restriction
                    _canEndGame = true;
                }
                else if (_level.EndOnGoalCompletion && _allGoalsAchieved && _level.Goals.Count > 0)
                {
                    _updateTime = false;
                    _canEndGame = true;
                }
            }
            else
            {
                _stableTime += Time.deltaTime;
            }
        }
        else
        {
            _stableTime = 0f;
        }

        // The selection is dropped, matching blocked and the clock stopped before entering Ending,
        // where OnStateChange runs OnLevelEnd. The Ending check at the top keeps later frames from
        // repeating this.
        if (_canEndGame)
        {
            ClearSelectedObjects();
            PreventMatching = true;
            _updateTime = false;
            SetState(GameLogicStates.Ending);
        }

        if (_updateTime)
        {
            _timeSinceLevelStarted += Time.deltaTime;
        }

        switch (_currentState)
        {
            // One Boov per frame until MustSpawnMoreBoovs is false. The power-move booster then
            // refills the character's special move once, and the game starts Playing.
            case GameLogicStates.InitialSpawning:
                if (MustSpawnMoreBoovs())
                {
                    SpawnBoov();
                }
                else
                {
                    if (_powerMoveBoostEnabled)
                    {
                        if (CurrentCharacter != null)
                        {
                            Instance.CurrentCharacter.RefillSpecialMove();
                        }
                        PowerMoveBoostEnabled = false;
                    }

                    SetState(GameLogicStates.Playing);
                }
                break;
            case GameLogicStates.Playing:
                // A requested reshuffle changes the state at once, but the rest of this Playing
                // case still runs this frame.
                if (_reshuffleRequested)
                {
                    SetState(GameLogicStates.Reshuffling);
                }

                if (PreventMatching)
                {
                    return;
                }

                // _timeSinceTouch is zero only after a touch. When nothing is selected and the
                // finger is still down, the frame stops here before the timer can grow, so a press
                // that began off any Boov cannot start a chain until the finger is lifted.
                if (_latestSelected == null && Input.GetMouseButton(0) && _timeSinceTouch == 0)
                {
                    return;
                }

                // While the Rainbowfy power-up is activated, board touches are left to it.
                if (_rainbowfy.CurrentState == PowerUp.PowerUpStates.Activated)
                {
                    return;
                }

                // While the level's restriction reports enabled, any selection is dropped every
                // frame and no touch is read.
                if (_level.Restriction.IsEnabled())
                {
                    ClearSelectedObjects();
                    _latestSelected = null;
                    _currentObj = null;
                    _boovCandidateFinder.UpdateRotatingCandidates(_objects, _selectedObjs, true);
                    return;
                }

                _timeSinceTouch += Time.deltaTime;
                _timeSinceHintShown += Time.deltaTime;

                // With TimeBeforeHintShown at 5, a hint comes after 5 idle seconds if no Boov is
                // moving, or after 10 seconds regardless. ShowHint sets the timer to minus
                // HintDuration, so with HintDuration 3 the next hint needs 8 more seconds.
                if ((_timeSinceHintShown >= TimeBeforeHintShown && !AreBoovsMoving()) || _timeSinceHintShown >= 2 * TimeBeforeHintShown)
                {
                    if (!Instance.PreventMatching)
                    {
                        if (CurrentCharacter == null || CurrentCharacter != null && !Instance.CurrentCharacter.IsSpecialActivated)
                        {
                            StartCoroutine(ShowHint());
                        }
                    }
                }

                // A held touch resets the idle and hint timers, then maps the screen point into
                // the game world and into rays for the character and UI cameras.
                if (Input.GetMouseButton(0) && !_canEndGame)
                {
                    _timeSinceTouch = 0.0f;
                    ClearHint();

                    Vector3 pressedLocation = Input.mousePosition;
                    Vector3 currentWorldPosition = GameCamera.ScreenToWorldPoint(pressedLocation);

                    _raycastToChar = CharacterCamera.ViewportPointToRay(GameCamera.WorldToViewportPoint(currentWorldPosition));
                    Vector3 oldWorldPosition = GameCamera.ScreenToWorldPoint(_mousePressedLocation);
                    Ray raycastToChar2 = CharacterCamera.ViewportPointToRay(GameCamera.WorldToViewportPoint(oldWorldPosition));
                    // The touch counts as near the character when the ray hits any collider in the
                    // character camera's view, and either the press did not begin on one or the
                    // chain already holds more than one Boov.
                    if ((!Physics.Raycast(raycastToChar2) || _selectedObjs.Count > 1) && Physics.Raycast(_raycastToChar, out hitObj))
                    {
                        _isTouchNearCharacter = true;
                    }
                    else
                    {
                        _isTouchNearCharacter = false;
                    }

                    // A 2D raycast with a zero direction works as a point query that returns the
                    // collider under the touch, if any. A hit through UICamera blocks the touch
                    // from the board.
                    RaycastHit2D hit = Physics2D.Raycast(currentWorldPosition, Vector2.zero);

                    LevelObject currentLevelObject = null;
                    Boov clickedObject = null;
                    Ray raycastUIBlock = UICamera.ViewportPointToRay(GameCamera.WorldToViewportPoint(currentWorldPosition));
                    if (hit.collider != null &&
                        !Physics.Raycast(raycastUIBlock))
                    {
                        currentLevelObject = hit.collider.gameObject.GetComponent<LevelObject>();

                        // check if we just opened menu
                        if (currentLevelObject != null)
                        {
                            // Boov clicked
                            GameHUD.Instance.ShowPowerupsAndSpecialMovesMeter();
                            clickedObject = currentLevelObject as Boov;
                        }
                    }

                    if (clickedObject != null)
                    {
                        if (!UserHasStartedPlaying)
                        {
                            _updateTime = true;
                        }

                        _currentObj = clickedObject;
                        // A Boov joins the chain only if all of these hold. It is not a BoovBaby
                        // and not already selected. If the chain is not empty, neither this Boov
                        // nor the chain's first Boov may be foomping. After the first pick, it
                        // must touch a selected Boov whose colour it matches.
                        if (!(_currentObj is BoovBaby) && IsNew(_currentObj))
                        {
                            if (_selectedObjs.Count == 0 || clickedObject.State != Boov.StateFoomping)
                            {
                                if (_selectedObjs.Count == 0 || _selectedObjs[0].State != Boov.StateFoomping)
                                {
                                    if (_selectedObjs.Count == 0 || GetNeighbourMatchingColor(_currentObj) != null)
                                    {
                                        _selectedObjs.Add(_currentObj);
                                        _currentObj.SelectionIndex = _selectedObjs.Count - 1;
                                        _currentObj.SetHighlight(true);
                                        _currentObj.SetAlpha(1);
                                        // When the previous pick was a rainbow, every rainbow in
                                        // the chain takes the colour of the Boov just added, so
                                        // the chain then matches on that colour.
                                        if (_latestSelected != null && _latestSelected.Color == Boov.Colors.Rainbow)
                                        {
                                            for (int i = 0; i < _selectedObjs.Count; i++)
                                            {
                                                if (_selectedObjs[i].Color == Boov.Colors.Rainbow)
                                                {
                                                    _selectedObjs[i].Color = _currentObj.Color;
                                                }
                                            }
                                        }

                                        // Only the second and later Boovs get a power and a coin.
                                        // The power depends on the new chain length, and the coin
                                        // comes once the chain is longer than
                                        // SpawnCoinAtBoovNumber.
                                        if (_latestSelected != null)
                                        {
                                            if (!PreventPowerBoov)
                                            {
                                                SetSelectionPower();
                                            }
                                            _currentObj.TempItem = GetSelectionItem();
                                        }

                                        _latestSelected = _currentObj;
                                        // The selection sound index follows chain length, clamped
                                        // to 1 to 30 and written with two digits. A chain of 7
                                        // plays sfx_selection_07, and one of 40 plays
                                        // sfx_selection_30.
                                        AudioController.Play("sfx_selection_" + Mathf.Clamp(_selectedObjs.Count, 1, 30).ToString("00"));


                                        SelectionChanged();

                                        // Unity's integer Random.Range excludes its upper bound,
                                        // so the good-combo threshold is drawn from 15 to 19 and
                                        // the random-combo threshold from 3 to 19. A chain of 17
                                        // raises OnGoodCombo when 15 or 16 is drawn; otherwise it
                                        // may raise OnRandomCombo.
                                        if (_selectedObjs.Count > UnityEngine.Random.Range(15, 20))
                                        {
                                            OnGoodCombo();
                                        }
                                        else if (_selectedObjs.Count >= UnityEngine.Random.Range(3, 20))
                                        {
                                            OnRandomCombo();
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (_latestSelected != null)
                    {
                        // tooFar becomes true as soon as the touch lies within the square root of
                        // 10, about 3.16 world units, of any selected Boov. If the touch is
                        // farther than that from all of them, the whole chain is dropped.
                        bool tooFar = false;

                        // Check if the user wants to deselect Boovs
                        _cursorNew = new Vector2(currentWorldPosition.x, currentWorldPosition.y);
                        for (int i = 0; i < _selectedObjs.Count; i++)
                        {
                            _cursorOrigin = new Vector2(_selectedObjs[i].CachedTransform.position.x, _selectedObjs[i].CachedTransform.position.y);
                            if ((_cursorOrigin - _cursorNew).sqrMagnitude < 10)
                            {
                                tooFar = true;
                                break;
                            }
                        }

                        if (!tooFar)
                        {
                            ClearSelectedObjects();
                        }
                    }

                    _boovCandidateFinder.UpdateRotatingCandidates(_objects, _selectedObjs, false);
                }

                if (Input.GetMouseButtonUp(0))
                {
                    _isTouchNearCharacter = false;
                }

                // On release the chain cascades if it is a lone Boov already foomping, a lone
                // power Boov other than CrossClear, or at least MinimumMatchCount Boovs (3 after
                // Reset); otherwise it is dropped. In every case the drag state is cleared.
                if (Input.GetMouseButtonUp(0))
                {
                    if (_selectedObjs.Count == 1 && _selectedObjs[0].State == Boov.StateFoomping)
                    {
                        SetState(GameLogicStates.Cascading);
                    }
                    else if ((_selectedObjs.Count == 1 && _selectedObjs[0].Power != Boov.Powers.None) && _selectedObjs[0].Power != Boov.Powers.CrossClear)
                    {
                        SetState(GameLogicStates.Cascading);
                    }
                    else if (_selectedObjs.Count >= MinimumMatchCount)
                    {
                        SetState(GameLogicStates.Cascading);
                    }
                    else
                    {
                        ClearSelectedObjects();
                    }
                    _latestSelected = null;
                    _currentObj = null;

                    _boovCandidateFinder.UpdateRotatingCandidates(_objects, _selectedObjs, true);
                }
                break;
            case GameLogicStates.Cascading:
                // Each time _currentTimeBeforeCascade elapses, the chain's first Boov is damaged
                // and removed from the chain. A power Boov pushes the timer 0.7 seconds into the
                // future, which adds that much pause before the next Boov.
                if (Time.time - _cascadeTimer > _currentTimeBeforeCascade)
                {
                    _cascadeTimer = Time.time;
                    if (_selectedObjs.Count > 0)
                    {
                        if (_selectedObjs[0].Power != Boov.Powers.None)
                        {
                            _cascadeTimer += 0.7f;
                        }

                        // A cluster member that is about to gain a power leaves its BoovCluster
                        // first, so it is damaged on its own.
                        if (_selectedObjs[0].IsInCluster && _selectedObjs[0].NextPower != Boov.Powers.None)
                        {
                            _selectedObjs[0].CachedTransform.parent.GetComponent<BoovCluster>().RemoveChild(_selectedObjs[0]);
                            _selectedObjs[0].IsInCluster = false;
                        }

                        if (_selectedObjs[0] != null)
                        {
                            _selectedObjs[0].CachedDamageable.Damage(Damageable.DamageContext.Initial(Damageable.DamageTypes.Match, this), 1);
                        }

                        _selectedObjs.RemoveAt(0);
                    }
                    else
                    {
                        // With the chain empty, play resumes unless a bomb is about to explode and
                        // objects are still settling. In that case the check repeats after each
                        // further interval.
                        if (!_bombsAboutToExplode || areAllObjectsStable)
                        {
                            SetState(GameLogicStates.Playing);
                            _boovCandidateFinder.UpdateRotatingCandidates(_objects, _selectedObjs, true);
                        }
                    }
                }
                break;
            default:
                break;
        }

        // Raised every frame, so listeners get a steady stream of near or leaving calls rather
        // than one call per change.
        if (MustMoveCharacter())
        {
            OnNearCharacter();
        }
        else
        {
            OnLeavingCharacter();
        }
    }

    /// <summary>
    /// Spawns one object per call. With a ClearObstacles goal, when not preloading, it may pick
    /// that goal's obstacle, subject to the on-screen cap, the objective spawn rate and the start
    /// gate; otherwise it creates a Boov with an item, a size and a colour. Extras ride along, and
    /// the first Spawner that accepts receives them all. The preload path pools a fresh Boov and
    /// returns at once.
    /// </summary>
    public void SpawnBoov(bool preLoad = false)
    {
        if (_preventSpawning)
        {
            return;
        }

        // Fallback x position from -413 up to 34, since Unity's integer Random.Range excludes its
        // upper bound. It is used only when no spawner accepts.
        int offScreenPosition = UnityEngine.Random.Range(-413, 35);
        // Only the first ClearObstacles goal steers obstacle spawning.
        ClearObstacles clearBoovs = (ClearObstacles)_level.Goals.Find(a => a.GetType() == typeof(ClearObstacles));

        _spawnLastBabyCount++;
        _spawnLastBoovClusterCount++;
        _spawnLastObjectDeliveryCount++;
        _spawnLastBombCount++;
        _spawnLastSwitchCount++;
        for (int i = 0; i < _spawnLastOtherObjects.Count; i++)
        {
            _spawnLastOtherObjects[i]++;
        }

        Boov objectToSpawn = null;
        bool spawnedLevelObj = false;
        int howManyShouldBeOnScreen = 0;

        // howManyShouldBeOnScreen is the smaller of the level's on-screen cap and what is left to
        // clear: a cap of 4, a target of 10 and 8 done gives 2. It stays 0 without such a goal or
        // while preloading, so the delivery check below, which needs a count below it, cannot
        // pass.
        if (clearBoovs != null && !preLoad)
        {
            if (clearBoovs.ClearAll)
            {
                howManyShouldBeOnScreen = _level.MaxObjectiveOnScreen < (clearBoovs.GetCompletionValueForLevel(_level) - clearBoovs.GetCompletedValue()) ? _level.MaxObjectiveOnScreen : (clearBoovs.GetCompletionValueForLevel(_level) - clearBoovs.GetCompletedValue());
            }
            else
            {
                howManyShouldBeOnScreen = _level.MaxObjectiveOnScreen < (clearBoovs.MatchNumber - clearBoovs.GetCompletedValue()) ? _level.MaxObjectiveOnScreen : (clearBoovs.MatchNumber - clearBoovs.GetCompletedValue());
            }
            if (clearBoovs.Obstacle == ClearObstacles.ObstacleType.BoovBaby &&
                    !clearBoovs.ClearAll &&
                    GetObjectCount(typeof(BoovBaby), true) < howManyShouldBeOnScreen &&
                    _spawnLastBabyCount >= _level.ObjectiveSpawnRate &&
                    _canSpawnObjectAtBeginning)
            {
                objectToSpawn = GetOrCreateLevelObject("BoovBaby") as Boov;
                _spawnLastBabyCount = 0;
                spawnedLevelObj = true;
            }
            else if (clearBoovs.Obstacle == ClearObstacles.ObstacleType.Switch &&
                    !clearBoovs.ClearAll &&
                    GetObjectCount(typeof(Switch), true) < howManyShouldBeOnScreen &&
                    _spawnLastSwitchCount >= _level.ObjectiveSpawnRate &&
                    _canSpawnObjectAtBeginning)
            {
                objectToSpawn = GetOrCreateLevelObject("Switch") as Boov;
                _spawnLastSwitchCount = 0;
                spawnedLevelObj = true;

                // A spawned Switch also becomes a bomb with the level's detonation counter when
                // the bomb spawn rate is due, and this resets the bomb counter too.
                if (_spawnLastBombCount >= _level.ObjectiveSpawnRate && _canSpawnObjectAtBeginning)
                {
                    Switch obstacle = objectToSpawn as Switch;
                    obstacle.Bomb = true;
                    obstacle.DetonationCounter = _level.BombDetonationCounter;
                    obstacle.UpdateDetonationCounter();
                    _bombs.Add(objectToSpawn as Bomb);
                    _spawnLastBombCount = 0;
                }
            }
            else if (clearBoovs.Obstacle == ClearObstacles.ObstacleType.Bomb &&
                    !clearBoovs.ClearAll &&
                    GetObjectCount(typeof(Bomb), true) < howManyShouldBeOnScreen &&
                    _spawnLastBombCount >= _level.ObjectiveSpawnRate &&
                    _canSpawnObjectAtBeginning)
            {
                objectToSpawn = GetOrCreateLevelObject("Bomb") as Boov;
                Bomb obstacle = objectToSpawn as Bomb;
                obstacle.DetonationCounter = _level.BombDetonationCounter;
                obstacle.UpdateDetonationCounter();
                _bombs.Add(obstacle);
                _spawnLastBombCount = 0;
                spawnedLevelObj = true;
            }
        }

        if (!spawnedLevelObj)
        {
            // Preloading forces a new instance instead of reusing the pool, so each preload call
            // grows the pool by one.
            objectToSpawn = GetOrCreateLevelObject("Boov", preLoad) as Boov;
            objectToSpawn.Item = GetNextItem();

            float spawnScale = 1f;
            // Each size entry is rolled separately in list order, and the first success wins. With
            // entries at 10 and 20 percent, the first size comes up 10 percent of the time and the
            // second 18 percent; otherwise the scale stays 1.
            for (int i = 0; i < Level.DifferentSizedBoovOddsList.Count; ++i)
            {
                float rand = UnityEngine.Random.Range(0f, 100f);
                if (rand < Level.DifferentSizedBoovOddsList[i].Odds)
                {
                    spawnScale = Level.DifferentSizedBoovOddsList[i].Size;
                    break;
                }
            }
            objectToSpawn.SpawnScale = spawnScale;

            // Preloaded Boovs go straight back into the pool. For the first 69 of them a Foomp
            // effect is also created and recycled, so that effect's pool fills as well. The
            // counters above have still advanced, but _spawnCounter does not.
            if (preLoad)
            {
                _spawnBufferNumber++;
                RecycleObject(objectToSpawn);
                if (_spawnBufferNumber < 70)
                {
                    var dummyFX = FXHelper.Instance.GetOrCreateEffect("Foomp", true);
                    if (dummyFX != null)
                    {
                        FXHelper.Instance.RecycleEffect(dummyFX);
                    }
                }
                return;
            }
        }

        var extraObjectToSpawn = new List<LevelObject>();

        if (_clusterToSpawn.Count != 0 &&
            BoovClusterManager.Instance.GetClustersCount() < howManyShouldBeOnScreen &&
            _spawnLastBoovClusterCount >= _level.ObjectiveSpawnRate &&
            _canSpawnObjectAtBeginning)
        {
            extraObjectToSpawn.Add(SpawnCluster());
        }

        if (_objectDeliveryToSpawn.Count != 0 &&
            GetObjectCount(typeof(ObjectDelivery), true) < howManyShouldBeOnScreen &&
            _spawnLastObjectDeliveryCount >= _level.ObjectiveSpawnRate &&
            _canSpawnObjectAtBeginning)
        {
            extraObjectToSpawn.Add(SpawnObjectDelivery());
        }

        // Per-level extra objects are instantiated fresh and marked non-recyclable, so
        // RecycleObject destroys them and lowers their live count.
        for (int i = 0; i < _level.OtherObjectsToSpawn.Count; i++)
        {
            if (_otherObjectsCount[i] < _level.OtherObjectsToSpawn[i].MaxOnScreen &&
                _spawnLastOtherObjects[i] >= _level.OtherObjectsToSpawn[i].SpawnRate)
            {
                LevelObject obj = Instantiate(_level.OtherObjectsToSpawn[i].Prefab) as LevelObject;

                obj.IndexInOtherObjectList = i;
                obj.IsSpawnedAsOtherObject = true;
                obj.IsRecyclable = false;

                obj.CachedTransform.parent = LevelObjectsParent;
                obj.CachedTransform.localScale = Vector3.one;

                // The cluster's child Boovs are reparented under it and registered with
                // BoovClusterManager together with the entry's index.
                if (obj is BoovCluster)
                {
                    Boov[] boovs = (obj as BoovCluster).CachedGameObject.GetComponentsInChildren<Boov>();
                    List<Boov> boovsInCluster = new List<Boov>();
                    for (int j = 0; j < boovs.Length; j++)
                    {
                        boovs[j].CachedTransform.parent = (obj as BoovCluster).CachedTransform;
                        boovsInCluster.Add(boovs[j]);
                    }
                    BoovClusterManager.Instance.AddClusterToList(boovsInCluster, obj.IndexInOtherObjectList);
                }

                _otherObjectsCount[i]++;
                _objects.Add(obj);

                Bomb bomb = obj as Bomb;
                if (bomb != null && bomb.IsBomb())
                {
                    _bombs.Add(bomb);
                    bomb.DetonationCounter = _level.BombDetonationCounter;
                    bomb.UpdateDetonationCounter();
                }

                extraObjectToSpawn.Add(obj);

                _spawnLastOtherObjects[i] = 0;
            }
        }

        // The colour is chosen after the object, so an objective obstacle from the branches above
        // also gets a colour.
        objectToSpawn.SetOriginalColor(GetNextColor());
        // A mystery box is added when the profile says one must be forced, or else, while one may
        // still spawn and none was grabbed, with the MysteryBoxData spawn rate as its probability.
        // Adding one clears _mysteryBoxCanBeSpawned.
        if (HomePlayerProfile.MysteryBox.MysteryBoxNeedsToBeForced)
        {
            HomePlayerProfile.MysteryBox.SetWasForced();

            // If the user has spent enough coins, he must have access to his mystery box
            extraObjectToSpawn.Add(GetOrCreateLevelObject("MysteryBox"));
            _mysteryBoxCanBeSpawned = false;
        }
        else if (_mysteryBoxCanBeSpawned && !MysteryBoxGrabbed && UnityEngine.Random.Range(0f, 1f) <= Database.Instance.MysteryBoxData.SpawnRate)
        {
            extraObjectToSpawn.Add(GetOrCreateLevelObject("MysteryBox"));
            _mysteryBoxCanBeSpawned = false;
        }

        // Spawners are tried in unpack order, and the first that accepts takes the main object and
        // every extra.
        bool spawnerWorked = false;
        foreach (var spawner in _spawners)
        {
            if (spawner.Spawn(objectToSpawn, extraObjectToSpawn))
            {
                spawnerWorked = true;
                break;
            }
        }

        // failed to use spawner
        if (!spawnerWorked)
        {
            // Without a spawner, the object and its extras are all placed at local y -1400 with
            // the same random x.
            objectToSpawn.CachedTransform.localPosition = new Vector3(offScreenPosition, -1400.0f, 0.0f);
            
            for (int i = 0; i < extraObjectToSpawn.Count; i++)
            {
                extraObjectToSpawn[i].CachedTransform.localPosition =
                        new Vector3(offScreenPosition, -1400.0f, 0.0f);
            }
        }

        // Once the spawn count reaches the Boov target, objective spawning opens and the rainbow
        // booster fires once. The count also includes objects unpacked from obstacle packs.
        _spawnCounter++;
        if (_rainbowBoosterEnabled)
        {
            if (_spawnCounter >= (_level.BoovCount == 0 ? BoovCount : _level.BoovCount))
            {
                SpawnBoosterRainbows();
            }
        }

        if (_spawnCounter >= (_level.BoovCount == 0 ? BoovCount : _level.BoovCount))
        {
            _canSpawnObjectAtBeginning = true;
        }
    }

    /// <summary>
    /// Instantiates the next cluster template, scales it when packs are downscaled, reparents its
    /// Boovs under it and registers them with BoovClusterManager. With three templates the index
    /// runs 0, 1, 2, 0. The cluster is returned to SpawnBoov as an extra for the spawner.
    /// </summary>
    private BoovCluster SpawnCluster()
    {
        BoovCluster cluster = Instantiate(_clusterToSpawn[_clusterCircularIndex]) as BoovCluster;
        cluster.name = "BoovCluster";


        if (_needsDownscale)
        {
            cluster.CachedTransform.localScale = LevelObjectsParent.localScale;
        }

        cluster.CachedTransform.parent = LevelObjectsParent;
        Boov[] boovs = cluster.CachedGameObject.GetComponentsInChildren<Boov>();
        List<Boov> boovsInCluster = new List<Boov>();
        for (int i = 0; i < boovs.Length; i++)
        {
            boovs[i].CachedTransform.parent = cluster.CachedTransform;
            boovsInCluster.Add(boovs[i]);
        }
        BoovClusterManager.Instance.AddClusterToList(boovsInCluster);

        _clusterCircularIndex++;
        if (_clusterCircularIndex % _clusterToSpawn.Count == 0)
        {
            _clusterCircularIndex = 0;
        }

        _spawnLastBoovClusterCount = 0;

        return cluster;
    }

    /// <summary>
    /// Uses the same round-robin scheme as SpawnCluster, for delivery templates. The instance is
    /// added to _objects, so GetObjectCount sees it when checking the on-screen cap.
    /// </summary>
    ObjectDelivery SpawnObjectDelivery()
    {
        ObjectDelivery obj = Instantiate(_objectDeliveryToSpawn[_objectDeliveryCircularIndex]) as ObjectDelivery;
        obj.name = "ObjectDelivery";


        if (_needsDownscale)
        {
            obj.CachedTransform.localScale = LevelObjectsParent.localScale;
        }

        obj.CachedTransform.parent = LevelObjectsParent;

        _objectDeliveryCircularIndex++;
        if (_objectDeliveryCircularIndex % _objectDeliveryToSpawn.Count == 0)
        {
            _objectDeliveryCircularIndex = 0;
        }

        _spawnLastObjectDeliveryCount = 0;
        _objects.Add(obj);

        return obj;
    }
    /// <summary>
    /// The booster is one-shot: clearing the flag stops later spawns from starting it again.
    /// </summary>
    void SpawnBoosterRainbows()
    {
        //Spawn 3 rainbows, expand Booster Length by 0.5
        StartCoroutine(StartBoosterRainbowsWithIntervals(3, 0.5f));
        RainbowBoostEnabled = false;
    }
    /// <summary>
    /// Turns rainbowCount random Boovs, each on screen and not already rainbow-coloured, into
    /// rainbows one at a time, waiting interval seconds between them. The while loop redraws the
    /// colour and index until a candidate meets those conditions. The splatter effects stop one
    /// second after the final interval.
    /// </summary>
    private IEnumerator StartBoosterRainbowsWithIntervals(int rainbowCount, float interval)
    {
        Boov[] boovs = new Boov[rainbowCount];
        for (int i = 0; i < rainbowCount; i++)
        {
            int randomKey = UnityEngine.Random.Range(0, _boovsByColor.Keys.Count - 1);
            Boov.Colors randomColor = _boovsByColor.Keys.ElementAt(randomKey);
            int randomIndex = UnityEngine.Random.Range(0, _boovsByColor[randomColor].Count - 1);
            while (randomColor == Boov.Colors.Rainbow ||
                   _boovsByColor[randomColor].Count == 0 ||
                   !IsOnScreen(_boovsByColor[randomColor].ElementAt(randomIndex)))
            {
                randomKey = UnityEngine.Random.Range(0, _boovsByColor.Keys.Count - 1);
                randomColor = _boovsByColor.Keys.ElementAt(randomKey);
                randomIndex = UnityEngine.Random.Range(0, _boovsByColor[randomColor].Count - 1);
            }

            Boov boov = _boovsByColor[randomColor].ElementAt(randomIndex);
            boovs[i] = boov;
            boov.SetOriginalColor(Boov.Colors.Rainbow);
            boov.EffectStart(new Boov.PowerEffectInfo()
                {
                    EffectName = "RainbowSplatter"
                });
            yield return new WaitForSeconds(interval);
        }
        yield return new WaitForSeconds(1f);
        for (int i = 0; i < rainbowCount; i++)
        {
            boovs[i].EffectStop("RainbowSplatter");
        }
    }

    /// <summary>
    /// Walks the list from the end, so that if entries leave the list during the loop, those not
    /// yet visited keep their indices.
    /// </summary>
    public void DetonateBombsAtZero()
    {
        for (int i = _bombs.Count - 1; i >= 0; --i)
        {
            if (_bombs[i].DetonationCounter == 0)
            {
                _bombs[i].Detonate();
            }
        }
    }

    /// <summary>
    /// Editor-only guide lines, drawn in green at fixed points scaled by this transform's x scale.
    /// </summary>
    void OnDrawGizmos()
    {
        if (_cachedTransform == null)
        {
            _cachedTransform = gameObject.transform;
        }

        Gizmos.color = Color.green;

        Gizmos.DrawLine(new Vector3(0.13f, -0.5f, -7f) * _cachedTransform.localScale.x, new Vector3(-1.02f, -1.65f, -7f) * _cachedTransform.localScale.x);
        Gizmos.DrawLine(new Vector3(0.13f, -0.5f, -7f) * _cachedTransform.localScale.x, new Vector3(4.56f, -0.5f, -7f) * _cachedTransform.localScale.x);
        Gizmos.DrawLine(new Vector3(4.56f, -0.5f, -7f) * _cachedTransform.localScale.x, new Vector3(5.5f, -1.45f, -7) * _cachedTransform.localScale.x);


        Gizmos.DrawLine(new Vector3(-1.02f, -1.65f, -7f) * _cachedTransform.localScale.x, new Vector3(-1.02f, -30, -7) * _cachedTransform.localScale.x);
        Gizmos.DrawLine(new Vector3(5.5f, -1.45f, -7f) * _cachedTransform.localScale.x, new Vector3(5.5f, - 30, -7) * _cachedTransform.localScale.x);
    }

    /// <summary>
    /// Adds a template to the round-robin list used by SpawnCluster; Reset clears the list.
    /// </summary>
    public void AddClusterToSpawn(BoovCluster cluster)
    {
        _clusterToSpawn.Add(cluster);
    }

    /// <summary>
    /// Clears per-level state before a load. RecycleAllObjects must run before _otherObjectsCount
    /// is cleared, since recycling an other-object lowers its slot there. Boovs still linked are
    /// detached from their colour nodes before the lists are replaced, so AddBoovToStats does not
    /// report them as already listed. Physics iterations return to 8 and 3 because OnLevelEnd
    /// lowers them on a win.
    /// </summary>
    public void Reset()
    {
        if (_level != null)
        {
            _level.Reset();
        }
        HomePlayerProfile.Game.ShouldLoseLifeAtLaunch = false;
        _currentScore = 0;
        _completionState = GameCompletionStates.Playing;
        _allGoalsAchieved = false;
        _goalCompletionScoreGiven = null;
        _moveCounter = 0;
        _spawnCounter = 0;
        _obstacleCount = 0;
        _updateTime = false;
        _bombExploded = false;
        _canEndGame = false;
        _paused = false;
        _spawnLastBabyCount = 0;
        _matches.Clear();
        _obstacleMatches.Clear();
        _bombs.Clear();
        _selectedObjs.Clear();
        _spawners.Clear();

        _clusterToSpawn.Clear();
        _spawnLastBoovClusterCount = 0;

        _objectDeliveryToSpawn.Clear();
        _spawnLastObjectDeliveryCount = 0;

        _spawnLastBombCount = 0;
        _spawnLastSwitchCount = 0;

        _spawnLastOtherObjects.Clear();

        _canSpawnObjectAtBeginning = false;
        _preventSpawning = false;
        _forceWin = false;
        VictoryFanfareOn = false;
        MinimumMatchCount = 3;
        PreventMatching = false;
        PreventPowerBoov = false;
        InTutorial = false;
        GameHUD.Instance.PauseButton.collider.enabled = true;

        OnScoreChanged(_currentScore);

        RecycleAllObjects();
        _otherObjectsCount.Clear();

        _activeGoalIndex = 0;

        _lastLowestBombCounter = int.MaxValue;

        Physics2D.velocityIterations = 8;
        Physics2D.positionIterations = 3;

        // Removes every VictoryFanfareBase component on this GameObject.
        VictoryFanfareBase[] fanfares = gameObject.GetComponents<VictoryFanfareBase>();
        if (fanfares.Length > 0)
        {
            for (int i = 0; i < fanfares.Length; i++)
            {
                Destroy(fanfares[i]);
            }
        }

        if (_feelingBoovieBanner != null)
        {
            ViewManager.Instance.RequestClose(_feelingBoovieBanner);
            _feelingBoovieBanner = null;
        }

        foreach (KeyValuePair<Boov.Colors, LinkedList<Boov>> kvp in _boovsByColor)
        {
            foreach (Boov boov in kvp.Value)
            {
                boov.NodeInLevelManagerListByColor = null;
            }
        }
        _boovCounts.Clear();
        _boovsByColor.Clear();
        // Creates one empty list per colour index, from 0 up to the number of Boov.Colors names
        // minus one.
        for (int i = 0; i < Enum.GetNames(typeof(Boov.Colors)).Length; i++)
        {
            _boovsByColor[(Boov.Colors)i] = new LinkedList<Boov>();
        }

        // Goal starting values return to 0, so counts read from _matches and _obstacleMatches
        // start fresh.
        if (_level != null)
        {
            foreach (GoalBase goal in _level.Goals)
            {
                goal.SetStartingValue(0);
            }
        }

        ItemsToFadeOutWithBackground.Clear();

        StopBombSounds();
    }

    public int GetBoovCountForColor(Boov.Colors color)
    {
        return _boovCounts[color];
    }

    /// <summary>
    /// Returns a copy, so callers can change the list without touching the manager's per-colour
    /// list.
    /// </summary>
    public List<Boov> GetBoovListForColor(Boov.Colors color)
    {
        List<Boov> allBooves = new List<Boov>();
        allBooves.AddRange(_boovsByColor[color]);
        return allBooves;
    }

    /// <summary>
    /// Counts objects whose type is the given type or derives from it. With the flag set, objects
    /// whose damageable has no HP left are skipped, while objects without a damageable still count.
    /// </summary>
    public int GetObjectCount(Type type, bool excludeDestructedObjects = false)
    {
        int count = 0;
        for (int i = 0; i < _objects.Count; i++)
        {
            if (type.IsAssignableFrom(_objects[i].GetType()))
            {
                if (!excludeDestructedObjects || _objects[i].CachedDamageable == null ||
                    (_objects[i].CachedDamageable != null && _objects[i].CachedDamageable.HP > 0))
                {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Obstacles are never counted. colorOverride lets ChangeColorForStats file a Boov under a
    /// colour other than its current one. The Boov goes to the front of that colour's list and
    /// keeps the node for later removal.
    /// </summary>
    private void AddBoovToStats(Boov boov, Boov.Colors colorOverride = Boov.Colors.None)
    {
        if (boov == null || boov.IsObstacle())
        {
            return;
        }

        if (colorOverride == Boov.Colors.None)
        {
            colorOverride = boov.Color;
        }

        _boovCounts[colorOverride]++;
        if (boov.NodeInLevelManagerListByColor != null)
        {
            Debug.LogError("AddBoovToStats on Boov which is already in list.");
        }
        boov.NodeInLevelManagerListByColor = _boovsByColor[colorOverride].AddFirst(boov);
    }

    /// <summary>
    /// Mirror of AddBoovToStats. The count drops even when the Boov holds no node, but the list is
    /// only touched when it does.
    /// </summary>
    private void RemoveBoovFromStats(Boov boov, Boov.Colors colorOverride = Boov.Colors.None)
    {
        if (boov == null || boov.IsObstacle())
        {
            return;
        }

        if (colorOverride == Boov.Colors.None)
        {
            colorOverride = boov.Color;
        }

        _boovCounts[colorOverride]--;
        if (boov.NodeInLevelManagerListByColor != null)
        {
            _boovsByColor[colorOverride].Remove(boov.NodeInLevelManagerListByColor);
            boov.NodeInLevelManagerListByColor = null;
        }
    }

    /// <summary>
    /// A pooled object with a matching name is reactivated, Reset and moved into _objects.
    /// Otherwise a new instance of the named prefab is created under LevelObjectsParent at the
    /// local origin with unit scale, named after the key, Reset and added. An unknown name returns
    /// null, and forceCreation skips the pool.
    /// </summary>
    public LevelObject GetOrCreateLevelObject(string name, bool forceCreation = false)
    {
        int count = _objectsPool.Count;
        if (!forceCreation)
        {
            for (int i = 0; i < count; i++)
            {
                LevelObject o = _objectsPool[i];
                if (o.name == name)
                {
                    o.CachedGameObject.SetActive(true);
                    o.Reset();
                    _objectsPool.RemoveAt(i);
                    _objects.Add(o);
                    return o;
                }
            }
        }
        GameObject prefab = null;
        if (_prefabs.TryGetValue(name, out prefab))
        {
            if (prefab != null)
            {
                GameObject go = Instantiate(prefab) as GameObject;
                LevelObject obj = go.GetComponent<LevelObject>();
                go.name = name;

                obj.CachedTransform.parent = LevelObjectsParent;
                obj.CachedTransform.localScale = Vector3.one;
                obj.CachedTransform.localPosition = Vector3.zero;

                obj.Reset();
                _objects.Add(obj);

                return obj;
            }
        }
        return null;
    }

    /// <summary>
    /// Spawning begins when the booster menu closes.
    /// </summary>
    public void OnBoosterMenuClosing()
    {
        SetState(GameLogicStates.InitialSpawning);
    }

    /// <summary>
    /// OnStateChange runs even when the new state equals the old one, so re-entering Playing still
    /// zeroes the hint timer.
    /// </summary>
    private void SetState(GameLogicStates state)
    {
        GameLogicStates oldState = _currentState;
        _currentState = state;
        OnStateChange(oldState, _currentState);
    }

    /// <summary>
    /// Used in SetState to set up the system before and after every phase.
    /// </summary>
    private void OnStateChange(LevelManager.GameLogicStates oldState, LevelManager.GameLogicStates newState)
    {
        // Leaving Cascading after a real move ticks every on-screen bomb once. It plays the
        // counter-change sound if any bomb was on screen and stops the alerts otherwise, then
        // raises OnMovePlayed.
        switch (oldState)
        {
            case GameLogicStates.Cascading:
                if (_isCurrentCascadeAMove)
                {
                    bool foundActiveBombs = false;
                    int lowestBombCounter = int.MaxValue;
                    for (int i = 0; i < _bombs.Count; i++)
                    {
                        if (IsOnScreen(_bombs[i]))
                        {
                            _bombs[i].Decrement();

                            int counter = _bombs[i].DetonationCounter;
                            if (counter < lowestBombCounter)
                            {
                                lowestBombCounter = counter;
                            }

                            foundActiveBombs = true;
                        }
                    }
                    if (foundActiveBombs)
                    {
                        PlayBombCounterChangeSound(lowestBombCounter);
                    }
                    else
                    {
                        StopBombSounds();
                    }

                    OnMovePlayed();
                }
                break;
            default:
                break;
        }

        switch (newState)
        {
            case GameLogicStates.InitialSpawning:

                break;
            case GameLogicStates.Playing:
                _timeSinceHintShown = 0;
                break;
            case GameLogicStates.Reshuffling:
                Reshuffle();
                break;
            case GameLogicStates.Ending:
                OnLevelEnd();
                break;
            case GameLogicStates.Cascading:
                // With TimeBeforeCascade at 0.25, a chain of 5 waits 0.25 / 1.5, about 0.167
                // seconds, between Boovs, and a chain of 10 waits 0.125. The timer is zeroed so
                // the first Boov is hit on the next frame.
                _cascadeTimer = 0f;
                //  For each Boov in _selectedObjs the timer is divided by 1 + (_selectedObjs.Count / 10).
                _currentTimeBeforeCascade = TimeBeforeCascade / ((_selectedObjs.Count / 10f) + 1f);
                // A lone foomping Boov makes the cascade a non-move: no move count, no bomb tick
                // and no OnMovePlaying.
                _isCurrentCascadeAMove = true;
                if (_selectedObjs.Count == 1 && _selectedObjs[0].State == Boov.StateFoomping)
                {
                    _isCurrentCascadeAMove = false;
                }
                if (_isCurrentCascadeAMove)
                {
                    _moveCounter++;
                }

                // Must come after the lines above, since it reads both the new Cascading state and
                // _isCurrentCascadeAMove.
                RecalculateBombsAboutToExplode();

                for (int i = 0; i < _selectedObjs.Count; i++)
                {
                    if (_selectedObjs[i].NextPower == Boov.Powers.None)
                    {
                        // Boovs that are not gaining a power report being foomped
                        // TimeBeforeCascade seconds from now.
                        _selectedObjs[i].TimeToSendFoompedEvent = Time.time + TimeBeforeCascade;
                    }
                }

                // Each object next to any chain Boov takes one side-match hit worth the chain
                // length. The break after the first adjacent chain Boov stops an object from being
                // hit twice.
                for (int i = 0; i < _objects.Count; i++)
                {
                    for (int j = 0; j < _selectedObjs.Count; j++)
                    {
                        if (IsNeighbour(_objects[i], _selectedObjs[j]))
                        {
                            if (_objects[i].CachedDamageable != null)
                            {
                                // A living Gorg takes its hit after TimeBeforeBoovAttacksGorgShip
                                // seconds, and every chain Boov plays its attack on it.
                                if (_objects[i] is Gorg) // Decrease the Boov damage
                                {
                                    if (_objects[i].CachedDamageable.HP > 0)
                                    {
                                        _objects[i].CachedDamageable.DelayedDamage(Damageable.DamageContext.Initial(Damageable.DamageTypes.SideMatch, this), TimeBeforeBoovAttacksGorgShip, _selectedObjs.Count);
                                        for (int c = 0; c < _selectedObjs.Count; c++)
                                        {
                                            _selectedObjs[c].AttackGorg(_objects[i] as Gorg);
                                        }
                                    }
                                }
                                else
                                {
                                    _objects[i].CachedDamageable.DelayedDamage(Damageable.DamageContext.Initial(Damageable.DamageTypes.SideMatch, this), 0.1f, _selectedObjs.Count);
                                }
                            }
                            break;
                        }
                    }
                }
                if (_isCurrentCascadeAMove)
                {
                    OnMovePlaying();
                }
                break;
        }
    }

    private void StopBombSounds()
    {
        AudioController.Stop("sfx_bomb_alert1");
        AudioController.Stop("sfx_bomb_alert2");
        AudioController.Stop("sfx_bomb_alert3");
    }

    /// <summary>
    /// Without an argument, scans on-screen bombs for the lowest counter, which stays int.MaxValue
    /// if there are none. Sounds change only when that value differs from the last one: every alert
    /// stops, and a counter from 0 to 3 starts the matching loop, so 2 plays sfx_bomb_alert2.
    /// </summary>
    private void PlayBombLoopSound(int? lowestBombCounter = null)
    {
        if (lowestBombCounter == null)
        {
            lowestBombCounter = int.MaxValue;
            for (int i = 0; i < _bombs.Count; i++)
            {
                if (IsOnScreen(_bombs[i]))
                {
                    int counter = _bombs[i].DetonationCounter;
                    if (lowestBombCounter != null && counter < lowestBombCounter)
                    {
                        lowestBombCounter = counter;
                    }
                }
            }
        }
        if (_lastLowestBombCounter != lowestBombCounter || lowestBombCounter == null)
        {
            StopBombSounds();
            if (lowestBombCounter != null && lowestBombCounter <= 3 && lowestBombCounter >= 0)
            {
                AudioController.Play("sfx_bomb_alert" + lowestBombCounter);
            }
            _lastLowestBombCounter = (int)lowestBombCounter;
        }
    }

    /// <summary>
    /// Plays the change cue, then lets PlayBombLoopSound scan the bombs for the lowest counter.
    /// </summary>
    private void PlayBombCounterChangeSound(int? lowestBombCounter = null)
    {
        AudioController.Play("sfx_bomb_change");
        PlayBombLoopSound();
    }

    /// <summary>
    /// Lets other classes raise OnMovePlayed, since only the declaring class can invoke an event
    /// directly.
    /// </summary>
    public void TriggerOnMovePlayed()
    {
        if (OnMovePlayed != null)
        {
            OnMovePlayed();
        }
    }

    /// <summary>
    /// True only while cascading a real move and some bomb that is still alive has a counter of 1
    /// or less. While it is true, Update holds the end of the cascade until every object is stable.
    /// </summary>
    private void RecalculateBombsAboutToExplode()
    {
        _bombsAboutToExplode = false;
        if (_currentState == GameLogicStates.Cascading && _isCurrentCascadeAMove)
        {
            for (int i = 0; i < _bombs.Count; i++)
            {
                if (_bombs[i].DetonationCounter <= 1 && _bombs[i].CachedDamageable.HP > 0)
                {
                    _bombsAboutToExplode = true;
                    return;
                }
            }
        }
    }

    /**
     * Retrieve the different strings to activate the music event in the Audio Engine.
     * the patterns to match are the ZoneName and either the TutorialId (if tutorial)
     * or the Type & if Type=ClearObstacles, the question of if it's gorg, or bomb, frozen, etc
     */
    string GetMusicEventName(Level level)
    {
        // Checks run in priority order: a Slushious challenge first, then a time limit, then the
        // first goal's type and obstacle. Anything else gets the default start event.
        if (level.IsSlushiousChallenge)
        {
            return "AudioObjectEvent_Gameplay_Slushius";
        }
        if (level.Restriction is TimeLimit)
        {
            return "AudioObjectEvent_Gameplay_Timing";
        }

        if (level.Goals != null && level.Goals.Count > 0)
        {

            GoalBase firstGoal = level.Goals[0];
            if ((firstGoal as MatchGoal) != null)
            {
                return "AudioObjectEvent_Gameplay_Collect";
            }
            else if ((firstGoal as ClearObstacles) != null)
            {
                ClearObstacles clearObs = firstGoal as ClearObstacles;
                if (clearObs.Obstacle == ClearObstacles.ObstacleType.Bomb)
                {
                    return "AudioObjectEvent_Gameplay_Bomb";
                }
                if (clearObs.Obstacle == ClearObstacles.ObstacleType.Gorg)
                {
                    return "AudioObjectEvent_Gameplay_Boss_Fight";
                }
                if (clearObs.Obstacle == ClearObstacles.ObstacleType.BoovCluster)
                {
                    return "AudioObjectEvent_Gameplay_Cluster";
                }
                if (clearObs.Obstacle == ClearObstacles.ObstacleType.Frozen)
                {
                    return "AudioObjectEvent_Gameplay_Frozen";
                }
                if (clearObs.Obstacle == ClearObstacles.ObstacleType.BoovBaby)
                {
                    return "AudioObjectEvent_Gameplay_Rescue";
                }
                if (clearObs.Obstacle == ClearObstacles.ObstacleType.ObjectDelivery)
                {
                    return "AudioObjectEvent_Gameplay_Deliver";
                }
                if (clearObs.Obstacle == ClearObstacles.ObstacleType.Switch)
                {
                    return "AudioObjectEvent_Gameplay_SwitchTiles";
                }
            }
            else if ((firstGoal as EarnMinimumScore) != null)
            {
                return "AudioObjectEvent_Gameplay_Score";
            }
        }

        return "AudioObjectEvent_Gameplay_Start";
    }

    private void UpdateBackgroundTextureAsync(Texture tex)
    {
        BackgroundMeshRenderer.material.mainTexture = tex;
    }

    /// <summary>
    /// Uses the selected character, or the "Oh" id when none is selected.
    /// </summary>
    static string GetCharacterToUse(Level level)
    {
        if (string.IsNullOrEmpty(GameFlowManager.Instance.SelectedCharacter))
        {
            return "Oh";
        }
        else
        {
            return GameFlowManager.Instance.SelectedCharacter;
        }
    }

    //  Function to load the level passed as parameter
    /// <summary>
    /// InnerMethod to reset every variable, load the background, the characters, etc to a given level.
    /// </summary>
    private void LoadLevel(Level level)
    {
        // Reset runs first, so every per-level list and counter below starts empty. The state is
        // set to None without OnStateChange, which makes Update preload Boovs until the goal
        // banner or a tutorial moves play on.
        Reset();

        SellariaAudioManager.PlayEvent(GetMusicEventName(level));

        _currentState = GameLogicStates.None;

        _timeSinceLevelStarted = 0;

        _moveCounter = 0;

        // The background loads only when the level differs from the last one and no texture is set
        // yet. The ground prefab below also loads only for a different level, so a restart keeps
        // both.
        if (_level != level && BackgroundMeshRenderer.material.mainTexture == null && !string.IsNullOrEmpty(level.BackgroundTexture.Path))
        {
            BundleManager.RequestTextureAsync(level.BackgroundTexture.Path, UpdateBackgroundTextureAsync);
        }

        if (!level.IsSlushiousChallenge)
        {
            if (_level != level &&
                !string.IsNullOrEmpty(level.GroundPrefab.Path))
            {
                var prefab = Resources.Load<GroundHud>(level.GroundPrefab.Path);
                if (prefab != null)
                {
                    GameHUDPersp.Instance.SetGroundHud(Instantiate(prefab) as GroundHud);
                }
            }

            // A character with a different id is destroyed here, and ShowGoalBannerAndCharacter
            // creates the new one. A matching character is kept.
            String characterToUse = LevelManager.GetCharacterToUse(level);
            if (CurrentCharacter != null && CurrentCharacter.name != characterToUse)
            {
                Destroy(CurrentCharacter.gameObject);
                CurrentCharacter = null;
            }
        }
        else
        {
            if (DeactivateInSlushiousLevels != null)
            {
                for (int i = 0; i < DeactivateInSlushiousLevels.Length; i++)
                {
                    DeactivateInSlushiousLevels[i].SetActive(false);
                }
            }

            GameHUD.Instance.SetCarDash();
        }


        // While the progression gate is active, each level start pushes its auto-unlock time to
        // six days from now and reschedules the local notification.
        if (HomePlayerProfile.Progression.ProgressionGate)
        {
            HomePlayerProfile.Progression.ProgressionGateAutoUnlockTick = DateTime.UtcNow.AddDays(6).Ticks;
            HomeLocalNotificationManager.Instance.UpdateProgressionGateAutoUnlockNotification();
        }

        // Every colour gets a zero match count and a zero Boov count, so later indexing by any
        // colour finds a key.
        for (int i = 0; i < Enum.GetNames(typeof(Boov.Colors)).Length; i++)
        {
            _matches[(Boov.Colors)i] = 0;
        }

        for (int i = 0; i < Enum.GetNames(typeof(Boov.Colors)).Length; i++)
        {
            _boovCounts[(Boov.Colors)i] = 0;
        }

        _level = level;
        _levelColors = _level.GetColors();
        _differentBoovTypeCount = _level.DifferentBoovTypeCount;
        // Objective spawning may be open from the start if the level says so; otherwise SpawnBoov
        // opens it once the Boov target has been spawned.
        _canSpawnObjectAtBeginning = _level.SpawnObjectAtBeginning;

        _goalCompletionScoreGiven = new bool[_level.Goals.Count];
        // With ordered goals only the first starts active, and OnGoalCompleted activates each next
        // one.
        if (_level.CompleteGoalsInOrder)
        {
            _activeGoalIndex = 0;
            for (int i = 1; i < _level.Goals.Count; i++)
            {
                _level.Goals[i].Active = false;
            }
        }

        this.GoalContainer.ResetGoalUIs();

        GameHUD.Instance.ShowTopElements(GameHUD.TopMenuState.None, true);

        // One slot per other-object entry, matching the indices used by SpawnBoov and
        // RecycleObject.
        for (int i = 0; i < _level.OtherObjectsToSpawn.Count; i++)
        {
            _spawnLastOtherObjects.Add(0);
            _otherObjectsCount.Add(0);
        }

        // A Gorg obstacle goal marks the level as a Gorg battle.
        for (int i = 0; i < _level.Goals.Count; i++)
        {
            ClearObstacles objective = _level.Goals[i] as ClearObstacles;
            if (objective != null && objective.Obstacle == ClearObstacles.ObstacleType.Gorg)
            {
                IsGorgBattle = true;
                break;
            }
        }

        HomePlayerProfile.Stats.IncrementGamesStarted();

        Analytics.LevelStartedEvent startedEvent = new Analytics.LevelStartedEvent(_level);
        // The first entry into a level is recorded in the profile and flagged on the analytics
        // event.
        if (!HomePlayerProfile.Progression.GetLevelAlreadyEntered(_level.name))
        {
            HomePlayerProfile.Progression.SetLevelAsAlreadyEntered(_level.name, true);
            startedEvent.FirstPlay = true;
        }

        UnityService<AnalyticsService>.Instance.LogEvent(startedEvent);

        GameHUD.Instance.Background.renderer.material.SetColor("_Color", Color.white);

        // A tutorial with its own obstacle pack is unpacked instead of the level's pack.
        // EndFTUESequence unpacks the level's pack afterwards when the tutorial did not share it.
        if (_level.TutorialAttached == null)
        {
            UnpackObstacles(_level);
        }
        else
        {
            UnpackObstacles(_level.TutorialAttached);
        }

        if (!level.IsSlushiousChallenge)
        {
            StartCoroutine(ShowGoalBannerAndCharacter());
        }
        else
        {
            StartCoroutine(ShowGoalBanner());
        }

        BundleManager.UpdateAllLoadedMaterial();

        if (Level != null)
        {
            // A mystery box may spawn when the feature is unlocked, unless this load is a restart
            // after the box was grabbed. IsRestarting is cleared only after this check.
            _mysteryBoxCanBeSpawned = (!MysteryBoxGrabbed || !IsRestarting) && HomePlayerProfile.MysteryBox.IsMysteryBoxUnlocked;
        }
        IsRestarting = false;
    }

    /// <summary>
    /// Loads the character prefab from Resources under Characters by id when none is present,
    /// parents it with an identity local transform and links the HUD special-move meter. It then
    /// waits for ShowGoalBanner to finish.
    /// </summary>
    private IEnumerator ShowGoalBannerAndCharacter()
    {
        string character = GetCharacterToUse(_level);

        GameObject loadedCharacter = (GameObject)Resources.Load("Characters/" + character);

        if (CurrentCharacter == null)
        {
            CurrentCharacter = ((GameObject)Instantiate(loadedCharacter)).GetComponent<Character>();
            CurrentCharacter.name = character;
            CurrentCharacter.Transform.parent = CharacterTransformParent;
            CurrentCharacter.Transform.localPosition = Vector3.zero;
            CurrentCharacter.Transform.localScale = Vector3.one;
            CurrentCharacter.Transform.localRotation = Quaternion.identity;
            CurrentCharacter.SpecialMoveMeter = GameHUD.Instance.SpecialMoveMeter;
        }

        yield return StartCoroutine(ShowGoalBanner());
    }

    /// <summary>
    /// The "FTUEUsingBoovMove" tutorial is skipped once its level has been completed; any other
    /// attached tutorial makes this return true.
    /// </summary>
    static bool HasTutorial(Level level)
    {
        if (level.TutorialId == "FTUEUsingBoovMove" && HomePlayerProfile.Progression.GetLevelIsCompleted(level.name, true))
        {
            return false;
        }
        return level.TutorialAttached != null;
    }

    /// <summary>
    /// True when the current character's special ability is unlocked but its tutorial is not yet
    /// marked done.
    /// </summary>
    private bool MustShowSpecialAbilityFTUE()
    {
        if (!Instance.CurrentCharacter)
        {
            return false;
        }
        string specialAbility = Character.GetSpecialAbilityIdForCharacter(Instance.CurrentCharacter.Id);
        return HomePlayerProfile.BoovMoves.IsBoovMoveUnlocked(specialAbility) && !HomePlayerProfile.BoovMoves.IsBoovMoveFTUEDone(specialAbility);
    }

    /// <summary>
    /// Chooses one of three starts: a level tutorial, the character-ability tutorial or the goal
    /// banner. The banner waits until the loading animation ratio reaches zero, and its timeout
    /// calls EndOfShowGoalsBanner to begin spawning. The tutorials reach the banner later through
    /// EndFTUESequence.
    /// </summary>
    private IEnumerator ShowGoalBanner()
    {
        if (HasTutorial(_level))   // Start tutorial sequence before showing goal banner.
        {
            StartFTUESequence(_level.TutorialId);

            if (FTUEComponent != null && FTUEComponent.MustShowPowerUp)
            {
                GameHUD.Instance.ShowPowerupsAndSpecialMovesMeter();
            }
        }
        else if (MustShowSpecialAbilityFTUE())
        {
            StartSpecialAbilityFTUESequence();
        }
        else
        {
            while (Loading.Instance.LoadingAnimationRatio != 0f)
            {
                yield return null;
            }

            _goalBanner = ViewManager.Instance.ShowView("GoalBanner") as GoalBanner;
            _goalBanner.OnGoalBannerTimeOut += new Action(EndOfShowGoalsBanner);
        }
    }

    /// <summary>
    /// Each obstacle pack is loaded from Resources, scanned for non-preplaced cluster and delivery
    /// templates, then instantiated. The copy's level objects are moved under LevelObjectsParent
    /// and registered. Its root is destroyed at the end, taking with it anything that was not moved
    /// out.
    /// </summary>
    private void UnpackObstacles(Level level)
    {
        for (int p = 0; p < level.ObstaclePacks.Count; p++)
        {
            GameObject levelObject = (GameObject)Resources.Load(level.ObstaclePacks[p].Path, typeof(GameObject));
            // The true argument also collects inactive children when gathering templates from the
            // prefab.
            LevelObject[] levelObjects = levelObject.GetComponentsInChildren<LevelObject>(true);   // original prefab

            for (int i2 = 0; i2 < levelObjects.Length; i2++)
            {
                if (levelObjects[i2] is BoovCluster && (levelObjects[i2] as BoovCluster).Preplaced == false)
                {
                    _clusterToSpawn.Add(levelObjects[i2] as BoovCluster);
                }
                if (levelObjects[i2] is ObjectDelivery && (levelObjects[i2] as ObjectDelivery).Preplaced == false)
                {
                    _objectDeliveryToSpawn.Add(levelObjects[i2] as ObjectDelivery);
                }
            }

            GameObject instantiatedLevelObject = (GameObject)Instantiate(levelObject);
            LevelObject[] instantiatedLevelObjects = instantiatedLevelObject.GetComponentsInChildren<LevelObject>();  // new instance

            // A Downscale tag scales the pack and its position by LevelObjectsParent's scale, and
            // makes clusters and deliveries spawned later copy that scale.
            if (instantiatedLevelObject.tag == "Downscale")
            {
                _needsDownscale = true;
                instantiatedLevelObject.transform.localScale = LevelObjectsParent.localScale;
                instantiatedLevelObject.transform.localPosition = new Vector3(instantiatedLevelObject.transform.localPosition.x * LevelObjectsParent.localScale.x,
                    instantiatedLevelObject.transform.localPosition.y * LevelObjectsParent.localScale.y,
                    instantiatedLevelObject.transform.localPosition.z);
            }
            for (int i = 0; i < instantiatedLevelObjects.Length; i++)
            {
                // These are exact type-name tests. Plain Boovs take the recyclable branch, and
                // TarConnector objects take neither branch and stay under the pack root. Every
                // other level object, Boov subclasses included, is registered as a non-recyclable
                // obstacle.
                if (instantiatedLevelObjects[i].GetType().ToString() != "Boov" && instantiatedLevelObjects[i].GetType().ToString() != "TarConnector")
                {
                    // Need to add these boovs to the active boov list
                    int childrenCount = 0;
                    BoovCluster cluster = instantiatedLevelObjects[i] as BoovCluster;
                    bool isInstantiated = false;

                    if (cluster != null)
                    {
                        // A cluster's Boovs follow it in the component array, so their count is
                        // used below to skip them. Preplaced clusters register those Boovs with
                        // BoovClusterManager. Non-preplaced copies are destroyed after this pass,
                        // since the template list holds the prefab version.
                        Boov[] boovs = instantiatedLevelObjects[i].CachedGameObject.GetComponentsInChildren<Boov>(); childrenCount = boovs.Length;

                        if (cluster.Preplaced)
                        {
                            List<Boov> boovsInCluster = new List<Boov>();
                            for (int j = 0; j < boovs.Length; j++)
                            {
                                boovs[j].CachedTransform.parent = instantiatedLevelObjects[i].CachedTransform;
                                boovsInCluster.Add(boovs[j]);
                            }

                            BoovClusterManager.Instance.AddClusterToList(boovsInCluster);
                        }
                        else
                        {
                            isInstantiated = true;
                            for (int j = 0; j < boovs.Length; j++)
                            {
                                boovs[j].CachedTransform.parent = instantiatedLevelObjects[i].CachedTransform;
                            }
                        }
                    }

                    instantiatedLevelObjects[i].CachedTransform.parent = LevelObjectsParent;
                    instantiatedLevelObjects[i].IsRecyclable = false;

                    int matchCount;
                    string name = instantiatedLevelObjects[i].GetType().ToString();
                    // Each obstacle type gets a zero entry in _obstacleMatches so goal lookups
                    // find it.
                    if (!_obstacleMatches.TryGetValue(name, out matchCount))
                    {
                        _obstacleMatches[name] = 0;
                    }

                    if (instantiatedLevelObjects[i] is Bomb && (instantiatedLevelObjects[i] as Bomb).IsBomb())
                    {
                        _bombs.Add(instantiatedLevelObjects[i] as Bomb);
                    }

                    Switch switchObj = instantiatedLevelObjects[i] as Switch;
                    if (switchObj != null)
                    {
                        // Random-colour switches need _levelColors, which LoadLevel sets before
                        // unpacking.
                        if (switchObj.RandomColor)
                        {
                            switchObj.SetOriginalColor(GetNextColor());
                        }
                    }
                    if (instantiatedLevelObjects[i] is Spawner)
                    {
                        _spawners.Add(instantiatedLevelObjects[i] as Spawner);
                    }

                    _objects.Add(instantiatedLevelObjects[i]);

                    // Obstacles count toward the spawn total, so fewer Boovs must spawn before
                    // objective spawning opens.
                    _obstacleCount++;
                    _spawnCounter++;

                    // increment counter to skip its children
                    i += childrenCount;

                    if (isInstantiated)
                    {
                        Destroy(cluster.CachedGameObject);
                    }

                    if (instantiatedLevelObjects[i] is ObjectDelivery && (instantiatedLevelObjects[i] as ObjectDelivery).Preplaced == false)
                    {
                        Destroy(instantiatedLevelObjects[i].CachedGameObject);
                    }
                }
                else if (instantiatedLevelObjects[i].GetType().ToString() == "Boov")
                {
                    Boov boov = instantiatedLevelObjects[i] as Boov;

                    // Preplaced plain Boovs join the live list as recyclable, are flattened to z =
                    // 0 and count toward the spawn total.
                    _objects.Add(boov);
                    boov.CachedTransform.parent = LevelObjectsParent;
                    boov.IsRecyclable = true;
                    boov.CachedTransform.localPosition = new Vector3(boov.CachedTransform.localPosition.x, boov.CachedTransform.localPosition.y, 0);
                    _spawnCounter++;
                }
            }

            // all objects have been copied
            Destroy(instantiatedLevelObject);
        }
    }

    private void EndOfShowGoalsBanner()
    {
        // Unsubscribing with a new delegate works because delegates to the same method on the same
        // target compare equal. Spawning then starts, and marking boosters as prompted lets
        // CanUserPauseGame allow pausing.
        _goalBanner.OnGoalBannerTimeOut -= new Action(EndOfShowGoalsBanner);
        SetState(GameLogicStates.InitialSpawning);
        _promptedBoosters = true;
        GameHUD.Instance.ShowTopElements(GameHUD.TopMenuState.Normal, false);
    }

    private void StartSpecialAbilityFTUESequence()
    {
        // Marks a tutorial as running, disables the pause button and adds the ability tutorial
        // matching the character id. An id that is not listed adds nothing.
        InTutorial = true;
        GameHUD.Instance.PauseButton.collider.enabled = false;

        string name = Instance.CurrentCharacter.Id;

        switch (name)
        {
            case "Oh":
                _FTUEComponent = gameObject.AddComponent<UsingOhSpecialAbility>();
                break;
            case "Tip":
                _FTUEComponent = gameObject.AddComponent<UsingTipSpecialAbility>();
                break;
            case "Smek":
                _FTUEComponent = gameObject.AddComponent<UsingSmekSpecialAbility>();
                break;
            default:
                break;
        }
    }

    //  Function to start a tutorial sequence based on the TutorialId specified in the level class.
    private void StartFTUESequence(string id)
    {
        // Marks a tutorial as running, disables the pause button and adds the component named by
        // the id. The third power-up tutorial enters Playing before its component is added, and an
        // unknown id adds nothing.
        InTutorial = true;
        GameHUD.Instance.PauseButton.collider.enabled = false;

        switch (id)
        {
            case "FTUEMatchingMechanicFirstPowerBoov":
                _FTUEComponent = gameObject.AddComponent<MatchingMechanicFirstPowerBoov>();
                break;
            case "FTUEDiscoveringRainbow":
                _FTUEComponent = gameObject.AddComponent<DiscoveringRainbow>();
                break;
            case "FTUEUsingPowerUp":
                _FTUEComponent = gameObject.AddComponent<UsingPowerUp>();
                break;
            case "FTUEUsingBoovMove":
                _FTUEComponent = gameObject.AddComponent<UsingOhSpecialAbility>();
                break;
            case "FTUEUsingBooster":
                _FTUEComponent = gameObject.AddComponent<UsingBooster>();
                break;
            case "FTUEGorgBattle":
                _FTUEComponent = gameObject.AddComponent<GorgBattle>();
                break;
            case "FTUESavingBabies":
                _FTUEComponent = gameObject.AddComponent<SavingBabies>();
                break;
            case "FTUETimeBasedLevel":
                _FTUEComponent = gameObject.AddComponent<TimeBasedLevel>();
                break;
            case "FTUEUsingSecondPowerUp":
                _FTUEComponent = gameObject.AddComponent<UsingSecondPowerUp>();
                break;
            case "FTUEUsingThirdPowerUp":
                SetState(GameLogicStates.Playing);
                _FTUEComponent = gameObject.AddComponent<UsingThirdPowerUp>();
                break;
            case "FTUEDiscoveringBomb":
                _FTUEComponent = gameObject.AddComponent<DiscoveringBomb>();
                break;
        }
    }

    //  Function to end a tutorial sequence and start the gameplay.
    public void EndFTUESequence()
    {
        // When the finished component is not a UsingSpecialAbilityBase, the level's own pack may
        // be unpacked, and the ability tutorial may start at once, returning before cleanup.
        // Otherwise the ability tutorial is recorded as done. Cleanup removes the component,
        // re-enables pause and shows the goal banner, whose timeout starts spawning, and the move
        // counter restarts at zero.
        if (!(_FTUEComponent is UsingSpecialAbilityBase))
        {
            if (_level.TutorialAttached != null && !_level.TutorialUsesSameObstaclePackAsLevel)
            {
                UnpackObstacles(_level);
            }
            if (MustShowSpecialAbilityFTUE())
            {
                StartSpecialAbilityFTUESequence();
                return;
            }
        }
        else
        {
            // End of special ability FTUE, record
            HomePlayerProfile.BoovMoves.SetBoovMoveFTUEDone(Character.GetSpecialAbilityIdForCharacter(CurrentCharacter.Id), true);
        }

        _preventSpawning = false;
        Destroy(_FTUEComponent);
        GameHUD.Instance.PauseButton.collider.enabled = true;

        SetState(GameLogicStates.Initializing);

        _goalBanner = ViewManager.Instance.ShowView("GoalBanner") as GoalBanner;
        _goalBanner.OnGoalBannerTimeOut += new Action(EndOfShowGoalsBanner);
        _moveCounter = 0;
        InTutorial = false;
    }

    public void RestartLevel()
    {
        // IsRestarting stays set until LoadLevel finishes, where the mystery box check reads it.
        IsRestarting = true;
        if (ViewManager.Instance != null)
        {
            ViewManager.Instance.EnableBlur = true;
        }

        // Remove a life only if we have already played on this level
        if (_currentState != GameLogicStates.Ended)
        {
            // Just loading the level loadscreen reduces Lives by 1, decrement it here if we are coming back
            if (UserHasStartedPlaying)
            {
                // A life is taken here only when the level is still in progress and the player has
                // begun; OnLevelEnd has already handled the life for an ended level.
                HomePlayerProfile.Player.RemoveLives(1);
            }
        }

        OnRestart();
        _restartCounter++;

        PromptedBoosters = false;

        Analytics.LevelEvent levelEvent;
        Analytics.InAppMessageTrigger.Triggers inAppMessageTrigger;
        // The event kind depends on CompletionState, so it is chosen before LoadLevel resets that
        // state to Playing. A completed or failed level counts as a retry, anything else as a
        // restart.
        if (CompletionState == GameCompletionStates.Completed || CompletionState == GameCompletionStates.Failed)
        {
            levelEvent = new Analytics.LevelRetriedEvent(_level);
            inAppMessageTrigger = Analytics.InAppMessageTrigger.Triggers.LevelRetried;
        }
        else
        {
            levelEvent = new Analytics.LevelRestartedEvent(_level);
            inAppMessageTrigger = Analytics.InAppMessageTrigger.Triggers.LevelRestart;
        }
        UnityService<AnalyticsService>.Instance.LogEvent(levelEvent);

        GameHUD.Instance.HidePowerUps();
        LoadLevel(GameFlowManager.Instance.SelectedLevel);
        StartCoroutine(LogTriggerEvent(inAppMessageTrigger));
    }

    public void UpdateNewRestrictions(float newTime, int extraMoves)
    {
        // Extra time goes to a time limit. Extra moves go to a move limit and are also added to
        // every bomb counter, with the change cue played once per bomb.
        if (_level.Restriction is TimeLimit)
        {
            ((TimeLimit)_level.Restriction).AddExtraTime(newTime);
        }
        if (_level.Restriction is LimitedMoves)
        {
            ((LimitedMoves)_level.Restriction).AddToMaximum(extraMoves);
            if (_bombs.Count > 0)
            {
                for (int i = 0; i < _bombs.Count; ++i)
                {
                    _bombs[i].DetonationCounter += extraMoves;
                    _bombs[i].UpdateDetonationCounter();
                    PlayBombCounterChangeSound();
                }
            }
        }
    }

    /// <summary>
    /// Adds moves to every bomb counter, refreshing each bomb's display and playing the counter
    /// sound once per bomb.
    /// </summary>
    public void AddMovesToBombs(int moves)
    {
        for (int i = 0; i < _bombs.Count; ++i)
        {
            _bombs[i].DetonationCounter += moves;
            _bombs[i].UpdateDetonationCounter();
            PlayBombCounterChangeSound();
        }
    }

    /// <summary>
    /// Time scale 0 freezes physics, scaled timers and WaitForSeconds coroutines, and Update
    /// returns early while _paused is set. The current selection is dropped.
    /// </summary>
    public void Pause()
    {
        if (CurrentCharacter != null)
        {
            CurrentCharacter.Paused();
        }

        if (ViewManager.Instance != null)
        {
            ViewManager.Instance.EnableBlur = true;
        }

        Time.timeScale = 0;
        SellariaAudioManager.PlayEvent("AudioObjectEvent_Gameplay_Pause_On");
        ClearSelectedObjects();
        _paused = true;
    }

    /// <summary>
    /// Undoes Pause: normal time scale returns, the blur is turned off and Update runs again.
    /// </summary>
    public void Resume()
    {
        if (CurrentCharacter != null)
        {
            CurrentCharacter.Resume();
        }

        if (ViewManager.Instance != null)
        {
            ViewManager.Instance.EnableBlur = false;
        }


        Time.timeScale = 1;
        SellariaAudioManager.PlayEvent("AudioObjectEvent_Gameplay_Pause_Off");
        _paused = false;
    }

    /// <summary>
    /// Ends the level immediately, since SetState runs OnLevelEnd within this call.
    /// </summary>
    public void ForceLevelEnd()
    {
        BannerManager.Instance.HideAllBanners();
        _canEndGame = true;
        _updateTime = false;
        SetState(GameLogicStates.Ending);
    }

    private bool IsPreviousBoov(Boov boov)
    {
        return _selectedObjs.Count > 1 && boov == _selectedObjs[_selectedObjs.Count - 2];
    }

    /// <summary>
    /// Linear search of the current chain.
    /// </summary>
    private bool IsNew(Boov obj)
    {
        for (int i = 0; i < _selectedObjs.Count; i++)
        {
            if (_selectedObjs[i] == obj)
            {
                return false;
            }
        }
        return true;
    }

    private bool IsSameColor(Boov boov)
    {
        if (_latestSelected == null)
        {
            return true;
        }
        return boov.MatchesColor(_latestSelected.Color);
    }

    /// <summary>
    /// Returns the first chain Boov that is adjacent to the given one and whose colour it matches,
    /// or null when the chain is empty or none qualifies.
    /// </summary>
    public Boov GetNeighbourMatchingColor(Boov boov)
    {
        if (_selectedObjs.Count == 0)
        {
            return null;
        }

        for (int i = 0; i < _selectedObjs.Count; i++)
        {
            if (IsNeighbour(_selectedObjs[i], boov) && boov.MatchesColor(_selectedObjs[i].Color))
            {
                return _selectedObjs[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Adds the given Boov's same-colour neighbours, except BoovBabies, to _neighbours, then dims
    /// every Boov that is neither a neighbour nor selected to half alpha. _neighbours keeps growing
    /// across calls until ClearPossibilities. When the last pick is a rainbow, entries added for an
    /// earlier rainbow probe that do not match the new Boov go back to full alpha and are dropped
    /// first.
    /// </summary>
    public void ShowPossibilities(Boov boov)
    {
        if (_objects.Count == 0)
        {
            return;
        }

        if (_latestSelected != null && _latestSelected.Color == Boov.Colors.Rainbow)
        {
            for (int i = 0; i < _neighbours.Count; i++)
            {
                if (_rainbowNeighboursChoices.Contains(_neighbours[i]) && !_neighbours[i].MatchesColor(boov.Color))
                {
                    _neighbours[i].SetAlpha(1);
                    // Stepping back one index keeps the loop on the entry that moved into the
                    // removed slot.
                    _neighbours.RemoveAt(i);
                    i--;
                }
            }

            _rainbowNeighboursChoices.Clear();
        }

        for (int i = 0; i < _objects.Count; i++)
        {
            Boov obj = _objects[i] as Boov;
            if (obj != null && !_neighbours.Contains(obj) && IsNeighbour(boov, _objects[i]) && boov.MatchesColor(obj.Color) && obj != boov && !(obj is BoovBaby))
            {
                _neighbours.Add(obj);
                if (boov.Color == Boov.Colors.Rainbow)
                {
                    _rainbowNeighboursChoices.Add(obj);
                }
            }
        }

        foreach (LevelObject obj in _objects)
        {
            Boov boov2 = obj as Boov;
            if (boov2 != null)
            {
                if (!_neighbours.Contains(boov2) && !_selectedObjs.Contains(boov2))
                {
                    boov2.SetAlpha(0.5f);
                }
                else
                {
                    boov2.SetAlpha(1);
                }
            }
        }
    }

    /// <summary>
    /// Restores full alpha on every Boov and forgets the collected neighbours.
    /// </summary>
    private void ClearPossibilities()
    {
        foreach (LevelObject obj in _objects)
        {
            Boov boov = obj as Boov;
            if (boov != null)
            {
                boov.SetAlpha(1);
            }
        }

        _neighbours.Clear();
    }

    /// <summary>
    /// Counts are keyed by type name, for example "Bomb" when OnBombCleared calls this. Clears made
    /// during a tutorial are not counted.
    /// </summary>
    public void RegisterObstacleMatch(string obstacleType)
    {
        if (!InTutorial)
        {
            int value;
            if (_obstacleMatches.TryGetValue(obstacleType, out value))
            {
                ++_obstacleMatches[obstacleType];
            }
            else
            {
                _obstacleMatches[obstacleType] = 1;
            }
        }
    }

    /// <summary>
    /// Edge-to-edge test: centres 1.0 apart with radii of 0.4 each leave a gap of 0.2, which counts
    /// as adjacent when ThresholdDistance is above 0.2.
    /// </summary>
    public bool IsNeighbour(LevelObject obj1, LevelObject obj2)
    {
        if (obj1 == null)
        {
            return true;
        }

        float distance = Vector2.Distance(obj1.CachedTransform.position, obj2.CachedTransform.position) - obj1.GetRadius() - obj2.GetRadius();

        return distance < ThresholdDistance;
    }

    /// <summary>
    /// An object counts as on screen when its bounding square, its centre plus or minus its radius,
    /// overlaps the visible rectangle, so half-visible objects qualify. The bottom edge is the
    /// floor marker's height.
    /// </summary>
    public bool IsOnScreen(LevelObject obj)
    {
        return obj.CachedTransform.position.y + obj.GetRadius() >= _screenBottomLeft.y && obj.CachedTransform.position.y - obj.GetRadius() <= _screenTopRight.y &&
            obj.CachedTransform.position.x + obj.GetRadius() >= _screenBottomLeft.x && obj.CachedTransform.position.x - obj.GetRadius() <= _screenTopRight.x;
    }

    /// <summary>
    /// First comes a rainbow roll at RainbowSpawnRate percent. Otherwise each of the first
    /// _differentBoovTypeCount level colours has weight 1, and with Smek as the character the
    /// second colour gets an extra tenth of an even share. With 5 colours that extra is 0.02, so
    /// the second colour comes up 1.02 in 5.02, about 20.3 percent.
    /// </summary>
    public Boov.Colors GetNextColor()
    {
        if (UnityEngine.Random.value <= _level.RainbowSpawnRate / 100.0f)
        {
            return Boov.Colors.Rainbow;
        }

        float totalOdds = 0;
        _tempOdds.Clear();

        for (int i = 0; i < _differentBoovTypeCount; i++)
        {
            _tempOdds.Add(1.0f);
            totalOdds++;
        }
        if (_differentBoovTypeCount > 1 && CurrentCharacter is Smek)
        {
            float val = (1.0f / _differentBoovTypeCount) * 0.1f;
            _tempOdds[1] += val;
            totalOdds += val;
        }

        float result = UnityEngine.Random.Range(0, totalOdds);
        float currentWeight = 0;
        for (int i = 0; i < _differentBoovTypeCount; i++)
        {
            currentWeight += _tempOdds[i];
            if (result <= currentWeight)
            {
                return _levelColors[i];
            }
        }
        // Reached only when no cumulative weight covered the draw.
        return _levelColors[0];
    }

    /// <summary>
    /// With the default 30, a draw from 1 to 29 must come up 1, a chance of about 3.4 percent.
    /// Slushious challenges get no coins.
    /// </summary>
    private Boov.Items GetNextItem()
    {
        if (BoovOddCoin > 0 && UnityEngine.Random.Range(1, BoovOddCoin) == 1 && !_level.IsSlushiousChallenge)
        {
            return Boov.Items.Coin;
        }
        return Boov.Items.None;
    }

    /// <summary>
    /// Uses the override list when one is set. Only an exact chain-length match assigns a power, to
    /// the Boov just added, so a chain of 7 gets nothing unless some entry has BoovCount 7.
    /// </summary>
    private void SetSelectionPower()
    {
        List<PowerInMatch> powers = _powersInMatchOverride == null ? PowersInMatch : _powersInMatchOverride;
        for (int i = 0; i < powers.Count; i++)
        {
            if (_selectedObjs.Count == powers[i].BoovCount)
            {
                Boov.Powers resultingPower = powers[i].Power;
                
                // WAR 3496: Not 100% sure it is not breaking the tutorial, but I guess not, so I hard-coded it to avoid polluting the prefab.
                if (resultingPower == Boov.Powers.None && !HomePlayerProfile.Progression.GetLevelIsCompleted("Level 4", false) && Level.LevelNumber != "4")
                {
                    // An entry without a power becomes VerticalLane until the profile shows "Level
                    // 4" completed, except on the level numbered "4" itself.
                    resultingPower = Boov.Powers.VerticalLane;
                }

                _currentObj.NextPower = resultingPower;
                break;
            }
        }
    }

    private Boov.Items GetSelectionItem()
    {
        if (_selectedObjs.Count > SpawnCoinAtBoovNumber)
        {
            return Boov.Items.Coin;
        }
        else
        {
            return Boov.Items.None;
        }
    }

    /// <summary>
    /// Moves a Boov between colour lists. An old colour of None means the Boov was not filed yet,
    /// so it is only added.
    /// </summary>
    public void ChangeColorForStats(Boov boov, Boov.Colors oldColor, Boov.Colors newColor)
    {
        if (oldColor != Boov.Colors.None)
        {
            RemoveBoovFromStats(boov, oldColor);
        }
        AddBoovToStats(boov, newColor);
    }

    public int GetNumberOfMatches(Boov.Colors color)
    {
        return _matches[color];
    }

    public int GetNumberOfObstacleMatches(string obstacleType)
    {
        int result = 0;
        _obstacleMatches.TryGetValue(obstacleType, out result);
        return result;
    }

    private void SelectionChanged()
    {
        _boovCandidateFinder.UpdateRotatingCandidates(_objects, _selectedObjs, true);
        OnSelectionChanged();
    }

    /// <summary>
    /// Seeds and activates the next goal so it counts only progress made after this goal completes.
    /// A score goal starts from the current score plus this goal's pending completion score, a
    /// match goal from that colour's current matches, and an obstacle goal from that obstacle's
    /// clears so far.
    /// </summary>
    private void OnGoalCompleted(int id)
    {
        if (_level.Goals.Count > id + 1)
        {
            if (_level.Goals[id + 1] is EarnMinimumScore && !_level.Goals[id + 1].Active)
            {
                (_level.Goals[id + 1] as EarnMinimumScore).SetStartingValue(CurrentScore + _level.Goals[id].CompletionScore);
            }

            if (_level.Goals[id + 1] is MatchGoal && !_level.Goals[id + 1].Active)
            {
                (_level.Goals[id + 1] as MatchGoal).SetStartingValue(GetNumberOfMatches((_level.Goals[id + 1] as MatchGoal).Color));
            }

            if (_level.Goals[id + 1] is ClearObstacles && !_level.Goals[id + 1].Active)
            {
                (_level.Goals[id + 1] as ClearObstacles).SetStartingValue(GetNumberOfObstacleMatches((_level.Goals[id + 1] as ClearObstacles).Obstacle.ToString()));
            }
            _level.Goals[id + 1].Active = true;
        }
    }

    /// <summary>
    /// Resets each chain Boov's highlight, colour (undoing rainbow recolouring), pending power,
    /// item and index. It then empties the chain and notifies listeners.
    /// </summary>
    public void ClearSelectedObjects()
    {
        for (int i = 0; i < _selectedObjs.Count; i++)
        {
            ClearSelectedObject(_selectedObjs[i]);
        }

        _selectedObjs.Clear();
        _latestSelected = null;
        SelectionChanged();
    }

    void ClearSelectedObject(Boov boov)
    {
        boov.SetHighlight(false);
        boov.ResetColor();
        boov.NextPower = Boov.Powers.None;
        boov.TempItem = Boov.Items.None;
        boov.SelectionIndex = -1;
    }

    /// <summary>
    /// Each Boov that starts foomping triggers one replacement spawn.
    /// </summary>
    void OnBoovFoomping(Boov boov)
    {
        SpawnBoov();
    }

    /// <summary>
    /// A foomped coin Boov adds one coin to the profile and logs it.
    /// </summary>
    void OnBoovFoomped(Boov boov)
    {
        RegisterBoovMatch(boov);

        if (boov.Item == Boov.Items.Coin)
        {
            // Collecting Coins
            HomePlayerProfile.Player.AddVirtualCurrency(1, false);
            UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.CurrencyGivenEvent(PurchasablesData.VirtualCurrency.Coin, 1));
        }
    }

    /// <summary>
    /// Matches made during a tutorial, or by Boovs foomped during one, do not count toward colour
    /// goals.
    /// </summary>
    public void RegisterBoovMatch(Boov boov)
    {
        if (!InTutorial && !boov.WasFoompedWhileInTutorial)
        {
            ++_matches[boov.Color];
        }
    }

    public void GiveGoalCompletionScore(int score)
    {
        GiveScore(score);
    }

    /// <summary>
    /// Each call's score is capped at the level's MaxScore. The floating ScorePop appears only for
    /// a positive score while text effects are on.
    /// </summary>
    public void GiveInGameScore(int score, Vector3 inGamePopPosition)
    {
        score = Math.Min(score, _level.Scoring.MaxScore);

        if (GiveScore(score))
        {
            if (Boov.TextEffectEnabled)
            {
                ScorePop pop = GetOrCreateLevelObject("ScorePop") as ScorePop;
                pop.Init(score, inGamePopPosition);
            }
        }
    }

    /// <summary>
    /// Zero and negative amounts are ignored and return false. Otherwise both score events fire,
    /// increment first, then total.
    /// </summary>
    private bool GiveScore(int score)
    {
        if (score > 0)
        {
            _currentScore += score;
            OnNewScore(score);
            OnScoreChanged(_currentScore);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Index in the sorted inspector list, ignoring any override, or -1 when the power is absent.
    /// </summary>
    public int GetPowerIndex(Boov.Powers power)
    {
        for (int i = 0; i < PowersInMatch.Count; i++)
        {
            if (PowersInMatch[i].Power == power)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// A bomb explosion ends the game, and ShowTallyScreen then treats _bombExploded as a failure.
    /// </summary>
    private void OnBombExplosion()
    {
        _canEndGame = true;
        _updateTime = false;
        _bombExploded = true;
    }

    /// <summary>
    /// A cleared bomb leaves the list and counts as an obstacle clear. The about-to-explode flag
    /// and the alert sound are then updated.
    /// </summary>
    private void OnBombCleared(Bomb bomb)
    {
        _bombs.Remove(bomb);
        RegisterObstacleMatch(bomb.GetType().ToString());
        RecalculateBombsAboutToExplode();

        PlayBombLoopSound();
    }

    public void HideFeelingBoovieBanner()
    {
        if (_feelingBoovieBanner != null)
        {
            _feelingBoovieBanner.Close();
        }
    }

    public void ShowFeelingBoovieBanner()
    {
        _feelingBoovieBanner = ViewManager.Instance.ShowView("FeelingBoovieBanner");
    }

    /// <summary>
    /// Collects every Boov with a power other than CrossClear for PowerBoovsClearer to foomp. It
    /// also adds TimeOrMovesLeft, whose fanfare end calls OnVictoryFanfareEnded.
    /// </summary>
    public void StartVictoryFanfare()
    {
        VictoryFanfareOn = true;

        List<Boov> _powerBoovs = new List<Boov>();
        for (int i = 0; i < _objects.Count; i++)
        {
            if (_objects[i] is Boov)
            {
                Boov boov = _objects[i] as Boov;
                if (boov.Power != Boov.Powers.None && boov.Power != Boov.Powers.CrossClear)
                {
                    _powerBoovs.Add(boov);
                }
            }
        }

        PowerBoovsClearerComponent = gameObject.AddComponent<PowerBoovsClearer>();
        PowerBoovsClearerComponent.RemainingPowerBoovs = _powerBoovs;
        PowerBoovsClearerComponent.CanFoompRemainingPowerBoovs = true;

        TimeOrMovesLeftComponent = gameObject.AddComponent<TimeOrMovesLeft>();
        TimeOrMovesLeftComponent.OnFanfareEnded += new TimeOrMovesLeft.OnFanfareEndedHandler(OnVictoryFanfareEnded);
    }

    private void OnVictoryFanfareEnded()
    {
        VictoryFanfareOn = false;

        // WAR 3136: Save that the user completed the level... If the game crashes, etc. And register it as Done!
        if (!(HomePlayerProfile.Progression.GetLevelIsCompleted(_level.name, true)))
        {
            // The completion is saved as soon as the fanfare ends. On the first completion, when
            // the level number parses, the next number is stored for the social map, so "7"
            // becomes "Level 8".
            HomePlayerProfile.Progression.SetLevelIsCompleted(_level.name, true);

            // WAR 4431: Social Map - Reached Level Track
            int levelNumber = -1;
            if (Int32.TryParse(_level.LevelNumber, out levelNumber))
            {
                HomePlayerProfile.SocialMap.ReachedLevel = "Level " + (levelNumber + 1);
            }
        }
        HomePlayerProfile.Progression.SetLevelAsAlreadyPlayed(_level.name, true);

        // Points earned during the fanfare are multiplied into a bonus: 500 fanfare points with a
        // multiplier of 2 add 1000 more.
        int score = (_currentScore - _scoreBeforeFanfare) * _feelingBoovieMultiplier;
        _currentScore += score;

        // Only play rollup if we are getting more points that already registered
        int starRating = _level.GetStarRatingForScore(_currentScore);
        // The star rating is stored only when it beats the saved one.
        if (starRating > HomePlayerProfile.Progression.GetLevelStarRating(_level.name))
        {
            HomePlayerProfile.Progression.SetLevelStarRating(_level.name, starRating);
        }

        UnlockLib.UnlockItemsAfterLevel(_level.LevelNumber);

        if (CurrentCharacter != null)
        {
            CurrentCharacter.Reset();
        }

        bool isNewHighScore = (_currentScore > HomePlayerProfile.Progression.GetLevelBestScore(_level.name)) || HomePlayerProfile.Progression.GetLevelDirtyScore(_level.name);

        ShowTallyScreen(true);
        isNewHighScore = false; // WAR 3262: Do not submit score until the players clicks the NEXT button.

        // Do not commit highscore for Slushious levels
        if (isNewHighScore && !_level.IsSlushiousChallenge)
        {
            _lastLevelPlayed = _level.name;
            _timeBeforePostScoreToMirrors = Time.time;

            PostScoreRequest postScoreRequest = new PostScoreRequest();
            postScoreRequest.SetupRequest(_level.GetLeaderboardName(), _currentScore);
            
            // WAR 3136: Do not remove until the request is a success.
            postScoreRequest.OnCompleted += new PostScoreRequest.OnCompletedHandler((result, request) =>
            {
                if (result == RequestResult.Success)
                {
                    HomePlayerProfile.Progression.SetLevelClearDirtyScore(_lastLevelPlayed);
                }
            });
            UnityService<MirrorsManager>.Instance.Commit(postScoreRequest);
        }
    }

    /// <summary>
    /// Waits while the FeelingBoovieBanner view is current, then shows the pass menu for the level
    /// type, telling it whether a best score was set.
    /// </summary>
    private IEnumerator CoroutineShowLevelPassMenu(bool newScore)
    {
        // Do not show level pass menu if FeelingBoovie sequence is not over
        while (ViewManager.Instance.CurrentView is FeelingBoovieBanner)
        {
            yield return null;
        }

        if (Instance.Level.IsSlushiousChallenge)
        {
            ViewManager.Instance.ShowView("LevelPassSlushiousMenu");
        }
        else
        {
            LevelPassMenu view = ViewManager.Instance.ShowView("LevelPassMenu") as LevelPassMenu;
            view.NewScore = newScore;
        }
    }

    /// <summary>
    /// Adds the score to the cumulative achievement total in every case. A pass may store a new
    /// best score and shows the pass menu. A loss is Failed when the restriction ran out or a bomb
    /// exploded, and UserEnded otherwise.
    /// </summary>
    private void ShowTallyScreen(bool levelPassed)
    {
        HomePlayerProfile.Achievements.UpdateCumulatedScore(_currentScore);
        AchievementManager.Instance.UpdateEndLevelRelatedAchievements(_level);

        if (levelPassed)
        {
            // Only update best score if level passed
            bool newHighScore = false;
            if (_currentScore > HomePlayerProfile.Progression.GetLevelBestScore(_level.name))
            {
                HomePlayerProfile.Progression.SetLevelBestScore(_level.name, _currentScore);
                newHighScore = true;
                
                GameFlowManager.Instance.AskForHighScorePushNotificationPermission = true;
            }

            StartCoroutine(CoroutineShowLevelPassMenu(newHighScore));

            // Grant a Mystery Box if it exists.
            if (HomePlayerProfile.MysteryBox.IsMysteryBoxUnlocked && !_mysteryBoxCanBeSpawned && !HomePlayerProfile.MysteryBox.MysteryBoxNeedsToBeForced)
            {
                // A mystery box gift is granted when the feature is unlocked, no box can still
                // spawn this level, and none is owed as a forced spawn.
                MysteryBoxGifLib.AwardMysteryBoxGift();
            }
        }
        else
        {
            if (_level.Restriction.IsEnabled() && GetLevelRestrictionsLeftRatio() == 0)
            {
                AudioController.Play("sfx_crowd_hoo");

                _completionState = GameCompletionStates.Failed;
                ViewManager.Instance.ShowView("LevelFailContinue");
            }
            else if (_bombExploded)
            {
                AudioController.Play("sfx_crowd_hoo");

                _completionState = GameCompletionStates.Failed;
                ViewManager.Instance.ShowView("LevelFailContinue");
            }
            else
            {
                _completionState = GameCompletionStates.UserEnded;
            }
        }
    }

    /// <summary>
    /// Uses the ratio of moves or time left: 0.8 gives Long, 0.6 gives Medium and 0.5 or less gives
    /// Short. A level with neither restriction gives 0, so Short.
    /// </summary>
    WinAnimationLength GetAnimationLength()
    {
        float levelRestrictionsLeftRatio = GetLevelRestrictionsLeftRatio();
        if (levelRestrictionsLeftRatio > 0.75f)
        {
            return WinAnimationLength.Long;
        }
        if (levelRestrictionsLeftRatio > 0.50f)
        {
            return WinAnimationLength.Medium;
        }

        return WinAnimationLength.Short;
    }

    private void OnLevelEnd()
    {
        HomePlayerProfile.Game.ShouldLoseLifeAtLaunch = false;

        // WAR 1734 - Had to send it before checking if it's a win or a loss.
        HomePlayerProfile.Stats.IncrementGamesCompleted();

        // A win needs at least one goal with every goal achieved, or a forced win.
        if ((_allGoalsAchieved && _level.Goals.Count > 0) || _forceWin)
        {
            if (ViewManager.Instance != null)
            {
                ViewManager.Instance.EnableBlur = false;
            }

            if (Level.ProgressionGateAfterLevel)
            {
                ProgressionGateManager.Instance.TriggerProgressionGate(Level.ProgressionGateId);
            }

            _scoreBeforeFanfare = _currentScore;
            // This is integer arithmetic evaluated left to right: 4 moves left of 20 with a
            // maximum multiplier of 5 gives 5 * 5 / 20 = 1. With a time limit, 30 seconds left of
            // 60 and a maximum of 4 give 2 after truncation.
            if (Level.RestrictionSelected == Level.RestrictionType.LimitedMoves)
            {
                LimitedMoves restrictions = Level.Restriction as LimitedMoves;
                _feelingBoovieMultiplier = (restrictions.MovesLeft + 1) * Level.MaximumFeelingBoovieMultiplier / restrictions.MaximumMoves;
            }
            else if (Level.RestrictionSelected == Level.RestrictionType.TimeLimit)
            {
                TimeLimit restrictions = Level.Restriction as TimeLimit;
                _feelingBoovieMultiplier = (int)(restrictions.TimeLeft * Level.MaximumFeelingBoovieMultiplier / restrictions.Limit);
            }

            // Physics precision is lowered for the fanfare, and Reset restores it.
            Physics2D.velocityIterations = 1;
            Physics2D.positionIterations = 1;

            OnGameWin(true, GetAnimationLength());
            _completionState = GameCompletionStates.Completed;

            AudioController.Play("sfx_crowd_hooray");

            StartVictoryFanfare();

            ShowFeelingBoovieBanner();
            
            Analytics.LevelCompletedEvent levelCompletedEvent = new Analytics.LevelCompletedEvent(_level);
            levelCompletedEvent.RestrictionLeftRatio = GetLevelRestrictionsLeftRatio();
            UnityService<AnalyticsService>.Instance.LogEvent(levelCompletedEvent);

            // App rating
            if (!HomePlayerProfile.RateThisApp.RateThisAppDone && HomePlayerProfile.Stats.GamesCompleted >= GameFlowManager.Instance.ShowRateAppAfterGameCount)
            {
                // The rating popup is flagged once enough games are completed, either for the
                // first time or after each further interval of completed games.
                if (HomePlayerProfile.RateThisApp.LastRateThisApp == 0 ||
                    HomePlayerProfile.Stats.GamesCompleted >= HomePlayerProfile.RateThisApp.LastRateThisApp + GameFlowManager.Instance.ShowRateAppAgainEachGameCount)
                {
                    GameFlowManager.Instance.ShowAppRatingPopup = true;
                }
            }

            // Give a life
            if (DateTime.UtcNow > new DateTime(HomePlayerProfile.Stats.LastSessionStartedTicks).AddDays(3))
            {
                // A gift-life popup is flagged when the last session started more than three days
                // ago.
                GameFlowManager.Instance.ShowGiveLifePopup = true;
            }

            // Slushious Challenge Logic
            if (_level.IsSlushiousChallenge)
            {
                // Completing the first Slushious challenge sets the second to unlock a day later.
                // Completing the second, once it is unlocked, unlocks the current progression
                // gate.
                System.DateTime nextChallengeUnlockDate = System.DateTime.MinValue;
                if (!HomePlayerProfile.Progression.IsSlushiousChallengeCompleted("Challenge1"))
                {
                    nextChallengeUnlockDate = System.DateTime.UtcNow.AddDays(1);
                    GameFlowManager.Instance.AskForProgressionGateNotificationPermission = true;
                    HomePlayerProfile.Progression.SetSlushiousChallenge("Challenge1", true, System.DateTime.UtcNow.Ticks, true, true);
                    HomePlayerProfile.Progression.SetSlushiousChallenge("Challenge2", false, nextChallengeUnlockDate.Ticks, false, false);
                }
                else if (HomePlayerProfile.Progression.IsSlushiousChallengeUnlocked("Challenge2") && !HomePlayerProfile.Progression.IsSlushiousChallengeCompleted("Challenge2"))
                {
                    nextChallengeUnlockDate = System.DateTime.UtcNow.AddDays(1);
                    
                    // Set Challenge 2 to (recently) Completed, unlocked, default date and so it doesn't allow skipping
                    HomePlayerProfile.Progression.SetSlushiousChallenge("Challenge2", true, System.DateTime.UtcNow.Ticks, true, true);

                    UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.GateUnlocked(HomePlayerProfile.Progression.ProgressionGateId, Analytics.GateUnlocked.Vias.PlayingLevels));
                    ProgressionGateManager.Instance.UnlockCurrentProgressionGate(true);
                }
                HomeLocalNotificationManager.Instance.UpdateProgressionGateNextChallengeNotification();
            }
        }
        else
        {
            // A loss clears the grabbed flag, so the restart check in LoadLevel allows a mystery
            // box again.
            MysteryBoxGrabbed = false;
            OnGameWin(false, GetAnimationLength());
            ShowTallyScreen(false);

            if (CurrentCharacter != null)
            {
                CurrentCharacter.Reset();
            }

            HomePlayerProfile.Progression.SetLevelAsAlreadyPlayed(_level.name, true);

            // Losing after play has begun costs a life. ShowTallyScreen above has already set the
            // completion state that the analytics check below reads.
            if (UserHasStartedPlaying)
            {
                HomePlayerProfile.Player.RemoveLives(1);
            }
            
            SellariaAudioManager.PlayEvent("AudioObjectEvent_Gameplay_TallyScreen");

            if (_completionState != GameCompletionStates.UserEnded)
            {
                GameHUD.Instance.ShowTopElements(GameHUD.TopMenuState.LifeAndCurrency, false);

                Analytics.LevelFailedEvent levelFailedEvent = new Analytics.LevelFailedEvent(_level);
                levelFailedEvent.RestrictionLeftRatio = GetLevelRestrictionsLeftRatio();
                levelFailedEvent.CompletionRatio = GetLevelCompletionRatio();
                UnityService<AnalyticsService>.Instance.LogEvent(levelFailedEvent);
            }
        }

        // Each end path finishes in Ended, where Update does nothing.
        SetState(GameLogicStates.Ended);
    }

    public void ExitLevel()
    {
        GameFlowManager.Instance.ExitCurrentLevel(true);
    }

    /// <summary>
    /// Gorg goals count the damage dealt against the total HP of all Gorgs; other goals count
    /// progress capped at their target. For example, 10 of 20 matched plus 300 of 1000 Gorg HP
    /// removed gives 310 / 1020, about 0.30.
    /// </summary>
    private float GetLevelCompletionRatio()
    {
        int leftToDo = 0;
        int total = 0;
        for (int i = 0; i < _level.Goals.Count; ++i)
        {
            GoalBase goal = _level.Goals[i];
            if (goal is ClearObstacles && (goal as ClearObstacles).Obstacle == ClearObstacles.ObstacleType.Gorg)
            {
                for (int j = 0; j < _objects.Count; ++j)
                {
                    if (_objects[j] is Gorg)
                    {
                        leftToDo += _objects[j].CachedDamageable.TotalHP - _objects[j].CachedDamageable.HP;
                        total += _objects[j].CachedDamageable.TotalHP;
                    }
                }
                continue;
            }

            int totalForLevel = goal.GetCompletionValueForLevel(_level);
            total += totalForLevel;
            leftToDo += Math.Min(goal.GetCompletedValue(), totalForLevel);
        }
        return (float)(leftToDo) / total;
    }

    /// <summary>
    /// The denominators are the limits including additional moves or time, so 5 moves left of a
    /// 25-move total gives 0.2.
    /// </summary>
    private float GetLevelRestrictionsLeftRatio()
    {
        LimitedMoves limitedMoves = Level.Restriction as LimitedMoves;
        if (limitedMoves != null)
        {
            return (float)limitedMoves.MovesLeft / limitedMoves.MaximumMovesWithAdditionalMoves;
        }
        TimeLimit timeLimit = _level.Restriction as TimeLimit;
        if (timeLimit != null)
        {
            return timeLimit.TimeLeft / timeLimit.LimitWithAdditionalTime;
        }
        return 0;
    }

    /// <summary>
    /// The character is asked to move when a hint or a touch is near it or any of the three
    /// power-ups is activated. This does not happen while its special is active or once the game is
    /// ending.
    /// </summary>
    private bool MustMoveCharacter()
    {
        if (CurrentCharacter != null && CurrentCharacter.IsSpecialActivated)
        {
            return false;
        }

        return !_canEndGame && (_mustMoveCharacterForHint || _isTouchNearCharacter || _rainbowfy.CurrentState == PowerUp.PowerUpStates.Activated || _crossClear.CurrentState == PowerUp.PowerUpStates.Activated || _magnetic.CurrentState == PowerUp.PowerUpStates.Activated);
    }

    /// <summary>
    /// Undoes a failure so play resumes. The clock runs again, the life and the completed-game
    /// count taken at the end are given back, and the HUD returns to normal.
    /// </summary>
    public void ContinueGame()
    {
        PreventMatching = false;
        _canEndGame = false;
        _updateTime = true;
        _bombExploded = false;
        _completionState = GameCompletionStates.Playing;

        SetState(GameLogicStates.Playing);

        // Failed, gives a life back
        HomePlayerProfile.Player.AddLives(1, false);
        // Failed, returns one play
        HomePlayerProfile.Stats.DecrementGamesCompleted();

        GameHUD.Instance.ShowTopElements(GameHUD.TopMenuState.Normal, false);
        GameHUD.Instance.ShowPowerupsAndSpecialMovesMeter();

        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.LevelContinueEvent(_level));
    }

    /// <summary>
    /// Walks backward because RecycleObject removes each entry from _objects.
    /// </summary>
    public void RecycleAllObjects()
    {
        for (int i = _objects.Count - 1; i >= 0; --i)
        {
            RecycleObject(_objects[i]);
        }
    }

    /// <summary>
    /// Does nothing unless the object is live. Boovs leave the colour stats and other-objects lose
    /// one from their slot. Non-recyclable objects are destroyed; the rest are deactivated and
    /// pooled for GetOrCreateLevelObject.
    /// </summary>
    public void RecycleObject(LevelObject obj)
    {
        if (obj == null)
        {
            return;
        }

        if (_objects.Contains(obj))
        {
            if (obj is Boov)
            {
                RemoveBoovFromStats(obj as Boov);
            }

            if (obj.IsSpawnedAsOtherObject)
            {
                _otherObjectsCount[obj.IndexInOtherObjectList]--;
            }

            _objects.Remove(obj);

            if (!obj.IsRecyclable)
            {
                Destroy(obj.CachedGameObject);
            }
            else
            {
                obj.CachedGameObject.SetActive(false);
                _objectsPool.Add(obj);
            }
        }
    }

    public void DecrementOtherObjectsCountAtIndex(int index)
    {
        _otherObjectsCount[index]--;
    }

    /// <summary>
    /// Drops an object from both lists without touching colour stats or other-object counts.
    /// </summary>
    public void ObjectDestroyed(LevelObject obj)
    {
        _objects.Remove(obj);
        _objectsPool.Remove(obj);
    }

    /// <summary>
    /// Resets the idle timer on every call and stops any hinted Boovs from rotating.
    /// </summary>
    private void ClearHint()
    {
        _timeSinceHintShown = 0f;
        if (_hintMatch.Count == 0)
        {
            return;
        }

        for (int i = 0; i < _hintMatch.Count; i++)
        {
            _hintMatch[i].IsCandidateRotating = false;
        }
        _hintMatch.Clear();

        _boovCandidateFinder.UpdateRotatingCandidates(_objects, _selectedObjs, true);
    }

    /// <summary>
    /// True when any non-obstacle Boov's rigidbody is awake.
    /// </summary>
    bool AreBoovsMoving()
    {
        bool result = true;
        foreach (var obj in _objects)
        {
            var boov = obj as Boov;
            if (boov != null && !boov.IsObstacle() && boov.CachedRigidBody != null && boov.CachedRigidBody.IsAwake())
            {
                result = false;
                break;
            }
        }
        return !result;
    }

    /// <summary>
    /// Coroutine. It first looks for an on-screen rainbow with enough on-screen neighbours. Failing
    /// that, it grows a chain from each Boov, colours with the most Boovs first and rainbows
    /// included, until MinimumMatchCount is reached. If one is found, its Boovs rotate for
    /// HintDuration and the character moves aside when a ray through any of them hits something. If
    /// none is found while Playing, the board reshuffles.
    /// </summary>
    private IEnumerator ShowHint()
    {
        // The negative start keeps Update from starting another hint while this one shows.
        _timeSinceHintShown = -HintDuration;

        _hintMatch.Clear();

        if (_boovCounts[Boov.Colors.Rainbow] > 0)
        {
            LinkedList<Boov> rainbowBooves = _boovsByColor[Boov.Colors.Rainbow];
            
            foreach (Boov current in rainbowBooves)
            {
                _hintMatch.Clear();

                if (!IsOnScreen(current))
                {
                    continue;
                }

                _hintMatch.Add(current);

                for (int j = 0; j < _objects.Count; j++)
                {
                    Boov iter = _objects[j] as Boov;
                    if (iter != null && !iter.IsObstacle() && IsOnScreen(iter) && IsNeighbour(current, iter) && iter != current)
                    {
                        _hintMatch.Add(iter);
                        
                        if (_hintMatch.Count >= MinimumMatchCount)
                        {
                            break;
                        }
                    }
                }

                if (_hintMatch.Count >= MinimumMatchCount)
                {
                    break;
                }
            }
        }

        if (_hintMatch.Count < MinimumMatchCount)
        {
            List<Boov.Colors> allColors = new List<Boov.Colors>();
            allColors.AddRange(_boovCounts.Keys);
            // The largest colour is tried first, for example 12 red before 8 blue.
            allColors.Sort((Boov.Colors i, Boov.Colors j) => _boovCounts[j].CompareTo(_boovCounts[i])); // Descending order

            for (int i = 0; i < allColors.Count; i++)
            {
                LinkedList<Boov> allBooves = new LinkedList<Boov>();
                allBooves.AppendRange(_boovsByColor[allColors[i]]);
                allBooves.AppendRange(_boovsByColor[Boov.Colors.Rainbow]);

                // Breadth-first growth: each Boov taken is removed from the candidate list, and
                // the growing _hintMatch is scanned for further neighbours, so the chain can bend.
                for (LinkedListNode<Boov> current = allBooves.First; current != null; current = allBooves.First)
                {
                    _hintMatch.Clear();
                    _hintMatch.Add(current.Value);
                    allBooves.RemoveFirst();

                    for (int j = 0; j < _hintMatch.Count; ++j)
                    {
                        for (LinkedListNode<Boov> iter = allBooves.First; iter != null; )
                        {
                            LinkedListNode<Boov> next = iter.Next;

                            if (IsNeighbour(_hintMatch[j], iter.Value) && IsOnScreen(iter.Value) && iter.Value != _hintMatch[j])
                            {
                                _hintMatch.Add(iter.Value);
                                allBooves.Remove(iter);
                                if (_hintMatch.Count >= MinimumMatchCount)
                                {
                                    break;
                                }
                            }

                            iter = next;
                        }

                        if (_hintMatch.Count >= MinimumMatchCount)
                        {
                            break;
                        }
                    }

                    if (_hintMatch.Count >= MinimumMatchCount)
                    {
                        break;
                    }
                }

                if (_hintMatch.Count >= MinimumMatchCount)
                {
                    break;
                }
            }
        }

        if (_hintMatch.Count >= MinimumMatchCount)
        {
            _mustMoveCharacterForHint = false;
            for (int i = 0; i < _hintMatch.Count; ++i)
            {
                _hintMatch[i].IsCandidateRotating = true;
                _raycastToChar = CharacterCamera.ViewportPointToRay(GameCamera.WorldToViewportPoint(_hintMatch[i].CachedTransform.position));
                if (!_mustMoveCharacterForHint && Physics.Raycast(_raycastToChar, out hitObj))
                {
                    _mustMoveCharacterForHint = true;
                }
            }

            float timer = 0f;
            while (timer < HintDuration)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            for (int i = 0; i < _hintMatch.Count; ++i)
            {
                _hintMatch[i].IsCandidateRotating = false;
            }

            _mustMoveCharacterForHint = false;

            _boovCandidateFinder.UpdateRotatingCandidates(_objects, _selectedObjs, true);
        }
        else
        {
            if (_currentState == GameLogicStates.Playing)
            {
                SetState(GameLogicStates.Reshuffling);
            }
        }

        _hintMatch.Clear();
    }

    /// <summary>
    /// Ignored while already reshuffling; Update turns the request into a state change.
    /// </summary>
    public void RequestReshuffle()
    {
        if (_currentState != GameLogicStates.Reshuffling)
        {
            _reshuffleRequested = true;
        }
    }

    /// <summary>
    /// Ignored during the DelayBetweenShakes cooldown and in tutorials. Otherwise the hint clears
    /// and each non-kinematic Boov gets a random velocity added.
    /// </summary>
    public void ShakeBoovs()
    {
        if (_timeSinceLastShake < DelayBetweenShakes)
        {
            return;
        }

        if (InTutorial)
        {
            return;
        }

        _timeSinceLastShake = 0f;

        ClearHint();

        for (int i = 0; i < _objects.Count; ++i)
        {
            Boov boov = _objects[i] as Boov;
            if (boov != null && boov.CachedRigidBody != null && !boov.CachedRigidBody.isKinematic)
            {
                boov.CachedRigidBody.velocity += UnityEngine.Random.insideUnitCircle * ShakeImpulseIntensity;
            }
        }
    }

    /// <summary>
    /// Drops the selection before the coroutine recolours the board.
    /// </summary>
    private void Reshuffle()
    {
        ClearSelectedObjects();
        _latestSelected = null;
        _currentObj = null;

        _boovCandidateFinder.UpdateRotatingCandidates(_objects, _selectedObjs, true);

        StartCoroutine(ReshuffleCoroutine());
    }

    /// <summary>
    /// Shared material swapped onto Boovs by ReshuffleCoroutine; its _Intensity value drives the
    /// fade.
    /// </summary>
    public Material ReshuffleMaterial;

    /// <summary>
    /// The _reshuffling flag stops a second run from overlapping. Every non-obstacle Boov takes the
    /// shared reshuffle material, whose intensity rises to 1 over a second. Colours are then
    /// redrawn, the intensity falls back over another second, and the material taken from the first
    /// Boov is restored to all of them. A banner shows only when the reshuffle was not requested.
    /// </summary>
    private IEnumerator ReshuffleCoroutine()
    {
        if (_reshuffling)
        {
            yield break;
        }

        if (OnReshuffle != null)
        {
            OnReshuffle();
        }

        _timeSinceHintShown = 0f;
        _reshuffling = true;

        Material oldMaterial = null;

        if (!_reshuffleRequested)
        {
            BannerManager.Instance.ShowBanner("ReshuffleBanner");
        }

        List<Boov> boovsToReshuffle = new List<Boov>();
        for (int i = 0; i < _objects.Count; i++)
        {
            Boov boov = _objects[i] as Boov;
            if (boov != null && !boov.IsObstacle())
            {
                boovsToReshuffle.Add(boov);
                if (oldMaterial == null)
                {
                    oldMaterial = boov.CachedSpriteRenderer.sharedMaterial;
                }
                boov.CachedSpriteRenderer.sharedMaterial = ReshuffleMaterial;
            }
        }

        // Starting at minus one frame makes the first frame set the intensity to 0.
        float elapsedTime = -Time.deltaTime;
        while (elapsedTime < 1f)
        {
            elapsedTime += Time.deltaTime;
            ReshuffleMaterial.SetFloat("_Intensity", elapsedTime);
            yield return null;
        }
        ReshuffleMaterial.SetFloat("_Intensity", 1f);

        for (int i = 0; i < boovsToReshuffle.Count; i++)
        {
            boovsToReshuffle[i].SetOriginalColor(GetNextColor());
            boovsToReshuffle[i].CachedSpriteRenderer.sharedMaterial = ReshuffleMaterial;
        }

        yield return null;

        elapsedTime = -Time.deltaTime;
        while (elapsedTime < 1f)
        {
            elapsedTime += Time.deltaTime;
            ReshuffleMaterial.SetFloat("_Intensity", Mathf.Lerp(1f, 0f, elapsedTime));
            yield return null;
        }

        for (int i = 0; i < boovsToReshuffle.Count; i++)
        {
            Boov boov = boovsToReshuffle[i];
            boov.CachedSpriteRenderer.sharedMaterial = oldMaterial;
        }

        SetState(GameLogicStates.Playing);

        if (!_reshuffleRequested)
        {
            BannerManager.Instance.HideBanner("ReshuffleBanner");
        }

        _reshuffling = false;
        _reshuffleRequested = false;

        _timeSinceHintShown = 0f; // don't shake boovs if we reshuffled the tile just after shaking
    }

    /// <summary>
    /// Only the first call acts, and OnLevelEnd decides the win through _forceWin.
    /// </summary>
    public void ForceWin()
    {
        if (_forceWin)
        {
            return;
        }

        _forceWin = true;
        ForceLevelEnd();
    }

    /// <summary>
    /// Groups the on-screen Boovs of each live colour into connected same-colour chains, colours
    /// with the fewest Boovs first. Rainbows link nothing into a group and are left out. The groups
    /// are sorted by size, the largest is dropped, and the rest are returned smallest first.
    /// </summary>
    public List<Boov> GetBoovsAssimilationList()
    {
        List<Boov.Colors> colorList = new List<Boov.Colors>();
        foreach (KeyValuePair<Boov.Colors, int> kvp in _boovCounts)
        {
            if (kvp.Value > 0)
            {
                colorList.Add(kvp.Key);
            }
        }

        colorList.Sort((Boov.Colors a, Boov.Colors b) =>
        {
            return _boovCounts[a].CompareTo(_boovCounts[b]);
        });

        List<List<Boov>> groups = new List<List<Boov>>();
        for (int i = 0; i < colorList.Count; i++)
        {
            LinkedList<Boov> boovs = new LinkedList<Boov>();
            boovs.AppendRange(_boovsByColor[colorList[i]]);
            for (LinkedListNode<Boov> firstNode = boovs.First; firstNode != null; firstNode = boovs.First)
            {
                List<Boov> currentGroup = new List<Boov>();
                if (!firstNode.Value.IsRainbow() && IsOnScreen(firstNode.Value))
                {
                    currentGroup.Add(firstNode.Value);
                }
                boovs.RemoveFirst();
                for (int j = 0; j < currentGroup.Count; j++)
                {
                    for (LinkedListNode<Boov> iter = boovs.First; iter != null; )
                    {
                        LinkedListNode<Boov> next = iter.Next;
                        if (IsNeighbour(currentGroup[j], iter.Value) && IsOnScreen(iter.Value) && iter.Value != currentGroup[j])
                        {
                            if (!iter.Value.IsRainbow())
                            {
                                currentGroup.Add(iter.Value);
                            }
                            boovs.Remove(iter);
                        }
                        iter = next;
                    }
                }
                groups.Add(currentGroup);
            }
        }

        // Put the biggest chain at the end of the list
        groups.Sort((a, b) => { return a.Count.CompareTo(b.Count); });
        // Removing the last entry after the ascending sort drops the biggest group.
        groups.RemoveAt(groups.Count - 1);

        List<Boov> orderedResult = new List<Boov>();
        for (int i = 0; i < groups.Count; i++)
        {
            orderedResult.AddRange(groups[i]);
        }

        return orderedResult;
    }

    /// <summary>
    /// Scans every colour list, so obstacles, which AddBoovToStats never files there, are not
    /// returned.
    /// </summary>
    public List<Boov> GetAllNeighbouringBoovs(Boov boov)
    {
        List<Boov> allBooves = new List<Boov>();
        foreach (KeyValuePair<Boov.Colors, LinkedList<Boov>> kvp in _boovsByColor)
        {
            foreach (Boov b in kvp.Value)
            {
                if (IsNeighbour(boov, b))
                {
                    allBooves.Add(b);
                }
            }
        }

        return allBooves;
    }
}
