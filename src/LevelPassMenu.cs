/*
 * Runs the tally screen shown when a level is passed: the score counts up, star bursts play, then
 * the next and retry buttons, a new-score badge, a share button and the highscore banner appear.
 * Init caches transforms and hides buttons, and Start picks the title and the count rate. OnShow
 * slides the container in, and when that slide ends AnimateElements shrinks the thumbs-up, which
 * then either starts the Update counter or shows the buttons directly, and begins the shake.
 * Update finishes the count, and once the character stands still it shows the highscores or their
 * button a single time. Next and Retry both go through ClosePopup, which slides everything out
 * before the level is left or restarted.
 */
using Analytics;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The menu showing when completing a level.
/// </summary>
public class LevelPassMenu : View
{
	const string _kFacebookIconName = "Facebook2";
	const string _kTrophyIconName = "Trophy";

    #region Localization Keys
	const string _kShareHighscoreKey = "LevelPass_Share_Highscore";
	const string _kSharingHighscoreKey = "LevelPass_Sharing_Highscore";
	const string _kSharedHighscoreKey = "LevelPass_Shared_Highscore";
    #endregion

	const string _kHighscoreEffectName = "FX_Level_NewHighScore";

	/// <summary>
	/// Number of Rainbowfy power-ups granted when a player who saw the incentive banner logs in
	/// successfully; it is also formatted into the banner text.
	/// </summary>
	const int _firstConnectToFacebookRewardAmount = 3;

	private Vector3 _cachedZAxis = new Vector3(0, 0, 1);

	public StarRatingUI StarRatingObject;
	public tk2dTextMesh ScoreTextMesh;
	public tk2dTextMesh LevelNumber;
	public tk2dTextMesh SlushiousTitle;
	public tk2dSprite ThumbsUpIcon;
	public GameObject NextButton;
	public GameObject RetryButton;
	public Transform NextButtonDot;

	public Transform Star1Transform;
	public Transform Star2Transform;
	public Transform Star3Transform;

	public GameObject NewScoreBadge;

	public AnimationCurve NextButtonPulseCurve;

	public GameObject TallyScreenContainer;
	public GameObject HighscoreBanner;
	public GameObject HighscoreButton;
	public tk2dSprite HighscoresIcon;
	public GameObject HighscoresButtonDots;

	public Transform FacebookShareButtonTransform;
	public tk2dTextMesh ShareHighscoreText;

	public GameObject FacebookIncentiveBanner;
	public tk2dTextMesh FacebookIncentiveText;

	/// <summary>
	/// Seconds the count-up should take; Start divides the final score by this, so 9000 points over
	/// 3 seconds counts 3000 per second.
	/// </summary>
	public float ScoreUpdateTimeout = 3.0f;

	private Transform _thumbsUpCachedTransform;
	private Transform _cachedTransform;

	/// <summary>
	/// Set when the thumbs-up scale finishes on a three-star level; Update counts only while it is
	/// true and clears it once the count reaches the score.
	/// </summary>
	private bool _startScoreCounter;
	/// <summary>
	/// Displayed score, raised toward CurrentScore and clamped to it, so the equality test at the
	/// end of Update can succeed.
	/// </summary>
	private float _scoreCounter;
	private float _scoreBySecond;

	/// <summary>
	/// Each flag marks that one star's burst has played; the burst fires once, and the star itself
	/// is enabled on the next UpdateStars call.
	/// </summary>
	private bool _smallStarEffectPlayed;
	private bool _mediumStarEffectPlayed;
	private bool _largeStarEffectPlayed;

	private FXHelper.Effect _starFx1;
	private FXHelper.Effect _starFx2;
	private FXHelper.Effect _starFx3;

	private Transform _nextButtonTransform;

	/// <summary>
	/// True while the highscore banner is shown; ToggleHighScores flips it, and OnHighscoresClicked
	/// and ClosePopup read it.
	/// </summary>
	private bool _highscoresVisible = false;
	/// <summary>
	/// True while the highscore button is shown instead of the banner, so ClosePopup knows to hide
	/// it.
	/// </summary>
	private bool _buttonVisible = false;

