/*
 * Routes each logged event to the handler a subclass registered for that event's type, and only
 * while Enabled is true.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class BaseAnalyticsAdapter
{
    public bool Enabled { get { return _enabled; } set { _enabled = value; } }
    private Dictionary<Type, Delegate> _eventToDelegateMap = new Dictionary<Type, Delegate>();
    private bool _enabled = true;

    public abstract void ForceSendQueuedAnalytics();

    public void LogEvent(IAnalyticsEvent analyticEvent)
    {
        Delegate callback = null;
        // The lookup uses the exact runtime type, so an event whose class derives from a mapped
        // type finds no handler and is dropped.
        if (Enabled && _eventToDelegateMap.TryGetValue(analyticEvent.GetType(), out callback))
        {
            callback.DynamicInvoke(analyticEvent);
        }
    }

    protected void MapEventType<T>(Action<T> action)
    {
        // Mapping the same type again replaces the earlier handler.
        _eventToDelegateMap[typeof(T)] = action;
    }
}
