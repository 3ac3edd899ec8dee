/*
 * Drives this character's special ability, mood colouring and reactive animations. While idle,
 * Update plays random idle, cheering and nervous animations. A click passes through SetState into
 * ChoosingBoov, where the stripe colour changes every 1.5 seconds and the next mouse press picks
 * the shown colour, releases the tile ball and starts HighlightBoovsGizmo to damage each Boov
 * returned for that colour. Mood is read each frame from the animator's current state hash and
 * shown by blending the skin material between two private scratch materials, while the tile ball
 * follows along through the events SpawnTileBall subscribes it to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Oh : Character
{
	/// <summary>
	/// These events start with an empty handler, so raising them works without subscribers;
	/// OnGravityGizmoEnd has none, which is why it is null-checked before use.
	/// </summary>
	public event Action OnCharacterReady = (() => { });
	public event Action OnBoovMoveUsed = (() => { });
	public event Action<Color> OnTileColourChange = ((Color _) => { });
	public event Action OnColourPicked = (() => { });
	public event Action OnGravityGizmoEnd;
	public event Action OnTileLaunched = (() => { });
	public GravityBall TileBall;
	public Material MaterialQualityHigh;
	public Material MaterialQualityLow;
	/// <summary>
	/// Indexed by the OhMoods value, so it needs at least six entries; entry 4 is the Stripes
	/// material and entry 5 the Normal one, and their shaders are compared against the skin
	/// material to tell which look is active.
	/// </summary>
	public List<Material> MoodMaterials = new List<Material>();
	public Material BaseStripeMaterial;
	public int SkinMaterialIndex;
	public int EyesMaterialIndex;
	/// <summary>
	/// Private animator state hashes, built in SetNameHashes from full layer paths and compared
	/// with the layer-0 nameHash to decide mood, visibility of the special move and whether the
	/// character is standing still or moved out.
	/// </summary>
	private Oh.OhStates _currentState;
	private Oh.OhMoods _currentMood;
	private GravityBall _tileBall;
	private Animator _tileBallAnimator;
	private int _specialAbilityStartState;
	private int _specialAbilityLoopState;
	private int _releasedState;
	private int _nervousInState;
	private int _nervousState;
	private int _failInState;
	private int _failLoopState;
	private int _failOutState;
	private int _restartState;
	private int _victoryStateShort;
	private int _victoryStateMedium;
	private int _victoryStateLong;
	private int _excitedState;
	private int _pokeHeadState;
	private int _pokeBellyState;
	private int _sideWayInState;
	private int _sideWayLoopState;
	private int _sideWayOutState;
	private int _standingStillState;
	private bool _onGameEndAnimation;
	/// <summary>
	/// _time, _fadeDuration and _lerpRatio drive the skin blend in UpdateMoodColor: the ratio is
	/// elapsed time divided by the duration, so with a 0.5 second fade, 0.25 seconds in gives a
	/// ratio of 0.5.
	/// </summary>
	private float _fadeDuration;
	private float _time;
	private float _lerpRatio;
	/// <summary>
	/// Private copies of MaterialQualityHigh used only as the start and end of the blend; their
	/// shader and properties are overwritten every time a new blend begins.
	/// </summary>
	private Material _lerpMaterialStart;
	private Material _lerpMaterialEnd;
	private List<Boov.Colors> _colors;
	private float _colorTime;
	/// <summary>
	/// Seconds between stripe colour changes while stripes are shown and no colour has been picked
	/// yet.
	/// </summary>
	private float _colorTimeInterval = 1.5f;
	private Boov.Colors _randomColor;
	/// <summary>
	/// Starts as None so a press in ChoosingBoov is ignored until the first colour has been shown.
	/// </summary>
	private Boov.Colors _currentStripeColor = Boov.Colors.None;
	private Boov.Colors _pickedColor;
	/// <summary>
	/// Set while the ability animation plays and cleared on the release animation; while set, any
	/// mood change is forced to Stripes.
	/// </summary>
	private bool _StripeFlag;
	/// <summary>
	/// Set once a colour is picked, freezing the stripe colour until ResetMoodFlags clears it.
	/// </summary>
	private bool _stopColorSwitch;
	private float _timeLastIdleAnimation;
	public override string Id
	{
		get
		{
			return Character.kOh;
		}
	}
	public override string SpecialMovePurchasableId
	{
		get
		{
			return "OhAbilityRefill";
		}
	}
	protected override void Awake()
	{
		base.Awake();
		this.SetEyesShader(Shader.Find("Custom/BasicRim"));
		// Both scratch materials are separate instances, so writing into them never alters the
		// high quality asset itself.
		this._lerpMaterialStart = (UnityEngine.Object.Instantiate(this.MaterialQualityHigh) as Material);
		this._lerpMaterialEnd = (UnityEngine.Object.Instantiate(this.MaterialQualityHigh) as Material);
		this.SetSkinMaterial(UnityEngine.Object.Instantiate(this.SkinnedMeshRenderer.sharedMaterials[this.SkinMaterialIndex]) as Material);
		// This second call decides the final skin material: the low quality one on low-end
		// devices, otherwise the high quality one.
		this.SetSkinMaterial((!DeviceInfo.IsLowEndDevice()) ? this.MaterialQualityHigh : this.MaterialQualityLow);
		this.ResetMaterials();
		this.SetAnimationEvents();
		this.Animator = base.gameObject.GetComponentInChildren<Animator>();
		this.SetNameHashes();
		this.SpecialMoveRatio = (float)HomePlayerProfile.BoovMoves.GetBoovMoveRatio(Character.kOhSpecialAbility);
		GameHUD.Instance.SetPowerMoveText(SellariaLocalization.Instance.GetValue("OhPowerMove_Activated_Message"));
	}
	protected override void Start()
	{
		// Colours must be loaded before SpawnTileBall, which draws the ball's first colour from
		// them.
		base.Start();
		this.GetColors();
		this.SpawnTileBall();
		Color color = new Color32(149, 149, 199, 255);
		// The same neutral stripe colour is written by ChangeMood and ResetMaterials, so every
		// reset returns to this look.
		this.SkinnedMeshRenderer.sharedMaterials[this.SkinMaterialIndex].SetColor("_StripesColor", color);
		this.SkinnedMeshRenderer.sharedMaterials[this.SkinMaterialIndex].SetColor("_Color", color);
	}
	public override void Reset()
	{
		base.Reset();
		this._currentState = Oh.OhStates.Idle;
		this._onGameEndAnimation = false;
		this._lerpRatio = 1f;
		// The ability charge is reloaded from the player profile, which Update writes back each
		// frame while the move is unlocked.
		this.SpecialMoveRatio = (float)HomePlayerProfile.BoovMoves.GetBoovMoveRatio(Character.kOhSpecialAbility);
	}
	protected override void Update()
	{
		base.Update();
		if (HomePlayerProfile.BoovMoves.IsBoovMoveUnlocked(Character.kOhSpecialAbility))
		{
			this._specialMoveUnlocked = true;
			HomePlayerProfile.BoovMoves.SetBoovMoveRatio(Character.kOhSpecialAbility, this.SpecialMoveRatio);
		}
		else
		{
			this._specialMoveUnlocked = false;
		}
		this.UpdateMoodColor();
		// _colorTime adds frame time while stripes are cycling; once it passes 1.5 seconds the
		// colour changes and the timer restarts, so at 60 frames per second that is roughly every
		// 90 frames.
		if (!this._stopColorSwitch && this._StripeFlag)
		{
			this._colorTime += Time.deltaTime;
			if (this._colorTime > this._colorTimeInterval)
			{
				this.UpdateStripeColor();
				this._colorTime = 0f;
			}
		}
		switch (this._currentState)
		{
		case Oh.OhStates.Idle:
			if (LevelManager.Instance.CurrentState == LevelManager.GameLogicStates.Ended)
			{
				// After the level ends, a highscore idle only plays while highscores are visible
				// and the character stands still, with a 0.5 percent chance per frame.
				if (LevelManager.Instance.HighscoresAreVisible && UnityEngine.Random.Range(0f, 1f) < 0.005f && this.IsStandingStill())
				{
					this.PlayFacebookIdle();
				}
			}
			else
			{
				// After more than 20 seconds without a touch the cheering trigger fires and the
				// timer is reset so it does not fire every frame.
				if (LevelManager.Instance.TimeSinceTouch > 20f)
				{
					this.PlayCheering();
					LevelManager.Instance.TimeSinceTouch = 0f;
				}
				this.UpdateNervous();
				// The wait threshold is redrawn every frame as 10 to 14 whole seconds, since the
				// integer Range excludes its maximum; the trigger then picks Trigger_Idle01 to
				// Trigger_Idle03.
				if (this.IsStandingStill() && Time.time - this._timeLastIdleAnimation > (float)UnityEngine.Random.Range(10, 15) && UnityEngine.Random.Range(0f, 1f) < 0.005f)
				{
					this.Animator.SetTrigger(string.Format("Trigger_Idle0{0}", UnityEngine.Random.Range(1, 4)));
					this._timeLastIdleAnimation = Time.time;
				}
			}
			break;
		case Oh.OhStates.Ready:
			break;
		case Oh.OhStates.ChoosingBoov:
			// Leaving ChoosingBoov for Idle when the level ends runs OnStateChanged's Idle path,
			// which clears the ready flags and restores colours.
			if (LevelManager.Instance.CurrentState == LevelManager.GameLogicStates.Ended)
			{
				this.SetState(Oh.OhStates.Idle);
				return;
			}
			// GetMouseButton is true for every frame the button is held, so the first held frame
			// after a colour has appeared picks whatever colour is shown at that moment.
			if (Input.GetMouseButton(0) && this._currentStripeColor != Boov.Colors.None)
			{
				this.OnColourPicked();
				this._stopColorSwitch = true;
				this._pickedColor = this._currentStripeColor;
				this.PlayReleased();
				// The coroutine runs by name and gets the picked colour; the highlight and damage
				// follow after its own delays.
				base.StartCoroutine("HighlightBoovsGizmo", this._pickedColor);
				this.SpecialAbilityUsed();
				// Returning to Idle triggers the happy animation and the delayed colour reset in
				// OnStateChanged.
				this.SetState(Oh.OhStates.Idle);
				GameHUD.Instance.SlidePowerupsToTheRight();
			}
			break;
		}
	}
	public override void OnClick()
	{
		// Clicks are ignored unless idle, so the ability cannot be started again while a colour is
		// being chosen or while in Ready.
		if (this._currentState == Oh.OhStates.Idle)
		{
			this.Animator.SetBool("Bool_Nervous", false);
			this.ActivateSpecialMove();
		}
	}
	protected override void SpecialAbilityUsed()
	{
		base.SpecialAbilityUsed();
		AudioController.Play("sfx_oh_powerup");
	}
	protected override void ActivateSpecialMove()
	{
		base.ActivateSpecialMove();
		this.SetState(Oh.OhStates.ChoosingBoov);
		GameHUD.Instance.SlidePowerupsToTheLeft();
		if (this.OnCharacterReady != null)
		{
			this.OnCharacterReady();
		}
	}
	/// <summary>
	/// The special move is hidden while activation is disabled, while moved sideways, during any
	/// fail or restart state, and while the ability animation itself is playing.
	/// </summary>
	public override bool MustHideSpecialMove()
	{
		int nameHash = this.Animator.GetCurrentAnimatorStateInfo(0).nameHash;
		return this.SpecialMoveActivationDisabled || this.IsMovedOut() || nameHash == this._failInState || nameHash == this._failLoopState || nameHash == this._failOutState || nameHash == this._restartState || nameHash == this._specialAbilityStartState || nameHash == this._specialAbilityLoopState;
	}
	protected override void ReactivateSpecialMove()
	{
		this.Animator.SetBool("Bool_Ready", true);
		this._tileBallAnimator.SetBool("Bool_Ready", true);
		this.SetState(Oh.OhStates.ChoosingBoov);
	}
	protected override void DeactivateSpecialMove()
	{
		// Moving to Ready leaves both animators out of their ready pose, and ChangeMood does not
		// refresh the blend materials while in this state.
		SellariaAudioManager.PlayEvent("AudioObjectEvent_PowerUp_Select_Off", null);
		this.Animator.SetBool("Bool_Ready", false);
		this._tileBallAnimator.SetBool("Bool_Ready", false);
		this.SetState(Oh.OhStates.Ready);
	}
	/// <summary>
	/// Mood is chosen from the current animator state in priority order: excited or victory, then
	/// fail, nervous, poke, ability, and released; anything else is Normal.
	/// </summary>
	private void UpdateMoodColor()
	{
		Oh.OhMoods ohMoods = Oh.OhMoods.Normal;
		int nameHash = this.Animator.GetCurrentAnimatorStateInfo(0).nameHash;
		if (nameHash == this._excitedState || nameHash == this._victoryStateShort || nameHash == this._victoryStateMedium || nameHash == this._victoryStateLong)
		{
			ohMoods = Oh.OhMoods.Orange;
		}
		else if (nameHash == this._failInState || nameHash == this._failLoopState)
		{
			ohMoods = Oh.OhMoods.Blue;
		}
		else if (nameHash == this._nervousInState || nameHash == this._nervousState)
		{
			ohMoods = Oh.OhMoods.Yellow;
		}
		else if (nameHash == this._pokeHeadState || nameHash == this._pokeBellyState)
		{
			ohMoods = Oh.OhMoods.Red;
		}
		else if ((nameHash == this._specialAbilityLoopState || nameHash == this._specialAbilityStartState) && LevelManager.Instance.CurrentState != LevelManager.GameLogicStates.Ended)
		{
			ohMoods = Oh.OhMoods.Stripes;
			this._StripeFlag = true;
		}
		else if (nameHash == this._releasedState)
		{
			this._StripeFlag = false;
			// This is raised on every frame the animator stays in the released state, resetting
			// the tile ball each time.
			if (this.OnTileLaunched != null)
			{
				this.OnTileLaunched();
			}
		}
		if (this._currentMood != ohMoods)
		{
			// While stripes are active, any other mood change is replaced with Stripes, so the
			// stripes stay until the release state or ResetMoodFlags clears the flag.
			if (this._StripeFlag)
			{
				ohMoods = Oh.OhMoods.Stripes;
			}
			this.ChangeMood(ohMoods);
		}
		this._time += Time.deltaTime;
		// The blend runs until the ratio passes 1, so its last step can use a ratio slightly above
		// 1 before the blend stops.
		if (this._lerpRatio <= 1f)
		{
			this._lerpRatio = this._time / this._fadeDuration;
			this.SkinnedMeshRenderer.sharedMaterials[this.SkinMaterialIndex].Lerp(this._lerpMaterialStart, this._lerpMaterialEnd, this._lerpRatio);
		}
	}
	/// <summary>
	/// Starts a new blend from the current skin look toward the material for newMood; non-normal
	/// moods fade in 0.5 seconds and Normal in 1 second.
	/// </summary>
	private void ChangeMood(Oh.OhMoods newMood)
	{
		this._currentMood = newMood;
		this._time = 0f;
		this._lerpRatio = 0f;
		this._fadeDuration = ((newMood != Oh.OhMoods.Normal) ? 0.5f : 1f);
		Material material = this.SkinnedMeshRenderer.sharedMaterials[this.SkinMaterialIndex];
		// In Ready the scratch materials are not refreshed, so the skin is reset to whatever start
		// material the previous blend used.
		if (this._currentState != Oh.OhStates.Ready)
		{
			Material material2;
			// Returning to Normal while the skin uses the stripes shader targets
			// BaseStripeMaterial instead of the Normal mood material.
			if (newMood == Oh.OhMoods.Normal && material.shader == this.MoodMaterials[4].shader)
			{
				material2 = this.BaseStripeMaterial;
			}
			else
			{
				material2 = this.MoodMaterials[(int)newMood];
				if (newMood == Oh.OhMoods.Stripes)
				{
					Color color = new Color32(149, 149, 199, 255);
					material2.SetColor("_StripesColor", color);
					material2.SetColor("_Color", color);
					material.SetColor("_StripesColor", color);
					material.SetColor("_Color", color);
				}
			}
			// When the shaders differ, the start of the blend is replaced: BaseStripeMaterial if
			// the target uses the stripes shader, otherwise the Normal mood material.
			if (material2.shader != material.shader)
			{
				if (material2.shader == this.MoodMaterials[4].shader)
				{
					material = this.BaseStripeMaterial;
				}
				else
				{
					material = this.MoodMaterials[5];
				}
			}
			this._lerpMaterialStart.shader = material.shader;
			this._lerpMaterialStart.CopyPropertiesFromMaterial(material);
			this._lerpMaterialEnd.shader = material2.shader;
			this._lerpMaterialEnd.CopyPropertiesFromMaterial(material2);
		}
		// The skin jumps to the start material at once; UpdateMoodColor then moves it toward the
		// end material over the fade duration.
		this.SkinnedMeshRenderer.sharedMaterials[this.SkinMaterialIndex].shader = this._lerpMaterialStart.shader;
		this.SkinnedMeshRenderer.sharedMaterials[this.SkinMaterialIndex].CopyPropertiesFromMaterial(this._lerpMaterialStart);
	}
	private void SetState(Oh.OhStates state)
	{
		Oh.OhStates currentState = this._currentState;
		this._currentState = state;
		// The old state is captured first, because OnStateChanged can call SetState again and
		// change _currentState before returning.
		this.OnStateChanged(currentState, this._currentState);
	}
	private void OnStateChanged(Oh.OhStates oldState, Oh.OhStates newState)
	{
		switch (oldState)
		{
		case Oh.OhStates.ChoosingBoov:
			if (this.OnBoovMoveUsed != null)
			{
				this.OnBoovMoveUsed();
			}
			break;
		// Leaving Idle shows the tile ball, plays the activation animation, puts both animators in
		// the ready pose and enters ChoosingBoov.
		case Oh.OhStates.Idle:
			this._tileBall.gameObject.SetActive(true);
			this.Animator.SetTrigger("Trigger_OhActive");
			this.Animator.SetBool("Bool_Ready", true);
			this._tileBallAnimator.SetBool("Bool_Ready", true);
			this.SetState(Oh.OhStates.ChoosingBoov);
			break;
		}
		if (newState != Oh.OhStates.Idle)
		{
			return;
		}
		// Every entry into Idle ends the special move, plays the happy animation and restores the
		// neutral colours after two seconds.
		base.DeactivateSpecialMove();
		this.Animator.SetBool("Bool_Ready", false);
		this._tileBallAnimator.SetBool("Bool_Ready", false);
		this.PlayHappy();
		base.StartCoroutine("WaitColorReset");
	}
	private void LastAffectedBoovRecycled(Boov boov)
	{
		// The handler removes itself first, so each Boov can raise OnGravityGizmoEnd only once.
		boov.OnBoovRecycled -= new Boov.OnBoovRecycledHandler(this.LastAffectedBoovRecycled);
		if (this.OnGravityGizmoEnd != null)
		{
			this.OnGravityGizmoEnd();
		}
	}
	private void GetColors()
	{
		this._colors = LevelManager.Instance.Level.GetColors();
	}
	/// <summary>
	/// The ball is created once, parented under this character with a fixed local placement, and
	/// kept hidden until the ability starts; it gets a random level colour and is then wired to the
	/// colour, launch and pick events.
	/// </summary>
	private void SpawnTileBall()
	{
		if (this._tileBall == null)
		{
			this._tileBall = (UnityEngine.Object.Instantiate(this.TileBall) as GravityBall);
			this._tileBall.name = "GravityBall";
			this._tileBall.transform.parent = this.Transform;
			this._tileBall.transform.localPosition = new Vector3(10.67911f, -4.028336f, 3.271864f);
			this._tileBall.transform.localRotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
			this._tileBall.transform.localScale = new Vector3(150f, 150f, 150f);
			this._tileBallAnimator = this._tileBall.GetComponentInChildren<Animator>();
			this._tileBall.gameObject.SetActive(false);
		}
		else
		{
			this._tileBall.gameObject.SetActive(true);
		}
		if (this._colors == null)
		{
			this.GetColors();
		}
		int index = UnityEngine.Random.Range(0, this._colors.Count);
		this._tileBall.ChangeColor(this.GetRGB(this._colors[index]));
		this.OnTileColourChange += new Action<Color>(this._tileBall.ChangeColor);
		this.OnTileLaunched += new Action(this._tileBall.Reset);
		this.OnColourPicked += new Action(this._tileBall.PickedColor);
	}
	private IEnumerator HighlightBoovsGizmo(Boov.Colors color)
	{
		yield return new WaitForSeconds(0.5f);
		// The damage context is made once and shared by every Boov hit in this pass.
		Damageable.DamageContext damageContext = Damageable.DamageContext.Initial(Damageable.DamageTypes.BoovMove, this);
		// The list is fetched before the 0.2 second wait, so the Boovs that get damaged are the
		// ones highlighted, even if the level changes meanwhile.
		List<Boov> affectedBoovs = LevelManager.Instance.GetBoovListForColor(color);
		for (int i = 0; i < affectedBoovs.Count; i++)
		{
			affectedBoovs[i].SetHighlight(true);
		}
		yield return new WaitForSeconds(0.2f);
		int k = 0;
		while (k < affectedBoovs.Count)
		{
			affectedBoovs[k].CachedDamageable.Damage(damageContext, 1f);
			// Only the last Boov in the list is watched for recycling to signal the end of the
			// effect; with an empty list nothing subscribes and OnGravityGizmoEnd is not raised
			// from here.
			if (k == affectedBoovs.Count - 1)
			{
				affectedBoovs[k].OnBoovRecycled += new Boov.OnBoovRecycledHandler(this.LastAffectedBoovRecycled);
			}
			k++;
		}
		yield break;
	}
	private IEnumerator Wait(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		yield break;
	}
	private void SetAnimationEvents()
	{
		// These handlers link level events to animations; restart first clears the animator flags
		// and tile ball and then plays the restart animation.
		LevelManager.Instance.OnGameWin += new Action<bool, LevelManager.WinAnimationLength>(this.PlayGameEnd);
		LevelManager.Instance.OnGoodCombo += new Action(this.PlayLookUp);
		LevelManager.Instance.OnNewScore += new Action<int>(this.PlayExcited);
		LevelManager.Instance.OnRestart += new Action(this.ResetAnimationFlags);
		LevelManager.Instance.OnRestart += new Action(this.PlayRestart);
		LevelManager.Instance.OnNearCharacter += new Action(this.PlayMoveAway);
		LevelManager.Instance.OnLeavingCharacter += new Action(this.PlayMoveBack);
	}
	private void SetNameHashes()
	{
		// Each hash uses the layer name plus the state name, which must match the animator
		// controller exactly or the comparisons never match.
		this._specialAbilityStartState = Animator.StringToHash("Base Layer.Oh_BMA_IN");
		this._specialAbilityLoopState = Animator.StringToHash("Base Layer.Oh_BMA_LOOP");
		this._releasedState = Animator.StringToHash("Base Layer.Oh_BMRL");
		this._excitedState = Animator.StringToHash("REACTIONS COMBO.Oh_Excited");
		this._victoryStateShort = Animator.StringToHash("WIN GAME.Oh_Victory_Short");
		this._victoryStateMedium = Animator.StringToHash("WIN GAME.Oh_Victory_Medium");
		this._victoryStateLong = Animator.StringToHash("WIN GAME.Oh_Victory_Long");
		this._failInState = Animator.StringToHash("FAIL GAME.Oh_Fail_IN");
		this._failLoopState = Animator.StringToHash("FAIL GAME.Oh_Fail_LOOP");
		this._failOutState = Animator.StringToHash("FAIL GAME.Oh_Fail_OUT");
		this._restartState = Animator.StringToHash("FAIL GAME.Oh_Restart");
		this._nervousInState = Animator.StringToHash("NERVOUS.Oh_Nervous_IN");
		this._nervousState = Animator.StringToHash("NERVOUS.Oh_Nervous_LOOP");
		this._pokeHeadState = Animator.StringToHash("RANDOM ANIMS.Oh_Poke_Head");
		this._pokeBellyState = Animator.StringToHash("RANDOM ANIMS.Oh_Poke_Belly");
		this._sideWayInState = Animator.StringToHash("RANDOM ANIMS.Oh_sideway_IN");
		this._sideWayLoopState = Animator.StringToHash("RANDOM ANIMS.Oh_sideway_LOOP");
		this._sideWayOutState = Animator.StringToHash("RANDOM ANIMS.Oh_sideway_OUT");
		this._standingStillState = Animator.StringToHash("Base Layer.Oh_Stand");
	}
	private void ResetAnimationFlags()
	{
		this.Animator.SetBool("Bool_Nervous", false);
		this.Animator.SetBool("Bool_Ready", false);
		this._tileBallAnimator.SetBool("Bool_Ready", false);
		this._tileBall.Reset();
	}
	public override void PlayCheering()
	{
		this.Animator.SetTrigger("Trigger_IdleTooLong");
	}
	public override void PlayExcited()
	{
		this.Animator.SetTrigger("Trigger_Excited");
	}
	private void PlayExcited(int score)
	{
		// Scores above 2000 trigger excitement; a score of exactly 2000 does nothing.
		if (score > 2000)
		{
			this.Animator.SetTrigger("Trigger_Excited");
		}
	}
	private string GetGameEndTriggerName(bool pass, LevelManager.WinAnimationLength length)
	{
		// A failed level always begs; a passed level picks by animation length, and any other
		// length gives an empty trigger name.
		if (!pass)
		{
			return "Trigger_Begging";
		}
		if (length == LevelManager.WinAnimationLength.Long)
		{
			return "Trigger_LevelPass_Long";
		}
		if (length == LevelManager.WinAnimationLength.Medium)
		{
			return "Trigger_LevelPass_Medium";
		}
		if (length == LevelManager.WinAnimationLength.Short)
		{
			return "Trigger_LevelPass_Short";
		}
		return string.Empty;
	}
	private void PlayGameEnd(bool pass, LevelManager.WinAnimationLength length)
	{
		this.ResetAnimationFlags();
		this.ResetMoodFlags();
		// The flag blocks poke reactions until Reset clears it.
		this._onGameEndAnimation = true;
		this.Animator.SetTrigger(this.GetGameEndTriggerName(pass, length));
	}
	public override void PlayHappy()
	{
		this.Animator.SetTrigger("Trigger_Happy");
	}
	public override void PlayLookUp()
	{
		this.Animator.SetTrigger("Trigger_LookUp");
	}
	public override void PlayMoveAway()
	{
		int nameHash = this.Animator.GetCurrentAnimatorStateInfo(0).nameHash;
		// Already in the sideway loop only clears the moving-out flag; while sliding back out, the
		// character is sent back into the sideway state; otherwise it starts moving out.
		if (nameHash == this._sideWayLoopState)
		{
			this.Animator.SetBool("Bool_MovingOut", false);
		}
		else if (nameHash == this._sideWayOutState)
		{
			this.Animator.SetBool("Bool_MovingOut", false);
			this.Animator.SetTrigger("Trigger_ReenterSideway");
		}
		else
		{
			this.Animator.SetBool("Bool_MovingOut", true);
			this.Animator.SetBool("Bool_MovingIn", false);
		}
	}
	public override void PlayMoveBack()
	{
		this.Animator.SetBool("Bool_MovingIn", true);
		this.Animator.SetBool("Bool_MovingOut", false);
	}
	public override bool IsMovedOut()
	{
		int nameHash = this.Animator.GetCurrentAnimatorStateInfo(0).nameHash;
		return nameHash == this._sideWayInState || nameHash == this._sideWayLoopState || nameHash == this._sideWayOutState;
	}
	private void PlayReleased()
	{
		this.Animator.SetTrigger("Trigger_Released");
		this._tileBallAnimator.SetTrigger("Trigger_Released");
	}
	protected override void PlayRestart()
	{
		this.Animator.SetTrigger("Trigger_Restart");
	}
	private void PlaySad()
	{
		this.Animator.SetTrigger("Trigger_LevelFail");
	}
	protected override void PokeBelly()
	{
		// Pokes only react when the body button exists, the special move button is hidden, the
		// level has not ended and the character is not moved aside.
		if ((UnityEngine.Object)this.ButtonIdleBody != (UnityEngine.Object)null && !this.ButtonSpecialMove.activeInHierarchy && !this._onGameEndAnimation && !this.IsMovedOut())
		{
			// The poke animation only plays in the Normal mood, but the move prompt still toggles
			// in other moods.
			if (this._currentMood == Oh.OhMoods.Normal)
			{
				base.PokeBelly();
				this.Animator.SetTrigger("Trigger_PokeBelly");
			}
			if (!this.SpecialMoveActivationDisabled && this._specialMoveUnlocked)
			{
				GameHUD.Instance.ToggleCharacterMovePrompt();
			}
		}
	}
	protected override void PokeHead()
	{
		if (this.ButtonIdleHead != null && !this.ButtonSpecialMove.activeInHierarchy && !this._onGameEndAnimation && !this.IsMovedOut())
		{
			if (this._currentMood == Oh.OhMoods.Normal)
			{
				base.PokeHead();
				this.Animator.SetTrigger("Trigger_PokeHead");
			}
			if (!this.SpecialMoveActivationDisabled && this._specialMoveUnlocked)
			{
				GameHUD.Instance.ToggleCharacterMovePrompt();
			}
		}
	}
	protected override void UpdateNervous()
	{
		// The nervous flag follows whether the level's restriction is critical, checked on each
		// idle frame.
		if (!LevelManager.Instance.Level.Restriction.IsCritical())
		{
			this.Animator.SetBool("Bool_Nervous", false);
		}
		else
		{
			this.Animator.SetBool("Bool_Nervous", true);
		}
	}
	private void ResetMoodFlags()
	{
		this._stopColorSwitch = false;
		this._StripeFlag = false;
		// Forcing Normal after clearing the stripe flag lets the change through, because
		// ChangeMood would otherwise be switched back to Stripes.
		this.ChangeMood(Oh.OhMoods.Normal);
	}
	private Boov PickBoovByColor()
	{
		// Returns the first Boov in the level's objects whose colour matches the current stripe
		// colour, or null when none matches.
		Boov result = null;
		List<LevelObject> objects = LevelManager.Instance.Objects;
		foreach (LevelObject current in objects)
		{
			if (current is Boov && (current as Boov).Color == this._currentStripeColor)
			{
				return current as Boov;
			}
		}
		return result;
	}
	private IEnumerator WaitColorReset()
	{
		yield return new WaitForSeconds(2f);
		this.ResetMoodFlags();
		// The two second wait lets the happy animation play before the neutral colours come back.
		this.ResetMaterials();
		yield break;
	}
	public void SetSkinMaterial(Material material)
	{
		// sharedMaterials returns a copy of the array, so the changed array is assigned back to
		// the renderer for the change to take effect.
		Material[] sharedMaterials = this.SkinnedMeshRenderer.sharedMaterials;
		sharedMaterials[this.SkinMaterialIndex] = material;
		this.SkinnedMeshRenderer.sharedMaterials = sharedMaterials;
	}
	public void SetEyesShader(Shader shader)
	{
		Material[] sharedMaterials = this.SkinnedMeshRenderer.sharedMaterials;
		sharedMaterials[this.EyesMaterialIndex].shader = shader;
		this.SkinnedMeshRenderer.sharedMaterials = sharedMaterials;
	}
	private void UpdateStripeColor()
	{
		if (!this._StripeFlag)
		{
			return;
		}
		Material material = this.SkinnedMeshRenderer.sharedMaterials[this.SkinMaterialIndex];
		Material material2 = null;
		// Colours only change while the skin uses the stripes shader; in any other look the call
		// does nothing.
		if (material.shader == this.MoodMaterials[4].shader)
		{
			material2 = this.BaseStripeMaterial;
			if (material2.shader != material.shader && material2.shader == this.MoodMaterials[4].shader)
			{
				material = this.BaseStripeMaterial;
			}
			if (this._colors != null)
			{
				// The loop redraws until the colour differs from the one already shown, so two
				// cycles in a row never repeat a colour when the level has more than one.
				if (this._colors.Count == 1)
				{
					this._randomColor = this._colors[0];
				}
				while (this._currentStripeColor == this._randomColor && this._colors.Count > 1)
				{
					int index = UnityEngine.Random.Range(0, this._colors.Count);
					this._randomColor = this._colors[index];
				}
				this._currentStripeColor = this._randomColor;
				Color rGB = this.GetRGB(this._randomColor);
				material.SetColor("_StripesColor", rGB);
				material.SetColor("_Color", rGB);
				this._time = 0f;
				this._lerpRatio = 0f;
				this._fadeDuration = 1f;
				// Start and end both copy the recoloured material, so the following blend holds
				// the new colour rather than fading into it.
				this._lerpMaterialStart.shader = material.shader;
				this._lerpMaterialStart.CopyPropertiesFromMaterial(material);
				this._lerpMaterialEnd.shader = material.shader;
				this._lerpMaterialEnd.CopyPropertiesFromMaterial(material);
				this.SkinnedMeshRenderer.sharedMaterials[this.SkinMaterialIndex].shader = this._lerpMaterialStart.shader;
				this.SkinnedMeshRenderer.sharedMaterials[this.SkinMaterialIndex].CopyPropertiesFromMaterial(this._lerpMaterialStart);
				// The tile ball receives the same colour so it matches the stripes.
				if (this.OnTileColourChange != null)
				{
					this.OnTileColourChange(rGB);
				}
			}
		}
	}
	private Color GetRGB(Boov.Colors c)
	{
		// Maps each Boov colour to its display colour; None or any unlisted value gives
		// default(Color), which is all zeros.
		switch (c)
		{
		case Boov.Colors.Purple:
			return new Color32(182, 27, 244, 255);
		case Boov.Colors.Red:
			return new Color32(245, 48, 43, 255);
		case Boov.Colors.Green:
			return new Color32(79, 207, 0, 255);
		case Boov.Colors.Yellow:
			return new Color32(246, 205, 14, 255);
		case Boov.Colors.Blue:
			return new Color32(0, 188, 255, 255);
		case Boov.Colors.Orange:
			return new Color32(255, 158, 30, 255);
		case Boov.Colors.Pink:
			return new Color32(255, 117, 198, 255);
		case Boov.Colors.DarkBlue:
			return new Color32(0, 92, 196, 255);
		default:
			return default(Color);
		}
	}
	public void ResetMaterials()
	{
		Material material = this.SkinnedMeshRenderer.sharedMaterials[this.SkinMaterialIndex];
		// When the skin is not using the stripes shader, the neutral colour is written into
		// BaseStripeMaterial and the skin is switched to it.
		if (material.shader != this.MoodMaterials[4].shader)
		{
			material = this.BaseStripeMaterial;
		}
		Color color = new Color32(149, 149, 199, 255);
		material.SetColor("_StripesColor", color);
		material.SetColor("_Color", color);
		this._time = 0f;
		this._lerpRatio = 0f;
		// The short 0.2 second duration only restarts the blend timer; start and end are the same
		// material, so the change is immediate.
		this._fadeDuration = 0.2f;
		this._lerpMaterialStart.shader = material.shader;
		this._lerpMaterialStart.CopyPropertiesFromMaterial(material);
		this._lerpMaterialEnd.shader = material.shader;
		this._lerpMaterialEnd.CopyPropertiesFromMaterial(material);
		this.SkinnedMeshRenderer.sharedMaterials[this.SkinMaterialIndex].shader = this._lerpMaterialStart.shader;
		this.SkinnedMeshRenderer.sharedMaterials[this.SkinMaterialIndex].CopyPropertiesFromMaterial(this._lerpMaterialStart);
	}
	public override bool IsStandingStill()
	{
		return this.Animator.GetCurrentAnimatorStateInfo(0).nameHash == this._standingStillState;
	}
	public override void PlayFacebookIdle()
	{
		// Random.Range with equal integer bounds returns that bound, so this always fires
		// Trigger_IdleHighscore01.
		this.Animator.SetTrigger(string.Format("Trigger_IdleHighscore0{0}", UnityEngine.Random.Range(1, 1)));
	}
	/// <summary>
	/// The numeric values matter: they index MoodMaterials, so Stripes is entry 4 and Normal entry
	/// 5.
	/// </summary>
	public enum OhMoods
	{
		Red,
		Yellow,
		Orange,
		Blue,
		Stripes,
		Normal
	}
	public enum OhStates
	{
		Idle,
		Ready,
		ChoosingBoov
	}
}
