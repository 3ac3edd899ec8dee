using UnityEngine;
using System.Collections.Generic;
using Analytics;

/// <summary>
/// Tutorial battle: the player drags across neighbouring tiles of the same colour and on release
/// the chain is destroyed one tile per frame, damaging neighbours and attacking the ship.
/// </summary>
public class GorgBattle : FTUESequenceBase {

	#region Fields
	
	private List<Boov> _selectedObjs = new List<Boov>();
	private List<Boov> _boovs;
	private Boov _currentObj;
	private Boov _latestSelected;
	private Boov _lastBoovFoomped;
	private State _currentState;

	private float _cascadeTimer = 0;
	private float _currentTimeBeforeCascade = 0;

	private BoovCandidateFinder _boovCandidateFinder = new BoovCandidateFinder();
	
	#endregion

	#region Nested Types
	
	public enum State
	{
		Matching,
		Cascading
	}

	#endregion
	
	#region Unity Lifecycle

	private GenericFTUEBanner _genericBanner;
	void Start () 
	{
		// Show banner on screen
		_genericBanner = BannerManager.Instance.ShowBanner("GenericFTUEBanner").GetComponent<GenericFTUEBanner>();
		_genericBanner.Title = SellariaLocalization.Instance.GetValue("FTUE_GorgBattle");
		_genericBanner.Description = SellariaLocalization.Instance.GetValue("FTUE_AttackTheGorgShipByMatchingNearTiles");
		
		// Spawning and the special move stay off until EndTutorial turns them back on, so the
		// tutorial board stays as placed.
		LevelManager.Instance.PreventSpawning = true;
		LevelManager.Instance.CurrentCharacter.SpecialMoveActivationDisabled = true;
		_boovs = new List<Boov>(this.gameObject.GetComponentsInChildren<Boov>());
	}

