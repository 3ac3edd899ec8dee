/*
 * Drives the lives widget: the count, a countdown to the next life, a heart that switches to a
 * gold sprite when lives exceed the maximum, and an add button on the map screen. Each frame,
 * Update compares the player's lives and maximum with the values cached in the previous frame. It
 * rewrites the text and starts the heart pulse only when one of them has changed. It redraws the
 * countdown only while lives are below the maximum and the formatted string differs.
 */
using System;
using System.Collections;
using UnityEngine;


public class NewLivesBox : MonoBehaviour
{
	public Color FilledColor;
	public Color UnfilledColor;
	public float UnfilledScaleX = .4f;
	public float UnfilledScaleY = .3f;
	public tk2dTextMesh Chrono;
	public tk2dTextMesh LifeAmount;
	public Transform HeartTransform;
	public tk2dSprite HeartSprite;
	public GameObject AddButton;
	
	/// <summary>
	/// Starting at -1 forces OnLivesChanged on the first Update, because real counts never match
	/// these.
	/// </summary>
	private int _previousLives = -1;
	private int _previousMaxLives = -1;
	private string _previousFormattedTime;
	private View _buyLivesMenu;
	
	private void Update()
	{
		int currentLives = HomePlayerProfile.Player.Lives;
		int currentMaxLives = HomePlayerProfile.Player.MaxLives;

		if (currentLives != _previousLives || currentMaxLives != _previousMaxLives)
		{
			OnLivesChanged();
		}

		if (currentMaxLives > currentLives)
		{
			// Update chronometer if we have missing lives
			string formattedTime = GetFormattedRemainingTime();
			if (_previousFormattedTime != formattedTime)
			{
				_previousFormattedTime = formattedTime;
				Chrono.text = formattedTime;
			}
		}

		if (currentLives <= currentMaxLives)
		{
			HeartSprite.SetSprite("life");
		}
		else
			HeartSprite.SetSprite("LifeGold"); 

		_previousLives = currentLives;
		_previousMaxLives = currentMaxLives;

        if(AddButton != null &&  ViewManager.Instance != null && ViewManager.Instance.CurrentScreen != null && ViewManager.Instance.CurrentScreen.Name == "MapScreen")
        {
            AddButton.SetActive(ViewManager.Instance.CurrentView.Name == "MapScreen");
        }
	}
	
	private string GetFormattedRemainingTime()
	{
		TimeSpan remaining = LifeSystem.Instance.TimeLeftBeforeNextLife;
		// Only the Minutes and Seconds components are shown, so a remaining time of 1:05:30
		// displays as 05:30.
		return string.Format("{0:D2}:{1:D2}", remaining.Minutes, remaining.Seconds);
	}
	
	private void OnLivesChanged()
	{
		LifeAmount.text = HomePlayerProfile.Player.Lives.ToString();

		// When lives are full, a localized label replaces the countdown, and Update leaves it
		// alone because it formats time only while lives are below the maximum.
		if (HomePlayerProfile.Player.MaxLives <= HomePlayerProfile.Player.Lives)
		{
			Chrono.text = SellariaLocalization.Instance.GetValue("Lifebox_Full_Text");
		}

		StartCoroutine(PulseHeartIcon());
	}
	
	private IEnumerator PulseHeartIcon()
	{
		const float animDelay = 0.2f;

		float timeAtLastFrame = Time.realtimeSinceStartup;
		float timeAtCurrentFrame = 0.0f;
		float deltaTime = 0.0f;
		
		int numPulses = 2;
		int pulsesDone = 0;
		int occurrence = 0;
		
		Vector3 heartStartScale = HeartTransform.localScale;
		Vector3 heartEndScale = new Vector3(1.5f, 1.5f, 1.0f);
		
		while(pulsesDone < numPulses)
		{
			for(float timeElapsed = 0.0f; timeElapsed < 1.0f; )
			{
				yield return null;
				
				timeAtCurrentFrame = Time.realtimeSinceStartup;
				deltaTime = timeAtCurrentFrame - timeAtLastFrame;
				timeAtLastFrame = timeAtCurrentFrame;
				
				// Each half-pulse advances by real time over half of animDelay, so growing and
				// shrinking take about 0.1 s each and two pulses take about 0.4 s, regardless of
				// time scale.
				timeElapsed += deltaTime / (animDelay / 2);
				HeartTransform.localScale = Vector3.Lerp(heartStartScale, heartEndScale, timeElapsed);
			}
			
			for(float timeElapsed = 0.0f; timeElapsed < 1.0f; )
			{
				yield return null;
				
				timeAtCurrentFrame = Time.realtimeSinceStartup;
				deltaTime = timeAtCurrentFrame - timeAtLastFrame;
				timeAtLastFrame = timeAtCurrentFrame;
				
				timeElapsed += deltaTime / (animDelay / 2);
				HeartTransform.localScale = Vector3.Lerp(heartEndScale, heartStartScale, timeElapsed);
			}
			
			occurrence++;
			pulsesDone++;
		}
	}
	
	public void BuyLives()
	{
		// A new buy menu is shown only if none was opened yet or the previous one is inactive, so
		// repeated taps don't stack views.
		if (_buyLivesMenu == null || !_buyLivesMenu.gameObject.activeSelf)
		{
			_buyLivesMenu = ViewManager.Instance.ShowView("BuyLivesMenu");
		}
	}
}
