/*
 * Runs a match tutorial on the Boovs placed under this object. While the pointer is held, Update
 * calls DoSelection, which grows a chain of same-coloured neighbouring Boovs. Releasing with three
 * or more switches the state to Cascading. DoCascade then takes the chain apart front-first,
 * damaging each Boov and the objects next to what remains, and hooks EndTutorial to the last
 * Boov's recycle event. Spawning and the character's special move stay disabled from Start until
 * EndTutorial restores them and ends the sequence.
 */
using System.Collections.Generic;
using UnityEngine;

public class SavingBabies : FTUESequenceBase {
    public enum State { Matching, Cascading }

    /// <summary>
    /// Picks which routine Update runs each frame; nothing here sets Matching again once Cascading
    /// is set.
    /// </summary>
    private State _currentState;

    private Boov _currentObj;
    private Boov _latestSelected;
    /// <summary>
    /// Chain built by DoSelection and consumed from index 0 by DoCascade.
    /// </summary>
    private List<Boov> _selectedObjs = new List<Boov>();

    private List<Boov> _boovs;
    /// <summary>
    /// Time.time of the last cascade step; it starts at 0, so the first check passes at once.
    /// </summary>
    float _cascadeTimer;
    private float _currentTimeBeforeCascade;
    private BoovCandidateFinder _boovCandidateFinder = new BoovCandidateFinder();

	private Boov _lastBoovFoomped;
	private GenericFTUEBanner _genericBanner;

    void Start() {
        LevelManager.Instance.PreventSpawning = true;
        LevelManager.Instance.CurrentCharacter.SpecialMoveActivationDisabled = true;
        _currentState = State.Matching;
        // Only Boovs under this object are passed to the candidate finder.
        _boovs = new List<Boov>(gameObject.GetComponentsInChildren<Boov>());
		_genericBanner = ((GameObject)(BannerManager.Instance.ShowBanner("GenericFTUEBanner"))).GetComponent<GenericFTUEBanner>();
		_genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_SaveTheBoovBabies");
		_genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_ByMatchingCloseByBubbles");
    }

    void Update() {
        switch (_currentState) {
            case State.Matching :
            DoSelection();
            break;
            case State.Cascading :
            DoCascade();
            break;
        }
    }

    /// <summary>
    /// Called from the last chained Boov's OnBoovRecycled event; unsubscribing keeps a later
    /// recycle of that Boov from ending the sequence again.
    /// </summary>
    private void EndTutorial(Boov boov) {
		UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("17_save_the_boovlets"));
        boov.OnBoovRecycled -= EndTutorial;
        BannerManager.Instance.HideAllBanners();
        LevelManager.Instance.PreventSpawning = false;
        LevelManager.Instance.CurrentCharacter.SpecialMoveActivationDisabled = false;
        LevelManager.Instance.EndFTUESequence();
    }

    #region Phase 1 : Match Behaviours

    void DoSelection() {
        if (Input.GetMouseButton(0)) {
            Vector3 p = Input.mousePosition;
            Vector3 ray = LevelManager.Instance.GameCamera.ScreenToWorldPoint(p);
            // A zero-length 2D raycast from the pointer's world position returns whichever
            // collider lies under that point.
            RaycastHit2D hit = Physics2D.Raycast(ray, Vector2.zero);
            Boov boov = null;
            if (hit.collider != null) {
                boov = hit.collider.gameObject.GetComponent<Boov>();
            }
            if (boov != null) {
                _currentObj = boov;
                if (TutorialUtils.IsNew(_currentObj, _selectedObjs)) {
                    // The first Boov is always accepted; later ones need a selected neighbour
                    // whose colour they match, and only kinematic Boovs are added.
                    if (_selectedObjs.Count == 0 || TutorialUtils.GetNeighbourMatchingColor(_currentObj, _selectedObjs) != null) {
                        if(_currentObj.CachedRigidBody.isKinematic) {
                            _selectedObjs.Add(_currentObj);
                            _currentObj.SetHighlight(true);
                            _currentObj.SetAlpha(1f);
                            // If the previous pick was Rainbow, every Rainbow already in the chain
                            // takes the new Boov's colour; ClearSelectedObjects undoes this
                            // through ResetColor.
                            if (_latestSelected != null && _latestSelected.Color == Boov.Colors.Rainbow) {
                                for (int i = 0; i < _selectedObjs.Count; i++) {
                                    if (_selectedObjs[i].Color == Boov.Colors.Rainbow) {
                                        _selectedObjs[i].Color = _currentObj.Color;
                                    }
                                }
                            }
                            _latestSelected = _currentObj;
                            // The clamped chain length picks the sound: a chain of 3 plays
                            // sfx_selection_03, and a chain of 45 still plays sfx_selection_30.
                            AudioController.Play("sfx_selection_" + Mathf.Clamp(_selectedObjs.Count, 1, 30).ToString("00"));
                            _boovCandidateFinder.UpdateRotatingCandidates(_boovs, _selectedObjs, true);
                        }
                    }
                }
            }
            _boovCandidateFinder.UpdateRotatingCandidates(_boovs, _selectedObjs, false);
        }
        if (Input.GetMouseButtonUp(0)) {
            // At least three Boovs start the cascade; a shorter chain is unhighlighted and
            // dropped.
            if (_selectedObjs.Count > 2) {
                _currentState = State.Cascading;
                LevelManager.Instance.CurrentCharacter.PlayHappy();
            } else {
                TutorialUtils.ClearSelectedObjects(ref _selectedObjs, ref _latestSelected);
            }
            _latestSelected = null;
            _currentObj = null;
            _boovCandidateFinder.UpdateRotatingCandidates(_boovs, _selectedObjs, true);
        }
    }

    void DoCascade() {
        // At most one Boov is removed per frame, and only after more than
        // _currentTimeBeforeCascade seconds since the previous step.
        if (Time.time - _cascadeTimer > _currentTimeBeforeCascade) {
            _cascadeTimer = Time.time;
            if (_selectedObjs.Count > 0) {
                if (_selectedObjs[0] != null) {
                    _selectedObjs[0].CachedDamageable.Damage(Damageable.DamageContext.Initial(Damageable.DamageTypes.Match, this), 1f);
                }

                // With one Boov left this is the final step, so ending waits for this Boov to be
                // recycled.
                if (_selectedObjs.Count == 1) {
                    _lastBoovFoomped = _selectedObjs[0];
                    _lastBoovFoomped.OnBoovRecycled += EndTutorial;
                }
                _selectedObjs.RemoveAt(0);
                // Each level object next to any Boov still in the chain takes SideMatch damage
                // equal to the remaining count, once per object because of the break. With 4
                // chained, the first step leaves 3, so those neighbours take 3.
                for (int i = 0; i < LevelManager.Instance.Objects.Count; i++) {
                    for (int j = 0; j < _selectedObjs.Count; j++) {
                        if (LevelManager.Instance.IsNeighbour(LevelManager.Instance.Objects[i], _selectedObjs[j])) {
                            if (LevelManager.Instance.Objects[i].CachedDamageable != null) {
                                LevelManager.Instance.Objects[i].CachedDamageable.Damage(Damageable.DamageContext.Initial(Damageable.DamageTypes.SideMatch, this), _selectedObjs.Count);
                            }
                            break;
                        }
                    }
                }
            }
        }
    }
    #endregion
}
