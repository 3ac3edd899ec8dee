/*
 * Tests the player profile on its own. Each test starts a fresh app, builds the HomePlayerProfile
 * component by hand, changes coins, levels or the online provider, and checks the result after a
 * restart or after a conflict is settled. Restart keeps only what was written on the device, so
 * saving through SaveAllOnline and then restarting shows what was persisted. The online provider
 * is static and shared, so it is captured before each test and put back in Dispose together with
 * an engine reset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The rules the player profile and the app's saved data rest on: what the game changes is saved
// by its own save calls and read back from the device, and a conflict with the online copy is
// settled by the player's choice.
public class ProfileTests : IDisposable
{
    /// <summary>
    /// Field initializers run before the constructor body, so this captures the provider as it was
    /// before AppStart.Fresh and before any fake replaces it.
    /// </summary>
    readonly PlayerProfileProvider _onlineProvider = PlayerProfile.OnlineProvider;

    // Answers loads with a fixed online copy and keeps what is saved to it.
    class FakeOnline : PlayerProfileProvider
    {
        public int SchemaVersion = PlayerProfile.kSchemaVersion;
        public Dictionary<string, string> Blobs;
        public Dictionary<string, string> Saved;

        public override void Load(string profileId, LoadCallback callback)
        {
            // With Blobs left null, the load reports failure instead of handing back an empty
            // copy.
            callback(Blobs != null, SchemaVersion, Blobs);
        }

        public override void Save(string profileId, int schemaVersion, Dictionary<string, string> blobs, PlayerProfile.SaveCallback callback)
        {
            // Save keeps only the last blobs it was given, so a test can clear Saved and then see
            // whether a later call wrote anything.
            Saved = blobs;
            callback(true);
        }
    }

    public ProfileTests()
    {
        // xUnit creates a new instance for every test, so each test starts from its own fresh app.
        AppStart.Fresh();
    }

    public void Dispose()
    {
        PlayerProfile.OnlineProvider = _onlineProvider;
        EngineHost.Reset();
    }

    static HomePlayerProfile StartProfile()
    {
        // The tests ignore the returned component and reach the profile through
        // HomePlayerProfile's static members afterwards.
        return new GameObject("PlayerProfile").AddComponent<HomePlayerProfile>();
    }

    // Restarts the game's objects: only what was saved on the device survives.
    static HomePlayerProfile Restart()
    {
        AppStart.Restart();
        return StartProfile();
    }

    [Fact]
    public void CoinsAndLevelProgressSavedBySaveAllOnlineAreThereAfterARestart()
    {
        StartProfile();
        HomePlayerProfile.Player.AddVirtualCurrency(40);
        HomePlayerProfile.Progression.SetLevelIsCompleted("Level 3", true);
        HomePlayerProfile.Progression.SetLevelStarRating("Level 3", 2);
        HomePlayerProfile.Instance.SaveAllOnline();

        Restart();

        Assert.Equal(40, HomePlayerProfile.Player.VirtualCurrency);
        Assert.True(HomePlayerProfile.Progression.GetLevelIsCompleted("Level 3", true));
        Assert.False(HomePlayerProfile.Progression.GetLevelIsCompleted("Level 4", true));
        // Level 3 is the only level rated in a fresh profile, so the collected total is its 2
        // stars.
        Assert.Equal(2, HomePlayerProfile.Progression.CollectedStars);
        Assert.Equal(5, HomePlayerProfile.Player.Lives);
    }

    [Fact]
    public void FirstSignInOnTheDeviceTakesOverTheGuestProgress()
    {
        StartProfile();
        HomePlayerProfile.Player.AddVirtualCurrency(12);
        new GameObject("AppPersistentData").AddComponent<AppPersistentData>();
        // Pointing the latest profile at an id with no file on the device lets the guest's 12
        // coins move into the pending profile, which is activated under that id and then written
        // to the device.
        AppPersistentData.General.LatestProfile = "1234";

        bool loaded = false;
        HomePlayerProfile.Instance.OnProfileLoaded += () => loaded = true;
        HomePlayerProfile.Instance.LoadLatestProfile();
        Assert.True(loaded);
        Assert.True(HomePlayerProfile.Instance.LocalUserProfileTransferedToPendingLoadedProfile);
        HomePlayerProfile.Instance.ActivatePendingLoadedProfile();

        Assert.Equal("1234", HomePlayerProfile.Instance.CurrentProfile.Id);
        Assert.Equal(12, HomePlayerProfile.Player.VirtualCurrency);
        Assert.True(File.Exists(PlayerProfileLocalProvider.GetPath("1234")));
    }

    // Loads the guest profile, holding 25 coins on the device, against an online copy holding 100.
    static FakeOnline LoadAgainstOnlineCopy()
    {
        StartProfile();
        HomePlayerProfile.Player.AddVirtualCurrency(100);
        // The online copy is taken while the profile holds 100 coins. The tests expect it to still
        // read 100 after 75 are spent, which leaves 25 on the device.
        FakeOnline online = new FakeOnline { Blobs = HomePlayerProfile.Instance.CurrentProfile.GetBlobs() };
        PlayerProfile.OnlineProvider = online;
        HomePlayerProfile.Player.UseVirtualCurrency(75);
        HomePlayerProfile.Instance.SaveAllOnline();
        // This clears the write made by the save just above, so the tests can see whether a later
        // call writes online.
        online.Saved = null;

        // The device copy (25) is loaded against the fake's answer (100) and activated, so the
        // difference shows up as a conflict on the current profile.
        HomePlayerProfile.Instance.LoadLocalUserProfile();
        HomePlayerProfile.Instance.ActivatePendingLoadedProfile();
        return online;
    }

    [Fact]
    public void ChoosingTheOnlineCopyReplacesTheDeviceCopy()
    {
        LoadAgainstOnlineCopy();
        Assert.True(HomePlayerProfile.Instance.CurrentProfileHasConflicts);
        PlayerProfilePages.PagePlayer onlinePlayer = HomePlayerProfile.Instance.GetCurrentProfileOnlineCounterpart("Player") as PlayerProfilePages.PagePlayer;
        Assert.Equal(100, onlinePlayer.VirtualCurrency);

        HomePlayerProfile.Instance.ResolveConflicts(HomePlayerProfile.ConflictResolution.Online);

        Assert.False(HomePlayerProfile.Instance.CurrentProfileHasConflicts);
        Assert.Equal(100, HomePlayerProfile.Player.VirtualCurrency);
        Restart();
        Assert.Equal(100, HomePlayerProfile.Player.VirtualCurrency);
    }

    [Fact]
    public void ChoosingTheDeviceCopyWritesItOverTheOnlineOne()
    {
        FakeOnline online = LoadAgainstOnlineCopy();
        HomePlayerProfile.Instance.SaveAllOnline();
        // While the conflict is open, SaveAllOnline writes nothing to the online copy.
        Assert.Null(online.Saved);

        HomePlayerProfile.Instance.ResolveConflicts(HomePlayerProfile.ConflictResolution.Local);

        Assert.False(HomePlayerProfile.Instance.CurrentProfileHasConflicts);
        Assert.Equal(25, HomePlayerProfile.Player.VirtualCurrency);
        // Choosing Local sends the device's 25 coins to the online copy.
        Assert.Contains("\"c\":25", online.Saved["Player"]);
    }

    [Fact]
    public void OnlineCopyFromANewerSchemaIsASchemaConflict()
    {
        StartProfile();
        // The blobs match the device's, so the schema version, one above the game's own, is the
        // only difference.
        PlayerProfile.OnlineProvider = new FakeOnline { SchemaVersion = PlayerProfile.kSchemaVersion + 1, Blobs = HomePlayerProfile.Instance.CurrentProfile.GetBlobs() };

        HomePlayerProfile.Instance.LoadLocalUserProfile();

        // The load is never activated, so the flag is read on the pending profile.
        Assert.True(HomePlayerProfile.Instance.PendingLoadedProfileHasSchemaConflicts);
    }
}
