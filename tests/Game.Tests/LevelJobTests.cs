/*
 * Drives levels end to end: each test starts the app at the main menu, may change the profile,
 * enters a level through the game flow singleton, then clicks UI paths and feeds mouse input frame
 * by frame. The helpers build on one another: EnterLevel waits for the goal banner, Play closes it
 * and waits for the Playing state, LayOut moves boovs into a touching grid, and Drag links them
 * and waits until Settled. WinFirst runs inside EnterLevel's before action so a profile already
 * holds earlier wins and their rewards when the level loads. Assertions read the LevelManager
 * singleton, the player profile, the current view and the queued analytics events.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// A level of the "Main" scene, entered the way the map does (SelectedLevel, then
// EnterSelectedLevel) and played through the game's own mouse input over the boovs' screen points.
public partial class LevelJobTests
{
	/// <summary>
	/// Reads LevelManager.Instance on every use, so after a restart it returns whatever instance is
	/// current then.
	/// </summary>
	static LevelManager Level { get { return LevelManager.Instance; } }

	/// <summary>
	/// Each frame advances 1/30 s, so Frames(30) is one second of game time and Frames(90) three.
	/// </summary>
	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			EngineHost.Frame(1f / 30f);
	}

	// Starts the app and enters a level: runs until its goal banner (or the given sign) shows.
	static void EnterLevel(string path, System.Action before = null, System.Func<bool> shown = null)
	{
		// The app is back at the main menu before the before action runs, so profile changes made
		// there are in place when the session starts and the level loads.
		AppStart.ToMainMenu();
		if (before != null)
			before();
		// A fixed seed, set before the session and the level start, makes the level's random draws
		// repeat from run to run, which exact counts such as a score of 30 or 40 objects need.
		UnityEngine.Random.seed = 7;
		GameFlowManager.Instance.StartGameSession();
		GameFlowManager.Instance.SelectedLevel = Resources.Load<Level>(path);
		GameFlowManager.Instance.EnterSelectedLevel();
		// Without a shown sign, this waits for the GoalBanner view; if nothing shows within 30
		// seconds, the assertion fails the test.
		Assert.True(AppStart.RunUntil(shown ?? (() => AppStart.CurrentViewName() == "GoalBanner"), 30f));
		// A further second lets the banner finish appearing before a test clicks on it.
		Frames(30);
	}

	// A level the player won before (the debug menu's win), entered as EnterLevel does; back on the map,
	// the reward popups it brings are read ("title: name") and closed with Next.
	internal static List<string> WinFirst(string path)
	{
		// Cleared so the profile counts as a returning player's; a first-time player's first map
		// goes straight into level 1 instead.
		HomePlayerProfile.Progression.FirstTimeEver = false;
		GameFlowManager.Instance.StartGameSession();
		GameFlowManager.Instance.SelectedLevel = Resources.Load<Level>(path);
		GameFlowManager.Instance.EnterSelectedLevel();
		// This waits only for the InLevel state, not the banner, then lets three seconds pass
		// before the debug win.
		Assert.True(AppStart.RunUntil(() => GameFlowManager.Instance.CurrentState == GameFlowManager.GameFlowStates.InLevel, 30f));
		Frames(90);
		Level.ForceWin();
		Assert.True(AppStart.RunUntil(() => Program.Find("LevelPassMenu/NextButton") != null, 30f));
		Program.Click("LevelPassMenu/NextButton");
		Assert.True(AppStart.RunUntil(() => GameFlowManager.Instance.CurrentState == GameFlowManager.GameFlowStates.InMenus, 30f));
		List<string> rewards = new List<string>();
		// Each pass waits up to 5 seconds for a reward popup; once none comes, RunUntil returns
		// false and the loop ends, so a win with no rewards returns an empty list.
		while (AppStart.RunUntil(() => AppStart.CurrentViewName() == "RewardItemPopup", 5f))
		{
			RewardItemPopup popup = (RewardItemPopup)ViewManager.Instance.CurrentView;
			// Entries read like "Booster unlocked: Extra moves", the form the booster test looks
			// for.
			rewards.Add(popup.Title.text + ": " + popup.ItemName.text);
			Program.Click("RewardItemPopup/NextButton");
			// A second after Next gives the following popup time to open before the next wait.
			Frames(30);
		}
		return rewards;
	}

	// Closes the goal banner with its Play button and waits until the board is filled and playing.
	static void Play()
	{
		// Play is only reachable from the banner EnterLevel waited for; the five frames after
		// Playing let the board start its input.
		Program.Click("GoalBanner/PlayButton");
		Assert.True(AppStart.RunUntil(() => Level.CurrentState == LevelManager.GameLogicStates.Playing, 30f));
		Frames(5);
	}

	static bool Settled()
	{
		// Settled means not cascading and every object stable; with no objects, All is true and
		// only the state decides.
		return Level.CurrentState != LevelManager.GameLogicStates.Cascading && Level.Objects.All(o => o.IsStable);
	}

	// Nothing simulates physics, so the fall that would bring boovs together is done here: the
	// first boov of the colour and the next ones (or rainbows) are laid side by side, touching.
	static Boov[] LayOut(Boov.Colors color, int count)
	{
		// The exact type check leaves out subclasses of Boov, such as the mystery box, which a
		// test appends itself.
		List<Boov> boovs = Level.Objects.OfType<Boov>().Where(b => b.GetType() == typeof(Boov) && b.Color == color).ToList();
		// The result is the first boov of the colour, then its other boovs, then any plain
		// rainbows, cut to count; a rainbow is never first, so the link always starts on the real
		// colour.
		boovs = boovs.Take(1).Concat(boovs.Skip(1).Concat(Level.Objects.OfType<Boov>().Where(b => b.GetType() == typeof(Boov) && b.Color == Boov.Colors.Rainbow))).Take(count).ToList();
		// Fails the test when the board holds too few candidates.
		Assert.Equal(count, boovs.Count);
		Vector3 centre = Level.GameCamera.transform.position;
		for (int i = 0; i < count; i++)
			boovs[i].transform.position = new Vector3(centre.x - 2f + (i % 5) * 0.95f, centre.y - 2f - (i / 5) * 0.95f, 0f);
		return boovs.ToArray();
	}

	// Presses on the first boov, drags over the others and releases, a frame each, then lets the cascade run.
	static void Drag(params Boov[] boovs)
	{
		Camera camera = Level.GameCamera;
		// The press lands on the first boov, and the loop then visits it again before moving on,
		// so every boov gets one frame under the pointer.
		EngineHost.SetMousePosition(camera.WorldToScreenPoint(boovs[0].transform.position));
		EngineHost.PressMouseButton(0);
		foreach (Boov boov in boovs)
		{
			EngineHost.SetMousePosition(camera.WorldToScreenPoint(boov.transform.position));
			Frames(1);
		}
		EngineHost.ReleaseMouseButton(0);
		// One frame after the release lets the game take the link before the cascade is waited
		// for.
		Frames(1);
		// The wait's result is not asserted, so a board still moving after 10 seconds does not
		// fail here; the test's own checks do.
		AppStart.RunUntil(Settled, 10f);
	}

	static List<string> Events()
	{
		// Tests search these queued entries for quoted event names such as "gameplay.level.start".
		return Object.FindObjectOfType<SwrveService>().SDK.QueuedEvents;
	}

	static Boov.Colors CommonColor()
	{
		// Picks the most numerous non-rainbow colour; on a tie, the stable sort keeps the group
		// met first, and a board with no such boov makes First throw.
		return Level.Objects.OfType<Boov>().Where(b => b.Color != Boov.Colors.Rainbow).GroupBy(b => b.Color).OrderByDescending(g => g.Count()).First().Key;
	}

	[Fact]
	public void LoadingALevelPlacesItsCharacterGoalsAndBanner()
	{
		EnterLevel("Levels/Level2");

		Assert.Equal("2", Level.Level.LevelNumber);
		Assert.Equal(GameFlowManager.GameFlowStates.InLevel, GameFlowManager.Instance.CurrentState);
		Assert.Equal("Oh", Level.CurrentCharacter.name);
		Assert.IsType<MatchGoal>(Level.Level.Goals[0]);
		Assert.Equal(15, ((LimitedMoves)Level.Level.Restriction).MovesLeft);
		// Entering the level counts as one game started on this profile.
		Assert.Equal(1, HomePlayerProfile.Stats.GamesStarted);
		Assert.Contains(Events(), e => e.Contains("\"gameplay.level.start\""));
		Assert.Equal("12", Program.Find("GoalBanner/MatchGoalUI/Text").GetComponent<tk2dTextMesh>().text);
		Assert.Equal(Boov.GetColorFromBoovColors(Boov.Colors.Red), Program.Find("GoalBanner/MatchGoalUI/Icon").GetComponent<tk2dSprite>().color);
		Assert.NotNull(Level.BackgroundMeshRenderer.material.mainTexture);
	}

	[Fact]
	public void LinkingRedBoovsClearsThemScoresAndCountsTheMatchGoal()
	{
		EnterLevel("Levels/Level2");
		Play();
		Boov[] linked = LayOut(Boov.Colors.Red, 3);

		Drag(linked);

		// Three linked reds give a score of 30, take one of level 2's 15 moves and count 3 toward
		// the match goal; the count of 40 is the board after its refill.
		Assert.Equal(30, Level.CurrentScore);
		Assert.Equal(14, ((LimitedMoves)Level.Level.Restriction).MovesLeft);
		Assert.Equal(3, Level.Level.Goals[0].GetCompletedValue());
		Assert.Equal(40, Level.Objects.Count);
	}

	[Fact]
	public void BuyingTheMovesBoosterOnTheGoalBannerSpendsCoinsAndAddsMoves()
	{
		// Winning level 10 first unlocks the moves booster, and the 10 added coins cover it.
		EnterLevel("Levels/Level2", () => { WinFirst("Levels/Level10"); HomePlayerProfile.Player.AddVirtualCurrency(10); });
		int coins = HomePlayerProfile.Player.VirtualCurrency;

		Program.Click("GoalBanner/Booster1");
		Frames(90);

		// The booster costs 6 coins and raises the moves from 15 to 20.
		Assert.Equal(coins - 6, HomePlayerProfile.Player.VirtualCurrency);
		Assert.Equal(20, ((LimitedMoves)Level.Level.Restriction).MovesLeft);
		Assert.Contains(Events(), e => e.Contains("\"usage.booster\""));
	}

	[Fact]
	public void ABoosterWithoutEnoughCoinsOpensTheCoinStoreAndGivesNothing()
	{
		// Here no coins are added, so the unlocked booster cannot be paid for and the moves stay
		// at 15.
		EnterLevel("Levels/Level2", () => Assert.Contains("Booster unlocked: Extra moves", WinFirst("Levels/Level10")));

		Program.Click("GoalBanner/Booster1");
		Frames(5);

		Assert.Equal("GetCoinsMenu", AppStart.CurrentViewName());
		Assert.Equal(15, ((LimitedMoves)Level.Level.Restriction).MovesLeft);
	}

	// Links five boovs at a time until the score goal of level 1 (300) is met.
	static void PlayToTheScoreGoal()
	{
		// CommonColor is asked again for each drag because the board changes; the cap of 10 drags
		// ends the loop even if 300 is never reached.
		for (int i = 0; i < 10 && Level.CurrentScore < 300; i++)
			Drag(LayOut(CommonColor(), 5));
	}

	[Fact]
	public void MeetingTheGoalsWinsTheLevelWithStarsBestScoreAndThePassMenu()
	{
		EnterLevel("Levels/Level1");
		// Before play the banner shows the goal as 0/300; after play the HUD shows the current
		// score in the same form.
		Assert.Equal("0/300", Program.Find("GoalBanner/EarnMinimumScoreUI/Text").GetComponent<tk2dTextMesh>().text);
		Play();

		PlayToTheScoreGoal();
		Assert.Equal(Level.CurrentScore + "/300", Program.Find("HUD/EarnMinimumScoreUI/Text").GetComponent<tk2dTextMesh>().text);

		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "LevelPassMenu", 30f));
		Assert.Equal(LevelManager.GameCompletionStates.Completed, Level.CompletionState);
		Assert.True(HomePlayerProfile.Progression.GetLevelIsCompleted("Level 1", true));
		Assert.Equal(Level.CurrentScore, HomePlayerProfile.Progression.GetLevelBestScore("Level 1"));
		Assert.Equal(Level.Level.GetStarRatingForScore(Level.CurrentScore), HomePlayerProfile.Progression.GetLevelStarRating("Level 1"));
		Assert.True(HomePlayerProfile.Progression.GetLevelStarRating("Level 1") >= 1);
		Assert.Contains(Events(), e => e.Contains("\"gameplay.level.complete"));

		Assert.True(AppStart.RunUntil(() => Program.Find("LevelPassMenu/NextButton") != null, 15f));
		Program.Click("LevelPassMenu/NextButton");
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "MapScreen", 30f));
	}

	// Retry on the pass menu plays the level again; the tally of a lower second win shows that
	// win's score and no new-best badge, not the first win's.
	[Fact]
	public void RetryingAWonLevelTalliesTheNextWinAfresh()
	{
		EnterLevel("Levels/Level1");
		Play();
		Drag(LayOut(CommonColor(), 3));
		// The first win is a three-boov move and the debug win, so its score is low but not zero.
		Level.ForceWin();
		Assert.True(AppStart.RunUntil(() => Program.Find("LevelPassMenu/RetryButton") != null, 30f));
		int firstScore = Level.CurrentScore;
		Program.Click("LevelPassMenu/RetryButton");
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "GoalBanner", 30f));
		Frames(30);
		Play();
		PlayToTheScoreGoal();

		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "LevelPassMenu", 30f));
		// 240 frames, eight seconds, let the pass menu's tally finish before its text and badge
		// are read.
		Frames(30 * 8);
		LevelPassMenu menu = (LevelPassMenu)ViewManager.Instance.CurrentView;
		// The second win must score less than the first for the badge check to mean anything.
		Assert.True(Level.CurrentScore < firstScore);
		Assert.Equal(Level.CurrentScore.ToString(), menu.ScoreTextMesh.text);
		Assert.False(menu.NewScoreBadge.activeSelf);
	}

	// Touches a piece of level 1 without a link, then lets its 30 seconds run out.
	static void LoseLevel1()
	{
		Play();
		// Dragging over one boov makes no link, so the level runs out its time; up to 40 seconds
		// are allowed for the fail view.
		Drag(LayOut(CommonColor(), 1));
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "LevelFailContinue", 40f));
	}

	[Fact]
	public void RunningOutOfTimeLosesALifeAndOffersToContinue()
	{
		EnterLevel("Levels/Level1");
		int lives = HomePlayerProfile.Player.Lives;

		LoseLevel1();

		Assert.Equal(LevelManager.GameCompletionStates.Failed, Level.CompletionState);
		Assert.Equal(lives - 1, HomePlayerProfile.Player.Lives);
		Assert.False(HomePlayerProfile.Progression.GetLevelIsCompleted("Level 1", true));
		Assert.Contains(Events(), e => e.Contains("\"gameplay.level.fail"));
	}

	// Pauses from the HUD once a move is played, then picks Restart or Quit and confirms the warning.
	static void PauseAndConfirm(string choice)
	{
		// A move is played first, then the HUD pause button opens the pause menu.
		Drag(LayOut(CommonColor(), 3));
		Program.Click("HUD/PauseButton");
		Frames(10);
		Assert.Equal("PauseMenu", AppStart.CurrentViewName());
		Assert.True(Level.Paused);
		Program.Click("PauseMenu/" + choice);
		Frames(10);
		// Both Restart and Quit lead to the same warning, whose QuitButton confirms either choice.
		Assert.Equal("LevelQuitWarning", AppStart.CurrentViewName());
		Program.Click("LevelQuitWarning/QuitButton");
		Frames(10);
	}

	[Fact]
	public void RestartingFromThePauseMenuCostsALifeAndLoadsTheLevelAgain()
	{
		EnterLevel("Levels/Level2");
		int lives = HomePlayerProfile.Player.Lives;
		Play();

		PauseAndConfirm("RestartButton");

		Assert.Equal(lives - 1, HomePlayerProfile.Player.Lives);
		// After the restart one restart is counted and the move counter is back to 0 for the new
		// attempt.
		Assert.Equal(1, Level.RestartCounter);
		Assert.Equal(0, Level.MoveCounter);
		Assert.False(Level.Paused);
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "GoalBanner", 10f));
		Assert.Contains(Events(), e => e.Contains("\"gameplay.level.restart"));
	}

	// Level 5's preplaced switches are no bombs: once they have fallen onto the board, a move sounds
	// no bomb alarm.
	[Fact]
	public void PreplacedSwitchesThatAreNoBombsSoundNoBombAlarm()
	{
		EnterLevel("Levels/Level5");
		Play();
		Boov[] link = LayOut(CommonColor(), 3);
		List<Switch> switches = Level.Objects.OfType<Switch>().ToList();
		Assert.NotEmpty(switches);
		for (int i = 0; i < switches.Count; i++)
			switches[i].transform.position = link[0].transform.position + new Vector3(1.5f * i - 2f, 2f, 0f);

		Drag(link);

		// One move was made, so the bomb alarm would have had its chance to sound.
		Assert.Equal(1, Level.MoveCounter);
		Assert.DoesNotContain(AudioController.GetSingleton().SoundsPlayed, s => s.StartsWith("sfx_bomb_alert"));
	}

	// The mystery box grabbed before a restart from the pause menu is kept: no second box comes,
	// and winning the level played again gives its gift in a popup on the map.
	[Fact]
	public void TheMysteryBoxGrabbedBeforeARestartGivesItsGiftOnTheWin()
	{
		EnterLevel("Levels/Level2", () =>
		{
			// Level 2 is won before level 4, whose win must bring the mystery box unlock.
			WinFirst("Levels/Level2");
			Assert.Contains("Mystery box unlocked: Mystery box", WinFirst("Levels/Level4"));
		});
		Play();
		MysteryBox box = Level.Objects.OfType<MysteryBox>().Single();
		Boov[] link = LayOut(box.Color, 2).Concat(new Boov[] { box }).ToArray();
		// The two boovs sit at offsets 0 and 0.95, so the box at 0.95 past the second fills the
		// third slot, 1.9 along the row.
		box.transform.position = link[1].transform.position + new Vector3(0.95f, 0f, 0f);
		Drag(link);
		Assert.True(Level.MysteryBoxGrabbed);

		PauseAndConfirm("RestartButton");
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "GoalBanner", 10f));
		Frames(30);
		Play();
		// After the restart the board brings no mystery box, because the grabbed one is kept.
		Assert.Empty(Level.Objects.OfType<MysteryBox>());
		Level.ForceWin();
		Assert.True(AppStart.RunUntil(() => Program.Find("LevelPassMenu/NextButton") != null, 30f));
		Program.Click("LevelPassMenu/NextButton");

		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "RewardItemPopup", 30f));
		Assert.Equal("Mystery box", ((RewardItemPopup)ViewManager.Instance.CurrentView).Title.text);
	}

	[Fact]
	public void QuittingFromThePauseMenuCostsALifeAndGoesBackToTheMap()
	{
		EnterLevel("Levels/Level2");
		int lives = HomePlayerProfile.Player.Lives;
		Play();

		PauseAndConfirm("QuitButton");

		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "MapScreen", 30f));
		Assert.Equal(lives - 1, HomePlayerProfile.Player.Lives);
		Assert.Equal(GameFlowManager.GameFlowStates.InMenus, GameFlowManager.Instance.CurrentState);
		Assert.Contains(Events(), e => e.Contains("\"gameplay.level.quit"));
	}

	[Fact]
	public void ContinuingAfterALossBuysTimeAndGivesTheLifeBack()
	{
		// One life short of full, so that a life given back that was never taken would show.
		EnterLevel("Levels/Level1", () => { HomePlayerProfile.Player.AddVirtualCurrency(10); HomePlayerProfile.Player.RemoveLives(1); });
		int lives = HomePlayerProfile.Player.Lives;
		LoseLevel1();

		// The continue is bought with the coins added in EnterLevel's before action, leaving 1.
		Program.Click("LevelFailContinue/BuyButton");
		Frames(60);

		Assert.Equal(1, HomePlayerProfile.Player.VirtualCurrency);
		// Lives are back to what they were before the loss, one short of full, so a life was taken
		// and given back.
		Assert.Equal(lives, HomePlayerProfile.Player.Lives);
		Assert.Equal(LevelManager.GameCompletionStates.Playing, Level.CompletionState);
		Assert.Equal(LevelManager.GameLogicStates.Playing, Level.CurrentState);
		Assert.True(((TimeLimit)Level.Level.Restriction).TimeLeft > 0);
		Assert.Contains(Events(), e => e.Contains("\"gameplay.level.continue"));
	}

	[Fact]
	public void GivingUpAfterALossAndQuittingGoesBackToTheMap()
	{
		EnterLevel("Levels/Level1");
		LoseLevel1();

		Program.Click("LevelFailContinue/GiveUpButton");
		Frames(40);
		// The lost-a-life display appears after the give-up; a press and release anywhere moves on
		// to LevelFailQuit.
		Assert.NotNull(Object.FindObjectOfType<LostALife>());
		EngineHost.PressMouseButton(0);
		Frames(1);
		EngineHost.ReleaseMouseButton(0);
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "LevelFailQuit", 20f));
		Program.Click("LevelFailQuit/QuitButton");

		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "MapScreen", 30f));
		Assert.True(HomePlayerProfile.Player.LivesLostFTUESeen);
	}

	[Fact]
	public void ARestartWithOneLifeLeftOpensTheLivesStoreInstead()
	{
		// Removes all lives but one, so a restart cannot be paid with a life.
		EnterLevel("Levels/Level2", () => HomePlayerProfile.Player.RemoveLives(HomePlayerProfile.Player.Lives - 1));
		Play();

		PauseAndConfirm("RestartButton");

		Assert.Equal("BuyLivesMenu", AppStart.CurrentViewName());
		// The store opens instead of a restart: no restart is counted and the last life is kept.
		Assert.Equal(0, Level.RestartCounter);
		Assert.Equal(1, HomePlayerProfile.Player.Lives);
	}

	[Fact]
	public void TheBackKeyPausesThePlayAndResumeClosesThePause()
	{
		EnterLevel("Levels/Level2");
		Play();

		EngineHost.PressKey(KeyCode.Escape);
		Frames(10);
		Assert.Equal("PauseMenu", AppStart.CurrentViewName());
		// The pause sets the time scale to 0, and Resume puts it back to 1.
		Assert.Equal(0f, Time.timeScale);

		Program.Click("PauseMenu/ResumeButton");
		Frames(10);
		Assert.False(Level.Paused);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void TheBoovPowerBoosterFillsTheCharactersMeterOnceTheBoardIsFull()
	{
		EnterLevel("Levels/Level2", () =>
		{
			// Marking Oh's special-move tutorial done, and winning levels 9 and 10, makes Booster3
			// available on this banner; the 8 coins pay for it.
			HomePlayerProfile.BoovMoves.SetBoovMoveFTUEDone(Character.kOhSpecialAbility, true);
			WinFirst("Levels/Level9");
			WinFirst("Levels/Level10");
			HomePlayerProfile.Player.AddVirtualCurrency(8);
		});
		Assert.Equal(0f, Level.CurrentCharacter.SpecialMoveRatio);
		int coins = HomePlayerProfile.Player.VirtualCurrency;

		Program.Click("GoalBanner/Booster3");
		Play();

		Assert.Equal(coins - 8, HomePlayerProfile.Player.VirtualCurrency);
		// The booster costs 8 coins, and the character's meter, empty on the banner, is full once
		// Play reaches the Playing state.
		Assert.Equal(1f, Level.CurrentCharacter.SpecialMoveRatio);
	}
}