	// Used for dragging back the highscore panel.
	private Vector3 _highscoresInitialPosition;

	/// <summary>
	/// Shake state: the position to shake around, the starting radius and the drop per frame; 25
	/// falling by 1.2 gives about 21 shaking frames.
	/// </summary>
	private Vector3 _shakingOriginalPosition;
	private float _shakingIntensity;
	private float _shakingDecay;

	/// <summary>
	/// Keeps the end-of-animation block in Update from running more than once.
	/// </summary>
	private bool _animationsAreOver = false;

	/// <summary>
	/// Last state requested from ShowShareButton, so ClosePopup collapses the button only when it
	/// was expanded.
	/// </summary>
	private bool _shareButtonIsVisible = false;

	/// <summary>
	/// Set in Start when the incentive banner is shown; a later successful login then grants the
	/// reward and hides the banner.
	/// </summary>
	private bool _neverLoggedIntoFacebook = false;

	// Animation helper
	private float _animTime = 0f;
	/// <summary>
	/// Time of the last key of NextButtonPulseCurve; Update loops the pulse by resetting its timer
	/// here. Start needs the curve to have at least one key.
	/// </summary>
	private float _timeLimit;

	/// <summary>
	/// Read when the count ends; when true on a normal level, it brings up the badge, its effect
	/// and the share button.
	/// </summary>
	public bool NewScore { get; set; }

	public override void Init(ViewManager menuManager)
	{
		base.Init( menuManager );

		_startScoreCounter = false;
		_scoreCounter = 0;

		// Get cached transform We'll rotate this icon so it "throbs" using this cached transform reference.
		_thumbsUpCachedTransform = ThumbsUpIcon.transform;

		// Rotate it by 180.
		_thumbsUpCachedTransform.Rotate( new Vector3( 0, 0, 1 ), 180 );

		ThumbsUpIcon.scale = Vector3.one;
		// The sprite scale is reset and the transform is set to 3x, the size ScaleThumbsUp shrinks
		// from.
		_thumbsUpCachedTransform.localScale = new Vector3( 3, 3, 1 );

		// Disable the next level button.
		NextButton.SetActive( false );
		RetryButton.SetActive( false );

		NewScoreBadge.SetActive( false );

		_nextButtonTransform = NextButton.transform;

		_cachedTransform = transform;
		// World position the shake oscillates around.
		_shakingOriginalPosition = _cachedTransform.position;
		_shakingIntensity = 25f;
		_shakingDecay = 1.2f;

		// The rest position uses the slide-from-top start Y, so OnShow can put the banner back
		// above the screen before it slides in again.
		_highscoresInitialPosition = new Vector3( HighscoreBanner.transform.localPosition.x, 
		                                   HighscoreBanner.GetComponent<TransitionSlideFromTop>().StartPositionY,
		                                   HighscoreBanner.transform.localPosition.z );
	}

