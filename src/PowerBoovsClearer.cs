/*
 * Runs one fanfare step: once CanFoompRemainingPowerBoovs is set, the given power boovs are
 * foomped front-first, one per delay interval. When the last listed boov reports recycling with
 * the list empty, the static OnPowerBoovsCleared event fires. An empty list raises the event on
 * the next Update instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerBoovsClearer : VictoryFanfareBase
{
	public delegate void OnPowerBoovsClearedEvent();

	public static event OnPowerBoovsClearedEvent OnPowerBoovsCleared = delegate { };
	
	float _cumulatedDeltaTime = 0;

	Boov _lastBoovFoomped = null;
	
	List<Boov> _remainingPowerBoovs = new List<Boov>();

	/// <summary>
	/// Subscribes only to the last boov, since it is foomped last. An empty list marks the step
	/// done at once.
	/// </summary>
	public List<Boov> RemainingPowerBoovs { set {
			_remainingPowerBoovs = value;
			if(_remainingPowerBoovs.Count > 0)
			{
				_lastBoovFoomped = _remainingPowerBoovs[_remainingPowerBoovs.Count - 1];
				_lastBoovFoomped.OnBoovRecycled += new Boov.OnBoovRecycledHandler(BoovRecycled);
			}
			else
			{
				_canGoNextStep = true;
			}
		} }

	bool _triggerNextStepInFanfare = true;

	bool _canGoNextStep = false;


	public bool CanFoompRemainingPowerBoovs { get; set; }
	void Update()
	{
		if(CanFoompRemainingPowerBoovs && _remainingPowerBoovs.Count > 0 && _cumulatedDeltaTime > LevelManager.Instance.DelayBetweenExplosionInFanfare)
		{
			_remainingPowerBoovs[0].Foomp();
			_remainingPowerBoovs.RemoveAt(0);
			_cumulatedDeltaTime = 0;
		}
		else
		{
			_cumulatedDeltaTime += Time.deltaTime;
		}
		// The trigger flag lets this path raise the event only once.
		if(_canGoNextStep && _triggerNextStepInFanfare)
		{
			_triggerNextStepInFanfare = false;
			GoNextStep();
		}
	}

	void BoovRecycled(Boov boov)
	{
		boov.OnBoovRecycled -= BoovRecycled;
		if(_remainingPowerBoovs.Count == 0 || _canGoNextStep)
		{
			GoNextStep();
		}
	}

	void GoNextStep()
	{
		if(OnPowerBoovsCleared != null)
		{
			OnPowerBoovsCleared();
		}
	}
}
