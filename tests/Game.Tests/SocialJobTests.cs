using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using MirrorsPlayer;
using Xunit;

// Friends' lives and deep links, leaderboards, achievements, the message center, in-app
// messages and push, local notifications, rating the app, analytics, A/B data and the debug menu.
public class SocialJobTests : IDisposable
{
	public void Dispose()
	{
		string file = Environment.GetEnvironmentVariable(SwrveSDK.ResourcesPathVariable);
		if (file != null)
			File.Delete(file);
		Environment.SetEnvironmentVariable(SwrveSDK.ResourcesPathVariable, null);
	}

	// Starts the app (after AppStart.Fresh or Restart) with Facebook's answers set first.
	static void StartWith(Action facebook)
	{
		facebook();
		Scenes.Start();
		AppStart.RunUntil(() => AppStart.CurrentViewName() == "MainMenu", 30f);
	}

	// The A/B data the Swrve stand-in reads, written where its setting points.
	static void WriteABData(string json)
	{
		string path = Path.Combine(Path.GetTempPath(), "ab-" + Guid.NewGuid().ToString("N") + ".json");
		File.WriteAllText(path, json);
		Environment.SetEnvironmentVariable(SwrveSDK.ResourcesPathVariable, path);
	}

	const string MessageCenterOn = "\"features\": {\"item_class\": \"features\", \"MessageCenter\": 1}";

	static SwrveSDK Swrve { get { return SwrveService.Instance.SDK; } }

	static void Wait(float seconds)
	{
		AppStart.RunUntil(() => false, seconds);
	}

