/// <summary>
/// An event the game logs through AnalyticsService; each adapter maps the event types it handles.
/// </summary>
public interface IAnalyticsEvent
{
}
