/*
 * Runs a two-part rainbow tutorial. Kinematic child pieces form part one, and non-kinematic ones
 * are hidden in Awake to form part two. In Matching, a held mouse button builds a chain from
 * raycast hits, and a selected rainbow piece takes the color of the piece picked right after it;
 * the release either starts a Cascading state that damages the chain piece by piece or discards
 * the chain. Progress depends on recycle events: the fifth piece of a part-one chain triggers
 * StartSecondPart and the fourteenth of a part-two chain triggers EndTutorial.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DiscoveringRainbow : FTUESequenceBase
{
    private List<Boov> _selectedObjs = new List<Boov>();
    /// <summary>
    /// Starts non-kinematic and hidden; StartSecondPart shows these pieces and makes them
    /// selectable.
    /// </summary>
    private List<Boov> _boovSecondPart = new List<Boov>();
    private List<Boov> _boovFirstPart = new List<Boov>();
    private bool _firstPart;
	private bool _secondPart;

	public enum State
	{
		Matching,
		Cascading
	}

	private State _currentState = State.Matching;

	private Boov _currentObj, _latestSelected;

	private float _cascadeTimer = 0f;
	private float _currentTimeBeforeCascade;
    /// <summary>
    /// The piece whose recycling moves the tutorial on: the fifth of the part-one chain or the
    /// fourteenth of the part-two chain.
    /// </summary>
    private Boov _lastBoovFoomped;
	private GenericFTUEBanner _genericBanner;

  	private BoovCandidateFinder _boovCandidateFinder = new BoovCandidateFinder();

    private void Awake()
    {
        _firstPart = true;
		_secondPart = false;

		_genericBanner = BannerManager.Instance.ShowBanner("GenericFTUEBanner").GetComponent<GenericFTUEBanner>();
		_genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_UseRainbowBoov");
		_genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_ToLinkDifferentColours");
        
        LevelManager.Instance.PreventSpawning = true;
        LevelManager.Instance.CurrentCharacter.SpecialMoveActivationDisabled = true;
        Boov[] boovs = gameObject.GetComponentsInChildren<Boov>();
        foreach (Boov boov in boovs)
        {
            // The kinematic state at load decides the part; every piece is also hooked to
            // CleanKinematic.
            if (!boov.CachedRigidBody.isKinematic)
            {
                _boovSecondPart.Add(boov);
                boov.CachedGameObject.SetActive(false);
            }
            else
            {
                _boovFirstPart.Add(boov);
            }
            boov.OnBoovRecycled += CleanKinematic;
        }
        // Ascending local x, so index 0 is the leftmost part-one piece and gets the first hint
        // rotation.
        _boovFirstPart.Sort(delegate (Boov a, Boov b) {
            return a.CachedTransform.localPosition.x.CompareTo(b.CachedTransform.localPosition.x);
        });

        // Comparing b's flag to a's puts blue pieces first, because true sorts above false, so the
        // part-two hint starts on a blue piece when one exists.
        _boovSecondPart.Sort(delegate (Boov a, Boov b) {
            return (b.Color == Boov.Colors.Blue).CompareTo(a.Color == Boov.Colors.Blue);
        });
        _boovFirstPart[0].IsCandidateRotating = true;
        GameHUD.Instance.HidePowerUpsAndCharacterMovePrompt();
    }


    private void Update() {
        switch (_currentState) {
            case State.Matching:
                
				if (Input.GetMouseButton(0)) 
				{
                    Vector3 screenVec = Input.mousePosition;

                    Vector3 screenPoint = LevelManager.Instance.GameCamera.ScreenToWorldPoint(screenVec);

                    RaycastHit2D hit = Physics2D.Raycast(screenPoint, Vector2.zero);

                    Boov currObj = null;
                    if (hit.collider != null) 
					{
                        currObj = hit.collider.gameObject.GetComponent<Boov>();
                    }
                    if (currObj != null) 
					{
                        _currentObj = currObj;

                        if (TutorialUtils.IsNew(_currentObj, _selectedObjs)) 
						{
                            if (_selectedObjs.Count == 0 || TutorialUtils.GetNeighbourMatchingColor(_currentObj, _selectedObjs) != null) 
							{
                                // Only kinematic pieces can join; hidden part-two pieces and
                                // recycled pieces fail this check.
                                if (_currentObj.CachedRigidBody.isKinematic) 
								{
                                    _selectedObjs.Add(_currentObj);
                                    _currentObj.SetHighlight(true);
                                    _currentObj.SetAlpha(1f);

                                    // When the previous pick was a rainbow, every rainbow in the
                                    // chain takes the new piece's color, so later neighbour checks
                                    // match against that color; picking a rainbow and then a red
                                    // piece turns that rainbow red.
                                    if (_latestSelected != null && _latestSelected.Color == Boov.Colors.Rainbow) {
                                        for (int i = 0 ; i < _selectedObjs.Count ; i++) {
                                            if (_selectedObjs[i].Color == Boov.Colors.Rainbow) {
                                                _selectedObjs[i].Color = _currentObj.Color;
                                            }
                                        }
                                    }
                                    // The hook goes only on the piece that makes the count exactly
                                    // 5, or 14 in part two; these counts also meet the release
                                    // thresholds of more than 4 and more than 13.
                                    if (_selectedObjs.Count == 5 && _firstPart)
                                    {
                                        _lastBoovFoomped = _currentObj;
                                        _lastBoovFoomped.OnBoovRecycled += StartSecondPart;
                                        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("15_use_rainbow_bubble"));
                                    }
                                    if (_selectedObjs.Count == 14 && _secondPart)
                                    {
                                        _lastBoovFoomped = _currentObj;
                                        _lastBoovFoomped.OnBoovRecycled += EndTutorial;
                                        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("16_use_multiple_rainbow_bubbles"));
                                    }
                                    _latestSelected = _currentObj;
                                    AudioController.Play("sfx_selection_" + Mathf.Clamp(_selectedObjs.Count, 1, 30).ToString("00"));
									// Candidates come from the list for the active part.
									_boovCandidateFinder.UpdateRotatingCandidates<Boov>(_firstPart ? _boovFirstPart : _boovSecondPart, _selectedObjs, true);
                                } 
                            }
                        }
                    }

					_boovCandidateFinder.UpdateRotatingCandidates<Boov>(_firstPart ? _boovFirstPart : _boovSecondPart, _selectedObjs, false);
                }

                if (Input.GetMouseButtonUp(0))
                {
                    bool resetIndicator = false;

                    // A chain of five or more in part one, or fourteen or more in part two,
                    // cascades; anything shorter is discarded, and the active part's first piece
                    // gets the hint again.
                    if (_selectedObjs.Count > 4 && _firstPart)
                    {
                        _currentState = State.Cascading;
                        LevelManager.Instance.CurrentCharacter.PlayLookUp();
                    }
					else if (_selectedObjs.Count > 13 && _secondPart)
					{
                        _currentState = State.Cascading;
                        LevelManager.Instance.CurrentCharacter.PlayExcited();
					}
					else 
					{
                        TutorialUtils.ClearSelectedObjects(ref _selectedObjs, ref _latestSelected);
						resetIndicator = true;
					}

                    _latestSelected = null;
                    _currentObj = null;

					_boovCandidateFinder.UpdateRotatingCandidates<Boov>(_firstPart ? _boovFirstPart : _boovSecondPart, _selectedObjs, true);

					if (resetIndicator)	(_firstPart ? _boovFirstPart : _boovSecondPart)[0].IsCandidateRotating = true; 
                }
                break;
            case State.Cascading:
                if (Time.time - _cascadeTimer > _currentTimeBeforeCascade) 
				{
                    _cascadeTimer = Time.time;

                    // Damages the oldest chain piece per interval; nothing here leaves Cascading,
                    // so the state stays there until StartSecondPart resets it.
                    if (_selectedObjs.Count > 0) 
					{
                        if (_selectedObjs[0] != null) 
						{
                            _selectedObjs[0].CachedDamageable.Damage(Damageable.DamageContext.Initial(Damageable.DamageTypes.Match, this), 1.0f);
                        }
                        _selectedObjs.RemoveAt(0);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Runs once the fifth piece of the part-one chain is recycled: it unhooks itself, then shows
    /// every part-two piece and makes it kinematic so it passes the selection check, before
    /// returning to Matching with the part-two banner.
    /// </summary>
    private void StartSecondPart(Boov boov)
    {
        boov.OnBoovRecycled -= StartSecondPart;
        foreach (Boov _boov in _boovSecondPart)
        {
            _boov.CachedRigidBody.isKinematic = true;
            _boov.CachedGameObject.SetActive(true);
        }
        _boovSecondPart[0].IsCandidateRotating = true;
        _currentState = State.Matching;
		_firstPart = false;
		_secondPart = true;
		_genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_MakeBigMatches");
		_genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_ByLinkingMultipleColors");

    }
    
	/// <summary>
	/// Runs when the fourteenth piece of the part-two chain is recycled; it restores spawning and
	/// the special move before ending the sequence.
	/// </summary>
	private void EndTutorial(Boov boov)
	{
        boov.OnBoovRecycled -= EndTutorial;
        BannerManager.Instance.HideAllBanners();
        LevelManager.Instance.PreventSpawning = false;
        LevelManager.Instance.CurrentCharacter.SpecialMoveActivationDisabled = false;
        LevelManager.Instance.EndFTUESequence();
	}

    /// <summary>
    /// Unhooks itself and makes the recycled piece non-kinematic, which keeps it out of any later
    /// chain.
    /// </summary>
    private void CleanKinematic(Boov boov)
    {
        boov.OnBoovRecycled -= CleanKinematic;
        boov.CachedRigidBody.isKinematic = false;
    }
}