	// From the main menu, Play as the player does, until the map shows (with no first-time reveal).
	static void PlayToMap()
	{
		ReturningPlayer();
		Program.Click("MainMenu/PlayButton");
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "MapScreen", 30f));
		Wait(1f);
	}

	static void Click(string path)
	{
		Program.Click(path);
		Wait(0.5f);
	}

	static string Text(string path)
	{
		return Program.Find(path).GetComponent<tk2dTextMesh>().text;
	}

	// The A/B handlers apply the resources read at start-up to the data pages, levels and
	// view names.
	[Fact]
	public void ABDataOverridesLivesLevelStarsWheelAndViewNames()
	{
		WriteABData("{\"lives\": {\"item_class\": \"life_system\", \"max_lives\": 8}," +
			" \"Level 1\": {\"item_class\": \"level\", \"stars\": \"300, 100, 200\"}," +
			" \"ui\": {\"item_class\": \"ui\", \"GiveLivesPopup\": \"About\"}," +
			" \"wheel\": {\"item_class\": \"wheel_of_smek_config\", \"cooldown\": 3600}}");
		AppStart.ToMainMenu();

		Assert.Equal(3600, Database.Instance.WheelOfSmekData.Cooldown);
		Assert.Equal(8, HomePlayerProfile.Player.MaxLives);
		Assert.Equal(new List<int> { 100, 200, 300 }, Resources.Load<Level>("Levels/Level1").GetABTestingInstance().StarRatingRequirements);
		Assert.Equal("About", ViewManager.Instance.ShowView("GiveLivesPopup").Name);
	}

	// Resuming the app reads the resources again and the handlers apply the new values.
	[Fact]
	public void ResumingTheAppAppliesChangedABData()
	{
		WriteABData("{\"lives\": {\"item_class\": \"life_system\", \"max_lives\": 8}}");
		AppStart.ToMainMenu();
		File.WriteAllText(Environment.GetEnvironmentVariable(SwrveSDK.ResourcesPathVariable), "{\"lives\": {\"item_class\": \"life_system\", \"max_lives\": 6}}");

		EngineHost.SendToAll("OnApplicationPause", false);

		Assert.Equal(6, HomePlayerProfile.Player.MaxLives);
	}

	// Malformed level values are dropped and the level keeps its own data.
	[Theory]
	[InlineData("\"stars\": \"100, many, 300\"")]
	[InlineData("\"stars\": \"100, 200\"")]
	[InlineData("\"restriction\": \"jumps, 20\"")]
	[InlineData("\"restriction\": \"moves, lots\"")]
	public void MalformedABLevelDataLeavesTheLevelAsItIs(string attribute)
	{
		WriteABData("{\"Level 1\": {\"item_class\": \"level\", " + attribute + "}}");
		AppStart.ToMainMenu();

		Assert.Null(Database.Instance.ABTestingData.GetLevelDataOverride("Level 1"));
		Assert.Equal(new List<int> { 300, 600, 900 }, Resources.Load<Level>("Levels/Level1").GetABTestingInstance().StarRatingRequirements);
	}

	// With the A/B message center feature on, the map's icon opens the inbox and the
	// embedded welcome message opens in the message popup.
	[Fact]
	public void TheMessageCenterOpensTheWelcomeMessage()
	{
		WriteABData("{" + MessageCenterOn + "}");
		AppStart.ToMainMenu();
		PlayToMap();
		Assert.Equal("1", Text("MapScreen/TopBar/MessageCenter/Number"));

		Click("MapScreen/TopBar/MessageCenter");
		Assert.Equal("MessageCenterPopup", AppStart.CurrentViewName());
		Click("MessageCenterPopup/EmbeddedMessageButton");

		Assert.Equal("MessagePopup", AppStart.CurrentViewName());
		Assert.Equal("Welcome to the game", Text("MessagePopup/Title"));
		Assert.Equal(0, HomePlayerProfile.Messages.GetNewMessageCount());
	}

	// Without the A/B feature the map shows no message center.
	[Fact]
	public void WithoutTheABFeatureTheMapHasNoMessageCenter()
	{
		AppStart.ToMainMenu();
		PlayToMap();

		Assert.Null(Program.Find("MapScreen/TopBar/MessageCenter"));
	}

	static Dictionary<string, object> Push(string id, string text, string endDate = null)
	{
		Dictionary<string, object> push = new Dictionary<string, object> { { "text", text }, { "message_center", "true" }, { "id", id }, { "shortText", "News" } };
		if (endDate != null)
			push["endDate"] = endDate;
		return push;
	}

	// A push that comes before the game session waits until Play, then reads in the inbox.
	[Fact]
	public void APushReceivedBeforePlayReachesTheInboxAndReads()
	{
		WriteABData("{" + MessageCenterOn + "}");
		AppStart.ToMainMenu();
		Swrve.PushNotificationListener.OnNotificationReceived(Push("sale", "Coins are half price today"));
		Assert.False(HomePlayerProfile.Messages.ContainsMessage("sale"));

		PlayToMap();
		Assert.True(HomePlayerProfile.Messages.ContainsMessage("sale"));
		Click("MapScreen/TopBar/MessageCenter");
		Click("MessageCenterPopup/SwrveInAppMessageButton");

		Assert.Equal("MessagePopup", AppStart.CurrentViewName());
		Assert.Equal("Coins are half price today", Text("MessagePopup/Message"));
	}

	// An expired Swrve message, and a friend's gate help once no gate is closed, are dropped when
	// the inbox opens; a push not meant for the inbox never gets there.
	[Fact]
	public void ExpiredPushMessagesLeaveTheInbox()
	{
		WriteABData("{" + MessageCenterOn + "}");
		AppStart.ToMainMenu();
		PlayToMap();
		Swrve.PushNotificationListener.OnOpenedFromPushNotification(Push("old", "Yesterday's sale", DateTime.UtcNow.AddDays(-1).ToString("o")));
		Swrve.PushNotificationListener.OnNotificationReceived(Push("new", "Today's sale", DateTime.UtcNow.AddDays(2).ToString("o")));
		Swrve.PushNotificationListener.OnNotificationReceived(new Dictionary<string, object> { { "text", "Come back" }, { "id", "plain" } });
		HomePlayerProfile.Messages.AddNewMessage(MessageData.MessageType.SlushReceived, string.Empty, "Ann", id: "gate help");
		Assert.True(HomePlayerProfile.Messages.ContainsMessage("old"));

		Click("MapScreen/TopBar/MessageCenter");

		Assert.False(HomePlayerProfile.Messages.ContainsMessage("old"));
		Assert.True(HomePlayerProfile.Messages.ContainsMessage("new"));
		Assert.False(HomePlayerProfile.Messages.ContainsMessage("plain"));
		Assert.False(HomePlayerProfile.Messages.ContainsMessage("gate help"));
	}

	// An in-app message offering to open the gate closes itself while no gate is closed;
	// its button's action can put a message in the inbox, which offers to open the gate once the
	// player is at one.
	[Fact]
	public void AnInAppMessageActionSavesItsMessageForTheInbox()
	{
		WriteABData("{" + MessageCenterOn + "}");
		AppStart.ToMainMenu();
		PlayToMap();

		Swrve.Messaging.SwrveMessageFormat format = new Swrve.Messaging.SwrveMessageFormat();
		format.Buttons.Add(new Swrve.Messaging.SwrveButton { Action = "open_unlock_gate" });
		Swrve.GlobalMessageListener.OnShow(format);
		Swrve.GlobalMessageListener.OnDismiss(format);
		Swrve.GlobalCustomButtonListener.OnAction("open_unlock_gate;message_center;id=gate;shortText=Open the gate now");

		Assert.True(format.Closing);
		Assert.True(ViewManager.Instance.enabled);
		Assert.Equal("MapScreen", AppStart.CurrentViewName());
		MessageData message = HomePlayerProfile.Messages.GetMessages().Single(m => m.Id == "gate");
		Assert.Equal("Open the gate now", message.ShortText);
		Assert.Equal("open_unlock_gate", message.ActionType);
		LevelJobTests.WinFirst("Levels/Level4");
		Click("MapScreen/TopBar/MessageCenter");
		Click("MessageCenterPopup/SwrveInAppMessageButton");
		Assert.Equal("UnlockGateNowPopup", AppStart.CurrentViewName());
	}

	// A player back after a first session: the map shows no first-time reveal.
	static void ReturningPlayer()
	{
		AppStart.RunUntil(() => Program.Find("MainMenu/PlayButton") != null, 10f);
		HomePlayerProfile.Progression.FirstTimeEver = false;
	}

	// From the map, level 1 is picked, played with the first character, and won: runs until the
	// tally.
	static void WinLevel1()
	{
		Click("MapScreen/Offset/Level1");
		Click("SelectCharacterPopup/PlayButton");
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "GoalBanner", 30f));
		Wait(1f);
		Click("GoalBanner/PlayButton");
		Assert.True(AppStart.RunUntil(() => LevelManager.Instance.CurrentState == LevelManager.GameLogicStates.Playing, 30f));
		LevelManager.Instance.ForceWin();
		Assert.True(AppStart.RunUntil(() => GamePlatformServicesManager.Instance.ReportedCounters.Count > 0, 30f));
	}

	// Winning the first level reports its achievement and the running counters.
	[Fact]
	public void WinningTheFirstLevelReportsItsAchievements()
	{
		AppStart.ToMainMenu();
		ReturningPlayer();
		PlayToMap();

		WinLevel1();

		Dictionary<string, int> reported = GamePlatformServicesManager.Instance.ReportedCounters;
		Assert.Equal(1, reported["Complete the first level"]);
		Assert.Equal(1, reported["Complete Paris with 3 Stars in every Level"]);
		Assert.Equal(HomePlayerProfile.Achievements.CumulatedTotalScore / 10000, reported["Earn a life time total score of 1 000 000"]);
		Assert.Contains(Swrve.QueuedEvents, e => e.Contains("gameplay.tutorial.11_complete_level1"));
	}

	// The third game won asks for a rating on the map; Later logs the answer and keeps the
	// prompt for later games.
	[Fact]
	public void TheThirdWinAsksForARatingOnTheMap()
	{
		AppStart.ToMainMenu();
		ReturningPlayer();
		HomePlayerProfile.Stats.IncrementGamesCompleted();
		HomePlayerProfile.Stats.IncrementGamesCompleted();
		PlayToMap();
		WinLevel1();
		Assert.True(GameFlowManager.Instance.ShowAppRatingPopup);

		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "LevelPassMenu", 30f));
		Assert.True(AppStart.RunUntil(() => Program.Find("LevelPassMenu/NextButton") != null, 30f));
		Click("LevelPassMenu/NextButton");
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "RateThisAppPopup", 30f));
		Click("RateThisAppPopup/LaterButton");

		Assert.Equal("MapScreen", AppStart.CurrentViewName());
		Assert.Equal(3, HomePlayerProfile.RateThisApp.LastRateThisApp);
		Assert.False(HomePlayerProfile.RateThisApp.RateThisAppDone);
		Assert.Contains(Swrve.QueuedEvents, e => e.Contains("social.app_rating.first_time_later"));
	}

	// A player out of lives is asked on the map whether to be told when they refill; a yes
	// schedules the refill notification, and the gate's unlock one once a gate is reached.
	[Fact]
	public void APlayerOutOfLivesAllowsTheRefillNotification()
	{
		AppStart.ToMainMenu();
		ReturningPlayer();
		HomePlayerProfile.Player.RemoveLives(HomePlayerProfile.Player.Lives);
		PlayToMap();
		Assert.Equal("NotificationConfirmationPopup", AppStart.CurrentViewName());

		Click("NotificationConfirmationPopup/YesButton");

		NotificationLocalManager.Notification refill = NotificationLocalManager.Instance.Scheduled.Single();
		Assert.Equal(HomeLocalNotificationManager.kLifeRefillNotificationId, refill.Id);
		Assert.InRange(refill.DelaySeconds, 1, (int)(LifeSystem.Instance.NewLifeEveryXMinutes * 60 * HomePlayerProfile.Player.MaxLives));
		Assert.Equal("Lives refilled", refill.Title);
		LevelJobTests.WinFirst("Levels/Level4");
		NotificationLocalManager.Notification gate = NotificationLocalManager.Instance.Scheduled.Single(n => n.Id == HomeLocalNotificationManager.kProgressionGateAutoUnlockNotificationId);
		Assert.InRange(gate.DelaySeconds, 6 * 24 * 3600 - 60, 6 * 24 * 3600);
	}

	// A refused permission is kept: nothing is scheduled then, when level 4's win reaches the gate
	// (its popup shows, not the permission's), or when the notifications are made again.
	[Fact]
	public void ARefusedNotificationPermissionSchedulesNothing()
	{
		AppStart.ToMainMenu();
		ReturningPlayer();
		HomePlayerProfile.Player.RemoveLives(HomePlayerProfile.Player.Lives);
		PlayToMap();

		Click("NotificationConfirmationPopup/NoButton");
		LevelJobTests.WinFirst("Levels/Level4");
		HomeLocalNotificationManager.Instance.RecreateAllNotifications();

		Assert.Equal("ProgressionGatePopupNoFBRequest", AppStart.CurrentViewName());
		Assert.Empty(NotificationLocalManager.Instance.Scheduled);
		Assert.False(AppPersistentData.Permissions.MustAskNotificationPermission(AppPersistentDataPages.PagePermissions.NotificationPermission.LifeRefill));
	}

	// With A/B OS-controlled notifications the game asks the device, not its own popup; the refill
	// notification is scheduled while the app is in the background.
	[Fact]
	public void OSControlledNotificationsNeedNoPopup()
	{
		WriteABData("{\"features\": {\"item_class\": \"features\", \"OSControlledNotifications\": 1}}");
		AppStart.ToMainMenu();
		ReturningPlayer();
		HomePlayerProfile.Player.RemoveLives(HomePlayerProfile.Player.Lives);
		PlayToMap();

		Assert.Equal("MapScreen", AppStart.CurrentViewName());
		Assert.True(AppPersistentData.Permissions.PushNotificationsPermissionAsked);
		Assert.Contains(Swrve.QueuedEvents, e => e.Contains("\"Swrve.push_notification_permission\""));
		EngineHost.SendToAll("OnApplicationPause", true);
		Assert.Contains(NotificationLocalManager.Instance.Scheduled, n => n.Id == HomeLocalNotificationManager.kLifeRefillNotificationId);
		EngineHost.SendToAll("OnApplicationPause", false);
		Assert.Empty(NotificationLocalManager.Instance.Scheduled);
	}

	// The player's taps on the main menu go out as named Swrve events.
	[Fact]
	public void PlayingFromTheMainMenuQueuesItsAnalyticsEvents()
	{
		AppStart.ToMainMenu();
		PlayToMap();

		List<string> events = Swrve.QueuedEvents;
		Assert.Contains(events, e => e.Contains("\"ui.visit.main_start_screen.PlayButton\""));
		Assert.Contains(events, e => e.Contains("\"gameplay.tutorial.2_tap_play_button\""));
		Assert.Contains(events, e => e.Contains("\"login.flow_endpoints\"") && e.Contains("Offline_LocalUser"));
	}

	// A/B data may turn the Swrve analytics off.
	[Fact]
	public void ABDataCanDisableSwrveAnalytics()
	{
		WriteABData("{\"config\": {\"item_class\": \"configuration\", \"disable_analytics\": \"mirrors, swrve\"}}");
		AppStart.ToMainMenu();
		PlayToMap();

		Assert.DoesNotContain(Swrve.QueuedEvents, e => e.Contains("main_start_screen"));
	}

	// A press and release where the camera shows the world point.
	static void Tap(Camera camera, Vector3 world)
	{
		EngineHost.SetMousePosition(camera.WorldToScreenPoint(world));
		EngineHost.PressMouseButton(0);
		Wait(0.1f);
		EngineHost.ReleaseMouseButton(0);
		Wait(1f);
	}

	// The debug menu lists its sections' fields; a tap on a folded header unfolds it, its
	// sliders and buttons change the profile and open the message center, and it runs on into a
	// level with Oh.
	[Fact]
	public void TheDebugMenuChangesTheProfileAndRunsInALevel()
	{
		AppStart.ToMainMenu();
		List<string> exceptions = new List<string>();
		Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); });
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Debug/DebugMenu"));
		Wait(0.5f);
		int coins = HomePlayerProfile.Player.VirtualCurrency;
		Assert.Null(Program.Find("DebugMenu/GeneratedMenu"));

		Click("DebugMenu/DebugButton");
		Wait(4f);
		DebugFieldHeader[] headers = UnityEngine.Object.FindObjectsOfType<DebugFieldHeader>();
		DebugFieldHeader global = headers.Single(h => h.LabelName.text == "Global");
		Tap(global.UnityCamera, global.transform.position);
		Assert.Equal(new[] { global }, headers.Where(h => h.FieldsParent.localScale.y > 0.5f));
		DebugFieldSlider unlockLevels = UnityEngine.Object.FindObjectsOfType<DebugFieldSlider>().Single(s => s.LabelName.text == "UnlockLevels");
		Tap(unlockLevels.UnityCamera, unlockLevels.ProgressBar.Bar.transform.TransformPoint(new Vector3(90, 0, 0)));
		DebugFieldButton[] buttons = UnityEngine.Object.FindObjectsOfType<DebugFieldButton>();
		Func<string, tk2dUIItem> button = name => buttons.Single(b => b.LabelName.text == name).GetComponent<tk2dUIItem>();
		button("AddSmekCoin").SimulateClick();
		button("AddLifeReceivedToMessageCenter").SimulateClick();
		button("ShowMessageCenter").SimulateClick();
		Wait(0.5f);

		Assert.True(HomePlayerProfile.Progression.DebugAllLevelsUnlocked);
		Assert.Equal(coins + 50, HomePlayerProfile.Player.VirtualCurrency);
		Assert.Contains(HomePlayerProfile.Messages.GetMessages(), m => m.Type == (int)MessageData.MessageType.LifeReceived && m.ShortText == "John Doe");
		Assert.Equal("MessageCenterPopup", AppStart.CurrentViewName());
		Assert.NotNull(Program.Find("MessageCenterPopup/LifeReceivedMessageButton"));

		Click("MessageCenterPopup/CloseButton");
		Click("MainMenu/PlayButton");
		Assert.True(AppStart.RunUntil(() => LevelManager.Instance != null && LevelManager.Instance.CurrentCharacter is Oh, 30f));
		Wait(2f);
		Assert.Empty(exceptions);
	}

	// Facebook's answers to a friend's life request opened from a deep link; the calls made are kept.
	static List<string> AnswerLifeRequestFrom(string friendId, string friendName, string query = "request_ids=111&ref=send")
	{
		List<string> calls = new List<string>();
		FB.TestAnswer = call =>
		{
			calls.Add(call);
			if (call == "deeplink")
				return new FBResult("https://apps.example/game/?" + query);
			if (call.StartsWith("api GET 111?"))
				return new FBResult("{\"id\": \"111\", \"to\": {\"id\": \"me\"}, \"object\": {\"id\": \"local-life-object\"}, \"from\": {\"id\": \"" + friendId + "\"}}");
			if (call.StartsWith("api GET " + friendId + "?"))
				return new FBResult("{\"id\": \"" + friendId + "\", \"name\": \"" + friendName + "\", \"picture\": {\"data\": {\"url\": \"http://pictures.example/f.png\"}}}");
			return null;
		};
		return calls;
	}

	// A life a friend sent, opened from a deep link while lives are full, waits in the inbox,
	// and is taken from there only once a life is missing; the link's request ids may come last.
	[Theory]
	[InlineData("request_ids=111&ref=send")]
	[InlineData("ref=send&request_ids=111")]
	public void AFriendsLifeFromADeepLinkWaitsInTheInboxUntilThereIsRoom(string query)
	{
		WriteABData("{" + MessageCenterOn + "}");
		AppStart.Fresh();
		StartWith(() =>
		{
			FB.TestLogIn("me", "token");
			AnswerLifeRequestFrom("f1", "Ann", query);
		});
		ReturningPlayer();
		Assert.Contains(HomePlayerProfile.Messages.GetMessages(), m => m.Type == (int)MessageData.MessageType.LifeReceived && m.ShortText == "Ann" && m.FBFriendId == "f1");

		PlayToMap();
		Click("MapScreen/TopBar/MessageCenter");
		Assert.Equal("Ann", Text("MessageCenterPopup/LifeReceivedMessageButton/FriendName"));
		Click("MessageCenterPopup/LifeReceivedMessageButton");
		Assert.Contains(HomePlayerProfile.Messages.GetMessages(), m => m.Type == (int)MessageData.MessageType.LifeReceived);
		HomePlayerProfile.Player.RemoveLives(1);
		Click("MessageCenterPopup/LifeReceivedMessageButton");

		Assert.Equal(HomePlayerProfile.Player.MaxLives, HomePlayerProfile.Player.Lives);
		Assert.DoesNotContain(HomePlayerProfile.Messages.GetMessages(), m => m.Type == (int)MessageData.MessageType.LifeReceived);
	}

	// A gate key a friend sent, opened from a deep link at the next start, counts as the
	// friend's answer; its inbox message opens the gate popup on the map.
	[Fact]
	public void AFriendsGateKeyFromADeepLinkAnswersTheGate()
	{
		WriteABData("{" + MessageCenterOn + "}");
		AppStart.ToMainMenu();
		ReturningPlayer();
		LevelJobTests.WinFirst("Levels/Level4");
		HomePlayerProfile.Instance.SaveAllOnline();
		AppStart.Restart();
		StartWith(() =>
		{
			FB.TestLogIn("me", "token");
			FB.TestAnswer = call => call == "deeplink" ? new FBResult("https://apps.example/game/?request_ids=111&ref=send")
				: call.StartsWith("api GET 111?") ? new FBResult("{\"id\": \"111\", \"to\": {\"id\": \"me\"}, \"object\": {\"id\": \"local-gate-key-object\"}, \"from\": {\"id\": \"f1\", \"name\": \"Ann\"}}")
				: null;
		});
		ReturningPlayer();
		Assert.True(HomePlayerProfile.Progression.IsAnswerReceived("1"));

		PlayToMap();
		Click("MapScreen/TopBar/MessageCenter");
		Assert.Equal("Ann", Text("MessageCenterPopup/SlushReceivedMessageButton/FriendName"));
		Click("MessageCenterPopup/SlushReceivedMessageButton");

		Assert.Equal("ProgressionGatePopupNoFBRequest", AppStart.CurrentViewName());
		Assert.DoesNotContain(HomePlayerProfile.Messages.GetMessages(), m => m.Type == (int)MessageData.MessageType.SlushReceived);
	}

	// A request a friend sent for an object the game does not know.
	const string UnknownObjectRequest = "{\"id\": \"222\", \"to\": {\"id\": \"me\"}, \"object\": {\"id\": \"old-object\"}, \"from\": {\"id\": \"f2\"}}";
	// Facebook's answer to a request it cannot find.
	const string FailedLookup = "{\"error\": {\"message\": \"unknown request\"}}";

	// Friends asking for lives through a deep link get a life back once every request is looked up,
	// though one request is for an unknown object; a lookup that fails sends nothing, as does a link of
	// unknown objects alone. Whatever the first link was (also a failed lookup of a sent life, a link
	// of another kind, or none), the next resume reads the next deep link, and its friend gets a life.
	[Theory]
	[InlineData("request_ids=222,333&ref=askfor", UnknownObjectRequest, 1)]
	[InlineData("request_ids=222&ref=askfor", UnknownObjectRequest, 0)]
	[InlineData("request_ids=222,333&ref=askfor", FailedLookup, 0)]
	[InlineData("request_ids=222&ref=send", FailedLookup, 0)]
	[InlineData("ref=bookmark", null, 0)]
	[InlineData(null, null, 0)]
	public void FriendsAskingForLivesFromADeepLinkGetOneBack(string firstLink, string firstRequest, int livesSent)
	{
		List<string> calls = new List<string>();
		Func<string, string> lifeAskedBy = friendId => "{\"id\": \"1\", \"to\": {\"id\": \"me\"}, \"object\": {\"id\": \"local-life-object\"}, \"from\": {\"id\": \"" + friendId + "\"}}";
		AppStart.Fresh();
		StartWith(() =>
		{
			FB.TestLogIn("me", "token");
			FB.TestAnswer = call =>
			{
				calls.Add(call);
				return call == "deeplink" && calls.Count(c => c == "deeplink") > 1 ? new FBResult("https://apps.example/game/?request_ids=444&ref=askfor")
					: call == "deeplink" && firstLink != null ? new FBResult("https://apps.example/game/?" + firstLink)
					: call.StartsWith("api GET 222?") ? new FBResult(firstRequest)
					: call.StartsWith("api GET 333?") ? new FBResult(lifeAskedBy("f3"))
					: call.StartsWith("api GET 444?") ? new FBResult(lifeAskedBy("f4"))
					: null;
			};
		});
		ReturningPlayer();
		Func<int> livesSentBack = () => calls.Count(c => c.StartsWith("apprequest") && c.EndsWith(" object local-life-object"));
		Assert.Equal(livesSent, livesSentBack());

		EngineHost.SendToAll("OnApplicationPause", false);
		Assert.Equal(livesSent + 1, livesSentBack());
	}

	// Not logged in to Facebook, a deep link's requests are not fetched and nothing is received.
	[Fact]
	public void ADeepLinkWithoutAFacebookLoginReceivesNothing()
	{
		List<string> calls = null;
		AppStart.Fresh();
		StartWith(() => calls = AnswerLifeRequestFrom("f1", "Ann"));
		ReturningPlayer();

		Assert.Equal(new List<string> { "deeplink" }, calls);
		Assert.Empty(HomePlayerProfile.Messages.GetMessages());
	}

	// Lives sent to and asked of friends carry the life object and are kept for the friends
	// Facebook's request reached; a request Facebook refuses keeps nothing.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void LivesSentAndAskedAreKeptForTheFriendsFacebookReached(bool loggedIn)
	{
		AppStart.ToMainMenu();
		List<string> calls = new List<string>();
		if (loggedIn)
		{
			FB.TestLogIn("me", "token");
			FB.TestAnswer = call => { calls.Add(call); return call.StartsWith("apprequest") ? new FBResult("{\"request\": \"9\", \"to\": [\"f1\", \"f2\"]}") : null; };
		}

		ServerCommandManager.Instance.SendLivesToFriends(new List<string> { "f1", "f2" });
		ServerCommandManager.Instance.AskFriendsForLife();

		long now = DateTime.UtcNow.Ticks;
		Assert.Equal(loggedIn, HomePlayerProfile.LifeGifting.IsAlreadySendToId("f2", now, 1));
		Assert.Equal(loggedIn ? new[] { "f1", "f2" } : new string[0], HomePlayerProfile.LifeGifting.GetAlreadyAskedForIds(now).OrderBy(id => id).ToArray());
		Assert.Equal(loggedIn ? 2 : 0, calls.Count(c => c.EndsWith(" object local-life-object")));
	}

	// The leaderboard of a level won offline ranks the player first with the best score.
	[Fact]
	public void TheLeaderboardOfALevelWonOfflineRanksThePlayersBestScore()
	{
		AppStart.ToMainMenu();
		ReturningPlayer();
		PlayToMap();
		WinLevel1();
		Leaderboard board = null;
		ServerCommandManager.Instance.OnLeaderboardRequest += (ok, id, answer) => board = answer;

		int requestId;
		ServerCommandManager.Instance.RequestLeaderboard("Level 1", out requestId, "Level 1");

		LeaderboardEntry me = board.Items.Single();
		Assert.Equal(HomePlayerProfile.Progression.GetLevelBestScore("Level 1"), me.Value);
		Assert.True(me.Value > 0);
		Assert.Equal(1, me.Rank);
	}

	// A guest who wins level 1 with a new best score sees the share and Facebook buttons on the
	// pass menu; sharing signs in, then posts the score when publishing is granted or the login grants
	// it (also when the permissions can't be read), and fails when the player refuses.
	[Theory]
	[InlineData("granted", null, true)]
	[InlineData(null, null, true)]
	[InlineData("declined", null, true)]
	[InlineData("declined", "cancelled", false)]
	public void SharingANewBestScorePostsItOnlyWithPublishPermission(string status, string loginError, bool posted)
	{
		AppStart.ToMainMenu();
		PlayToMap();
		WinLevel1();
		Assert.True(AppStart.RunUntil(() => Program.Find("LevelPassMenu/ShareButton") != null, 15f));
		// Once the win animation is over, the animator's controller brings Oh back to his stand.
		LevelManager.Instance.CurrentCharacter.GetComponentInChildren<Animator>().Play("Oh_Stand");
		Assert.True(AppStart.RunUntil(() => Program.Find("LevelPassMenu/HighscoreBanner/HighscoreButton") != null, 15f));
		FB.TestLogIn("me", "token");
		List<string> calls = new List<string>();
		FB.TestAnswer = call =>
		{
			calls.Add(call);
			if (call == "api GET /me/permissions")
				return status == null ? new FBResult("", "no network") : new FBResult("{\"data\": [{\"permission\": \"publish_actions\", \"status\": \"" + status + "\"}]}");
			if (call == "login publish_actions")
				return new FBResult("{}", loginError);
			if (call.StartsWith("api POST"))
				return new FBResult("{\"id\": \"5\"}");
			return null;
		};

		Click("LevelPassMenu/ShareButton");
		Wait(2f);

		Assert.Equal(posted, calls.Exists(call => call.StartsWith("api POST") && call.Contains(" highscore_number=" + LevelManager.Instance.CurrentScore) && call.Contains(" highscore_level=Level 1")));
		Assert.Equal(status != "granted", calls.Contains("login publish_actions"));
		Assert.Equal(posted ? "High score shared" : "Share high score", Text("LevelPassMenu/ShareText"));
	}
}