	void Start()
	{
		Level currentLevel = LevelManager.Instance.Level;

		// Counting runs only with exactly three star requirements, since UpdateStars indexes 0 to
		// 2; otherwise the star display is hidden and the buttons appear straight after the
		// thumbs-up.
		if(currentLevel.StarRatingRequirements.Count == 3)
		{
			// Set the score to 0.
			ScoreTextMesh.text = "0";

			_scoreBySecond = (float)LevelManager.Instance.CurrentScore / ScoreUpdateTimeout;

			// Play the counting sound.
			AudioController.Play("sfx_ui_counter");	
		}
		else
		{
			StarRatingObject.gameObject.SetActive( false );
		}

		// The incentive banner shows only for players who have never logged in, outside Slushious
		// challenges, from level 13 on.
		if(!AppPersistentData.General.LoggedToFacebookOnce && 
			!currentLevel.IsSlushiousChallenge && 
			int.Parse(currentLevel.LevelNumber) >= 13)
		{
			FacebookIncentiveBanner.SetActive( true );
			FacebookIncentiveText.text = string.Format( SellariaLocalization.Instance.GetValue( "LevelPass_FacebookMessage" ), _firstConnectToFacebookRewardAmount );

			_neverLoggedIntoFacebook = true;
		}
		else
		{
			FacebookIncentiveBanner.SetActive( false );
		}

		// The score text stays hidden until ScaleThumbsUp starts the counter.
		ScoreTextMesh.gameObject.SetActive( false );
		LevelNumber.gameObject.SetActive( !currentLevel.IsSlushiousChallenge );
		SlushiousTitle.gameObject.SetActive( currentLevel.IsSlushiousChallenge );
		if(currentLevel.IsSlushiousChallenge)
		{
			// Slushious challenges 1 to 3 have their own title keys; any other number gets the
			// generic title.
			switch(currentLevel.LevelNumber)
			{
			case("1"):
				SlushiousTitle.text = SellariaLocalization.Instance.GetValue( "Progression_Slushious_GrapeEscape" );
				break;
			case("2"):
				SlushiousTitle.text = SellariaLocalization.Instance.GetValue( "Progression_Slushious_TangerineTwist" );
				break;
			case("3"):
				SlushiousTitle.text = SellariaLocalization.Instance.GetValue( "Progression_Slushious_LimeSensation" );
				break;
			default:
				SlushiousTitle.text = SellariaLocalization.Instance.GetValue( "Progression_Slushious_Title" );
				break;
			}
		}
		else
		{
	        // The format string is the localized level text with a color-code prefix, and its
	        // argument is the level number with a second prefix.
	        LevelNumber.text = string.Format(	"^Gad2be2fff716f1ff" + SellariaLocalization.Instance.GetValue( "SelectChar_Level" ), 
		                                    	"^Gcf4400fffb7853ff" + currentLevel.LevelNumber );
		}
		ThumbsUpIcon.gameObject.SetActive( false );

		_timeLimit = NextButtonPulseCurve.keys[NextButtonPulseCurve.length - 1].time;
	}

	/// <summary>
	/// Runs on every show: it resets the share and highscore elements, puts the banner back above
	/// the screen and starts the slide-in.
	/// </summary>
	protected override void OnShow()
	{
		// Hide the share and highscores button.
		HighscoreButton.SetActive( false );
		_buttonVisible = false;
		FacebookShareButtonTransform.gameObject.SetActive( false );

		// Move back the banner for next usage.
		HighscoreBanner.transform.localPosition = _highscoresInitialPosition;

		GameHUD.Instance.ShowTopElements( GameHUD.TopMenuState.LifeAndCurrency );

		if(!LevelManager.Instance.Level.IsSlushiousChallenge)
		{
			// The icon is a trophy when logged in and the login icon otherwise.
			HighscoresIcon.SetSprite( ServerCommandManager.Instance.IsLoggedInFacebook() ? _kTrophyIconName : _kFacebookIconName );
		}
		TallyScreenContainer.GetComponent<TransitionSlideFromTop>().StartEffect( AnimateElements );

		SellariaAudioManager.PlayEvent( AudioEventDefinition.AudioObjectEvent.AudioObjectEvent_TallyScreen );

		// The analytics trigger fires half a second after the view is shown.
		StartCoroutine(LogTriggerEvent());
	}

	private void AnimateElements()
	{
		ThumbsUpIcon.gameObject.SetActive( true );

		StartCoroutine( ScaleThumbsUp() );
	}

