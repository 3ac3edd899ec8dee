/*
 * Runs a scripted tutorial on a board of Boov pieces, driven by the State machine in Update. The
 * player links three boovs, then four to make a power boov, taps that boov, and finally builds
 * long matches whose power boovs must all be recycled. Awake sorts the child boovs into three
 * hidden groups by their starting color and recolors those groups blue, Start shows the first
 * banner, and a coroutine drops the first group in. Matching states raycast the held mouse and
 * grow _selectedObjs, cascading and using states drain that list one boov per tick, and recycle
 * events from power boovs move the flow on until EndTutorial.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MatchingMechanicFirstPowerBoov : FTUESequenceBase 
{ 
////////////////////	classes/Enums	////////////////////
	
	public enum State
	{
		/// <summary>
		/// Flow: MatchingFirst3 to CascadingFirst3 to MatchingPower to CascadingPower, back to
		/// MatchingPower, then UsingPower. Recycling the VerticalLane boov jumps to
		/// MakingLongerMatch, which alternates with CascadingLongMatchPower and
		/// UsingLongMatchPower.
		/// </summary>
		MatchingFirst3 = 0,
		MatchingPower,
		CascadingFirst3,
		CascadingPower,
		UsingPower,
		MakingLongerMatch,
		CascadingLongMatchPower,
		UsingLongMatchPower,
	}
    
////////////////////	Private variables   ////////////////////

	Boov _currentObj;
	/// <summary>
	/// The boov most recently added to the selection. Reset to null on every mouse release.
	/// </summary>
	Boov _latestSelected;
	
	/// <summary>
	/// Boovs in the order the player linked them. The cascading and using states consume this list
	/// from the front, so link order becomes the order in which boovs are destroyed.
	/// </summary>
	private List<Boov> _selectedObjs = new List<Boov>();
	
	/// <summary>
	/// Sorted left to right in Awake, so index 0 is the leftmost boov. The hand slide reads indices
	/// 0 and 3, so this group needs at least four boovs.
	/// </summary>
	private List<Boov> _laneBoovs = new List<Boov>();
	/// <summary>
	/// Sorted left to right in Awake. FirstStepBoovAnimation reads indices 0, 1 and 2, so this
	/// group needs at least three boovs.
	/// </summary>
	private List<Boov> _threeFirstBoovs = new List<Boov>();
	
	/// <summary>
	/// Pink boovs are inserted at the front and orange ones appended, so index 0 is a pink boov
	/// whenever one exists. MakingLongerMatch only accepts a first tap on that boov.
	/// </summary>
	private List<Boov> _longMatchBoovs = new List<Boov>();
	/// <summary>
	/// Power boovs created during the current long match. HandleLastBoov removes each one as it is
	/// recycled and ends the tutorial when none remain.
	/// </summary>
	private List<Boov> _longMatchPowerBoovs = new List<Boov>();
	
	/// <summary>
	/// Only the active case of the switch in Update runs each frame.
	/// </summary>
	State _currentState;
	
	/// <summary>
	/// Time.time of the last cascade step. A step runs once Time.time exceeds this by more than
	/// _currentTimeBeforeCascade.
	/// </summary>
	float _cascadeTimer = 0.0f;
	float _currentTimeBeforeCascade;
	
	//Power flags to make sure we add the correct three blue boovs to make a power
	bool _powerHasBeenSet = false;
	/// <summary>
	/// One flag per power kind, so each kind is assigned at most once per long-match attempt. A
	/// failed release in MakingLongerMatch clears all four.
	/// </summary>
	bool _powerVerticalLaneHasBeenSet = false;
	bool _powerHorizontalLaneHasBeenSet = false;
	bool _powerBombHasBeenSet = false;
	bool _powerXClearHasBeenSet = false;
	
	/// <summary>
	/// The boov given the VerticalLane power in MatchingPower. Its recycle event starts the
	/// long-match phase.
	/// </summary>
	Boov _lastBoovFoomped;
	
	GameObject _hand;
	Transform _handCachedTransform;
	/// <summary>
	/// Set after a long match of 16 or more cascades. From then on, a new selection must start on a
	/// boov with the XClear power.
	/// </summary>
	bool _lastPowerBoovsAreActive = false;
	/// <summary>
	/// Guards FirstStepBoovAnimation so only one copy of its loop runs at a time.
	/// </summary>
	bool _handAnimationRunning;
	
	GenericFTUEBanner _genericBanner;
	
	BoovCandidateFinder _boovCandidateFinder = new BoovCandidateFinder();
	////////////////////	monobehaviour methods   ////////////////////
	
	void Awake()
	{
		// Each boov's starting color picks its group: green for the lane, blue for the first
		// three, orange or pink for the long match. All three groups are recolored blue and hidden
		// until their step comes.
		Boov[] existingBoovs = gameObject.GetComponentsInChildren<Boov>();
		
		foreach (Boov existingBoov in existingBoovs) 
		{
			if(existingBoov.Color == Boov.Colors.Green)
			{
				existingBoov.SetOriginalColor(Boov.Colors.Blue);
				existingBoov.UpdateColor();
				_laneBoovs.Add(existingBoov);
				existingBoov.CachedGameObject.SetActive(false);
			}
			else if (existingBoov.Color == Boov.Colors.Blue)
			{
				existingBoov.SetOriginalColor(Boov.Colors.Blue);
				existingBoov.UpdateColor();
				_threeFirstBoovs.Add(existingBoov);
				existingBoov.gameObject.SetActive(false);
			}
			else if(existingBoov.Color == Boov.Colors.Orange || existingBoov.Color == Boov.Colors.Pink)
			{
				if (existingBoov.Color == Boov.Colors.Pink)  
				{
					_longMatchBoovs.Insert(0, existingBoov);
				}
				else 
				{
					_longMatchBoovs.Add(existingBoov);
				}
				existingBoov.SetOriginalColor(Boov.Colors.Blue);
				existingBoov.UpdateColor();
				existingBoov.CachedGameObject.SetActive(false);
			}
			
			// Every child boov subscribes, including colors that belong to no group.
			// CleanKinematic unsubscribes itself, so it runs at most once per boov.
			existingBoov.OnBoovRecycled += CleanKinematic;
		}
		
		// Sorting by local x makes index 0 the leftmost boov, which the hint rotation and the hand
		// path rely on.
		_threeFirstBoovs.Sort ((Boov a, Boov b) => 
		{
			return a.CachedTransform.localPosition.x.CompareTo(b.CachedTransform.localPosition.x);
		});
		
		_laneBoovs.Sort((Boov a, Boov b) =>
		{
			return a.CachedTransform.localPosition.x.CompareTo(b.CachedTransform.localPosition.x);
		});
	}
	
	void Start()
	{
		// Only show 1 banner at a time
		BannerManager.Instance.HideAllBanners();
		// This banner stays in use for the whole tutorial. Later steps only change its Title and
		// Description text.
		_genericBanner = BannerManager.Instance.ShowBanner("GenericFTUEBanner").GetComponent<GenericFTUEBanner>();
		_genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_Connect3Boovs");
		_genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_OfTheSameColor");
				
		// Spawning and the character's special move stay blocked until EndTutorial turns them back
		// on.
		LevelManager.Instance.PreventSpawning = true;
		LevelManager.Instance.CurrentCharacter.SpecialMoveActivationDisabled = true;
		
		_currentState = State.MatchingFirst3;
		
		// The first three boovs are shown and dropped in before any hint starts.
		StartCoroutine(SpawnInitialBoovs());	
		
		GameHUD.Instance.HidePowerUpsAndCharacterMovePrompt();
	}
	
	IEnumerator SpawnInitialBoovs()
	{
		// Each boov starts its drop i*0.1 s later and moves at a rate set by duration minus the
		// total delay. With three boovs the divisor is 0.5 - 2*0.1 = 0.3, so each boov takes 0.3 s
		// and the last lands at 0.5 s.
		float duration = 0.5f;
		float elapsedTime = 0.0f;
		float delayBetweenBoovs = 0.1f;
		float[] ratios = new float[_threeFirstBoovs.Count];
		Vector3[] finalPositions = new Vector3[_threeFirstBoovs.Count];		
		Vector3[] initialPositions = new Vector3[_threeFirstBoovs.Count];
		
		
		for (int i = 0; i < finalPositions.Length; i++) 
		{
			finalPositions[i] = _threeFirstBoovs[i].CachedTransform.localPosition;
			// Each boov starts 500 units below its scene position and rises back to it.
			initialPositions[i] = new Vector3(finalPositions[i].x, finalPositions[i].y - 500.0f, finalPositions[i].z);
								
			_threeFirstBoovs[i].CachedTransform.localPosition = initialPositions[i];
			_threeFirstBoovs[i].gameObject.SetActive(true);
		}
		
		while (elapsedTime < duration)
		{
			elapsedTime += Time.deltaTime;

			for (int i = 0; i < ratios.Length; i++)
			{
				// elapsedTime is advanced before this check, so boov 0 moves from the first frame.
				// Vector3.Lerp clamps ratios above 1, so late frames leave boovs in place.
				if (elapsedTime >= (i * delayBetweenBoovs))
				{
					ratios[i] += Time.deltaTime / (duration - (ratios.Length - 1) * delayBetweenBoovs);
					
					_threeFirstBoovs[i].CachedTransform.localPosition = Vector3.Lerp(initialPositions[i], finalPositions[i], ratios[i]);
				}
			}
			
			yield return null;
		}
		
		// Hints at where the drag should start once the boovs have landed.
		_threeFirstBoovs[0].IsCandidateRotating = true;
		StartCoroutine("FirstStepBoovAnimation");
	}
	
	void Update()
	{
		switch(_currentState)
		{
		case State.MatchingFirst3:
			{
				// GetMouseButton is true every frame the button is held, so dragging across boovs
				// adds each new one. The release frame falls through to GetMouseButtonUp.
				if(Input.GetMouseButton(0))
				{
					if(_hand)
					{
						// Touching the screen hides the hint hand and stops its loop. The idle
						// branch below restarts the loop once the button is up.
						_hand.renderer.enabled = false;
						StopCoroutine("FirstStepBoovAnimation");
						_handAnimationRunning = false;
					}
					
					Vector3 mousePosition = Input.mousePosition;					
					Vector3 mouseWorldPosition = LevelManager.Instance.GameCamera.ScreenToWorldPoint(mousePosition);
					
					// A zero direction turns the 2D raycast into a point test at the cursor.
					RaycastHit2D hit2D = Physics2D.Raycast(mouseWorldPosition, Vector2.zero);
					Boov hitBoov = null;
		
					if (hit2D.collider != null)
					{
						hitBoov = hit2D.collider.gameObject.GetComponent<Boov>();
					}
					
					if (hitBoov != null)
					{
						_currentObj = hitBoov;
						
						// This first step adds any new boov with no neighbour or colour check,
						// unlike the later matching states.
						if (TutorialUtils.IsNew(_currentObj, _selectedObjs))
						{
							_selectedObjs.Add(_currentObj);
							_currentObj.SetHighlight(true);
							_currentObj.SetAlpha(1.0f);
							
							_latestSelected = _currentObj;
							
							// The sound index is the selection size clamped to 1..30 and formatted
							// with two digits, so the fourth boov plays "sfx_selection_04".
							AudioController.Play("sfx_selection_" + Mathf.Clamp(_selectedObjs.Count, 1, 30).ToString("00"));
							
							_boovCandidateFinder.UpdateRotatingCandidates(_threeFirstBoovs, _selectedObjs, true);
						}
					}
				}
				else if (Input.GetMouseButtonUp(0))
				{
					//Matching complete?
					int candidateCount = _selectedObjs.Count;
					// Three or more linked boovs count as a match. A smaller selection is cleared
					// and the hint hand restarts.
					if(_selectedObjs.Count > 2)
					{
						_currentState = State.CascadingFirst3;
						LevelManager.Instance.CurrentCharacter.PlayLookUp();
						
						UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("6_link_blue_bubbles_x3"));
					}
					else
					{
						TutorialUtils.ClearSelectedObjects(ref _selectedObjs, ref _latestSelected);
						
						if(_hand && !_handAnimationRunning)
						{
							StartCoroutine("FirstStepBoovAnimation");
						}
					}
					
					_latestSelected = null;
					_currentObj = null;
					
					// candidateCount is taken before the clear above, so the rotation hint is
					// reset whenever anything was selected at release.
					if (candidateCount > 0)
					{
						_boovCandidateFinder.UpdateRotatingCandidates(_threeFirstBoovs, _selectedObjs, false);
						_threeFirstBoovs[0].IsCandidateRotating = true;
					}
				}
				else if(_hand && !_handAnimationRunning)
				{
					StartCoroutine("FirstStepBoovAnimation");
				}
				break;
			}
		
		case State.CascadingFirst3:
	    	// Each tick damages one linked boov, front first. The null check skips entries whose
	    	// objects are gone but still removes them, so the queue always shrinks.
	    	if ( Time.time - _cascadeTimer > _currentTimeBeforeCascade )
	    	{
	    		_cascadeTimer = Time.time;
	    		
	    		if (_selectedObjs.Count > 0)
				{
					if(_selectedObjs[0] != null)
					{
						_selectedObjs[0].CachedDamageable.Damage(Damageable.DamageContext.Initial(Damageable.DamageTypes.Match, this), 1.0f);
					}
					_selectedObjs.RemoveAt(0);
				}
				else
	    		{
	    			// Once the queue is empty, the lane boovs appear and the four-boov step
	    			// begins.
	    			_currentState = State.MatchingPower;
					
					_genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_Connect4Boovs");
					_genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_ToCreatePowerUps");
					
					foreach (Boov laneBoov in _laneBoovs)
					{
						//if the Boov hasn't been removed from the scene...
						if (laneBoov.CachedGameObject.layer == 0)
						{
							laneBoov.CachedGameObject.SetActive(true);
						}
					}
					
					_laneBoovs[0].IsCandidateRotating = true;
	    		}
	    		
	    		// Called on every tick of this state, including the tick that switches state. It
	    		// runs from the leftmost to the fourth lane boov.
	    		SlideHand(GetPositionInUICoordinates(_laneBoovs[0]), GetPositionInUICoordinates(_laneBoovs[3]), 315.0f);
	    	}
			break;
			
		case State.MatchingPower:
			{
				if(Input.GetMouseButton(0))
				{
					Vector3 mousePosition = Input.mousePosition;					
					Vector3 mouseWorldPosition = LevelManager.Instance.GameCamera.ScreenToWorldPoint(mousePosition);
					
					RaycastHit2D hit2D = Physics2D.Raycast(mouseWorldPosition, Vector2.zero);
					Boov hitBoov = null;
		
					if (hit2D.collider != null)
					{
						hitBoov = hit2D.collider.gameObject.GetComponent<Boov>();
					}
					
					if (hitBoov != null)
					{
						_currentObj = hitBoov;
						
						if (TutorialUtils.IsNew(_currentObj, _selectedObjs))
						{
							// After the first boov, a new boov is added only if
							// TutorialUtils.GetNeighbourMatchingColor finds a match with the
							// current selection.
							if(_selectedObjs.Count == 0 || TutorialUtils.GetNeighbourMatchingColor(_currentObj, _selectedObjs) != null)
							{
								_selectedObjs.Add(_currentObj);
								_currentObj.SetHighlight(true);
								_currentObj.SetAlpha(1.0f);
							
								_latestSelected = _currentObj;
								
								AudioController.Play("sfx_selection_" + Mathf.Clamp(_selectedObjs.Count, 1, 30).ToString("00"));
								
								_boovCandidateFinder.UpdateRotatingCandidates(_laneBoovs, _selectedObjs, true);
							}
						}
						
						// The fourth boov linked gets the VerticalLane power. Its recycle event
						// later calls SetStateToMakeLongerMatches, and the flag keeps this from
						// repeating.
						if(_selectedObjs.Count == 4 && !_powerHasBeenSet)
						{
							_currentObj.NextPower = Boov.Powers.VerticalLane;
							_lastBoovFoomped = _currentObj;
							_lastBoovFoomped.OnBoovRecycled += SetStateToMakeLongerMatches;
							_powerHasBeenSet = true;
						}
					}
					
					_boovCandidateFinder.UpdateRotatingCandidates(_laneBoovs, _selectedObjs, false);
				}
				
				// This is a separate if, not an else-if, so the release frame is handled even
				// after the held-button block above.
				if (Input.GetMouseButtonUp(0))
				{
					bool restartCandidateRotation = false;

					//Foomped more than 3 (first power..) ?
					if(_selectedObjs.Count > 3)
					{
						DestroyHand();
						_currentState = State.CascadingPower;
						
						UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("7_link_purple_bubbles_x4"));
						
						SetHandOverPowerBoov(_selectedObjs[3].CachedTransform.position, false);
						StartCoroutine("CouroutineHandOverPowerBoovAnimation");
					}
					//Power activation?
					else if (_selectedObjs.Count == 1 && _selectedObjs[0].Power != Boov.Powers.None) 
					{
						_currentState = State.UsingPower;
						if (_hand) {
							Destroy(_hand);
							StopCoroutine("CouroutineHandOverPowerBoovAnimation");
						}
						
						UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("8_activate_purple_power_bubble"));
					}
					else 
					{	
						TutorialUtils.ClearSelectedObjects(ref _selectedObjs, ref _latestSelected);
						restartCandidateRotation = true;
					}
					
					_latestSelected = null;
					_currentObj = null;
					
					_boovCandidateFinder.UpdateRotatingCandidates(_laneBoovs, _selectedObjs, false);
					
					if(restartCandidateRotation)
					{
						_laneBoovs[0].IsCandidateRotating = true;
					}
				}
				
				break;
			}
		case State.CascadingPower:
			
			// Same draining cascade as CascadingFirst3, but when the queue is empty it returns to
			// MatchingPower with tap-to-activate text, so the player's next single tap can trigger
			// the power.
			if ( Time.time - _cascadeTimer > _currentTimeBeforeCascade )
	    	{
	    		_cascadeTimer = Time.time;
	    		
	    		if (_selectedObjs.Count > 0)
				{
					if(_selectedObjs[0] != null)
					{
						_selectedObjs[0].CachedDamageable.Damage(Damageable.DamageContext.Initial(Damageable.DamageTypes.Match, this), 1.0f);
					}
					_selectedObjs.RemoveAt(0);
				}
				else
	    		{
	    			_currentState = State.MatchingPower;
					
					LevelManager.Instance.TriggerOnMovePlayed();
					
					_genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_TapOnTheBoov");
					_genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_ToActivateItsPower");
	    		}
	    	}
			
			break;
		case State.UsingPower:
			{							
				// Each tick foomps the front selected boov. This state is left only when
				// SetStateToMakeLongerMatches runs from a recycle event.
				if ( Time.time - _cascadeTimer > _currentTimeBeforeCascade )
		    	{
		    		_cascadeTimer = Time.time;
		    		
		    		if (_selectedObjs.Count > 0)
					{
						if(_selectedObjs[0] != null)
						{
							_selectedObjs[0].Foomp();
						}
						_selectedObjs.RemoveAt(0);
					}
					else
		    		{
						BannerManager.Instance.HideBanner("TapOnTheBoovBanner");
		    		}
					
					// Hand positions are rebuilt from the long-match boovs on every tick and
					// passed to SlideHandList.
					List<Vector3> handPositions = new List<Vector3>();
					for(int i = 0; i < _longMatchBoovs.Count; i++)
					{
						handPositions.Add(GetPositionInUICoordinates(_longMatchBoovs[i]));
					}
					
					SlideHandList(handPositions, 315.0f);


				}
			}
			break;
		case State.MakingLongerMatch:
			{
				if(Input.GetMouseButton(0))
				{
					Vector3 mousePosition = Input.mousePosition;
					Vector3 mouseWorldPosition = LevelManager.Instance.GameCamera.ScreenToWorldPoint(mousePosition);
					
					RaycastHit2D hit2D = Physics2D.Raycast(mouseWorldPosition, Vector2.zero);
					Boov hitBoov = null;
		
					if (hit2D.collider != null)
					{
						hitBoov = hit2D.collider.gameObject.GetComponent<Boov>();
					}
					
					if (hitBoov != null)
					{
						// The first boov of a selection is restricted. Before the last power boovs
						// are active it must be _longMatchBoovs[0]; afterwards it must have the
						// XClear power. Returning skips the rest of Update for this frame.
						if (!_lastPowerBoovsAreActive && _selectedObjs.Count == 0 && hitBoov != _longMatchBoovs[0])
						{
							return;
						}
						else if (_lastPowerBoovsAreActive && _selectedObjs.Count == 0 && hitBoov.Power != Boov.Powers.XClear)
						{
							return;
						}
						
						_currentObj = hitBoov;
						
						if (TutorialUtils.IsNew(_currentObj, _selectedObjs))
						{
							if(_selectedObjs.Count == 0 || TutorialUtils.GetNeighbourMatchingColor(_currentObj, _selectedObjs) != null)
							{
								_selectedObjs.Add(_currentObj);
								_currentObj.SetHighlight(true);
								_currentObj.SetAlpha(1.0f);
							
								_latestSelected = _currentObj;
								
								AudioController.Play("sfx_selection_" + Mathf.Clamp(_selectedObjs.Count, 1, 30).ToString("00"));
								
								_boovCandidateFinder.UpdateRotatingCandidates(_longMatchBoovs, _selectedObjs, true);
							}
						}
						
						// The selection's power kind comes from TutorialUtils.GetSelectionPower.
						// The boov just hit receives that power the first time each kind shows up,
						// and it is tracked in _longMatchPowerBoovs so HandleLastBoov can count
						// it.
						Boov.Powers selectionPower = TutorialUtils.GetSelectionPower(_selectedObjs);
						if(selectionPower == Boov.Powers.VerticalLane && !_powerVerticalLaneHasBeenSet)
						{
							_currentObj.NextPower = selectionPower;
							Boov currentBoov = _currentObj;
							_longMatchPowerBoovs.Add(currentBoov);
							_currentObj.OnBoovRecycled += HandleLastBoov;
							_powerVerticalLaneHasBeenSet = true;
						}
						else if(selectionPower == Boov.Powers.HorizontalLane && !_powerHorizontalLaneHasBeenSet)
						{
							_currentObj.NextPower = Boov.Powers.HorizontalLane;
							Boov currentBoov = _currentObj;
							_longMatchPowerBoovs.Add(currentBoov);
							_currentObj.OnBoovRecycled += HandleLastBoov;
							_powerHorizontalLaneHasBeenSet = true;
						}
						else if(selectionPower == Boov.Powers.Bomb && !_powerBombHasBeenSet)
						{
							_currentObj.NextPower = Boov.Powers.Bomb;
							Boov currentBoov = _currentObj;
							_longMatchPowerBoovs.Add(currentBoov);
							_currentObj.OnBoovRecycled += HandleLastBoov;
							_powerBombHasBeenSet = true;
						}
						else if(selectionPower == Boov.Powers.XClear && !_powerXClearHasBeenSet)
						{
							_currentObj.NextPower = Boov.Powers.XClear;
							Boov currentBoov = _currentObj;
							_longMatchPowerBoovs.Add(currentBoov);
							_currentObj.OnBoovRecycled += HandleLastBoov;
							_powerXClearHasBeenSet = true;
							
							// Reaching XClear also places the hand, hidden, over the boov that
							// received it.
							SetHandOverPowerBoov(_currentObj.CachedTransform.position, false);
						}
					}
					
					_boovCandidateFinder.UpdateRotatingCandidates(_longMatchBoovs, _selectedObjs, true);
				}
				
				if (Input.GetMouseButtonUp(0))
				{
					bool restartCandidateRotation = false;

					//Foomped more than 15 ?
					if(_selectedObjs.Count > 15)
					{
						DestroyHand();
						
						_lastPowerBoovsAreActive = true;
						_currentState = State.CascadingLongMatchPower;

						if(_hand)
						{
							StartCoroutine("CouroutineHandOverPowerBoovAnimation");
						}
						
						_genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_ClearRemaining");
						_genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_PowerBubblesToContinue");
						
						UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("9_link_orange_bubbles_x20"));
					}
					//Power activation?
					else if (_selectedObjs.Count == 1 && _selectedObjs[0].Power != Boov.Powers.None || _selectedObjs.Count >= 3 && _selectedObjs[0].Power != Boov.Powers.None) 
					{
						_currentState = State.UsingLongMatchPower;
						
						if(_hand && _lastPowerBoovsAreActive)
						{
							_hand.renderer.enabled = false;
							StopCoroutine("CouroutineHandOverPowerBoovAnimation");
						}
					}
					//Nothing matched?
					else if(!_lastPowerBoovsAreActive)
					{
						TutorialUtils.ClearSelectedObjects(ref _selectedObjs, ref _latestSelected);
						
						_powerVerticalLaneHasBeenSet = false;
						_powerHorizontalLaneHasBeenSet = false;
						_powerBombHasBeenSet = false;
						_powerXClearHasBeenSet = false;
						
						_longMatchPowerBoovs.Clear();
						restartCandidateRotation = true;
					}

					_latestSelected = null;
					_currentObj = null;
					
					_boovCandidateFinder.UpdateRotatingCandidates(_longMatchBoovs, _selectedObjs, true);
					
					if(restartCandidateRotation)
					{
						_longMatchBoovs[0].IsCandidateRotating = true;
					}
				}
				
				break;
			}
		case State.CascadingLongMatchPower:
			// Drains the long match like the other cascades, then returns to MakingLongerMatch and
			// reports a played move.
			if ( Time.time - _cascadeTimer > _currentTimeBeforeCascade )
	    	{
	    		_cascadeTimer = Time.time;
	    		
	    		if (_selectedObjs.Count > 0)
				{
					if(_selectedObjs[0] != null)
					{
						_selectedObjs[0].CachedDamageable.Damage(Damageable.DamageContext.Initial(Damageable.DamageTypes.Match, this), 1.0f);
					}
					_selectedObjs.RemoveAt(0);
				}
				else
	    		{
	    			_currentState = State.MakingLongerMatch;
					LevelManager.Instance.TriggerOnMovePlayed();
	    		}
	    	}
			
			break;
		case State.UsingLongMatchPower:
			{
				// Selected boovs are activated one per interval, front first, and the state
				// returns to MakingLongerMatch once the queue is empty.
				if ( Time.time - _cascadeTimer > _currentTimeBeforeCascade )
		    	{
		    		_cascadeTimer = Time.time;
		    		
		    		if (_selectedObjs.Count > 0)
					{
						if(_selectedObjs[0] != null)
						{
							_selectedObjs[0].Foomp();
						}
						_selectedObjs.RemoveAt(0);
					}
					else
					{
						_currentState = State.MakingLongerMatch;
						LevelManager.Instance.CurrentCharacter.PlayHappy();
					}
		    	}
			}
			break;
		}
	}
	
	IEnumerator FirstStepBoovAnimation()
	{
		// A second start while the loop is running exits at once, so only one hand path plays.
		if(_handAnimationRunning)
		{
			yield break;
		}
		_handAnimationRunning = true;
		
		CreateHandIfNecessary();
		
		while(true)
		{
			float elapsedTime = 0.0f;
			
			// Positions are read again on every loop, so the path follows the boovs if they move.
			Vector3 start = _threeFirstBoovs[0].CachedTransform.position;
			Vector3 end = _threeFirstBoovs[2].CachedTransform.position;
			
			_handCachedTransform.position = start;
			_hand.renderer.enabled = true;
			
			while (elapsedTime < 1.0f)
			{
				// Unscaled time, capped at maximumDeltaTime, keeps the hint moving when timeScale
				// is 0 and stops one long frame from skipping the path. The 1 s duration lets
				// elapsedTime serve directly as the Lerp factor.
				elapsedTime += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
				
				_handCachedTransform.position = Vector3.Lerp(start, end, elapsedTime);				
				yield return null;
			}			
			
			yield return new WaitForSecondsRealtime(0.5f);
			
			elapsedTime = 0.0f;
			
			//equation of an ellipse x^2/a^2 + y^2/b^2 = 1, solving for y we get the following
			
			float halfHeight = (end.x - start.x) / 3.0f;
			float xCenter = _threeFirstBoovs[1].CachedTransform.position.x;
			float halfWidth = (end.x - start.x) / 2.0f;
			float yCenter = start.y;
			
			while (elapsedTime < 0.5f)
			{
				elapsedTime += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
				
				// Doubling elapsedTime runs x from end to start over 0.5 s. Where ySquared is not
				// positive, the hand stays at yCenter.
				float xPosition = Mathf.Lerp(end.x, start.x, elapsedTime * 2.0f);
				float ySquared = (halfHeight * halfHeight) * (-((xPosition - xCenter) * (xPosition - xCenter)) / (halfWidth * halfWidth) + 1.0f);
				
				float yPosition = yCenter;
				if (ySquared > 0.0f)
				{
					yPosition += -Mathf.Sqrt(ySquared);
				}
				
				_handCachedTransform.position = new Vector3(xPosition, yPosition, -0.1f);
				
				yield return null;
			}
			
			yield return null;
		}
	}
	
	void CreateHandIfNecessary()
	{
		if (_hand == null)
		{
			// The prefab is loaded and rotated -60 degrees about z only once. The scale is reset
			// to 0.01 on every call.
			_hand = Instantiate(Resources.Load("HandNailDefault", typeof(GameObject))) as GameObject;
			_handCachedTransform = _hand.transform;
			_handCachedTransform.Rotate(0.0f, 0.0f, -60.0f);
		}
		
		_handCachedTransform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
	}
	
	void SetHandOverPowerBoov(Vector3 boovPosition, bool showImmediatly)
	{
		CreateHandIfNecessary();
		
		_handCachedTransform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		// The hand sits one unit lower in z than the boov. Its renderer follows showImmediatly, so
		// callers can place it now and show it later.
		_handCachedTransform.position = new Vector3(boovPosition.x, boovPosition.y, boovPosition.z - 1.0f);
		
		_hand.renderer.enabled = showImmediatly;
	}
	
	IEnumerator CouroutineHandOverPowerBoovAnimation()
	{
		CreateHandIfNecessary();
		
		while(true)
		{	
			_handCachedTransform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
			_hand.renderer.enabled = true;
			
			float duration = 0.4f;
			float elapsedTime = 0.0f;
			
			// Each loop rises from 0.75 units below the current position back up to it. Because
			// every loop ends at that same position, the rise repeats in place.
			Vector3 originalPosition = _handCachedTransform.position;
			Vector3 start = new Vector3(originalPosition.x, originalPosition.y - 0.75f, originalPosition.z);
			Vector3 end = originalPosition;

			while (elapsedTime < duration)
			{
				elapsedTime += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
				
				_handCachedTransform.position = Vector3.Lerp(start, end, elapsedTime / duration);
				yield return null;
			}
			
			duration = 0.2f;
			elapsedTime = 0.0f;
			
			// The tap shrinks the hand to 80% over 0.2 s, grows it back over 0.2 s, then holds for
			// 0.2 s before the loop repeats.
			Vector3 originalScale = _handCachedTransform.localScale;
			start = originalScale;
		    end = originalScale * 0.8f;
			
			while (elapsedTime < duration)
			{
				elapsedTime += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
		
				_handCachedTransform.localScale = Vector3.Lerp(start, end, elapsedTime / duration);
				yield return null;
			}
		
			duration = 0.2f;
			elapsedTime = 0.0f;
			
			while (elapsedTime < duration){
				elapsedTime += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
					
				_handCachedTransform.localScale = Vector3.Lerp(end, start, elapsedTime / duration);
				yield return null;
			}
			
			//Pause the animation on the base scale while not clicking
			duration = 0.2f;
			elapsedTime = 0.0f;
			while (elapsedTime < duration){
				elapsedTime += Mathf.Min(Time.unscaledDeltaTime, Time.maximumDeltaTime);
				yield return null;
			}
			
			yield return null;
		}
	}		
	
	void SetStateToMakeLongerMatches(Boov boov)
	{
		// The handler unsubscribes first, so it runs only once per boov.
		boov.OnBoovRecycled -= SetStateToMakeLongerMatches;

		// Shows the long-match boovs, updates the banner and starts the rotation hint on the pink
		// lead boov, ending UsingPower.
		_currentState = State.MakingLongerMatch;
				
		foreach(Boov longMatchBoov in _longMatchBoovs)	
		{
			longMatchBoov.CachedGameObject.SetActive(true);
		}
		
		_genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_LongerMatches");
		_genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_CreateMoreAndBetterPowerBubbles");
		
		_longMatchBoovs[0].IsCandidateRotating = true;
	}
	
	void HandleLastBoov(Boov boov)
	{
		boov.OnBoovRecycled -= HandleLastBoov;
		
		// The tutorial ends once every tracked power boov has been recycled. A boov that is not in
		// the list leaves the count unchanged.
		_longMatchPowerBoovs.Remove(boov);
		
		if (_longMatchPowerBoovs.Count == 0)
		{
			EndTutorial();
		}
	}		
	
	void CleanKinematic(Boov boov) 
	{
		boov.OnBoovRecycled -= CleanKinematic;
		// Turns physics back on for a recycled boov, so pooled instances do not stay kinematic.
		boov.CachedRigidBody.isKinematic = false;
	}		
	
	void EndTutorial()
	{
		UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("10_activate_orange_power_bubbles_x4"));
		
		// Reverses the spawning and special-move locks set in Start before handing control back to
		// LevelManager.
		LevelManager.Instance.PreventSpawning = false;
		LevelManager.Instance.CurrentCharacter.SpecialMoveActivationDisabled = false;
		
		BannerManager.Instance.HideAllBanners();
		
		LevelManager.Instance.EndFTUESequence();
	}	
}
