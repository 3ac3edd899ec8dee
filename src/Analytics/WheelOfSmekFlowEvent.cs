/*
 * Marks one step of the wheel flow, including leaving before a spin starts, with an optional
 * first-time flag.
 */
using UnityEngine;

namespace Analytics
{
public class WheelOfSmekFlowEvent : IAnalyticsEvent
{
	public enum FlowPoints
	{
		WheelEnter,
		WheelStarted,
		WheelBackBeforeStart,
	}
	
	public FlowPoints FlowPoint;
	public bool IsFirstTime;
	
	public WheelOfSmekFlowEvent(FlowPoints flowPoint, bool isFirstTime = false)
	{
		FlowPoint = flowPoint;
		IsFirstTime = isFirstTime;
	}
}
}
