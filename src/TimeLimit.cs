using System;
using System.Runtime.CompilerServices;
using UnityEngine;

[Serializable]
public class TimeLimit : RestrictionBase
{
	public TimeLimit()
	{
		Reset();
	}
	
	public float Limit;
	// using a property to allow easier mod with power ups and specitial abilities
	public float AdditionalTime { get; protected set; }
	public float LimitWithAdditionalTime { get { return Limit + AdditionalTime;  } }

	public override bool IsEnabled()
	{
		// Strict > so the level fails only after the full limit has passed; at exactly the limit
		// it is still running.
		return LevelManager.Instance.TimeSinceLevelStarted > LimitWithAdditionalTime;
	}
	
	public override string FailMessage()
	{
		// Not rounded, so a 90 second limit reads "The 1.5 minutes time limit"; 60 seconds gives
		// "1 minute".
		float minutes = LimitWithAdditionalTime / 60;
		return "The " + minutes + ((minutes > 1) ? " minutes" : " minute") + " time limit was reached";
	}
	
	// Only intemded to be used when in the level or after the level ended
	public int TimeLeft 
	{ 
		// Rounded up so the last partial second still shows as 1; 14.2 seconds left displays as
		// 15.
		get { return Mathf.CeilToInt(Mathf.Max(0, LimitWithAdditionalTime - LevelManager.Instance.TimeSinceLevelStarted)); } 
	}

	public void AddExtraTime(float extraTime)
	{
		AdditionalTime += extraTime;	
	}
	
	public override void Reset()
	{		
		// Only the bonus time is cleared; Limit keeps its configured value.
		AdditionalTime = 0;
	}
	
	public override bool IsCritical()
	{
		// Critical at 15 seconds or less, which after rounding up means under 15.0 real seconds
		// plus the partial one.
		return TimeLeft <= 15;
	}
}
