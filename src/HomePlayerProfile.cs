using System.Collections.Generic;
using PlayerProfilePages;
using UnityEngine;

/// <summary>
/// The player's profile (a PlayerProfile of HomePlayerProfilePages) and its loading, saving and
/// conflict handling. GameInitializer instantiates it from a prefab; it starts on the device's own
/// (guest) profile so that the pages can be read before the login flow loads the real one.
/// Changed pages are saved locally every frame and online by SaveAllOnline. A profile loaded
/// through LoadLocalUserProfile or LoadLatestProfile waits in PendingLoadedProfile until
/// ActivatePendingLoadedProfile; when its online copy differs from the local one the player
/// chooses through ResolveConflicts, and an online copy written by a newer build is a schema
/// conflict (the game must be updated).
/// </summary>
public class HomePlayerProfile : MonoBehaviour
{
    public enum ConflictResolution
    {
        Undecided,
        Local,
        Online
    }

    public delegate void OnProfileLoadedCallback();

    public const string kLocalUserProfileId = "Local";

    public static HomePlayerProfile Instance;

    public int DefaultMaxLives = 5;
    public int ExtendedMaxLives = 8;
    public int StartingCoins = 0;
    public int MaxConsecutiveDays = 7;

    public event OnProfileLoadedCallback OnProfileLoaded;

    PlayerProfile _currentOnlineCounterpart;
    PlayerProfile _pendingOnlineCounterpart;
    int _onlineRequests;

    public PlayerProfile CurrentProfile { get; private set; }
    public bool CurrentProfileHasConflicts { get; private set; }
    public bool CurrentProfileHasSchemaConflicts { get; private set; }

    public PlayerProfile PendingLoadedProfile { get; private set; }
    public bool PendingLoadedProfileHasConflicts { get; private set; }
    public bool PendingLoadedProfileHasSchemaConflicts { get; private set; }

    /// <summary>True when the pending profile is new on this device and took over the guest profile's progress.</summary>
    public bool LocalUserProfileTransferedToPendingLoadedProfile { get; private set; }

    public bool IsProfileOnlineSyncing
    {
        get { return _onlineRequests > 0; }
    }

    #region PAGES
    static T Page<T>(string name) where T : PlayerProfilePage
    {
        return Instance.CurrentProfile.GetPage<T>(name);
    }

    public static PagePlayer Player { get { return Page<PagePlayer>("Player"); } }
    public static PageProgression Progression { get { return Page<PageProgression>("Progression"); } }
    public static PageStats Stats { get { return Page<PageStats>("Stats"); } }
    public static PageAchievements Achievements { get { return Page<PageAchievements>("Achievements"); } }
    public static PageBoovMoves BoovMoves { get { return Page<PageBoovMoves>("BoovMoves"); } }
    public static PageBoosters Boosters { get { return Page<PageBoosters>("Boosters"); } }
    public static PageCharacters Characters { get { return Page<PageCharacters>("Characters"); } }
    public static PagePowerup Powerup { get { return Page<PagePowerup>("Powerup"); } }
    public static PageLifeGifting LifeGifting { get { return Page<PageLifeGifting>("LifeGifting"); } }
    public static PageMysteryBox MysteryBox { get { return Page<PageMysteryBox>("MysteryBox"); } }
    public static PageGame Game { get { return Page<PageGame>("Game"); } }
    public static PageMessages Messages { get { return Page<PageMessages>("Messages"); } }
    public static PageWheelOfSmek WheelOfSmek { get { return Page<PageWheelOfSmek>("WheelOfSmek"); } }
    public static PageVideoAd VideoAd { get { return Page<PageVideoAd>("VideoAd"); } }
    public static PageSocialMap SocialMap { get { return Page<PageSocialMap>("SocialMap"); } }
    public static PageRateThisApp RateThisApp { get { return Page<PageRateThisApp>("RateThisApp"); } }
    public static PageRewards Rewards { get { return Page<PageRewards>("Rewards"); } }
    public static PageSaveInfo SaveInfo { get { return Page<PageSaveInfo>("SaveInfo"); } }

    static PlayerProfile AddPages(PlayerProfile profile)
    {
        profile.AddPage<PagePlayer>("Player");
        profile.AddPage<PageProgression>("Progression");
        profile.AddPage<PageStats>("Stats");
        profile.AddPage<PageAchievements>("Achievements");
        profile.AddPage<PageBoovMoves>("BoovMoves");
        profile.AddPage<PageBoosters>("Boosters");
        profile.AddPage<PageCharacters>("Characters");
        profile.AddPage<PagePowerup>("Powerup");
        profile.AddPage<PageLifeGifting>("LifeGifting");
        profile.AddPage<PageMysteryBox>("MysteryBox");
        profile.AddPage<PageGame>("Game");
        profile.AddPage<PageMessages>("Messages");
        profile.AddPage<PageWheelOfSmek>("WheelOfSmek");
        profile.AddPage<PageVideoAd>("VideoAd");
        profile.AddPage<PageSocialMap>("SocialMap");
        profile.AddPage<PageRateThisApp>("RateThisApp");
        profile.AddPage<PageRewards>("Rewards");
        profile.AddPage<PageSaveInfo>("SaveInfo");
        profile.AddPage<PageDailyRewards>("DailyRewards");
        profile.AddPage<PageFriends>("Friends");
        return profile;
    }
    #endregion

