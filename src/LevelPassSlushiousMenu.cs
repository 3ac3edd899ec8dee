/*
 * Runs the tally screen for a Slushious challenge: a mission bar fills toward the challenge just
 * reached, its icon is marked done, and then the next button appears. OnShow sets the starting
 * state from the level number and slides the container in. When that slide ends, FillBar lerps the
 * bar clip over one second and then activates the icon and shows the button. Update spins the dot
 * and loops the button pulse, and Next or Back slides the container out and exits the level.
 */
using Analytics;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The menu showing when completing a level.
/// </summary>
public class LevelPassSlushiousMenu : View
{
	/// <summary>
	/// Structure that holds all the elements of a Slushious level visual
	/// </summary>
	[Serializable]
	public class SlushIcon
	{
		public tk2dSprite Slush;
		public GameObject CheckMark;
		public GameObject Locker;
		public Transform SmallRound;
		public GameObject VFX;
	}

	public LevelPassSlushiousMenu.SlushIcon SlushOne;
	public LevelPassSlushiousMenu.SlushIcon SlushTwo;
	public LevelPassSlushiousMenu.SlushIcon SlushThree;

	public tk2dTextMesh SlushiousTitle;
	public GameObject NextButton;
	public Transform NextButtonDot;

	public AnimationCurve NextButtonPulseCurve;

	public GameObject TallyScreenContainer;
	public tk2dClippedSprite MissionBarEmpty;
	public tk2dClippedSprite MissionBarFill;


	// Lerp parameters
	private const float _lerpDurationInSec = 1f;
	private const float _slushPulseDurationInSec = 0.3f;
	
	// private references
	private Transform _nextButtonTransform;

	// Animation helper
	private float _animTime = 0f;
	private float _timeLimit;
	
	public override void Init( ViewManager menuManager )
	{
		base.Init( menuManager );
		
		NextButton.SetActive( false );
		
		_nextButtonTransform = NextButton.transform;
	}
	
	void Start()
	{
		_timeLimit = NextButtonPulseCurve.keys[NextButtonPulseCurve.length - 1].time;
	}
	
	protected override void OnShow()
	{
		GameHUD.Instance.ShowTopElements( GameHUD.TopMenuState.LifeAndCurrency );

		SetInitialVisual();

		TallyScreenContainer.GetComponent<TransitionSlideFromTop>().StartEffect( AnimateElements );
		
		SellariaAudioManager.PlayEvent( AudioEventDefinition.AudioObjectEvent.AudioObjectEvent_TallyScreen );

		StartCoroutine(LogTriggerEvent());
	}

	/// <summary>
	/// Sets the initial visual.
	/// </summary>
	private void SetInitialVisual()
	{
		// Challenge 2 and above start with the first icon done and the bar half full; challenge 1
		// starts empty.
		int currentLevel = StringExtensions.ToInt(LevelManager.Instance.Level.LevelNumber);
		float ratio = 0f;

		if (currentLevel >= 2) {
			// No VFX here, since this icon was unlocked on an earlier challenge.
			ActivateSlush (SlushOne, false);
			ratio = 0.5f;
		}

		SetMissionBarClip (ratio);
	}
		
	private void AnimateElements()
	{
		StartCoroutine( FillBar() );
	}
	
	private IEnumerator FillBar()
	{
		int reachedSlushious = StringExtensions.ToInt (LevelManager.Instance.Level.LevelNumber);
		float startRatio = 0f;
		float destinationRatio = 0f;
		SlushIcon toActivateAtEnd = null;

		// Only challenges 1 and 2 are handled. For any other number both ratios stay 0 and
		// toActivateAtEnd stays null, so no icon is activated at the end of the fill.
		if (reachedSlushious == 1) {
			startRatio = 0f;
			destinationRatio = 0.5f;
			toActivateAtEnd = SlushOne;
		} else if (reachedSlushious == 2) {
			startRatio = 0.5f;
			destinationRatio = 1f;
			toActivateAtEnd = SlushTwo;
		}

		float elapsedTime = 0f;
		float currentRatio = startRatio;

		while(elapsedTime < _lerpDurationInSec) {

			yield return null;
			
			// Each step is capped at Time.maximumDeltaTime so a long frame can't jump the bar, and
			// elapsed time is clamped so the last step lands exactly on the destination. For
			// challenge 2, after 0.5 s the ratio is 0.75.
			elapsedTime += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
			elapsedTime = Mathf.Min(elapsedTime, _lerpDurationInSec);
			currentRatio = Mathf.Lerp(startRatio, destinationRatio, elapsedTime / _lerpDurationInSec);

			SetMissionBarClip( currentRatio );
		}

		if (toActivateAtEnd != null) {
			ActivateSlush( toActivateAtEnd, true );
		}

     	NextButton.SetActive( true );
	}

