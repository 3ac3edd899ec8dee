/*
 * Carries the answer to a rate-this-app prompt and whether it was the first prompt.
 */
using UnityEngine;

namespace Analytics
{
public class RateThisAppEvent : IAnalyticsEvent
{
	public enum Answers
	{
		Yes, No, Later
	}
	public Answers Answer = Answers.Later;
	public bool IsFirstTime;
	
	public RateThisAppEvent(Answers answer, bool isFirstTime)
	{
		Answer = answer;
		IsFirstTime = isFirstTime;
	}
}
}