	/// <summary>
	/// Shrinks the thumbs-up from 3x to 1x over a quarter second of unscaled time, so it runs even
	/// with time scale at zero. The ratio may pass 1 on the last frame, and Vector3.Lerp clamps it.
	/// </summary>
	private IEnumerator ScaleThumbsUp()
	{
		Vector3 startScale = new Vector3( 3, 3, 1 );
		Vector3 endScale = Vector3.one;

		float ratio = 0f;

		while(ratio < 1f)
		{
			yield return null;

			ratio += Time.unscaledDeltaTime / 0.25f;

			_thumbsUpCachedTransform.localScale = Vector3.Lerp( startScale, endScale, ratio );
		}

		// Three-star levels hand over to the Update counter, which shows the buttons later; other
		// levels show them now.
		if(LevelManager.Instance.Level.StarRatingRequirements.Count == 3)
		{
			_startScoreCounter = true;
			ScoreTextMesh.gameObject.SetActive( true );
		}
		else
		{
			NextButton.SetActive( true );
			RetryButton.SetActive( !LevelManager.Instance.Level.IsSlushiousChallenge );
		}

		StartCoroutine( ShakeTallyScreen() );
	}

	private IEnumerator ShakeTallyScreen()
	{
		while(_shakingIntensity > 0f)
		{
			yield return null;

			// Offsets in all three axes by a random point inside a sphere whose radius shrinks
			// each frame.
			_cachedTransform.position = _shakingOriginalPosition + UnityEngine.Random.insideUnitSphere * _shakingIntensity;
			_shakingIntensity -= _shakingDecay;

			// For some obscure reasons, Screen container's Z which is at -90 gets to 0 when shaking...
			_cachedTransform.localPosition = new Vector3( _cachedTransform.localPosition.x, 
			                                              _cachedTransform.localPosition.y, 
			                                              -94 );
		}
	}

	private IEnumerator LogTriggerEvent()
	{
		yield return new WaitForSeconds(.5f);

		var analyticsService = UnityService<AnalyticsService>.Instance;
		analyticsService.LogEvent(new InAppMessageTrigger(InAppMessageTrigger.Triggers.LevelSuccess));
	}

	private void Update()
	{
		if(_startScoreCounter)
		{
			if(_scoreCounter < LevelManager.Instance.CurrentScore)
			{
				// Uses scaled time, unlike the thumbs-up and the button pulse.
				_scoreCounter += _scoreBySecond * Time.deltaTime;

				// Holding the primary mouse button or a touch skips straight to the final score.
				if(Input.GetMouseButton( 0 ))
				{
					_scoreCounter = LevelManager.Instance.CurrentScore;
					UpdateStars();
				}
			
				UpdateStars();

				// Clamping stops the display from overshooting and makes the counter equal the
				// score, which ends counting on the next frame.
				if(_scoreCounter > LevelManager.Instance.CurrentScore)
				{
					_scoreCounter = LevelManager.Instance.CurrentScore;
				}
			
				ScoreTextMesh.text = ((int)_scoreCounter).ToString();
			}
			else
			{
				// Also reached on the first counting frame when the score is 0, since the counter
				// starts equal to it.
				UpdateStars();
				_startScoreCounter = false;
				NextButton.SetActive( true );
				RetryButton.SetActive( !LevelManager.Instance.Level.IsSlushiousChallenge );

				AudioController.Stop( "sfx_ui_counter" );
				AudioController.Play( "sfx_ui_counter_end" );

				if(!LevelManager.Instance.Level.IsSlushiousChallenge && NewScore)
                {
					// Punch the new score badge.
					NewScoreBadge.SetActive( true );

					FXHelper.Effect effect = FXHelper.Instance.GetOrCreateEffect( _kHighscoreEffectName );
					// The effect sits 4.5 units in front of the badge on Z.
					FXHelper.Instance.PlayInstantEffect( effect, NewScoreBadge.transform.position - new Vector3( 0f, 0f, 4.5f ),
					                                     effect.CachedTransform.rotation );

					// Pulse it.
					PulseAnimator pulseAnim = NewScoreBadge.GetComponent<PulseAnimator>();

					if(pulseAnim != null)
					{
						pulseAnim.Pulse();
					}

					// The share button is not shown to players flagged as minors.
					if(!AppPersistentData.General.IsAgeMinor)
					{
						StartCoroutine( ShowShareButton( true ) );
					}
               	}
			}
		}

		// Rotate the dot.
		float fps = 1f / Time.deltaTime;
		// Spins the dot at 180 degrees a second: at 60 fps, 360 / 60 / 2 = 3 degrees a frame.
		NextButtonDot.Rotate( _cachedZAxis, -((360f / fps) / 2));

		// Animate the next button bounce.
		if(_animTime < _timeLimit)
		{
			// The pulse uses unscaled time and restarts from 0 after the last curve key.
			_animTime += Time.unscaledDeltaTime;
			float newScale = NextButtonPulseCurve.Evaluate(_animTime);
			_nextButtonTransform.localScale = new Vector3(newScale, newScale, 1);
		}
		else
		{
			_animTime = 0f;	
		}

		// Runs once, after the count has reached the score and the character stands still;
		// logged-in players get the banner at once, others the button that leads to login.
		if(_scoreCounter == LevelManager.Instance.CurrentScore && !_animationsAreOver 
			&& LevelManager.Instance.CurrentCharacter.IsStandingStill()
			&& !LevelManager.Instance.Level.IsSlushiousChallenge
			&& !AppPersistentData.General.IsAgeMinor)
		{
			if( ServerCommandManager.Instance.IsLoggedInFacebook() )
			{
				ToggleHighScores();
			}
			else
			{
				HighscoreButton.SetActive( true );
				_buttonVisible = true;
			}

			_animationsAreOver = true;
		}
	}

