/*
 * Gates the Play button behind three checks: a server version check, asset bundle readiness, and
 * the player profile load. Init starts the version check, or marks all three done when no game
 * boot is needed. Each check's callback sets its flag and calls the next step. Update polls those
 * flags to start the profile load, and it also animates the buttons. Play makes the NPC run its
 * "Exit" animation. Update starts the transition to the map once the NPC has moved far enough, and
 * only one transition coroutine runs at a time.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// MainMenu.
/// </summary>
public class MainMenu : View 
{
    public AnimationCurve BtnXCurve;
    public AnimationCurve BtnYCurve;
    public AnimationCurve PlayButtonScale;

    public GameObject LoadingIcon;
    public GameObject PlayButton;
    public GameObject LoginButton;
    public GameObject ProfilePic;
    public GameObject PlayAsGuestButton;
    public tk2dTextMesh ProfileName;
    public tk2dTextMesh VersionLabel;
    public Animator NPC;
    public ParticleSystem PlayButtonActivatedVFX;
    public GameObject CarBubbleJets;
    public Transform FacebookButtonDots;
    public GameObject PlayAsGuestButtonOnDownCover;
    public GameObject LoginButtonOnDownCover;
    
    Transform _npcTransform;
    Transform _playTransform;
    Transform _loginTransform;
    /// <summary>
    /// Time the view has been alive, in seconds. It is the input to the three button scale curves
    /// and grows every frame.
    /// </summary>
    float _timer = 0;
    /// <summary>
    /// Set when the transition coroutine starts, so Update does not start it again on later frames
    /// of the Exit animation.
    /// </summary>
    bool _playClickedCoroutineStarted = false;

    Collider _cachedPlayBtnCollider;
    Collider _cachedPlayAsGuestBtnCollider;
    Collider _cachedLoginBtnCollider;

    /// <summary>
    /// These flags are set in order by the version, bundle and profile callbacks; IsReadyToPlay
    /// needs all three to be true.
    /// </summary>
    bool _newVersionChecked;
    bool _bundlesChecked;
    bool _playerProfileInitializing;
    bool _playerProfileReady;
    bool _wasLoggedInAtLaunch;
    /// <summary>
    /// Static, so the deprecated-version popup appears at most once per run, even if MainMenu is
    /// created again.
    /// </summary>
    static bool _popupUpdatedNewVersion;

    private static MainMenu sInstance = null;
    public static MainMenu Instance
    {
        get { return sInstance; }
    }

    void Awake()
    {
        sInstance = this;

        _playTransform = PlayButton.transform;
        _loginTransform = LoginButton.transform;
        _npcTransform = NPC.transform;
        _cachedPlayBtnCollider = PlayButton.collider;
        _cachedLoginBtnCollider = LoginButton.collider;
        _cachedPlayAsGuestBtnCollider = PlayAsGuestButton.GetComponentInChildren<Collider>();
        
    }

    public override void Init(ViewManager viewManager)
    {
        base.Init(viewManager);

        // Saved so OnProfileLoaded can tell whether a Facebook login happened during this menu
        // session.
        _wasLoggedInAtLaunch = AppPersistentData.General.LoggedFacebook;
        if (GameFlowManager.Instance.NeedGameBoot)
        {
            OnNewVersionChanged(ServerCommandManager.Instance.AskServerNewVersion());
        }
        else
        {
            // No boot is needed, so all gates are marked passed at once and Update never starts
            // InitPlayerProfile.
            _newVersionChecked = _bundlesChecked = _playerProfileReady = true;
            _playerProfileInitializing = false;
        }
        UpdateUI();

        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.MainScreenUIEvent(Analytics.MainScreenUIEvent.Types.Enter));
    }

    protected override void OnShow()
    {
        AudioController.Play("sfx_car_motor_idle");
        AudioController.Play("sfx_car_bubble");
        AudioController.Play("sfx_car_motor_start");

        if (GameFlowManager.Instance.NeedGameBoot)
        {
            UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("1_loading"));
        }
    }

    void OnDisable()
    {
        // Unsubscribes every handler this view may have added; removing a handler that was never
        // added has no effect.
        ServerCommandManager.Instance.OnNewVersion -= OnNewVersionChanged;
        BundleManager.OnBundleManagerStatusChange -= OnBundleStatusChange;
        ServerCommandManager.Instance.OnLoginFacebook -= OnFacebookLogin;
        HomePlayerProfile.Instance.OnProfileLoaded -= OnProfileLoaded;
    }

    void Update()
    {
        // Starts the profile load once both earlier checks are done. The initializing flag stops
        // it from repeating while a load is running.
        if (!_playerProfileInitializing && !_playerProfileReady && _newVersionChecked && _bundlesChecked)
        {
            InitPlayerProfile();
        }

        if (NPC.GetCurrentAnimatorStateInfo(0).IsName("Exit"))
        {
            // Waits until the NPC has driven past x = 650 during Exit, so the map loads after the
            // car has left the screen.
            if (_npcTransform.localPosition.x > 650 && !_playClickedCoroutineStarted)
            {
                _playClickedCoroutineStarted = true;
                StartCoroutine("PlayClickedAnimation");
            }
        }

        _loginTransform.localScale = new Vector3(BtnXCurve.Evaluate(_timer), BtnYCurve.Evaluate(_timer), 1);
        float s = PlayButtonScale.Evaluate(_timer);
        _playTransform.localScale = new Vector3(s, s, 1);

        _timer += Time.deltaTime;
    }

    void OnNewVersionChanged(ServerCommandManager.NewVersionResult result)
    {
        // Unsubscribes first, because the last branch subscribes again and the handler must not be
        // attached twice.
        ServerCommandManager.Instance.OnNewVersion -= OnNewVersionChanged;

        if (result == ServerCommandManager.NewVersionResult.NoResponse ||
            result == ServerCommandManager.NewVersionResult.Ok)
        {
            OnNewVersionCheckDone();
        }
        else if (result == ServerCommandManager.NewVersionResult.Invalid)
        {
            NewVersion newVersionView = ViewManager.Instance.ShowView("NewVersion") as NewVersion;
            newVersionView.ForceUpdate();
        }
        else if (result == ServerCommandManager.NewVersionResult.Depreciated)
        {
            // A deprecated version is shown once. Closing the popup continues with
            // OnNewVersionCheckDone.
            if (!_popupUpdatedNewVersion)
            {
                View newVersionView = ViewManager.Instance.ShowView("NewVersion");
                newVersionView.OnClosed += OnNewVersionCheckDone;

                _popupUpdatedNewVersion = true;
            }
        }
        else
        {
            // Just reset callback, we're checking from timer
            ServerCommandManager.Instance.OnNewVersion += new ServerCommandManager.OnBasicNewVersionCallback(OnNewVersionChanged);
        }
    }

    void OnNewVersionCheckDone(View view = null)
    {
        _newVersionChecked = true;

        // Bundles that are not ready are handled through status events. A NeedDownloading state
        // that already exists would raise no new event, so it is passed to the handler directly.
        if (!IsBundleReady())
        {
            BundleManager.OnBundleManagerStatusChange += OnBundleStatusChange;

            if (BundleManager.GetStatus() == BundleManager.BundlesStatus.NeedDownloading)
            {
                OnBundleStatusChange(BundleManager.BundlesStatus.NeedDownloading, BundleManager.BundlesStatus.ValidatingDatabase);
            }
        }
        else
        {
            OnBundleCheckDone();
        }
    }

    /// <summary>
    /// A NeedDownloading status shows a blocking download view, and the check finishes when that
    /// view closes. Any other change finishes the check only once IsBundleReady is true.
    /// </summary>
    void OnBundleStatusChange(BundleManager.BundlesStatus newStatus, BundleManager.BundlesStatus newOld)
    {
        if (newStatus == BundleManager.BundlesStatus.NeedDownloading)
        {
            // This will block until the download is done.
            View downloadingView = ViewManager.Instance.ShowView("CDN_Downloading");
            downloadingView.OnClosed += OnBundleCheckDone;
        }
        else if (IsBundleReady())
        {
            OnBundleCheckDone();
        }
    }

    /// <summary>
    /// Takes an optional View, so it can serve both as a close callback and as a direct call.
    /// </summary>
    void OnBundleCheckDone(View view = null)
    {
        BundleManager.OnBundleManagerStatusChange -= OnBundleStatusChange;

        _bundlesChecked = true;
        UpdateUI();
    }

    void InitPlayerProfile()
    {
        _playerProfileInitializing = true;
        _playerProfileReady = false;
        
        // When the player is not logged in to Facebook, no login reply is expected. The profile
        // step is therefore called directly after GameBoot, instead of waiting on OnLoginFacebook.
        if (!AppPersistentData.General.LoggedFacebook)
        {
            ServerCommandManager.Instance.GameBoot();
            OnFacebookLogin(false);
        }
        else
        {
            ServerCommandManager.Instance.OnLoginFacebook += OnFacebookLogin;
            ServerCommandManager.Instance.GameBoot();
        }
    } 

    void OnFacebookLogin(bool loggedIn)
    {
        ServerCommandManager.Instance.OnLoginFacebook -= OnFacebookLogin;
        // Subscribes before starting either load, so the loaded callback cannot be missed.
        HomePlayerProfile.Instance.OnProfileLoaded += OnProfileLoaded;

        if (!AppPersistentData.General.LoggedFacebook)
        {
            HomePlayerProfile.Instance.LoadLocalUserProfile();
        }
        else if (!string.IsNullOrEmpty(FB.UserId))
        {
            HomePlayerProfile.Instance.LoadLocalUserProfile();
        }
        else
        {
            HomePlayerProfile.Instance.LoadLatestProfile();
        }
    }

    void OnProfileLoaded()
    {
        HomePlayerProfile.Instance.OnProfileLoaded -= OnProfileLoaded;

        // A schema conflict forces an update and returns early. The initializing flag stays set,
        // so Update does not try the load again.
        if (HomePlayerProfile.Instance.PendingLoadedProfileHasSchemaConflicts)
        {
            NewVersion newVersionView = ViewManager.Instance.ShowView("NewVersion") as NewVersion;
            newVersionView.ForceUpdate();
            return;
        }

        HomePlayerProfile.Instance.ActivatePendingLoadedProfile();
        HomeLocalNotificationManager.Instance.RecreateAllNotifications();
        _playerProfileReady = true;
        _playerProfileInitializing = false;
        UpdateUI();

        // A Facebook login made from this menu, not one that was already active at launch, goes
        // straight into play.
        if (!_wasLoggedInAtLaunch && AppPersistentData.General.LoggedFacebook)
        {
            Play();
        }
    }

    void UpdateUI()
    {
        // The login, guest and profile elements are always hidden here. The Play button shows only
        // when the game is ready and the player is not logged in to Facebook.
        bool ready = IsReadyToPlay();

        LoadingIcon.SetActive(!ready);
        LoginButton.gameObject.SetActive(false);
        PlayAsGuestButton.SetActive(false);
        PlayButton.SetActive(ready && !AppPersistentData.General.LoggedFacebook);
        ProfilePic.gameObject.SetActive(false);
        ProfileName.gameObject.SetActive(false);
    }

    void PlayAsGuestClick()
    {
        if (!IsReadyToPlay()) return;

        GameFlowManager.Instance.LoginFlowAnalyticEvent.LoggedAsGuest = true;

        Play();
    }

    void LogInClicked()
    {
        if (!IsReadyToPlay()) return;

        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.MainScreenUIEvent(Analytics.MainScreenUIEvent.Types.FBButton));

        // Marks the profile as loading, so Update does not start InitPlayerProfile while the
        // Facebook login runs and the loading icon shows.
        _playerProfileInitializing = true;
        _playerProfileReady = false;
        UpdateUI();

        ServerCommandManager.Instance.OnLoginFacebook += new ServerCommandManager.OnBasicCallback(OnFacebookLogin);
        ServerCommandManager.Instance.LoginAndSyncToFacebook();
    }

    void PlayClick()
    {
        if (!IsReadyToPlay()) return;

        GameFlowManager.Instance.LoginFlowAnalyticEvent.LoggedAsGuest = true;
        PlayButtonActivatedVFX.gameObject.SetActive(true);

        Play();
    }

    void Play()
    {
        GameFlowManager.Instance.StartGameSession();
        // Disables the button colliders so a second tap cannot start another session while the
        // exit animation plays.
        SetButtonsColliderEnabled(false);

        CarBubbleJets.SetActive(true);
        // Update watches for this animation state to start the transition coroutine.
        NPC.Play("Exit");

        AudioController.Play("sfx_car_motor_move");
        AudioController.Stop("sfx_car_motor_idle", 0.3f);
        AudioController.Stop("sfx_car_bubble", 0.7f);

        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.MainScreenUIEvent(Analytics.MainScreenUIEvent.Types.PlayButton));
        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("2_tap_play_button"));
    }

    IEnumerator PlayClickedAnimation()
    {
        yield return new WaitForSeconds(0.5f);

        bool loadedAnimation = false;
        // Waits for the loading screen's transition-in callback before the map view is shown
        // behind it.
        Loading.Instance.StartLoading(Loading.InTransition.Normal, 1f, () =>
                                      {
                                          loadedAnimation = true;
                                      });

        while (!loadedAnimation)
            yield return null;

        // Reset here so a later Play can start the transition again.
        _playClickedCoroutineStarted = false;
        _viewManager.ShowView("MapScreen");
        Loading.Instance.FinishLoading(Loading.OutTransition.Normal, 0.5f);
    }

    /// <summary>
    /// The press and release handlers show and hide a cover over the button while it is held down.
    /// </summary>
    void PlayAsGuestButtonOnDown()
    {
        PlayAsGuestButtonOnDownCover.SetActive(true);
    }

    void LoginButtonOnDown()
    {
        LoginButtonOnDownCover.SetActive(true);
    }

    void PlayAsGuestButtonOnUp()
    {
        PlayAsGuestButtonOnDownCover.SetActive(false);
    }

    void LoginButtonOnUp()
    {
        LoginButtonOnDownCover.SetActive(false);
    }

    /// <summary>
    /// Uses the colliders cached in Awake. The guest button's collider comes from a child object.
    /// </summary>
    void SetButtonsColliderEnabled(bool value)
    {
        _cachedLoginBtnCollider.enabled = value;
        _cachedPlayAsGuestBtnCollider.enabled = value;
        _cachedPlayBtnCollider.enabled = value;
    }

    void SpecialOffersClicked()
    {
    }

    protected override void OnLostFocus()
    {
        // Once this view loses focus, NeedGameBoot is cleared so a later Init skips the version
        // and bundle checks.
        GameFlowManager.Instance.NeedGameBoot = false;
    }
    
    public override void OnBack()
    {
		// Quitting needs confirmation. Only the confirm action is given a callback.
		ViewManager.Instance.ShowGenericPopup(
			SellariaLocalization.Instance.GetValue("QuitConfirmation_Title"),
			SellariaLocalization.Instance.GetValue("QuitConfirmation_Body"),
			()=>ExitCallBack(), null
			);
    }


	private void ExitCallBack()
	{
		string reportInfo = CocosPayIAP.getReportInfo();
		// For these three report values, the third-party library may handle the exit itself. All
		// other cases call Application.Quit.
		if (reportInfo.Equals("GB")||reportInfo.Equals("CT")
		    ||reportInfo.Equals("COCOSPAY"))
		{
			bool  FIsThirdPartyHandleBackpress = CocosPayIAP.isThirdPartyHandleBackpress();
			if (FIsThirdPartyHandleBackpress)
			{
				CocosPayIAP.exitGame();
			}
			else 
			{
				Application.Quit();	
			}
		}
		else
		{
			Application.Quit();
		}
	}


    /// <summary>
    /// Treats the four listed in-progress states as not ready. Every other status, including any
    /// that are not listed, counts as ready.
    /// </summary>
    bool IsBundleReady()
    {
        BundleManager.BundlesStatus s = BundleManager.GetStatus();

        if (s == BundleManager.BundlesStatus.Initing
            || s == BundleManager.BundlesStatus.ValidatingDatabase
            || s == BundleManager.BundlesStatus.NeedDownloading
            || s == BundleManager.BundlesStatus.FinishedDownloading)
            return false;

        return true;
    }

    bool IsReadyToPlay()
    {
        return _newVersionChecked && _bundlesChecked && _playerProfileReady;
    }
}