	/// <summary>
	/// Both sprites are clipped at the same ratio: the empty bar shows from the ratio to the right
	/// edge and the fill from the left edge to the ratio, so together they read as one bar.
	/// </summary>
	private void SetMissionBarClip(float ratio)
	{
		MissionBarEmpty.clipBottomLeft = new Vector2 (ratio, 0);
		MissionBarFill.clipTopRight = new Vector2 (ratio, 1);
	}

	/// <summary>
	/// Shows the icon at full color with its check mark instead of the lock; the VFX plays only on
	/// a fresh unlock, and every call starts a pulse of the small round.
	/// </summary>
	private void ActivateSlush(SlushIcon slush, bool unlocking = false)
	{
		slush.Slush.color = Color.white;
		slush.Locker.SetActive (false);
		slush.CheckMark.SetActive (true);

		if (unlocking) {
			slush.VFX.SetActive (true);
		}

		StartCoroutine (PulseSmallRound (slush));
	}

	/// <summary>
	/// Grows the small round from 0.3 to 0.5 scale over 0.3 s and leaves it at 0.5.
	/// </summary>
	private IEnumerator PulseSmallRound(SlushIcon slush)
	{
		float elapsedTime = 0f;
		Vector3 startScale = new Vector3 (0.3f, 0.3f, 0.3f);
		Vector3 endScale = new Vector3 (0.5f, 0.5f, 0.5f); 
		
		while(elapsedTime < _slushPulseDurationInSec) {
			
			yield return null;
			
			elapsedTime += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
			elapsedTime = Mathf.Min(elapsedTime, _slushPulseDurationInSec);

			slush.SmallRound.localScale =  Vector3.Lerp(startScale, endScale, elapsedTime / _slushPulseDurationInSec);
		}
	}

	
	/// <summary>
	/// The analytics trigger fires half a second after the view is shown.
	/// </summary>
	private IEnumerator LogTriggerEvent()
	{
		yield return new WaitForSeconds(.5f);
		
		var analyticsService = UnityService<AnalyticsService>.Instance;
		analyticsService.LogEvent(new InAppMessageTrigger(InAppMessageTrigger.Triggers.LevelSuccess));
	}
	
	// Update is called once per frame
	private void Update ()
	{
		// Rotate the dot.
		float fps = 1f / Time.deltaTime;
		// Half a turn per second, whatever the frame rate.
		NextButtonDot.Rotate( Vector3.forward, -((360f / fps) / 2));
		
		// Animate the next button bounce.
		if (_animTime < _timeLimit) {
			_animTime += Time.unscaledDeltaTime;
			float newScale = NextButtonPulseCurve.Evaluate (_animTime);
			_nextButtonTransform.localScale = new Vector3 (newScale, newScale, 1);
		} else {
			_animTime = 0f;	
		}
	}
	
	#region Buttons

	private void OnNextClicked()
	{ 		
		LevelManager.Instance.PromptedBoosters = false;
		ClosePopup( ExitLevel );
	}
	
	private void ClosePopup( Action callback )
	{	
		TallyScreenContainer.GetComponent<TransitionSlideToTop>().StartEffect( callback );
	}
	
	private void ExitLevel()
	{

		Close();

		LevelManager.Instance.ExitLevel();
	}
	#endregion
	
	/// <summary>
	/// Back does nothing until FillBar has shown the next button.
	/// </summary>
	public override void OnBack()
	{
		if(NextButton.activeSelf)
		{
			OnNextClicked();
		}
	}
}