	/// <summary>
	/// For each of the three thresholds, the first call at or above it plays a burst 1 unit in
	/// front of the star, rotated 90 degrees about X, and later calls enable the star. With
	/// thresholds 1000, 2000 and 3000 and a counter of 2500, only the first two bursts fire.
	/// </summary>
	private void UpdateStars()
	{
		if(_scoreCounter >= LevelManager.Instance.Level.StarRatingRequirements[0])
		{
			if(_smallStarEffectPlayed)
			{
				StarRatingObject.Stars[0].StarEnabled = true;
			}
			if(!_smallStarEffectPlayed)
			{
				_starFx1 = FXHelper.Instance.GetOrCreateEffect("LevelStars_Sml");
				FXHelper.Instance.PlayInstantEffect(_starFx1, new Vector3(Star1Transform.position.x, Star1Transform.position.y, Star1Transform.position.z - 1f),
				                                    Quaternion.AngleAxis(90, new Vector3(1f,0,0)));

				_smallStarEffectPlayed = true;
			}
		}
		
		if(_scoreCounter >= LevelManager.Instance.Level.StarRatingRequirements[1])
		{
			if(_mediumStarEffectPlayed)
			{
				StarRatingObject.Stars[1].StarEnabled = true;
				
			}
			if(!_mediumStarEffectPlayed)
			{
				_starFx2 = FXHelper.Instance.GetOrCreateEffect("LevelStars_Med");
				FXHelper.Instance.PlayInstantEffect(_starFx2, new Vector3(Star2Transform.position.x, Star2Transform.position.y, Star2Transform.position.z - 1f),
				                                    Quaternion.AngleAxis(90, new Vector3(1f,0,0)));

				_mediumStarEffectPlayed = true;
			}
		}
		
		if(_scoreCounter >= LevelManager.Instance.Level.StarRatingRequirements[2])
		{
			if(_largeStarEffectPlayed)
			{
				StarRatingObject.Stars[2].StarEnabled = true;
			}
			if(!_largeStarEffectPlayed)
			{
				_starFx3 = FXHelper.Instance.GetOrCreateEffect("LevelStars_Lrg");
				FXHelper.Instance.PlayInstantEffect(_starFx3, new Vector3(Star3Transform.position.x, Star3Transform.position.y, Star3Transform.position.z - 1f),
				                                    Quaternion.AngleAxis(90, new Vector3(1f,0,0)));

				_largeStarEffectPlayed = true;
			}
		}
	}

