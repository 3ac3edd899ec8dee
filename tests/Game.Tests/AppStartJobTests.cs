using Xunit;

// Job 1 and 2: the app starts, creates its services and shows its first screen.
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
}
