using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 33-42: friends' lives and deep links, leaderboards, achievements, the message center, in-app
// messages and push, local notifications, rating the app, analytics, A/B data and the debug menu.
public class SocialJobTests : IDisposable
{
	public SocialJobTests()
	{
		FB.TestReset();
		GamePlatformServicesManager.Instance.ResetGameCenter();
	}

	public void Dispose()
	{
		FB.TestReset();
		Environment.SetEnvironmentVariable(SwrveSDK.ResourcesPathVariable, null);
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

	// From the main menu, Play as the player does, until the map shows.
	static void PlayToMap()
	{
		AppStart.RunUntil(() => Program.Find("MainMenu/PlayButton") != null, 10f);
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

	// Job 41: the A/B handlers apply the resources read at start-up to the data pages and views.
	[Fact]
	public void ABDataOverridesLivesLevelStarsAndViewNames()
	{
		WriteABData("{\"lives\": {\"item_class\": \"life_system\", \"max_lives\": 8}," +
			" \"Level 1\": {\"item_class\": \"level\", \"stars\": \"300, 100, 200\"}," +
			" \"ui\": {\"item_class\": \"ui\", \"GiveLivesPopup\": \"About\"}}");
		AppStart.ToMainMenu();

		Assert.Equal(8, HomePlayerProfile.Player.MaxLives);
		Assert.Equal(new List<int> { 100, 200, 300 }, Resources.Load<Level>("Levels/Level1").GetABTestingInstance().StarRatingRequirements);
		Assert.Equal("About", ViewManager.Instance.ShowView("GiveLivesPopup").Name);
	}

	// Job 41: resuming the app reads the resources again and the handlers apply the new values.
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

	// Job 36: with the A/B message center feature on, the map's icon opens the inbox and the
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

	// Job 37: a push that comes before the game session waits until Play, then reads in the inbox.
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

	// An expired Swrve message is dropped when the inbox opens; a push not meant for the inbox
	// never gets there.
	[Fact]
	public void ExpiredPushMessagesLeaveTheInbox()
	{
		WriteABData("{" + MessageCenterOn + "}");
		AppStart.ToMainMenu();
		PlayToMap();
		Swrve.PushNotificationListener.OnOpenedFromPushNotification(Push("old", "Yesterday's sale", DateTime.UtcNow.AddDays(-1).ToString("o")));
		Swrve.PushNotificationListener.OnNotificationReceived(Push("new", "Today's sale", DateTime.UtcNow.AddDays(2).ToString("o")));
		Swrve.PushNotificationListener.OnNotificationReceived(new Dictionary<string, object> { { "text", "Come back" }, { "id", "plain" } });
		Assert.True(HomePlayerProfile.Messages.ContainsMessage("old"));

		Click("MapScreen/TopBar/MessageCenter");

		Assert.False(HomePlayerProfile.Messages.ContainsMessage("old"));
		Assert.True(HomePlayerProfile.Messages.ContainsMessage("new"));
		Assert.False(HomePlayerProfile.Messages.ContainsMessage("plain"));
	}

	// Job 37: an in-app message button's action can put a message in the inbox; its gate action
	// does nothing while no gate is closed.
	[Fact]
	public void AnInAppMessageActionSavesItsMessageForTheInbox()
	{
		AppStart.ToMainMenu();
		PlayToMap();

		((Swrve.Messaging.ISwrveCustomButtonListener)Swrve.GlobalCustomButtonListener).OnAction("open_unlock_gate;message_center;id=gate;shortText=Open the gate now");

		Assert.Equal("MapScreen", AppStart.CurrentViewName());
		MessageData message = HomePlayerProfile.Messages.GetMessages().Single(m => m.Id == "gate");
		Assert.Equal("Open the gate now", message.ShortText);
		Assert.Equal("open_unlock_gate", message.ActionType);
	}
}