	/// <summary>
	/// Expands (true) or collapses (false) the share button over half a second of scaled time,
	/// scaling between half and the full scale read at the start. Each child sprite and text mesh
	/// fades between zero and its stored alpha. The collider is off until the animation ends.
	/// </summary>
	private IEnumerator ShowShareButton( bool state )
	{
		_shareButtonIsVisible = state;

		float ratio = 0;
		float halfScaleX = FacebookShareButtonTransform.localScale.x / 2;
		float halfScaleY = FacebookShareButtonTransform.localScale.y / 2;

		Vector3 initialScale = new Vector3( halfScaleX, halfScaleY, 1f );
		Vector3 finalScale = FacebookShareButtonTransform.localScale;

		// Enable first when expanding.
		if(state)
		{
			// Activated before the loop so the expansion is visible from its first frame.
			FacebookShareButtonTransform.gameObject.SetActive( true );
		}

		// Disable collider to avoid having two clicks.
		FacebookShareButtonTransform.gameObject.collider.enabled = false;

		tk2dBaseSprite[] childSprites = FacebookShareButtonTransform.GetComponentsInChildren<tk2dBaseSprite>();
		tk2dTextMesh[] childTextMeshs = FacebookShareButtonTransform.GetComponentsInChildren<tk2dTextMesh>();

		Color[] spriteColors = new Color[childSprites.Length];
		Color[] textMeshColors = new Color[childTextMeshs.Length];

		// Store initial color.
		for(int i = 0; i < childSprites.Length; i++)
		{
			spriteColors[i] = childSprites[i].color;
		}

		for(int i = 0; i < childTextMeshs.Length; i++)
		{
			textMeshColors[i] = childTextMeshs[i].color;
		}

		while(ratio < 1f)
		{
			// The ratio may pass 1 on the last frame; both Lerp calls clamp it.
			ratio += Time.deltaTime / 0.5f;

			FacebookShareButtonTransform.localScale = state ? Vector3.Lerp( initialScale, finalScale, ratio ) : Vector3.Lerp( finalScale, initialScale, ratio );

			for(int i = 0; i < childSprites.Length; i++)
			{
				float newAlpha = state ? Mathf.Lerp( 0f, spriteColors[i].a, ratio ) : Mathf.Lerp( spriteColors[i].a, 0f, ratio );
				childSprites[i].color = new Color( spriteColors[i].r, spriteColors[i].g, spriteColors[i].b, newAlpha );
			}

			for(int i = 0; i < childTextMeshs.Length; i++)
			{
				float newAlpha = state ? Mathf.Lerp( 0f, textMeshColors[i].a, ratio ) : Mathf.Lerp( textMeshColors[i].a, 0f, ratio );
				childTextMeshs[i].color = new Color( textMeshColors[i].r, textMeshColors[i].g, textMeshColors[i].b, newAlpha );
			}

			yield return null;
		}

		// Disable last when collapsing.
		if(!state)
		{
			FacebookShareButtonTransform.gameObject.SetActive( false );
		}

		// Enable again collider.
		FacebookShareButtonTransform.gameObject.collider.enabled = true;
	}

	/// <summary>
	/// Retry needs one life. Without one, the buy-lives view opens, and its close handler retries
	/// only if lives were bought.
	/// </summary>
	private void OnRetryClicked()
	{
		if(HomePlayerProfile.Player.HasEnoughLives( 1 ))
		{
			ActivateRetry();
		}
		else
		{
			View menu = ViewManager.Instance.ShowView( "BuyLivesMenu" );
            menu.OnClosed += OnBuyLivesMenuClose;
		}
	}

	private void OnBuyLivesMenuClose( View view )
	{
		// Unsubscribes first so the handler runs once for each opened view.
		view.OnClosed -= OnBuyLivesMenuClose;

		if (HomePlayerProfile.Player.HasEnoughLives( 1 ))
		{
			ActivateRetry();
		}
	}

