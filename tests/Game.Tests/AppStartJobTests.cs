using UnityEngine;
using Xunit;

// The app starts, creates its services and shows its first screen.
public class AppStartJobTests
{
	[Fact]
	public void StartCreatesTheServicesAndShowsTheMainMenu()
	{
		AppStart.ToMainMenu();

		Assert.Equal("MainMenu", AppStart.CurrentViewName());
		Assert.NotNull(HomePlayerProfile.Instance);
		Assert.NotNull(GameFlowManager.Instance);
		Assert.Equal(GameFlowManager.GameFlowStates.InMenus, GameFlowManager.Instance.CurrentState);
	}

	// On a device set to the regional splash (as the debug menu's UseQuadelioSplash sets it),
	// the start shows the splash, which leads on after its time, or a tap, to the main menu, or to
	// the disclaimer on a device that has not seen it (offline, the splash choice is not looked up),
	// whose OK leads on to the main menu.
	[Theory]
	[InlineData(true, false, "MainMenu")]
	[InlineData(false, true, "IAPDisclaimer")]
	public void TheSplashLeadsOnToTheFirstScreen(bool disclaimerSeen, bool tap, string next)
	{
		AppStart.ToMainMenu();
		AppPersistentData.General.KnowQuadelioSplash = true;
		AppPersistentData.General.IsQuadelioSplash = true;
		AppPersistentData.General.IAPDisclaimerHasBeenSeen = disclaimerSeen;
		Scenes.Run(0.1f);
		AppStart.Restart();
		Scenes.Start();
		EngineHost.SetInternetReachability(NetworkReachability.NotReachable);

		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "SplashScreenQuadelio", 10f));
		EngineHost.PressKey(KeyCode.Escape);
		Scenes.Run(0.5f);
		Assert.Equal("SplashScreenQuadelio", AppStart.CurrentViewName());
		if (tap)
			Program.Click("SplashScreenQuadelio");
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == next, tap ? 0.1f : 5f));
		if (disclaimerSeen)
			return;

		// The disclaimer stays up on Back; OK marks it seen and goes on to the main menu.
		EngineHost.PressKey(KeyCode.Escape);
		Scenes.Run(0.5f);
		Assert.Equal("IAPDisclaimer", AppStart.CurrentViewName());
		Program.Click("IAPDisclaimer/OkButton");
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "MainMenu", 1f));
		Assert.True(AppPersistentData.General.IAPDisclaimerHasBeenSeen);
	}
}
