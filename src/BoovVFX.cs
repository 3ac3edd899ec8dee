/*
 * Drives a pooled particle effect that follows one tk2dSprite. The static factory builds 46 hidden
 * child sprites, and an int bit mask of VFX values selects which effects run. Callers change the
 * mask through GenerateEffect or SetNewAdditiveEffect. TransitionToEffect normalises the mask,
 * releases or claims pool slots into eight per-direction rows, plays sounds and positions
 * everything once. Each Update copies the followed sprite's frame and rotation, advances a shared
 * timer and repositions every live particle from that timer and fixed seeds. Timed effects remove
 * their own bit through the same path, and reaching None fires a one-shot end callback.
 */
using UnityEngine;

public class BoovVFX : MonoBehaviour
{
	// using a static is ugly but is the best way to do it without heavy management
	public enum VFX
	{
		/// <summary>
		/// Bits 4 and 5 hold the two standalone effects, bits 16 to 23 are the eight directions,
		/// bit 26 turns the set directions into lanes, and bit 28 is MultiBomb.
		/// </summary>
		None		= 0x00000000,
		Explosion	= 0x00000010,
		BubblePop	= 0x00000020,
		
		/// <summary>
		/// Each preset combines Directionnal with a direction set. Effect_Bomb also adds MultiBomb,
		/// which sends moving particles along random angles instead of along their lane.
		/// </summary>
		Effect_Horizontal = (Directionnal | L | R),
		Effect_SuperHorizontal = (Directionnal | UR | R | DR | DL | L | UL),
		Effect_Vertical	= (Directionnal | U | D),
		Effect_SuperVertical = (Directionnal | U | UR | DR | D | DL | UL),
		Effect_Cross = (Directionnal | U | D | L | R),
		Effect_X	= (Directionnal | UR | UL | DR | DL),
		Effect_Bomb = (Directionnal | U | UR | R | DR | D | DL | L | UL | MultiBomb),
		Effect_All		= (Directionnal | U | UR | R | DR | D | DL | L | UL),

		// mask for neighbor
		U			= 0x00010000,
		UR			= 0x00020000,
		R			= 0x00040000,
		DR			= 0x00080000,
		D			= 0x00100000,
		DL			= 0x00200000,
		L			= 0x00400000,
		UL			= 0x00800000,
		Directionnal = 0x04000000,
		AnyDirection = (U | UR | R | DR | D | DL | L | UL),

		MultiBomb	= 0x10000000, // in case we want to trigger more than one directionnal bomb
	}
	/// <summary>
	/// Lane tuning. Slot 0 of each lane pulses between BigScale and BigPulseScale near
	/// StartDistance. Slots 1 to 5 shrink from ScaleStart toward ScaleEnd while moving
	/// MovementDistance outward per cycle. StartDistance also serves as the 45-degree step between
	/// lane angles.
	/// </summary>
	const float TweakerDirectionnalScaleTime			= 1f;
	const float TweakerDirectionnalScaleStart			= 0.22f;
	const float TweakerDirectionnalScaleEnd			= 0.02f;
	const float TweakerDirectionnalBigScale				= 0.2f;
	const float TweakerDirectionnalBigPulseScale			= 0.3f;
	const float TweakerDirectionnalBigDist				= 1.0f;
	const float TweakerDirectionnalBigSpeed				= 1.5f;
	const float TweakerDirectionnalMovementTime			= 1.0f;
	const float TweakerDirectionnalMovementDistance		= 120f;
	const float TweakerDirectionnalMovementStartDistance	= 45f;

	/// <summary>
	/// The explosion lasts TweakerExplosionTime. Each particle gets a random scale and travel
	/// distance between these bounds, plus a sideways offset within plus or minus SideDist.
	/// </summary>
	const float TweakerExplosionTime		= 1f;
	const float TweakerExplosionDistanceMin	= 250.0f;
	const float TweakerExplosionDistanceMax	= 750.0f;
	const float TweakerExplosionScaleMin	= 0.05f;
	const float TweakerExplosionScaleMax	= 0.35f;
	const float TweakerExplosionSideDist	= 25f;