	void Update()
	{
		switch(_currentState)
		{
		case State.Matching:

			// Mouse went down
			if (Input.GetMouseButton(0))
			{
				// Convert mouse position into a world position
				Vector3 mousePosition = Input.mousePosition;
				Vector3 worldPosition = LevelManager.Instance.GameCamera.ScreenToWorldPoint(mousePosition);
				
				// Do raycast to get a collider under the cursor
				RaycastHit2D hit = Physics2D.Raycast(new Vector2(worldPosition.x,worldPosition.y), Vector2.zero);
				
				// Check if we hit something
				Boov hitObject = null;
				if (hit.collider != null)
				{
				  hitObject = hit.collider.gameObject.GetComponent<Boov>();
				}

				if(hitObject!=null)
				{
					_currentObj = hitObject;
				
					// Check if the object we are hitting is new
  				if (TutorialUtils.IsNew(_currentObj, _selectedObjs))
					{
					// The first tile can be any tile; later ones must touch a selected tile of a
					// matching colour.
					bool nearSelected = _selectedObjs.Count == 0;
					nearSelected = nearSelected || TutorialUtils.GetNeighbourMatchingColor(_currentObj, _selectedObjs) != null;
					
					// We are only accepting object with the same color OR rainbows
					if (nearSelected)
					{
						
						// Collider only need to be active once an object start to move
						if (_currentObj.CachedRigidBody.isKinematic)
						{
							// Select the object
							_selectedObjs.Add(_currentObj);
							_currentObj.SetHighlight(true);
							_currentObj.SetAlpha(1);
							
							// Cascade the color from rainbows
							if(_latestSelected!=null && _latestSelected.Color == Boov.Colors.Rainbow)
							{
								for (int i = 0; i < _selectedObjs.Count; ++i)
								{
									if (_selectedObjs[i].Color == Boov.Colors.Rainbow)
									{
										// A rainbow tile takes the colour of the next tile chosen,
										// so later matches are tested against that colour.
										_selectedObjs[i].Color = _currentObj.Color;
									}
								}
							}
							_latestSelected = _currentObj;
							
							// Play SFX
							int count = Mathf.Clamp(_selectedObjs.Count,1, 30);
							AudioController.Play("sfx_selection_" + count.ToString("00"));
							
							_boovCandidateFinder.UpdateRotatingCandidates(_boovs, _selectedObjs, true);
							
						}
					}
				}
				}
					
				_boovCandidateFinder.UpdateRotatingCandidates(_boovs, _selectedObjs, false);

			}
			// Mouse was released, we should start killing all the objects selected
			if (Input.GetMouseButtonUp(0))
			{
				// Tutorial shouldnt kill objects if selection is too small
				if (_selectedObjs.Count > 2)
				{
					_currentState = State.Cascading;
					LevelManager.Instance.CurrentCharacter.PlayExcited();
					UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("21_hit_the_gorg_ship"));
				}
				else
				{
					TutorialUtils.ClearSelectedObjects(ref _selectedObjs, ref _latestSelected);
				}

				// Reset useless objects
				_latestSelected = null;
				_currentObj = null;
				_boovCandidateFinder.UpdateRotatingCandidates(_boovs, _selectedObjs,true);
			}
			break;
		case State.Cascading:
			// If object has elapsed as much time than expected kill it
			if (Time.time - _cascadeTimer > _currentTimeBeforeCascade)
			{
				_cascadeTimer = Time.time;
				
				// Kill and remove objects from the list
				if(_selectedObjs.Count > 0)
				{
					// Foomp the boov to remove it from the field
					if(_selectedObjs[0] != null)
					{
						_selectedObjs[0].CachedDamageable.Damage(Damageable.DamageContext.Initial(Damageable.DamageTypes.Match, this), 1);
					}

					// When there is only 1 selection left, remember the boov and end the tutorial after it gets removed
					if (_selectedObjs.Count == 1)
					{
						// Ending on the recycle event rather than now lets the last tile finish
						// its removal first.
						_lastBoovFoomped = _selectedObjs[0];
						_lastBoovFoomped.OnBoovRecycled += EndTutorial;
					}
					
					// Hit neigbour objects
					for (int j = 0; j < LevelManager.Instance.Objects.Count; ++j)
					{
						// Each neighbour is hit only once per step, even if it touches several
						// selected tiles.
						for (int i = 0; i < _selectedObjs.Count; ++i)
						{
							// Check if an object is a neighbour
							if(LevelManager.Instance.IsNeighbour(LevelManager.Instance.Objects[j], _selectedObjs[i]))
							{ 
								if(LevelManager.Instance.Objects[j].CachedDamageable!=null)
								{
									// Gorg object damageable differently
									if(LevelManager.Instance.Objects[j] is Gorg)
									{
										// Attack each gorgs by the number of objects it has  and only if it has more Hp than 0
										if(LevelManager.Instance.Objects[j].CachedDamageable.HP > 0)
										{
											// A ship with HP left is attacked once for every tile
											// still in the chain.
											for (int k = 0; k < _selectedObjs.Count; ++k)
											{
												_selectedObjs[k].AttackGorg(LevelManager.Instance.Objects[j] as Gorg);
											}
										}
									}else
									{
										// Damage the object
										LevelManager.Instance.Objects[j].CachedDamageable.Damage(Damageable.DamageContext.Initial(Damageable.DamageTypes.SideMatch, this), _selectedObjs.Count);
									}
								}
								// Dead objects wont make neggative damages on other objects so it is safe to break once we found a damageable 
								break;
							}
						}
					}

					_selectedObjs.RemoveAt(0);
				}
			}
			break;
		}

	}
	#endregion
	
	#region Methods

	private void EndTutorial(Boov boov)
	{
		// Unsubscribes first so the recycled tile cannot end the tutorial a second time.
		boov.OnBoovRecycled -= EndTutorial;
		
		BannerManager.Instance.HideAllBanners();
		LevelManager.Instance.PreventSpawning = false;
		LevelManager.Instance.CurrentCharacter.SpecialMoveActivationDisabled = false;
		LevelManager.Instance.EndFTUESequence();
	}

	#endregion
}
