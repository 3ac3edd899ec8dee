/*
 * Tutorial for the first power-up. Awake dims every Boov, disables power-ups two and three, and
 * picks a blue Boov as the target. PlaceHandOnPowerup then points at power-up one. Update moves
 * the hint between the power-up and the blue Boov as the power-up is activated or cancelled. Once
 * SetPowerUpUsed has fired and the Rainbowfy FTUE count is zero or below, it waits 1.5 s, restores
 * the Boovs and buttons, and ends the sequence.
 */
using System.Collections.Generic;
using UnityEngine;

public class UsingPowerUp : UsingPowerUpBase {
	GameObject _halo;
	List<PowerUp> _otherPowerups = new List<PowerUp>();
	PowerUp _powerUp;
	bool _powerUpUsed = false;
	bool _boovsReactivated = false;
	float _endOfFTUEElapsedTime = 0f;
	GenericFTUEBanner _genericBanner;
	/// <summary>
	/// The last blue Boov found in LevelManager.Objects during Awake.
	/// </summary>
	Boov _blueBoov;
	public Boov BlueBoov {
		get { return _blueBoov; }
	}

	protected override void Awake() {
		base.Awake();
        _genericBanner = ((GameObject)(BannerManager.Instance.ShowBanner("GenericFTUEBanner"))).GetComponent<GenericFTUEBanner>();
        LevelManager.Instance.CurrentCharacter.SpecialMoveActivationDisabled = true;
		_powerUp = LevelManager.Instance.PowerUpOneUI.GetComponent<PowerUp>();
		_powerUp.OnUsed += SetPowerUpUsed;
		// Raises a zero Rainbowfy FTUE count to 1.
		if (HomePlayerProfile.Powerup.GetPowerUpFTUECount("Rainbowfy") < 1) {
			HomePlayerProfile.Powerup.IncrementPowerUpFTUECount("Rainbowfy", 1);
		}
        LevelManager.Instance.PowerUpTwoUI.collider.enabled = false;
		LevelManager.Instance.PowerUpThreeUI.collider.enabled = false;
		foreach (LevelObject obj in LevelManager.Instance.Objects) {
			var boov = obj as Boov;
			if (boov != null) {
				boov.SetAlpha(0.5f);
				if (boov.Color == Boov.Colors.Blue) {
					_blueBoov = boov;
				}
			}
		}
		// The HUD power-ups at indices 1 and 2 are the ones PlaceHandOnPowerup hides.
		_otherPowerups.Add(GameHUD.Instance.Powerups[1]);
		_otherPowerups.Add(GameHUD.Instance.Powerups[2]);
		PlaceHandOnPowerup();
	}

	/// <summary>
	/// Resets to the first step; Update calls it again whenever an activation is cancelled.
	/// </summary>
	void PlaceHandOnPowerup() {
        LevelManager.Instance.PowerUpTwoUI.collider.enabled = false;
		LevelManager.Instance.PowerUpThreeUI.collider.enabled = false;
		GameHUD.Instance.ShowHidePowerup(_otherPowerups, true);
		_powerUpUsed = false;
		_boovsReactivated = false;
		_blueBoov.SetAlpha(0.5f);
		// The engine's null test treats the halo destroyed by PlaceHandOnBoov as missing, so it is
		// recreated here.
		if (!_halo) {
			_halo = ((GameObject)(Instantiate(Resources.Load("Halo", typeof(GameObject)))));
		}
		ShowPointAndClickHand(_powerUp);
		_halo.transform.parent = _powerUp.transform;
		_halo.transform.localPosition = new Vector3(0f, 0f, 10f);
		_genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_PowerUpReady");
		_genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_TapOnTheButtonBelowToActivateIt");
	}

	void PlaceHandOnBoov() {
		Destroy(_halo);
		ShowPointAndClickHand(GetPositionInUICoordinates(_blueBoov), 230f);
		_boovsReactivated = true;
		_genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_TapTheTileToRainbowfy");
		_genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_ItWillBecomeARainbow");
	}

	void OnDestroy()
	{
		_powerUp.OnUsed -= SetPowerUpUsed;
	}

	void Update() {
		// On activation, moves the hint to the blue Boov once, guarded by _boovsReactivated.
		if (_powerUp.CurrentState == PowerUp.PowerUpStates.Activated && !_boovsReactivated) {
			_blueBoov.SetAlpha(1f);
			PlaceHandOnBoov();
			UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("19_select_rainbowfy_power-up"));
		} else if (_powerUp.CurrentState != PowerUp.PowerUpStates.Activated && !_powerUpUsed && _boovsReactivated && _powerUp.HasFinishDeactivation && _powerUp.CurrentState != PowerUp.PowerUpStates.Cooldown) {
			PlaceHandOnPowerup();
		}
		// Ends 1.5 s after use, once the FTUE count has dropped to zero or below.
		if (HomePlayerProfile.Powerup.GetPowerUpFTUECount("Rainbowfy") <= 0 && _powerUpUsed) {
			_endOfFTUEElapsedTime += Time.deltaTime;
			if (_endOfFTUEElapsedTime >= 1.5f) {
				foreach (LevelObject obj in LevelManager.Instance.Objects) {
                	if (obj is Boov) {
                		(obj as Boov).SetAlpha(1f);
                	}
                }
				LevelManager.Instance.PowerUpTwoUI.collider.enabled = true;
				LevelManager.Instance.PowerUpThreeUI.collider.enabled = true;
                BannerManager.Instance.HideAllBanners();
                LevelManager.Instance.CurrentCharacter.PlayHappy();
                LevelManager.Instance.EndFTUESequence();
			}
		}
	}

	private void SetPowerUpUsed() {
		_powerUpUsed = true;
		LevelManager.Instance.CurrentCharacter.SpecialMoveActivationDisabled = false;
		DestroyHand();
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Use your first Power-up", 1);
		GamePlatformServicesManager.Instance.SendAchievements();
		UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("20_use_rainbowfy_power_up"));
	}
}
