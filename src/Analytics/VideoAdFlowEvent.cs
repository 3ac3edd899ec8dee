/*
 * Marks which step of a video ad flow was reached, from popup to reward claimed, and on which
 * screen.
 */
using UnityEngine;

namespace Analytics
{
public class VideoAdFlowEvent : IAnalyticsEvent
{
	public enum FlowPoints 
	{
		PopupEntered,
		VideoStarted,
		VideoClosed,
		RewardClaimed
	}
	
	public enum Contexts
	{
		MapScreen,
		Level,
	}
	
	public Contexts Context;
	public FlowPoints FlowPoint;
	public bool IsFirstTime;
	
	/// <summary>
	/// IsFirstTime defaults to false when omitted.
	/// </summary>
	public VideoAdFlowEvent( Contexts context, FlowPoints flowPoint, bool isFirstTime = false)
	{
		Context = context;
		FlowPoint = flowPoint;
		IsFirstTime = isFirstTime;
	}
}
}
