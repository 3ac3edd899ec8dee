using UnityEngine;
using System;

/// <summary>
/// Starts a new session when the game comes back after NewSessionInterval seconds or more in the
/// background: the launch is logged again, as the Swrve adapter expects of a return from background.
/// </summary>
public class StatsKeeper : MonoBehaviour
{
	private static StatsKeeper _instance;

	public int NewSessionInterval = 30;

	private bool _paused;
	private DateTime _pausedAt;

	public static StatsKeeper Instance { get { return _instance; } }

	private void Awake()
	{
		_instance = this;
	}

	private void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			_paused = true;
			_pausedAt = DateTime.UtcNow;
		}
		else if (_paused)
		{
			_paused = false;
			if ((DateTime.UtcNow - _pausedAt).TotalSeconds >= NewSessionInterval && UnityService<AnalyticsService>.Instance != null)
			{
				UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.AppLaunch());
			}
		}
	}
}
