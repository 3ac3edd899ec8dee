/*
 * Same flow as the Oh tutorial, but for Smek. A halo, dimmed Boovs and a hand stay on the
 * character until CharacterReady, then the banner changes once. EndTutorial is hooked to
 * OnSpecialAbilityUsed.
 */
using UnityEngine;

public class UsingSmekSpecialAbility : UsingSpecialAbilityBase {
	Smek _smek;
	float _cheeringTimer;
	bool _boovMoveSelected = false;
	bool _tapOnTheScreenBannerShown = false;

	void Awake() {
		// The as cast yields null for a character that is not a Smek, and the subscriptions below
		// then throw.
		_smek = (LevelManager.Instance.CurrentCharacter as Smek);
		_smek.OnCharacterReady += CharacterReady;
		_smek.OnSpecialAbilityUsed += EndTutorial;
	}

	void OnDestroy() {
		_smek.OnCharacterReady -= CharacterReady;
		_smek.OnSpecialAbilityUsed -= EndTutorial;
	}

	void Start() {
		CreateHaloCharacter();
		SetBoovAlpha(0.5f);
		LevelManager.Instance.CurrentCharacter.RefillSpecialMove();
		ShowGenericBanner(
			WUnityExtensions.Localize("FTUE_SmeksAbility"),
			WUnityExtensions.Localize("FTUE_TapSmek"));
		LevelManager.Instance.CurrentCharacter.PlayCheering();
		ShowPointAndClickHand(GetBellyPositionInUI(), 150);
		HideAllPowerups();
	}

	protected override void Update() {
		base.Update ();
		if (!_boovMoveSelected) {
			_cheeringTimer += Time.deltaTime;
			// Cheering repeats every 3 s until the character is selected.
			if (_cheeringTimer > 3f) {
				LevelManager.Instance.CurrentCharacter.PlayCheering();
				_cheeringTimer = 0f;
			}
		} else {
			if (!_tapOnTheScreenBannerShown) {
				ShowGenericBanner(
					WUnityExtensions.Localize("FTUE_SmeksAbility"),
					WUnityExtensions.Localize("FTUE_TapToCreatePowerBubbles"));
				_tapOnTheScreenBannerShown = true;
				DestroyHand();
				SetBoovAlpha(1f);
			}
		}
	}

	void EndTutorial() {
		BannerManager.Instance.HideAllBanners();
		// Leaves the special move full as the sequence ends.
		LevelManager.Instance.CurrentCharacter.RefillSpecialMove();
		LevelManager.Instance.EndFTUESequence();
		ShowAllPowerups();
	}

	void CharacterReady() {
		_boovMoveSelected = true;
		DestroyHaloCharacter();
	}
}
