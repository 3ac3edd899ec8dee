/*
 * Each test enters a level through the shared entry helpers, waits for Play, then puts pieces
 * where it needs them by writing their transform positions, so a link or a piece beside an
 * obstacle is certain rather than left to the level's random board. Input goes in as Drag over
 * boovs, Program.Click on named buttons, or raw mouse presses from EngineHost. Game time is
 * advanced with Frames or with AppStart.RunUntil and a bound in seconds. Unlocks that must exist
 * before the level loads, such as winning a later level first, go in EnterLevel's second argument.
 * The third argument is a predicate, used by the tutorial tests to look for the tutorial's object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// In a level: obstacles (bombs, ice, switches, tar, freezing sources, babies, the Gorg ship, moving
// walls; levels 3-14 each show one), power-ups, the characters' special moves, hints,
// reshuffles and shakes, and tutorials. The entry and input helpers are in LevelJobTests.cs.
public partial class LevelJobTests
{
	[Fact]
	public void IdlingShowsAHintOnAPossibleMatchAndAJoltShakesTheBoovs()
	{
		EnterLevel("Levels/Level2");
		Play();
		// Three boovs of one colour form a possible match, so the idle hint has something to point
		// at.
		Boov[] group = LayOut(CommonColor(), 3);

		// Every one of the three must be rotating as a hint candidate within 12 seconds of idle
		// game time.
		Assert.True(AppStart.RunUntil(() => group.All(b => b.IsCandidateRotating), 12f));

		// The jolt is a simulated accelerometer reading of 5 on y. One frame is enough for the
		// hint to stop and for every boov in the group to get a velocity.
		EngineHost.SetAcceleration(new Vector3(0f, 5f, 0f));
		Frames(1);
		Assert.DoesNotContain(group, b => b.IsCandidateRotating);
		Assert.All(group, b => Assert.NotEqual(Vector2.zero, b.CachedRigidBody.velocity));
	}

	[Fact]
	public void WithNoMatchOnScreenTheBoardIsReshuffled()
	{
		EnterLevel("Levels/Level2");
		Play();
		// The colours are recorded in Objects order, and the same ordered list must differ
		// afterwards.
		List<Boov.Colors> colors = Level.Objects.OfType<Boov>().Select(b => b.Color).ToList();

		// No piece is moved, so this rests on level 2's starting board. The state must reach
		// Reshuffling within 12 s and get back to Playing within 5 s.
		Assert.True(AppStart.RunUntil(() => Level.CurrentState == LevelManager.GameLogicStates.Reshuffling, 12f));
		Assert.True(AppStart.RunUntil(() => Level.CurrentState == LevelManager.GameLogicStates.Playing, 5f));
		Assert.NotEqual(colors, Level.Objects.OfType<Boov>().Select(b => b.Color).ToList());
	}

	// Oh's move, unlocked by winning level 9, fills after 16 linked pieces; its own clears don't refill it,
	// a bought refill does.
	[Fact]
	public void OhsMeterFillsByLinksItsGravityGizmoClearsAColourAndARefillIsBought()
	{
		// The setup runs before the level loads. Marking the move's first-time tutorial done keeps
		// it from taking over, and the 5 coins match the refill price checked at the end.
		EnterLevel("Levels/Level2", () =>
		{
			HomePlayerProfile.BoovMoves.SetBoovMoveFTUEDone(Character.kOhSpecialAbility, true);
			WinFirst("Levels/Level9");
			HomePlayerProfile.Player.AddVirtualCurrency(5);
		});
		Play();
		// Three links of five give 15 pieces, which is 15/16 of the meter with the button still
		// hidden. A fourth link of three takes the count past 16 and shows the button.
		for (int i = 0; i < 3; i++)
			Drag(LayOut(CommonColor(), 5));
		// 15/16 is 0.9375, which a float holds exactly, so exact equality is sound here.
		Assert.Equal(15f / 16f, Level.CurrentCharacter.SpecialMoveRatio);
		Assert.False(Level.CurrentCharacter.ButtonSpecialMove.activeSelf);
		Drag(LayOut(CommonColor(), 3));
		Assert.True(Level.CurrentCharacter.ButtonSpecialMove.activeSelf);

		UseGravityGizmo();

		Assert.False(Level.PreventMatching);
		Assert.True(Level.CurrentScore > 0);
		Assert.Equal(1, HomePlayerProfile.Achievements.UseACharacterAbilityCounter);
		// The range accepts a meter partly refilled by the move's own clears, but not a full one.
		Assert.InRange(Level.CurrentCharacter.SpecialMoveRatio, 0f, 0.99f);
		int coins = HomePlayerProfile.Player.VirtualCurrency;
		// A tap on the meter opens the buy prompt, and 30 frames let it show before its button is
		// clicked.
		Program.Click("HUD/SpecialMoveMeter");
		Frames(30);
		Program.Click("CharacterMoveBuyPrompt/Button");
		Frames(2);
		// The refill costs exactly the 5 coins added in setup, and it fills the meter to 1.
		Assert.Equal(coins - 5, HomePlayerProfile.Player.VirtualCurrency);
		Assert.Equal(1f, Level.CurrentCharacter.SpecialMoveRatio);
	}

	static Boov Piece(string name)
	{
		// Looks a piece up by its GameObject name. First throws if no piece has that name, so a
		// renamed tutorial piece fails the test here.
		return Level.Objects.OfType<Boov>().First(b => b.name == name);
	}

	// Enters level 3 and plays its bomb tutorial: three greens, four reds (the last one gets a lane
	// power), then that power piece, which blasts the bomb below it.
	static void PlayTheBombTutorial()
	{
		// There is no setup. The predicate looks for the bomb tutorial's object.
		EnterLevel("Levels/Level3", null, () => Object.FindObjectOfType<DiscoveringBomb>() != null);
		Assert.True(Level.InTutorial);

		Drag(Piece("Green0"), Piece("Green1"), Piece("Green2"));
		Frames(30);
		Drag(Piece("Red0"), Piece("Red1"), Piece("Red2"), Piece("Red3"));
		Frames(30);
		// The fourth red in the link is the one given the vertical lane power.
		Assert.Equal(Boov.Powers.VerticalLane, Piece("Red3").Power);
		Drag(Piece("Red3"));
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "GoalBanner", 10f));
		Frames(30);
	}

	[Fact]
	public void TheBombTutorialOfLevel3IsPlayedThroughBeforeTheGoalBanner()
	{
		PlayTheBombTutorial();

		Assert.False(Level.InTutorial);
		Assert.Null(Object.FindObjectOfType<DiscoveringBomb>());
		// A move counter of 0 shows the tutorial's links were not counted as moves.
		Assert.Equal(0, Level.MoveCounter);
	}

	// The level's bombs fall onto the board: laid out on screen, one of them under the boovs to link.
	static List<Bomb> LayOutBombs(Boov[] link)
	{
		// Bomb 0 goes 0.95 below the first link piece, the neighbour spacing these tests use. The
		// others go at x 2, each 1.5 lower. With link[0] at y -3, bomb 0 is at y -3.95, bomb 1 at
		// (2, -5.45) and bomb 2 at (2, -6.95).
		List<Bomb> bombs = Level.Objects.OfType<Bomb>().ToList();
		Vector3 under = link[0].transform.position + new Vector3(0f, -0.95f, 0f);
		for (int i = 0; i < bombs.Count; i++)
			bombs[i].transform.position = i == 0 ? under : new Vector3(2f, under.y - 1.5f * i, 0f);
		return bombs;
	}

	[Fact]
	public void ALinkNextToABombPopsItAndTheOtherBombsCountDown()
	{
		PlayTheBombTutorial();
		Play();
		Boov[] link = LayOut(CommonColor(), 3);
		List<Bomb> bombs = LayOutBombs(link);
		// Bomb 1's counter is read before the move, so the check compares it with its own starting
		// value.
		int counter = bombs[1].DetonationCounter;

		Drag(link);
		Frames(30);

		// Unity's == is true for a destroyed object, and HP at or below 0 covers a bomb that is
		// still present after being popped.
		Assert.True(bombs[0] == null || bombs[0].CachedDamageable.HP <= 0);
		Assert.Equal(counter - 1, bombs[1].DetonationCounter);
		Assert.Equal(1, Level.Level.Goals[0].GetCompletedValue());
	}

	[Fact]
	public void ABombThatCountsDownToZeroExplodesAndTheLevelIsLost()
	{
		PlayTheBombTutorial();
		Play();
		List<Bomb> bombs = LayOutBombs(LayOut(CommonColor(), 3));
		// Bomb 0 is moved to x -2 at bomb 1's height, away from every link, so no bomb is popped
		// and the countdowns run on.
		bombs[0].transform.position = new Vector3(-2f, bombs[1].transform.position.y, 0f);

		// At most 12 moves are made, and the loop stops as soon as a bomb has exploded.
		for (int i = 0; i < 12 && !Level.BombExploded; i++)
			Drag(LayOut(CommonColor(), 3));

		Assert.True(Level.BombExploded);
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "LevelFailContinue", 20f));
		Assert.Equal(LevelManager.GameCompletionStates.Failed, Level.CompletionState);
	}

	[Fact]
	public void CrossClearBlastsTheRowAndColumnOfTheTappedBoov()
	{
		// Winning level 11 first gives the cross-clear power-up on level 2.
		EnterLevel("Levels/Level2", () => WinFirst("Levels/Level11"));
		Play();
		// Three boovs, one each of red, blue and green, so no two of them can link. They are
		// placed in a row at y -5, at x -1, -0.05 and 0.9.
		Boov[] row = LayOut(Boov.Colors.Red, 1).Concat(LayOut(Boov.Colors.Blue, 1)).Concat(LayOut(Boov.Colors.Green, 1)).ToArray();
		for (int i = 0; i < row.Length; i++)
			row[i].transform.position = new Vector3(-1f + i * 0.95f, -5f, 0f);

		PowerUp crossClear = Object.FindObjectOfType<CrossClear>();
		int count = crossClear.Count;

		Program.Click("HUD/Powerups/CrossClear");
		// A drag over a single boov is the tap the activated power-up acts on, here the middle
		// one.
		Drag(row[1]);
		Frames(60);

		Assert.Equal(count - 1, crossClear.Count);
		Assert.Equal(PowerUp.PowerUpStates.Cooldown, crossClear.CurrentState);
		// Every piece of the row must be inactive or no longer at y -5.
		Assert.DoesNotContain(row, b => b.gameObject.activeSelf && b.transform.position.y == -5f);
		Assert.True(Level.CurrentScore > 0);
	}

	// Oh's move starts as the game's tap on the character does; no animator controller runs here, so
	// the state its Bool_Ready leads to is played as it would be; then a tap on the screen picks the colour.
	static void UseGravityGizmo()
	{
		Program.Click("Oh/ButtonSpecialMove");
		// Matching is held off while the move runs.
		Assert.True(Level.PreventMatching);
		Level.CurrentCharacter.GetComponentInChildren<Animator>().Play("Oh_BMA_LOOP");
		Frames(60);
		// The press lands wherever the mouse was last placed; any tap picks the colour once the
		// move is waiting for one.
		EngineHost.PressMouseButton(0);
		Frames(1);
		EngineHost.ReleaseMouseButton(0);
		Frames(30);
		// RunUntil's result is not checked here; it waits at most 5 s for the board to settle.
		AppStart.RunUntil(Settled, 5f);
	}

	[Fact]
	public void ANewlyUnlockedMoveIsTaughtBeforeTheGoalBanner()
	{
		// The setup also asserts that winning level 9 reports the move's unlock. The predicate
		// looks for that move's tutorial object.
		EnterLevel("Levels/Level2", () => Assert.Contains("Boov move unlocked: Gravity Gizmo", WinFirst("Levels/Level9")),
			() => Object.FindObjectOfType<UsingOhSpecialAbility>() != null);
		Assert.True(Level.InTutorial);

		UseGravityGizmo();

		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "GoalBanner", 10f));
		Assert.True(HomePlayerProfile.BoovMoves.IsBoovMoveFTUEDone(Character.kOhSpecialAbility));
		Assert.Equal(1f, Level.CurrentCharacter.SpecialMoveRatio);
		// The tutorial's analytics events must include the one for using the ability.
		Assert.Contains(Events(), e => e.Contains("25_use_his_ability"));
	}

	// A finger on the character carousel moved sideways by the given screen pixels, then lifted; the
	// carousel runs on and settles.
	internal static void Swipe(float pixels)
	{
		// The drag starts at the carousel's screen position, found with the view camera.
		Vector3 at = ViewManager.Instance.Camera.WorldToScreenPoint(Object.FindObjectOfType<Carousel>().transform.position);
		EngineHost.SetMousePosition(at);
		EngineHost.PressMouseButton(0);
		// The offset is covered in 20 equal steps, one per frame. For -200 pixels that is -10
		// pixels a frame, ending at -200 on step 20.
		for (int i = 1; i <= 20; i++)
		{
			Frames(1);
			EngineHost.SetMousePosition(at + new Vector3(pixels * i / 20f, 0f, 0f));
		}
		Frames(1);
		EngineHost.ReleaseMouseButton(0);
		// 150 frames let the carousel coast and snap to a character before the caller reads it.
		Frames(150);
	}

	// Winning level 2 unlocks Tip with his move full; on the map a swipe on the carousel picks Tip, one
	// back picks Oh, and Tip, picked again, plays his move.
	[Fact]
	public void TipsMusicalMixUpRecoloursBoovsUntilATapStopsIt()
	{
		AppStart.ToMainMenu();
		HomePlayerProfile.BoovMoves.SetBoovMoveFTUEDone(Character.kTipSpecialAbility, true);
		// The first message from winning level 2 must be Tip's move unlock.
		Assert.Equal("Boov move unlocked: Musical Mix-Up", WinFirst("Levels/Level2")[0]);
		Program.Click("MapScreen/Level2");
		SelectCharacter popup = (SelectCharacter)ViewManager.Instance.CurrentView;
		// A swipe of -200 moves one character forward to Tip, and +200 moves back to Oh.
		Swipe(-200f);
		Assert.Equal("Tip", popup.Characters[popup.CurrentCharacterIndex]);
		Swipe(200f);
		Assert.Equal("Oh", popup.Characters[popup.CurrentCharacterIndex]);
		Swipe(-200f);
		// A fixed seed makes Unity's random draws after this point repeat from run to run.
		UnityEngine.Random.seed = 7;
		Program.Click("SelectCharacterPopup/PlayButton");
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "GoalBanner", 30f));
		Frames(30);
		Play();
		Vector3 centre = Level.GameCamera.transform.position;
		// Fifteen non-rainbow boovs go into a 5 by 3 grid, 0.95 apart, below and left of the
		// camera centre. Boov 7 lands in column 2, row 1, at (centre.x - 0.1, centre.y - 2.95).
		List<Boov> board = Level.Objects.OfType<Boov>().Where(b => !b.IsRainbow()).Take(15).ToList();
		for (int i = 0; i < board.Count; i++)
			board[i].transform.position = new Vector3(centre.x - 2f + (i % 5) * 0.95f, centre.y - 2f - (i / 5) * 0.95f, 0f);
		// Every boov's colour is recorded here, so the move's recolouring shows as a changed list.
		List<Boov.Colors> colors = Level.Objects.OfType<Boov>().Select(b => b.Color).ToList();

		Program.Click("Tip/ButtonSpecialMove");
		// 30 frames of the move run before the tap that stops it.
		Frames(30);
		EngineHost.PressMouseButton(0);
		Frames(1);
		EngineHost.ReleaseMouseButton(0);
		Frames(10);

		Assert.Equal("Tip", Level.CurrentCharacter.name);
		Assert.False(Level.PreventMatching);
		Assert.NotEqual(colors, Level.Objects.OfType<Boov>().Select(b => b.Color).ToList());
		Assert.Equal(1, HomePlayerProfile.Achievements.UseACharacterAbilityCounter);
	}

	// A returning player with levels 1 and 2 won on three stars (Smek's bundle on the device) wins level 4:
	// six stars unlock Smek with his move full; picked on the carousel, his button starts the move.
	[Fact]
	public void SmeksButtonStartsHisShushStick()
	{
		AppStart.ToMainMenu();
		for (int level = 1; level <= 2; level++)
		{
			// Progress is keyed by "Level " plus the number, such as "Level 1".
			HomePlayerProfile.Progression.SetLevelIsCompleted("Level " + level, true);
			HomePlayerProfile.Progression.SetLevelStarRating("Level " + level, 3);
		}
		HomePlayerProfile.BoovMoves.SetBoovMoveFTUEDone(Character.kSmekSpecialAbility, true);
		AppStart.WheelOfSmekBundleOnDevice();
		WinFirst("Levels/Level4");
		Program.Click("MapScreen/Level2");
		// Twice the offset of a one-character swipe.
		Swipe(-400f);
		Program.Click("SelectCharacterPopup/PlayButton");
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "GoalBanner", 30f));
		Frames(30);
		Play();

		Program.Click("Smek/ButtonSpecialMove");

		Assert.Equal("Smek", Level.CurrentCharacter.name);
		Assert.True(Level.CurrentCharacter.IsSpecialActivated);
		Assert.True(Level.PreventMatching);
	}

	// Three boovs of a colour laid out in a row just above level 4's row of ice.
	static Boov[] LayOutAboveTheIce()
	{
		// The row sits at y -7.05, at x -1, -0.05 and 0.9.
		Boov[] row = LayOut(CommonColor(), 3);
		for (int i = 0; i < row.Length; i++)
			row[i].transform.position = new Vector3(-1f + i * 0.95f, -7.05f, 0f);
		return row;
	}

	[Fact]
	public void LinksNextToTheIceCrackItThenBreakItAndBreakingAllWinsLevel4()
	{
		EnterLevel("Levels/Level4");
		Play();
		List<Frozen> ice = Level.Objects.OfType<Frozen>().ToList();
		Assert.Equal(3, ice.Count);

		Drag(LayOutAboveTheIce());
		Frames(10);
		// One link beside the ice only cracks it, to HP 1, so the goal has not moved yet.
		Assert.All(ice, i => Assert.Equal(1, i.CachedDamageable.HP));
		Assert.Equal(0, Level.Level.Goals[0].GetCompletedValue());

		Drag(LayOutAboveTheIce());
		Frames(10);
		// The second link breaks all three, which meets the goal and wins the level.
		Assert.Equal(3, Level.Level.Goals[0].GetCompletedValue());
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "LevelPassMenu", 30f));
	}

	[Fact]
	public void TheMagneticPowerUpClearsTheLinkedColourAllOverTheScreen()
	{
		EnterLevel("Levels/Level2", () => WinFirst("Levels/Level12"));
		Play();
		// Five reds, of which only the first three are linked. The last two go far down the board,
		// apart from each other and from the link.
		Boov[] boovs = LayOut(Boov.Colors.Red, 5);
		boovs[3].transform.position = new Vector3(2f, -9f, 0f);
		boovs[4].transform.position = new Vector3(-2f, -9.5f, 0f);
		PowerUp magnetic = Object.FindObjectOfType<MagneticPowerup>();
		int count = magnetic.Count;

		Program.Click("HUD/Powerups/Magnetic");
		Drag(boovs[0], boovs[1], boovs[2]);
		Frames(30);

		Assert.Equal(count - 1, magnetic.Count);
		// A goal of 5 shows that the two distant reds were cleared along with the three linked.
		Assert.Equal(5, Level.Level.Goals[0].GetCompletedValue());
		// The whole clear counts as a single move.
		Assert.Equal(1, Level.MoveCounter);
	}

	[Fact]
	public void ALinkThroughASwitchClearsItAndTheOtherSwitchTakesItsNextColour()
	{
		EnterLevel("Levels/Level5");
		Play();
		List<Switch> switches = Level.Objects.OfType<Switch>().ToList();
		Assert.Equal(2, switches.Count);
		// Two boovs of the first switch's colour are placed with the switch just right of them, so
		// the three can be linked as one line.
		Boov[] pair = LayOut(switches[0].Color, 2);
		switches[0].transform.position = pair[1].transform.position + new Vector3(0.95f, 0f, 0f);
		// The other switch is put out of reach of the link.
		switches[1].transform.position = new Vector3(2f, -9f, 0f);
		Boov.Colors before = switches[1].Color;

		Drag(pair[0], pair[1], switches[0]);
		Frames(10);

		Assert.Equal(1, Level.Level.Goals[0].GetCompletedValue());
		Assert.NotEqual(before, switches[1].Color);
	}

	[Fact]
	public void LinkingTheBoovsHeldInTarFreesThemAndCountsTheGoal()
	{
		EnterLevel("Levels/Level6");
		Play();
		BoovCluster cluster = Object.FindObjectOfType<BoovCluster>();
		// The boovs held in the tar are the cluster's children.
		Boov[] tarred = cluster.GetComponentsInChildren<Boov>();
		Assert.Equal(3, tarred.Length);
		Assert.All(tarred, b => Assert.True(b.IsInCluster));

		Drag(tarred);
		Frames(10);

		Assert.Equal(3, Level.Level.Goals[0].GetCompletedValue());
		Assert.True(cluster == null);
	}

	[Fact]
	public void AfterAMoveTheFreezingSourceTurnsABoovBesideItIntoIceUnlessItsIceWasHit()
	{
		EnterLevel("Levels/Level7");
		Play();
		FreezingSource source = Object.FindObjectOfType<FreezingSource>();
		Boov beside = LayOut(CommonColor(), 1)[0];
		// The link uses a colour other than the neighbour's and not rainbow, so the piece beside
		// the source is never part of the link.
		Boov[] link = LayOut(Level.Objects.OfType<Boov>().Select(b => b.Color).First(c => c != beside.Color && c != Boov.Colors.Rainbow), 3);
		beside.transform.position = source.transform.position + new Vector3(0f, 0.95f, 0f);
		Vector3 there = beside.transform.position;

		Drag(link);
		Frames(10);

		// Single fails unless exactly one piece of ice exists after the move.
		Frozen ice = Level.Objects.OfType<Frozen>().Single();
		Assert.False(beside.gameObject.activeSelf);
		// Positions are compared as Vector2, so only x and y must match.
		Assert.Equal((Vector2)there, (Vector2)ice.transform.position);
		Assert.Equal(2, ice.CachedDamageable.HP);

		// A link beside the ice cracks it, and that move nothing freezes, though a boov sits beside the source.
		beside = LayOut(CommonColor(), 1)[0];
		link = LayOut(Level.Objects.OfType<Boov>().Select(b => b.Color).First(c => c != beside.Color && c != Boov.Colors.Rainbow), 3);
		beside.transform.position = source.transform.position + new Vector3(0.95f, 0f, 0f);
		// The link runs at offsets -1.9, -0.95 and 0 from the ice, one row up, so its last piece
		// sits right above the ice.
		for (int i = 0; i < link.Length; i++)
			link[i].transform.position = ice.transform.position + new Vector3(-1.9f + i * 0.95f, 0.95f, 0f);
		Drag(link);
		Frames(10);

		Assert.Equal(1, ice.CachedDamageable.HP);
		Assert.Single(Level.Objects.OfType<Frozen>());
		Assert.True(beside.gameObject.activeSelf);
	}

	// A link of three in a row one place above a piece, centred over it.
	static Boov[] LayOutAbove(Vector3 piece)
	{
		Boov[] link = LayOut(CommonColor(), 3);
		for (int i = 0; i < link.Length; i++)
			link[i].transform.position = piece + new Vector3(-0.95f + i * 0.95f, 0.95f, 0f);
		return link;
	}

	[Fact]
	public void ALinkBesideABabyFreesItToTheGoalAndFreeingItWinsLevel8()
	{
		EnterLevel("Levels/Level8");
		Play();
		BoovBaby baby = Level.Objects.OfType<BoovBaby>().Single();
		Boov[] link = LayOutAbove(baby.transform.position);

		Drag(link);

		Assert.True(AppStart.RunUntil(() => Level.Level.Goals[0].GetCompletedValue() == 1, 10f));
		// A freed baby is no longer among the level's objects.
		Assert.DoesNotContain(baby, Level.Objects);
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "LevelPassMenu", 30f));
	}

	// No animator controller runs here: the defeat state its "Defeated" bool leads to is played as it would be.
	[Fact]
	public void LinksBesideTheGorgShipHitItAndBringingItDownWinsLevel9()
	{
		EnterLevel("Levels/Level9");
		Play();
		Gorg gorg = Level.Objects.OfType<Gorg>().Single();
		// Each link above the ship takes one HP, leaving 1 after the first move and 0 after the
		// second.
		for (int move = 0; move < 2; move++)
		{
			Boov[] link = LayOutAbove(gorg.transform.position);
			Drag(link);
			Frames(30);
			Assert.Equal(1 - move, gorg.CachedDamageable.HP);
		}

		Animator body = gorg.GetComponentInChildren<Animator>();
		Assert.True(body.GetBool("Defeated"));
		body.Play("Defeated");
		Assert.Equal(1, Level.Level.Goals[0].GetCompletedValue());
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "LevelPassMenu", 30f));
	}

	[Fact]
	public void EachMoveStepsTheMovingWallsAndAWallClearsTheBoovInItsWay()
	{
		EnterLevel("Levels/Level10");
		Play();
		Transform slider = Object.FindObjectOfType<Translator>().transform;
		Transform turner = Object.FindObjectOfType<Rotator>().transform;
		Transform grower = Object.FindObjectOfType<ScaleAnimator>().transform;
		Boov[] link = LayOut(CommonColor(), 4);
		Boov inTheWay = link[3];
		// This piece goes 1 unit right of the sliding wall, in its way, and is left out of the
		// link.
		inTheWay.transform.position = slider.position + new Vector3(1f, 0f, 0f);

		Drag(link[0], link[1], link[2]);
		Frames(60);

		// The precision argument compares to 3 decimal places, or 1 for the angle.
		Assert.Equal(-2f, slider.position.x, 3);
		Assert.Equal(90f, turner.eulerAngles.z, 1);
		Assert.Equal(1.5f, grower.localScale.x, 3);
		Assert.False(inTheWay.gameObject.activeSelf);
	}

	[Fact]
	public void BabiesAreSpawnedUpToWhatTheGoalStillNeedsOnScreen()
	{
		EnterLevel("Levels/Level11");
		Play();
		List<BoovBaby> babies = Level.Objects.OfType<BoovBaby>().ToList();
		Assert.Equal(2, babies.Count);
		// The baby is moved to (0, -9) and the link goes above it.
		babies[0].transform.position = new Vector3(0f, -9f, 0f);
		Boov[] link = LayOutAbove(babies[0].transform.position);

		Drag(link);

		Assert.True(AppStart.RunUntil(() => Level.Level.Goals[0].GetCompletedValue() == 1, 10f));
		// Two babies are still active after one was freed, so one more was spawned.
		Assert.Equal(2, Level.Objects.OfType<BoovBaby>().Count(b => b.gameObject.activeSelf));
	}

	// The emptied cluster still counts until the cluster manager's next frame, so the next one comes with
	// the spawns of the next move.
	[Fact]
	public void ClustersOfTarAreSpawnedWhileTheGoalNeedsThem()
	{
		EnterLevel("Levels/Level12");
		Play();
		BoovCluster cluster = Object.FindObjectsOfType<BoovCluster>().Single();
		// The cluster is moved to (0, -8) before its boovs are linked.
		cluster.transform.position = new Vector3(0f, -8f, 0f);

		Drag(cluster.GetComponentsInChildren<Boov>());
		Frames(10);
		Assert.Equal(3, Level.Level.Goals[0].GetCompletedValue());
		Assert.True(cluster == null);
		// This extra move brings the spawns that include the next cluster.
		Drag(LayOut(CommonColor(), 3));

		Assert.Equal(3, Object.FindObjectsOfType<BoovCluster>().Single().GetComponentsInChildren<Boov>().Length);
	}

	[Fact]
	public void ASpawnedSwitchCanBeABombTooAndItsCountdownLosesTheLevel()
	{
		EnterLevel("Levels/Level13");
		Play();
		Switch tile = Level.Objects.OfType<Switch>().Single();
		Assert.True(tile.IsBomb());
		// The spawned switch starts with a countdown of 2.
		Assert.Equal(2, tile.DetonationCounter);
		tile.transform.position = new Vector3(2f, -9f, 0f);
		Boov.Colors color = tile.Color;

		// The link is red, or blue when the tile is red, so the tile never joins it.
		Drag(LayOut(color == Boov.Colors.Red ? Boov.Colors.Blue : Boov.Colors.Red, 3));
		// The move counts the tile down by one and gives it another colour.
		Assert.Equal(1, tile.DetonationCounter);
		Assert.NotEqual(color, tile.Color);
		// The link's colour is worked out again from the tile's new colour. This move brings the
		// countdown to 0.
		Drag(LayOut(tile.Color == Boov.Colors.Red ? Boov.Colors.Blue : Boov.Colors.Red, 3));

		Assert.True(Level.BombExploded);
		Assert.True(AppStart.RunUntil(() => AppStart.CurrentViewName() == "LevelFailContinue", 20f));
	}

	[Fact]
	public void AHitGorgShipFliesToItsNextPlaceAndAsksForAReshuffle()
	{
		EnterLevel("Levels/Level14");
		Play();
		Gorg gorg = Level.Objects.OfType<Gorg>().Single();
		Vector3 start = gorg.transform.position;
		Boov[] link = LayOutAbove(start);

		Drag(link);

		Assert.True(AppStart.RunUntil(() => Level.CurrentState == LevelManager.GameLogicStates.Reshuffling, 10f));
		// One hit sends the ship 2 units to the right, and it keeps 2 HP.
		Assert.Equal(start.x + 2f, gorg.transform.position.x, 3);
		Assert.Equal(2, gorg.CachedDamageable.HP);
	}
}
