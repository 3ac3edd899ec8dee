/*
 * Plays the goal-complete audio event whenever the banner is enabled. After about 2 s of frames it
 * asks BannerManager to hide "GoalCompletedBanner" and invokes OnGoalCompletedBannerHide. OnEnable
 * resets the timer, so each showing waits anew.
 */
using UnityEngine;

public class GoalCompletedBanner : MonoBehaviour 
{
	//----------------------------
	// Public Vars
	//----------------------------
	public System.Action OnGoalCompletedBannerHide = () => {};


	//----------------------------
	// Private Vars
	//----------------------------
	private float _timer = 0;

	
	//----------------------------
	// Unity Methods
	//----------------------------
	void OnEnable() 
	{
		_timer = 0;
        SellariaAudioManager.PlayEvent("AudioObjectEvent_Goal_Complete", null);
	}
	
	// Update is called once per frame
	void Update() 
	{		
		if (_timer < 2f)
		{
			_timer += Time.deltaTime;
		}
		else
		{
			BannerManager.Instance.HideBanner("GoalCompletedBanner");
			
			if (OnGoalCompletedBannerHide != null)
			{
				OnGoalCompletedBannerHide();
			}
		}
	}
}
