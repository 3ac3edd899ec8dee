/*
 * Runs a three-part bomb tutorial on a pre-placed board, grouping pieces by color in Awake: green
 * first, then red, with red and other pieces dimmed until part one is done. Update alternates
 * between Matching, where a held mouse button builds a chain from raycast hits and the release
 * decides whether it advances the tutorial, and Cascading, where the chain is damaged piece by
 * piece. Three flags mark the current part and gate which release counts. After a cascade outside
 * part three, live bombs count down and a move is reported; the sequence ends once the first
 * third-part piece is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DiscoveringBomb : FTUESequenceBase
{
	public enum State
	{
		Matching,
		Cascading
	}

	private State _currentState = State.Matching;

	private List<Boov> _selectedObjs = new List<Boov>();
	private Boov _currentObj, _latestSelected;

	private float _cascadeTimer = 0f;
	private float _currentTimeBeforeCascade;
	
	private List<Boov> _firstPartBoovs = new List<Boov>();
	private List<Boov> _secondPartBoovs = new List<Boov>();
	private List<Boov> _thirdPartBoovs = new List<Boov>();
    private List<Bomb> _bombs = new List<Bomb>();
    private List<Boov> _boovs = new List<Boov>();
	
	/// <summary>
	/// Exactly one of these is true at a time: each transition clears one flag and sets the next.
	/// </summary>
	private bool _firstPart, _secondPart, _thirdPart;
	
	private GenericFTUEBanner _genericBanner;

  	private BoovCandidateFinder _boovCandidateFinder = new BoovCandidateFinder();
    
    private void Awake() 
	{
        // Blocks new pieces and the special move so only placed pieces can be matched; the special
        // move is re-enabled when part three ends.
        LevelManager.Instance.PreventSpawning = true;
        LevelManager.Instance.CurrentCharacter.SpecialMoveActivationDisabled = true;
		_firstPart = true;
		_secondPart = false;
		_thirdPart = false;

		Boov[] boovs = this.gameObject.GetComponentsInChildren<Boov>();
		
		// Every piece goes into _boovs for candidate updates and is hooked to CleanKinematic for
		// when it is recycled.
		foreach (Boov boov in boovs) {
			if (boov.Color == Boov.Colors.Green) {
				_firstPartBoovs.Add(boov);
			} else if (boov.Color == Boov.Colors.Red) {
				_secondPartBoovs.Add(boov);
				boov.SetAlpha(0.5f);
			} else {
				_thirdPartBoovs.Add(boov);
				boov.SetAlpha(0.5f);
			}
			
			if (boov is Bomb) {
				_bombs.Add(boov as Bomb); 
			}
            _boovs.Add(boov);
            boov.OnBoovRecycled += CleanKinematic;
		}
		
		// Sorts by world y, highest first, so index 0 is the top green piece; the hand slides from
		// it to the bottom one and the top piece gets the hint rotation.
		_firstPartBoovs.Sort(delegate(Boov a, Boov b) {                                               
			return b.CachedTransform.position.y.CompareTo(a.CachedTransform.position.y);                     
		});

		SlideHand(GetPositionInUICoordinates(_firstPartBoovs[0]),GetPositionInUICoordinates(_firstPartBoovs[_firstPartBoovs.Count - 1]), 0f);
		_firstPartBoovs[0].IsCandidateRotating = true;
	}


    private void Start()
    {
        _genericBanner = BannerManager.Instance.ShowBanner("GenericFTUEBanner").GetComponent<GenericFTUEBanner>();
		_genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_BubbleBomb");
		_genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_BubbleBomb_are_Popped");
        LevelManager.Instance.CurrentCharacter.PlayLookUp();
        GameHUD.Instance.HidePowerUpsAndCharacterMovePrompt();
    }

    private void Update()
    {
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
                            // A piece joins only if the chain is empty or it neighbours a
                            // same-colored selected piece, and only while its rigidbody is
                            // kinematic.
                            if (_selectedObjs.Count == 0 || TutorialUtils.GetNeighbourMatchingColor(_currentObj, _selectedObjs) != null) 
							{
                                if (_currentObj.CachedRigidBody.isKinematic) 
								{
                                    _selectedObjs.Add(_currentObj);
                                    _currentObj.SetHighlight(true);
                                    _currentObj.SetAlpha(1f);
                                    // In part two the fourth piece of a chain is given
                                    // VerticalLane as its next power.
                                    if (_selectedObjs.Count == 4 && _secondPart) 
									{
                                        _currentObj.NextPower = Boov.Powers.VerticalLane;
                                    }
                                    _latestSelected = _currentObj;
                                    // The count is clamped to 1–30 and padded to two digits: 7
                                    // gives sfx_selection_07 and 45 gives sfx_selection_30.
                                    AudioController.Play("sfx_selection_" + Mathf.Clamp(_selectedObjs.Count, 1, 30).ToString("00"));
									_boovCandidateFinder.UpdateRotatingCandidates<Boov>(_boovs, _selectedObjs, true);
                                } 
                            }
                        }
                    }

					// Runs on every held frame, including frames that added no piece, after any
					// true call above.
					_boovCandidateFinder.UpdateRotatingCandidates<Boov>(_boovs, _selectedObjs, false);

                }

                if (Input.GetMouseButtonUp(0)) 
				{
					bool resetIndicator = false;

                    // Part one needs three or more green pieces; the same release moves straight
                    // to part two, restores full alpha on the dimmed pieces and changes the banner
                    // text while the chain cascades.
                    if (_selectedObjs.Count > 2 && _firstPart && _selectedObjs[0].Color == Boov.Colors.Green) 
					{
                        _currentState = State.Cascading;                          
						_firstPart = false;
						_secondPart = true;
						DestroyHand();
						
						for (int i = 0; i < _secondPartBoovs.Count; i++) 
						{
							_secondPartBoovs[i].SetAlpha(1f);
						}
						
						for (int i = 0; i < _thirdPartBoovs.Count; i++) 
						{
							_thirdPartBoovs[i].SetAlpha(1f);
						}
						
						_genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_BubbleBomb");
						_genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_ClearRemaining_BubbleBomb");
					} 
					else if (_selectedObjs.Count > 3 && _secondPart && _selectedObjs[0].Color == Boov.Colors.Red) 
					{
                        _currentState = State.Cascading;
                        LevelManager.Instance.CurrentCharacter.PlayHappy();
					} 
					else if (_selectedObjs.Count == 1 && _selectedObjs[0].Power != Boov.Powers.None && _secondPart && _selectedObjs[0].Color == Boov.Colors.Red) 
					{
                        _currentState = State.Cascading;
						_secondPart = false;
						_thirdPart = true;
					} 
					else 
					{
                        // Any other release discards the chain and asks for the hint again.
                        TutorialUtils.ClearSelectedObjects(ref _selectedObjs, ref _latestSelected);
						resetIndicator = true;
					}
					
                    _latestSelected = null;
                    _currentObj = null;

					// Refreshes candidates after release; when the selection was cleared in part
					// one, the first green piece is marked again as the hint.
					_boovCandidateFinder.UpdateRotatingCandidates<Boov>(_boovs, _selectedObjs, true);

					if (resetIndicator && _firstPart) _firstPartBoovs[0].IsCandidateRotating = true; 
                }

                break;
            case State.Cascading:
                // Each time the interval since _cascadeTimer exceeds _currentTimeBeforeCascade,
                // the oldest chain piece is damaged; a destroyed entry is skipped but its slot is
                // still removed.
                if (Time.time - _cascadeTimer > _currentTimeBeforeCascade) 
				{
                    _cascadeTimer = Time.time;
					
                    if (_selectedObjs.Count > 0) 
					{
                        if (_selectedObjs[0] != null) 
						{
                            _selectedObjs[0].CachedDamageable.Damage(Damageable.DamageContext.Initial(Damageable.DamageTypes.Match, this), 1.0f);                                                            
                        }
						_selectedObjs.RemoveAt(0);
					} 
					else if (!_thirdPart)
					{
                        _currentState = State.Matching;                    

                        foreach (Bomb bomb in _bombs) 
						{
                            // Only bombs that are alive and have no pending power count down; the
                            // move is reported afterwards.
                            if (bomb != null && bomb.CachedDamageable.HP > 0 && bomb.NextPower == Boov.Powers.None) 
							{
								bomb.Decrement();
                            }
                        }                        
						
                        LevelManager.Instance.TriggerOnMovePlayed();
					}
                }
                break;
        }

		// Unity reports a destroyed piece as null here, so the sequence ends once the first
		// third-part piece is gone.
		if (_thirdPart && _thirdPartBoovs[0] == null) 
		{
            LevelManager.Instance.CurrentCharacter.SpecialMoveActivationDisabled = false;
            BannerManager.Instance.HideAllBanners();
			LevelManager.Instance.EndFTUESequence();
            LevelManager.Instance.CurrentCharacter.PlayExcited();
		}
    }

	/// <summary>
	/// Unhooks itself so it runs once per piece, then makes the rigidbody non-kinematic, which also
	/// keeps the piece out of any chain.
	/// </summary>
	private void CleanKinematic(Boov boov) 
	{
        boov.OnBoovRecycled -= CleanKinematic;
		boov.CachedRigidBody.isKinematic = false;
	}
}
