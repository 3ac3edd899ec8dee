/*
 * Teaches booster use on the goal banner. Start makes only the second booster clickable and free,
 * and blocks closing. Update pulses that booster's icon until the banner's event calls
 * BoosterBought. BoosterBought then allows closing and ends the sequence once the banner closes.
 */
using UnityEngine;

public class UsingBooster : FTUESequenceBase {
	GoalBanner _goalBanner;
	Transform _boosterCachedTransform;
	AnimationCurve _btnXCurve;
	AnimationCurve _btnYCurve;
	float _timer = 0f;
	bool _boosterBought = false;
	GenericFTUEBanner _genericBanner;

	void Start() {
		_btnXCurve = new AnimationCurve();
		_btnYCurve = new AnimationCurve();
		// Both curves pulse the scale from 1 down to 0.95, up to 1.05 and back to 1 over 0.8 s.
		_btnXCurve.AddKey(0f, 1f);
		_btnXCurve.AddKey(0.25f, 0.95f);
		_btnXCurve.AddKey(0.5f, 1.05f);
		_btnXCurve.AddKey(0.8f, 1f);
		_btnYCurve.AddKey(0f, 1f);
		_btnYCurve.AddKey(0.25f, 0.95f);
		_btnYCurve.AddKey(0.5f, 1.05f);
		_btnYCurve.AddKey(0.8f, 1f);
		_goalBanner = ((ViewManager.Instance.ShowView("GoalBanner")) as GoalBanner);
		_goalBanner.HideBackground();
		_goalBanner.OnBoosterBought += BoosterBought;
		_goalBanner.Booster1Collider.enabled = false;
		_goalBanner.Booster3Collider.enabled = false;
		_goalBanner.IsClosable = false;
		// Multiplying the price by 0 makes this booster cost nothing.
		_goalBanner.Boosters[1].PriceModifier = PriceModifier.Multiply(0f);
		_boosterCachedTransform = _goalBanner.BoosterTwoIcon.transform;
		_genericBanner = ((GameObject)(BannerManager.Instance.ShowBanner("GenericFTUEBanner"))).GetComponent<GenericFTUEBanner>();
		_genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_RechargeYourBoovMove");
		_genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_TapOnTheBoosterForAFullRecharge");
		LevelManager.Instance.CurrentCharacter.PlayLookUp();
	}

	void OnDestroy()
	{
		_goalBanner.OnBoosterBought -= BoosterBought;
	}

	void Update() {
		if (!_boosterBought) {
			_boosterCachedTransform.localScale = new Vector3(_btnXCurve.Evaluate(_timer), _btnYCurve.Evaluate(_timer), 1f);
			_timer += Time.deltaTime;
			// Wraps past 0.8 so the pulse loops.
			if (_timer > 0.8f) {
				_timer = 0f;
			}
			// Reasserted every frame while the booster is still unbought.
			_goalBanner.IsClosable = false;
		}
	}

	void BoosterBought() {
		_boosterBought = true;
		_goalBanner.IsClosable = true;
		BannerManager.Instance.HideAllBanners();
		GamePlatformServicesManager.Instance.ReportAchievementCounter("Use your first Boovster", 1);
		GamePlatformServicesManager.Instance.SendAchievements();
		UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("26_select_spawn_rainbow_tiles"));
		// The sequence ends only once the goal banner is closed.
		_goalBanner.OnClosed += delegate(View v) {
			LevelManager.Instance.EndFTUESequence();
		};
		LevelManager.Instance.PromptedBoosters = true;
	}
}
