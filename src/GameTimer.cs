/*
 * Displays the time left in a time-limited level as mm:ss and plays countdown sounds. Start caches
 * the level's TimeLimit restriction and deactivates this object if the level has none. Each Update
 * reads a manual override from LevelManager's TimeOrMovesLeftComponent, or otherwise the cached
 * TimeLeft. It formats the value and, only when the text differs, updates the label and calls
 * PlayTimerSound.
 */
using System;
using UnityEngine;
using TimeSpan = System.TimeSpan;

public class GameTimer : MonoBehaviour
{
	//----------------------------
	// Public Vars
	//----------------------------
	public tk2dTextMesh TimeLabel;


	//----------------------------
	// Private Vars
	//----------------------------
	private TimeLimit _cachedTimeRestriction;
	
	
	//----------------------------
	// Unity Methods
	//----------------------------
	private void Start()
    {
        if (LevelManager.Instance.Level.Restriction is TimeLimit)
        {
            _cachedTimeRestriction = LevelManager.Instance.Level.Restriction as TimeLimit;
        }

        if (_cachedTimeRestriction == null)
		{
			gameObject.SetActive(false);
		}
    }

    private void Update()
    {
        TimeSpan t;

        if (LevelManager.Instance.TimeOrMovesLeftComponent != null && LevelManager.Instance.TimeOrMovesLeftComponent.SetTimerOrMoveCounterManually)
        {
            t = TimeSpan.FromSeconds(LevelManager.Instance.TimeOrMovesLeftComponent.TimeLeftManualOverride);
        }
        else
        {
            float f = _cachedTimeRestriction.TimeLeft;
            t = TimeSpan.FromSeconds(f);
        }

        // Only the minutes and seconds components are shown, so hours drop out and fractions are
        // truncated. Example: 3725 s shows "02:05", and 59.7 s shows "00:59".
        string s = String.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);

        // The text changes at most once per displayed second, so each cue plays once rather than
        // every frame.
        if (TimeLabel.text != s)
        {
            TimeLabel.text = s;
            PlayTimerSound(t);
        }
    }

	
	//----------------------------
	// Private Methods
	//----------------------------
	private void PlayTimerSound(TimeSpan t)
    {
        // Only under one minute: 30 plays the 30-second cue, 0 the bell, and 1 to 10 a tick each
        // second.
        if (t.Minutes == 0)
        {
            if (t.Seconds == 30)
            {
                AudioController.Play("sfx_ui_timer_30seconds");
            }
            else if (t.Seconds == 0)
            {
                AudioController.Play("sfx_ui_timer_bell");
            }
            else if (t.Seconds <= 10)
            {
                AudioController.Play("sfx_ui_timer_second");
            }
        }
    }
}
