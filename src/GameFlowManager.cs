/*
 * Drives the app's top-level flow as a singleton state machine. Every transition goes through
 * SetState, which hands the old and new state to OnStateChange; that method picks the views, turns
 * on login analytics and can chain into further transitions. Scene changes to the menus, the level
 * scene or the wheel scene run through the LoadScene coroutine. It plays the loading transition,
 * loads the scene asynchronously and ends in OnSceneLoaded, which sets the matching settled state.
 * ResetTo clears session data and reloads the menus. LoadScene and OnStateChange read the
 * Resetting state to handle pending profiles and to pick the view stored in _resetTo.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class GameFlowManager : MonoBehaviour
{
    /// <summary>
    /// IsInLoading treats seven of these states as loading. Only InMenus, InLevel and InWheelOfSmek
    /// count as settled states where the back key is handled.
    /// </summary>
    public enum GameFlowStates
    {
        None,
        GameInitializing,
        WaitingOnCountry,
        LoadingMenus,
        InMenus,
        LoadingLevel,
        InLevel,
        LoadingWheelOfSmek,
        InWheelOfSmek,
        Resetting,
    }

    /// <summary>
    /// These names are compared against Application.loadedLevelName in OnStateChange, LoadScene and
    /// OnSceneLoaded, so they must match the built scene names exactly.
    /// </summary>
    public string MenusSceneName = "Menus";
    public string LevelsSceneName = "Main";
    public string WheelOfSmekSceneName = "WheelOfSmek";
    public string LoadingScreenHolderName = "LoadingScreenHolder";

    public delegate void OnGameSessionStartedCallback();
    /// <summary>
    /// Raised by StartGameSession after IsGameSessionStarted is set to true.
    /// </summary>
    public event OnGameSessionStartedCallback OnGameSessionStarted = null;

    public delegate void OnGameSessionEndedCallback();
    /// <summary>
    /// Raised by ResetTo after all session fields have been cleared.
    /// </summary>
    public event OnGameSessionEndedCallback OnGameSessionEnded = null;

    public int ShowRateAppAfterGameCount = 3;
    public int ShowRateAppAgainEachGameCount = 2;
    public Level DefaultLevel;
    public InspectorVar.Resource LoadingScreen;
    /// <summary>
    /// Seconds that Update waits in WaitingOnCountry before moving on to the menus anyway.
    /// _splashTimeOut adds Time.deltaTime each frame, so at 60 fps the value 3 takes about 180
    /// frames.
    /// </summary>
    public float TimeOutOfSplashScreenGatherInfo = 3f;
    public GamePlatformServicesData GameData;
    
    /// <summary>
    /// Replaced with a fresh instance each time ActivateLoginFlowAnalyticEvent runs.
    /// SendLoginFlowAnalyticEvent sends it at most once per activation.
    /// </summary>
    public Analytics.LoginFlowEvent LoginFlowAnalyticEvent { get; protected set; }
    public bool IsGameSessionStarted { get; set; }
    public bool NeedGameBoot { get; set; }
    public bool PlayerProfileConflictWarningShownOnce { get; set; }
    public string LastCompletedLevelNumberThisSession { get; set; }
    public string LastCompletedProgressionGateIdThisSession { get; set; }
    public bool AskForProgressionGateNotificationPermission { get; set; }
    public bool ShowAppRatingPopup { get; set; }
    public bool AskForHighScorePushNotificationPermission { get; set; }
    public bool ShowGiveLifePopup { get; set; }

    /// <summary>
    /// Set in Awake, so Instance stays null until an Awake has run, and the most recent Awake wins.
    /// </summary>
    static private GameFlowManager sInstance = null;
    private GameFlowStates _currentState = GameFlowStates.None;
    private Level _selectedLevel;
    private string _selectedCharacter;
    /// <summary>
    /// View shown when a reset ends in InMenus. A value of "MainMenu" also chooses login analytics
    /// over starting a new session.
    /// </summary>
    private string _resetTo;
    /// <summary>
    /// One-shot request to resolve profile conflicts with the online profile. LoadScene clears it
    /// after each reset reload.
    /// </summary>
    private bool _resolveConflictsWithOnlineOnReset = false;
    /// <summary>
    /// If set when GameInitializing is entered, this level is entered directly and the field is
    /// cleared.
    /// </summary>
    private Level _forcedLevel;
    private float _splashTimeOut = 0.0f;
    /// <summary>
    /// ResetTo never clears this, so the regional splash view appears at most once per app run.
    /// </summary>
    private bool _alreadyShownSplash = false;
    /// <summary>
    /// Set to true by ActivateLoginFlowAnalyticEvent, and back to false after a send or a reset.
    /// </summary>
    private bool _canLoginFlowEventBeSent;
    private bool _checkSimCard = false;
    private string _countryCode;

    private void Awake()
    {
        // Awake runs before Start, so Instance and the session flags are ready before Start enters
        // GameInitializing.
        sInstance = this;
        AskForProgressionGateNotificationPermission = false;
        ShowAppRatingPopup = false;
        NeedGameBoot = true;
        PlayerProfileConflictWarningShownOnce = false;
        LoginFlowAnalyticEvent = new Analytics.LoginFlowEvent();
        _canLoginFlowEventBeSent = false;
        IsGameSessionStarted = false;

        // The coroutine is started by name and waits in the background until the disclaimer flag
        // is set.
        StartCoroutine("InitializeAppsFlyer");
    }

    private bool IsInLoading()
    {
        // True for every state except InMenus, InLevel and InWheelOfSmek.
        return _currentState == GameFlowStates.GameInitializing ||
            _currentState == GameFlowStates.LoadingLevel ||
            _currentState == GameFlowStates.LoadingMenus ||
            _currentState == GameFlowStates.LoadingWheelOfSmek ||
            _currentState == GameFlowStates.None ||
            _currentState == GameFlowStates.Resetting ||
            _currentState == GameFlowStates.WaitingOnCountry;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !IsInLoading())
        {
            // The back key is offered to ViewManager first. It pauses the game only when there is
            // no view manager or it did not consume the key, and the player is in a level. In the
            // menus or the wheel, an unconsumed back press does nothing.
            if (ViewManager.Instance == null || !ViewManager.Instance.Back())
            {
                if (_currentState == GameFlowStates.InLevel)
                {
                    GameHUD.Instance.PauseGame();
                }
            }
        }

        // Waiting ends either when the country is known, which also records the splash flags in
        // persistent data, or when the timeout runs out. It then hides the loading screen that was
        // started on entering WaitingOnCountry and moves to InMenus.
        if (_currentState == GameFlowStates.WaitingOnCountry)
        {
            var isInSplashScreenRequirementWasCompleted = false;

            if (IsKnowCountry())
            {
                AppPersistentData.General.KnowQuadelioSplash = true;
                AppPersistentData.General.IsQuadelioSplash = IsCountryWithSplash();
                isInSplashScreenRequirementWasCompleted = true;
            }
            else
            {
                _splashTimeOut += Time.deltaTime;
                isInSplashScreenRequirementWasCompleted = _splashTimeOut >= TimeOutOfSplashScreenGatherInfo;
            }

            if (isInSplashScreenRequirementWasCompleted)
            {
                Loading.Instance.FinishLoading(Loading.OutTransition.Normal, 0.2f, 0);
                SetState(GameFlowStates.InMenus);
            }
        }
    }

    static public GameFlowManager Instance { get { return sInstance; } }

    public GameFlowStates CurrentState { get { return _currentState; } }

    public Level SelectedLevel
    {
        get { return _selectedLevel; }
        set
        {
            // The setter stores the A/B-testing variant from GetABTestingInstance, not the
            // assigned object, so the getter can return a different Level than the one assigned.
            // Assigning null clears the field.
            if (value == null)
            {
                _selectedLevel = null;
            }
            else
            {
                _selectedLevel = value.GetABTestingInstance();
            }
        }
    }

    public string SelectedCharacter
    {
        get
        {
            // Null or empty falls back to "Oh". ResetTo nulls the backing field, so the getter
            // returns "Oh" after any reset.
            if (string.IsNullOrEmpty(_selectedCharacter))
            {
                return "Oh";
            }

            return _selectedCharacter;
        }
        set { _selectedCharacter = value; }
    }

    void Start()
    {
        // Entering GameInitializing makes OnStateChange chain straight into the next state inside
        // this same call.
        SetState(GameFlowStates.GameInitializing);
    }

    /// <summary>
    /// Called synchronously from SetState, and it may call SetState again. The nested call finishes
    /// before this one continues. The later checks test this call's own newState parameter, not
    /// _currentState, so after a nested GameInitializing-to-InMenus change the InMenus block runs
    /// only once.
    /// </summary>
    void OnStateChange(GameFlowStates oldState, GameFlowStates newState)
    {
        //The game has started
        if (newState == GameFlowStates.GameInitializing)
        {
            //For direct testing in levels
            if (_forcedLevel)
            {
                SelectedLevel = _forcedLevel;
                _forcedLevel = null;
                StartGameSession();
                EnterSelectedLevel();
            }
            //For Direct testing in levels
            else if (Application.loadedLevelName == LevelsSceneName)
            {
                // The app was started in the level scene. LoadScene sees that scene is already
                // loaded and not resetting, so it skips the reload and goes straight to
                // OnSceneLoaded.
                SelectedLevel = DefaultLevel;
                StartGameSession();
                EnterSelectedLevel();
            }
            //For direct testing in the wheel of smek
            else if (Application.loadedLevelName == WheelOfSmekSceneName)
            {
                // The app was started in the wheel scene, so the state is set directly without
                // running LoadScene.
                StartGameSession();
                SetState(GameFlowStates.InWheelOfSmek);
            }
            //We are coming from the normal splash screen or from an error
            else
            {
                // The code waits for country data only if persistent data lacks either the splash
                // decision or the disclaimer flag. Offline launches go straight to the menus
                // without recording the splash decision, so this check repeats on the next launch.
                var shouldWaitForCountryCodeData = !AppPersistentData.General.KnowQuadelioSplash || !AppPersistentData.General.IAPDisclaimerHasBeenSeen;

                if (shouldWaitForCountryCodeData)
                {
                    if (Application.internetReachability != NetworkReachability.NotReachable)
                    {
                        if (IsKnowCountry())
                        {
                            AppPersistentData.General.KnowQuadelioSplash = true;
                            AppPersistentData.General.IsQuadelioSplash = IsCountryWithSplash();
                            SetState(GameFlowStates.InMenus);
                        }
                        else
                        {
                            SetState(GameFlowStates.WaitingOnCountry);
                        }
                    }
                    else
                    {
                        SetState(GameFlowStates.InMenus);
                    }
                }
                else
                {
                    SetState(GameFlowStates.InMenus);
                }
            }
        }
        
        if (newState == GameFlowStates.InMenus)
        {
            //Activate the flow for analytics
            if (oldState == GameFlowStates.GameInitializing || oldState == GameFlowStates.WaitingOnCountry)
            {
                // First arrival at the menus after launch: turn on login analytics, start the
                // theme music, then choose the first view. The order is the splash once, then the
                // main menu if the disclaimer was seen, then the disclaimer, then a direct main
                // menu.
                ActivateLoginFlowAnalyticEvent();

                AudioController.PlayMusic("mu_theme");

                // The regional splash shows at most once per run; the disclaimer or main menu then
                // follows from that view.
                if (!_alreadyShownSplash && AppPersistentData.General.IsQuadelioSplash)
                {
                    _alreadyShownSplash = true;
                    ViewManager.Instance.ShowView("SplashScreenQuadelio");
                }
                else if (AppPersistentData.General.IAPDisclaimerHasBeenSeen)
                {
                    ViewManager.Instance.ShowView("MainMenu");
                }
                else if (!IsKnowCountry() || (IsKnowCountry() && IsCountryWithAgeCheck()))
                {
                    ViewManager.Instance.ShowView("IAPDisclaimer");
                }
                else
                {
                    // Skipping the disclaimer records the player as not a minor and marks the
                    // disclaimer as seen. That flag also lets InitializeAppsFlyer continue.
                    AppPersistentData.General.IsAgeMinor = false;
                    AppPersistentData.General.IAPDisclaimerHasBeenSeen = true;
                    ViewManager.Instance.ShowView("MainMenu");
                }

                // Platform data is pushed here only if the player is already authenticated.
                if (GamePlatformServicesManager.Instance.IsPlayerAuthenticated)
                {
                    GamePlatformServicesManager.Instance.SetGamePlatformServicesData(GameData);
                }
            }
            else if (oldState == GameFlowStates.Resetting)
            {
                // A pending profile with schema conflicts was not activated by LoadScene. The code
                // forces the update popup and returns, so no session starts and the _resetTo view
                // is not shown.
                if (HomePlayerProfile.Instance.PendingLoadedProfileHasSchemaConflicts)
                {
                    NewVersion popup = ViewManager.Instance.ShowView("NewVersion") as NewVersion;
                    popup.ForceUpdate();
                    return;
                }
                //Activate the flow for analytics
                if (_resetTo == "MainMenu")
                {
                    // A reset to the main menu turns login analytics back on. A reset to the map
                    // starts a new session right away, since ResetTo ended the previous one.
                    ActivateLoginFlowAnalyticEvent();
                }
                else
                {
                    StartGameSession();
                }

                ViewManager.Instance.ShowView(_resetTo);
            }
            else
            {
                // Any other arrival, such as coming back from a level or the wheel through
                // LoadingMenus, plays the menu audio and opens the map.
                SellariaAudioManager.PlayEvent("AudioObjectEvent_MainMenu");
                ViewManager.Instance.ShowView("MapScreen");
            }
        }

        if (newState == GameFlowStates.WaitingOnCountry)
        {
            // Update finishes this loading screen once the country is known or the timeout runs
            // out.
            Loading.Instance.StartLoading(Loading.InTransition.Normal, 0.1f);
        }
    }

    public void StartGameSession()
    {
        // The flag is set before the event fires, so handlers already see the session as started.
        IsGameSessionStarted = true;

        if (OnGameSessionStarted != null)
        {
            OnGameSessionStarted();
        }
    }

    public void SendLoginFlowAnalyticEvent()
    {
        if (_canLoginFlowEventBeSent)
        {
            UnityService<AnalyticsService>.Instance.LogEvent(LoginFlowAnalyticEvent);
            _canLoginFlowEventBeSent = false;
        }
    }

    public void EnterSelectedLevel()
    {
        // The state is set before the coroutine starts. This lets IsInLoading block the back key,
        // and LoadScene sees a non-Resetting state.
        SetState(GameFlowStates.LoadingLevel);
        StartCoroutine(LoadScene(LevelsSceneName));
    }

    public void ExitCurrentLevel(bool levelCompletedSuccesfully)
    {
        // Valid only from InLevel. Otherwise it throws before anything is saved.
        if (_currentState != GameFlowStates.InLevel)
            throw new Exception("Can't exit current level : not in a level.");

        HomePlayerProfile.Instance.SaveAllOnline();
        // The profile is saved online first in every case. A UserEnded completion counts as
        // quitting the level and also logs a quit event.
        var hasLevelBeenAbandonned = LevelManager.Instance.CompletionState == LevelManager.GameCompletionStates.UserEnded;

        if (hasLevelBeenAbandonned)
        {
            UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.LevelQuitEvent(LevelManager.Instance.Level));
        }

        // Only successful levels that are not challenges record their number. For example, winning
        // level "12" stores "12", while a loss or a challenge stores an empty string.
        LastCompletedLevelNumberThisSession = levelCompletedSuccesfully && !SelectedLevel.IsSlushiousChallenge ? SelectedLevel.LevelNumber : string.Empty;

        if (ABTestingService.Instance != null)
        {
            // A/B data is processed here when no level number was recorded, or when no reward
            // feedback is pending. A completed level that still has pending feedback skips
            // processing here.
            var shouldProcessABTestingData = string.IsNullOrEmpty(LastCompletedLevelNumberThisSession) || !RewardFeedBackManager.Instance.HasPendingFeedback;
            if (shouldProcessABTestingData)
            {
                ProcessABTestingData();
            }
        }

        // Reset must run before the field is cleared, because SelectedLevel is null afterwards.
        SelectedLevel.Reset();
        SelectedLevel = null;

        SetState(GameFlowStates.LoadingMenus);
        StartCoroutine(LoadScene(MenusSceneName));
    }
    
    public void EnterWheelOfSmek()
    {
        SetState(GameFlowStates.LoadingWheelOfSmek);
        // FirstTimeEntered is cleared as soon as the wheel load begins, before the scene has
        // loaded.
        HomePlayerProfile.WheelOfSmek.FirstTimeEntered = false;
        StartCoroutine(LoadScene(WheelOfSmekSceneName));
    }

    public void ExitWheelOfSmek()
    {
        if (_currentState != GameFlowStates.InWheelOfSmek)
            throw new Exception("Can't exit wheel of smek: not in a the wheel of smek.");
        
        HomePlayerProfile.Instance.SaveAllOnline();

        if (ABTestingService.Instance != null)
        {
            // LoadScene also runs ProcessABTestingData when it leaves the wheel scene.
            ProcessABTestingData();
        }
        SetState(GameFlowStates.LoadingMenus);
        StartCoroutine(LoadScene(MenusSceneName));
    }

    public void ResetToMainMenu()
    {
        ResetTo("MainMenu");
    }

    public void ResetToMapScreen(bool shouldResolveConflictsWithOnline = false)
    {
        // Stored before ResetTo so that LoadScene can read it after the menus scene has loaded.
        _resolveConflictsWithOnlineOnReset = shouldResolveConflictsWithOnline;
        ResetTo("MapScreen");
    }

  private void ActivateLoginFlowAnalyticEvent()
    {
        // A new instance is made on each activation, so the event object from an earlier login
        // flow is not reused.
        LoginFlowAnalyticEvent = new Analytics.LoginFlowEvent();
        _canLoginFlowEventBeSent = true;
    }

    private void ResetTo(string viewName)
    {
        // Must be stored before entering Resetting, because OnStateChange reads it when the reload
        // ends in InMenus. OnStateChange does nothing for Resetting itself; LoadScene reads that
        // state.
        _resetTo = viewName;

        SetState(GameFlowStates.Resetting);

        // The backing fields are cleared directly, bypassing the SelectedLevel setter, and
        // Level.Reset is not called here.
        _selectedLevel = null;
        _selectedCharacter = null;
        _forcedLevel = null;

        _canLoginFlowEventBeSent = false;
        LastCompletedLevelNumberThisSession = string.Empty;
        LastCompletedProgressionGateIdThisSession = string.Empty;

        AskForProgressionGateNotificationPermission = false;
        ShowAppRatingPopup = false;
        AskForHighScorePushNotificationPermission = false;
        PlayerProfileConflictWarningShownOnce = false;
        // Cleared before OnGameSessionEnded fires, so handlers see the session as ended.
        IsGameSessionStarted = false;

        if (OnGameSessionEnded != null)
        {
            OnGameSessionEnded();
        }

        // Because the state is Resetting, LoadScene reloads the menus even if they are already
        // open.
        StartCoroutine(LoadScene(MenusSceneName));
    }

    private void SetState(GameFlowStates state)
    {
        // The old state is captured before it is overwritten so OnStateChange can branch on the
        // transition. Setting the same state again reruns its handling.
        GameFlowStates oldState = _currentState;
        _currentState = state;
        OnStateChange(oldState, _currentState);
    }
    
    private void ProcessABTestingData()
    {
        ABTestingService.Instance.ProcessDataUsingHandler<RewardablesABTestingDataHandler>();
        ABTestingService.Instance.ProcessDataUsingHandler<MysteryBoxABTestingDataHandler>();
        ABTestingService.Instance.ProcessDataUsingHandler<WheelABTestingDataHandler>();
    }

    /// <summary>
    /// The coroutine covers the scene change with the loading screen, runs exit and entry audio,
    /// and on resets settles the player profile. In every case it ends by calling OnSceneLoaded.
    /// </summary>
    private IEnumerator LoadScene(string sceneName)
    {
        // Real time is used, so the measured duration includes the transition and the waits and
        // ignores timeScale.
        float startTime = Time.realtimeSinceStartup;

        // The whole load is skipped when the target scene is already open and no reset is running.
        // OnSceneLoaded still runs, so the settled state is set.
        if (_currentState == GameFlowStates.Resetting || Application.loadedLevelName != sceneName)
        {
            // The exit sound depends on the scene being left. The menu quit sound plays only when
            // going to a different scene.
            if (Application.loadedLevelName == LevelsSceneName)
            {
                SellariaAudioManager.PlayEvent("AudioObjectEvent_Gameplay_Stop");
            }
            else if (Application.loadedLevelName == MenusSceneName && sceneName != MenusSceneName)
            {
                SellariaAudioManager.PlayEvent("AudioObjectEvent_MainMenu_Quit");
            }
            else if (Application.loadedLevelName == WheelOfSmekSceneName)
            {
                SellariaAudioManager.PlayEvent("AudioObjectEvent_WheelOfSmek_Out");
                ProcessABTestingData();
            }

            var loadedAnimation = false;
            float transitionDuration = 1;

            // During a reset, the store, video-ad and offer A/B handlers and the achievement count
            // are skipped.
            if (_currentState != GameFlowStates.Resetting)
            {
                if (ABTestingService.Instance != null)
                {
                    ABTestingService.Instance.ProcessDataUsingHandler<StoreABTestingDataHandler>();
                    ABTestingService.Instance.ProcessDataUsingHandler<VideoAdABTestingDataHandler>();
                    ABTestingService.Instance.ProcessDataUsingHandler<SpecialOfferABTestingDataHandler>();
                }

                UpdateAchievementUnlockedCount();
            }

            // The callback sets the local flag, and the loop yields one frame at a time until the
            // intro transition ends. The scene swap therefore happens behind a fully shown loading
            // screen.
            Loading.Instance.StartLoading(Loading.InTransition.Normal, transitionDuration, delegate
            {
                loadedAnimation = true;
            });

            while (!loadedAnimation)
            {
                yield return null;
            }

            //We need to wait two frames since we're using a RenderTexture
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // Load the scene and also do it asynchronously because at that time I/O operations on file happens
            // (we load the level).
            yield return Application.LoadLevelAsync(sceneName);

            // Runs right after the async load, while the loading screen still covers the display.
            System.GC.Collect();

            if(sceneName == LevelsSceneName)
            {
                SellariaAudioManager.PlayEvent("AudioObjectEvent_Gameplay_Start");
            }
            else if (sceneName == WheelOfSmekSceneName)
            {
                SellariaAudioManager.PlayEvent("AudioObjectEvent_WheelOfSmek_In");
            }

            if (_currentState == GameFlowStates.Resetting)
            {
                // Waits for any login in progress before looking at the pending profile.
                while (ServerCommandManager.Instance.IsInLoggingInProcess())
                {
                    yield return null;
                }

                // A pending profile is activated only if it has no schema conflicts. OnStateChange
                // handles the conflicting case. Local notifications are rebuilt for the newly
                // active profile.
                if ((HomePlayerProfile.Instance.PendingLoadedProfile != null) &&
                    !HomePlayerProfile.Instance.PendingLoadedProfileHasSchemaConflicts)
                {
                    HomePlayerProfile.Instance.ActivatePendingLoadedProfile();
                    HomeLocalNotificationManager.Instance.RecreateAllNotifications();
                }

                // Conflicts are resolved online only when ResetToMapScreen asked for it. The flag
                // is cleared either way, so a request affects a single reset.
                if (_resolveConflictsWithOnlineOnReset && HomePlayerProfile.Instance.CurrentProfileHasConflicts)
                {
                    _resolveConflictsWithOnlineOnReset = false;
                    HomePlayerProfile.Instance.ResolveConflicts(HomePlayerProfile.ConflictResolution.Online);
                }
                _resolveConflictsWithOnlineOnReset = false;
            }

            if (sceneName == WheelOfSmekSceneName)
            {
                // The wheel scene uses the upward out transition over 1 second; other scenes use
                // the normal one over 0.5 seconds.
                Loading.Instance.FinishLoading(Loading.OutTransition.GoingUp, 1, 15);
            }
            else
            {
                Loading.Instance.FinishLoading(Loading.OutTransition.Normal, 0.5f, 15);
            }
        }

        // Runs whether or not a load took place, with the elapsed real seconds.
        OnSceneLoaded(sceneName, Time.realtimeSinceStartup - startTime);
    }

    /// <summary>
    /// Maps the scene name to its settled state. A name that matches none of the three scenes sets
    /// no state.
    /// </summary>
    private void OnSceneLoaded(string sceneName, float loadingTime)
    {
        if(sceneName == LevelsSceneName)
        {
            if (loadingTime > 0)
            {
                UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.LevelLoadedEvent(SelectedLevel, loadingTime));
            }

            // A tutorial step is logged whenever the level number is exactly "2".
            if(SelectedLevel.LevelNumber == "2")
            {
                UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("13_entering_level2"));
            }
            SetState(GameFlowStates.InLevel);
        }
        else if(sceneName == MenusSceneName)
        {
            // InMenus is set before the flush, so any analytics logged during that transition are
            // included in the forced send.
            SetState(GameFlowStates.InMenus);
            UnityService<AnalyticsService>.Instance.ForceSendQueuedAnalytics();
        }
        else if(sceneName == WheelOfSmekSceneName)
        {
            SetState(GameFlowStates.InWheelOfSmek);
        }
    }

    private void UpdateAchievementUnlockedCount()
    {
        // Without authentication no count event is logged at all.
        if(!GamePlatformServicesManager.Instance.IsPlayerAuthenticated)
        {
            return;
        }

        var count = 0;
        for(var i=0;i<GamePlatformServicesManager.Instance.Achievements.Count;i++)
        {
            if(GamePlatformServicesManager.Instance.Achievements[i].IsUnlocked)
            {
                count++;
            }
        }

        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.AchievementUnlockedCountUpdatedEvent(count));
    }

    private bool IsKnowCountry()
    {
        return true;
    }
    
    private bool IsCountryWithSplash()
    {
        if (string.IsNullOrEmpty(_countryCode))
        {
            return false;
        }

        return false;
    }

    private string GetCountryCodeWithCurrencyCode(string currencyCode)
    {
        if (string.IsNullOrEmpty(currencyCode))
        {
            return null;
        }
                      
        var currencyWithCountryCode = new Dictionary<string, string>
            {
                {"ARS", "AR"},
                {"BOB", "BO"},
                {"BOV", "BO"},
                {"BRL", "BR"},
                {"CLF", "CL"},
                {"CLP", "CL"},
                {"COP", "CO"},
                {"COU", "CO"},
                {"CRC", "CR"},
                {"DOP", "DO"},
                {"USD1", "EC"},
                {"USD2", "SV"},
                {"AGR", "GT"},
                {"HNL", "HN"},
                {"NIO", "NI"},
                {"MXN", "MX"},
                {"MXV", "MX"},
                {"PAB", "PA"},
                {"PYG", "PY"},
                {"PEN", "PE"},
                {"EUR", "ES"},
                {"VEF", "VE"},
                {"USD", "US"},
                {"USN", "US"},
                {"USS", "US"}
            };
        
        if (currencyWithCountryCode.ContainsKey(currencyCode)){
            return currencyWithCountryCode[currencyCode];
        }

        return null;
    }

    private bool IsCountryWithAgeCheck()
    {
        return false;
    }

    private IEnumerator InitializeAppsFlyer()
    {
        // Polls once per frame until the disclaimer is marked as seen, either through the
        // disclaimer view or by being skipped in OnStateChange.
        while (!AppPersistentData.General.IAPDisclaimerHasBeenSeen)
        {
            yield return null;
        }

        // For a minor, nothing is set up and the coroutine simply ends.
        if (!AppPersistentData.General.IsAgeMinor)
        {
            if (SwrveService.Instance != null)
            {
                // The customer ID is set only when that service exists; tracking continues without
                // it otherwise.
                AppsFlyer.setCustomerUserID(SwrveService.Instance.SDK.UserId);
            }

            AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");

            AppsFlyer.trackAppLaunch();
        }
    }
}
