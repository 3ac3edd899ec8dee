/*
 * Runs the level map screen: it scrolls a column of level icons by drag with inertia and a
 * rubber-band stop, sets each icon's state and visibility from the player's progression, and plays
 * a chain of popups and animations after the map opens. Init collects the LevelMapElement
 * children, decides how many levels to show, scrolls to the relevant level, draws path segments
 * and then calls StartProgressionAnimation. That method runs exactly one step per call, and
 * several steps call it again when their popup closes, so the chain goes on until nothing is left.
 * While the Blocker collider is enabled, Update ignores touches and OnBack does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Analytics;

/// <summary>
/// The MapScreen lists the Levels progression and allows the user to launch
/// levels from there
/// </summary>
[ExecuteInEditMode]
public class MapScreen : View
{
    /// <summary>
    /// Each value is used as an index into both SpecialButtons and _specialButtonsActivated, so a
    /// value must match the position of its button in the inspector array.
    /// </summary>
    public enum SpecialButtonsIndex
    {        
        SpecialOffer = 0,
        Theater = 1,		
        ProfileConflict = 2,
    }

    /// <summary>
    /// Multiplies Input.acceleration.x to get the horizontal target offset of the map when
    /// UseAccelerometerParallax is on.
    /// </summary>
    public float AccelerationSensitivy = 30;
    /// <summary>
    /// Lowest local y that Offset may scroll to. PlaceCloudsAtEndOfLevels recomputes it from the
    /// last shown level, so this inspector value only holds until then.
    /// </summary>
    public float TargetMinY = -8600f;

    // used to store where the map can't be scroll further than
    public float TargetMaxY;
    /// <summary>
    /// Rubber-band scale for over-scrolling. A drag that goes d units past a limit moves the map
    /// only Extent*(1-1/(d/Extent+1)) past it, which never reaches Extent; with 70, a 70-unit
    /// overshoot shows as 35.
    /// </summary>
    public float Extent = 70f;

    /// <summary>
    /// This curve and the next one are handed to every LevelMapElement through SetAnimationCurves
    /// in UpdateLevelMapElements.
    /// </summary>
    public AnimationCurve CurrentLevelXCurve;
    public AnimationCurve CurrentLevelYCurve;

    public AnimationCurve ParallaxLoadingCurve;

    public Collider DragCollider;
    /// <summary>
    /// Transform that actually scrolls: its local y is the scroll position and its local x the
    /// accelerometer shift, both written in Update and AutoScroll.
    /// </summary>
    public Transform Offset;

    public tk2dUILayout TopBarMiddleLayout;

    public Camera MapCamera;

    public tk2dCameraAnchor MapCameraAnchor;

    /// <summary>
    /// The world x of this anchor and of AnchorPointRight become the horizontal bounds of
    /// TopBarMiddleLayout in FixTopMenuWidth.
    /// </summary>
    public GameObject AnchorPointLeft;
    public GameObject AnchorPointRight;

    /// <summary>
    /// Its transform and MapParallax are cached in Awake, and the icon is moved through SetPosition
    /// so that its parallax origin stays in step.
    /// </summary>
    public GameObject PlayerIcon;

    /// <summary>
    /// Cloned once per friend in CoroutineShowFriendIcons. Its shared material gets the avatar
    /// atlas texture, so every clone draws from the same atlas.
    /// </summary>
    public FriendIcon FriendIconPrefab;

    /// <summary>
    /// A new instance is made for every reveal. SelectedLevelVFXPrefab, by contrast, is
    /// instantiated only once and then reused.
    /// </summary>
    public ParticleSystem RevealVFXPrefab;
    public ParticleSystem SelectedLevelVFXPrefab;

    /// <summary>
    /// Hidden in Awake and shown only by ShowFirstTimeEverAnimation.
    /// </summary>
    private GameObject _carCachedGameObject;
    /// <summary>
    /// Cloud layer at the end of the shown levels. PlaceCloudsAtEndOfLevels sets its mode, movement
    /// ratio and original y.
    /// </summary>
    public MapParallax CloudParallax;

    /// <summary>
    /// Copied into ProgressionGateManager in Awake, replacing whatever gates the manager held
    /// before.
    /// </summary>
    public List<ProgressionGate> Gates = new List<ProgressionGate>();

    public Animator CarNPC;
    public GameObject CarLevelBubbles;

    /// <summary>
    /// Its enabled flag is the map's interaction lock; the collider itself is not queried elsewhere
    /// in this class.
    /// </summary>
    public BoxCollider Blocker;

    /// <summary>
    /// Template that CreatePath clones for each segment between two consecutive levels.
    /// </summary>
    public MapPath MapPath;

    public GameObject TheaterButton;
    public GameObject MessageCenter;

    public tk2dUILayoutContainerSizer SpecialButtonLayout;
    public tk2dUILayout[] SpecialButtons;
    /// <summary>
    /// One flag per SpecialButtons entry, all true after Awake. RefreshSpecialButtonsLayout adds
    /// only the flagged buttons to the layout.
    /// </summary>
    private bool[] _specialButtonsActivated;

    #region Cached Members

    private Transform _cachedTransform;
    /// <summary>
    /// Looks up transform on first access and returns the stored reference afterwards.
    /// </summary>
    public Transform CachedTransform
    {
        get
        {
            if (_cachedTransform == null)
            {
                _cachedTransform = transform;
            }
            return _cachedTransform;
        }
    }

    /// <summary>
    /// Set from the object tagged UICamera in Awake, if one exists. Update uses it to turn the
    /// mouse position into world space.
    /// </summary>
    private Camera _unityCamera;
    private Transform _cachedPlayerIconTransform;
    private MapParallax _cachedPlayerIconParallax;

    #endregion

    #region Warpath specific

    /// <summary>
    /// Finger y in Offset space at the moment of the press; it is the reference point for the whole
    /// drag.
    /// </summary>
    float _touchPosY;
    /// <summary>
    /// Finger y on the latest dragging frame. It is used for the drag delta and for the speed
    /// estimate.
    /// </summary>
    float _currentPosY;
    /// <summary>
    /// Offset local y at the moment of the press; the drag delta is added to it.
    /// </summary>
    float _targetOriginalPosY;
    /// <summary>
    /// Smoothed scroll speed in units per second. It is reused for the inertia after release.
    /// </summary>
    float _speedY;
    /// <summary>
    /// True only for the first dragging frame after a press, so the speed starts from that frame's
    /// raw value instead of being blended with stale speed.
    /// </summary>
    private bool _resetSpeedY;

    /// <summary>
    /// Set on focus loss and recovery so that a press already in progress stops dragging until the
    /// next fresh press.
    /// </summary>
    private bool _breakCurrentMouseDown;

    /// <summary>
    /// Set in Awake, so it refers to the most recently awoken map screen.
    /// </summary>
    public static MapScreen Instance;

    /// <summary>
    /// The code throughout treats index i as level number i+1 (GetMapElementFromLevelNumber, the
    /// friend icons, CreatePath). The order comes from GetComponentsInChildren, so the hierarchy
    /// order has to follow the level numbers.
    /// </summary>
    private List<LevelMapElement> _levelMapElements = new List<LevelMapElement>();
    /// <summary>
    /// Written by UpdateMapElementProgress for every element that counts as current. Elements are
    /// processed in list order, so the highest-numbered current level wins.
    /// </summary>
    private LevelMapElement _lastLevelAvailable;

    /// <summary>
    /// Upper cap on the number of levels shown, applied in EnableDisableUnreleasedLevels and used
    /// as the reset value in Init.
    /// </summary>
    public int MaxLevel = 60;

    public static bool UseAccelerometerParallax = false;
    /// <summary>
    /// Horizontal offset the map eases toward while accelerometer parallax is on. It only changes
    /// when the new reading differs by more than one unit.
    /// </summary>
    private float _destinationParallaxX = 0f;

    /// <summary>
    /// Count of levels visible from the start of the list. It is capped by MaxLevel and by the
    /// downloaded bundle, and it bounds IsLevelMapElementShown, GetNextMapElement and AutoScroll.
    /// </summary>
    private int _maxLevelShown = 0;

    /// <summary>
    /// Level number completed this session, taken once from GameFlowManager in Init; it stays 0
    /// when nothing was completed.
    /// </summary>
    private int _lastCompletedLevel = 0;
    /// <summary>
    /// Gate id completed this session. While it is non-empty, StartProgressionAnimation plays the
    /// gate animation, and IsLevelMapElementShown hides levels beyond the gate.
    /// </summary>
    private string _lastCompletedProgressionGateId = string.Empty;
    private ProgressionGate _lastCompletedProgressionGate = null;

    /// <summary>
    /// While true, UpdateMapElementProgress draws the current level as locked and not current, so
    /// the level does not show before an animation reveals it.
    /// </summary>
    private bool _dontShowLastLevelInfo = false;

    /// <summary>
    /// Set when the lives-refill branch of ShowNotificationConfirmationPopup runs, so
    /// MustShowNotificationConfirmationPopup stops choosing that branch.
    /// </summary>
    private bool _hasAskedForLivesNotification = false;

    /// <summary>
    /// Set once CoroutineShowFriendIcons starts placing icons, so OnEnable does not place them
    /// again on the next enable.
    /// </summary>
    private bool _friendIconsShown = false;
    
    /// <summary>
    /// Set during the first-time animation so that only level 1 passes IsLevelMapElementShown.
    /// </summary>
    private bool _onlyShowFirstLevel = false;

    /// <summary>
    /// Levels scaled to zero after a gate opens. The public reveal methods dequeue them, and
    /// ShowCompletedGateAnimation waits until the queue is empty.
    /// </summary>
    private Queue<LevelMapElement> _toRevealAfterWorldUnlock;

    private ParticleSystem _selectedLevelVFX = null;

    #endregion

    public void Awake()
    {
        Instance = this;
        TheaterButton.SetActive(false);
        // ExecuteInEditMode makes Awake run in the editor as well, so everything that touches
        // scene objects or singletons runs only in play mode.
        if (Application.isPlaying)
        {
            _carCachedGameObject = CarNPC.gameObject;
            _carCachedGameObject.SetActive(false);
            
            Offset.localPosition = Vector3.zero;
            _cachedPlayerIconTransform = PlayerIcon.transform;
            _cachedPlayerIconParallax = PlayerIcon.GetComponent<MapParallax>();

            Blocker.enabled = false;

            // Replaces the manager's gate list with this map's gates so that gate lookups by id
            // resolve to the objects placed on this map.
            if (ProgressionGateManager.Instance != null)
            {
                ProgressionGateManager.Instance.ProgressionGates.Clear();
                foreach (ProgressionGate gate in Gates)
                {
                    ProgressionGateManager.Instance.ProgressionGates.Add(gate);
                }
            }

            GameObject uiCameraObj = GameObject.FindWithTag("UICamera");
            if (uiCameraObj != null)
            {
                // Uses the legacy GameObject.camera shortcut. If no object has the UICamera tag,
                // _unityCamera stays null.
                _unityCamera = uiCameraObj.camera;
            }

            // Every special button starts active; the deactivate and activate methods change
            // single flags afterwards.
            _specialButtonsActivated = new bool[this.SpecialButtons.Length];
            for (int i = 0; i < this.SpecialButtons.Length; ++i)
            {
                _specialButtonsActivated[i] = true;
            }
        }
    }

    public void DeactivateSpecialButton(SpecialButtonsIndex specialButton)
    {
        // The enum value indexes the flag array directly. The layout is then rebuilt, so the
        // buttons that remain close up.
        _specialButtonsActivated[(int)specialButton] = false;
        RefreshSpecialButtonsLayout();
    }

    public void ActivateSpecialButton(SpecialButtonsIndex specialButton)
    {
        _specialButtonsActivated[(int)specialButton] = true;
        RefreshSpecialButtonsLayout();
    }

    /// <summary>
    /// Clears the layout items and re-adds the active buttons in index order, so the on-screen
    /// order follows the enum order and not the order of the activate calls.
    /// </summary>
    private void RefreshSpecialButtonsLayout()
    {
        this.SpecialButtonLayout.layoutItems.Clear();
        for (int i = 0; i < _specialButtonsActivated.Length; ++i)
        {
            if (_specialButtonsActivated[i])
            {
                SpecialButtonLayout.AddLayout(this.SpecialButtons[i], tk2dUILayoutItem.FixedSizeLayoutItem());
            }
        }
        
        this.SpecialButtonLayout.Refresh();
    }

    private void OnEnable()
    {
        TheaterButton.SetActive(false);
        if (ServerCommandManager.Instance != null)
        {
            // Subscribes on every enable, paired with the unsubscribe in OnDisable. If the
            // pictures are already downloaded, the handler is called right away so the icons still
            // appear.
            ServerCommandManager.Instance.OnPictureDownloaded += PictureDownloaded;
            if (ServerCommandManager.Instance.IsPictureDownloaded() && !_friendIconsShown)
            {           
                PictureDownloaded(true);
            }
        }

        if (Database.Instance != null)
        {
            // The message center shows only when its A/B-tested feature is enabled. The check is
            // skipped if no Database exists.
            MessageCenter.SetActive(Database.Instance.ABTestingData.IsABTestedFeatureEnabled(ABTestingData.ABTestedFeatures.MessageCenter));
        }
    }

    private void OnDisable()
    {
        if (ServerCommandManager.Instance != null)
        {
            // Removes the handler added in OnEnable so that repeated enables do not stack
            // subscriptions.
            ServerCommandManager.Instance.OnPictureDownloaded -= PictureDownloaded;
        }
    }

    private void PictureDownloaded(bool result)
    {
        // Ignores the download result and places friend icons from the current friend list.
        StartCoroutine(CoroutineShowFriendIcons(ServerCommandManager.Instance.FriendList));
    }

    /// <summary>
    /// When called with true, every element counts as shown. When called with false, the count is
    /// capped by MaxLevel and then by the last level in the downloaded bundle. Example: 80
    /// elements, MaxLevel 60 and a bundle ending at level 40 give _maxLevelShown 40. After that,
    /// every element's state is refreshed and the end clouds are moved.
    /// </summary>
    public void EnableDisableUnreleasedLevels(bool enable)
    {
        // Cloud mode defaults to ComingSoon. It changes only when the bundle is what limits the
        // map.
        MapEndCloud.CloudMode lockedCloudMode = MapEndCloud.CloudMode.ComingSoon;

        _maxLevelShown = _levelMapElements.Count;

        if (!enable)
        {
            int internalIndex = 9999;
            // internalIndex is an out value from the bundle lookup; it names the level whose
            // completion decides between DownloadLevel and Locked.
            int maxLevelFromDownloadedBundle = BundleData.GetMaxLevelFromDownloadedBundle(out internalIndex);

            if (_maxLevelShown > MaxLevel)
            {
                _maxLevelShown = MaxLevel;
            }

            if (_maxLevelShown > maxLevelFromDownloadedBundle)
            {        
                _maxLevelShown = maxLevelFromDownloadedBundle;

                if (HomePlayerProfile.Progression.GetLevelIsCompleted("Level " + internalIndex, false))
                {
                    lockedCloudMode = MapEndCloud.CloudMode.DownloadLevel;
                }
                else
                {
                    lockedCloudMode = MapEndCloud.CloudMode.Locked;
                }
            }
        }

        // If the map shows all of its elements, nothing is held back by a bundle, so the cloud
        // goes back to ComingSoon.
        if (_maxLevelShown == _levelMapElements.Count)
        {
            lockedCloudMode = MapEndCloud.CloudMode.ComingSoon;
        }

        for (int i = 0; i < _levelMapElements.Count; ++i)
        {
            UpdateMapElementProgress(_levelMapElements[i]);
        }

        PlaceCloudsAtEndOfLevels(lockedCloudMode);
    }

    /// <summary>
    /// Places the end cloud just past the last shown level and sets TargetMinY so the scroll stops
    /// there. It requires _maxLevelShown to be at least 1, because it indexes _maxLevelShown - 1.
    /// </summary>
    private void PlaceCloudsAtEndOfLevels(MapEndCloud.CloudMode mode)
    {
        LevelMapElement lastElement = _levelMapElements[_maxLevelShown - 1];

        // Updates the camera anchor before ScreenToWorldPoint so the top-of-screen point uses the
        // anchor's current placement.
        MapCameraAnchor.ForceUpdateTransform();

        float offsetTargetMinY = 125.0f;
        float offsetLocalPos = 200f;

        MapParallax mapParallax = lastElement.GetComponent<MapParallax>();

        // World point at the top-left corner of the screen, converted next into the local space of
        // the last level's parallax parent.
        Vector3 positionInCamera = MapCamera.ScreenToWorldPoint(new Vector3(0, Screen.height, 0));
        Vector3 localPosInCamera = mapParallax.gameObject.transform.parent.InverseTransformPoint(positionInCamera);
        localPosInCamera.y -= offsetLocalPos;

        MapEndCloud endCloud = CloudParallax.GetComponent<MapEndCloud>();

        if (endCloud != null)
        {
            endCloud.SetMode(mode);
        }

        // Arithmetic: the distance from the element's original y to the screen-top local y
        // (lowered by 200) is divided by the movement ratio, and 125 more is taken off. Example:
        // local top 1000, so 800; original 3000; ratio 0.5. That gives (800-3000)/0.5-125 = -4525.
        float targetMinY = ((localPosInCamera.y - mapParallax.OriginalLocalPositionY) / mapParallax.MovementRatio) - offsetTargetMinY;
        TargetMinY = targetMinY;
        CloudParallax.MovementRatio = mapParallax.MovementRatio;
        // The cloud shares the last level's movement ratio and sits 200 above that level's
        // original y, so the two move together when scrolled.
        CloudParallax.OriginalLocalPositionY = mapParallax.OriginalLocalPositionY + offsetLocalPos;
    }
    
    public void Start()
    {
        if (Application.isPlaying)
        {
            // Runs only in play mode, for the same reason as the guard in Awake.
            FixTopMenuWidth();
        }
    }

    public void OnDestroy()
    {
    }

    /// <summary>
    /// Called by the view manager the firs time the view is Loaded by the view manager.
    /// </summary>
    /// <param name="viewManager"></param>
    public override void Init(ViewManager viewManager)
    {
        base.Init(viewManager);
        // Resets the session state, because Init can run again on the same instance.
        _lastCompletedLevel = 0;
        _dontShowLastLevelInfo = false;

        if (!string.IsNullOrEmpty(GameFlowManager.Instance.LastCompletedLevelNumberThisSession))
        {
            // Takes the session's completed level number and then clears it, so a later Init does
            // not replay the same progression.
            _lastCompletedLevel = GameFlowManager.Instance.LastCompletedLevelNumberThisSession.ToInt();
            GameFlowManager.Instance.LastCompletedLevelNumberThisSession = string.Empty;
        }

        FillLastCompletedProgressionGateInfo();

        this.enabled = true;
        this.gameObject.SetActive(true);

        // only log the map shown trigger/event if it's actually shown
        // (not just for positional offset or other reasons we may not have moved to a new view)
        StartCoroutine(LogTriggerEvent());

        // Hides the current-level marker when the player icon is about to be animated there, or on
        // the very first visit.
        if ( MustMovePlayerIconToNextLevel() || 
             HomePlayerProfile.Progression.FirstTimeEver)
        {
            _dontShowLastLevelInfo = true;
        }

        // Resets the cap before UpdateLevelMapElements, whose progress updates test visibility
        // against it. EnableDisableUnreleasedLevels then narrows it.
        _maxLevelShown = MaxLevel;

        // The order matters. This fills _levelMapElements and _lastLevelAvailable, which
        // AutoScroll, CreatePath and the progression step all read.
        UpdateLevelMapElements();
        EnableDisableUnreleasedLevels(false);
        AutoScroll();
        CreatePath();

        StartProgressionAnimation();

        if (_levelMapElements != null
            && _levelMapElements.Count > 0)
        {
            // Scrolls a second time after the progression step has been chosen, and only when
            // there are elements to scroll to.
            AutoScroll();
        }

        AnalyticsService analytics = UnityService<AnalyticsService>.Instance;
        analytics.LogEvent(new TutorialEvent("3_entering_map"));
        // Logs the tutorial event each time Init runs and then calls
        // BundleManager.UpdateAllLoadedMaterial.
        BundleManager.UpdateAllLoadedMaterial();
    }

    /// <summary>
    /// Takes the session's gate id once and clears it in GameFlowManager. If none is pending, the
    /// values stored earlier stay. It runs on every StartProgressionAnimation, so a gate completed
    /// while the map is open is also picked up.
    /// </summary>
    private void FillLastCompletedProgressionGateInfo()
    {
        if (!string.IsNullOrEmpty(GameFlowManager.Instance.LastCompletedProgressionGateIdThisSession))
        {
            _lastCompletedProgressionGateId = GameFlowManager.Instance.LastCompletedProgressionGateIdThisSession;
            _lastCompletedProgressionGate = ProgressionGateManager.Instance.GetGate(_lastCompletedProgressionGateId);
            GameFlowManager.Instance.LastCompletedProgressionGateIdThisSession = string.Empty;
        }
    }


    private bool MustShowNotificationConfirmationPopup()
    {
        // True if any of three prompts is due: the progression gate prompt, the life refill prompt
        // (asked at most once per instance, and only with no lives), or the high score prompt for
        // a Facebook-logged-in player. ShowNotificationConfirmationPopup tests the same flags in
        // the same order.
        return (!Database.Instance.ABTestingData.IsABTestedFeatureEnabled(ABTestingData.ABTestedFeatures.OSControlledNotifications) &&
                GameFlowManager.Instance.AskForProgressionGateNotificationPermission &&                
                AppPersistentData.Permissions.MustAskNotificationPermission(AppPersistentDataPages.PagePermissions.NotificationPermission.ProgressionGate)) ||

                (!_hasAskedForLivesNotification &&
                 !HomePlayerProfile.Player.HasEnoughLives(1) &&
                 AppPersistentData.Permissions.MustAskNotificationPermission(AppPersistentDataPages.PagePermissions.NotificationPermission.LifeRefill)) ||
                
                (GameFlowManager.Instance.AskForHighScorePushNotificationPermission &&
                 AppPersistentData.Permissions.MustAskNotificationPermission(AppPersistentDataPages.PagePermissions.NotificationPermission.HighScore) &&
                 ServerCommandManager.Instance.IsLoggedInFacebook());
    }

    private IEnumerator ShowNotificationConfirmationPopup()
    {
        //needed to update ui state,we can't create a popup on Awake or LateUpdate
        yield return null;

        // The branch is chosen by the first flag alone. Each branch clears its flag or sets its
        // own marker before asking, so the same prompt is not offered twice.
        if (GameFlowManager.Instance.AskForProgressionGateNotificationPermission)
        {
            GameFlowManager.Instance.AskForProgressionGateNotificationPermission = false;
            if (AppPersistentData.Permissions.MustAskNotificationPermission(AppPersistentDataPages.PagePermissions.NotificationPermission.ProgressionGate))
            {
                AskNotificationPermission(AppPersistentDataPages.PagePermissions.NotificationPermission.ProgressionGate, OnProgressionGateNotificationConfirmationPopupClosed);
            }
        }
        else if (!HomePlayerProfile.Player.HasEnoughLives(1))
        {
            _hasAskedForLivesNotification = true;
            if (AppPersistentData.Permissions.MustAskNotificationPermission(AppPersistentDataPages.PagePermissions.NotificationPermission.LifeRefill))
            {
                // On close, this refreshes the life refill notification and continues the
                // progression chain.
                AskNotificationPermission(AppPersistentDataPages.PagePermissions.NotificationPermission.LifeRefill, (View view) => { HomeLocalNotificationManager.Instance.UpdateLifeRefillNotification(); StartProgressionAnimation(); });
            }
        }
        else if (GameFlowManager.Instance.AskForHighScorePushNotificationPermission)
        {            
            GameFlowManager.Instance.AskForHighScorePushNotificationPermission = false;
            if (AppPersistentData.Permissions.MustAskNotificationPermission(AppPersistentDataPages.PagePermissions.NotificationPermission.HighScore) &&
                 ServerCommandManager.Instance.IsLoggedInFacebook())
            {
                AskNotificationPermission(AppPersistentDataPages.PagePermissions.NotificationPermission.HighScore, (View view) => StartProgressionAnimation());
            }
        }
    }

    private void AskNotificationPermission(AppPersistentDataPages.PagePermissions.NotificationPermission permission, System.Action<View> onClosed)
    {
        // The popup is shown first and then told which permission it asks for. This relies on
        // ShowView returning a NotificationConfirmationPopup.
        NotificationConfirmationPopup popup = ViewManager.Instance.ShowView("NotificationConfirmationPopup", onClosed) as NotificationConfirmationPopup;
        popup.NotificationPermission = permission;
    }

    private IEnumerator ShowGiveLivesPopup()
    {
        //needed to update ui state,we can't create a popup on Awake or LateUpdate
        yield return null;
        // Continues the progression chain once the popup closes.
        View popup = ViewManager.Instance.ShowView("GiveLivesPopup", null);
        popup.OnClosed += ((View view) => StartProgressionAnimation());
    }

    private IEnumerator ShowPlayerProfileConflictPopup()
    {
        //needed to update ui state,we can't create a popup on Awake or LateUpdate
        yield return null;

        // The explicit delegate cast selects the ShowView overload that takes a close callback;
        // closing the popup resumes the chain.
        ViewManager.Instance.ShowView("PlayerProfileConflictPopup", (System.Action<View>)(
        (View view) =>
        {
            StartProgressionAnimation();
        }));
    }


    /// <summary>
    /// Runs the first matching step in a fixed order: profile conflict, first-ever visit, life
    /// gifting, notification prompt, pending reward, app rating, completed gate, move to the next
    /// level. If none applies, it only places the player icon on the current gate or level. Steps
    /// that show popups call this method again on close, so the analytics event and the push
    /// registration at the end run on every call.
    /// </summary>
    public void StartProgressionAnimation()
    {
        bool profileConflictingStarted = false;
        FillLastCompletedProgressionGateInfo();
        if (HomePlayerProfile.Instance.CurrentProfileHasConflicts &&
            !HomePlayerProfile.Instance.IsProfileOnlineSyncing &&
            !GameFlowManager.Instance.PlayerProfileConflictWarningShownOnce)
        {
            // Suppresses the login-flow analytics event while the conflict popup is shown.
            profileConflictingStarted = true;            
            StartCoroutine(ShowPlayerProfileConflictPopup());
        }
        else if (HomePlayerProfile.Progression.FirstTimeEver)
        {
            StartCoroutine(ShowFirstTimeEverAnimation());
        }
        else if (Database.Instance.ABTestingData.IsABTestedFeatureEnabled(ABTestingData.ABTestedFeatures.LifeGifting) &&
            ServerCommandManager.Instance.IsLoggedInFacebook() &&
            !AppPersistentData.General.IsAgeMinor &&
            GameFlowManager.Instance.ShowGiveLifePopup &&
            HomePlayerProfile.LifeGifting.GiveLivesPopupShownThisWeekCounter < 2)
		{
            // Clears the flag and counts the showing before the popup opens, so the next pass of
            // the chain skips this step. The counter limits it to two showings per week.
            GameFlowManager.Instance.ShowGiveLifePopup = false;			
            HomePlayerProfile.LifeGifting.IncrementGiveLivesPopupShownThisWeekCounter();
			StartCoroutine(ShowGiveLivesPopup());
		}
        else if (MustShowNotificationConfirmationPopup())
        {
            StartCoroutine(ShowNotificationConfirmationPopup());          
        }
        else if (_lastCompletedLevel > 0 && RewardFeedBackManager.Instance.HasPendingFeedback)
        {
            // Needs a completed level this session. The reward feedback plays at that level, and
            // then the chain runs again.
            MapElement last = GetMapElementFromLevelNumber(_lastCompletedLevel);
            MapElement current = GetNextMapElement(last);
            StartCoroutine(ShowUnlockGiftAnimation(last, current));
        }
        else if (GameFlowManager.Instance.ShowAppRatingPopup)
        {
            StartCoroutine(ShowRateMyApp());
        }
        else if (!string.IsNullOrEmpty(_lastCompletedProgressionGateId))
        {
            StartCoroutine(ShowCompletedGateAnimation(_lastCompletedProgressionGate));
        }
        else if (MustMovePlayerIconToNextLevel())
        {
            MapElement start = GetMapElementFromLevelNumber(_lastCompletedLevel);
            MapElement current = GetNextMapElement(start);
            StartCoroutine(ShowProgressionToNextLevelAnimation(start, current));
        }
        else if (HomePlayerProfile.Progression.ProgressionGate)
        {
            // With a current progression gate, the icon rests on the gate instead of on a level.
            ShowPlayerIcon(ProgressionGateManager.Instance.GetGate(HomePlayerProfile.Progression.ProgressionGateId));
        }
        else
        {			
            ShowPlayerIcon(_lastLevelAvailable);
        }

        if(!profileConflictingStarted)
        {
            GameFlowManager.Instance.SendLoginFlowAnalyticEvent();
        }

        if(AppPersistentData.Permissions.IsNotificationAllowed(AppPersistentDataPages.PagePermissions.NotificationPermission.HighScore) ||
            Database.Instance.ABTestingData.IsABTestedFeatureEnabled(ABTestingData.ABTestedFeatures.OSControlledNotifications))
        {
            // Started by method name, so the string has to match the coroutine's name exactly.
            StartCoroutine("RegisterAndroidPhoneId");            
        }
	}

    /// <summary>
    /// Requests registration and then polls every frame. The loop ends as soon as either the local
    /// instance or the server reports registration, and the resulting id is sent to the server. It
    /// stops at once when no GCMPushNotification instance exists.
    /// </summary>
    private IEnumerator RegisterAndroidPhoneId()
    {
        if(GCMPushNotification.Instance != null)
        {
            GCMPushNotification.Instance.RegisterToGCM();
        }
        else
        {
            yield break;
        }
       
        while (!GCMPushNotification.Instance.IsRegistered() && !GCM.IsRegisteredOnServer())
        {
            yield return null;
        }

        string registrationId = GCMPushNotification.Instance.GetRegistrationId();

        ServerCommandManager.Instance.SubscribeSelf(registrationId);

    }

    private void OnRateThisAppPopupClosed(View view)
    {
        // Unsubscribes before continuing, so a reused popup instance does not fire this handler
        // again.
        view.OnClosed -= OnRateThisAppPopupClosed;	
        StartProgressionAnimation();
    }

    protected override void OnShow()
    {
        this.enabled = true;
        this.gameObject.SetActive(true);
    }
    
    private IEnumerator CoroutineShowFriendIcons(MirrorsPlayer.FriendsList friendsList)
    {
        // With no friend list there is nothing to place. The wait below holds until Init has
        // filled the level list.
        if (friendsList == null)
        {
            yield break;
        }
        while (_levelMapElements == null || _levelMapElements.Count == 0)
        {
            yield return null;
        }
        _friendIconsShown = true;
        // Setting the prefab's shared material texture applies the atlas to every clone made
        // below.
        this.FriendIconPrefab.CachedRenderer.sharedMaterial.mainTexture = AvatarImageManager.Instance.Atlas;

        Dictionary<string, List<FriendIcon>> friendIcons = new Dictionary<string, List<FriendIcon>>();
        List<MirrorsPlayer.Friend> friends = friendsList.Result;
        for (int i = 0; i < friends.Count; i++)
        {
            MirrorsPlayer.Friend friend = friends[i];
            AvatarImageManager.PlayerEntry playerEntry = AvatarImageManager.Instance.GetPlayerEntry(friend.Id);
            if (string.IsNullOrEmpty(friend.AvatarImageUrl) == false && playerEntry != null)
            {
                MirrorsPlayer.State state = friend.GetState();
                if (state != null)
                {
                    // Friends are grouped by the "r" entry of their state, which is parsed further
                    // down as a "Level N" name.
                    string level = state.Data["r"].ToString();                

                    FriendIcon icon = Instantiate(FriendIconPrefab) as FriendIcon;
                    icon.name = "FriendIcon_" + friend.Name;
                    icon.CachedMapParallax.Map = this;
                    icon.CachedTransform.parent = _cachedPlayerIconTransform.parent;
                    // MeshFilter.mesh gives each clone its own mesh, so remapping UVs here changes
                    // only this icon. Each UV maps into the friend's atlas rectangle as u*width+x;
                    // with x 0.5 and width 0.25, u 0 becomes 0.5 and u 1 becomes 0.75.
                    Vector2[] originaluvs = icon.CachedMeshFilter.mesh.uv;
                    Vector2[] uvs = new Vector2[originaluvs.Length];
                    for (int uvIndex = 0; uvIndex < originaluvs.Length; ++uvIndex)
                    {
                        uvs[uvIndex] = new Vector2(originaluvs[uvIndex].x * playerEntry.AltasUVs.width + playerEntry.AltasUVs.x, originaluvs[uvIndex].y * playerEntry.AltasUVs.height + playerEntry.AltasUVs.y);
                    }
                    icon.CachedMeshFilter.mesh.uv = uvs;

                    List<FriendIcon> icons = null;
                    if (friendIcons.TryGetValue(level, out icons) == false)
                    {
                        icons = new List<FriendIcon>();
                        friendIcons[level] = icons;
                    }
                    icons.Add(icon);
                }
            }
        }

        foreach(KeyValuePair<string, List<FriendIcon>> keyvalue in friendIcons)
        {
            string levelinternalName = keyvalue.Key;
            // "Level 12" becomes 12 and then index 11. The index must be within the list, because
            // there is no bounds check.
            int levelindex = levelinternalName.Replace("Level ", string.Empty).ToInt();
            LevelMapElement mapElement = _levelMapElements[levelindex - 1];

            // Icons for hidden levels stay where they were instantiated, under the player icon's
            // parent.
            if (!IsLevelMapElementShown(mapElement))
            {               
                continue;
            }

            // get the first x friend icons (usually one) that are playing this specific level
            List<FriendIcon> friendsIconOnLevel = keyvalue.Value;
            // At most three icons per level, one per slot on the element. Friends beyond three are
            // not moved.
            int maximumIconForLevel = Mathf.Min(3, friendsIconOnLevel.Count);
            for (int i = 0; i < maximumIconForLevel; ++i )
            {
                Transform transform = GetTransformForFriendIcon(mapElement, i);
                SetPosition(transform, friendsIconOnLevel[i].CachedTransform, friendsIconOnLevel[i].CachedMapParallax);
            }
        }
    }

    /// <summary>
    /// Indexes 0 to 2 map to the element's three friend slots; any other index gives null.
    /// </summary>
    private Transform GetTransformForFriendIcon(LevelMapElement mapElement, int index)
    {
        switch(index)
        {
            case 0:
                return mapElement.FriendIconLocation1.transform;
            case 1:
                return mapElement.FriendIconLocation2.transform;
            case 2:
                return mapElement.FriendIconLocation3.transform;
            default:
                return null;
        }
    }


    public void SetSelectedLevelVFX(LevelMapElement mapElement)
    {
        // Only one selection effect exists. Later calls stop it and move it under the new level
        // icon instead of creating another.
        if (_selectedLevelVFX == null)
        {
            _selectedLevelVFX = Instantiate(SelectedLevelVFXPrefab) as ParticleSystem;
        }
        else
        {
            _selectedLevelVFX.Stop();
        }

        _selectedLevelVFX.transform.parent = mapElement.LevelIcon.transform;
        _selectedLevelVFX.transform.localPosition = Vector3.zero;
        _selectedLevelVFX.Play();
    }
    
    private IEnumerator LogTriggerEvent()
    {
        // Waits half a second before logging that the map was shown.
        yield return new WaitForSeconds(0.5f);
        UnityService<AnalyticsService>.Instance.LogEvent(new InAppMessageTrigger(InAppMessageTrigger.Triggers.MapShown));
    }

    private void FixTopMenuWidth()
    {
        // fix width of the top menu according to the 2 anchor points and the map screen height
        float y = TopBarMiddleLayout.transform.position.y;

        float x1 = AnchorPointLeft.transform.position.x;
        float x2 = AnchorPointRight.transform.position.x;

        // Keeps the bar's current y and stretches it between the world x of the two anchors.
        TopBarMiddleLayout.SetBounds(new Vector3(x1, y, 0.0f), new Vector3(x2, y, 0.0f));
    }
      
    private void CreatePath()
    {
        // Level 1 as the last available level needs no path segments.
        if (_lastLevelAvailable.Level.LevelNumber == "1")
        {
            return;
        }	

        int levelNumber = _lastLevelAvailable.Level.LevelNumber.ToInt();

        LevelMapElement firstLevel = _levelMapElements[0];
        LevelMapElement secondLevel = null;

        // Makes one segment per consecutive pair up to the last available level. With level 3
        // available, it creates MapPath_1_2 and MapPath_2_3. Each segment sits at the midpoint of
        // its two levels.
        for (int i = 1; i < levelNumber; i++)
        {
            secondLevel = _levelMapElements[i];

            MapPath path = Instantiate(this.MapPath) as MapPath;
            path.GameObject.SetActive(true);
            path.name = "MapPath_" + i + "_" + (i + 1);
            path.Transform.parent = secondLevel.CachedTransform.parent;
            path.Transform.position = (firstLevel.CachedTransform.position + secondLevel.CachedTransform.position) * 0.5f;

            Vector3 lineToTarget = firstLevel.CachedTransform.position - secondLevel.CachedTransform.position;
            // Angle in degrees of the vector from the second level to the first, used as a
            // rotation around z so the segment lines up with both levels.
            float angle = Mathf.Atan2(lineToTarget.y, lineToTarget.x) * Mathf.Rad2Deg;
            path.Transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

            // The parallax origin is averaged the same way as the position, so the segment stays
            // between its levels while the map scrolls.
            path.MapParallax.OriginalLocalPositionX = (firstLevel.CachedMapParallax.OriginalLocalPositionX + secondLevel.CachedMapParallax.OriginalLocalPositionX) * 0.5f;
            path.MapParallax.OriginalLocalPositionY = (firstLevel.CachedMapParallax.OriginalLocalPositionY + secondLevel.CachedMapParallax.OriginalLocalPositionY) * 0.5f;
            path.MapParallax.UpdateParallax();

            firstLevel = secondLevel;
        }
    }


    protected override void OnLostFocus()
    {
        // Disabling the component stops Update, and the flag makes the current press stop dragging
        // after focus returns.
        _breakCurrentMouseDown = true;
        enabled = false;
    }

    protected override void OnRecoverFocus()
    {
        _breakCurrentMouseDown = true;
        enabled = true;
    }


    /// <summary>
    /// True on the first ever visit. Otherwise it is true only when a level was completed this
    /// session, that level is below MaxLevel, and the next level is not yet completed (ignoring the
    /// current gate). Example: level 5 completed and "Level 6" not completed gives true.
    /// </summary>
    private bool MustMovePlayerIconToNextLevel()
    {
        if (HomePlayerProfile.Progression.FirstTimeEver)
        {
            return true;
        }

        if (_lastCompletedLevel > 0)
        {
            if(_lastCompletedLevel == this.MaxLevel)
            {
                return false;
            }

            string lastCompletedLevelId = "Level " + (_lastCompletedLevel + 1);
            return !HomePlayerProfile.Progression.GetLevelIsCompleted(lastCompletedLevelId, true);
        }

        return false;
    }

    private IEnumerator WaitForLoadingAnimationToFinish()
    {
        // Polls each frame until the loading animation ratio reaches exactly 0.
        while (Loading.Instance.LoadingAnimationRatio != 0)
        {
            yield return null;
        }
    }

    private bool AreMapInteractionsBlocked()
    {
        return Blocker.enabled;
    }

    private void BlockMapInteractions()
    {
        Blocker.enabled = true;
    }

    private void UnblockMapInteractions()
    {
        Blocker.enabled = false;
    }

    private IEnumerator ShowFirstTimeEverAnimation()
    {
        // Blocks input, waits for loading, and clears the first-visit flag before level 1 is
        // shown.
        BlockMapInteractions();
        yield return StartCoroutine(WaitForLoadingAnimationToFinish());
        HomePlayerProfile.Progression.FirstTimeEver = false;

        _carCachedGameObject.SetActive(true);
        CarLevelBubbles.SetActive(true);

        ParticleSystem carBubbles = CarNPC.GetComponentInChildren<ParticleSystem>();
        // Waits until the car's bubble particles have run for one full duration.
        while (carBubbles.time < carBubbles.duration)
        {
            yield return null;
        }

        // Level 1 passes IsLevelMapElementShown here because FirstTimeEver was already cleared,
        // while this flag hides every higher level.
        _onlyShowFirstLevel = true;
        
        UpdateLevelMapElements();        
        yield return StartCoroutine(ShowRevealEffect(GetMapElementFromLevelNumber(1)));       

        _dontShowLastLevelInfo = false;
        UpdateMapElementProgress(_lastLevelAvailable);
        yield return new WaitForSeconds(0.75f);

        // Ends by entering level 1 directly.
        GameFlowManager.Instance.SelectedLevel = _levelMapElements[0].Level;
        GameFlowManager.Instance.EnterSelectedLevel();    
	}

    private IEnumerator ShowRateMyApp()
    {
        yield return null;
        // The flag is cleared after the popup opens, and the popup's close handler continues the
        // chain.
        View rateThisAppPopup = ViewManager.Instance.ShowView("RateThisAppPopup");
        rateThisAppPopup.OnClosed += OnRateThisAppPopupClosed;
        GameFlowManager.Instance.ShowAppRatingPopup = false;
    }

    /// <summary>
    /// Moves the player icon in a straight line from start to end over 0.75 seconds, plays the
    /// reveal, shows the level info again and simulates a click on the destination. Input stays
    /// blocked until the click.
    /// </summary>
    private IEnumerator ShowProgressionToNextLevelAnimation(MapElement start, MapElement end)
    {
        BlockMapInteractions();
        yield return StartCoroutine(WaitForLoadingAnimationToFinish());
        float elaspedTime = 0;
        float animationTime = 0.75f;

        Vector3 startPosition = GetPositionWithParallax(start.GetPlayerIconTransform());
        Vector3 endPosition = GetPositionWithParallax(end.GetPlayerIconTransform());
        _cachedPlayerIconTransform.position = startPosition;

        while (elaspedTime < animationTime)
        {
            yield return null;
            elaspedTime += Time.deltaTime;

            // Clamps elapsed time to the duration so the last frame lands exactly on the end
            // position.
            if (elaspedTime > animationTime)
            {
                elaspedTime = animationTime;
            }

            _cachedPlayerIconTransform.position = Vector3.Lerp(startPosition, endPosition, elaspedTime / animationTime);

            // Writes the new local position into the parallax origin on each frame, so the
            // parallax update keeps the icon where the interpolation put it.
            _cachedPlayerIconParallax.OriginalLocalPositionX = _cachedPlayerIconTransform.localPosition.x;
            _cachedPlayerIconParallax.OriginalLocalPositionY = _cachedPlayerIconTransform.localPosition.y;
            _cachedPlayerIconParallax.UpdateParallax();
        }

        yield return StartCoroutine(ShowRevealEffect(end));

        _dontShowLastLevelInfo = false;
        UpdateMapElementProgress(_lastLevelAvailable);
        yield return new WaitForSeconds(0.75f);

        end.PerformClick();
        UnblockMapInteractions();
    }

    private IEnumerator ShowRevealEffect(MapElement element)
    {
        ParticleSystem revealParticle = Instantiate(RevealVFXPrefab) as ParticleSystem;
        revealParticle.transform.parent = element.transform;
        // z of -10 places the particles in front of the element. The method then waits 1.1 seconds
        // and does not destroy the instance.
        revealParticle.transform.localPosition = new Vector3(0f, 0f, -10f);
        revealParticle.Play();
        yield return new WaitForSeconds(1.1f);
    }

    private IEnumerator CoroutineScaleLevelMapElement(LevelMapElement mapElement)
    {
        float elapsedTime = 0f;
        float mapElementScaleDuration = 0.5f;
        while (elapsedTime < mapElementScaleDuration)
        {
            // Uses unscaled time, with each step capped at maximumDeltaTime so a long frame does
            // not jump the scale. Vector3.Lerp clamps t, so overshooting the duration stops at
            // scale 1.
            elapsedTime += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
            mapElement.CachedTransform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, elapsedTime / mapElementScaleDuration);
            yield return null;
        }       
    }

    /// <summary>
    /// Plays after a gate has been completed. It can first show a world-unlocked popup, then places
    /// the icon at the gate's level, plays the gate animation, hides up to ten following levels for
    /// a staged reveal, waits for them, and finally moves the icon to the next level.
    /// </summary>
    private IEnumerator ShowCompletedGateAnimation(ProgressionGate gate)
    {
        BlockMapInteractions();
        yield return StartCoroutine(WaitForLoadingAnimationToFinish());

        if (ProgressionGateManager.Instance.LastGateUnlockedWithSlushious)
        {
            //needed to update ui state,we can't create a popup on Awake or LateUpdate
            yield return null;

            bool closed = false;
            // Input is unblocked while the popup is open and blocked again once it closes.
            UnblockMapInteractions();            
            ViewManager.Instance.ShowView("NewWorldUnlockedPopup", (System.Action<View>)(_ => closed = true));
            while (!closed)
            {
                yield return null;
            }

            BlockMapInteractions();
        }

        int startLevelNumber = gate.LinkedLevelNumber.ToInt();

        MapElement start = GetMapElementFromLevelNumber(startLevelNumber);

        ShowPlayerIcon(start);
        gate.ShowProgressionGateCompletedAnimation();
        // Clearing the pending gate lifts the gate cap in IsLevelMapElementShown before the
        // elements are refreshed.
        _lastCompletedProgressionGateId = string.Empty;
        _lastCompletedProgressionGate = null;

        _dontShowLastLevelInfo = true;
        UpdateAllMapElementProgress();

        _toRevealAfterWorldUnlock = new Queue<LevelMapElement>();

        int internalIndex = 9999;
        int maxLevelFromDownloadedBundle = BundleData.GetMaxLevelFromDownloadedBundle(out internalIndex);

        // Up to ten levels after the gate, limited by the list size and the bundle. Example: gate
        // at level 20, 60 elements, bundle up to 45 gives a limit of 30, so indexes 20 to 29
        // (levels 21 to 30) queue up.
        int maxLevelNumber = Mathf.Min(_levelMapElements.Count, startLevelNumber + 10);
        maxLevelNumber = Mathf.Min(maxLevelFromDownloadedBundle, maxLevelNumber);

        for (int i = startLevelNumber; i < maxLevelNumber; ++i)
        {
            // Stops at the first hidden level, so only a run of visible levels gets revealed.
            if(!IsLevelMapElementShown(_levelMapElements[i]))
            {
                break;
            }
            _toRevealAfterWorldUnlock.Enqueue(_levelMapElements[i]);
            _levelMapElements[i].CachedTransform.localScale = Vector3.zero;
        }

        // Nothing in this method dequeues. The loop ends only when EndWorldUnlockAnimation or
        // RevealNextLevelForWorldUnlockAnimation drains the queue.
        while (_toRevealAfterWorldUnlock.Count > 0)
        {
            yield return null;
        }

        // The icon moves only if at least one level after the gate was in range.
        if (startLevelNumber < maxLevelNumber)
        {
            MapElement end = GetMapElementFromLevelNumber(gate.LinkedLevelNumber.ToInt() + 1);
            yield return StartCoroutine(ShowProgressionToNextLevelAnimation(start, end));
        }

        UnblockMapInteractions();
    }

    /// <summary>
    /// Starts scaling every remaining queued level at once, which lets ShowCompletedGateAnimation's
    /// wait loop finish.
    /// </summary>
    public void EndWorldUnlockAnimation()
    {
        if (_toRevealAfterWorldUnlock == null)
        {
            return;
        }

        while (_toRevealAfterWorldUnlock.Count > 0)
        {
            StartCoroutine(CoroutineScaleLevelMapElement(_toRevealAfterWorldUnlock.Dequeue()));
        }

        _toRevealAfterWorldUnlock.Clear();
    }

    public void RevealNextLevelForWorldUnlockAnimation()
    {
        // Does nothing before any gate animation has made the queue, or once the queue is empty.
        if (_toRevealAfterWorldUnlock == null || _toRevealAfterWorldUnlock.Count == 0)
        {
            return;
        }
        // Reveals one level per call, in queue order.
        LevelMapElement next = _toRevealAfterWorldUnlock.Dequeue();
        StartCoroutine(CoroutineScaleLevelMapElement(next));

    }

    /// <summary>
    /// Places the icon on the completed level, opens input and shows the next pending reward. After
    /// the reward popup closes, the chain runs again, which picks this step once more while rewards
    /// remain pending.
    /// </summary>
    private IEnumerator ShowUnlockGiftAnimation(MapElement start, MapElement nextStep)
    {
		BlockMapInteractions ();
        yield return StartCoroutine(WaitForLoadingAnimationToFinish());        
        ShowPlayerIcon(start);
        UnblockMapInteractions();

        RewardFeedBackManager.Instance.ShowNextRewardFeedback ();

        LevelMapElement levelMapElement = start as LevelMapElement;
        if (levelMapElement != null)
        {
            UpdateMapElementProgress(levelMapElement);
        }

        while (IsUnlockPopupBeingShown ())
        {
			yield return null;
		}

		StartProgressionAnimation ();
    }

    private bool IsUnlockPopupBeingShown ()
    {
        // True while the current view is named RewardItemPopup.
        return ViewManager.Instance.CurrentView != null && ViewManager.Instance.CurrentView.Name == "RewardItemPopup";
    }

    private MapElement GetMapElementFromLevelNumber(int levelNumber)
    {
        // Level numbers start at 1. There is no bounds check, so level 0 or a number past the list
        // throws.
        return _levelMapElements[levelNumber - 1];
    }

    /// <summary>
    /// For a level element, returns the player's current gate if that gate follows the level.
    /// Otherwise it returns the next level, if it lies within both _maxLevelShown and the bundle.
    /// When neither applies, the same element comes back, so callers animate in place.
    /// </summary>
    private MapElement GetNextMapElement(MapElement mapElement)
    {
        LevelMapElement level = mapElement as LevelMapElement;
        if (level != null)
        {
            int internalindex = 0;
            int maxLevelFromDownloadedBundle = BundleData.GetMaxLevelFromDownloadedBundle(out internalindex);
            int currentLevelNumber = level.Level.LevelNumber.ToInt();

            if (level.Level.ProgressionGateAfterLevel &&
                HomePlayerProfile.Progression.ProgressionGateId == level.Level.ProgressionGateId)
            {
                return ProgressionGateManager.Instance.GetGate(HomePlayerProfile.Progression.ProgressionGateId);
            }
            else if (currentLevelNumber < _maxLevelShown &&
                     currentLevelNumber < maxLevelFromDownloadedBundle)
            {
                return GetMapElementFromLevelNumber(currentLevelNumber + 1);
            }
        }

        string nameOfMapElement = string.Empty;

        if (mapElement != null)
        {
            nameOfMapElement = level.Level.LevelNumber;
        }
        else if (mapElement is ProgressionGate)
        {
            nameOfMapElement = ((ProgressionGate)mapElement).Id;
        }

        return mapElement;
    }

    private void ShowPlayerIcon(MapElement element)
    {
        // Puts the player icon at the element's icon anchor, with its parallax origin updated to
        // match.
        SetPosition(element.GetPlayerIconTransform(), _cachedPlayerIconTransform, _cachedPlayerIconParallax);
    }

    private void SetPosition(Transform positionToMoveToTransform, Transform transformToMove, MapParallax mapParallaxToMove)
    {
        Vector3 position = GetPositionWithParallax(positionToMoveToTransform);

        // Sets the world position first. The resulting local position then becomes the parallax
        // origin, so the following parallax update keeps the object there.
        transformToMove.position = new Vector3(position.x, position.y, position.z);

        mapParallaxToMove.OriginalLocalPositionX = transformToMove.localPosition.x;
        mapParallaxToMove.OriginalLocalPositionY = transformToMove.localPosition.y;
        mapParallaxToMove.UpdateParallax();
    }

    /// <summary>
    /// Builds the target position without the current parallax shift. The parallax component is
    /// normally taken from the parent, and it is updated first. x and z are the transform's own
    /// world values. y is the grandparent's world y plus the parallax original y plus the
    /// transform's local y; for example 0 + 500 + 20 gives 520.
    /// </summary>
    private Vector3 GetPositionWithParallax(Transform transform, bool parallaxInParent = true)
    {
        MapParallax parallax = parallaxInParent ? transform.parent.GetComponent<MapParallax>() : transform.GetComponent<MapParallax>();
        parallax.UpdateParallax();

        Vector3 result = new Vector3(transform.position.x, (parallaxInParent ? transform.parent.parent.position.y + parallax.OriginalLocalPositionY + transform.localPosition.y : transform.parent.position.y + parallax.OriginalLocalPositionY), transform.position.z);
        return result;
    }

    public void Update()
    {
        Vector3 position = Offset.localPosition;
        // The press is taken only when input is not blocked. Both points are mapped into Offset
        // space, so later deltas compare like with like.
        if (Input.GetMouseButtonDown(0) && !AreMapInteractionsBlocked())
        {
            _touchPosY = Offset.TransformPoint(_unityCamera.ScreenToWorldPoint(Input.mousePosition) - Offset.position).y;
            _currentPosY = _touchPosY;
            _targetOriginalPosY = Offset.localPosition.y;

            _resetSpeedY = true;
            _breakCurrentMouseDown = false;
        }

        if (Input.GetMouseButton(0) && !AreMapInteractionsBlocked() && !_breakCurrentMouseDown)
        {
            float previousPosY = _currentPosY;
            _currentPosY = Offset.TransformPoint(_unityCamera.ScreenToWorldPoint(Input.mousePosition) - Offset.position).y;

            // The map follows the finger by the finger's movement since the press, starting from
            // where Offset was at the press.
            position.y = _targetOriginalPosY + (_currentPosY - _touchPosY);

            #region Scrolling with extent

            if (position.y < TargetMinY)
            {
                // Past a limit, the overshoot is compressed. With Extent 70, a raw 70 past the
                // limit shows as 35 and a raw 700 past shows as about 63.6.
                position.y = TargetMinY - Extent * (1 - 1 / ((TargetMinY - position.y) / Extent + 1));
            }
            if (position.y > TargetMaxY)
            {
                position.y = TargetMaxY + Extent * (1 - 1 / ((position.y - TargetMaxY) / Extent + 1));
            }

            #endregion

            float deltaPosition = _currentPosY - previousPosY;
            // Speed in units per second. Frame time is floored at 1/60 so very short frames do not
            // inflate the estimate.
            float currentSpeedY = deltaPosition / Mathf.Max(Time.deltaTime, (1f / 60f));

            if (_resetSpeedY)
            {
                _speedY = currentSpeedY;
                _resetSpeedY = false;
            }
            else
            {
                // Exponential smoothing: each frame keeps 80% of the old speed and adds 20% of the
                // new reading.
                _speedY = (_speedY * 0.8f) + (currentSpeedY * 0.2f);
            }
        }
        else
        {
            //Decelerate scrolling after releasing a click
            if (_speedY != 0)
            {
                // Constant deceleration of 400 units per second squared. A release at 1000 units
                // per second coasts for 2.5 seconds.
                float deceleration = 400 * Time.deltaTime;

                if (Mathf.Abs(_speedY) <= deceleration)
                {
                    _speedY = 0;
                }
                else
                {
                    _speedY -= Mathf.Sign(_speedY) * deceleration;
                }

                float ySpeedMove = _speedY * Time.deltaTime;

                position.y += ySpeedMove;

            }
            // Over-scroll distance is multiplied by 0.0001 to the power of the frame time. That
            // shrinks it 10000-fold per second at any frame rate; a 0.5 second frame keeps 1% of
            // it.
            float extentscrollBackRatio = Mathf.Pow(0.0001f, Time.deltaTime);

            if (position.y < TargetMinY)
            {
                position.y = TargetMinY - extentscrollBackRatio * (TargetMinY - position.y);

                // Speed that would carry the map further past the limit is dropped, so only the
                // spring acts.
                if (_speedY < 0.0f)
                {
                    _speedY = 0.0f;
                }
            }
            if (position.y > TargetMaxY)
            {
                position.y = TargetMaxY + extentscrollBackRatio * (position.y - TargetMaxY);

                if (_speedY > 0.0f)
                {
                    _speedY = 0.0f;
                }
            }
        }

        if (UseAccelerometerParallax)
        {
            float val = Input.acceleration.x * AccelerationSensitivy;
            // Readings within one unit of the current target are ignored, which stops jitter from
            // small tilts. The x value then eases toward the target at a rate of 5 per second.
            if (Mathf.Abs(val - _destinationParallaxX) > 1f)
            {
                _destinationParallaxX = val;
            }

            position.x = Mathf.Lerp(Offset.localPosition.x, _destinationParallaxX, Time.deltaTime * 5f);

        }
        else
        {
            position.x = 0f;
        }

        position.z = 0;

        // Writes the position back only when it changed.
        if (Offset.localPosition != position)
        {
            Offset.localPosition = position;
        }
    }

    #region Level Internal Name Display

    private void UpdateLevelMapElements()
    {
        _levelMapElements.Clear();
        // Includes inactive children, because hidden levels are turned off by
        // UpdateMapElementProgress.
        LevelMapElement[] levels = gameObject.GetComponentsInChildren<LevelMapElement>(true);

        _levelMapElements.Capacity = levels.Length;

        for (int i = 0; i < levels.Length; i++)
        {
            LevelMapElement element = levels[i];
            // Registers every level before UpdateLevelsShouldBeDisplayed, so display decisions
            // take all levels into account.
            ProgressionGateManager.Instance.AddLevelToDictionary(element.Level);
        }

        ProgressionGateManager.Instance.UpdateLevelsShouldBeDisplayed();

        for (int i = 0; i < levels.Length; i++)
        {
            LevelMapElement element = levels[i];
            element.SetAnimationCurves(CurrentLevelXCurve, CurrentLevelYCurve);
            // Progress is updated here with the current _maxLevelShown. Init later calls
            // EnableDisableUnreleasedLevels, which repeats this with the final cap.
            UpdateMapElementProgress(element);
            _levelMapElements.Add(element);
        }
    }

    private bool IsLevelMapElementShown(LevelMapElement mapElement)
    {
        // Checks run in order, and the first one that decides wins. The debug unlock shows
        // everything, while FirstTimeEver hides everything.
        if (HomePlayerProfile.Progression.DebugAllLevelsUnlocked)
            return true;

        if (HomePlayerProfile.Progression.FirstTimeEver)
            return false;

        if (!ProgressionGateManager.Instance.ShouldLevelBeDisplayed(mapElement.Level.LevelNumber))
            return false;

        int level = mapElement.Level.LevelNumber.ToInt();

        int internalIndex = 0;
        int maxLevelFromDownloadedBundle = BundleData.GetMaxLevelFromDownloadedBundle(out internalIndex);
        if (level > maxLevelFromDownloadedBundle)
            return false;

        // While a completed gate is pending, levels past the gate stay hidden so the gate
        // animation can reveal them.
        if (_lastCompletedProgressionGate != null &&
           level > _lastCompletedProgressionGate.LinkedLevelNumber.ToInt())
            return false;

        if (_onlyShowFirstLevel && level > 1)
            return false;

        // Final cap: a level is shown only up to _maxLevelShown.
        return level <= _maxLevelShown;
    }

    /// <summary>
    /// Picks a y to scroll to. That is the level completed this session, or the level after it when
    /// the icon will move there, or the last available level when nothing was completed. The scroll
    /// becomes -(y-100), capped at 0. Example: y 3000 gives -2900, and y 50 gives 0.
    /// </summary>
    private void AutoScroll()
    {
        float y = 0;

        if (_lastCompletedLevel > 0)
        {
            y = _levelMapElements[_lastCompletedLevel - 1].CachedMapParallax.OriginalLocalPositionY;

            if (!MustMovePlayerIconToNextLevel())
            {
                // Marks the completed level as selected when the icon stays on it.
                SetSelectedLevelVFX(_levelMapElements[_lastCompletedLevel - 1]);
            }
            else if (_lastCompletedLevel < _levelMapElements.Count && _lastCompletedLevel <= _maxLevelShown)
            {
                y = _levelMapElements[_lastCompletedLevel].CachedMapParallax.OriginalLocalPositionY;
            }
        }
        else
        {
            y = _lastLevelAvailable.CachedMapParallax.OriginalLocalPositionY;
            // Without a completed level, any leftover selection effect is stopped.
            if (_selectedLevelVFX != null)
            {
                _selectedLevelVFX.Stop();
            }
        }

        Offset.localPosition = new Vector3(Offset.localPosition.x, Mathf.Min(0, -(y - 100f)), Offset.localPosition.z);
    }

    public void UpdateAllMapElementProgress()
    {
        // This already updates each element once. The loop below updates them all again.
        EnableDisableUnreleasedLevels(false);

        foreach (LevelMapElement element in _levelMapElements)
        {
            UpdateMapElementProgress(element);
        }
    }

    /// <summary>
    /// Derives the element's state from the saved progression. A level is current when its
    /// requirements are met and it is not completed, both judged while ignoring the current gate.
    /// It then shows or hides the element and the gate after it.
    /// </summary>
    public void UpdateMapElementProgress(LevelMapElement mapElement)
    {
        bool hasBeenPlayed = HomePlayerProfile.Progression.GetLevelAlreadyPlayed(mapElement.Level.name);
        bool areRequirementsMet = mapElement.Level.AreRequirementsMet();
        bool areRequirementsMetIgnoringProgressionGate = mapElement.Level.AreRequirementsMetIgnoreProgressionGate(true);
        int starCount = HomePlayerProfile.Progression.GetLevelStarRating(mapElement.Level.name);
        bool isCompletedIgnoringCurrentProgressionGate = HomePlayerProfile.Progression.GetLevelIsCompleted(mapElement.Level.name, true);
        bool isCompleted = HomePlayerProfile.Progression.GetLevelIsCompleted(mapElement.Level.name, false);
        bool isCurrent = areRequirementsMetIgnoringProgressionGate && !isCompletedIgnoringCurrentProgressionGate;

        if (isCurrent)
        {
            _lastLevelAvailable = mapElement;
            if (_dontShowLastLevelInfo)
            {
                // While the info is hidden, the current level is drawn as locked and not current.
                // It still counts as _lastLevelAvailable.
                areRequirementsMet = false;
                isCurrent = false;
            }
        }


        mapElement.UpdateProgress(areRequirementsMet, isCompleted, hasBeenPlayed, starCount, isCurrent);

        if (!IsLevelMapElementShown(mapElement))
        {
            mapElement.CachedGameObject.SetActive(false);
        }
        else
        {
            mapElement.CachedGameObject.SetActive(true);
            // A gate after a level is handled only when that level lies below the shown cap.
            if (mapElement.Level.ProgressionGateAfterLevel &&
                mapElement.Level.LevelNumber.ToInt() < _maxLevelShown)
            {
                ProgressionGate gate = ProgressionGateManager.Instance.GetGate(mapElement.Level.ProgressionGateId);
                // The gate is hidden once its level is completed, the level is not current, and
                // the gate is not the player's current gate. In every other case it is shown.
                if (isCompletedIgnoringCurrentProgressionGate &&
                    !isCurrent &&
                    HomePlayerProfile.Progression.ProgressionGateId != gate.Id)
                {
                    gate.HideGateOnMap();
                }
                else
                {
                    gate.ShowGateOnMap();
                }
            }
        }
    }

#endregion

    private void OnProgressionGateNotificationConfirmationPopupClosed(View view)
    {
        // Refreshes both gate notifications after the permission prompt and then continues the
        // chain.
        HomeLocalNotificationManager.Instance.UpdateProgressionGateAutoUnlockNotification();
        HomeLocalNotificationManager.Instance.UpdateProgressionGateNextChallengeNotification();

        StartProgressionAnimation();        
    }

    public override void OnBack()
    {
        // Back is ignored while an animation holds the input lock.
        if (Blocker != null && Blocker.enabled) 
            return;

        GameFlowManager.Instance.ResetToMainMenu();

    }

    private void HideTheaterButton()
    {
        // Hides the button object and also removes its slot from the special button layout.
        TheaterButton.SetActive(false);
        DeactivateSpecialButton(MapScreen.SpecialButtonsIndex.Theater);
    }
    
    /// <summary>
    /// Adds the credited amount to virtual currency and shows a reward popup whose text and sprite
    /// come from the current map-screen video reward type. Then it logs the reward and clears the
    /// first-time claim flag. Nothing happens for zero or negative amounts.
    /// </summary>
    void GiveTheaterSmekCoins(int rewardedCredits)
    {
        if(rewardedCredits > 0)
        {
            HomePlayerProfile.Player.AddVirtualCurrency(rewardedCredits);

            RewardItemPopup rewardPopup = ViewManager.Instance.ShowView("RewardItemPopup") as RewardItemPopup;

            string headerValue = SellariaLocalization.Instance.GetValue("UnlockSystem_TitleCoins");
            string arrowValue = string.Empty;
            string subheaderValue = string.Empty;
            string spriteName = string.Empty;

            // Both message strings are built up front, and the switch below uses the one matching
            // the reward type.
            string lifeValue = string.Format(SellariaLocalization.Instance.GetValue("TheaterPopup_Message_Life"), rewardedCredits);
            string powerUpValue = string.Format(SellariaLocalization.Instance.GetValue("TheaterPopup_Message_Powerup"), rewardedCredits);

            switch (Database.Instance.VideoAdData.CurrentMapScreenReward.RewardItem)
            {
                case VideoAdData.RewardType.Coin:
                    arrowValue = rewardedCredits.ToString();
                    spriteName = "CoinsGift";
                    break;
                case VideoAdData.RewardType.Life:
                    arrowValue = string.Format(SellariaLocalization.Instance.GetValue("UnlockSystem_CoinsName"), lifeValue);
                    spriteName = "LivesBig";
                    break;
                case VideoAdData.RewardType.RainbowfyPowerUp:
                    arrowValue = string.Format(SellariaLocalization.Instance.GetValue("UnlockSystem_CoinsName"), powerUpValue);
                    spriteName = "RainbowfyBig";
                    break;
                case VideoAdData.RewardType.CrossClearPowerUp:
                    arrowValue = string.Format(SellariaLocalization.Instance.GetValue("UnlockSystem_CoinsName"), powerUpValue);
                    spriteName = "CrossClearBig";
                    break;
                case VideoAdData.RewardType.MagneticPowerUp:
                    arrowValue = string.Format(SellariaLocalization.Instance.GetValue("UnlockSystem_CoinsName"), powerUpValue);
                    spriteName = "MagneticBig";
                    break;
                case VideoAdData.RewardType.AllPowerUps:
                    arrowValue = string.Format(SellariaLocalization.Instance.GetValue("UnlockSystem_CoinsName"), powerUpValue);
                    spriteName = "PowerupsAllBig";
                    break;
            }

            // Only the last SetContent flag differs: false for coin rewards and true for every
            // other type.
            if (Database.Instance.VideoAdData.CurrentMapScreenReward.RewardItem == VideoAdData.RewardType.Coin)
            {
                rewardPopup.SetContent(headerValue, spriteName, arrowValue, subheaderValue, false, false, false);
            }
            else
            {
                rewardPopup.SetContent(headerValue, spriteName, arrowValue, subheaderValue, false, false, true);
            }

            // analytics
            AnalyticsService analytics = UnityService<AnalyticsService>.Instance;
            analytics.LogEvent(new CurrencyGivenEvent(PurchasablesData.VirtualCurrency.Coin, rewardedCredits));

            // The event records the first-time flag before it is cleared on the next line.
            analytics.LogEvent(new VideoAdFlowEvent(VideoAdFlowEvent.Contexts.MapScreen, VideoAdFlowEvent.FlowPoints.RewardClaimed, HomePlayerProfile.VideoAd.FirstTimeTheaterVideoRewardClaimed));
            HomePlayerProfile.VideoAd.FirstTimeTheaterVideoRewardClaimed = false;
        }
    }
    #region UI Methods
    private void OnTheaterButtonClick()
    {
        // Opens the theater popup.
        ViewManager.Instance.ShowView("TheaterPopup");
    }
    

    private void DownloadNow()
    {
        // Opens the download popup for more levels.
        ViewManager.Instance.ShowView("CDN_MoreLevel");
    }
    #endregion
}