	/// <summary>
	/// Each pop starts after a random delay below PopDelayRatio seconds and lives PopTime seconds.
	/// The whole effect ends after 1.1 * 1.3 = 1.43 s.
	/// </summary>
	const float TweakerPopTime = 1.1f;
	const float TweakerPopScale = 0.25f;
	const float TweakerPopMinDist = 25f;
	const float TweakerPopMaxDist = 80f;
	const float TweakerPopRotationAngle = -250f;
	const float TweakerPopVerticalMoveDist = 25f;
	const float TweakerPopDelayRatio = 0.3f;


	// the max will be minor to 00111000b to have enough bit for one layer of multi bomb (to trigger more than one bomb)
	const int MaxParticle			= 40;
	const int MaxPerDirectionParticle		= 12;
	const int MaxParticlePerDir	= 5;
	const int MaxDeathParticle = 6;

	tk2dSprite		_boovSprite;
	Transform       _boovSpriteTr;
	Transform		_parentDisconected;
	Transform		_cachedTR;
	/// <summary>
	/// Parallel arrays indexed by pool slot, so _transformPool[i] is the transform of
	/// _spritePool[i].
	/// </summary>
	tk2dSprite		[] _spritePool;
	Transform		[] _transformPool;

	/// <summary>
	/// Bit i set means pool slot i is claimed and its GameObject is active.
	/// </summary>
	ulong _usedSpriteInPool	= 0x0000000000000000;
	/// <summary>
	/// Seconds since the current timed effect started. Every particle position is recomputed from
	/// this value.
	/// </summary>
	float _deltaTimeCurrent	= 0.0f;
	
	System.Action _onEffectEnded;

	bool _isDisconnected	= false;



	/// <summary>
	/// Sentinels chosen so the first Update copies the sprite's frame and rotation. A z euler angle
	/// never reads 9999.
	/// </summary>
	int _lastSpriteID = -1;
	float _lastRot = 9999;

	int	_currentEffect = (int)VFX.None;

	/// <summary>
	/// Eight rows, one per direction index from U (0) clockwise to UL (7). Each row lists claimed
	/// slots from the start, padded with -1, which the update loops read as end of row.
	/// </summary>
	int[][] DirectionParticleArray;

	/// <summary>
	/// Drawn once in Init and restarted from on every frame. Each particle therefore receives the
	/// same random values on each frame, and its path stays stable.
	/// </summary>
	uint _explosionSeed = 0;
	uint _bubblePopSeed = 0;

	// should not be call directy as it my have some dependance from the spriteEditor, better to use the Gameobject.DisconectedBoovVFX
	public static BoovVFX GetBoovVFXManager(tk2dSprite slaveSprite, Transform baseDisconectedParent)
	{
		return GeneratePool(slaveSprite, baseDisconectedParent);
	}

	/// <summary>
	/// Expects GeneratePool to have set the sprite fields first.
	/// </summary>
	void Init()
	{
        _cachedTR = transform;
		_deltaTimeCurrent = 0.0f;

		DirectionParticleArray = new int[8][];
		for (int i = 0; i < DirectionParticleArray.Length; ++i)
		{
			DirectionParticleArray[i] = new int[MaxPerDirectionParticle];
			for (int j = 0; j < DirectionParticleArray[i].Length; ++j)
				DirectionParticleArray[i][j] = -1;
		}

		_explosionSeed = (uint)Random.Range(int.MinValue + 1, int.MaxValue - 1);	
		_bubblePopSeed = (uint)Random.Range(int.MinValue + 1, int.MaxValue - 1);	
	}

	void Update()
	{
		_deltaTimeCurrent += Time.deltaTime;

		// sprite update
		if (_lastSpriteID != _boovSprite.spriteId)
		{
			// Only the 40 lane and explosion sprites mirror the followed sprite's frame; the pop
			// slots keep the BubblePop sprite.
			_lastSpriteID = _boovSprite.spriteId;
			
			for (int i = 0; i < MaxParticle; ++i)
				_spritePool[i].SetSprite(_boovSprite.Collection, _lastSpriteID);
		}
		
		// rotation update
		if (_lastRot != _boovSpriteTr.localEulerAngles.z)
		{
			_lastRot = _boovSpriteTr.localEulerAngles.z;
			// Setting local z to minus the sprite's z cancels the sprite's rotation while the pool
			// is parented to it, so lane U keeps pointing up.
			_cachedTR.localEulerAngles = new Vector3(0, 0, -_lastRot);
		}

		if (IsEffectRunning())
		{
			UpdateAllVFX();
		}
	}

