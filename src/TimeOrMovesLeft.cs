/*
 * Runs the end-of-level fanfare after the static PowerBoovsCleared event. Leftover time (one per 5
 * s) or moves become new power boovs. Update spawns them one per delay, awarding creation score
 * and counting down the overridden HUD value. It then foomps them one by one, collects every Boov
 * among the level objects and foomps one per unpaused frame. When the last collected boov is
 * recycled, OnFanfareEnded fires once. Boolean flags gate each phase in that order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TimeOrMovesLeft : VictoryFanfareBase
{
	public delegate void OnFanfareEndedHandler();
	
	public event OnFanfareEndedHandler OnFanfareEnded = delegate { };

	bool _canSpawnPowerBoovs = false;

	float _cumulatedDeltaTimeSpawning = 0;

	float _cumulatedDeltaTimeDestroying = 0;

	int _powerBoovsToCreateCount = 0;

	List<Boov> _powerBoovs = new List<Boov>();

	bool _triggerNextStepInFanfare = true;

	bool _canDestroyPowerBoovs = false;

	List<Boov> _powerBoovsToDestroy = new List<Boov>();

	List<Boov> _powerBoovsToDestroyAwaiting = new List<Boov>();

	bool _canFoompLastBoovs = false;

	float _cumulatedDeltaTimeLastBoovs = 0;

	bool _lastBoovHasBeenRecycled = false;

	bool _fanfareEndTriggered = false;

	List<Boov> _lastBoovsToFoomp = new List<Boov>();
	
	public bool SetTimerOrMoveCounterManually { get; set; }
	public float TimeLeftManualOverride { get; set; }
	public int MovesLeftManualOverride { get; set; }

	/// <summary>
	/// Restriction sounds stay muted for this component's lifetime; OnDestroy restores them and
	/// unsubscribes.
	/// </summary>
	void Awake()
	{
		GameHUD.Instance.PlayRestrictionSounds = false;
		PowerBoovsClearer.OnPowerBoovsCleared += OnPowerBoovsClearedCallback;

		SetTimerOrMoveCounterManually = false;
	}

	void OnDestroy()
	{
		PowerBoovsClearer.OnPowerBoovsCleared -= OnPowerBoovsClearedCallback;
		GameHUD.Instance.PlayRestrictionSounds = true;
	}

	void Update()
	{
		if(_canSpawnPowerBoovs && _powerBoovs.Count > 0 && _cumulatedDeltaTimeSpawning > LevelManager.Instance.DelayBetweenPowerBoovCreationInFanfare)
		{
			// Spawn position x lies in [-0.5, 5) and y in (-10, -1].
			float nextX = UnityEngine.Random.Range(-0.5f, 5);
			float nextY = -UnityEngine.Random.Range(1.0f, 10.0f);
					
			Boov powerBoov = _powerBoovs[0];
			ScoringTable.PowerScore powerScore = LevelManager.Instance.Level.Scoring.GetPowerScoresByPowerIndex(LevelManager.Instance.GetPowerIndex(powerBoov.Power));
			powerBoov.CachedTransform.position = new Vector3(nextX, nextY, 0);
			
			if(powerScore != null)
			{
				LevelManager.Instance.GiveInGameScore(powerScore.CreatedScore, powerBoov.CachedTransform.position);
			}
			_powerBoovs.RemoveAt(0);
			_cumulatedDeltaTimeSpawning = 0;

			if(LevelManager.Instance.Level.Restriction is TimeLimit)
			{
				// Example: 23 s left makes 4 boovs, and the display reads 18, 13, 8 and then 3,
				// which falls below 5 and shows 0.
				TimeLeftManualOverride -= 5;
				if(TimeLeftManualOverride < 5)
				{
					TimeLeftManualOverride = 0;
				}
			}
			else if(LevelManager.Instance.Level.Restriction is LimitedMoves)
			{
				MovesLeftManualOverride -= 1;
			}
		}
		else
		{
			_cumulatedDeltaTimeSpawning += Time.deltaTime;
		}

		// After the last spawn, the created boovs are queued for destruction once.
		if(_powerBoovs.Count == 0 && _triggerNextStepInFanfare && _canSpawnPowerBoovs)
		{
			ClearCreatedPowerBoovs();
			_triggerNextStepInFanfare = false;
		}

		if(_powerBoovsToDestroy.Count > 0 && _canDestroyPowerBoovs && _cumulatedDeltaTimeDestroying > LevelManager.Instance.DelayBetweenExplosionInFanfare)
		{
			_powerBoovsToDestroy[0].Foomp();
			_powerBoovsToDestroy.RemoveAt(0);
			_cumulatedDeltaTimeDestroying = 0;

			if(_powerBoovsToDestroy.Count == 0)
			{
				// The last destruction moves on to clearing the remaining board.
				GetRemainingBoovs();
			}
		}
		else
		{
			_cumulatedDeltaTimeDestroying += Time.deltaTime;
		}

		// One boov per frame while time is not paused. Null entries are skipped but still removed.
		if(Time.timeScale != 0 && _canFoompLastBoovs && _lastBoovsToFoomp.Count > 0)
		{
			LevelManager.Instance.PreventSpawning = true;

			if(_lastBoovsToFoomp[0] != null)
			{
				_lastBoovsToFoomp[0].Foomp();
			}
			_lastBoovsToFoomp.RemoveAt(0);
			_cumulatedDeltaTimeLastBoovs = 0;
		}
		else
		{
			_cumulatedDeltaTimeLastBoovs += Time.deltaTime;
		}

		if(_lastBoovsToFoomp.Count == 0 && _lastBoovHasBeenRecycled && !_fanfareEndTriggered && OnFanfareEnded != null)
		{
			_fanfareEndTriggered = true;
			OnFanfareEnded();
		}
	}

	void ClearCreatedPowerBoovs()
	{
		foreach(Boov boov in _powerBoovsToDestroyAwaiting)
		{
			_powerBoovsToDestroy.Add(boov);
		}

		_canDestroyPowerBoovs = true;
	}

	void GetRemainingBoovs()
	{
		// Expects at least one Boov in the level objects, since it subscribes to the last one
		// found.
		for(int i = 0 ; i < LevelManager.Instance.Objects.Count ; i++)
		{
			if(LevelManager.Instance.Objects[i] is Boov)
			{
				_lastBoovsToFoomp.Add(LevelManager.Instance.Objects[i] as Boov);
			}
		}

		_lastBoovsToFoomp[_lastBoovsToFoomp.Count - 1].OnBoovRecycled += LastBoovHasBeenRecycled;
		_canFoompLastBoovs = true;
	}

	void LastBoovHasBeenRecycled(Boov boov)
	{
		boov.OnBoovRecycled -= LastBoovHasBeenRecycled;
		_lastBoovHasBeenRecycled = true;
	}

	void OnPowerBoovsClearedCallback()
	{
		if(LevelManager.Instance.Level.Restriction is TimeLimit)
		{
			TimeLimit timeLimit = LevelManager.Instance.Level.Restriction as TimeLimit;
			// Integer division: 23 s gives 4 boovs and 4 s gives none.
			_powerBoovsToCreateCount = timeLimit.TimeLeft / 5;
			TimeLeftManualOverride = timeLimit.TimeLeft;
		}
		else if(LevelManager.Instance.Level.Restriction is LimitedMoves)
		{
			LimitedMoves limitedMoves = LevelManager.Instance.Level.Restriction as LimitedMoves;
			_powerBoovsToCreateCount = limitedMoves.MovesLeft;
			MovesLeftManualOverride = limitedMoves.MovesLeft;
		}

		for(int i = 0 ; i < _powerBoovsToCreateCount ; i++)
		{
			Boov newBoov = LevelManager.Instance.GetOrCreateLevelObject("Boov", false) as Boov;
			List<Boov.Colors> usedColors = LevelManager.Instance.Level.GetColors();
			int randomColorIndex = UnityEngine.Random.Range(0, usedColors.Count);

			newBoov.Color = usedColors[randomColorIndex];
			// Powers cycle vertical, horizontal, bomb, X. For example, i = 5 gives horizontal.
			int powerIndex = i%4;
			switch(powerIndex)
			{
			case 0 : // Vertical
				newBoov.Power = Boov.Powers.VerticalLane;
				break;
			case 1 : // Horizontal
				newBoov.Power = Boov.Powers.HorizontalLane;
				break;
			case 2 : // Bomb
				newBoov.Power = Boov.Powers.Bomb;
				break;
			case 3 : // XClear
				newBoov.Power = Boov.Powers.XClear;
				break;
			}

			_powerBoovs.Add(newBoov);
			_powerBoovsToDestroyAwaiting.Add(newBoov);
		}

		_canSpawnPowerBoovs = true;
		SetTimerOrMoveCounterManually = true;

		// Nothing to create, so the board is cleared directly.
		if (_powerBoovsToCreateCount == 0)
		{
			GetRemainingBoovs ();
		}
	}
}
