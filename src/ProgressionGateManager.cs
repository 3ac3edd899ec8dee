/*
 * Decides which map levels are shown before the nearest locked progression gate, and drives each
 * gate's lifecycle. TriggerProgressionGate stores the active gate in HomePlayerProfile.Progression
 * with a six-day auto-unlock deadline and shows the gate. UnlockCurrentProgressionGate clears that
 * state, hides the gate and recomputes the display flags. The flags live in
 * _shouldBeDisplayedLevels; AddLevelToDictionary fills them, and they are reset at each session
 * start. An expired gate is unlocked at session start and when the app resumes.
 */
using System;
using UnityEngine;
using Analytics;
using System.Collections.Generic;

public class ProgressionGateManager : MonoBehaviour {
	public const string kProgressionGateNotificationId = "ProgressionGateNotification";

	private static ProgressionGateManager _sInstance;

	public static ProgressionGateManager Instance {
		get { return _sInstance; }
	}

	public List<ProgressionGate> ProgressionGates = new List<ProgressionGate>();

	private Dictionary<string, bool> _shouldBeDisplayedLevels = new Dictionary<string, bool>();
	/// <summary>
	/// int.MaxValue means no gate has been counted yet, so every level compares as displayed.
	/// </summary>
	private int _minGateLevel = int.MaxValue;

	public bool LastGateUnlockedWithSlushious { get; set; }

	public string ProgressionGateKeyFacebookIdDefault; 
	public string ProgressionGateKeyFacebookId { 
		get { 
			if (!string.IsNullOrEmpty(Database.Instance.ABTestingData.ProgressionGateKeyFacebookIdOverride))
				return Database.Instance.ABTestingData.ProgressionGateKeyFacebookIdOverride; 
			return ProgressionGateKeyFacebookIdDefault;
		} 
	}

	void Awake() {
		_sInstance = this;
	}
	
	void Start () {
		GameFlowManager.Instance.OnGameSessionStarted += OnGameSessionStarted;
	}

	void OnGameSessionStarted() {
		this._minGateLevel = int.MaxValue;
		this._shouldBeDisplayedLevels = new Dictionary<string, bool>();

		AutoUnlockGateIfNeeded();
	}

