using System.Linq;
using UnityEngine;
using Xunit;

// Power-ups, the inbox's extra-life button and the view stack, through the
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

	// Rainbowfy, unlocked with one in stock by winning level 8: a tap on the HUD button activates
	// it, a tap on a bubble makes it a rainbow and spends the power-up, which is back after its cooldown
	// and is recharged for coins.
	[Fact]
	public void RainbowfyTurnsTheTappedBubbleIntoARainbowCoolsDownAndIsRecharged()
	{
		AppStart.ToMainMenu();
		Assert.Contains("Power-up unlocked: Rainbowfy", LevelJobTests.WinFirst("Levels/Level8"));
		GameFlowManager.Instance.SelectedLevel = Resources.Load<Level>("Levels/Level2");
		GameFlowManager.Instance.EnterSelectedLevel();
		AppStart.RunUntil(() => AppStart.CurrentViewName() == "GoalBanner", 30f);
		Program.Click("GoalBanner/PlayButton");
		Assert.True(AppStart.RunUntil(() => LevelManager.Instance.CurrentState == LevelManager.GameLogicStates.Playing, 10f));
		Rainbowfy rainbowfy = LevelManager.Instance.PowerUpOneUI.GetComponent<Rainbowfy>();
		// As the debug menu does, so the board's hint timer does not run out meanwhile.
		rainbowfy.CoolDownInSeconds = 1f;

		Program.Click("Powerups/Rainbowfy");
		Assert.Equal(PowerUp.PowerUpStates.Activated, rainbowfy.CurrentState);
		Boov boov = LevelManager.Instance.Objects.OfType<Boov>().First(b => !b.IsRainbow() && !b.IsObstacle());
		Tap(LevelManager.Instance.GameCamera.WorldToScreenPoint(boov.CachedTransform.position));

		Assert.True(boov.IsRainbow());
		Assert.Equal(PowerUp.PowerUpStates.Cooldown, rainbowfy.CurrentState);
		Assert.Equal(0, HomePlayerProfile.Powerup.GetPowerUpCount("Rainbowfy"));
		Scenes.Run(1.5f);
		Assert.Equal(PowerUp.PowerUpStates.Available, rainbowfy.CurrentState);
		Assert.True(rainbowfy.HasFinishDeactivation);

		// With none left, a tap offers a recharge while the level waits; buying it fills the stock.
		Program.Click("Powerups/Rainbowfy");
		Assert.Equal("RechargePowerUpPopup", AppStart.CurrentViewName());
		Assert.True(LevelManager.Instance.Paused);
		HomePlayerProfile.Player.AddVirtualCurrency(10);
		Program.Click("RechargePowerUpPopup/RechargeButton");
		Scenes.Run(1f);
		Assert.Equal(3, HomePlayerProfile.Powerup.GetPowerUpCount("Rainbowfy"));
		Assert.False(LevelManager.Instance.Paused);
	}

	// A gifted life that did not fit waits in the inbox; its button takes it once there is
	// room, and the inbox rebuilds without it.
	[Fact]
	public void AnExtraLifeInTheInboxIsTakenOnlyWhenThereIsRoom()
	{
		AppStart.ToMainMenu();
		RewardSystemLib.Give(Database.Instance.RewardablesData.GetGivableItemByName("Life1"));
		MessageData message = HomePlayerProfile.Messages.GetMessages().Single();
		ViewManager.Instance.ShowView("MessageCenterPopup");
		Scenes.Run(1f);

		Program.Click("MessageCenterPopup/ExtraLifeMessageButton");
		Assert.True(HomePlayerProfile.Messages.ContainsMessage(message.Id));
		Assert.Equal(0, HomePlayerProfile.Messages.GetNewMessageCount());

		HomePlayerProfile.Player.RemoveLives(1);
		Program.Click("MessageCenterPopup/ExtraLifeMessageButton");
		Scenes.Run(1f);

		Assert.False(HomePlayerProfile.Messages.ContainsMessage(message.Id));
		Assert.Equal(HomePlayerProfile.Player.MaxLives, HomePlayerProfile.Player.Lives);
		Assert.Null(Program.Find("MessageCenterPopup/ExtraLifeMessageButton"));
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