    /// <summary>
    /// Replaces the whole mask and keeps whatever end callback was last set.
    /// </summary>
    public void GenerateEffect(int effectToGenerate)
    {
        TransitionToEffect(effectToGenerate);
    }

	/// <summary>
	/// setEffect true ORs the bits into the current mask, and false clears them. Every non-None
	/// call replaces the callback, even with null. Example: with Effect_Cross running, adding
	/// Explosion turns the four lanes into a burst along the same four directions.
	/// </summary>
	public void SetNewAdditiveEffect(int EffectMask, bool setEffect = true, System.Action onEffectEnded = null)
	{
		if (EffectMask == (int)VFX.None)
			return;

		_onEffectEnded = onEffectEnded;

		if (setEffect == true)
			TransitionToEffect(_currentEffect | EffectMask);
		else
			TransitionToEffect(_currentEffect & ~EffectMask);
	}

	public bool IsEffectRunning()
	{
		return !(_currentEffect == (int)VFX.None);
	}

	/// <summary>
	/// An unchanged mask is ignored. Otherwise the mask is normalised and pool slots are released
	/// for effects that stopped and claimed for effects that started. The new mask is stored and
	/// positions are computed at once.
	/// </summary>
	void TransitionToEffect(int NewEffect)
	{
		if (NewEffect == _currentEffect)
			return;

		// Normalisation: no direction bit drops Directionnal and Explosion. Explosion overrides
		// Directionnal. Neither one left drops MultiBomb and all directions. Example: Cross |
		// Explosion becomes Explosion | U | D | L | R.
		NewEffect = ((NewEffect & (int)VFX.AnyDirection) != 0x0 ? NewEffect : NewEffect & ~((int)VFX.Directionnal | (int)VFX.Explosion));
		NewEffect = ((NewEffect & (int)VFX.Explosion) != 0x0 ? NewEffect & ~(int)VFX.Directionnal : NewEffect);
		NewEffect = ((NewEffect & ((int)VFX.Directionnal | (int)VFX.Explosion)) != 0x0 ? NewEffect : NewEffect & ~((int)VFX.MultiBomb | (int)VFX.AnyDirection));

		bool directionChanged = !((NewEffect & (int)VFX.AnyDirection) == (_currentEffect & (int)VFX.AnyDirection));

		int maskDirection = (NewEffect & (int)VFX.AnyDirection) >> 16;
		bool needInit = false;

		// After the normalisation above, this count is at least 1 whenever Directionnal or
		// Explosion remains, so the divisions below never divide by zero.
		int dirNb = 0;
		for (int i = 0; i < 8; i++)
			dirNb += ((maskDirection & 1 << i) != 0) ? 1 : 0;
		
		// NewEffect != Directionnal || Explosion changed 
		if (((NewEffect & (int)VFX.Directionnal) == 0 && (_currentEffect & (int)VFX.Directionnal) != 0) ||
		    ((NewEffect & (int)VFX.Explosion) == 0 && (_currentEffect & (int)VFX.Explosion) != 0) ||
		    (directionChanged == true))
		{
			// Leaving lanes, leaving the explosion or changing the direction set frees every row
			// slot, and the blocks below then claim fresh ones.
			ClearAllDirectionnalArray();
			needInit = true;
			AudioController.Stop("sfx_boovline_start_add");
			AudioController.Stop("sfx_boovbomb_start");
		}

		// NewEffect != BubblePop
		if ((NewEffect & (int)VFX.BubblePop) == 0 && (_currentEffect & (int)VFX.BubblePop) != 0)
		{
			// Removing BubblePop frees the six pop slots 40 to 45.
			for (int i = MaxParticle; i < MaxParticle + MaxDeathParticle; ++i)
				ReleaseInstance(i);
		}

		// NewEffect = Directionnal (New or AbaortMultiBomb)
		if ((NewEffect & (int)VFX.Directionnal) != 0 && needInit == true)
		{
			// Example: Effect_Horizontal has 2 lanes, 40 / 2 = 20, capped to 6. That gives one
			// fixed slot plus MaxParticlePerDir moving slots per lane.
			int NbPerDir = MaxParticle / dirNb;
			NbPerDir = (NbPerDir > MaxDeathParticle) ? MaxDeathParticle : NbPerDir;

			for (int i = 0; i < 8; i++)
			{
				if ((maskDirection & 1 << i ) != 0)
				{
					for (int j = 0; j < NbPerDir; j++)
					{
						DirectionParticleArray[i][j] = GetFreeInstance();
					}
				}
			}

			// Lanes follow the sprite, so the pool is reattached if a pop had detached it.
			Reconnect();
			AudioController.Play("sfx_boovline_start_add");
			AudioController.Play("sfx_boovbomb_start");
		}

		// NewEffect = EXPLOSION
		if ((NewEffect & (int)VFX.Explosion) != 0 && needInit == true)
		{
			// Example: a Cross explosion gets 40 / 4 = 10 slots per row. All eight directions get
			// 5 each, using all 40 slots.
			int NbPerDir = MaxParticle / dirNb;
			NbPerDir = (NbPerDir <= MaxPerDirectionParticle) ? NbPerDir : MaxPerDirectionParticle;

			for (int i = 0; i < 8; i++)
			{
				if ((maskDirection & 1 << i ) != 0)
				{
					for (int j = 0; j < NbPerDir; j++)
					{
						DirectionParticleArray[i][j] = GetFreeInstance();
					}
				}
			}

			AudioController.Play("sfx_boovbomb_explode");
			// The explosion is timed from zero and removes itself once the timer reaches
			// TweakerExplosionTime.
			_deltaTimeCurrent = 0.0f;
		}

		// NEW BubblePop
		if ((NewEffect & (int)VFX.BubblePop) != 0 && (_currentEffect & (int)VFX.BubblePop) == 0)
		{
			// Claims every slot in the pop range (category 1).
			for (int i = MaxParticle; i < MaxParticle + MaxDeathParticle; ++i)
				GetFreeInstance(1);

			AudioController.Play("sfx_balloon_inflate");
			AudioController.Play("sfx_floomp_spawn");
			_deltaTimeCurrent = 0.0f;
			// Reattaching first lets Disconnect run even when already detached. The pops stay at
			// the sprite's current world position instead of following it.
			Reconnect();
			Disconnect();
		}
		
		// Reaching None puts the pool back under the sprite and fires the callback exactly once.
		if (NewEffect == (int)VFX.None && _currentEffect != (int)VFX.None)
		{
			Reconnect();

			if (_onEffectEnded != null)
			{
				_onEffectEnded();
				_onEffectEnded = null;
			}
		}

		_currentEffect = NewEffect;

		// Positions the newly claimed particles in the same call, with the timer possibly just
		// reset to zero.
		UpdateAllVFX();
	}






