// Stands in for the game centre / play games service: the player is never authenticated (each attempt
// answers OnAuthenticatePlayerFail), there are no achievements to read, and reported achievement
// counters are kept in ReportedCounters.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GamePlatformServicesManager
{
	private static GamePlatformServicesManager sInstance;

	public static GamePlatformServicesManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new GamePlatformServicesManager();
			}
			return sInstance;
		}
	}

	public class Achievement
	{
		public string Id;
		public bool IsUnlocked;
	}

	public bool IsPlayerAuthenticated;
	public List<Achievement> Achievements = new List<Achievement>();
	public readonly Dictionary<string, int> ReportedCounters = new Dictionary<string, int>();
	public GamePlatformServicesData Data;

	public event Action OnAuthenticatePlayerSuccess;
	public event Action<string> OnAuthenticatePlayerFail;

	public void SetGamePlatformServicesData(GamePlatformServicesData data)
	{
		Data = data;
		Authenticate();
	}

	public void ShowAchievementsScreen()
	{
		Authenticate();
	}

	public void ReportAchievementCounter(string achievementId, int value)
	{
		ReportedCounters[achievementId] = value;
	}

	public void SendAchievements()
	{
		Debug.Log("GamePlatformServices: " + ReportedCounters.Count + " achievement counters kept, player not authenticated");
	}

	public void ResetGameCenter()
	{
		ReportedCounters.Clear();
	}

	private void Authenticate()
	{
		Debug.Log("GamePlatformServices: player not authenticated");
		if (OnAuthenticatePlayerFail != null)
		{
			OnAuthenticatePlayerFail("not authenticated");
		}
	}
}
