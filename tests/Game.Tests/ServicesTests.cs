/*
 * Checks two app-wide services, each built on bare GameObjects after an engine reset. An analytics
 * event is routed through a Swrve adapter into the Swrve SDK's queue, and localization lookups are
 * made in the default language.
 */
using Analytics;
using UnityEngine;
using Xunit;

public class ServicesTests
{
	[Fact]
	public void AnEventLoggedThroughTheAnalyticsServiceIsQueuedBySwrve()
	{
		EngineHost.Reset();
		SwrveService swrve = new GameObject("SwrveService").AddComponent<SwrveService>();
		UnityService<AnalyticsService>.Instantiate();
		// The adapter wraps this Swrve instance's Analytics, so the service's events land in
		// swrve.SDK's queue.
		UnityService<AnalyticsService>.Instance.RegisterAdapter(new HomeSwrveAnalyticsAdapter(swrve.Analytics));

		UnityService<AnalyticsService>.Instance.LogEvent(new TutorialEvent("FirstMatch"));

		Assert.True(UnityServiceManager.Instance.Services.Contains("AnalyticsService"));
		Assert.Contains(swrve.SDK.QueuedEvents, e => e.StartsWith("event ") && e.Contains("\"gameplay.tutorial.FirstMatch\""));
	}

	[Fact]
	public void LocalizationGivesTheTextOfAKeyInTheCurrentLanguageAndTheKeyItselfWhenItHasNone()
	{
		EngineHost.Reset();
		SellariaLocalization localization = new GameObject("Localization").AddComponent<SellariaLocalization>();

		Assert.Equal("English", SellariaLocalization.Instance.CurrentLanguage);
		Assert.Equal("Level 7", string.Format(localization.GetValue("HUD_Level"), 7));
		Assert.Equal("No_Such_Key", localization.GetValue("No_Such_Key"));
	}
}