	private void ActivateRetry()
	{
		ClosePopup( RestartLevel );
	}

	/// <summary>
	/// Closes this view before the level restarts.
	/// </summary>
	private void RestartLevel()
	{
		Close();

		LevelManager.Instance.RestartLevel();
	}

	private void OnNextClicked()
	{ 	
		LevelManager.Instance.PromptedBoosters = false;
		UnityService<AnalyticsService>.Instance.LogEvent( new TutorialEvent( "12_tap_next_button"));
		ClosePopup( ExitLevel );
	}

	/// <summary>
	/// Hides the highscore and share elements, then slides the container out; the callback runs
	/// when that slide ends.
	/// </summary>
	private void ClosePopup( Action callback )
	{
		// Cleared at once so the rest of the game stops treating highscores as shown.
		LevelManager.Instance.HighscoresAreVisible = false;

		if(_shareButtonIsVisible)
		{
			StartCoroutine( ShowShareButton( false ) );
		}

		if(!LevelManager.Instance.Level.IsSlushiousChallenge)
		{
			// Hide surely the highscores element at exit and deactivate them.
			if( _highscoresVisible )
			{
				HighscoreButton.SetActive( false );
				HighscoreBanner.GetComponent<TransitionSlideToTop>().StartEffect();
			}
			else if( _buttonVisible )
			{
				HighscoreButton.SetActive( false );
			}
		}

		TallyScreenContainer.GetComponent<TransitionSlideToTop>().StartEffect( callback );
	}

	private void ExitLevel()
	{
		Close();

		LevelManager.Instance.ExitLevel();
	}

	/// <summary>
	/// Back acts as Next only once the next button is visible, so it does nothing during the count.
	/// </summary>
	public override void OnBack()
	{
		if(NextButton.activeSelf)
		{
			OnNextClicked();
		}
	}

	#region Highscores
	private void OnHighscoresClicked()
	{
		// Avoid displaying two times.
		if(_highscoresVisible)
		{
			return;
		}

		if( ServerCommandManager.Instance.IsLoggedInFacebook() )
		{
			ToggleHighScores();
			// Slides the highscore button out to the side while the banner comes in.
			HighscoreButton.GetComponent<TransitionSlideToSide>().StartEffect();
		}
		else
		{
			// Without a login, the switch popup opens, and its close handler checks the login
			// again.
			ViewManager.Instance.ShowView( "PlayerProfileSwitchPopup", OnPlayerProfileSwitchPopupClosedAfterHighScoreClicked );
		}
	}

	private void OnPlayerProfileSwitchPopupClosedAfterHighScoreClicked( View view )
	{
		view.OnClosed -= OnPlayerProfileSwitchPopupClosedAfterHighScoreClicked;

		OnLoginStatusChange( ServerCommandManager.Instance.IsLoggedInFacebook() );
	}

	/// <summary>
	/// Flips visibility. When shown, HighscoresAreVisible turns true only after the slide-in ends;
	/// when hidden, it turns false at once, and the banner is deactivated after the slide-out.
	/// </summary>
	private void ToggleHighScores()
	{
		_highscoresVisible = !_highscoresVisible;
		
		if(_highscoresVisible)
		{
			HighscoreBanner.SetActive( true );
			HighscoreBanner.GetComponent<TransitionSlideFromTop>().StartEffect( () => { LevelManager.Instance.HighscoresAreVisible = true;} );

			LevelManager.Instance.CurrentCharacter.PlayFacebookIdle();
		}
		else
		{
			LevelManager.Instance.HighscoresAreVisible = false;

			HighscoreButton.GetComponent<TransitionSlideFromSide>().StartEffect();
			HighscoreBanner.GetComponent<TransitionSlideToTop>().StartEffect( () => { HighscoreBanner.SetActive( false );} );
		}
	}

