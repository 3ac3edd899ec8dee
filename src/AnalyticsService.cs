/*
 * Collects analytics adapters in registration order and passes each event or flush request on to
 * every registered one. The typed lookups let callers reach a particular adapter by its type
 * without walking the list themselves.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnalyticsService : UnityService<AnalyticsService>
{
	private List<BaseAnalyticsAdapter> _adapters = new List<BaseAnalyticsAdapter>();

	public void RegisterAdapter(BaseAnalyticsAdapter adapter)
	{
        _adapters.Add(adapter);
	}

    /// <summary>
    /// Returns the first registered adapter assignable to T, including subclasses, or null when
    /// none matches.
    /// </summary>
    public T GetAdapter<T>() where T : BaseAnalyticsAdapter
    {
        for (int i = 0; i < _adapters.Count; i++)
        {
            if (_adapters[i] is T)
            {
                return _adapters[i] as T;
            }
        }
        return null;
    }

    /// <summary>
    /// Unlike GetAdapter, this gathers every match in registration order, and it returns an empty
    /// list rather than null when none matches.
    /// </summary>
    public List<T> GetAdapters<T>() where T : BaseAnalyticsAdapter
    {
        List<T> adapters = new List<T>();
        for (int i = 0; i < _adapters.Count; i++)
        {
            if (_adapters[i] is T)
            {
                adapters.Add(_adapters[i] as T);
            }
        }

        return adapters;
    }
	
	/// <summary>
	/// Each adapter decides for itself whether to act, so a disabled or unmapped adapter just
	/// ignores the event.
	/// </summary>
	public void LogEvent(IAnalyticsEvent analyticEvent)
	{
        for (int i = 0; i < _adapters.Count; i++)
	    {
            _adapters[i].LogEvent(analyticEvent);
	    }
	}

    public void ForceSendQueuedAnalytics()
    {
        for (int i = 0; i < _adapters.Count; i++)
        {
            _adapters[i].ForceSendQueuedAnalytics();
        }
    }
}
