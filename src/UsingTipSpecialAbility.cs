/*
 * Runs the tutorial step for Tip's ability. It dims the Boovs, shows a halo and a hand on Tip's
 * body, and replays a cheer every three seconds until Tip reports ready. It then swaps the banner,
 * removes the hand and restores full opacity, and using the ability ends the step and brings the
 * power-ups back.
 */
using UnityEngine;

public class UsingTipSpecialAbility : UsingSpecialAbilityBase
{
    private Tip _tip;
    private float _cheeringTimer;
    private bool _boovMoveSelected;
    private bool _tapOnTheScreenBannerShown;

    private void Awake()
    {
        // Assumes the current character is Tip; with any other character, _tip is null and the
        // subscriptions below throw.
        _tip = LevelManager.Instance.CurrentCharacter as Tip;
        _tip.OnCharacterReady += CharacterReady;
        _tip.OnSpecialAbilityUsed += EndTutorial;
    }

    private void OnDestroy()
    {
        _tip.OnCharacterReady -= CharacterReady;
        _tip.OnSpecialAbilityUsed -= EndTutorial;
    }

    private void Start()
    {
        CreateHaloCharacter();
        SetBoovAlpha(0.5f);
        LevelManager.Instance.CurrentCharacter.RefillSpecialMove();
        ShowGenericBanner("FTUE_TipsAbility".Localize(), "FTUE_TapTip".Localize());
        LevelManager.Instance.CurrentCharacter.PlayCheering();
        ShowPointAndClickHand(GetBellyPositionInUI(), 150);
        HideAllPowerups();
    }

    protected override void Update()
    {
        // Keeps the base class's Boov spawning running.
        base.Update();

        if (!_boovMoveSelected)
        {
            _cheeringTimer += Time.deltaTime;
            if (_cheeringTimer > 3)
            {
                LevelManager.Instance.CurrentCharacter.PlayCheering();
                _cheeringTimer = 0;
            }
        }
        else if (!_tapOnTheScreenBannerShown)
        {
            // Runs once, on the first frame after CharacterReady.
            ShowGenericBanner("FTUE_TipsAbility".Localize(), "FTUE_TimeTapToChangeColors".Localize());
            _tapOnTheScreenBannerShown = true;
            DestroyHand();
            SetBoovAlpha(1);
        }
    }

    private void EndTutorial()
    {
        BannerManager.Instance.HideAllBanners();
        LevelManager.Instance.CurrentCharacter.RefillSpecialMove();
        LevelManager.Instance.EndFTUESequence();
        ShowAllPowerups();
    }

    private void CharacterReady()
    {
        _boovMoveSelected = true;
        DestroyHaloCharacter();
    }
}