	/// <summary>
	/// Runs one branch per active bit. Each branch is a pure function of _deltaTimeCurrent and the
	/// seeds. The timed branches remove their own bit and return.
	/// </summary>
	void UpdateAllVFX()
	{
		if ((_currentEffect & (int)VFX.Directionnal) != 0x0)
		{
			float alphaTimer		= TweakerDirectionnalScaleTime;
			float distTimer		= (1f / TweakerDirectionnalMovementTime);
			float scaleStartMax = TweakerDirectionnalBigScale;
			float scaleStartMin = TweakerDirectionnalBigScale;

			bool RandomDir		= (_currentEffect & (int)VFX.MultiBomb) != 0x0;
			uint seed			= _explosionSeed;

			// Two phases half a cycle apart. Odd lanes use the first and even lanes the second, so
			// neighbouring fixed particles pulse in alternation.
			float BigbeatT		= ((_deltaTimeCurrent) % 1.0f) * distTimer;
			float BigbeatT2		= ((_deltaTimeCurrent + 0.5f) % 1.0f) * distTimer;
			float BigbeatDist	= Mathf.Sin(BigbeatT * 360f * Mathf.Deg2Rad);
			float BigbeatDist2	= Mathf.Sin(BigbeatT2 * 360f * Mathf.Deg2Rad);
			float BigbeatScaleT = (_deltaTimeCurrent * TweakerDirectionnalBigSpeed) % 1.0f * alphaTimer;
			float BigbeatScaleT2 = ((_deltaTimeCurrent * TweakerDirectionnalBigSpeed) + 0.5f) % 1.0f * alphaTimer;
			
			int mask = _currentEffect >> 16;
			
			for (int i = 0; i < 8; i++)
			{
				if ((mask & (1 << i)) == 0)
					continue;
				
				int node;
				
				// fixed big
				node = DirectionParticleArray[i][0];
				
				// Lane i points i * 45 degrees clockwise from up, with x = sin and y = cos. For i
				// = 2, sin is 1 and cos is 0, pointing right.
				float tmp1 = Mathf.Deg2Rad * (i * TweakerDirectionnalMovementStartDistance);
				float tmp2 = Mathf.Sin(tmp1);
				float tmp3 = Mathf.Cos(tmp1);
				if (node != -1)
				{
					float scaleSize = Mathf.Sin(((i & 1) == 1 ? BigbeatScaleT : BigbeatScaleT2) * 180f * Mathf.Deg2Rad);
					// Scale runs from 0.2 to 0.3 on a half sine, and distance wobbles between 44
					// and 46.
					float scale = (TweakerDirectionnalBigPulseScale - TweakerDirectionnalBigScale) * (scaleSize) + TweakerDirectionnalBigScale;
					
					float dist = TweakerDirectionnalMovementStartDistance + TweakerDirectionnalBigDist * ((i & 1) == 1 ? BigbeatDist : BigbeatDist2);
					
					_transformPool[node].localScale = new Vector3(scale, scale, 1.123456789f);
					_transformPool[node].localPosition = new Vector3(dist * tmp2 , dist * tmp3, 0.1f);
				}

				for (int j = 1; j <= MaxParticlePerDir; ++j)
				{
					node = DirectionParticleArray[i][j];
					
					if (node == -1)
						break;
					
					// Slot j is offset 0.2 * j in phase. Example: t = 0.3, j = 1 gives phase 0.5,
					// scale 0.22 - 0.1 = 0.12 and distance 45 + 60 = 105. The scale is clamped at
					// 0.001.
					float currentTimeScale = (_deltaTimeCurrent + (scaleStartMax * j)) % 1.0f;
					float scale = -0.2f * (currentTimeScale * alphaTimer) + TweakerDirectionnalScaleStart;
					scale = scale < 0.001f ? 0.001f : scale;
					
					float currentTimeDist = (_deltaTimeCurrent + (scaleStartMin * j)) % 1.0f;
					float dist = TweakerDirectionnalMovementDistance * (currentTimeDist * distTimer) + TweakerDirectionnalMovementStartDistance;

					// With MultiBomb each moving particle takes a seeded random angle instead. Its
					// distance starts at 0 instead of 45.
					if (RandomDir == true)
					{
						tmp1 = Mathf.Deg2Rad * GetRandomRationFromSeed(seed, out seed) * 360f;
						tmp2 = Mathf.Sin(tmp1);
						tmp3 = Mathf.Cos(tmp1);
						
						dist -= TweakerDirectionnalMovementStartDistance;
					}
					
					_transformPool[node].localScale = new Vector3(scale, scale, 1.123456789f);
					_transformPool[node].localPosition = new Vector3(dist * tmp2 , dist * tmp3, TweakerDirectionnalBigScale * 1.0f);
				}
			}
		}


		if ((_currentEffect & (int)VFX.Explosion) != 0x0)
		{
			// time to deactivate the explosion
			if (_deltaTimeCurrent >= TweakerExplosionTime)
			{
				SetNewAdditiveEffect((int)VFX.Explosion, false, _onEffectEnded);
				return;
			}

			bool RandomDir		= (_currentEffect & (int)VFX.MultiBomb) != 0x0;
			bool explosionAllDir = (_currentEffect & (int)VFX.AnyDirection) == (int)VFX.AnyDirection;
			
			float distMultiplier = RandomDir ? TweakerDirectionnalBigScale : 1.0f; // for the multiExplosion to shrink the normal explosion to create the rainylike sphere
			float explosionAlpha = RandomDir ? 0.7f : 1.0f;	// for the multiExplosion to shrink the normal explosion to create the rainylike sphere

			// convert the useless Rand in seed
			uint seed	= _explosionSeed;
			uint seed2	= _explosionSeed;

			float lastAlpha = 1.0f;
			
			lastAlpha = 1.0f - lastAlpha;
			lastAlpha *= lastAlpha;
			lastAlpha = 1.0f - lastAlpha;

			// lastAlpha works out to 1, so alpha is the ease-out 1 - (1 - t)^2. Example: t = 0.5
			// gives 0.75.
			float alpha = _deltaTimeCurrent * lastAlpha;
			alpha = 1.0f - alpha;
			alpha *= alpha;
			alpha = 1.0f - alpha;

			// Fades linearly once alpha passes 0.8. Example: t = 0.8 gives alpha 0.96 and fadeOut
			// 1 - 0.16 * 5 = 0.2, reaching 0 at t = 1.
			float fadeOut = alpha > 0.8 ? 1.0f - (alpha - 0.8f) * 5.0f : 1.0f;
			fadeOut *= explosionAlpha;	// for the multiExplosion to shrink the normal explosion to create the rainylike sphere
			
			int mask		= _currentEffect >> 16;
			
			for (int i = 0; i < 8; i++)
			{
				// the directionAray exist !
				if ((mask & (1 << i)) == 0)
					continue;
				
				// dir
				float tmp			= i * TweakerDirectionnalMovementStartDistance;
				float tmp1			= Mathf.Deg2Rad * tmp;
				float dirTempSin	= Mathf.Sin(tmp1);
				float dirTempCos	= Mathf.Cos(tmp1);
				
				float tmp2			= Mathf.Deg2Rad * (90.0f + tmp);
				float tmp2Sin		= Mathf.Sin(tmp2);
				float tmp2Cos		= Mathf.Cos(tmp2);
				
				// A burst in all eight directions gets no sideways offset.
				if (explosionAllDir)
				{
					tmp2Sin = tmp2Cos = 0.0f;
				}
				
				
				// build the seed
				seed = ((seed << i) | (seed >> (32 - i)));

				for (int j = 0; j < DirectionParticleArray[i].Length; ++j)
				{
					int node = DirectionParticleArray[i][j];
					
					if (node == -1)
						break;
					
					// Per particle: scale in [0.05, 0.35) times fadeOut, distance in [250, 750)
					// times alpha and the multiplier, and side offset in [-25, 25) along the
					// lane's perpendicular.
					float scale			= (TweakerExplosionScaleMin + GetRandomRationFromSeed(seed, out seed) * (TweakerExplosionScaleMax - TweakerExplosionScaleMin)) * fadeOut;
					float distFinal		= (TweakerExplosionDistanceMin + GetRandomRationFromSeed(seed, out seed) * (TweakerExplosionDistanceMax - TweakerExplosionDistanceMin)) * alpha * distMultiplier;
					float randomSide	= GetRandomRationFromSeed(seed, out seed) * TweakerExplosionSideDist * 2.0f - TweakerExplosionSideDist;

					if (RandomDir == true)
					{
						// Random angles come from a separate seed chain, so they do not disturb
						// the scale and distance draws.
						tmp1	= Mathf.Deg2Rad * GetRandomRationFromSeed(seed2, out seed2) * 360f;
						dirTempSin	= Mathf.Sin(tmp1);
						dirTempCos	= Mathf.Cos(tmp1);
					}
					
					_transformPool[node].localPosition = new Vector3( distFinal * dirTempSin + randomSide * tmp2Sin , distFinal * dirTempCos + randomSide * tmp2Cos, TweakerDirectionnalBigScale);
					_transformPool[node].localScale = new Vector3(scale, scale, 1.123456789f);		
				}
			}
		}

		if ((_currentEffect & (int)VFX.BubblePop) != 0x0)
		{
			// Ends after the longest delay plus one pop lifetime, 1.43 s.
			if (_deltaTimeCurrent > TweakerPopTime * (1.0f + TweakerPopDelayRatio))
			{
				SetNewAdditiveEffect((int)VFX.BubblePop, false, _onEffectEnded);
				return;
			}
			
			// convert the useless Rand in seed
			uint seed = _bubblePopSeed;
			
			float TempSpeed	= 1.0f / TweakerPopTime;
			
			// Shifting by MaxParticle puts pop slot 40 + i at bit i.
			ulong tempMask	= _usedSpriteInPool >> MaxParticle;
			
			for (int i = 0; i < MaxDeathParticle; ++i)
			{
				// i need to check if there is a particle here
				if (((ulong)tempMask & (1ul << i)) == 0)
					continue;
				
				int node = i + MaxParticle;

				float randomTime = GetRandomRationFromSeed(seed, out seed);
				
				// The transition resets the timer and calls this at once, so per-pop alpha in
				// [0.45, 0.95) is set only on that first pass.
				if (_deltaTimeCurrent == 0.0f)
				{
					float tmpAlpha = randomTime * 0.5f + 0.45f;
					_spritePool[node].color = new Color(1, 1, 1, tmpAlpha);
				}
				
				// A pop is hidden at scale 0 before its delay and after its lifetime.
				float randomStartTime = TweakerPopDelayRatio * GetRandomRationFromSeed(seed, out seed);
				if (_deltaTimeCurrent < randomStartTime || _deltaTimeCurrent > randomStartTime + TweakerPopTime)
				{
					_transformPool[node].localScale = new Vector3(0.0f, 0.0f, 1.123456789f);
					// Advances the seed by one 15-bit rotation while the pop is hidden.
					GetRandomRationFromSeed(seed, out seed, 5);
				}
				else
				{
					float dTime = (_deltaTimeCurrent - randomStartTime);
					float currentTimeScale = dTime * TempSpeed;
					
					bool fadeoOut = dTime > TweakerPopTime * 0.75f;
					
					// A cubic ease, so the 25-unit rise is slow at first. At dTime = 0.55, (0.5)^3
					// gives 3.1 units.
					currentTimeScale = currentTimeScale * currentTimeScale * currentTimeScale;
					
					float angle = Mathf.Deg2Rad * GetRandomRationFromSeed(seed, out seed) * 360.0f;
					float dirTempSin	= Mathf.Sin(angle);
					float dirTempCos	= Mathf.Cos(angle);
					
					// A random start angle plus a turn of -250 degrees over one lifetime.
					float rotation = GetRandomRationFromSeed(seed, out seed) * 360f + TweakerPopRotationAngle * TempSpeed * dTime;
					float distFinal = (TweakerPopMaxDist - TweakerPopMinDist) * GetRandomRationFromSeed(seed, out seed);

					// Base scale lies in [0.125, 0.375). After 0.825 s it is multiplied by (1 -
					// dTime / 1.1) * 4, which is 1 at 0.825 s and 0 at 1.1 s.
					float scaleFinal = ((TweakerPopScale * GetRandomRationFromSeed(seed, out seed)) + (TweakerPopScale * 0.5f /* minScaleRatio*/)) * (fadeoOut ? (1.0f - (dTime * TempSpeed)) * 4.0f : 1.0f);
					
					_transformPool[node].localPosition = new Vector3(distFinal * dirTempSin , distFinal * dirTempCos + TweakerPopVerticalMoveDist * currentTimeScale, -0.1f);
					_transformPool[node].localEulerAngles = new Vector3(0f, 0f, rotation);
					_transformPool[node].localScale = new Vector3(scaleFinal, scaleFinal, 1.123456789f);
				}
			}
		}
	}


	
	
	
	//static management
	
