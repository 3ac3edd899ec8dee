/*
 * Wraps one tutorial name as an analytics event.
 */
using UnityEngine;

namespace Analytics
{
public class TutorialEvent : IAnalyticsEvent
{
	public string Name;
	
	public TutorialEvent( string name)
	{
		Name = name;
	}
}
}
