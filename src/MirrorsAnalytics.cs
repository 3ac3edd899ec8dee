/*
 * Declares analytics event payloads: a marker event type nesting two event classes, one carrying
 * only a name, the other a name plus a string value.
 */
using Analytics;

public class MirrorsAnalytics : IAnalyticsEvent
{
	public class MirrorsNamedEvent : IAnalyticsEvent
	{
		public string EventName;

		public MirrorsNamedEvent(string eventName)
		{
			EventName = eventName;
		}
	}

	public class MirrorsValuedEvent : IAnalyticsEvent
	{
		public string EventName;
		public string Value;

		public MirrorsValuedEvent(string eventName, string value)
		{
			EventName = eventName;
			Value = value;
		}
	}
}
