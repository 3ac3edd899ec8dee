/*
 * Creates, once per app run, the persistent singletons the game uses, then sets up audio, the
 * Swrve SDK listeners, analytics, A/B testing and Facebook before logging an app launch event.
 * Each block creates its object only if no instance exists yet, names it, and in most cases marks
 * it DontDestroyOnLoad so it outlives scene loads. Several blocks read singletons created earlier
 * in Init, so the order of the blocks matters. The initializer object itself is destroyed right
 * away.
 */
using CocosPay;
using UnityEngine;
using System;
using Facebook;
using Swrve;

public class GameInitializer : MonoBehaviour
{
  public Database Database;
  public GameFlowManager GameFlowManager;
  public HomePlayerProfile HomePlayerProfileWrapper;
  public LifeSystem LifeSystem;
  public AudioController AudioController;
  public SwrveService SwrveService;
  public SellariaLocalization Localization;
  public BannerManager BannerManager;
  public NotificationLocalManager NotificationLocalManager;
  public P4ChangelistNumber P4ChangelistNumberManager;
  public ProgressionGateManager ProgressionGateManager;
  public AvatarImageManager AvatarImageManager;
  public ServerCommandManager ServerCommand;
  public AchievementManager AchievementManager;
  public MusicPlayerController MusicPlayerController;
  public GCMPushNotification GCMNotification;
  public RemoteIOSNotificationManager RemoteIOSNotification;
  public GamePlatformServicesData GameData;
  public bool EnableFileLoggerOnStart = false;

  /// <summary>
  /// The flag is static, so it survives this object's destruction and scene reloads. Any later
  /// GameInitializer skips Init and only destroys itself.
  /// </summary>
  private static bool sHasInitialised = false;

  private void Awake()
  {
    if (!sHasInitialised)
    {
      sHasInitialised = true;
      Init();
    }

    // The object is also destroyed on the first run: the singletons made in Init are separate
    // objects, so nothing they hold is lost with this one.
    Destroy(gameObject);
  }

