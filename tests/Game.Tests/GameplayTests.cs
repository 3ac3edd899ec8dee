using System.Linq;
using UnityEngine;
using Xunit;

// Power-ups, the wheel, unlocks after a level, the inbox buttons and the view stack, through the
// scenes the start places.
public class GameplayTests
{
	static void Tap(Vector3 screenPosition)
	{
		EngineHost.SetMousePosition(screenPosition);
		EngineHost.PressMouseButton(0);
		EngineHost.Frame(1f / 30f);
		EngineHost.ReleaseMouseButton(0);
		EngineHost.Frame(1f / 30f);
	}

	// Job 17: a tap on the HUD button activates Rainbowfy, a tap on a bubble makes it a rainbow and
	// spends the power-up, which is back after its cooldown.
	[Fact]
	public void RainbowfyTurnsTheTappedBubbleIntoARainbowThenCoolsDown()
	{
		AppStart.Fresh();
		Scenes.Start("Main");
		Scenes.Run(3f);
		Program.Click("GoalBanner/PlayButton");
		Scenes.Run(5f);
		Assert.Equal(LevelManager.GameLogicStates.Playing, LevelManager.Instance.CurrentState);
		HomePlayerProfile.Powerup.SetPowerUpUnlocked("Rainbowfy", true);
		Rainbowfy rainbowfy = LevelManager.Instance.PowerUpOneUI.GetComponent<Rainbowfy>();

		Program.Click("Powerups/Rainbowfy");
		Assert.Equal(PowerUp.PowerUpStates.Activated, rainbowfy.CurrentState);
		Scenes.Run(1f);
		Boov boov = LevelManager.Instance.Objects.OfType<Boov>().First(b => !b.IsRainbow() && !b.IsObstacle());
		Tap(LevelManager.Instance.GameCamera.WorldToScreenPoint(boov.CachedTransform.position));

		Assert.True(boov.IsRainbow());
		Assert.Equal(PowerUp.PowerUpStates.Cooldown, rainbowfy.CurrentState);
		Assert.Equal(0, HomePlayerProfile.Powerup.GetPowerUpCount("Rainbowfy"));
		Scenes.Run(rainbowfy.CoolDownInSeconds + 1f);
		Assert.Equal(PowerUp.PowerUpStates.Available, rainbowfy.CurrentState);
		Assert.True(rainbowfy.HasFinishDeactivation);
	}

	// Job 29: the wheel reveals its slots, spins to the stored target slot and gives its reward.
	[Fact]
	public void TheWheelStopsOnTheTargetSlotAndGivesItsReward()
	{
		AppStart.Fresh();
		Scenes.Start("WheelOfSmek");
		Scenes.Run(4f);
		Assert.All(WheelOfSmekManager.Instance.Slots, slot => Assert.True(slot.Icon.gameObject.activeSelf));
		RewardablesData rewardables = Database.Instance.RewardablesData;
		int target = HomePlayerProfile.WheelOfSmek.RewardSelection.FindIndex(id => rewardables.GetGivableItemByName(id).ItemType == RewardablesData.GivableItem.Type.Coin);
		int amount = rewardables.GetGivableItemByName(HomePlayerProfile.WheelOfSmek.RewardSelection[target]).Amount;
		HomePlayerProfile.WheelOfSmek.TargetSlot = target;
		int coins = HomePlayerProfile.Player.VirtualCurrency;

		Program.Click("MainSlot/PlayButton");
		Scenes.Run(210f);

		Assert.Equal(coins + amount, HomePlayerProfile.Player.VirtualCurrency);
		Assert.True(WheelOfSmekManager.Instance.Slots[target].Selected);
		Assert.All(WheelOfSmekManager.Instance.Slots, slot => Assert.False(slot.Icon.gameObject.activeSelf));
		Assert.Empty(HomePlayerProfile.WheelOfSmek.RewardSelection);
	}

	// Job 31: the level's unlockable is given once, its popup queued and its coins held back from
	// the counter until the popup closes; a star-only item waits for the stars.
	[Fact]
	public void ALevelUnlocksItsItemOnceAndStarsUnlockTheirs()
	{
		AppStart.ToMainMenu();
		int coins = HomePlayerProfile.Player.VirtualCurrency;

		UnlockLib.UnlockItemsAfterLevel("3");
		UnlockLib.UnlockItemsAfterLevel("3");

		Assert.Equal("Coins3", UnlockLib.GetLevelUnlockableItem("3").Id);
		Assert.Equal(coins + 20, HomePlayerProfile.Player.VirtualCurrency);
		Assert.Equal(20, RewardFeedBackManager.Instance.VirtualCurrencyPendingFeedback);
		Assert.True(RewardFeedBackManager.Instance.HasPendingFeedback);
		Assert.False(HomePlayerProfile.Characters.IsCharacterUnlocked("Smek"));

		HomePlayerProfile.Progression.AddCollectedStars(6);
		UnlockLib.UnlockItemsAfterLevel("4");
		Assert.True(HomePlayerProfile.Characters.IsCharacterUnlocked("Smek"));
	}

