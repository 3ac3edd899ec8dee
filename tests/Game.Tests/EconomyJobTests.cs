using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The coin store, spending coins, lives, offers, video rewards, the wheel, the mystery box, rewards, gates.
public class EconomyJobTests
{
	static SwrveSDK Swrve()
	{
		return UnityEngine.Object.FindObjectOfType<SwrveService>().SDK;
	}

	// A player who has seen the map's first-time reveal presses Play on the main menu and reaches the map.
	// The player's saved state is given by 'prepare' before the map is made.
	static void ToMap(Action prepare = null)
	{
		AppStart.ToMainMenu();
		HomePlayerProfile.Progression.FirstTimeEver = false;
		if (prepare != null)
			prepare();
		AppStart.RunUntil(() => Program.Find("MainMenu/PlayButton") != null, 10f);
		Program.Click("MainMenu/PlayButton");
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "MapScreen", 10f));
	}

	// The same with the given A/B features on, read from the user resources that the Swrve stand-in's setting names.
	static void ToMapWithFeatures(Action prepare, params string[] features)
	{
		string file = Path.Combine(Path.GetTempPath(), "economy-features-" + Guid.NewGuid().ToString("N") + ".json");
		File.WriteAllText(file, "{\"features\": {\"item_class\": \"features\", " + string.Join(", ", Array.ConvertAll(features, f => "\"" + f + "\": 1")) + "}}");
		Environment.SetEnvironmentVariable(SwrveSDK.ResourcesPathVariable, file);
		try
		{
			ToMap(prepare);
		}
		finally
		{
			Environment.SetEnvironmentVariable(SwrveSDK.ResourcesPathVariable, null);
		}
	}

	static void Click(string path)
	{
		Program.Click(path);
		AppStart.RunUntil(() => false, 1f);
	}

	// The player opens the coin store and buys a pack; the test's own call pays for it.
	[Fact]
	public void BuyingACoinPackInTheStoreAddsItsCoins()
	{
		ToMap();
		Click("TopBar/Coins/AddButton");
		int coins = HomePlayerProfile.Player.VirtualCurrency;

		InAppPurchasesManager.Instance.TestPayNextPurchase = true;
		Click("GetCoinsMenu/Item2/BuyButton");

		Assert.Equal(coins + 120, HomePlayerProfile.Player.VirtualCurrency);
		Assert.Equal("IAPResultPopup", AppStart.CurrentViewName());
		Assert.True(Program.Find("IAPResultPopup/SuccessPanel").activeSelf);
		Assert.Contains(Swrve().QueuedEvents, e => e.StartsWith("iap ") && e.Contains("\"iap002\""));
		Click("IAPResultPopup/CloseButton");
		Click("GetCoinsMenu/CloseButton");
		Assert.True(AppStart.RunUntil(() => Program.Find("TopBar/Coins/Amount").GetComponent<tk2dTextMesh>().text == (coins + 120).ToString(), 10f));
	}

	// A purchase the player cancels in the coin store closes its result popup, back to the store, and gives no coins.
	[Fact]
	public void ACancelledPurchaseInTheStoreClosesItsPopupAndGivesNoCoins()
	{
		ToMap();
		Click("TopBar/Coins/AddButton");

		InAppPurchasesManager.Instance.TestCancelNextPurchase = true;
		Click("GetCoinsMenu/Item4/BuyButton");

		Assert.Equal("GetCoinsMenu", AppStart.CurrentViewName());
		Assert.Equal(0, HomePlayerProfile.Player.VirtualCurrency);
		Assert.DoesNotContain(Swrve().QueuedEvents, e => e.StartsWith("iap "));
	}

	// Coins buy a virtual item, which is delivered; without enough coins nothing changes.
	[Fact]
	public void SpendingCoinsDeliversTheItemOnlyWhenThePlayerHasEnough()
	{
		AppStart.ToMainMenu();
		HomePlayerProfile.Player.AddVirtualCurrency(25);
		int powerUps = HomePlayerProfile.Powerup.GetPowerUpCount("Rainbowfy");

		Assert.True(PurchasesManager.Instance.Purchase("RainbowfyPowerUp", 2));
		Assert.False(PurchasesManager.Instance.Purchase("RainbowfyPowerUp"));

		Assert.Equal(5, HomePlayerProfile.Player.VirtualCurrency);
		Assert.Equal(powerUps + 6, HomePlayerProfile.Powerup.GetPowerUpCount("Rainbowfy"));
		Assert.Single(Swrve().QueuedEvents.FindAll(e => e.StartsWith("purchase ")));
	}

	// Lives come back one every 20 minutes from the saved timer start, the leftover carried.
	[Fact]
	public void LivesRegenerateFromTheSavedTimer()
	{
		ToMap();
		HomePlayerProfile.Player.Lives = 1;
		AppStart.RunUntil(() => false, 0.1f);
		HomePlayerProfile.Player.NewLifeTimerStart -= TimeSpan.FromMinutes(45);
		AppStart.RunUntil(() => false, 0.1f);

		Assert.Equal(3, HomePlayerProfile.Player.Lives);
		Assert.InRange(LifeSystem.Instance.TimeLeftBeforeNextLife.TotalMinutes, 14.9, 15.1);
	}

	// A level left without ending it (the app closed in the level) costs a life when the next session starts.
	[Fact]
	public void ALevelLeftUnfinishedCostsALifeAtTheNextSession()
	{
		ToMap(() => HomePlayerProfile.Game.ShouldLoseLifeAtLaunch = true);

		Assert.Equal(4, HomePlayerProfile.Player.Lives);
		Assert.False(HomePlayerProfile.Game.ShouldLoseLifeAtLaunch);
	}

	// The lives menu refills the missing lives for coins, after the player confirms.
	[Fact]
	public void RefillingLivesInTheLivesMenuCostsCoinsPerMissingLife()
	{
		ToMap();
		HomePlayerProfile.Player.Lives = 2;
		HomePlayerProfile.Player.AddVirtualCurrency(40);
		Click("TopBar/Lives/AddButton");
		Click("BuyLivesMenu/RefillButton");
		Click("GenericPopup/OkButton");

		Assert.Equal(5, HomePlayerProfile.Player.Lives);
		Assert.Equal(40 - 3 * 12, HomePlayerProfile.Player.VirtualCurrency);
		Assert.Equal("5", Program.Find("TopBar/Lives/Amount").GetComponent<tk2dTextMesh>().text);
	}

	// Extending the pool without enough coins sends the player to the coin store; with them, the pool grows and fills,
	// and lives already above it are kept.
	[Theory]
	[InlineData(1, 8)]
	[InlineData(10, 10)]
	public void ExtendingTheLifePoolNeedsItsPriceInCoins(int lives, int livesAfter)
	{
		ToMap();
		HomePlayerProfile.Player.Lives = lives;
		ViewManager.Instance.ShowView("BuyLivesMenu");
		Click("BuyLivesMenu/LifePoolButton");
		Click("GenericPopup/OkButton");
		Assert.Equal("GetCoinsMenu", AppStart.CurrentViewName());
		Assert.Equal(5, HomePlayerProfile.Player.MaxLives);

		Click("GetCoinsMenu/CloseButton");
		HomePlayerProfile.Player.AddVirtualCurrency(30);
		Click("BuyLivesMenu/LifePoolButton");
		Click("GenericPopup/OkButton");

		Assert.Equal(8, HomePlayerProfile.Player.MaxLives);
		Assert.Equal(livesAfter, HomePlayerProfile.Player.Lives);
		Assert.Equal(0, HomePlayerProfile.Player.VirtualCurrency);
	}

	// With the feature on and its minimum level completed, the map offers the starter pack and its text.
	// Buying the offer: paid by the test's own call, it gives its contents, counts the purchase and hides the map's
	// button at the limit of one; unpaid, the result popup says so and nothing is given or counted.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TheStarterPackGivesItsContentsOnlyWhenPaid(bool paid)
	{
		ToMapWithFeatures(() => HomePlayerProfile.Progression.SetLevelIsCompleted("Level 3", true), "StarterPack");
		Click("MapScreen/StarterPackButton");
		Assert.Equal("Coins and power-ups to get you started", Program.Find("GetStarterPack/Description").GetComponent<tk2dTextMesh>().text);
		int coins = HomePlayerProfile.Player.VirtualCurrency;
		int rainbowfies = HomePlayerProfile.Powerup.GetPowerUpCount("Rainbowfy");

		InAppPurchasesManager.Instance.TestPayNextPurchase = paid;
		Click("GetStarterPack/BuyButton");

		Assert.Equal(coins + (paid ? 100 : 0), HomePlayerProfile.Player.VirtualCurrency);
		Assert.Equal(rainbowfies + (paid ? 3 : 0), HomePlayerProfile.Powerup.GetPowerUpCount("Rainbowfy"));
		Assert.Equal(paid ? 1 : 0, HomePlayerProfile.Progression.GetPurchaseCountForSpecialOffer("StarterPack1"));
		Assert.True(Program.Find(paid ? "IAPResultPopup/SuccessPanel" : "IAPResultPopup/FailurePanel").activeSelf);
		Assert.Equal(paid, Program.Find("MapScreen/StarterPackButton") == null);
	}

	// The offer stays hidden while its level is not completed, or with the feature off.
	[Theory]
	[InlineData("Level 2", "StarterPack")]
	[InlineData("Level 3", "WheelOfSmek")]
	public void TheStarterPackStaysHiddenWithoutItsLevelOrFeature(string completedLevel, string feature)
	{
		ToMapWithFeatures(() => HomePlayerProfile.Progression.SetLevelIsCompleted(completedLevel, true), feature);

		Assert.Null(Program.Find("MapScreen/StarterPackButton"));
	}

	// A watched video's reward (the message the video sends the map) gives coins and shows the reward popup.
	[Fact]
	public void AWatchedVideoOnTheMapGivesItsCoins()
	{
		ToMap();
		MapScreen.Instance.SendMessage("GiveTheaterSmekCoins", 15);
		AppStart.RunUntil(() => false, 1f);

		Assert.Equal(15, HomePlayerProfile.Player.VirtualCurrency);
		Assert.Equal("RewardItemPopup", AppStart.CurrentViewName());
		Assert.Contains(Swrve().QueuedEvents, e => e.StartsWith("currency_given ") && e.Contains("15"));
	}

	// In a level, a video watched from the fail screen (its message to the screen) adds the fail reward's moves.
	[Fact]
	public void AWatchedVideoOnTheFailScreenAddsMoves()
	{
		ToMap(() => HomePlayerProfile.Progression.SetLevelIsCompleted("Level 1", true));
		Click("MapScreen/Level2");
		Click("SelectCharacterPopup/PlayButton");
		Assert.True(AppStart.RunUntil(() => GameFlowManager.Instance.CurrentState == GameFlowManager.GameFlowStates.InLevel, 10f));
		LimitedMoves moves = (LimitedMoves)LevelManager.Instance.Level.Restriction;
		int before = moves.MovesLeft;
		ViewManager.Instance.ShowView("LevelFailContinue").SendMessage("GiveTheaterMoves", 1);
		AppStart.RunUntil(() => false, 3f);

		Assert.Equal(before + 5, moves.MovesLeft);
		Assert.Contains(Swrve().QueuedEvents, e => e.StartsWith("event ") && e.Contains("video_ad.level"));
	}

	// A tap on the wheel button's spot: the button's item answers wherever it sits, only while it is shown.
	static void TapWheelButton()
	{
		Program.Find("MapScreen/WheelOfSmekButton").GetComponentsInChildren<tk2dUIItem>(true)[0].SimulateClick();
		AppStart.RunUntil(() => false, 1f);
	}

	// The wheel button on the map (the wheel's bundle on the device) opens the wheel; a spin lands on the saved target slot (the last
	// reward's slot when the saved one lies past it), gives its reward and starts the cooldown.
	[Theory]
	[InlineData(1, "Rainbowfy1")]
	[InlineData(5, "Coins50")]
	public void SpinningTheWheelGivesTheRewardOfItsTargetSlot(int targetSlot, string lastReward)
	{
		ToMapWithFeatures(() =>
		{
			AppStart.WheelOfSmekBundleOnDevice();
			HomePlayerProfile.WheelOfSmek.RewardSelection = new List<string> { "Life1", "Coins50", "Coins10", lastReward };
			HomePlayerProfile.WheelOfSmek.TargetSlot = targetSlot;
		}, "WheelOfSmek");
		Assert.Contains("Wheel unlocked: Wheel of Smek", LevelJobTests.WinFirst("Levels/Level5"));
		int coins = HomePlayerProfile.Player.VirtualCurrency;
		TapWheelButton();
		Assert.True(AppStart.RunUntil(() => Program.Find("WheelOfSmekManager/PlayButton") != null && WheelHUD.Instance != null, 15f));
		AppStart.RunUntil(() => false, 3f);
		Click("WheelOfSmekManager/PlayButton");
		Assert.True(AppStart.RunUntil(() => HomePlayerProfile.WheelOfSmek.AvailabilityTimerStart != DateTime.MinValue, 60f));

		Assert.Equal(coins + 50, HomePlayerProfile.Player.VirtualCurrency);
		Assert.Empty(HomePlayerProfile.WheelOfSmek.RewardSelection);
		Click("WheelHUD/ExitButton");
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "MapScreen", 15f));
	}

	// The wheel button's other states: cooling down after a spin, locked behind the first gate, its bundle not on the device,
	// or hidden before the first gate (a tap on its spot does nothing).
	[Theory]
	[InlineData(true, true, true, "GenericPopup")]
	[InlineData(false, false, false, "UnlockWheelOfSmekPopup")]
	[InlineData(true, false, false, "CDN_MoreLevel")]
	[InlineData(false, false, false, "MapScreen")]
	public void TheWheelButtonKeepsThePlayerOutUntilTheWheelIsAvailable(bool unlocked, bool downloaded, bool spunNow, string view)
	{
		ToMapWithFeatures(() =>
		{
			if (view != "MapScreen")
				HomePlayerProfile.Progression.AddTriggeredProgressionGate("ProgressionGate_01");
			if (downloaded)
				AppStart.WheelOfSmekBundleOnDevice();
			if (spunNow)
				HomePlayerProfile.WheelOfSmek.SetAsUnavailable();
		}, "WheelOfSmek");
		if (unlocked)
			LevelJobTests.WinFirst("Levels/Level5");
		TapWheelButton();

		Assert.Equal(view, AppStart.CurrentViewName());
		Assert.Equal(GameFlowManager.GameFlowStates.InMenus, GameFlowManager.Instance.CurrentState);
	}

	// Enters a level from the map with the first character and wins it (the debug menu's win).
	static void WinLevel(int number)
	{
		Click("MapScreen/Level" + number);
		Click("SelectCharacterPopup/PlayButton");
		Assert.True(AppStart.RunUntil(() => GameFlowManager.Instance.CurrentState == GameFlowManager.GameFlowStates.InLevel, 10f));
		AppStart.RunUntil(() => false, 3f);
		LevelManager.Instance.ForceWin();
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "LevelPassMenu", 30f));
	}

	// Winning level 4 unlocks the mystery box; its first box comes in the next level, and
	// winning that level gives one of the box's gifts (10 coins, or a life, which goes to the inbox when lives are full).
	// Without the box, a win gives nothing.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void WinningALevelGivesTheMysteryBoxGiftOnlyOnceTheBoxIsUnlocked(bool unlocked)
	{
		ToMap(() =>
		{
			for (int level = 1; level <= 3; level++)
				HomePlayerProfile.Progression.SetLevelIsCompleted("Level " + level, true);
		});
		if (unlocked)
			Assert.Contains("Mystery box unlocked: Mystery box", LevelJobTests.WinFirst("Levels/Level4"));
		int coins = HomePlayerProfile.Player.VirtualCurrency;
		WinLevel(2);

		int gifts = (HomePlayerProfile.Player.VirtualCurrency - coins) / 10 + HomePlayerProfile.Messages.GetMessages().Count;
		Assert.Equal(unlocked ? 1 : 0, gifts);
		Assert.False(HomePlayerProfile.MysteryBox.MysteryBoxNeedsToBeForced);
	}

	// With the wheel's bundle on the device, levels 1 to 4 won in turn each lead back to the map; level
	// 4's win reaches the gate: shown on the map with its six-day clock and first challenge; clicking it opens its popup.
	[Fact]
	public void WinningLevel4ReachesTheGateOnTheMapWithItsPopup()
	{
		ToMap(AppStart.WheelOfSmekBundleOnDevice);
		for (int level = 1; level <= 4; level++)
		{
			WinLevel(level);
			AppStart.RunUntil(() => Program.Find("LevelPassMenu/NextButton") != null, 10f);
			Click("LevelPassMenu/NextButton");
			Assert.True(AppStart.RunUntil(() => Program.Find("MapScreen/Level" + level) != null, 30f));
		}
		Click("MapScreen/ProgressionGate_01");

		Assert.True(HomePlayerProfile.Progression.ProgressionGate);
		Assert.Equal("ProgressionGate_01", HomePlayerProfile.Progression.ProgressionGateId);
		Assert.InRange(new DateTime(HomePlayerProfile.Progression.ProgressionGateAutoUnlockTick) - DateTime.UtcNow, TimeSpan.FromDays(5.99), TimeSpan.FromDays(6));
		Assert.True(HomePlayerProfile.Progression.IsSlushiousChallengeUnlocked("Challenge1"));
		Assert.True(Program.Find("ProgressionGate_01/Gate") != null);
		Assert.Equal("ProgressionGatePopupNoFBRequest", AppStart.CurrentViewName());
		Assert.Contains(Swrve().QueuedEvents, e => e.StartsWith("event ") && e.Contains("ProgressionGate_01"));
	}

	// The gate by coins: "unlock now" in the gate popup, short of its price, opens the coin store; a pack bought there
	// (paid by the test's own call) closes the store, pays the price and opens the gate, closing both popups; level 5
	// is then played from the map.
	[Fact]
	public void UnlockingTheGateNowWithCoinsBoughtInTheStoreOpensIt()
	{
		ToMap(() =>
		{
			AtTheGate(5);
			AppStart.WheelOfSmekBundleOnDevice();
		});
		Click("MapScreen/ProgressionGate_01");
		Click("ProgressionGatePopupNoFBRequest/UnlockGateNowButton");
		Click("UnlockGateNowPopup/UnlockButton");
		Assert.Equal("GetCoinsMenu", AppStart.CurrentViewName());
		Assert.True(HomePlayerProfile.Progression.ProgressionGate);

		InAppPurchasesManager.Instance.TestPayNextPurchase = true;
		Click("GetCoinsMenu/Item2/BuyButton");
		Click("IAPResultPopup/CloseButton");

		Assert.False(HomePlayerProfile.Progression.ProgressionGate);
		Assert.Equal(120 - 15, HomePlayerProfile.Player.VirtualCurrency);
		Assert.Contains(Swrve().QueuedEvents, e => e.Contains("gameplay.gate.unlocked.ProgressionGate_01"));
		Assert.Null(Program.Find("ProgressionGatePopupNoFBRequest/UnlockGateNowButton"));
		Click("MapScreen/Level5");
		Assert.Equal("SelectCharacterPopup", AppStart.CurrentViewName());
	}

	// A returning player stopped at the first gate, which opens by itself in the given days.
	static void AtTheGate(int daysLeft)
	{
		HomePlayerProfile.Progression.ProgressionGate = true;
		HomePlayerProfile.Progression.ProgressionGateId = "ProgressionGate_01";
		HomePlayerProfile.Progression.AddTriggeredProgressionGate("ProgressionGate_01");
		HomePlayerProfile.Progression.ProgressionGateAutoUnlockTick = DateTime.UtcNow.AddDays(daysLeft).Ticks;
	}

	// A gate opens by itself when the session starts after its auto-unlock time, not before.
	[Theory]
	[InlineData(-1, false)]
	[InlineData(1, true)]
	public void TheGateOpensByItselfOnceItsTimeHasPassed(int daysLeft, bool stillClosed)
	{
		ToMap(() =>
		{
			AtTheGate(daysLeft);
		});

		Assert.Equal(stillClosed, HomePlayerProfile.Progression.ProgressionGate);
		Assert.Equal(stillClosed ? "ProgressionGate_01" : "", HomePlayerProfile.Progression.ProgressionGateId);
	}

	// Winning level 3 unlocks its coins; back on the map their popup shows, and closing it lets the
	// coin counter show them. A second win gives them no more.
	[Fact]
	public void ALevelsUnlockedCoinsShowInAPopupOnTheMap()
	{
		ToMap(() =>
		{
			HomePlayerProfile.Progression.SetLevelIsCompleted("Level 1", true);
			HomePlayerProfile.Progression.SetLevelIsCompleted("Level 2", true);
		});
		WinLevel(3);
		AppStart.RunUntil(() => Program.Find("LevelPassMenu/NextButton") != null, 10f);
		Click("LevelPassMenu/NextButton");
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "RewardItemPopup", 30f));
		Assert.Equal(20, RewardFeedBackManager.Instance.VirtualCurrencyPendingFeedback);
		Assert.Equal("+20", Program.Find("RewardItemPopup/CoinPlusQuantity").GetComponent<tk2dTextMesh>().text);
		Assert.Equal("0", Program.Find("TopBar/Coins/Amount").GetComponent<tk2dTextMesh>().text);

		Click("RewardItemPopup/NextButton");

		Assert.Equal("MapScreen", AppStart.CurrentViewName());
		Assert.Equal(20, HomePlayerProfile.Player.VirtualCurrency);
		Assert.Equal(0, RewardFeedBackManager.Instance.VirtualCurrencyPendingFeedback);
		Assert.True(AppStart.RunUntil(() => Program.Find("TopBar/Coins/Amount").GetComponent<tk2dTextMesh>().text == "20", 10f));

		// Won again, the level's coins are not given twice.
		WinLevel(3);
		AppStart.RunUntil(() => Program.Find("LevelPassMenu/NextButton") != null, 10f);
		Click("LevelPassMenu/NextButton");
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "MapScreen", 30f));
		AppStart.RunUntil(() => false, 3f);
		Assert.Equal("MapScreen", AppStart.CurrentViewName());
		Assert.Equal(20, HomePlayerProfile.Player.VirtualCurrency);
	}

	// The gate by challenges: the second challenge, due since yesterday, opens in the gate popup; its challenge popup
	// plays it, and winning its level opens the gate. Back on the map, once the car has left the island (its animation's
	// event, the engine's part), the map takes taps again and level 5 is played.
	[Fact]
	public void WinningTheSecondChallengeOpensTheGate()
	{
		ToMap(() =>
		{
			AtTheGate(5);
			HomePlayerProfile.Progression.SetSlushiousChallenge("Challenge1", true, DateTime.UtcNow.AddDays(-1).Ticks, true, true);
			HomePlayerProfile.Progression.SetSlushiousChallenge("Challenge2", false, DateTime.UtcNow.AddHours(-1).Ticks, false, false);
			AppStart.WheelOfSmekBundleOnDevice();
		});
		Click("MapScreen/ProgressionGate_01");
		Assert.True(HomePlayerProfile.Progression.IsSlushiousChallengeUnlocked("Challenge2"));

		Click("ProgressionGatePopupNoFBRequest/PlayNextChallengeButton");
		Click("SlushiousChallengePopup/PlayButton");
		Click("SelectCharacterPopup/PlayButton");
		Assert.True(AppStart.RunUntil(() => GameFlowManager.Instance.CurrentState == GameFlowManager.GameFlowStates.InLevel, 10f));
		Assert.Equal("Challenge 2", LevelManager.Instance.Level.name);
		AppStart.RunUntil(() => false, 3f);
		LevelManager.Instance.ForceWin();
		AppStart.RunUntil(() => !HomePlayerProfile.Progression.ProgressionGate, 30f);

		Assert.False(HomePlayerProfile.Progression.ProgressionGate);
		Assert.True(ProgressionGateManager.Instance.LastGateUnlockedWithSlushious);
		Assert.Contains(Swrve().QueuedEvents, e => e.StartsWith("event ") && e.Contains("ProgressionGate_01") && e.Contains("unlock"));
		Assert.True(AppStart.RunUntil(() => Program.Find("LevelPassSlushiousMenu/NextButton") != null, 10f));
		Click("LevelPassSlushiousMenu/NextButton");
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "NewWorldUnlockedPopup", 30f));
		Click("NewWorldUnlockedPopup/CloseButton");
		AppStart.RunUntil(() => false, 1f);
		Program.Find("ProgressionGate_01/CarLeaving").GetComponent<LevelIslandCarLeaving>().EndReveal();
		Assert.True(AppStart.RunUntil(() => !MapScreen.Instance.Blocker.enabled, 10f));
		Click("MapScreen/Level5");
		Assert.Equal("SelectCharacterPopup", AppStart.CurrentViewName());
	}
}