	/// <summary>
	/// pauseStatus false means the app is resuming; expiry is checked only when a game session has
	/// started.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		if (GameFlowManager.Instance.IsGameSessionStarted && !pauseStatus) {
			Instance.AutoUnlockGateIfNeeded();
		}
	}

	/// <summary>
	/// Only level numbers not yet in the dictionary are evaluated, so a duplicate keeps its first
	/// value. The minimum is taken over every gate, whatever its trigger state, and here it can
	/// only go down. Example: gates linked to 12 and 30 give a minimum of 12, so level 10 maps to
	/// true and level 15 to false.
	/// </summary>
	public void AddLevelToDictionary(Level level) {
		bool shouldBeDisplayed;
		bool shouldUpdateMinGatelevel = !this._shouldBeDisplayedLevels.TryGetValue(level.LevelNumber, out shouldBeDisplayed);

		if (shouldUpdateMinGatelevel) {
			foreach (ProgressionGate progressionGate in this.ProgressionGates) {
				if (StringExtensions.ToInt(progressionGate.LinkedLevelNumber) < this._minGateLevel) {
					this._minGateLevel = StringExtensions.ToInt(progressionGate.LinkedLevelNumber);
				}
			}

			this._shouldBeDisplayedLevels[level.LevelNumber] = StringExtensions.ToInt(level.LevelNumber) <= this._minGateLevel;
		}	
	}

	/// <summary>
	/// Throws KeyNotFoundException unless AddLevelToDictionary added this level after the current
	/// session began.
	/// </summary>
	public bool ShouldLevelBeDisplayed(string levelNumber) {
		return this._shouldBeDisplayedLevels[levelNumber];
	}

	public void LinkGateToLevel(string gateId, string levelNumber) {
		foreach (ProgressionGate gate in this.ProgressionGates) {
			if (gate.Id == gateId) {
				gate.LinkedLevelNumber = levelNumber;		
			}		
		}
	}

	/// <summary>
	/// The loop runs once, for i = 1, so only answer 1 is checked.
	/// </summary>
	public bool VerifyIfGateShouldBeUnlocked() {
		bool value = true;

		for (int i = 1; i < 2; i++) {
			if (!HomePlayerProfile.Progression.IsAnswerReceived(i.ToString())) {
				value = false;
			}
		}

		return value;
	}

	/// <summary>
	/// Here a triggered gate is skipped unless it is the active one, so unlocked gates no longer
	/// cap the map. The second loop rewrites keys 1 through Count, which matches the stored keys
	/// only when they are those consecutive numbers.
	/// </summary>
	public void UpdateLevelsShouldBeDisplayed() {
		this._minGateLevel = int.MaxValue;
		foreach (ProgressionGate gate in this.ProgressionGates) {
			if (gate.Id == HomePlayerProfile.Progression.ProgressionGateId 
			    || !HomePlayerProfile.Progression.ProgressionGateWasAlreadyTriggered(gate.Id)) {
				if (StringExtensions.ToInt(gate.LinkedLevelNumber) < this._minGateLevel) {
					this._minGateLevel = StringExtensions.ToInt(gate.LinkedLevelNumber);
				}
			}
		}
		
		for (int i = 1; i <= this._shouldBeDisplayedLevels.Count; i++) {
			this._shouldBeDisplayedLevels[i.ToString()] = i <= this._minGateLevel;
		}
	}
	
	// Unlock the gate
	public void UnlockCurrentProgressionGate(bool unlockedWithSlushious = false) {
		// Copying the session id and looking up the gate must happen before ProgressionGateId is
		// cleared, and the display update must happen after it. Example: gates at 12 (active) and
		// 30 (not triggered) give a minimum of 12. Once the id is cleared, gate 12 is triggered
		// but no longer active, the minimum becomes 30, and levels 13 to 30 become visible.
		GameFlowManager.Instance.LastCompletedProgressionGateIdThisSession = HomePlayerProfile.Progression.ProgressionGateId;

		HomePlayerProfile.Progression.ProgressionGate = false;
		HomePlayerProfile.Progression.ClearProgressionGateAnswers();
		HomePlayerProfile.Progression.ClearSlushiousChallengesData();

		ProgressionGate gate = GetGate(HomePlayerProfile.Progression.ProgressionGateId);
		this.LastGateUnlockedWithSlushious = unlockedWithSlushious;
		if (gate != null) {
			gate.HideGateOnMap();
			gate.ShowProgressionGateCompletedAnimation();
		}

		HomePlayerProfile.Progression.ProgressionGateId = string.Empty;

		HomeLocalNotificationManager.Instance.CancelNotification(ProgressionGateManager.kProgressionGateNotificationId);
		HomeLocalNotificationManager.Instance.CancelNotification(ProgressionGateManager.kProgressionGateNotificationId + "_NextChallenge");

		UpdateLevelsShouldBeDisplayed();

		if (MapScreen.Instance != null) {
			MapScreen.Instance.StartProgressionAnimation();
		}
	}
	
	/// <summary>
	/// Triggered ids are recorded in the profile, so this runs once per gate. The deadline is set
	/// to six days after now, in UTC ticks.
	/// </summary>
	public void TriggerProgressionGate(string progressionGateId) {
		if (!HomePlayerProfile.Progression.ProgressionGateWasAlreadyTriggered(progressionGateId)) {
			AnalyticsService.Instance.LogEvent(new GateReached(progressionGateId));

			HomePlayerProfile.Progression.ProgressionGate = true;
			HomePlayerProfile.Progression.ProgressionGateId = progressionGateId;
			HomePlayerProfile.Progression.ProgressionGateAutoUnlockTick = DateTime.UtcNow.AddDays(6).Ticks;
			HomePlayerProfile.Progression.AddTriggeredProgressionGate(progressionGateId);
			HomePlayerProfile.Progression.SetSlushiousChallenge("Challenge1", true, DateTime.UtcNow.Ticks, false, false);
			HomePlayerProfile.Progression.SetSlushiousChallenge("Challenge2", false, DateTime.MaxValue.Ticks, false, false);
			HomePlayerProfile.Progression.SetSlushiousChallenge("Challenge3", false, DateTime.MaxValue.Ticks, false, false);

			ProgressionGate gate = GetGate(progressionGateId);
			if (gate != null) {
				gate.ShowGateOnMap();
			}

			HomeLocalNotificationManager.Instance.UpdateProgressionGateAutoUnlockNotification();
		}		
	}

	public void AutoUnlockGateIfNeeded() {
		if (HomePlayerProfile.Progression.ProgressionGate && DateTime.UtcNow.Ticks > HomePlayerProfile.Progression.ProgressionGateAutoUnlockTick) {
			this.UnlockCurrentProgressionGate();
		}
	}

	public ProgressionGate GetGate(string id) {
		foreach (ProgressionGate gate in ProgressionGates) {
			if (gate.Id == id) {
				return gate;
			}
		}

		return null;
	}
}