	// Job 36: a gifted life that did not fit waits in the inbox; its button takes it once there is
	// room, and the inbox is told to rebuild.
	[Fact]
	public void AnExtraLifeInTheInboxIsTakenOnlyWhenThereIsRoom()
	{
		AppStart.ToMainMenu();
		RewardSystemLib.Give(Database.Instance.RewardablesData.GetGivableItemByName("Life1"));
		MessageData message = HomePlayerProfile.Messages.GetMessages().Single();
		Assert.Equal((int)MessageData.MessageType.ExtraLifeGift, message.Type);
		ExtraLifeMessageButton button = new GameObject("ExtraLifeMessageButton").AddComponent<ExtraLifeMessageButton>();
		button.Id = message.Id;
		tk2dUIItem item = button.gameObject.AddComponent<tk2dUIItem>();
		item.sendMessageTarget = button.gameObject;
		item.SendMessageOnClickMethodName = "OnClick";
		int deletions = 0;
		System.Action counter = () => deletions++;
		MessageButton.OnMessageDeletion += counter;

		item.SimulateClick();
		Assert.True(HomePlayerProfile.Messages.ContainsMessage(message.Id));
		Assert.True(message.Read);

		HomePlayerProfile.Player.RemoveLives(1);
		item.SimulateClick();
		MessageButton.OnMessageDeletion -= counter;

		Assert.False(HomePlayerProfile.Messages.ContainsMessage(message.Id));
		Assert.Equal(HomePlayerProfile.Player.MaxLives, HomePlayerProfile.Player.Lives);
		Assert.Equal(1, deletions);
	}

	// Job 32: from the gate popup, "unlock now" opens the gate for its price and closes both popups;
	// short of coins it opens the coin store and the gate stays.
	[Fact]
	public void UnlockingAGateNowCostsItsPriceAndOpensTheGate()
	{
		AppStart.ToMainMenu();
		HomePlayerProfile.Progression.ProgressionGate = true;
		HomePlayerProfile.Progression.ProgressionGateId = "Gate1";
		ProgressionGatePopup gatePopup = ViewManager.Instance.ShowView("ProgressionGatePopupNoFBRequest") as ProgressionGatePopup;

		gatePopup.UnlockNow();
		ViewManager.Instance.CurrentView.SendMessage("UnlockClicked");
		Scenes.Run(1f);
		Assert.Equal("GetCoinsMenu", ViewManager.Instance.CurrentView.Name);
		Assert.True(HomePlayerProfile.Progression.ProgressionGate);

		ViewManager.Instance.CurrentView.Close();
		Scenes.Run(1f);
		int coins = HomePlayerProfile.Player.VirtualCurrency;
		HomePlayerProfile.Player.AddVirtualCurrency(20);
		UnlockGateNowPopup unlockPopup = ViewManager.Instance.CurrentView as UnlockGateNowPopup;
		unlockPopup.SendMessage("UnlockClicked");
		Scenes.Run(1f);

		Assert.True(unlockPopup.UnlockedGate);
		Assert.False(HomePlayerProfile.Progression.ProgressionGate);
		Assert.Equal(coins + 20 - 15, HomePlayerProfile.Player.VirtualCurrency);
		Assert.Equal("MainMenu", ViewManager.Instance.CurrentView.Name);
	}

	// A popup opens over the screen, a screen hides the one below it, and closing either brings the
	// previous view back.
	[Fact]
	public void PopupsStackOverTheScreenAndScreensReplaceIt()
	{
		AppStart.ToMainMenu();
		View mainMenu = ViewManager.Instance.CurrentView;
		Assert.Equal("MainMenu", mainMenu.Name);

		View about = ViewManager.Instance.ShowView("About");
		Assert.True(mainMenu.gameObject.activeSelf);
		about.Close();
		Scenes.Run(1f);
		Assert.Same(mainMenu, ViewManager.Instance.CurrentView);

		View map = ViewManager.Instance.ShowView("MapScreen");
		Assert.False(mainMenu.gameObject.activeSelf);
		map.Close();
		Scenes.Run(1f);
		Assert.Same(mainMenu, ViewManager.Instance.CurrentView);
		Assert.True(mainMenu.gameObject.activeSelf);
	}
}
