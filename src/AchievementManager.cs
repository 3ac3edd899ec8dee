/*
 * Reports achievement progress to the platform services manager when a level ends and when a
 * character is unlocked. UpdateEndLevelRelatedAchievements reports first-level and
 * region-completion counters from the ended level's number. It then counts the three-star levels
 * in the region that contains that level and reports the lifetime counters kept in the player
 * profile. It calls SendAchievements once, after all counters are reported. Achievement names are
 * literal strings, so they must match the names registered with the platform. Instance is null
 * until Awake has run on a component.
 */
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
	#region Singleton
	private static AchievementManager sInstance = null;
	public static AchievementManager Instance { get { return sInstance; } }
	#endregion
	
	/// <summary>
	/// Compared directly as a string with Level.LevelNumber, while the integer bounds below are
	/// converted with ToString or compared through ToInt.
	/// </summary>
	private const string kFirstLevelNumber = "1";
	/// <summary>
	/// Each region's bounds are inclusive. By number, Thailand (61-110) lies between Florida and
	/// Boston, so the order of declaration here is not the order of the levels.
	/// </summary>
	private const int kBeginParisLevelNumber = 1;
	private const int kEndParisLevelNumber = 30;
	private const int kBeginFloridaLevelNumber = 31;
	private const int kEndFloridaLevelNumber = 60;
	private const int kBeginBostonLevelNumber = 111;
	private const int kEndBostonLevelNumber = 120;
	private const int kBeginThailandLevelNumber = 61;
	private const int kEndThailandLevelNumber = 110;

	void Awake()
	{
		sInstance = this;
	}
	
	public void UpdateEndLevelRelatedAchievements(Level levelEnded)
	{
		//
		// ATTENTION! Respecter l'orthographe sinon les achievements ne seront pas débloqué et les trophées seront impossible à complété. Exemple : Les achievements 'Complete the first level' et 'Match 1000 Blue tiles' débloqués pour mirrors seront in debloblé dans Facebook!
		//

		if (levelEnded.LevelNumber == kFirstLevelNumber && !levelEnded.IsSlushiousChallenge)
		{
			// Only a first level that is not flagged IsSlushiousChallenge counts. The same step
			// also logs a tutorial analytics event.
			GamePlatformServicesManager.Instance.ReportAchievementCounter("Complete the first level", 1);
			UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("11_complete_level1"));
		}

		// A region's completion counter is reported when the ended level is that region's last
		// one. For example, level "30" reports Paris and "120" reports Boston.
		if (levelEnded.LevelNumber == kEndParisLevelNumber.ToString())
		{
			GamePlatformServicesManager.Instance.ReportAchievementCounter("Complete Paris", 1);
		}
		else if (levelEnded.LevelNumber == kEndFloridaLevelNumber.ToString())
		{
			GamePlatformServicesManager.Instance.ReportAchievementCounter("Complete Florida", 1);
		}
		else if (levelEnded.LevelNumber == kEndBostonLevelNumber.ToString())
		{
			GamePlatformServicesManager.Instance.ReportAchievementCounter("Complete Boston", 1);
		}
		else if (levelEnded.LevelNumber == kEndThailandLevelNumber.ToString())
		{
			GamePlatformServicesManager.Instance.ReportAchievementCounter("Complete Thailand", 1);
		}


		// Starts at 0 on every call and is filled only for the single region range that holds the
		// level. Levels outside all four ranges report no three-star counter.
		int paris3Stars = 0;
		// For example, level 45 fails the Paris test, falls in 31-60, and reports the Florida
		// counter as the number of three-star levels among 31 to 60.
		if(levelEnded.LevelNumber.ToInt() >= kBeginParisLevelNumber && levelEnded.LevelNumber.ToInt() <= kEndParisLevelNumber)
		{
			UpdateProgressCounter(ref paris3Stars, kBeginParisLevelNumber, kEndParisLevelNumber);
			// The value sent is a full recount of the region's three-star levels, such as 12 of
			// 30, not an increment.
			GamePlatformServicesManager.Instance.ReportAchievementCounter("Complete Paris with 3 Stars in every Level", paris3Stars);
		}
		else if (levelEnded.LevelNumber.ToInt() >= kBeginFloridaLevelNumber && levelEnded.LevelNumber.ToInt() <= kEndFloridaLevelNumber)
		{
			UpdateProgressCounter(ref paris3Stars, kBeginFloridaLevelNumber, kEndFloridaLevelNumber);
			GamePlatformServicesManager.Instance.ReportAchievementCounter("Complete Florida with 3 Stars in every Level", paris3Stars);
		}
		else if (levelEnded.LevelNumber.ToInt() >= kBeginBostonLevelNumber && levelEnded.LevelNumber.ToInt() <= kEndBostonLevelNumber)
		{
			UpdateProgressCounter(ref paris3Stars, kBeginBostonLevelNumber, kEndBostonLevelNumber);
			GamePlatformServicesManager.Instance.ReportAchievementCounter("Complete Boston with 3 Stars in every Level", paris3Stars);
		}
		else if (levelEnded.LevelNumber.ToInt() >= kBeginThailandLevelNumber && levelEnded.LevelNumber.ToInt() <= kEndThailandLevelNumber)
		{
			UpdateProgressCounter(ref paris3Stars, kBeginThailandLevelNumber, kEndThailandLevelNumber);
			GamePlatformServicesManager.Instance.ReportAchievementCounter("Complete Thailand with 3 Stars in every Level", paris3Stars);
		}

		// These report lifetime profile totals on every level end, whatever the region.
		UpdateMatchColorAchievements();
		UpdateUseACharacterAbilityAchievements();
		UpdateTotalScoreAchievements();
		UpdateBabiesRescuedAchievements();
		UpdateTapCharacterBellyAchievement();

		GamePlatformServicesManager.Instance.SendAchievements();
	}

	private void UpdateMatchColorAchievements()
	{
		// Integer division by 10, so 1234 blue tiles reports 123. The same value goes to all three
		// tiers of a colour.
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Match 1000 Blue tiles", HomePlayerProfile.Achievements.BlueBoovsMatched / 10);
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Match 10 000 Blue tiles", HomePlayerProfile.Achievements.BlueBoovsMatched / 10);
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Match 100 000 Blue tiles", HomePlayerProfile.Achievements.BlueBoovsMatched / 10);

		GamePlatformServicesManager.Instance.ReportAchievementCounter("Match 1000 Purple tiles", HomePlayerProfile.Achievements.PurpleBoovsMatched / 10);
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Match 10 000 Purple tiles", HomePlayerProfile.Achievements.PurpleBoovsMatched / 10);
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Match 100 000 Purple tiles", HomePlayerProfile.Achievements.PurpleBoovsMatched / 10);

		GamePlatformServicesManager.Instance.ReportAchievementCounter("Match 1000 Orange tiles", HomePlayerProfile.Achievements.OrangeBoovsMatched / 10);
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Match 10 000 Orange tiles", HomePlayerProfile.Achievements.OrangeBoovsMatched / 10);
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Match 100 000 Orange tiles", HomePlayerProfile.Achievements.OrangeBoovsMatched / 10);

		GamePlatformServicesManager.Instance.ReportAchievementCounter("Match 1000 Green tiles", HomePlayerProfile.Achievements.GreenBoovsMatched / 10);
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Match 10 000 Green tiles", HomePlayerProfile.Achievements.GreenBoovsMatched / 10);
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Match 100 000 Green tiles", HomePlayerProfile.Achievements.GreenBoovsMatched / 10);

		GamePlatformServicesManager.Instance.ReportAchievementCounter("Match 1000 Yellow tiles", HomePlayerProfile.Achievements.YellowBoovsMatched / 10);
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Match 10 000 Yellow tiles", HomePlayerProfile.Achievements.YellowBoovsMatched / 10);
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Match 100 000 Yellow tiles", HomePlayerProfile.Achievements.YellowBoovsMatched / 10);

		GamePlatformServicesManager.Instance.ReportAchievementCounter("Match 1000 Pink tiles", HomePlayerProfile.Achievements.PinkBoovsMatched / 10);
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Match 10 000 Pink tiles", HomePlayerProfile.Achievements.PinkBoovsMatched / 10);
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Match 100 000 Pink tiles", HomePlayerProfile.Achievements.PinkBoovsMatched / 10);
	}

	private void UpdateUseACharacterAbilityAchievements()
	{
		// The raw counter goes unchanged to all three tiers.
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Use a character ability 10 times", HomePlayerProfile.Achievements.UseACharacterAbilityCounter);
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Use a character ability 100 times", HomePlayerProfile.Achievements.UseACharacterAbilityCounter);
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Use a character ability 1000 times", HomePlayerProfile.Achievements.UseACharacterAbilityCounter);
	}

	private void UpdateTotalScoreAchievements()
	{
		// Integer division by 10000, so a lifetime score of 2 500 000 reports 250 to each of the
		// three tiers.
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Earn a life time total score of 1 000 000", HomePlayerProfile.Achievements.CumulatedTotalScore / 10000);
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Earn a life time total score of 10 000 000", HomePlayerProfile.Achievements.CumulatedTotalScore / 10000);
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Earn a life time total score of 100 000 000", HomePlayerProfile.Achievements.CumulatedTotalScore / 10000);
	}

	private void UpdateBabiesRescuedAchievements()
	{
		// Raw count of rescued babies, sent to all three tiers.
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Rescue 50 Baby Boovs", HomePlayerProfile.Achievements.BabiesRescued);
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Rescue 100 Baby Boovs", HomePlayerProfile.Achievements.BabiesRescued);
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Rescue 1000 Baby Boovs", HomePlayerProfile.Achievements.BabiesRescued);
	}

	private void UpdateTapCharacterBellyAchievement()
	{
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Tap a characters belly 20 times", HomePlayerProfile.Achievements.TapCharacterBelly);
	}

	/// <summary>
	/// Maps a character name to its unlock achievement; "Smek" reports "Unlock Captain Smek". Any
	/// other name, or a difference in case, reports nothing.
	/// </summary>
	public void UpdateUnlockCharacterAchievements(string name)
	{
		switch (name)
		{
			case "Tip":
				GamePlatformServicesManager.Instance.ReportAchievementCounter("Unlock Tip", 1);
				break;
			case "Smek":
				GamePlatformServicesManager.Instance.ReportAchievementCounter("Unlock Captain Smek", 1);
				break;
			case "Kyle":
				GamePlatformServicesManager.Instance.ReportAchievementCounter("Unlock Kyle", 1);
				break;
			case "Pig":
				GamePlatformServicesManager.Instance.ReportAchievementCounter("Unlock Pig", 1);
				break;
		}
	}

	/// <summary>
	/// Adds one for each level from begin to end, inclusive, that is completed with at least 3
	/// stars. It adds to the incoming value instead of resetting it, so callers pass 0.
	/// </summary>
	private void UpdateProgressCounter(ref int progressCounter, int beginLevelNumber, int endLevelNumber)
	{
		for (int i = beginLevelNumber; i <= endLevelNumber; i++)
		{
			// Levels are looked up by the key "Level " plus the number, such as "Level 31".
			if (HomePlayerProfile.Progression.GetLevelIsCompleted("Level " + i, false) && HomePlayerProfile.Progression.GetLevelStarRating("Level " + i) >= 3)
			{
				progressCounter += 1;
			}
		}
	}
}
