using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The main menu, the account and version checks, the map, the level and character choice and
// the corner menu, from the start through the player's clicks.
public class MenuJobTests : IDisposable
{
	readonly List<string> _log = new List<string>();
	readonly string _bundleServer = Environment.GetEnvironmentVariable("BUNDLE_SERVER_PATH");

	public void Dispose()
	{
		FB.TestReset();
		Environment.SetEnvironmentVariable("BUNDLE_SERVER_PATH", _bundleServer);
	}

	// Starts the app on a new device and waits until the main menu's boot checks let the player play;
	// from then on the log is kept.
	void ToReadyMainMenu()
	{
		AppStart.ToMainMenu();
		Assert.True(AppStart.RunUntil(() => Program.Find("MainMenu/PlayButton") != null, 5f));
		Application.RegisterLogCallback((text, stack, type) => _log.Add(type == LogType.Exception ? "Exception: " + text : text));
	}

	// A player who finished level 1 with two stars presses Play.
	void ToMap()
	{
		ToReadyMainMenu();
		HomePlayerProfile.Progression.FirstTimeEver = false;
		HomePlayerProfile.Progression.SetLevelIsCompleted("Level 1", true);
		HomePlayerProfile.Progression.SetLevelStarRating("Level 1", 2);
		Program.Click("MainMenu/PlayButton");
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "MapScreen", 5f));
		Scenes.Run(1f);
	}

	void Click(string path, float seconds = 1f)
	{
		Assert.NotNull(Program.Find(path));
		Program.Click(path);
		Scenes.Run(seconds);
	}

	void AssertNoException()
	{
		Assert.DoesNotContain(_log, line => line.StartsWith("Exception"));
	}

	// The helper is made once at start and outlives the scene loads; the app coming back to the front
	// (resumed or focused) re-applies the mode through the Android player, going away does not.
	[Fact]
	public void ImmersiveModeIsKeptAcrossScenesAndReappliedOnResume()
	{
		ToMap();
		SellariaImmersionModeForAndroid helper = SellariaImmersionModeForAndroid.Instance;
		Click("MapScreen/Level2");
		Click("SelectCharacterPopup/PlayButton", 3f);
		_log.Clear();
		Func<int> reapplied = () => _log.FindAll(line => line == "AndroidJavaClass: com.unity3d.player.UnityPlayer").Count;
		EngineHost.SendToAll("OnApplicationPause", true);
		EngineHost.SendToAll("OnApplicationFocus", false);
		Assert.Equal(0, reapplied());
		EngineHost.SendToAll("OnApplicationPause", false);
		EngineHost.SendToAll("OnApplicationFocus", true);

		Assert.Equal("Main", Application.loadedLevelName);
		Assert.True(helper != null && helper == SellariaImmersionModeForAndroid.Instance);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<SellariaImmersionModeForAndroid>());
		Assert.Equal(2, reapplied());
		AssertNoException();
	}

	// Once the version, bundle and profile checks are done, Play starts the session and opens the map.
	[Fact]
	public void PlayOnTheMainMenuStartsTheSessionAndOpensTheMap()
	{
		ToReadyMainMenu();
		Assert.False(GameFlowManager.Instance.IsGameSessionStarted);

		Click("MainMenu/PlayButton");

		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "MapScreen", 5f));
		Assert.True(GameFlowManager.Instance.IsGameSessionStarted);
		Assert.Equal(HomePlayerProfile.kLocalUserProfileId, AppPersistentData.General.LatestProfile);
		Assert.Contains(SwrveService.Instance.SDK.QueuedEvents, e => e.Contains("\"gameplay.tutorial.3_entering_map\""));
		AssertNoException();
	}

	// Back on the main menu asks first; Cancel keeps the game, OK quits it.
	[Fact]
	public void BackOnTheMainMenuAsksAndQuitsOnlyOnOk()
	{
		ToReadyMainMenu();
		EngineHost.PressKey(KeyCode.Escape);
		Scenes.Run(1f);
		Click("GenericPopup/CancelButton");
		Assert.False(EngineHost.QuitRequested);
		Assert.Equal("MainMenu", AppStart.CurrentViewName());

		EngineHost.PressKey(KeyCode.Escape);
		Scenes.Run(1f);
		Click("GenericPopup/OkButton");

		Assert.True(EngineHost.QuitRequested);
		AssertNoException();
	}

	// Signing in from the settings makes the guest's progress the Facebook user's profile;
	// signing out goes back to the guest profile and the main menu; signing in again goes back to it.
	[Fact]
	public void SigningInFromTheSettingsSwitchesToTheFacebookProfileAndSigningOutBack()
	{
		ToMap();
		HomePlayerProfile.Player.AddVirtualCurrency(30);
		Click("NavigationMenu/MenuButton");
		Click("NavigationMenu/SettingsButton");
		FB.TestLogIn("1001", "token");

		Click("Settings/LogInButton");

		Assert.True(AppPersistentData.General.LoggedFacebook);
		Assert.Equal("1001", HomePlayerProfile.Instance.CurrentProfile.Id);
		Assert.Equal(30, HomePlayerProfile.Player.VirtualCurrency);
		Assert.Equal("Settings", AppStart.CurrentViewName());

		Click("Settings/LogOutButton");

		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "MainMenu", 5f));
		Assert.False(AppPersistentData.General.LoggedFacebook);
		Assert.Equal(HomePlayerProfile.kLocalUserProfileId, HomePlayerProfile.Instance.CurrentProfile.Id);

		// Signing in again finds the user's profile on the device and reloads the map with it.
		HomePlayerProfile.Player.UseVirtualCurrency(30);
		Click("MainMenu/PlayButton", 3f);
		Click("NavigationMenu/MenuButton");
		Click("NavigationMenu/SettingsButton");
		Click("Settings/LogInButton", 3f);

		Assert.Equal("MapScreen", AppStart.CurrentViewName());
		Assert.Equal("1001", HomePlayerProfile.Instance.CurrentProfile.Id);
		Assert.Equal(30, HomePlayerProfile.Player.VirtualCurrency);
		AssertNoException();
	}

	// A cancelled login, or none at all without a network, closes the popup and keeps the guest.
	[Theory]
	[InlineData(NetworkReachability.ReachableViaLocalAreaNetwork)]
	[InlineData(NetworkReachability.NotReachable)]
	public void ALoginThatDoesNotSignInKeepsTheGuestProfile(NetworkReachability network)
	{
		ToMap();
		Click("NavigationMenu/MenuButton");
		Click("NavigationMenu/SettingsButton");
		EngineHost.SetInternetReachability(network);

		Click("Settings/LogInButton");

		Assert.Equal("Settings", AppStart.CurrentViewName());
		Assert.False(AppPersistentData.General.LoggedFacebook);
		Assert.Equal(HomePlayerProfile.kLocalUserProfileId, HomePlayerProfile.Instance.CurrentProfile.Id);
		AssertNoException();
	}

	// The game server's copy of the profile: what it was given at start, then what is saved to it.
	class OnlineCopy : PlayerProfileProvider
	{
		public int SchemaVersion = PlayerProfile.kSchemaVersion;
		public Dictionary<string, string> Blobs;

		public override void Load(string profileId, LoadCallback callback)
		{
			callback(true, SchemaVersion, Blobs);
		}

		public override void Save(string profileId, int schemaVersion, Dictionary<string, string> blobs, PlayerProfile.SaveCallback callback)
		{
			Blobs = blobs;
			callback(true);
		}
	}

	// When the device's profile (25 coins) and the server's (100 coins) differ, the map first
	// asks which to keep; the choice is the profile the player goes on with.
	[Theory]
	[InlineData("Local", 25)]
	[InlineData("Online", 100)]
	public void TheMapAsksWhichOfTwoDifferingProfilesToKeep(string choice, int coins)
	{
		ToReadyMainMenu();
		HomePlayerProfile.Progression.FirstTimeEver = false;
		HomePlayerProfile.Player.AddVirtualCurrency(100);
		OnlineCopy online = new OnlineCopy { Blobs = HomePlayerProfile.Instance.CurrentProfile.GetBlobs() };
		HomePlayerProfile.Player.UseVirtualCurrency(75);
		Scenes.Run(0.1f);
		AppStart.Restart();
		PlayerProfile.OnlineProvider = online;
		Scenes.Start();
		Assert.True(AppStart.RunUntil(() => Program.Find("MainMenu/PlayButton") != null, 10f));
		Click("MainMenu/PlayButton", 3f);
		Assert.Equal("PlayerProfileConflictPopup", AppStart.CurrentViewName());

		Click("PlayerProfileConflictPopup/" + choice + "/Button", 3f);

		Assert.Equal("MapScreen", AppStart.CurrentViewName());
		Assert.False(HomePlayerProfile.Instance.CurrentProfileHasConflicts);
		Assert.Equal(coins, HomePlayerProfile.Player.VirtualCurrency);
		Assert.Contains("\"c\":" + coins, online.Blobs["Player"]);
	}

	static OnlineCopy NewerOnlineCopy()
	{
		return new OnlineCopy { SchemaVersion = PlayerProfile.kSchemaVersion + 1, Blobs = new Dictionary<string, string> { { "Player", "{}" } } };
	}

	// A guest profile saved on the device by a newer version of the game is neither loaded nor
	// written over; the update is forced: no Play, no close button, Next opens the download page and
	// Back quits.
	[Fact]
	public void AProfileFromANewerVersionForcesTheUpdate()
	{
		AppStart.Fresh();
		string file = PlayerProfileLocalProvider.GetPath(HomePlayerProfile.kLocalUserProfileId);
		Directory.CreateDirectory(AppStart.DataFolder);
		string saved = "{\"v\":" + (PlayerProfile.kSchemaVersion + 1) + ",\"p\":{\"Player\":\"{\\\"c\\\":7}\"}}";
		File.WriteAllText(file, saved);
		Scenes.Start();
		Application.RegisterLogCallback((text, stack, type) => _log.Add(text));

		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "NewVersion", 10f));
		Click("NewVersion/NextButton");

		Assert.Contains("Application.OpenURL: " + BundleVersion.DownloadLink, _log);
		Assert.Null(Program.Find("NewVersion/CloseButton"));
		Assert.Null(Program.Find("MainMenu/PlayButton"));
		EngineHost.PressKey(KeyCode.Escape);
		Scenes.Run(0.5f);
		Assert.True(EngineHost.QuitRequested);
		Assert.Equal(saved, File.ReadAllText(file));
	}

	// Once level 3 is done, the map's end cloud offers more levels, and the next start downloads
	// the bundle that brings level 4 (from the BUNDLE_SERVER_PATH folder) while the main menu shows the
	// download; then the map shows level 4.
	[Fact]
	public void TheNextBundleDownloadsBeforePlayAndOpensItsLevelOnTheMap()
	{
		ToReadyMainMenu();
		HomePlayerProfile.Progression.FirstTimeEver = false;
		for (int level = 1; level <= 3; level++)
			HomePlayerProfile.Progression.SetLevelIsCompleted("Level " + level, true);
		Click("MainMenu/PlayButton", 3f);
		Assert.Null(Program.Find("MapScreen/Level4"));
		Click("MapScreen/EndCloud/DownloadLevel");
		Assert.Equal("CDN_MoreLevel", AppStart.CurrentViewName());
		string server = Path.Combine(AppStart.DataFolder, "server");
		Directory.CreateDirectory(server);
		File.WriteAllText(Path.Combine(server, "Dictionary.json"), "wheelofsmek|30\n-\nWheelOfSmekTextures|0\n-\n");
		File.WriteAllText(Path.Combine(server, "wheelofsmek.unity3d"), "{\"WheelOfSmekTextures\": \"wheel.png\"}");
		Environment.SetEnvironmentVariable("BUNDLE_SERVER_PATH", new Uri(server).AbsoluteUri);

		AppStart.Restart();
		Scenes.Start();

		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "CDN_Downloading", 5f));
		Assert.Null(Program.Find("MainMenu/PlayButton"));
		Assert.True(AppStart.RunUntil(() => Program.Find("MainMenu/PlayButton") != null, 5f));
		Assert.True(BundleManager.IsMasterBundleDownloaded("WheelOfSmek"));
		Click("MainMenu/PlayButton", 3f);
		Assert.True(Program.Find("MapScreen/Level4").GetComponent<BoxCollider>().enabled);
		AssertNoException();
	}

	// A first sign-in takes the guest's progress along even when the user's online profile is
	// from a newer version; the map's conflict button then forces the update.
	[Fact]
	public void SigningInToAProfileFromANewerVersionLeavesOnlyTheUpdateOnTheMap()
	{
		ToMap();
		PlayerProfile.OnlineProvider = NewerOnlineCopy();
		Click("NavigationMenu/MenuButton");
		Click("NavigationMenu/SettingsButton");
		FB.TestLogIn("1001", "token");
		Click("Settings/LogInButton");
		Click("Settings/CloseButton");
		Assert.True(HomePlayerProfile.Instance.CurrentProfileHasSchemaConflicts);

		Click("SpecialButtons/ProfileConflictButton");

		Assert.Equal("NewVersion", AppStart.CurrentViewName());
		Assert.Null(Program.Find("NewVersion/CloseButton"));
		AssertNoException();
	}

	// The map shows what the player has done, opens the next level, keeps the later ones locked
	// and puts the player's icon on the next level.
	[Fact]
	public void TheMapShowsTheProgressAndPutsThePlayerOnTheNextLevel()
	{
		ToMap();

		LevelMapElement level1 = Program.Find("MapScreen/Level1").GetComponent<LevelMapElement>();
		LevelMapElement level2 = Program.Find("MapScreen/Level2").GetComponent<LevelMapElement>();
		LevelMapElement level3 = Program.Find("MapScreen/Level3").GetComponent<LevelMapElement>();
		Assert.True(level1.StarRatingObject.gameObject.activeSelf);
		Assert.Equal(2, level1.StarRatingObject.StarRating);
		Assert.False(level2.StarRatingObject.gameObject.activeSelf);
		Assert.True(level2.GetComponent<BoxCollider>().enabled);
		Assert.False(level3.GetComponent<BoxCollider>().enabled);
		Assert.Equal(level2.PlayerIconLocation.transform.position.x, Program.Find("MapScreen/PlayerIcon").transform.position.x, 3);
		AssertNoException();
	}

	// A new player's first map reveals level 1 and goes straight into it.
	[Fact]
	public void ANewPlayersFirstMapGoesStraightIntoLevelOne()
	{
		ToReadyMainMenu();
		Click("MainMenu/PlayButton");

		Assert.True(AppStart.RunUntil(() => GameFlowManager.Instance.CurrentState == GameFlowManager.GameFlowStates.InLevel, 10f));
		Assert.Equal("1", GameFlowManager.Instance.SelectedLevel.LevelNumber);
		Assert.False(HomePlayerProfile.Progression.FirstTimeEver);
		AssertNoException();
	}

	// A level on the map, then a character, then Play enters the level.
	[Fact]
	public void PickingALevelAndACharacterEntersTheLevel()
	{
		ToMap();
		Click("MapScreen/Level2");
		Assert.Equal("SelectCharacterPopup", AppStart.CurrentViewName());

		Click("SelectCharacterPopup/PlayButton");

		Assert.True(AppStart.RunUntil(() => GameFlowManager.Instance.CurrentState == GameFlowManager.GameFlowStates.InLevel, 5f));
		Assert.Equal("Main", Application.loadedLevelName);
		Assert.Equal("2", GameFlowManager.Instance.SelectedLevel.LevelNumber);
		Assert.Equal("Oh", GameFlowManager.Instance.SelectedCharacter);
		AssertNoException();
	}

	// What keeps Play from entering the level: a locked character, no lives left, Smek without
	// its bundle.
	[Theory]
	[InlineData("Tip", 5, "SelectCharacterPopup")]
	[InlineData("Oh", 0, "BuyLivesMenu")]
	[InlineData("Smek", 5, "CDN_MoreLevel")]
	public void PlayIsStoppedByALockedCharacterNoLivesOrAMissingBundle(string character, int lives, string viewShown)
	{
		ToMap();
		HomePlayerProfile.Characters.SetCharacterUnlocked("Smek", true);
		HomePlayerProfile.Player.RemoveLives(HomePlayerProfile.Player.Lives - lives);
		Click("MapScreen/Level2");
		SelectCharacter popup = (SelectCharacter)ViewManager.Instance.CurrentView;
		LevelJobTests.Swipe(-200f * popup.Characters.IndexOf(character));
		Assert.Equal(character, popup.Characters[popup.CurrentCharacterIndex]);
		Assert.Equal(character != "Tip", Program.Find("SelectCharacterPopup/PlayButton") != null);

		Program.Click("SelectCharacterPopup/PlayButton");
		Scenes.Run(1f);

		Assert.Equal(viewShown, AppStart.CurrentViewName());
		Assert.Equal("Menus", Application.loadedLevelName);
		Assert.Equal(GameFlowManager.GameFlowStates.InMenus, GameFlowManager.Instance.CurrentState);
		AssertNoException();
	}

	// A swipe that moves, then holds still before the finger lifts, leaves the carousel on the
	// item under the finger: it does not fly on past it.
	[Fact]
	public void ASwipeHeldStillBeforeReleaseStopsOnTheItemUnderTheFinger()
	{
		ToMap();
		Click("MapScreen/Level2");
		Carousel carousel = ((SelectCharacter)ViewManager.Instance.CurrentView).Carousel;
		Vector3 at = ViewManager.Instance.Camera.WorldToScreenPoint(carousel.transform.position);
		EngineHost.SetMousePosition(at);
		EngineHost.PressMouseButton(0);
		for (int i = 1; i <= 14; i++)
		{
			EngineHost.Frame(1f / 30f);
			EngineHost.SetMousePosition(at + new Vector3(-200f * Mathf.Min(i, 4) / 4f, 0f, 0f));
		}
		EngineHost.ReleaseMouseButton(0);
		float tip = -carousel.Items[1].CachedTransform.localPosition.x;
		float farthest = 0f;
		for (int i = 0; i < 30; i++)
		{
			EngineHost.Frame(1f / 30f);
			farthest = Mathf.Max(farthest, Mathf.Abs(carousel.ItemContainer.transform.localPosition.x - tip));
		}

		Assert.Equal(1, carousel.SelectedIndex);
		Assert.True(farthest < 0.01f, farthest.ToString());
	}

	// The corner menu opens the settings, calls the exchange and goes home to the main menu.
	[Fact]
	public void TheCornerMenuOpensTheSettingsTheExchangeAndGoesHome()
	{
		ToMap();
		Click("NavigationMenu/MenuButton");
		Click("NavigationMenu/SettingsButton");
		Assert.Equal("Settings", AppStart.CurrentViewName());
		Click("Settings/CloseButton");
		Click("NavigationMenu/ExchangeButton");
		Assert.Contains("showExchangeView", CocosPay.CocosPayCalls.Calls);

		Click("NavigationMenu/HomeButton");

		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "MainMenu", 5f));
		Assert.False(GameFlowManager.Instance.IsGameSessionStarted);
		AssertNoException();
	}

	// The view stack: a screen shown over a popup takes the taps (the popup's blocker goes, and
	// comes back when the popup is on top again), a closed callback serves its own showing only,
	// clearing down to a view hides the views above it, and clearing the cache destroys the views.
	[Fact]
	public void TheViewStackLeavesTheTopScreenFreeCallsBackOnceAndClearsItsViews()
	{
		ToMap();
		ViewManager views = ViewManager.Instance;
		int closings = 0;
		views.ShowView("Settings", _ => closings++);
		Click("Settings/CloseButton");
		views.ShowView("Settings", _ => { });
		Click("Settings/CloseButton");
		Assert.Equal(1, closings);

		Click("NavigationMenu/MenuButton");
		Click("NavigationMenu/SettingsButton");
		GameObject settings = views.CurrentView.ViewGameObject;
		views.ShowView("IAPDisclaimer");
		Scenes.Run(1f);
		Assert.False(views.InputBlocker.activeSelf);
		views.CurrentView.Close();
		Scenes.Run(1f);
		Assert.Equal("Settings", AppStart.CurrentViewName());
		Assert.True(views.InputBlocker.activeSelf);

		views.Clear("MapScreen");
		Scenes.Run(1f);
		Assert.Equal("MapScreen", AppStart.CurrentViewName());
		Assert.False(settings.activeSelf);
		views.ClearCache();
		Scenes.Run(0.1f);
		Assert.True(settings == null);
	}
}