	private void OnLoginStatusChange( bool success )
	{
		// Unsubscribes from OnLoginFacebook so this handler runs once per subscription.
		ServerCommandManager.Instance.OnLoginFacebook -= OnLoginStatusChange;

		if(success)
		{
			if(_neverLoggedIntoFacebook)
			{
				// Hide the incentive banner.
				FacebookIncentiveBanner.SetActive( false );

				// The reward is granted only on this screen, and only when the incentive banner
				// was shown.
				HomePlayerProfile.Powerup.IncrementPowerUpCount( "Rainbowfy", _firstConnectToFacebookRewardAmount );
			}

			HighscoresIcon.SetSprite( _kTrophyIconName );

			// The guard in OnHighscoresClicked keeps the banner from opening twice.
			OnHighscoresClicked();
		}
	}
	#endregion

	#region Sharing score
	private void OnShareFacebookClick()
	{
		// Disable collider to avoid spamm (and hide shared message while sharing).
		FacebookShareButtonTransform.gameObject.collider.enabled = false;
		ShareHighscoreText.text = SellariaLocalization.Instance.GetValue( _kSharingHighscoreKey );

		// If the player never linked we show the switch popup menu.
		if(!ServerCommandManager.Instance.IsLoggedInFacebook())
		{
			ViewManager.Instance.ShowView( "PlayerProfileSwitchPopup", OnPlayerProfileSwitchPopupClosedAfterShare );
		}
		else
		{
			int score = LevelManager.Instance.CurrentScore;
			// The level name is built from a fixed prefix and the level number, not localized
			// text.
			string levelName = "Level " + LevelManager.Instance.Level.LevelNumber;

			ServerCommandManager.Instance.PostOpenGraphHighscoreToWall( score, levelName, OnShareFacebookClickSuccess );
		}
	}

	private void OnPlayerProfileSwitchPopupClosedAfterShare( View view )
	{
		view.OnClosed -= OnPlayerProfileSwitchPopupClosedAfterShare;

		// Counts as logged in only when both the server manager and the FB SDK report it.
		OnHighscoresLoginCompleted( ServerCommandManager.Instance.IsLoggedInFacebook() && FB.IsLoggedIn );
	}

	/// <summary>
	/// On success it shows the highscores and posts the score; on failure it restores the share
	/// text and collider.
	/// </summary>
	private void OnHighscoresLoginCompleted( bool success )
	{
		if(success)
		{
			int score = LevelManager.Instance.CurrentScore;
			string levelName = "Level " + LevelManager.Instance.Level.LevelNumber;

			HighscoresIcon.SetSprite( _kTrophyIconName );

			// Display highscores.
			OnHighscoresClicked();

			ServerCommandManager.Instance.PostOpenGraphHighscoreToWall( score, levelName, OnShareFacebookClickSuccess );
		}
		else
		{
			FacebookShareButtonTransform.gameObject.collider.enabled = true;
			ShareHighscoreText.text = SellariaLocalization.Instance.GetValue( _kShareHighscoreKey );
		}
	}

	/// <summary>
	/// A successful share that was not cancelled collapses the button and shows the shared text. A
	/// cancelled or failed share restores the share text and re-enables the collider.
	/// </summary>
	private void OnShareFacebookClickSuccess( bool success, bool cancelled )
	{
		// Reactivate collider and refresh button.
		if(success)
		{
			if(!cancelled)
			{
                StartCoroutine( ShowShareButton( false ) );
				FacebookShareButtonTransform.gameObject.collider.enabled = false;
				ShareHighscoreText.text = SellariaLocalization.Instance.GetValue( _kSharedHighscoreKey );
			}
			else
			{
				FacebookShareButtonTransform.gameObject.collider.enabled = true;
				ShareHighscoreText.text = SellariaLocalization.Instance.GetValue( _kShareHighscoreKey );
			}
		}
		else
		{
			FacebookShareButtonTransform.gameObject.collider.enabled = true;
			ShareHighscoreText.text = SellariaLocalization.Instance.GetValue( _kShareHighscoreKey );
		}
	}
	#endregion
}
