using UnityEngine;

/// <summary>
/// The rate-this-app prompt of the map. Showing it records the completed-games count; Yes opens the
/// game's download page and No ends the prompts for good, Later leaves them to come back after more
/// games.
/// </summary>
public class RateThisAppPopup : View
{
    private bool _isFirstTime;

    protected override void OnShow()
    {
        _isFirstTime = HomePlayerProfile.RateThisApp.LastRateThisApp == 0;
        HomePlayerProfile.RateThisApp.LastRateThisApp = HomePlayerProfile.Stats.GamesCompleted;
    }

    void OnYesClick()
    {
        HomePlayerProfile.RateThisApp.RateThisAppDone = true;
        Application.OpenURL(BundleVersion.DownloadLink);
        Answer(Analytics.RateThisAppEvent.Answers.Yes);
    }

    void OnNoClick()
    {
        HomePlayerProfile.RateThisApp.RateThisAppDone = true;
        Answer(Analytics.RateThisAppEvent.Answers.No);
    }

    void OnLaterClick()
    {
        Answer(Analytics.RateThisAppEvent.Answers.Later);
    }

    private void Answer(Analytics.RateThisAppEvent.Answers answer)
    {
        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.RateThisAppEvent(answer, _isFirstTime));
        Close();
    }
}
