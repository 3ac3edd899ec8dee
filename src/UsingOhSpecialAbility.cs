/*
 * Walks the player through Oh's special move. Start highlights the character and dims the Boovs.
 * CharacterReady marks the move as selected, after which Update swaps the banner once. EndTutorial
 * runs on the gravity gizmo's end event.
 */
using UnityEngine;

public class UsingOhSpecialAbility : UsingSpecialAbilityBase {
	private float _cheeringTimer;
	private bool _boovMoveSelected = false;
	private bool _tapOnTheScreenBannerShown = false;

	/// <summary>
	/// The explicit casts throw if the current character is not an Oh.
	/// </summary>
	void Awake() {
		((Oh)(LevelManager.Instance.CurrentCharacter)).OnCharacterReady += CharacterReady;
		((Oh)(LevelManager.Instance.CurrentCharacter)).OnGravityGizmoEnd += EndTutorial;
	}

	void OnDestroy() {
		((Oh)(LevelManager.Instance.CurrentCharacter)).OnCharacterReady -= CharacterReady;
		((Oh)(LevelManager.Instance.CurrentCharacter)).OnGravityGizmoEnd -= EndTutorial;
	}

	void Start () {
		CreateHaloCharacter();
		SetBoovAlpha(0.5f);
		LevelManager.Instance.CurrentCharacter.RefillSpecialMove();
		ShowGenericBanner(
			WUnityExtensions.Localize("FTUE_TapOnYourCharacter"),
			WUnityExtensions.Localize("FTUE_ToActivateItsUniqueBoovMove"));
		LevelManager.Instance.CurrentCharacter.PlayCheering();
		ShowPointAndClickHand(GetBellyPositionInUI(), 150);
		HideAllPowerups();
	}

	protected override void Update () {
		base.Update ();
		if (!_boovMoveSelected) {
			_cheeringTimer += Time.deltaTime;
			// Replays cheering every 3 s until the character is selected.
			if (_cheeringTimer > 3f) {
				LevelManager.Instance.CurrentCharacter.PlayCheering();
				_cheeringTimer = 0f;
			}
		} else {
			// Runs once after selection: shows the new banner, removes the hand and restores full
			// Boov alpha.
			if (!_tapOnTheScreenBannerShown) {
				ShowGenericBanner(
					WUnityExtensions.Localize("FTUE_TapOnTheScreen"),
					WUnityExtensions.Localize("FTUE_ToClearAllColorsUnderSight"));
				_tapOnTheScreenBannerShown = true;
				DestroyHand();
				SetBoovAlpha(1f);
			}
		}
	}

	void EndTutorial() {
		UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("25_use_his_ability"));
        BannerManager.Instance.HideAllBanners();
		// Refills the move again so it is full when the sequence ends.
		LevelManager.Instance.CurrentCharacter.RefillSpecialMove();
		LevelManager.Instance.EndFTUESequence();
		ShowAllPowerups();
	}

	void CharacterReady() {
		_boovMoveSelected = true;
		DestroyHaloCharacter();
		UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("24_select_the_character"));
	}

}
