/*
 * Runs the tutorial step for the third power-up. Setup disables the character's special move, the
 * other two power-up buttons and spawning, and points at the power-up with a hand and a halo.
 * Update then watches the power-up's state: once it is activated, the prompt switches to drawing a
 * match between two purple Boovs, and the first prompt comes back if the power-up lapses unused.
 * The step ends, restoring the settings it changed, after every Boov under this object has been
 * recycled.
 */
using System.Collections.Generic;
using UnityEngine;
using Analytics;

public class UsingThirdPowerUp : UsingPowerUpBase
{
    private GameObject _halo;
    private PowerUp _powerUp;
    /// <summary>
    /// Boovs under this object. CleanKinematic removes each one as it is recycled, and an empty
    /// list ends the tutorial.
    /// </summary>
    private List<Boov> _boovsInTutorial = new List<Boov>();
    private List<PowerUp> _otherPowerups = new List<PowerUp>();
    /// <summary>
    /// Needs at least three entries, since Update slides the hand from the first to the third.
    /// </summary>
    private List<Boov> _purpleBoovsInTutorial = new List<Boov>();
    private bool _powerUpActivated;
    private bool _powerUpUsed;
    private bool _canEndTutorial;
    private GenericFTUEBanner _genericBanner;

    protected override void Awake()
    {
        base.Awake();
        LevelManager.Instance.CurrentCharacter.SpecialMoveActivationDisabled = true;
        Boov[] childs = gameObject.GetComponentsInChildren<Boov>();
        foreach (Boov boov in childs)
        {
            _boovsInTutorial.Add(boov);
            boov.OnBoovRecycled += CleanKinematic;
            if (boov.Color == Boov.Colors.Purple)
            {
                _purpleBoovsInTutorial.Add(boov);
            }
        }
    }
	
    private void Start()
    {
        _powerUp = LevelManager.Instance.PowerUpThreeUI.GetComponent<PowerUp>();
        _powerUp.OnUsed += PowerUpUsed;
        // Raises the stored tutorial count for this power-up to 1 if it is still below 1.
        if (HomePlayerProfile.Powerup.GetPowerUpFTUECount("MagneticPowerup") < 1)
        {
            HomePlayerProfile.Powerup.IncrementPowerUpFTUECount("MagneticPowerup", 1);
        }
        LevelManager.Instance.PowerUpOneUI.collider.enabled = false;
        LevelManager.Instance.PowerUpTwoUI.collider.enabled = false;
        SetHandAndHalo();
        LevelManager.Instance.MinimumMatchCount = 3;
        LevelManager.Instance.PreventPowerBoov = true;
        LevelManager.Instance.PreventSpawning = true;
	    _genericBanner = BannerManager.Instance.ShowBanner("GenericFTUEBanner").GetComponent<GenericFTUEBanner>();
		_genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_PowerUpReady");
		_genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_ActivateTheMagneticMatchAbility");
        _otherPowerups.Add(GameHUD.Instance.Powerups[0]);
        _otherPowerups.Add(GameHUD.Instance.Powerups[1]);
        GameHUD.Instance.ShowHidePowerup(_otherPowerups, true);
    }
	
    private void Update()
    {
        //IF THE PLAYER HAS NOT CLICKED THE POW AND IT BECOMES AVAILABLE AGAIN
        if (_powerUp.CurrentState != PowerUp.PowerUpStates.Activated)
        {
            // Matching stays blocked whenever the power-up is not active; the end-of-tutorial
            // block below lifts this in the same frame.
            LevelManager.Instance.PreventMatching = true;
            // Prompts again only when the power-up was activated, never used, has finished
            // deactivating and is out of cooldown. Clearing _powerUpActivated lets the activation
            // branch run again next time.
            if (!_powerUpUsed && _powerUpActivated && _powerUp.HasFinishDeactivation && _powerUp.CurrentState != PowerUp.PowerUpStates.Cooldown)
            {
                SetHandAndHalo();
                _genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_PowerUpReady");
                _genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_ActivateTheMagneticMatchAbility");
                _powerUpActivated = false;
                LevelManager.Instance.PowerUpOneUI.collider.enabled = false;
                LevelManager.Instance.PowerUpTwoUI.collider.enabled = false;
            }
        }
        else if(!_powerUpActivated)
        {
            // Runs once per activation: removes the halo, guides the match, unblocks matching and
            // logs the analytics step.
            if (_halo)
            {
                Destroy(_halo);
            }
            SlideHand(GetPositionInUICoordinates(_purpleBoovsInTutorial[0]), GetPositionInUICoordinates(_purpleBoovsInTutorial[2]), 315);
			_genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_DrawAMatch");
			_genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_AndClearMore");
            LevelManager.Instance.PreventMatching = false;
            _powerUpActivated = true;
            UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("29_select_magnetic_match_power_up"));
        }
        // Set by CleanKinematic. Re-enables the other power-ups, resets the level rules changed in
        // Start, hides the banners and ends the sequence.
        if (_canEndTutorial)
        {
            if(_halo)
            {
                Destroy(_halo);
            }
            DestroyHand();
            LevelManager.Instance.PowerUpOneUI.collider.enabled = true;
            LevelManager.Instance.PowerUpTwoUI.collider.enabled = true;
            LevelManager.Instance.MinimumMatchCount = 3;
            LevelManager.Instance.PreventMatching = false;
            LevelManager.Instance.PreventPowerBoov = false;
            LevelManager.Instance.PreventSpawning = false;
            BannerManager.Instance.HideAllBanners();
            LevelManager.Instance.EndFTUESequence();
        }
    }

    private void OnDestroy()
    {
        _powerUp.OnUsed -= PowerUpUsed;
    }
	
    private void SetHandAndHalo()
    {
        ShowPointAndClickHand(_powerUp);
        _halo = (GameObject)Instantiate(Resources.Load("Halo", typeof(GameObject)));
        _halo.transform.parent = _powerUp.CachedTransform;
        _halo.transform.localPosition = new Vector3(0, 0, 10);
    }

    /// <summary>
    /// Marks the power-up as spent so that Update stops prompting again, and gives the character
    /// its special move back.
    /// </summary>
    private void PowerUpUsed()
    {
        _powerUpUsed = true;
        DestroyHand();
        LevelManager.Instance.CurrentCharacter.SpecialMoveActivationDisabled = false;
        BannerManager.Instance.HideAllBanners();
        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("30_use_magnetic_match_power_up"));
    }

    private void CleanKinematic(Boov boov)
    {
        // Unsubscribing first means each Boov is counted only once, even if it is recycled again.
        boov.OnBoovRecycled -= CleanKinematic;
        // Lets physics move the Boov again once it leaves the tutorial.
        boov.CachedRigidBody.isKinematic = false;
        _boovsInTutorial.Remove(boov);
        // With six child Boovs, the sixth recycle empties the list and sets _canEndTutorial.
        if (_boovsInTutorial.Count == 0)
        {
            _canEndTutorial = true;
        }
    }
}