  private void Init()
  {
    Application.targetFrameRate = 30;

    if (PersistentDataMigrator.MigratePreWWRProfile())
    {
    }

    if (!AppPersistentData.Instance)
    {
      GameObject appPersistentDataGO = new GameObject("AppPersistentData");
      AppPersistentData data = appPersistentDataGO.AddComponent<AppPersistentData>();
      DontDestroyOnLoad(appPersistentDataGO);
    }

    if (!HomePlayerProfile.Instance)
    {
      HomePlayerProfile profileInstance = Instantiate(HomePlayerProfileWrapper) as HomePlayerProfile;
      profileInstance.name = "PlayerProfile";
      DontDestroyOnLoad(profileInstance.gameObject);
    }

    if (ServerCommandManager.Instance == null)
    {
      ServerCommandManager serverCommandInstance = Instantiate(ServerCommand) as ServerCommandManager;
      serverCommandInstance.name = "ServerCommandManager";
      DontDestroyOnLoad(serverCommandInstance.gameObject);
    }

    if (MusicPlayerController.Instance == null)
    {
      MusicPlayerController controllerInstance = Instantiate(MusicPlayerController) as MusicPlayerController;
      controllerInstance.name = "MusicPlayerController";
    }

    if (!SellariaImmersionModeForAndroid.Instance)
    {
      GameObject singletonGameObject = new GameObject("SellariaImmersionModeForAndroid");
      SellariaImmersionModeForAndroid singleton = singletonGameObject.AddComponent<SellariaImmersionModeForAndroid>();
      singleton.name = "SellariaImmersionModeForAndroid";
      DontDestroyOnLoad(singleton.gameObject);
    }

    // On low-end devices, quality drops to level index 0 before the remaining managers are
    // created.
    bool isLowEndDevice = DeviceInfo.IsLowEndDevice();

    if (isLowEndDevice)
    {
      QualitySettings.SetQualityLevel(0);
    }

    if (!Database.Instance)
    {
      Database dbInstance = Instantiate(Database) as Database;
      dbInstance.name = "Database";
      DontDestroyOnLoad(dbInstance.gameObject);
    }

    if (!GameFlowManager.Instance)
    {
      GameFlowManager gameFlowManagerInstance = Instantiate(this.GameFlowManager) as GameFlowManager;
      gameFlowManagerInstance.name = "GameFlowManager";
      DontDestroyOnLoad(gameFlowManagerInstance.gameObject);
    }

    BundleManager.InitInstance();
    
    if (!LifeSystem.Instance)
    {
      LifeSystem lifeSystemInstance = Instantiate(this.LifeSystem) as LifeSystem;
      lifeSystemInstance.name = "LifeSystem";
      DontDestroyOnLoad(lifeSystemInstance.gameObject);
    }

    // The audio singleton is checked through the generic UnitySingleton helper. The audio settings
    // below are applied only when this block creates the controller, which means only on the first
    // Init.
    if (!UnitySingleton<AudioController>.GetSingleton())
    {
      AudioController audioControllerInstance = Instantiate(this.AudioController) as AudioController;
      audioControllerInstance.name = "AudioController";
      DontDestroyOnLoad(audioControllerInstance.gameObject);

      // This depends on the MusicPlayerController created earlier in Init. If the player already
      // has their own music playing, the persisted MusicOn setting is switched off before it is
      // applied below.
      if ( MusicPlayerController.Instance.IsUserMusicPlaying() )
      {
        AppPersistentData.Settings.MusicOn = false;
      }

      string report_info = CocosPayIAP.getReportInfo();

      // Audio state has two sources. When the report info equals this exact string, the payment
      // SDK's sound status drives both music and sound effects, and sound is muted when that
      // status is false. Otherwise the persisted MusicOn and SoundOn settings are applied.
      if ( report_info.Equals( "GB" ) )
      {
				bool sound_status = CocosPayIAP.getSoundStatus();
        AudioController.EnableMusic( sound_status );
        AudioController.MuteSound( !sound_status );
			}
			else
			{
				AudioController.EnableMusic( AppPersistentData.Settings.MusicOn );
				AudioController.MuteSound( !AppPersistentData.Settings.SoundOn );
			}
    }

    if (!PurchasesManager.Instance)
    {
      GameObject purchasesManagerGO = new GameObject("PurchasesManager");
      PurchasesManager purchasesMgr = purchasesManagerGO.AddComponent<PurchasesManager>();
      DontDestroyOnLoad(purchasesManagerGO);
    }

    if (!SellariaLocalization.IsValid())
    {
      SellariaLocalization localizationInstance = Instantiate(Localization) as SellariaLocalization;
      DontDestroyOnLoad(localizationInstance.gameObject);
    }

    if (!SwrveService.Instance)
    {
      SwrvePlatformConfig config = ConfigPattern<SwrvePlatformConfig, UnitySwrvePlatformConfig>.Instance.Config;

      // This empties the push notification event list in the shared SDK config obtained through
      // ConfigPattern. The same accessor is read again below for the stats session interval.
      config.SdkConfig.PushNotificationEvents.Clear();

      SwrveInAppMessageController inAppMessagesController = new SwrveInAppMessageController();
      SwrvePushNotificationListener notificationListener = new SwrvePushNotificationListener();

      SwrveService swrveServiceInstance = Instantiate(SwrveService) as SwrveService;
      swrveServiceInstance.name = "SwrveService";
      // A single controller object serves as the global message listener, the custom button
      // listener and the message renderer's animator.
      swrveServiceInstance.SDK.GlobalMessageListener = inAppMessagesController;
      swrveServiceInstance.SDK.GlobalCustomButtonListener = inAppMessagesController;
      Swrve.Messaging.SwrveMessageRenderer.Animator = inAppMessagesController;
      swrveServiceInstance.SDK.PushNotificationListener = notificationListener;
      DontDestroyOnLoad(swrveServiceInstance.gameObject);
    }

    if (!GCMPushNotification.Instance)
    {
      GCMPushNotification gcmPushNotificationInstance = Instantiate(GCMNotification) as GCMPushNotification;
      gcmPushNotificationInstance.name = "GCMPushNotification";
      DontDestroyOnLoad(gcmPushNotificationInstance.gameObject);
    }

    if (!RemoteIOSNotificationManager.Instance)
    {
      RemoteIOSNotificationManager remoteIOSNotificationInstance = Instantiate(RemoteIOSNotification) as RemoteIOSNotificationManager;
      remoteIOSNotificationInstance.name = "RemoteIOSNotification";
      DontDestroyOnLoad(remoteIOSNotificationInstance.gameObject);
    }

    if (!StatsKeeper.Instance)
    {
      GameObject singletonGameObject = new GameObject("StatsKeeper");
      StatsKeeper singleton = singletonGameObject.AddComponent<StatsKeeper>();

      // The session interval is copied from the SDK config only when that config is valid.
      // Otherwise NewSessionInterval is left as the component sets it.
      if (ConfigPattern<SwrvePlatformConfig, UnitySwrvePlatformConfig>.Instance.IsValid())
      {
        singleton.NewSessionInterval = ConfigPattern<SwrvePlatformConfig, UnitySwrvePlatformConfig>.Instance.Config.SdkConfig.NewSessionInterval;
      }

      DontDestroyOnLoad(singletonGameObject);
    }

    if (!RewardFeedBackManager.Instance)
    {
      GameObject singletonGameObject = new GameObject("RewardFeedBackManager");
      RewardFeedBackManager singleton = singletonGameObject.AddComponent<RewardFeedBackManager>();
      DontDestroyOnLoad(singletonGameObject);
    }

    // Setup analytics - add our home adapter and register with swrve
    if (!UnityServiceManager.Instance.Services.Contains("AnalyticsService"))
    {
      // The service is created only if the service manager does not list it yet. The Swrve adapter
      // is registered only when the Swrve service exists; otherwise the analytics service gets no
      // Swrve adapter here.
      UnityService<AnalyticsService>.Instantiate();

      if (SwrveService.Instance != null)
      {
        HomeSwrveAnalyticsAdapter homeSwrveAnalyticsAdapter = new HomeSwrveAnalyticsAdapter(SwrveService.Instance.Analytics);
        UnityService<AnalyticsService>.Instance.RegisterAdapter(homeSwrveAnalyticsAdapter);
      }
    }

    // Setup AB Testing
    if (!ABTestingService.Instance)
    {
      GameObject singleton = new GameObject("ABTestingService");

      ABTestingService script = singleton.AddComponent<ABTestingService>();

      DontDestroyOnLoad(singleton);

      if (SwrveService.Instance != null)
      {
        // With Swrve available, the A/B service is bound to its SDK and seven data handlers are
        // registered. RefreshData is called only after all of them are in place.
        script.Init(SwrveService.Instance.SDK);
        script.RegisterDataHandler(new MainABTestingDataHandler());
        script.RegisterDataHandler(new WheelABTestingDataHandler());
        script.RegisterDataHandler(new StoreABTestingDataHandler());
        script.RegisterDataHandler(new RewardablesABTestingDataHandler());
        script.RegisterDataHandler(new MysteryBoxABTestingDataHandler());
        script.RegisterDataHandler(new VideoAdABTestingDataHandler());
        script.RegisterDataHandler(new SpecialOfferABTestingDataHandler());
        script.RefreshData();
      }
      else if (PurchasesManager.Instance != null)
      {
        // Without Swrve, IAP data is loaded directly. This relies on PurchasesManager having been
        // created earlier in Init.
        PurchasesManager.Instance.LoadIAPData();
      }
    }

    if (!BannerManager.Instance)
    {
      BannerManager bannerInstance = Instantiate(this.BannerManager) as BannerManager;
      bannerInstance.name = "BannerManager";
      DontDestroyOnLoad(bannerInstance.gameObject);
    }

    if (!NotificationLocalManager.Instance)
    {
      NotificationLocalManager notificationLocalInstance = Instantiate(this.NotificationLocalManager) as NotificationLocalManager;
      notificationLocalInstance.name = "LocalNotificationManager";
      DontDestroyOnLoad(notificationLocalInstance.gameObject);
    }

    if (!HomeLocalNotificationManager.Instance)
    {
      GameObject homeLocalInstance = new GameObject("HomeLocalNotificationManager");
      HomeLocalNotificationManager homeLocalInstanceComponent = homeLocalInstance.AddComponent<HomeLocalNotificationManager>();
      DontDestroyOnLoad(homeLocalInstance);
    }

    if (!ProgressionGateManager.Instance)
    {
      ProgressionGateManager progressionGateManagerInstance = Instantiate(this.ProgressionGateManager) as ProgressionGateManager;
      progressionGateManagerInstance.name = "ProgressionGateManager";
      DontDestroyOnLoad(progressionGateManagerInstance.gameObject);
    }

    if (!AvatarImageManager.Instance)
    {
      AvatarImageManager avatarManager = Instantiate(AvatarImageManager) as AvatarImageManager;
      avatarManager.name = "AvatarImageManager";
      DontDestroyOnLoad(avatarManager.gameObject);
    }

    if (!AchievementManager.Instance)
    {
      AchievementManager achievementManagerInstance = Instantiate(AchievementManager) as AchievementManager;
      achievementManagerInstance.name = "AchievementManager";
      DontDestroyOnLoad(achievementManagerInstance.gameObject);
    }

    if (!FB.IsInitialized)
    {
      // The Facebook SDK is initialized only when it is not already. The completion callback takes
      // no action.
      FB.Init(FBInitCallback);
    }

    GamePlatformServicesManager.Instance.SetGamePlatformServicesData(GameData);

    bool isFileWriterEnable = false;
    if (isFileWriterEnable && DebugMenu.Instance == null)
    {
      GameObject fileLogger = new GameObject("FileLogger");
      FileLogger fileLoggerInstance = fileLogger.AddComponent<FileLogger>();
      fileLoggerInstance.enabled = EnableFileLoggerOnStart;
      DontDestroyOnLoad(fileLogger);
    }

    // This runs once per app run, because Init does, and it uses the analytics service set up
    // above.
    UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.AppLaunch());
  }

  private void FBInitCallback()
  {

  }
}