    void Awake()
    {
        Instance = this;
        CurrentProfile = AddPages(new PlayerProfile(kLocalUserProfileId));
    }

    /// <summary>
    /// Pages changed since their last local save are written every frame, unless the profile was
    /// written by a newer build: its file stays as it was.
    /// </summary>
    void Update()
    {
        SaveLocal(CurrentProfile);
    }

    static void SaveLocal(PlayerProfile profile)
    {
        List<PlayerProfilePage> outdated = profile.Pages.FindAll(page => page.IsOutdated(PlayerProfile.ProviderTypes.Local));
        if (outdated.Count > 0 && profile.SchemaVersion <= PlayerProfile.kSchemaVersion)
        {
            profile.SavePages(outdated, PlayerProfile.ProviderTypes.Local, null);
        }
    }

    #region LOADING
    /// <summary>
    /// Loads the profile of the user signed in to Facebook, or the guest profile.
    /// </summary>
    public void LoadLocalUserProfile()
    {
        string userId = FacebookUserId();
        LoadProfile(string.IsNullOrEmpty(userId) ? kLocalUserProfileId : userId);
    }

    /// <summary>
    /// Loads the profile used last on this device.
    /// </summary>
    public void LoadLatestProfile()
    {
        string latest = AppPersistentData.Instance ? AppPersistentData.General.LatestProfile : null;
        if (string.IsNullOrEmpty(latest))
        {
            LoadLocalUserProfile();
        }
        else
        {
            LoadProfile(latest);
        }
    }

    static string FacebookUserId()
    {
        return FB.IsLoggedIn && AppPersistentData.Instance && AppPersistentData.General.LoggedFacebook ? FB.UserId : null;
    }

    /// <summary>
    /// Reads the profile from the device, then asks the server for its online copy; OnProfileLoaded
    /// is raised once the server has answered (at once when it cannot be reached).
    /// </summary>
    void LoadProfile(string profileId)
    {
        SaveLocal(CurrentProfile);
        PlayerProfile profile = new PlayerProfile(profileId);
        bool transfered = false;
        if (!profile.ExistsLocally && profileId != kLocalUserProfileId)
        {
            // First time this user plays on this device: the guest's progress becomes theirs.
            PlayerProfile guest = CurrentProfile.Id == kLocalUserProfileId ? CurrentProfile : AddPages(new PlayerProfile(kLocalUserProfileId));
            profile = new PlayerProfile(profileId, guest.SchemaVersion, guest.GetBlobs(), PlayerProfile.ProviderTypes.Local);
            transfered = true;
        }
        AddPages(profile);
        if (transfered)
        {
            profile.Pages.ForEach(page => page.Unsync());
        }

        PendingLoadedProfile = profile;
        PendingLoadedProfileHasConflicts = false;
        PendingLoadedProfileHasSchemaConflicts = profile.SchemaVersion > PlayerProfile.kSchemaVersion;
        LocalUserProfileTransferedToPendingLoadedProfile = transfered;
        _pendingOnlineCounterpart = null;

        _onlineRequests++;
        PlayerProfile.OnlineProvider.Load(profileId, delegate(bool success, int schemaVersion, Dictionary<string, string> blobs)
        {
            _onlineRequests--;
            if (PendingLoadedProfile != profile)
            {
                return;
            }

            if (success && blobs != null && blobs.Count > 0)
            {
                OnOnlineProfileLoaded(profile, AddPages(new PlayerProfile(profileId, schemaVersion, blobs, PlayerProfile.ProviderTypes.Online)));
            }

            if (OnProfileLoaded != null)
            {
                OnProfileLoaded();
            }
        });
    }

    void OnOnlineProfileLoaded(PlayerProfile local, PlayerProfile online)
    {
        if (online.SchemaVersion > PlayerProfile.kSchemaVersion)
        {
            PendingLoadedProfileHasSchemaConflicts = true;
            return;
        }

        if (!local.ExistsLocally && !LocalUserProfileTransferedToPendingLoadedProfile)
        {
            // Nothing on this device yet: the online copy is the profile.
            PendingLoadedProfile = online;
            return;
        }

        if (LocalUserProfileTransferedToPendingLoadedProfile)
        {
            // The user already has progress online, so the guest's progress is not taken over.
            PendingLoadedProfile = online;
            LocalUserProfileTransferedToPendingLoadedProfile = false;
            return;
        }

        _pendingOnlineCounterpart = online;
        PendingLoadedProfileHasConflicts = Differ(local, online);
    }

