/// <summary>
/// An analytics adapter whose handlers log through Swrve.
/// </summary>
public abstract class BaseSwrveAnalyticsAdapter : BaseAnalyticsAdapter
{
	protected SwrveAnalytics _swrveAnalytics;

	protected BaseSwrveAnalyticsAdapter(SwrveAnalytics swrveAnalytics)
	{
		_swrveAnalytics = swrveAnalytics;
	}

	public override void ForceSendQueuedAnalytics()
	{
		_swrveAnalytics.SendQueuedEvents();
	}
}
