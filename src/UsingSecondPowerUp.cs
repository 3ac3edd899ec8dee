/*
 * Tutorial for power-up two. Start makes it the only usable power-up, stops spawning, hides the
 * others and points at it with a halo. Update switches the banner and hand to a target Boov when
 * the power-up is activated, and back when activation is cancelled. PowerUpUsed hides banners and
 * starts WaitAndEndFTUE. After 1.2 s that coroutine re-enables the other buttons and spawning and
 * ends the sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UsingSecondPowerUp : UsingPowerUpBase {
	GameObject _halo;
	List<PowerUp> _otherPowerups = new List<PowerUp>();
	PowerUp _powerUp;
	
	/// <summary>
	/// True while the hint points at the tile, between activation and cancellation.
	/// </summary>
	bool _powerUpActivated = false;
	bool _powerUpUsed = false;
	GenericFTUEBanner _genericBanner;
	Boov _boovToClear;

	void Start () {
		_powerUp = LevelManager.Instance.PowerUpTwoUI.GetComponent<PowerUp>();
		_powerUp.OnUsed += PowerUpUsed;
		// Raises a zero CrossClear FTUE count to 1.
		if (HomePlayerProfile.Powerup.GetPowerUpFTUECount("CrossClear") < 1) {
			HomePlayerProfile.Powerup.IncrementPowerUpFTUECount("CrossClear", 1);
		}
        LevelManager.Instance.PowerUpOneUI.collider.enabled = false;
        LevelManager.Instance.PowerUpThreeUI.collider.enabled = false;
        LevelManager.Instance.PreventSpawning = true;
        LevelManager.Instance.CurrentCharacter.SpecialMoveActivationDisabled = true;
		ShowPointAndClickHand(_powerUp);
		_halo = ((GameObject)(Instantiate(Resources.Load("Halo", typeof(GameObject)))));
		_halo.transform.parent = _powerUp.CachedTransform;
		_halo.transform.localPosition = new Vector3(0f, 0f, 10f);
		_genericBanner = ((GameObject)(BannerManager.Instance.ShowBanner("GenericFTUEBanner"))).GetComponent<GenericFTUEBanner>();
		_genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_PowerUpReady");
		_genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_ActivateTheCrossBlastAbility");
		_otherPowerups.Add(GameHUD.Instance.Powerups[0]);
		_otherPowerups.Add(GameHUD.Instance.Powerups[2]);
		GameHUD.Instance.ShowHidePowerup(_otherPowerups, true);
		// Keeps the last Boov in LevelManager.Objects as the tile to point at.
		foreach (LevelObject obj in LevelManager.Instance.Objects) {
        	var boov = obj as Boov;
        	if (boov != null) {
            	_boovToClear = boov;
        	}
    	}
	}

	void OnDestroy()
	{
		_powerUp.OnUsed -= PowerUpUsed;
	}

	void Update() {
		// Runs once per activation because _powerUpActivated is set here.
		if (_powerUp.CurrentState == PowerUp.PowerUpStates.Activated && !_powerUpActivated) {
			Destroy(_halo);
			_genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_TapTheTile");
			_genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_ToCreateACrossBlast");
			_powerUpActivated = true;
			ShowPointAndClickHand(GetPositionInUICoordinates(_boovToClear), 230f);
			UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("27_select_cross_clear_power_up"));
		} else if (_powerUp.CurrentState != PowerUp.PowerUpStates.Activated && !_powerUpUsed && _powerUpActivated && _powerUp.HasFinishDeactivation && _powerUp.CurrentState != PowerUp.PowerUpStates.Cooldown) {
			ShowPointAndClickHand(_powerUp);
			_powerUpActivated = false;
			_genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_PowerUpReady");
			_genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_ActivateTheCrossBlastAbility");
			GameHUD.Instance.ShowHidePowerup(_otherPowerups, true);
		}
	}

	IEnumerator WaitAndEndFTUE() {
		// Waits in scaled time, so the delay stretches if the time scale is lowered.
		yield return new WaitForSeconds(1.2f);
		BannerManager.Instance.HideAllBanners();
		LevelManager.Instance.PowerUpOneUI.collider.enabled = true;
        LevelManager.Instance.PowerUpThreeUI.collider.enabled = true;
        LevelManager.Instance.PreventSpawning = false;
		LevelManager.Instance.EndFTUESequence();
	}

	void PowerUpUsed() {
		DestroyHand();
		_powerUpUsed = true;
		BannerManager.Instance.HideAllBanners();
		LevelManager.Instance.CurrentCharacter.SpecialMoveActivationDisabled = false;
		LevelManager.Instance.CurrentCharacter.PlayHappy();
		UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("28_use_cross_clear_power_up"));
		StartCoroutine(WaitAndEndFTUE());
	}
}
