/*
 * Runs one colored game piece through its time on the board. Awake and Start cache transforms,
 * sprite alphas and layer numbers, and subscribe to the level manager's move events. Update then
 * drives an int state machine every frame. Damage reaches Foomp through the Damageable destruction
 * event; Foomp scores the piece and fires any stored power through UsePower. After that the piece
 * either stays as a power carrier, flies to a goal icon, attacks a Gorg, or is handed back through
 * Recycle. Pooled FXHelper effects are kept in _powerEffects, so EffectUpdate can pin them to the
 * piece and EffectStop can return them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Awake subscribes to this component's OnDestruction event, and that is the path by which damage
/// turns into a Foomp.
/// </summary>
[RequireComponent( typeof( Damageable ) )]
[ExecuteInEditMode]
public class Boov : LevelObject
{
	#region Constructors

	/// <summary>
	/// Caches the item sprite transform and its rest position, which the wobble in Update offsets
	/// each frame. Also records each child tk2dSprite's starting alpha for SetAlpha and looks up
	/// the layer numbers used when the piece switches to UI rendering.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		_itemSpriteTransform = ItemSpriteObject.transform;
		_itemOriginalLocalPos = _itemSpriteTransform.localPosition;
        WasFoompedWhileInTutorial = false;

		InitializeSprites();
		
		if ( LevelManager.Instance != null )
		{
			// The vacuum position is read once, so the Foomping state steers toward where the
			// Vaccum transform was at Awake, not where it is later.
			_vacuum = LevelManager.Instance.Vaccum.position;
		}
		// Every destruction of this piece's Damageable now runs OnDestruction, which stores the
		// damage context and calls Foomp.
		CachedDamageable.OnDestruction += OnDestruction;

		// Stores each child sprite with its alpha at Awake, so SetAlpha scales from these base
		// values. For example, a base alpha of 0.8 with SetAlpha(0.5) gives 0.4, and SetAlpha(1)
		// restores 0.8.
		var sprites = _cachedGameObject.GetComponentsInChildren<tk2dSprite>();
		for ( int i = 0; i < sprites.Length; ++i )
		{
			_spritesAlpha.Add( new KeyValuePair<tk2dSprite, float>( sprites[ i ], sprites[ i ].color.a ) );
		}

        // NameToLayer returns -1 when a layer name is not defined in the project.
        _defaultLayer = LayerMask.NameToLayer("Default");
        _uitempLayer = LayerMask.NameToLayer("UItemp");
	}
    

    /// <summary>
    /// Passes includeInactive as true, so inactive children such as a hidden item sprite move too.
    /// The root's own transform is part of that result.
    /// </summary>
    static private void SetLayerRecursively(GameObject go, int layerNumber)
    {
        if (go == null) return;
        foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
        {
            trans.gameObject.layer = layerNumber;
        }
    }

	/// <summary>
	/// The Contains check keeps the piece from being added to Objects twice. The two event
	/// subscriptions are removed again in OnDestroy.
	/// </summary>
	protected virtual void Start()
	{
		if ( LevelManager.Instance != null && !LevelManager.Instance.Objects.Contains(this) )
		{
			LevelManager.Instance.Objects.Add( this );
		}
		if ( LevelManager.Instance != null )
		{
			LevelManager.Instance.OnMovePlayed += OnLevelNewTurn;	
            LevelManager.Instance.OnMovePlaying += OnLevelStartCascading;	
		}

		// _spawnScale is read from the x scale after Awake. A piece placed at scale 1.5 reports
		// SpawnScale 1.5 until Reset sets it back to 1.
		_spawnScale = _cachedTransform.localScale.x;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();

        if (LevelManager.Instance != null)
		{
			// Removes the same two handlers Start added, so a destroyed piece is not called on the
			// next move.
			LevelManager.Instance.OnMovePlayed -= OnLevelNewTurn;
            LevelManager.Instance.OnMovePlaying -= OnLevelStartCascading;
		}
	}
    #endregion Constructors

    #region Public Methods
    /// <summary>
    /// Compares the public Color field with _lastColor, the color currently drawn. Only on a change
    /// does it update the per-color stats, record the first real color as _originalColor, and
    /// redraw. For example, a fresh piece set to Red records Red as original; a later change to
    /// Rainbow leaves the original at Red. Because Update calls this every frame, a direct write to
    /// Color shows on the next frame.
    /// </summary>
    public void UpdateColor()
	{
		if (Color != _lastColor)
		{
			if (_lastColor == Colors.None)
			{
				_originalColor = Color;
			}
			if (LevelManager.Instance != null)
                LevelManager.Instance.ChangeColorForStats(this, _lastColor, Color);
			_lastColor = Color;
			UpdateSprite();
		}
	}

	// update the visual
	protected virtual void Update()
	{
		UpdateColor();
			
		// _stateTime counts seconds since the last SetState; this method only advances it.
		_stateTime += Time.deltaTime;

        // Pins the attached effects to the piece before the state logic below moves it. Effects
        // therefore show the position from before this frame's movement.
        EffectUpdate();

		// _currentState holds either a States value (0 to 3) or one of the extra constants 4 to 6,
		// which is why the cases mix enum casts and int constants.
		switch ( _currentState )
		{
			case (int)States.Selected:
				// Nothing happens in Selected while NextPower is set.
				if ( NextPower == Powers.None )
				{
					if ( IsFoompable )
					{
						// Queued Gorg attacks take priority over goal delivery; AttackGorg fills
						// this list.
						if (_gorgsToAttack.Count > 0)
						{
							// OnStateChange starts the AttackGorgShip coroutine. The state stays
							// at 6 until that coroutine calls Recycle.
							SetState(StateAttackGorgShip);
						}
						else if (_goalui != null && !_goalui.IsCompleted())
						{
							// On the first frame in this branch, the piece moves into UI space.
							// Its world position becomes a screen point through the game camera,
							// then a world point through the UI camera. Its hierarchy moves to the
							// UItemp layer, and the goal target and start scale are fixed.
							if (!_initiateStateSelectedWorkDone)
							{
								Vector3 goalScreenPos = LevelManager.Instance.GameCamera.WorldToScreenPoint(_cachedTransform.position);
								Vector3 wantedPos = LevelManager.Instance.UICamera.ScreenToWorldPoint(goalScreenPos);
								
								SetLayerRecursively(_cachedGameObject, _uitempLayer);

								Vector3 locationTarget = _goalui.GetIconPosition();
								Vector3 completionTextPosition = _goalui.CompletionTextMesh.transform.position;
								// The target z becomes the midpoint of the icon's z and the
								// completion text's z. For example, icon z 10 and text z 20 give
								// 15.
								Vector3 centerBetween = 0.5f * (locationTarget - completionTextPosition);
								
								_goalPosition = new Vector3(locationTarget.x, locationTarget.y, locationTarget.z - centerBetween.z); // added center between to correct position
								// Dividing by the lossy x scale gives the local scale that renders
								// at unit world size, using the x axis only. For example,
								// localScale 2 under a parent scaled 50 (lossy 100) gives 0.02.
								_goalStartScale = _cachedTransform.localScale / _cachedTransform.lossyScale.x;
								// The scale the piece grows toward while flying in StateGoToGoal.
								_goalFinalScale = new Vector3(40, 40, 40);
								
								_cachedTransform.localScale = _goalStartScale;
								// The new z is 100 below the goal UI's z.
								_cachedTransform.position = new Vector3(wantedPos.x, wantedPos.y, _goalui.CachedTransform.position.z - 100);
								
								_initiateStateSelectedWorkDone = true;
							}
							else if ( Time.deltaTime > 0f )
							{
								// _scalingRate rises by FoompScalingRateMultiplier (5) per second
								// and also serves as the Lerp factor, so the piece eases toward
								// 1.25 times its start scale. The grow phase ends at
								// FoompScalingRateMax (0.4), which takes about 0.08 s. The
								// deltaTime check skips frames where time is paused.
								_scalingRate += Time.deltaTime * FoompScalingRateMultiplier;
								_cachedTransform.localScale = Vector3.Lerp( _cachedTransform.localScale, FoompScale * _goalStartScale, _scalingRate );
								if ( _scalingRate >= FoompScalingRateMax )
								{
									// Resetting the rate lets StateGoToGoal start its own ramp
									// from zero. The power effects stop before the flight, and the
									// z is set again relative to the goal UI.
									_scalingRate = 0f;
									EffectStop( );
									SetState( StateGoToGoal );
									_cachedTransform.position = new Vector3(_cachedTransform.position.x, _cachedTransform.position.y, _goalui.CachedTransform.position.z - 100);
								}
							}
						}
						else
						{
							// With no goal left to fly to, the piece is recycled at once. This
							// covers a goal that Foomp found none or inactive for, and one
							// completed meanwhile.
							Recycle();
						}
					}
					else
					{
						// A piece with IsFoompable false that is in Selected is recycled on its
						// next Update.
						Recycle();
					}
				}
				break;
			// Lifted plays the scale curve forward, holds at the last key until _liftedHold runs
			// out, then plays the curve backward at double speed and returns to Normal. For
			// example, with a curve ending at 0.5 s and a hold of 1 s: 0.5 s growing, 1 s holding
			// (the hold counts down only after the curve ends), then 0.25 s shrinking. A hold of
			// zero or less goes straight to Normal, because _liftingTime starts at 0. The position
			// jitters up to 1.5 units around the lift position.
			case (int)States.Lifted:
				CachedTransform.localPosition = _cachedLiftingPosition + WUnityExtensions.ToVector3(Random.insideUnitCircle) * 1.5f;
				if ( ( _liftedHold > 0 ) && ( _liftingTime < _liftingScaleCurve.keys[_liftingScaleCurve.keys.Length-1].time ) )
				{
					CachedTransform.localScale = new Vector3( _spawnScale, _spawnScale, _spawnScale ) * _liftingScaleCurve.Evaluate(_liftingTime);
					CachedTransform.localPosition = _cachedLiftingPosition + WUnityExtensions.ToVector3(Random.insideUnitCircle) * 1.5f;
					_liftingTime += Time.deltaTime;
				}
				else if ( _liftedHold > 0 )
				{
					_liftedHold -= Time.deltaTime;
				}
				else if ( _liftingTime > 0 )
				{
					CachedTransform.localScale = new Vector3( _spawnScale, _spawnScale, _spawnScale ) * _liftingScaleCurve.Evaluate( _liftingTime );
					_liftingTime -= 2 * Time.deltaTime;
				}
				else
				{
					SetState( (int)States.Normal );
				}
				break;
			case (int)States.Foomping:
				// Adds an x velocity proportional to the horizontal gap to _vacuum.
				_cachedRigidBody.velocity += new Vector2 ((_vacuum.x - _cachedTransform.position.x) * VelocityOnX * Time.deltaTime, 0);
				_foompDirection = _vacuum - _cachedTransform.position;
				_foompDirection.Normalize();
                // Together with the 5% per-frame loss of x speed below, the piece rises toward the
                // vacuum and never moves down under this push.
                if (_foompDirection.y < 0)   // to force the boov go up
                {
                    _foompDirection.y = -_foompDirection.y;
                }
				_cachedRigidBody.velocity += _foompDirection * FoompVelocity * Time.deltaTime;
				// Here the rate grows 0.6 per second and serves as the Lerp factor, reaching full
				// spawn scale after about 1.67 s.
				_scalingRate += Time.deltaTime * _kPowerUsedCascadingDelay;
				if ( Time.deltaTime > 0f )
				{
					_cachedTransform.localScale = Vector3.Lerp( _cachedTransform.localScale, new Vector3( _spawnScale, _spawnScale, _spawnScale ), _scalingRate );
					_cachedRigidBody.velocity = new Vector2(_cachedRigidBody.velocity.x * 0.95f, _cachedRigidBody.velocity.y); // dumping du au changement d'axe cf : _cachedRigidBody.velocity += new Vector2 ((_vacuum.x - _cachedTransform.position.x) * VelocityOnX * Time.deltaTime, 0);
				}
				// Once the piece's y reaches 1.36, it is recycled.
				if ( _cachedTransform.position.y >= 1.36f )
				{
					Recycle();
				}
				break;
			case StateGoToGoal:
				// Position and scale ease toward the goal with a factor that rises 0.6 per second.
				// When the factor reaches 1, after about 1.67 s, Lerp lands on the goal, so the
				// approach check is sure to pass by then.
				_scalingRate += Time.deltaTime * _kPowerUsedCascadingDelay;
				if (Time.deltaTime > 0f)
				{
					_cachedTransform.position = Vector3.Lerp(_cachedTransform.position, _goalPosition, _scalingRate);
					_cachedTransform.localScale = Vector3.Lerp(_cachedTransform.localScale, _goalFinalScale, _scalingRate);
					if (VectorsApproximatelyEqual(_cachedTransform.position, _goalPosition))
					{
						_cachedTransform.position = _goalPosition;
						// Arrival snaps to the exact goal, enters the waiting state, and raises
						// OnBoovFoomped. For goal flights this is the only place that event fires.
						SetState(StateWaitForSynchronizedRecycle);
						BoovFoomped();
					}
				}
				break;
			case StateWaitForSynchronizedRecycle:
				// This class only reads TimeToSendFoompedEvent. With its default of 0, the wait
				// ends once Time.time exceeds 2.
				if (Time.time > TimeToSendFoompedEvent + 2)
				{
					Recycle();
				}
				break;
		}

		if (ItemSpriteObject.activeSelf)
		{
			// The item drifts on two cosines (3 and 4 rad/s, amplitudes 5 and 3.11) around its
			// rest position and tilts up to 30 degrees either way.
			_itemWobblePhase += Time.deltaTime;
			
			_itemSpriteTransform.localPosition = _itemOriginalLocalPos + 
				new Vector3(Mathf.Cos(_itemWobblePhase * 3 + 1) * 5, Mathf.Cos(_itemWobblePhase * 4 + 1) * 3.11f, 0);
			
			_itemSpriteTransform.rotation = Quaternion.identity; // needed because parent scale affects rotation otherwise...
			_itemSpriteTransform.Rotate(new Vector3(0f, 0f, Mathf.Cos(_itemWobblePhase) * 30f));
		}

		// The Bomb type check lets a Bomb rock even if its IsObstacle returns true.
		if (!IsObstacle() || this is Bomb)
		{
			if (IsCandidateRotating)
			{
				// A timer of exactly 0 marks the first rocking frame. A random phase in [0,1] is
				// chosen then, so neighbouring pieces do not swing in step.
				if (_timeSinceRotating == 0)
				{
					_candidateRotationOffset = Random.Range(0f, 1f);
				}

				_timeSinceRotating += Time.deltaTime;
				// The angle swings ±45 degrees with a period of about 2.09 s (2π/3). The Lerp
				// factor min(1, elapsed) eases the motion in over the first second.
				var currentAngle = Mathf.Sin((_timeSinceRotating + _candidateRotationOffset) * 3f) * 45f;
				_spriteTransform.localRotation = Quaternion.Lerp(_spriteTransform.localRotation, Quaternion.Euler(new Vector3(0, 0, currentAngle)), Mathf.Min(1, _timeSinceRotating));
			}
			else if (_spriteTransform.localRotation != Quaternion.identity)
			{
				// When rocking stops, the timer resets. The sprite returns upright by keeping
				// 0.1^deltaTime of its tilt each frame, which leaves about 10% after one second at
				// any frame rate.
				_timeSinceRotating = 0;
				float dampingSpeed = Mathf.Pow(0.1f, Time.deltaTime);
				_spriteTransform.localRotation = Quaternion.Lerp(Quaternion.identity, _spriteTransform.localRotation, dampingSpeed);
			}
		}
	}
	#endregion Methods

    #region Private Methods
    /// <summary>
    /// The tolerance is relative to the first vector's length: the squared gap must be at most
    /// (0.001·|vectorOne|)². For example, at a position of length 500 the vectors match within 0.5
    /// units; at the origin only an exact match passes.
    /// </summary>
    private bool VectorsApproximatelyEqual(Vector3 vectorOne, Vector3 vectorTwo)
    {
        float aproximationFloat = 0.001f;
        return (vectorOne - vectorTwo).sqrMagnitude <= (vectorOne * aproximationFloat).sqrMagnitude;
    }
	
	/// <summary>
	/// Raises OnBoovRecycled and hands the piece to LevelManager.RecycleObject. Then it returns to
	/// Normal, which clears the highlight and restores the original color through OnStateChange.
	/// Finally it stops every power effect, including ManualDelete ones.
	/// </summary>
	void Recycle()
	{
		if ( OnBoovRecycled != null )
		{
			OnBoovRecycled( this );
		}
		LevelManager.Instance.RecycleObject( this );
		SetState( (int)States.Normal );
        EffectStop(string.Empty, true);
	}

	/// <summary>
	/// Deactivating the piece stops its effects that are not ManualDelete and returns them to
	/// FXHelper.
	/// </summary>
	protected virtual void OnDisable()
	{
        EffectStop();
	}

	/// <summary>
	/// Sets both the original and the current color and rebuilds the power visuals. _lastColor is
	/// left alone, so the sprite and the color stats update on the next UpdateColor.
	/// </summary>
	public virtual void SetOriginalColor( Colors color )
	{
		_originalColor = color;
        Color = color;
		UpdatePowerVisual();
	}

	public Colors GetOriginalColor()
	{
		return _originalColor;
	}

	/// <summary>
	/// Puts the piece into a neutral state. It writes Normal without going through SetState, places
	/// the piece at the local origin at unit scale, turns the collider and gravity on, and clears
	/// power, item and color. It also stops all effects, clears goal data, moves the hierarchy back
	/// to the Default layer and drops queued Gorg attacks. Assigning Power and NextPower here runs
	/// UpdatePowerVisual before the full EffectStop.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
        WasFoompedWhileInTutorial = false;
		_currentState = (int)States.Normal;
		_selectionIndex = -1;
		_damageContext = null;
		
		_cachedTransform.localPosition = Vector3.zero;
		_cachedTransform.localScale = new Vector3( 1, 1, 1 );
		_cachedCollider2D.enabled = true;
		_cachedRigidBody.gravityScale = 1f;
		
		// _spawnScale becomes 1 from the scale just set. Start reads it only once, so Reset is
		// what brings it back.
		_spawnScale = _cachedTransform.localScale.x;

        Power = Powers.None;
        NextPower = Powers.None;
        Item = Items.None;
        TempItem = Items.None;
		Color = Colors.None;
		// With _lastColor at None, the next color assigned is recorded as the new original by
		// UpdateColor.
		_lastColor = Colors.None;
		_originalColor = Colors.None;
		_highlight = false;
		EffectStop(string.Empty, true);
		// After EffectStop with onKillBoov the list is already empty, unless FXHelper.Instance was
		// null and EffectStop returned early.
		_powerEffects.Clear();
		
		_effectPowerTileCreation = null;
		_effectPowerTileCreationTransform = null;
		_isInCluster = false;
		
		// With _lastColor None, this shows the plain blue sprite.
		UpdateSprite();
		
		_goalui = null;
		_goalFinalScale = Vector3.zero;
        
        SetLayerRecursively(_cachedGameObject , _defaultLayer);

		// Clearing this flag lets the next Selected pass redo the UI-space setup.
		_initiateStateSelectedWorkDone = false;

		_gorgsToAttack.Clear();
	}
	
	public virtual void SetHighlight( bool visible )
	{
		// Redraws only when the value changes. The highlighted look uses the _On sprite variants
		// in UpdateSprite.
		if ( visible != _highlight )
		{
			_highlight = visible;
			UpdateSprite();
		}
	}
	
	public void SetHighlightColor( Color color )
	{
	}
	
	/// <summary>
	/// Set the transparency of the boov.
	/// </summary>
	/// <param name="alpha">
	/// Alpha value.
	/// </param>
	public void SetAlpha( float alpha )
	{
		// Multiplies each sprite's alpha as captured in Awake. Repeated calls do not compound, and
		// inputs from 0 to 1 stay within the original alpha.
		for ( int i = 0; i < _spritesAlpha.Count; ++i )
		{
			var key = _spritesAlpha[ i ].Key;
			var val = _spritesAlpha[ i ].Value;
			var color = key.color;
			color.a = val * alpha;
			key.color = color;
		}
	}
	
	public void AttackGorg(Gorg gorg)
	{
		// Each Gorg is queued only once. The Selected case checks this list before goal delivery,
		// and AttackGorgShip picks the nearest entry and clears the list.
		if (!_gorgsToAttack.Contains(gorg))
		{
			_gorgsToAttack.Add(gorg);
		}
	}
	#endregion Public Methods

    #region Protected Methods
	/// <summary>
	/// Awake calls this before anything reads _sprite, _spriteTransform or _itemSprite;
	/// UpdateSprite and the rocking code in Update depend on them.
	/// </summary>
	public void InitializeSprites()
	{
		_sprite = Sprite.GetComponent<tk2dSprite>();
        _spriteTransform = _sprite.transform;
		_itemSprite = ItemSpriteObject.GetComponent<tk2dSprite>();
	}

	/// <summary>
	/// Rebuilds the power effects from scratch. It stops the effects that are not ManualDelete,
	/// then starts effects for the current Power and for the pending NextPower, so a piece can show
	/// both at once.
	/// </summary>
	private void UpdatePowerVisual()
	{
        EffectStop();
        UpdateCurrentPowerVisual();
        UpdateSelectingPowerVisual();
	}

    public void UpdateCurrentPowerVisual()
    {
        // Lane, Bomb, Omni, XClear and CrossClear get a colored power effect plus dots sized by
        // scale. Rainbow and None show nothing here.
        switch (Power)
        {
            case Powers.VerticalLane:
            case Powers.HorizontalLane:
            case Powers.Bomb:
            case Powers.Omni :
            case Powers.XClear:
            case Powers.CrossClear:
                EffectStart(GetPowerEffects(Power));
                break;
        }
    }

    public void UpdateSelectingPowerVisual()
    {
        // The tile creation burst plays only when a piece with no power gains a pending one. A
        // Rainbow NextPower adds its own effect; other powers add a white preview.
        if (Power == Powers.None && NextPower != Powers.None)
        {
            EffectPowerTileCreationStart("BoovTile_SpecialCreation");
        }
        switch (NextPower)
        {
            case Powers.Rainbow:
                EffectStart(GetRainbowEffects());
                break;
            case Powers.VerticalLane:
            case Powers.HorizontalLane:
            case Powers.Bomb:
            case Powers.Omni :
            case Powers.XClear:
            case Powers.CrossClear:
                EffectStart(GetSelectingPowerEffects(NextPower));
                break;
            case Powers.None:
                this.SetHighlightColor(UnityEngine.Color.white);
                break;
        }
    }

    /// <summary>
    /// Maps colors to effect-name suffixes. DarkBlue shares the Blue effects, and None yields an
    /// empty string, giving names such as BoovPower_.
    /// </summary>
    public static string GetColorNameForEffects(Colors color)
    {
        switch (color)
        {
            case Colors.Purple:
                return "Purple";
            case Colors.Red:
                return "Red";            
            case Colors.Green:
                return "Green";
            case Colors.Yellow:
                return "Yellow";
            case Colors.Blue:
                return "Blue";
            case Colors.Orange:
                return "Orange";
            case Colors.Pink:
                return "Pink";
            case Colors.DarkBlue:
                return "Blue";
            case Colors.Rainbow:
                return "Rainbow";            
        }
        return string.Empty;
    }

    /// <summary>
    /// 1.5 and up gives Large, 1.25 up to 1.5 gives Medium, below 0.9 gives Small, and 0.9 up to
    /// 1.25 gives Normal. For example, 1.0 gives Normal and 0.85 gives Small.
    /// </summary>
    public static string GetScaleNameForEffect(float scale)
    {
        if (scale >= 1.5)
            return "Large";

        if (scale >= 1.25)
            return "Medium";

        if (scale < 0.9)
            return "Small";

        return "Normal";
    }

    /// <summary>
    /// Builds two effects. One is a color effect tagged with the power so BoovCustomVFX can orient
    /// it. The other is a set of dots that EffectUpdate turns with the sprite.
    /// </summary>
    PowerEffectInfo[] GetPowerEffects(Powers PowerParam)
    {
        System.String colorName = GetColorNameForEffects(this.Color);
        System.String scaleName = GetScaleNameForEffect(this.SpawnScale);

        return new PowerEffectInfo[]
        {
            new PowerEffectInfo() { EffectName = "BoovPower_" + colorName , Power = PowerParam }, 
            new PowerEffectInfo() { EffectName = "BoovDots_" + scaleName, MustFollowSpriteRotation = true } 
        };

    }

    /// <summary>
    /// Previews are white whatever the color. EffectStart sizes them at 80% of SpawnScale.
    /// </summary>
    PowerEffectInfo[] GetSelectingPowerEffects(Powers PowerParam)
    {
        return new PowerEffectInfo[]
        {
            new PowerEffectInfo() { EffectName = "BoovPower_White" , Power = PowerParam, PreviewEffect = true}
        };
    }

    PowerEffectInfo[] GetRainbowEffects()
    {
        return new PowerEffectInfo[]
        {
            new PowerEffectInfo() { EffectName = "BoovRainbow" }
        };
    }

    private void UpdateItemVisual()
	{
        // Shows the permanent item if there is one, otherwise the temporary one; None hides the
        // item sprite.
        switch (FinalItem)
        {
            case Items.Coin:
                SetItemSprite("Boov_coin");
                break;

            case Items.Baby:
                SetItemSprite("Boov_baby");
                break;

            case Items.None:
                SetItemSprite(null);
                break;
        }
	}

	/// <summary>
	/// Stores the damage context while Foomp runs. GiveScore uses it to multiply by the chain's
	/// PowerBoovs count, and UsePower chains further damage from it. It is cleared once Foomp
	/// returns.
	/// </summary>
	protected void OnDestruction( Damageable.DamageContext context )
	{
		_damageContext = context;

		// Test for achievements
		if (context.IndexInChain == 2 && !LevelManager.Instance.InTutorial)
		{
			// Achievement counters fire only at the exact chain indexes 2, 5 and 10, outside the
			// tutorial, and each index reports only its own counter.
			GamePlatformServicesManager.Instance.ReportAchievementCounter("Make your first chain reaction", 1);
			GamePlatformServicesManager.Instance.SendAchievements();
		}
		else if (context.IndexInChain == 5 && !LevelManager.Instance.InTutorial)
		{
			GamePlatformServicesManager.Instance.ReportAchievementCounter("Make a chain reaction of 5", 1);
			GamePlatformServicesManager.Instance.SendAchievements();
		}
		else if (context.IndexInChain == 10 && !LevelManager.Instance.InTutorial)
		{
			GamePlatformServicesManager.Instance.ReportAchievementCounter("Make a chain reaction of 10", 1);
			GamePlatformServicesManager.Instance.SendAchievements();
		}

		Foomp();
		_damageContext = null;
	}
    #endregion Protected Methods

    #region State machine
	/// <summary>
	/// Starts the Lifted animation run by Update's Lifted case. OnStateChange turns off gravity,
	/// adds a small random drift and spin, pulls the piece 120 units lower in z, and records that
	/// position as the jitter center.
	/// </summary>
	public virtual void Lift(AnimationCurve scaleCurve, float liftedHold)
	{
		_liftedHold = liftedHold;
		_liftingTime = 0.0f;
		_liftedHold = liftedHold;
		_liftingScaleCurve = scaleCurve;
		SetState( (int)States.Lifted );
	}

    public void CreateFoompEffect()
    {
        FXHelper.Effect foompEffect = FXHelper.Instance.GetOrCreateEffect("Foomp");
        // The pop plays 2 units lower in z than the piece. Cluster members get a second burst.
        FXHelper.Instance.PlayInstantEffect(foompEffect, _cachedTransform.position + new Vector3(0, 0, -2), foompEffect.CachedTransform.rotation, null);

		if (this.IsInCluster)
		{
			FXHelper.Effect clusterPop = FXHelper.Instance.GetOrCreateEffect("FX_ClusterPop");
			FXHelper.Instance.PlayInstantEffect(clusterPop, _cachedTransform.position + new Vector3(0, 0, -2), clusterPop.CachedTransform.rotation, null);
		}
    }

    // foomp ! updates the state
    public virtual void Foomp()
	{
		// Inactive pieces ignore the call. A Lifted piece hit by an explosion snaps back to spawn
		// scale and takes the Bomb power, so it explodes as well. Any other state except Normal
		// means the piece is already being handled, so the call returns.
		if ( CachedGameObject.activeSelf == false ) return;
				
		if ( _currentState == (int)States.Lifted ) // foompped from explosion
		{
			_cachedTransform.localScale = new Vector3( _spawnScale, _spawnScale, _spawnScale );
            // Writing the field instead of Power skips UpdatePowerVisual; UsePower consumes the
            // power a few lines below.
            _power = Powers.Bomb;
		}
		else if ( _currentState != (int)States.Normal ) 
		{
			return;
		}
        WasFoompedWhileInTutorial = LevelManager.Instance.InTutorial;

		// Entering Selected first makes IsStable false while chained effects run. A second Foomp
		// on this piece in the same chain then returns early.
		SetState( (int)States.Selected );
		
		// GiveScore runs before _power is cleared, so the score for the triggered power is
		// counted.
		GiveScore();

        if (_power != Powers.None)
		{
			UsePower();
			_power = Powers.None;
		}
		
		if ( _item != Items.None )
		{
			RetrieveItem();
		}
        
        // A cluster member leaves its parent BoovCluster, unless it stays on the board as a power
        // carrier.
        if (this._isInCluster && NextPower == Boov.Powers.None)
        {
            this._cachedTransform.parent.gameObject.GetComponent<BoovCluster>().RemoveChild(this);
        }
		
		// track foomped
		HomePlayerProfile.Achievements.IncrementMatchForColor( Color );
		
		// With a pending NextPower, the piece survives. Its damage is reset, OnBoovFoomped is
		// raised, and it returns to Normal to receive the power on the next OnLevelNewTurn.
		if ( NextPower != Powers.None )
		{
			CachedDamageable.Reset();
			BoovFoomped();
			SetState( (int)States.Normal );
		}
		else if (IsFoompable) 
		{
			// Foompable pieces raise OnBoovFoomping, move 110 units lower in z, lose collision and
			// gravity, and look for a goal UI. Update's Selected case then flies them to that goal
			// or recycles them.
			OnBoovFoomping(this);
			_cachedTransform.localPosition = _cachedTransform.localPosition + new Vector3(0, 0, -110);
			_cachedCollider2D.enabled = false;
			CachedRigidBody.gravityScale = 0;
            if (EffectEnabled)
            {
                CreateFoompEffect();
            }
			
			_goalui = LevelManager.Instance.GoalContainer.GetGoalUIForBoov(this);
			if (_goalui != null && !_goalui.GetGoal().Active)
			{
				_goalui = null;
			}
			// OnBoovFoomped is raised here only when no goal flight will follow; otherwise
			// StateGoToGoal raises it on arrival.
			if (_goalui == null || _goalui.IsCompleted())
			{
				BoovFoomped();
			}
		}
		else
		{
			// Non-foompable pieces go straight back to the level manager.
			LevelManager.Instance.RecycleObject(this);
		}
	}
    
    // Gives the score of the boov
	protected void GiveScore()
	{
		// No score is given in the tutorial or with no level manager, but SelectionIndex is still
		// reset to -1 at the end.
		if ( LevelManager.Instance != null && !LevelManager.Instance.InTutorial )
		{
			int score = 0;

			var scoring = LevelManager.Instance.Level.Scoring;

            //Score by boovs foomped
			var selectionIndex = ( SelectionIndex >= 0 ) ? SelectionIndex : 0;
			score += scoring.GetMatchScoreByIndexInMatch( selectionIndex );

            //Score if there is a power

			if ( Power != Powers.None )
			{
				var scoreTriggeredPower = scoring.GetPowerScoresByPowerIndex( LevelManager.Instance.GetPowerIndex( Power ) );

				if ( scoreTriggeredPower != null )
				{    
					score += scoreTriggeredPower.TriggeredScore;
				}
			}

            //Score if the boov creates a power
			if ( NextPower != Powers.None )
			{
				var scoreEarnedPower = scoring.GetPowerScoresByPowerIndex( LevelManager.Instance.GetPowerIndex( NextPower ) );

				if ( scoreEarnedPower != null )
				{
					score += scoreEarnedPower.CreatedScore;
				}
			}

            //Multiplicator
			if ( _damageContext != null )
			{
				var blastCount = Mathf.Max( 1, _damageContext.GetDamageTypeCountInChain( Damageable.DamageTypes.PowerBoovs ) );
				// The product is already a whole number, so CeilToInt leaves it unchanged.
				score = Mathf.CeilToInt( (float)( score * blastCount ) );
			}

            //Giving the score
			LevelManager.Instance.GiveInGameScore( score, CachedTransform.position );
		}
		
		_selectionIndex = -1;
	}

	protected virtual void BoovFoomped()
	{
		// The static event starts with a no-op handler, so raising it needs no null check.
		OnBoovFoomped( this );
	}

	protected void UsePower()
	{
		// Each branch adds BombingTimeout to CascadeTimer, plays an effect when EffectEnabled, and
		// damages targets with a chained PowerBoovs context. Rainbow pieces without a power are
		// skipped outside the Ending and Ended states (Bomb subclasses excepted). Powered pieces
		// are skipped while the victory fanfare is on.
		switch ( _power )
		{
            case Powers.VerticalLane:
            case Powers.HorizontalLane:
				LevelManager.Instance.CascadeTimer += LevelManager.Instance.BombingTimeout;

                Vector2 explosionPosition = new Vector2(_cachedTransform.position.x, _cachedTransform.position.y);
                Vector2 explosionDirection;
                float effectSpriteAngle;
                // Vertical sweeps along +y with the effect unrotated; horizontal sweeps along +x
                // with the effect turned 90 degrees.
                if (_power == Powers.VerticalLane)
                {
                    explosionDirection = new Vector2(0f, 1f);
                    effectSpriteAngle = 0f;
                }
                else
                {
                    explosionDirection = new Vector2(1f, 0f);
                    effectSpriteAngle = 90f;
                }

                //Particule effect
                if ( EffectEnabled )
				{
                    FXHelper.Effect FxFoomping = FXHelper.Instance.GetOrCreateEffect(GetLaneBoovExplosionEffectName());
                    BoovCustomVFX boovCustomVFXFoomping = FxFoomping.Fx.GetComponent<BoovCustomVFX>();
                    if (boovCustomVFXFoomping)
                    {
                        Vector3 positionFoomping = new Vector3(_cachedTransform.position.x, _cachedTransform.position.y, _cachedTransform.position.z - 10);
                        boovCustomVFXFoomping.SetVFXScale(SpawnScale);
                        boovCustomVFXFoomping.SetVFXDirection(_power);
                        FxFoomping.CachedTransform.position = positionFoomping;
                        FxFoomping.CachedTransform.rotation = Quaternion.identity;
                        FXHelper.Instance.EffectsPlaying.Add(FxFoomping);
                        FxFoomping.Fx.Play();
                    }
                    else
                    {
                        FXHelper.Instance.PlayInstantEffect(FxFoomping, explosionPosition, Quaternion.AngleAxis(effectSpriteAngle, new Vector3(0f, 0f, 1f)));
                    }
				}

                //Logic effect
				RaycastHit2D[] allHits = Physics2D.CircleCastAll(explosionPosition - explosionDirection * 100f, GetRadius() * 0.8f, explosionDirection);
                for (int i = 0; i < allHits.Length; i++)
				{
					var obj = allHits[ i ].collider.GetComponent<LevelObject>();
                    if (obj != null && obj != this && obj.CachedDamageable != null && obj.CachedDamageable.HP > 0 && LevelManager.Instance.IsOnScreen(obj))
					{
						var boov = obj as Boov;
						if ( boov != null )
						{
							if ( boov.IsRainbow() && boov.Power == Powers.None && LevelManager.Instance.CurrentState != LevelManager.GameLogicStates.Ending && LevelManager.Instance.CurrentState != LevelManager.GameLogicStates.Ended && !( boov is Bomb ) )
								continue;
							
							if ( boov.Power != Powers.None && LevelManager.Instance.VictoryFanfareOn )
								continue;
							
							boov.SetHighlight( true );
						}
						
						// Hits are staggered by their order in the hit array: hit i of n waits 0.6
						// + 0.6·i/n seconds. For example, 4 hits wait 0.6, 0.75, 0.9 and 1.05 s.
						float chainDelay = Mathf.Lerp( 0, 0.6f, (float)i / (float)allHits.Length );
						obj.CachedDamageable.DelayedDamage( Damageable.DamageContext.Chained( _damageContext, Damageable.DamageTypes.PowerBoovs, this), 0.6f + chainDelay, 1 );//cascading delay when power used: 0.6 -> to sync with vfx
                    }
				}
				break;
			
            case Powers.Bomb:
				LevelManager.Instance.CascadeTimer += LevelManager.Instance.BombingTimeout;

                if (EffectEnabled)
                {
                    FXHelper.Effect FxFoomping = FXHelper.Instance.GetOrCreateEffect(GetBombBoovExplosionEffectName());
                    Vector3 positionFoomping = new Vector3(_cachedTransform.position.x, _cachedTransform.position.y, _cachedTransform.position.z - 10);
                    BoovCustomVFX boovCustomVFXFoomping = FxFoomping.Fx.GetComponent<BoovCustomVFX>();

                    // The effect grows for each adjacent Bomb-power boov; with no bomb neighbours,
                    // it keeps the plain BombRadius.
                    float numberOfCoarupts = 0;
                    float bombScale = FXHelper.Instance.BombRadius;

                    foreach (var lvlObj in LevelManager.Instance.Objects)
                    {
                        var bm = lvlObj as Boov;
                        if (bm != null)
                        {
                            if (bm != this && LevelManager.Instance.IsNeighbour(bm, this) && bm.Power == Powers.Bomb)
                            {
                                ++numberOfCoarupts;
                                // Each neighbour raises the exponent. For example, with
                                // BombMultiply 1.2 and two bomb neighbours, the scale is
                                // BombRadius·1.44.
                                bombScale = FXHelper.Instance.BombRadius * Mathf.Pow(FXHelper.Instance.BombMultiply, numberOfCoarupts);
                            }
                        }
                    }

                    if (boovCustomVFXFoomping)
                    {
                        boovCustomVFXFoomping.SetVFXScale(bombScale);
                        boovCustomVFXFoomping.SetVFXDirection(Powers.Bomb);
                        FxFoomping.CachedTransform.position = positionFoomping;
                        FxFoomping.CachedTransform.rotation = Quaternion.identity;
                        FXHelper.Instance.EffectsPlaying.Add(FxFoomping);
                        FxFoomping.Fx.Play();
                    }
                }

				var bombExplodedObjects = new List<LevelObject>(); //boovs that will play the particule effect when bomb explodes

				// Every live object within BombAreaRadius is damaged, whether on screen or not. A
				// Boov outside that radius is pushed away instead.
				for (int i = 0; i < LevelManager.Instance.Objects.Count; i++)
				{
					var obj = LevelManager.Instance.Objects[i];
					if (obj != this && obj.CachedDamageable != null && obj.CachedDamageable.HP > 0)
					{
						var boov = obj as Boov;
                        bool isInBombArea = IsInBombArea(obj);
                        if (boov != null)
                        {
                            if (isInBombArea)
                            {
                                //The boov block the bomb -> They don't explode
                                if (boov.IsRainbow() && boov.Power == Powers.None && LevelManager.Instance.CurrentState != LevelManager.GameLogicStates.Ending && LevelManager.Instance.CurrentState != LevelManager.GameLogicStates.Ended && !(boov is Bomb))
                                    continue;

                                if (boov.Power != Powers.None && LevelManager.Instance.VictoryFanfareOn)
                                    continue;

                                boov.SetHighlight(true);
                            }
                            else
                            {
                                //Push the boovs if there are not destroyed
                                Vector2 pushDirection = boov.CachedTransform.position - _cachedTransform.position;
                                // coef is strength divided by distance, applied to the full
                                // offset. The added velocity therefore always has magnitude
                                // BombExplosionStrengh, whatever the distance.
                                float coef = (1 / pushDirection.magnitude) * LevelManager.Instance.BombExplosionStrengh;

                                //Decrease velocity if pushed Obstacle OR boov in foomping state OR kinematic object
                                if (!boov.IsObstacle() && boov.State != (int)States.Lifted && boov.CachedRigidBody != null && !boov.CachedRigidBody.isKinematic)
                                {
                                    boov.CachedRigidBody.velocity += coef * pushDirection;
                                }
                            }
                        }

                        if (isInBombArea)
                        {
                            bombExplodedObjects.Add(obj);
                        }
                    }
				}

				for (int i = 0; i < bombExplodedObjects.Count; ++i)
				{
					// Bomb damage is staggered from 0 up to just under 0.6 s by list order, with
					// no 0.6 s base. For example, 3 targets wait 0, 0.2 and 0.4 s.
					float chainDelay = Mathf.Lerp( 0, 0.6f, (float)i / (float)( bombExplodedObjects.Count ) );
					bombExplodedObjects[ i ].CachedDamageable.DelayedDamage( Damageable.DamageContext.Chained( _damageContext, Damageable.DamageTypes.PowerBoovs, this), chainDelay, 1 );
				}
				
				break;
			
            case Powers.Omni:
				LevelManager.Instance.CascadeTimer += LevelManager.Instance.BombingTimeout;
				// Random.Range with ints excludes the maximum, so the index is below
				// DifferentBoovTypeCount. Every on-screen Boov that is not an obstacle and whose
				// Color matches the level color at that index is damaged at once, with no delay.
				int level = UnityEngine.Random.Range( 0, LevelManager.Instance.Level.DifferentBoovTypeCount );
				for ( int i = 0; i < LevelManager.Instance.Objects.Count; i++ )
				{
					var boov = LevelManager.Instance.Objects[ i ] as Boov;
					if ( boov != null && !boov.IsObstacle() && LevelManager.Instance.IsOnScreen( boov ) )
					{
						if ( boov.Color == LevelManager.Instance.Level.GetColors()[ level ] )
						{
							boov.CachedDamageable.Damage( Damageable.DamageContext.Chained( _damageContext, Damageable.DamageTypes.PowerBoovs, this), 1 );
						}
					}
				}
				// Assigning Power also refreshes the power visuals.
				Power = Powers.None;
				break;
			
            case Powers.XClear:
				LevelManager.Instance.CascadeTimer += LevelManager.Instance.BombingTimeout;
				// Casts along both diagonals, (1,1) and (-1,1), each through the piece in both
				// directions as in the lane case.
				Vector2[] allVector = new Vector2[]{ new Vector2(1f, 1f), new Vector2(-1f, 1f) }; 
                Vector3 position = new Vector3(_cachedTransform.position.x, _cachedTransform.position.y, _cachedTransform.position.z - 10);

                //Particle effect
                if (EffectEnabled)
                {
                    FXHelper.Effect FxFoomping = FXHelper.Instance.GetOrCreateEffect(GetXBoovExplosionEffectName());
                    BoovCustomVFX boovCustomVFXFoomping = FxFoomping.Fx.GetComponent<BoovCustomVFX>();
                    if (boovCustomVFXFoomping)
                    {
                        boovCustomVFXFoomping.SetVFXScale(SpawnScale);
                        boovCustomVFXFoomping.SetVFXDirection(_power);
                        FxFoomping.CachedTransform.position = position;
                        FxFoomping.CachedTransform.rotation = Quaternion.identity;
                        FXHelper.Instance.EffectsPlaying.Add(FxFoomping);
                        FxFoomping.Fx.Play();
                    }
                    else
                    {
                        FXHelper.Instance.PlayInstantEffect(FxFoomping, position, Quaternion.identity);
                    }
                }
                
                //Logic effect
				foreach (var item in allVector)
				{
					RaycastHit2D[] diagonalHits = Physics2D.CircleCastAll((Vector2)position - item * 100f, GetRadius() * 0.8f, item);

					for (int i = 0; i < diagonalHits.Length; i++)
					{
						var obj = diagonalHits[ i ].collider.GetComponent<LevelObject>();
						if (obj != null && obj != this && obj.CachedDamageable != null && obj.CachedDamageable.HP > 0 && LevelManager.Instance.IsOnScreen(obj))
						{
							var boov = obj as Boov;
							if ( boov != null )
							{
								if ( boov.IsRainbow() && boov.Power == Powers.None && LevelManager.Instance.CurrentState != LevelManager.GameLogicStates.Ending && LevelManager.Instance.CurrentState != LevelManager.GameLogicStates.Ended && !( boov is Bomb ) )
									continue;
								
								if ( boov.Power != Powers.None && LevelManager.Instance.VictoryFanfareOn )
									continue;
								
								boov.SetHighlight(true);
							}
							
							// The stagger restarts for each diagonal, so hits on the two diagonals
							// overlap in time.
							float delay = Mathf.Lerp( 0, 0.6f, (float)i / (float)diagonalHits.Length );
							obj.CachedDamageable.DelayedDamage( Damageable.DamageContext.Chained( _damageContext, Damageable.DamageTypes.PowerBoovs, this), 0.6f + delay, 1f );//cascading delay when power used: 0.6 -> to sync with vfx
                        }
					}
				}
				break;
		}
	}

	/// <summary>
	/// Records the new state, restarts _stateTime, and runs OnStateChange with the previous value.
	/// Reset is the only place in this class that writes _currentState without it.
	/// </summary>
	protected void SetState( int newState )
	{
		int oldState = _currentState;
		_currentState = newState;
		_stateTime = 0f;
		OnStateChange( oldState, _currentState );
	}

	protected virtual void OnStateChange( int oldState, int newState )
	{
		// StateGoToGoal and StateWaitForSynchronizedRecycle have no entry actions here.
		switch ( newState )
		{
			case StateNormal:
				SetHighlight( false );
				ResetColor();
				break;
			case StateLifted:
				CachedRigidBody.gravityScale = 0f;
				CachedRigidBody.velocity = Random.insideUnitCircle * 0.25f;
				CachedRigidBody.AddTorque( Random.Range( -1f, 1f ) );
				// Allowing rotation lets the torque added above spin the piece.
				CachedRigidBody.fixedAngle = false;
				CachedGameObject.layer = 10;
				_cachedTransform.localPosition += new Vector3( 0, 0, -120 );
				_cachedLiftingPosition = _cachedTransform.localPosition;
				UpdateSprite();
				break;
			case StateSelected:
				break;
			case StateFoomping:
				CachedRigidBody.isKinematic = false;
				_scalingRate = 0f;
				break;
			case StateAttackGorgShip:
				StartCoroutine( AttackGorgShip() );
				break;
		}
	}

	/// <summary>
	/// Picks the nearest queued Gorg. During the wind-up it backs off two radii while growing to
	/// 1.5 times its scale. During the attack it flies to a random point within 30% of the Gorg's
	/// radius while shrinking to 0.3, then calls OnAttackByBoov and recycles. The list is cleared
	/// before any waiting, so Gorgs queued during the animation are not attacked by this run.
	/// </summary>
	private IEnumerator AttackGorgShip()
	{
		EffectStop();

		// Attack the nearest gorg ship
		Gorg gorgToAttack = null;
		for ( int i = 0; i < _gorgsToAttack.Count; ++i )
		{
			if ( gorgToAttack == null || Vector3.Distance( _gorgsToAttack[ i ].CachedTransform.position, CachedTransform.position ) < Vector3.Distance( gorgToAttack.CachedTransform.position, CachedTransform.position ) )
			{
				gorgToAttack = _gorgsToAttack[ i ];
			}
		}
		_gorgsToAttack.Clear();

		Vector3 gorgPosition = gorgToAttack.CachedTransform.position;
		Vector3 directionToGorg = ( gorgPosition - CachedTransform.position ).normalized;
		CachedRigidBody.isKinematic = true;

		// Wind up: move back from the ship while growing
		Vector3 originalLocalScale = CachedTransform.localScale;
		float elapsedTime = 0f;
		float timeForWindUp = LevelManager.Instance.TimeBeforeBoovAttacksGorgShip * 0.5f;
		Vector3 windUpScale = originalLocalScale * 1.5f;
		Vector3 windUpDestination = CachedTransform.position - directionToGorg * GetRadius() * 2f;
		CachedTransform.localPosition = new Vector3( CachedTransform.localPosition.x, CachedTransform.localPosition.y, gorgPosition.z - 100f );
		windUpDestination = new Vector3( windUpDestination.x, windUpDestination.y, CachedTransform.position.z );
		while ( elapsedTime < timeForWindUp )
		{
			// Both loops Lerp from the current value by a growing fraction, so the motion eases
			// out and reaches the target as the fraction nears 1.
			CachedTransform.position = Vector3.Lerp( CachedTransform.position, windUpDestination, elapsedTime / timeForWindUp );
			CachedTransform.localScale = Vector3.Lerp( CachedTransform.localScale, windUpScale, elapsedTime / timeForWindUp );
			elapsedTime += Time.deltaTime;
			yield return null;
		}

		// Attack: fly to the ship while shrinking
		float scalingRate = 0f;
		float scalingMultiplier = 5f;
		// The counter advances 5 times faster and the limit is 5 times larger, so the attack lasts
		// the same half of TimeBeforeBoovAttacksGorgShip as the wind-up. For example, a 2 s total
		// gives 1 s each.
		float timeForAttack = LevelManager.Instance.TimeBeforeBoovAttacksGorgShip * 0.5f * scalingMultiplier;
		Vector3 attackDestination = gorgPosition + WUnityExtensions.ToVector3( Random.insideUnitCircle * ( gorgToAttack.GetRadius() * 0.3f ) ) - new Vector3( 0f, 0f, 100f );
		Vector3 attackScale = new Vector3( 0.3f, 0.3f, 0.3f );
		while ( scalingRate < timeForAttack )
		{
			CachedTransform.position = Vector3.Lerp( CachedTransform.position, attackDestination, scalingRate / timeForAttack );
			CachedTransform.localScale = Vector3.Lerp( CachedTransform.localScale, attackScale, scalingRate / timeForAttack );
			scalingRate += Time.deltaTime * scalingMultiplier;
			yield return null;
		}

		CachedRigidBody.isKinematic = false;
		gorgToAttack.OnAttackByBoov();
		Recycle();
	}

	public virtual void OnLevelNewTurn()
	{
		if ( !CachedGameObject.activeSelf ) return;

		// After each played move, a pending power is applied. Rainbow sets both Color and
		// _originalColor to Rainbow; other powers become Power, which restarts the power visuals.
		// Queued Gorg attacks are dropped and the piece returns to Normal.
		if ( NextPower != Powers.None )
		{
			if ( NextPower == Powers.Rainbow )
			{
				Color = Colors.Rainbow;
				_originalColor = Colors.Rainbow;
			}
			else
			{
				Power = NextPower;
			}
			_gorgsToAttack.Clear();
			NextPower = Powers.None;
			SetState( (int)States.Normal );
		}
	}

	private void OnLevelStartCascading()
	{
		// Stops the rocking when a move starts playing; Update then eases the sprite back upright.
		IsCandidateRotating = false;
	}

	private void OnCollisionEnter2D( Collision2D collision )
	{
		// Plays for pieces above y -10 when the relative speed exceeds 2 (squared 4). Volume
		// reaches full at speed 5; for example, speed 3 plays at 0.6.
		if ( _cachedTransform.position.y > -10f && collision.relativeVelocity.sqrMagnitude > 4f )
		{
			AudioController.Play( "sfx_balloon_contact", Mathf.Clamp01( collision.relativeVelocity.magnitude / 5f ), 0f, 0f );
		}
	}
    #endregion State machine

    #region Utils

    private bool IsInBombArea(LevelObject obj)
    {
        // Only x and y count, and an object exactly at BombAreaRadius is outside.
        return Vector2.Distance(obj.CachedTransform.position, CachedTransform.position) < LevelManager.Instance.BombAreaRadius;
    }

    protected void RetrieveItem()
	{
        // Only coins have a retrieval effect; a Baby item triggers nothing here.
        switch (_item)
		{
			case Items.Coin:
                FXHelper.Effect _coinEffect = FXHelper.Instance.GetOrCreateEffect("Coin");
				var pos = new Vector3(_cachedTransform.position.x, _cachedTransform.position.y, _cachedTransform.position.z - 10);
                FXHelper.Instance.PlayInstantEffect(_coinEffect, pos, Quaternion.identity);
				break;
		}
	}
	
	/// <summary>
	/// Depth-first walk over LinkedBoovs that appends every reachable piece to the caller's list.
	/// The Contains check before recursing stops cycles, and a piece already listed is not expanded
	/// again.
	/// </summary>
	public void GetAllConnectedBoovs( ref List<Boov> allBoovsConnected )
	{
		if ( !allBoovsConnected.Contains( this ) )
		{
			allBoovsConnected.Add( this );
		}

		for ( int i = 0; i < LinkedBoovs.Count; ++i )
		{
			if ( !allBoovsConnected.Contains( LinkedBoovs[ i ] ) )
			{
				allBoovsConnected.Add( LinkedBoovs[i] );
				LinkedBoovs[ i ].GetAllConnectedBoovs( ref allBoovsConnected );
			}
		}
	}

    string GetBombBoovExplosionEffectName()
    {
        System.String colorName = GetColorNameForEffects(this.Color);
        return "BoovExplode_" + colorName;
    }

    string GetLaneBoovExplosionEffectName()
    {
        System.String colorName = GetColorNameForEffects(this.Color);
        return "BoovExplode_" + colorName;
    }

    string GetXBoovExplosionEffectName()
    {
        // The X effect name reads _lastColor, the color last applied by UpdateColor; the bomb and
        // lane names read the current Color field.
        System.String colorName = GetColorNameForEffects(this._lastColor);
        return "BoovExplode_" + colorName;
    }

	public bool EffectPowerTileCreationStart( string name, System.Action initFunction = null )
	{
		// Returns false and does nothing when effects are off. Otherwise it plays a one-shot
		// effect 5 units lower in z and then runs initFunction.
		if ( !EffectEnabled )
		{
			return false;
		}

		if ( !string.IsNullOrEmpty( name ) )
		{
			FXHelper.Effect creationEffect = FXHelper.Instance.GetOrCreateEffect( name );
			FXHelper.Instance.PlayInstantEffect( creationEffect, _cachedTransform.position + new Vector3( 0, 0, -5 ), creationEffect.CachedTransform.rotation, null );
		}

		EffectUpdate();

		if ( initFunction != null )
		{
			initFunction();
		}
		return true;
	}

	public void EffectStart( params PowerEffectInfo[] effectInfos )
	{
		if ( !EffectEnabled )
		{
			return;
		}

		// Pulls the piece to local z -100 while effects are attached; EffectStop returns it to 0
		// once the list empties.
		_cachedTransform.localPosition = new Vector3( _cachedTransform.localPosition.x, _cachedTransform.localPosition.y, -100f );

		foreach ( var effectInfo in effectInfos )
		{
			// Each effect is sized and oriented through BoovCustomVFX when present, or simply
			// played. It is then recorded in _powerEffects so EffectUpdate keeps it on the piece.
			FXHelper.Effect effect = FXHelper.Instance.GetOrCreateEffect( effectInfo.EffectName );
			BoovCustomVFX boovCustomVFX = effect.Fx.GetComponent<BoovCustomVFX>();
			if ( boovCustomVFX )
			{
				// Previews draw at 80% of spawn scale, for example 0.8 at spawn scale 1.
				boovCustomVFX.SetVFXScale( effectInfo.PreviewEffect ? SpawnScale * 0.8f : SpawnScale );
				boovCustomVFX.SetVFXDirection( effectInfo.Power );
			}
			else
			{
				effect.Fx.Play();
			}

			effectInfo.Effect = effect;
			effectInfo.CachedTransform = effect.CachedTransform;
			_powerEffects.Add( effectInfo );
		}

		EffectUpdate();
	}

	public void EffectUpdate()
	{
		// EffectEnabled is static, so turning it off stops every piece from pinning its effects,
		// even effects started earlier.
		if ( _powerEffects.Count == 0 || !EffectEnabled )
		{
			return;
		}

		foreach ( var effectInfo in _powerEffects )
		{
			effectInfo.CachedTransform.position = _cachedTransform.position;
			if ( effectInfo.MustFollowSpriteRotation )
			{
				// Flagged effects, such as the dots from GetPowerEffects, copy the sprite's world
				// rotation.
				effectInfo.CachedTransform.rotation = _spriteTransform.rotation;
			}
		}

		if ( _effectPowerTileCreationTransform != null )
		{
			_effectPowerTileCreationTransform.position = _cachedTransform.position;
		}
	}

	public void EffectPowerTileCreationStop()
	{
		// Clears both references after recycling, so a second call does nothing.
		if ( _effectPowerTileCreation != null && _effectPowerTileCreation.Fx != null )
		{
			_effectPowerTileCreation.Fx.Stop();
			FXHelper.Instance.RecycleEffect( _effectPowerTileCreation );
			_effectPowerTileCreation = null;
			_effectPowerTileCreationTransform = null;
		}
	}

	public void EffectStop( string effectName = "", bool onKillBoov = false )
	{
		if ( FXHelper.Instance == null )
		{
			return;
		}

		// Iterating backwards keeps indexes valid while RemoveAt shrinks the list.
		for ( int i = _powerEffects.Count - 1; i >= 0; --i )
		{
			var effectInfo = _powerEffects[ i ];
			bool stopAll = string.IsNullOrEmpty( effectName );
			// With no name, stops every effect except ManualDelete ones, unless onKillBoov is set.
			// With a name, stops only effects of that name, ManualDelete or not.
			if ( ( stopAll && ( onKillBoov || !effectInfo.ManualDelete ) ) || effectInfo.EffectName == effectName )
			{
				if ( effectInfo.Effect.Fx != null )
				{
					effectInfo.Effect.Fx.Stop();
				}
				FXHelper.Instance.RecycleEffect( effectInfo.Effect );
				effectInfo.CachedTransform = null;
				effectInfo.Effect = null;
				_powerEffects.RemoveAt( i );
			}
		}

		if ( _powerEffects.Count == 0 )
		{
			_cachedTransform.localPosition = new Vector3( _cachedTransform.localPosition.x, _cachedTransform.localPosition.y, 0f );
		}
	}
	#endregion Utils

    #region Accessors
	public bool MatchesColor(Colors color)
	{
		// Uses _lastColor, the drawn color, so a Color change counts only after the next Update.
		// Rainbow on either side matches any color.
		return color == _lastColor || color == Colors.Rainbow || _lastColor == Colors.Rainbow;
	}

	public virtual bool IsObstacle()
	{
		return false;
	}

	public virtual bool IsBomb()
	{
		return false;
	}

	public bool IsRainbow()
	{
		return Color == Colors.Rainbow;
	}

	public bool WasRainbow()
	{
		// Unlike IsRainbow, this reads _originalColor, which stays Rainbow after OnLevelNewTurn
		// grants a Rainbow power.
		return _originalColor == Colors.Rainbow;
	}

	public void ResetColor()
	{
		// Restores Color to the first recorded color; does nothing while no original is known.
		if ( _originalColor != Colors.None )
		{
			Color = _originalColor;
		}
	}

    protected virtual void UpdateSprite()
	{
        // The shared material is saved before SetSprite and put back afterwards, so switching
        // sprites leaves the renderer's shared material as it was.
        Material material = CachedSpriteRenderer.sharedMaterial;
		// Picks the sprite by _lastColor, using the _On variant when highlighted or Lifted. None
		// falls back to the blue sprites.
		switch ( _lastColor )
		{
			case Colors.Purple:
				_sprite.SetSprite( (_highlight || _currentState == (int)States.Lifted) ? "Boov_Purple_On" : "Boov_purple");
				break;
			case Colors.Red:
				_sprite.SetSprite(_highlight || _currentState == (int)States.Lifted ? "Boov_Red_On" : "Boov_red" );
				break;
			case Colors.Green:
				_sprite.SetSprite(_highlight || _currentState == (int)States.Lifted ? "Boov_Green_On" : "Boov_green" );
				break;
			case Colors.Yellow:
				_sprite.SetSprite(_highlight || _currentState == (int)States.Lifted ? "Boov_Yellow_On" : "Boov_yellow" );
				break;
			case Colors.Blue:
				_sprite.SetSprite(_highlight || _currentState == (int)States.Lifted ? "Boov_Blue_On" : "Boov_blue" );
				break;
			case Colors.Orange:
				_sprite.SetSprite(_highlight || _currentState == (int)States.Lifted ? "Boov_Orange_On" : "Boov_orange" );
				break;
            case Colors.Pink:
                _sprite.SetSprite(_highlight || _currentState == (int)States.Lifted ? "Boov_Pink_On" : "Boov_pink" );
                break;
			case Colors.DarkBlue:
				_sprite.SetSprite(_highlight || _currentState == (int)States.Lifted ? "Boov_DarkBlue_On" : "Boov_DarkBlue" );
				break;
			case Colors.Rainbow:
				_sprite.SetSprite(_highlight || _currentState == (int)States.Lifted ? "Boov_Rainbow_On" : "Boov_rainbow" );
				break;
			case Colors.None:
				_sprite.SetSprite(_highlight || _currentState == (int)States.Lifted ? "Boov_Blue_On" : "Boov_blue" );
				break;
		}
        CachedSpriteRenderer.sharedMaterial = material;
    }

    private void SetItemSprite( string name )
	{
		if ( name == null )
		{
			ItemSpriteObject.SetActive( false );
		}
		else
		{
			ItemSpriteObject.SetActive( true );
			_itemSprite.SetSprite( name );
		}
	}

	public Items Item
	{
		get { return _item; }
		set
		{
			_item = value;
			// Setting either Item or TempItem refreshes the sprite from FinalItem, so a temporary
			// item shows only while no permanent item is set.
			UpdateItemVisual();
		}
	}

	public Items TempItem
	{
		get { return _tempItem; }
		set
		{
			_tempItem = value;
			UpdateItemVisual();
		}
	}

	public int SelectionIndex
	{
		get { return _selectionIndex; }
		set { _selectionIndex = value; }
	}

	public Items FinalItem
	{
		get { return _item != Items.None ? _item : _tempItem; }
	}

	public bool IsInCluster
	{
		get { return _isInCluster; }
		set { _isInCluster = value; }
	}

    /// <summary>
    /// Set in Foomp from the tutorial flag at that moment; cleared in Awake and Reset.
    /// </summary>
    public bool WasFoompedWhileInTutorial { get; protected set; }

	public string ClusterId
	{
		get { return _clusterId; }
		set { _clusterId = value; }
	}

	public Renderer CachedSpriteRenderer
	{
		get
		{
			// Found on the Sprite object on first use and cached after that.
			if ( _cachedSpriteRenderer == null )
			{
				_cachedSpriteRenderer = Sprite.renderer;
			}
			return _cachedSpriteRenderer;
		}
	}

    public LinkedListNode<Boov> NodeInLevelManagerListByColor { get; set; }
    
    public Powers Power
    {
        get { return _power; }
        set 
        { 
            // Every assignment, even of the same value, stops and restarts the power effects.
            // Foomp and UsePower write _power directly, which skips that refresh.
            _power = value;
            UpdatePowerVisual();
        }
    }

	public Powers NextPower
	{
		get { return _nextPower; }
		set 
		{
            _nextPower = value;
            UpdatePowerVisual();
		}
	}
    
	/// <summary>
	/// Gets the level state.
	/// </summary>
	/// <value>
	/// The state.
	/// </value>
	public int State
	{
		get{ return _currentState; }
	}
	
	/// <summary>
	/// The spawn scale.
	/// </summary>
	/// <value>
	/// The spawn scale.
	/// </value>
	public float SpawnScale
	{
		// Setting it also rescales the transform uniformly. GetRadius, effect sizing and the
		// Lifted and Foomping scaling all read it.
		get { return _spawnScale; }
		set
		{
			_spawnScale = value;
			CachedTransform.localScale = new Vector3( _spawnScale, _spawnScale, _spawnScale );
		}
	}

	public Damageable.DamageContext DamageContext
	{
		get { return _damageContext; }
	}
	
	public bool IsHighlighted
	{
		get{ return _highlight; }
	}

    public bool IsCandidateRotating
    {
        // This class only clears it, on OnLevelStartCascading; while it is true, Update rocks the
        // sprite.
        get;
        set;
    }

    public float TimeToSendFoompedEvent
    {
        get;
        set;
    }

	public override bool IsStable
	{
		// Any state other than Normal makes the piece unstable, as does a nonzero
		// _damageProcessCount.
		get { return _damageProcessCount == 0 && _currentState == (int)States.Normal; }
	}

    public override float GetRadius()
    {
        // For example, Radius 30 at spawn scale 1.5 gives 45, and the lane casts use 80% of that,
        // 36.
        return Radius * _spawnScale;
    }

	public static Color GetColorFromBoovColors(Colors color)
	{
		// Rainbow, DarkBlue and None have no case and return black.
		Color colorToReturn = UnityEngine.Color.black;

		switch (color)
		{
			case Colors.Blue: //#87d2ff
				colorToReturn = new Color(135.0f/255.0f, 210.0f/255.0f, 255.0f/255.0f);
				break;
			case Colors.Green: //#75d901
				colorToReturn = new Color(117.0f/255.0f, 217.0f/255.0f, 1.0f/255.0f);
				break;
			case Colors.Orange: //#ff7d02
				colorToReturn = new Color(255/255.0f, 125.0f/255.0f, 2.0f/255.0f);
				break;
			case Colors.Pink: //#ffa5f5
				colorToReturn = new Color(255/255.0f, 165.0f/255.0f, 245.0f/255.0f);
				break;
			case Colors.Yellow: //#fad728
				colorToReturn = new Color(250.0f/255.0f, 215.0f/255.0f, 40.0f/255.0f);
				break;
			case Colors.Purple: //#9b00be
				colorToReturn = new Color(155.0f/255.0f, 0.0f/255.0f, 190.0f/255.0f);
				break;
			case Colors.Red: //#ed2329
				colorToReturn = new Color(237.0f/255.0f, 35.0f/255.0f, 41.0f/255.0f);
				break;
		}

		return colorToReturn;
	}
    #endregion Accessors
	
	/// <summary>
	/// One tracked effect. EffectStart fills Effect and CachedTransform, and EffectStop clears
	/// them. ManualDelete keeps the effect through an EffectStop with no name, unless onKillBoov is
	/// set.
	/// </summary>
	public class PowerEffectInfo
	{
        public string EffectName;
        public bool MustFollowSpriteRotation;
        public bool ManualDelete;
        public FXHelper.Effect Effect = null;
        public Boov.Powers Power;
        public Transform CachedTransform = null;
        public bool PreviewEffect = false;
    }
    #region Members
	// States
	public const int StateNormal = (int)States.Normal;
	public const int StateLifted = (int)States.Lifted;
	public const int StateFoomping = (int)States.Foomping;
	public const int StateSelected = (int)States.Selected;
	/// <summary>
	/// The extra states continue after the States values 0 to 3, so all states share the single
	/// _currentState int.
	/// </summary>
	public const int StateGoToGoal = 4;
	public const int StateWaitForSynchronizedRecycle = 5;
	public const int StateAttackGorgShip = 6;

	public enum States
	{
		Normal,
		Lifted,
		Foomping,
		Selected,
	}
	
	// Color
	public enum Colors
	{
		Purple,
		Red,
		Green,
		Yellow,
		Blue,
		Orange,
		Rainbow,
        Pink,
        DarkBlue,
        None,
	}
	
	// Powers
	public enum Powers
	{
		Rainbow,
		VerticalLane,
		HorizontalLane,
		Bomb,
		Omni,
		XClear,
		None,
        CrossClear,
	}
	
	// Items
	public enum Items
	{
		Coin,
		Baby,
		None,
	}
	
	// Effects
	public static bool EffectEnabled = true;
	public static bool TextEffectEnabled = false;
	/// <summary>
	/// These three drive the Selected grow phase: a rate of 5 per second, running up to 0.4, toward
	/// 1.25 times the start scale.
	/// </summary>
	public const float FoompScalingRateMultiplier = 5.0f;
	public const float FoompScalingRateMax = 0.4f;
	public const float FoompScale = 1.25f;
	/// <summary>
	/// Also reused as the ease rate in the Foomping and StateGoToGoal cases.
	/// </summary>
	private const float _kPowerUsedCascadingDelay = 0.6f;
	public GameObject Sprite;
	public GameObject PowerSpriteObject;
	public GameObject ItemSpriteObject;
	public GameObject RainbowBoovObject;
	
	// Members
	public bool IsFoompable = true;
	public Colors Color;
	[HideInInspector]
	public List<Boov> LinkedBoovs = new List<Boov>();   
	public float TimeRateForFoomper = 1.0f;
	public float FoompVelocity = 40.0f;
	public float VelocityOnX = 20.0f;
	
	protected tk2dSprite _sprite;
	protected Transform _spriteTransform;
	private tk2dSprite _itemSprite;
	private Colors _lastColor = Colors.None;

    private bool _isInCluster;
	protected bool _highlight;
    private string _clusterId;
	protected Renderer _cachedSpriteRenderer;
	protected int _currentState;
	protected float _stateTime;
	/// <summary>
	/// Stays at -1 until Start reads the transform scale.
	/// </summary>
	private float _spawnScale = -1f;
	private float _scalingRate = 0;
	private Vector3 _vacuum;
	protected Colors _originalColor = Colors.None;
	// Foomp
	private Vector2 _foompDirection;
    // Candidate Rotation
    private float _timeSinceRotating;
    private float _candidateRotationOffset;
	// Power
	protected Powers _power = Powers.None;
	protected Powers _nextPower = Powers.None;
	// Items
	private Items _item = Items.None;
	private Items _tempItem = Items.None;

	private int _selectionIndex = -1;
	private List<KeyValuePair<tk2dSprite, float>> _spritesAlpha = new List<KeyValuePair<tk2dSprite, float>>();
	private Damageable.DamageContext _damageContext;
    private FXHelper.Effect _effectPowerTileCreation = null;
    private Transform _effectPowerTileCreationTransform = null;

    private List<PowerEffectInfo> _powerEffects = new List<PowerEffectInfo>(3);
    private List<Gorg> _gorgsToAttack = new List<Gorg>();
    /// <summary>
    /// True after the one-time UI-space setup in the Selected case; cleared only by Reset.
    /// </summary>
    private bool _initiateStateSelectedWorkDone;

    #region Lifting
    private Vector3 _cachedLiftingPosition;
    private AnimationCurve _liftingScaleCurve;
    private float _liftedHold;
    private float _liftingTime;
    private Transform _itemSpriteTransform;
    private float _itemWobblePhase;
    private Vector3 _itemOriginalLocalPos;
    #endregion

    #region Foomp
    protected GoalUI _goalui;
    protected Vector3 _goalPosition;
    protected Vector3 _goalStartScale;
    protected Vector3 _goalFinalScale;
    #endregion

    #region Layers

    protected int _defaultLayer;
    protected int _uitempLayer;
    #endregion Layers

    #region Events
    /// <summary>
    /// Each event starts with a no-op handler. OnBoovFoomped and OnBoovFoomping are static, so
    /// their subscribers hear every piece.
    /// </summary>
    public event OnBoovRecycledHandler OnBoovRecycled = ( _ ) => { };

	public static event OnBoovFoompedHandler OnBoovFoomped = ( _ ) => { };
	public static event OnBoovFoompingHandler OnBoovFoomping = ( _ ) => { };

	public delegate void OnBoovFoompedHandler( Boov boov );
	public delegate void OnBoovFoompingHandler( Boov boov );
	public delegate void OnBoovRecycledHandler( Boov boov );
    #endregion
	#endregion Members
}