	static BoovVFX GeneratePool(tk2dSprite slaveSprite, Transform baseDisconectedParent)
	{
		// static to generate the gameObject
		GameObject go = new GameObject();

		// Builds a root named Particle Pool under the sprite with 46 inactive children. A null
		// disconnect parent falls back to the sprite's own transform.
		BoovVFX pool = go.AddComponent<BoovVFX>() as BoovVFX;

		// they re static function but access the instance 
		// this way i'm sure this is this instance that initialize buffers
		pool._boovSprite		= slaveSprite;
		pool._boovSpriteTr		= slaveSprite.transform;
		pool._parentDisconected = (baseDisconectedParent == null) ? pool._boovSpriteTr : baseDisconectedParent;
		
		Transform transform = go.transform;
		transform.name = "Particle Pool";
		transform.parent = slaveSprite.transform;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale	= Vector3.one;
		
		Transform poolRootTr = transform;
		
		// gen particle system pool
		pool._spritePool = new tk2dSprite[MaxParticle + MaxDeathParticle];
		pool._transformPool = new Transform[MaxParticle + MaxDeathParticle];
		for (int i = 0; i < (MaxParticle + MaxDeathParticle); ++i)
		{
			go = new GameObject();
			transform = go.transform;
			
			pool._transformPool[i] = transform;
			transform.parent = poolRootTr;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale    = Vector3.one;
			pool._spritePool[i]		= go.AddComponent<tk2dSprite>();
			pool._spritePool[i].scale = Vector3.one;
			
			// Slots 0 to 39 copy the sprite's current frame, and slots 40 to 45 use the
			// collection's BubblePop sprite.
			if (i < MaxParticle)
			{
				pool._spritePool[i].SetSprite(slaveSprite.Collection, slaveSprite.spriteId);
				transform.name = "Particle" + i;
			}
			else
			{
				pool._spritePool[i].SetSprite(slaveSprite.Collection, slaveSprite.GetSpriteIdByName("BubblePop"));
				transform.name = "BubblePop" + (i - MaxParticle);
			}
			
			go.SetActive(false);
        
		}
		
		// Init runs only after all fields and pools exist.
		pool.Init();
		return pool;
	}
	
