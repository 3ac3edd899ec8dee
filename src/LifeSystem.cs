/*
 * Refills the player's lives over real time and keeps the life-refill notification in line with
 * them. OnGameSessionStarted may take one life at launch. FixedUpdate, also run from Update while
 * the level is paused, adds the lives earned since HomePlayerProfile.Player.NewLifeTimerStart and
 * moves that timestamp forward. CheckTotalTimeTillMaxLife sets _timeAtFull, which
 * OnApplicationPause reads to decide whether to update or cancel the "LifeRefill" notification.
 */
using System;
using UnityEngine;

public class LifeSystem : MonoBehaviour {

	public static LifeSystem Instance;
	
	public float NewLifeEveryXMinutes = 20f;

	public TimeSpan TimeLeftBeforeNextLife
	{
		get {
			if(HomePlayerProfile.Player.Lives >= HomePlayerProfile.Player.MaxLives) {
				return TimeSpan.Zero;
			}
			
			// Can be negative when the interval has passed but FixedUpdate has not yet added the
			// life.
			return (HomePlayerProfile.Player.NewLifeTimerStart + TimeSpan.FromMinutes(NewLifeEveryXMinutes) - DateTime.UtcNow);
		}
	}

	/// <summary>
	/// False while lives are full; FixedUpdate uses its change back to true to restart the timer at
	/// the moment lives first drop below max.
	/// </summary>
	private bool _fillingLives = true;
	private TimeSpan _totalTime;
	private DateTime? _timeAtFull;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		GameFlowManager.Instance.OnGameSessionStarted += OnGameSessionStarted;
	}
    
    private void OnGameSessionStarted()
    {
        if (HomePlayerProfile.Game.ShouldLoseLifeAtLaunch)
        {
            HomePlayerProfile.Game.ShouldLoseLifeAtLaunch = false;

            // Read before RemoveLives: if lives were full, the flag goes false so the next
            // FixedUpdate starts a fresh timer now; if lives were already refilling, the running
            // timer is kept.
            _fillingLives = HomePlayerProfile.Player.Lives < HomePlayerProfile.Player.MaxLives;
            HomePlayerProfile.Player.RemoveLives(1);
        }
    }
    
	private void Update()
	{
		if(!GameFlowManager.Instance.IsGameSessionStarted) { return; }
		
		CheckTotalTimeTillMaxLife();
		
		// While the level is paused, the refill step also runs from here once per rendered frame.
		if(LevelManager.Instance != null && LevelManager.Instance.Paused)
			FixedUpdate();
	}

	private void FixedUpdate()
	{
		if(!GameFlowManager.Instance.IsGameSessionStarted) { return; }
		
		if(HomePlayerProfile.Player.Lives < HomePlayerProfile.Player.MaxLives) {
			
			if(!_fillingLives) {
				HomePlayerProfile.Player.NewLifeTimerStart = DateTime.UtcNow;
				_fillingLives = true;		
			}

			double minutes = (DateTime.UtcNow - HomePlayerProfile.Player.NewLifeTimerStart).TotalMinutes;

			// With a 20-minute interval and a timer started 45 minutes ago, floor(45 / 20) gives 2
			// lives; an interval of zero or less grants MaxLives at once.
			int livesToAdd = NewLifeEveryXMinutes > 0 ? Convert.ToInt32(Math.Floor(minutes / NewLifeEveryXMinutes)) : HomePlayerProfile.Player.MaxLives;
			if(livesToAdd > 0) {
				HomePlayerProfile.Player.AddLives(livesToAdd, false);
				// Moves the timer start forward only by the minutes spent on those lives, so in
				// the example above the leftover 5 minutes count toward the next life.
				HomePlayerProfile.Player.NewLifeTimerStart = DateTime.UtcNow - TimeSpan.FromMinutes(minutes - livesToAdd * NewLifeEveryXMinutes);
			}
		}
		else {
			_fillingLives = false;
		}
		
	}

	private void CheckTotalTimeTillMaxLife()
	{
		if(HomePlayerProfile.Player.Lives < HomePlayerProfile.Player.MaxLives) {
			int livesTillMax = HomePlayerProfile.Player.MaxLives - HomePlayerProfile.Player.Lives;
			// E.g. 3 of 5 lives at 20 minutes each gives timer start plus 40 minutes, minus now.
			_totalTime = HomePlayerProfile.Player.NewLifeTimerStart.ToUniversalTime() + TimeSpan.FromMinutes(NewLifeEveryXMinutes*livesTillMax) - DateTime.UtcNow;
			_timeAtFull = DateTime.UtcNow.AddMinutes(_totalTime.Minutes);
		}
		else {
			_timeAtFull = null;
		}
	}

	private void ResetTimeCount()
	{
		_totalTime = TimeSpan.Zero;
	}

	// Local Notifications
	private void OnApplicationPause(bool lostFocus)
	{
        if (GameFlowManager.Instance.IsGameSessionStarted)
        {
            // Going to background with lives missing refreshes the notification; at full lives, or
            // on returning, it is cancelled.
            if (lostFocus)
            {
                if (_timeAtFull != null)
                {
                    HomeLocalNotificationManager.Instance.UpdateLifeRefillNotification();
                    ResetTimeCount();
                }
                else
                {
                    HomeLocalNotificationManager.Instance.CancelNotification("LifeRefill");
                }
            }
            else
            {
                HomeLocalNotificationManager.Instance.CancelNotification("LifeRefill");
            }
        }
	}
}