    /// <summary>
    /// Two copies conflict when any page but the save time differs.
    /// </summary>
    static bool Differ(PlayerProfile local, PlayerProfile online)
    {
        Dictionary<string, string> localBlobs = local.GetBlobs();
        Dictionary<string, string> onlineBlobs = online.GetBlobs();
        foreach (KeyValuePair<string, string> entry in localBlobs)
        {
            if (entry.Key != "SaveInfo" && onlineBlobs[entry.Key] != entry.Value)
            {
                return true;
            }
        }
        return false;
    }

    public void ActivatePendingLoadedProfile()
    {
        if (PendingLoadedProfile == null)
        {
            return;
        }

        CurrentProfile = PendingLoadedProfile;
        CurrentProfileHasConflicts = PendingLoadedProfileHasConflicts;
        CurrentProfileHasSchemaConflicts = PendingLoadedProfileHasSchemaConflicts;
        _currentOnlineCounterpart = _pendingOnlineCounterpart;

        PendingLoadedProfile = null;
        _pendingOnlineCounterpart = null;
        PendingLoadedProfileHasConflicts = false;
        PendingLoadedProfileHasSchemaConflicts = false;

        if (AppPersistentData.Instance)
        {
            AppPersistentData.General.LatestProfile = CurrentProfile.Id;
        }
        Stats.StartSession();
        SaveLocal(CurrentProfile);
    }
    #endregion

    #region SAVING
    /// <summary>
    /// Saves the pages changed since their last online save (every page when onlyOutdated is
    /// false) locally and to the server. Nothing goes online while the profile has a conflict.
    /// </summary>
    public void SaveAllOnline(bool onlyOutdated = true)
    {
        SaveInfo.LastSave = System.DateTime.UtcNow;
        SaveLocal(CurrentProfile);

        if (CurrentProfileHasConflicts || CurrentProfileHasSchemaConflicts)
        {
            return;
        }

        List<PlayerProfilePage> pages = onlyOutdated ? CurrentProfile.Pages.FindAll(page => page.IsOutdated(PlayerProfile.ProviderTypes.Online)) : CurrentProfile.Pages;
        if (pages.Count == 0)
        {
            return;
        }

        _onlineRequests++;
        CurrentProfile.SavePages(pages, PlayerProfile.ProviderTypes.Online, delegate(bool success)
        {
            _onlineRequests--;
            if (!success)
            {
                Debug.Log("Profile " + CurrentProfile.Id + " could not be saved online; it stays saved on the device.");
            }
        });
    }

    /// <summary>
    /// The page of the current profile's online copy, or null when there is no conflicting copy.
    /// </summary>
    public PlayerProfilePage GetCurrentProfileOnlineCounterpart(string pageName)
    {
        return _currentOnlineCounterpart != null ? _currentOnlineCounterpart.GetPage(pageName) : null;
    }

    /// <summary>
    /// Local keeps the device's copy and writes it over the online one; Online replaces the
    /// device's pages with the online copy.
    /// </summary>
    public void ResolveConflicts(ConflictResolution resolution)
    {
        if (resolution == ConflictResolution.Undecided || !CurrentProfileHasConflicts)
        {
            return;
        }

        if (resolution == ConflictResolution.Online)
        {
            for (int i = 0; i < CurrentProfile.Pages.Count; ++i)
            {
                PlayerProfilePage page = CurrentProfile.Pages[i];
                PlayerProfilePage online = _currentOnlineCounterpart.GetPage(page.Name);
                online.Serialize();
                page.Blob = online.Blob;
                page.Deserialize();
                page.Unsync();
                page.MarkSynced(PlayerProfile.ProviderTypes.Online);
            }
        }

        CurrentProfileHasConflicts = false;
        _currentOnlineCounterpart = null;

        if (resolution == ConflictResolution.Local)
        {
            SaveAllOnline(false);
        }
        else
        {
            SaveLocal(CurrentProfile);
        }
    }

    /// <summary>
    /// Debug: puts every page of the current profile back to its defaults.
    /// </summary>
    public void ClearAll()
    {
        for (int i = 0; i < CurrentProfile.Pages.Count; ++i)
        {
            PlayerProfilePage page = CurrentProfile.Pages[i];
            page.Blob = string.Empty;
            page.Deserialize();
            page.Unsync();
        }
        SaveLocal(CurrentProfile);
    }
    #endregion
}