	void ClearAllDirectionnalArray()
	{
		// Frees every row entry and resets it to -1. ReleaseInstance ignores -1 entries.
		for (int i = 0; i < DirectionParticleArray.Length; ++i)
		{
			for (int j = 0; j < DirectionParticleArray[i].Length; ++j)
			{
				ReleaseInstance(DirectionParticleArray[i][j]);
				DirectionParticleArray[i][j] = -1;
			}
		}
	}


	
	/// <summary>
	/// Returns the seed's low 10 bits divided by 1024, a value in [0, 1023/1024]. It outputs the
	/// seed rotated left by 3 * shiftNB bits. Example: low bits 512 give 0.5.
	/// </summary>
	static float GetRandomRationFromSeed(uint inSeed, out uint outSeed, int shiftNB = 1)
	{
		int RandA = (3 * shiftNB) & 0x1F;
		
		const int MaxMask = 0x3FF;
		const float UnityRand = 1.0f / (MaxMask + 1);
		
		float distSeed = (float)(inSeed & MaxMask);
		outSeed = ((inSeed << RandA) | (inSeed >> (32 - RandA)));
		
		distSeed *= UnityRand;		
		return distSeed;
	}

	void Disconnect()
	{
		// Moves the pool under the disconnect parent at the sprite's world position, so it no
		// longer follows the sprite.
		if (_isDisconnected)
			return;

		_cachedTR.parent			= _parentDisconected;
		_cachedTR.position			= _boovSpriteTr.position;
        _cachedTR.localRotation		= Quaternion.identity;
        _cachedTR.localScale		= Vector3.one;
		_isDisconnected = true;
	}

	void Reconnect()
	{
		// Puts the pool back under the sprite at zero local offset.
		if (!_isDisconnected)
			return;
		
		_cachedTR.parent = _boovSpriteTr;
        _cachedTR.localPosition		= Vector3.zero;
        _cachedTR.localRotation		= Quaternion.identity;
        _cachedTR.localScale        = Vector3.one;
		_isDisconnected = false;
	}
	
	//all pool manage directly in the set
	int GetFreeInstance(int category = 0)
	{
		// Category 0 scans slots 0 to 39, and category 1 scans slots 40 to 45. The first clear bit
		// is claimed and its object activated. -1 means the range is full.
		if (_usedSpriteInPool == 0xFFFFFFFFFFFFFFFF)
		{
			return -1;
		}
		
		int start	= 0;			
		int end		= MaxParticle;
		
		if (category == 1)
		{
			start		= MaxParticle;			
			end			= MaxParticle + MaxDeathParticle;
		}
		
		for (int i = start; i < end; ++i)
		{
			if ((_usedSpriteInPool & (1ul << i)) == 0x0)
			{
				_usedSpriteInPool |= (1ul << i);
				_spritePool[i].gameObject.SetActive(true);
				return i;
			}
		}
		
		return -1;
	}
	
	void ReleaseInstance(int index)
	{
		// Negative indices, the -1 row padding, are ignored.
		if (index < 0)
			return;
		
		_usedSpriteInPool &= ~(1ul << index);
		_spritePool[index].gameObject.SetActive(false);
	}
}
