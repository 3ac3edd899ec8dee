/*
 * Drives the Smek character: its mood-tinted skin, its idle and reaction animations, and a special
 * move that aims, throws a stick and hands powers to Boov objects. Awake caches masks, animator
 * state hashes and material copies, and subscribes the reaction methods to LevelManager events.
 * Each Update blends the skin toward the material of the mood implied by the current animator
 * state, then runs the Idle or Aiming logic. Activating the special move moves the state Idle →
 * Aiming, the mouse button moves it to Throwing, and the stick's return event brings it back to
 * Idle. SetState routes every transition through OnStateChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Smek : Character
{
	/// <summary>
	/// Values double as indexes into MoodMaterials, so that list must follow this order, with the
	/// Normal material at index 4.
	/// </summary>
	public enum SmekMoods : int
	{
		Red,
		Yellow,
		Orange,
		Blue,
		Normal
	}
	
	public enum SmekStates : int
	{
		Idle,
		Aiming,
		Throwing
	}
	
	/// <summary>
	/// One tier of power names; ThrowStick picks the tier by how many Boov are inside the aim cone.
	/// </summary>
	[Serializable]
	public class Powers
	{
		public List<string> PowerNames;
	}
	
	private const float MINANGLE = 0f;
	
	private const float MIDDLEANGLE = 40f;
	
	private const float MIDDLEANGLETOP = 45f;
	
	private const float MAXANGLE = 90f;
	
	public GameObject MaskLower;
	
	public GameObject MaskUpper;
	
	/// <summary>
	/// Indexed 0 to 4 by tier in ThrowStick, so it needs five entries once 50 or more Boov can be
	/// in range.
	/// </summary>
	public List<Smek.Powers> Powerpacks;
	
	public int SkinMaterialIndex = 0;
	
	public Material MaterialQualityHigh;
	
	public Material MaterialQualityLow;
	
	public List<Material> MoodMaterials = new List<Material>();
	
	public Transform _lowerMaskTrans;
	
	public Transform _upperMaskTrans;
	
	private Smek.SmekStates _currentState;
	
	private SmekStick _stick;
	
	/// <summary>
	/// Seconds ThrowStick waits after triggering the throw animation before launching the stick.
	/// </summary>
	private float _ThrowStickAnimationDuration = 0.92f;
	
	private Smek.SmekMoods _currentMood = Smek.SmekMoods.Normal;
	
	private float _lowerArrowAngle = 0f;
	
	private float _upperArrowAngle = 0f;
	
	private float _timeDelta = 0f;
	
	/// <summary>
	/// Width in degrees of the aim cone, recomputed each Aiming frame and read by ThrowStick.
	/// </summary>
	private float _fovAngle = 0f;
	
	private List<string> _powers;
	
	private float _timeLastIdleAnimation;
	
	private bool _onGameEndAnimation;
	
	/// <summary>
	/// The animator state hash fields below are filled by SetNameHashes and compared against layer
	/// 0's current state.
	/// </summary>
	private int _standState;
	
	private int _sideWayInState;
	
	private int _sideWayLoopState;
	
	private int _sideWayOutState;
	
	private int _failInState;
	
	private int _failLoopState;
	
	private int _failOutState;
	
	private int _restartState;
	
	private int _nervousInState;
	
	private int _nervousState;
	
	private int _victoryState;
	
	private int _excitedState;
	
	private int _pokeHeadState;
	
	private int _pokeBellyState;
	
	private int _aimInState;
	
	private int _aimLoopState;
	
	private int _throwInState;
	
	private int _throwOutState;
	
	private int _throwLoopState;
	
	/// <summary>
	/// Fade state for the skin: _lerpRatio is _time / _fadeDuration, blending _lerpMaterialStart
	/// into _lerpMaterialEnd.
	/// </summary>
	private float _fadeDuration = 0f;
	
	private float _time = 0f;
	
	private float _lerpRatio = 0f;
	
	private Material _lerpMaterialStart;
	
	private Material _lerpMaterialEnd;
	
	public event Action OnCharacterReady = delegate()
	{
	};
	
	public event Action OnSpecialAbilityUsed = delegate()
	{
	};
	
	public override string Id
	{
		get
		{
			return kSmek;
		}
	}
	
	public override string SpecialMovePurchasableId
	{
		get
		{
			return "SmekAbilityRefill";
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		_lowerMaskTrans = MaskLower.transform;
		_upperMaskTrans = MaskUpper.transform;
		MaskLower.SetActive(false);
		MaskUpper.SetActive(false);
		// The animator must be found before SetNameHashes, since hashing and every later trigger
		// use it.
		Animator = gameObject.GetComponentInChildren<Animator>();
		_lerpMaterialStart = UnityEngine.Object.Instantiate(MaterialQualityHigh) as Material;
		_lerpMaterialEnd = UnityEngine.Object.Instantiate(MaterialQualityHigh) as Material;
		// The slot ends up holding the High or Low quality material chosen by the next line, which
		// ResetMaterials then tints and copies from.
		SetSkinMaterial(UnityEngine.Object.Instantiate(SkinnedMeshRenderer.sharedMaterials[SkinMaterialIndex]) as Material);
		SetSkinMaterial((!DeviceInfo.IsLowEndDevice()) ? MaterialQualityHigh : MaterialQualityLow);
		ResetMaterials();
		SpecialMoveRatio = HomePlayerProfile.BoovMoves.GetBoovMoveRatio(kSmekSpecialAbility);
		SetNameHashes();
		SetAnimationEvents();
		GameHUD.Instance.SetPowerMoveText(SellariaLocalization.Instance.GetValue("SmekPowerMove_Activated_Message"));
	}
	
	public void ResetMaterials()
	{
		Material material = SkinnedMeshRenderer.sharedMaterials[SkinMaterialIndex];
		// The tint is written onto the shared material itself, then copied into both lerp
		// materials so the fade starts and ends on the same look.
		Color white = new Color32(0x95, 0x95, 199, 0xff);
		material.SetColor("_Color", white);
		_time = 0f;
		_lerpRatio = 0f;
		_fadeDuration = 0.2f;
		_lerpMaterialStart.shader = material.shader;
		_lerpMaterialStart.CopyPropertiesFromMaterial(material);
		_lerpMaterialEnd.shader = material.shader;
		_lerpMaterialEnd.CopyPropertiesFromMaterial(material);
		// Snaps the rendered material to the start copy so the next blend in UpdateMoodColor
		// begins from it.
		SkinnedMeshRenderer.sharedMaterials[SkinMaterialIndex].shader = _lerpMaterialStart.shader;
		SkinnedMeshRenderer.sharedMaterials[SkinMaterialIndex].CopyPropertiesFromMaterial(_lerpMaterialStart);
	}
	
	/// <summary>
	/// Renderer.sharedMaterials hands back a copy of the array, so the slot is changed on that copy
	/// and the whole array assigned back.
	/// </summary>
	public void SetSkinMaterial(Material material)
	{
		Material[] materialArray = SkinnedMeshRenderer.sharedMaterials;
		materialArray[SkinMaterialIndex] = material;
		SkinnedMeshRenderer.sharedMaterials = materialArray;
	}
	
	public override void Reset()
	{
		base.Reset();
		_powers = null;
		_onGameEndAnimation = false;
		_currentState = Smek.SmekStates.Idle;
		_lerpRatio = 1f;
		SpecialMoveRatio = HomePlayerProfile.BoovMoves.GetBoovMoveRatio(kSmekSpecialAbility);
	}
	
	protected override void Start()
	{
		base.Start();
	}
	
	protected override void Update()
	{
		base.Update();
		UpdateMoodColor();
		// While unlocked, the current ratio is written back to the profile every frame.
		if (HomePlayerProfile.BoovMoves.IsBoovMoveUnlocked(kSmekSpecialAbility))
		{
			_specialMoveUnlocked = true;
			HomePlayerProfile.BoovMoves.SetBoovMoveRatio(kSmekSpecialAbility, SpecialMoveRatio);
		}
		else
		{
			_specialMoveUnlocked = false;
		}
		switch (_currentState)
		{
		case Smek.SmekStates.Idle:
			if (LevelManager.Instance.CurrentState != LevelManager.GameLogicStates.Ended)
			{
				// After more than 20 seconds without a touch, cheers once and resets the timer so
				// this does not fire every frame.
				if (LevelManager.Instance.TimeSinceTouch > 20f)
				{
					PlayCheering();
					LevelManager.Instance.TimeSinceTouch = 0f;
				}
				// The threshold is rerolled each frame as a whole number from 10 to 14 seconds,
				// and a 0.5% per-frame roll then picks one of Trigger_Idle01 to Trigger_Idle03.
				if (IsStandingStill() && Time.time - _timeLastIdleAnimation > (float)UnityEngine.Random.Range(10, 15) && UnityEngine.Random.Range(0f, 1f) < 0.005f)
				{
					Animator.SetTrigger(string.Format("Trigger_Idle0{0}", UnityEngine.Random.Range(1, 4)));
					_timeLastIdleAnimation = Time.time;
				}
				UpdateNervous();
			}
			else if (LevelManager.Instance.HighscoresAreVisible && UnityEngine.Random.Range(0f, 1f) < 0.005f && IsStandingStill())
			{
				PlayFacebookIdle();
			}
			break;
		case Smek.SmekStates.Aiming:
			_timeDelta += Time.deltaTime;
			// PingPong makes the sweep go 0→1→0 every two seconds. At t=0 the angles are 0 and
			// -90, giving a cone of 90°; at t=1 they are -40 and -45, giving 5°.
			_lowerArrowAngle = Mathf.LerpAngle(0f, -40f, Mathf.PingPong(_timeDelta, 1f));
			_upperArrowAngle = Mathf.LerpAngle(-90f, -45f, Mathf.PingPong(_timeDelta, 1f));
			_lowerMaskTrans.eulerAngles = new Vector3(_lowerMaskTrans.eulerAngles.x, _lowerMaskTrans.eulerAngles.y, _lowerArrowAngle);
			_upperMaskTrans.eulerAngles = new Vector3(_upperMaskTrans.eulerAngles.x, _upperMaskTrans.eulerAngles.y, _upperArrowAngle);
			_fovAngle = Mathf.Abs(_upperArrowAngle - _lowerArrowAngle);
			// Any frame with the left button held while aiming fires the throw, freezing the cone
			// at its current width.
			if (Input.GetMouseButton(0))
			{
				SetState(Smek.SmekStates.Throwing);
			}
			break;
		}
	}
	
	/// <summary>
	/// Updates the field before OnStateChanged runs, so handlers see the new state in
	/// _currentState.
	/// </summary>
	private void SetState(Smek.SmekStates state)
	{
		Smek.SmekStates currentState = _currentState;
		_currentState = state;
		OnStateChanged(currentState, _currentState);
	}
	
	private void OnStateChanged(Smek.SmekStates oldState, Smek.SmekStates currentState)
	{
		// Leaving Idle shows the aim masks and slides the powerups aside; leaving Aiming or
		// Throwing clears the special-move flag and the chosen powers.
		switch (oldState)
		{
		case Smek.SmekStates.Idle:
			GameHUD.Instance.SlidePowerupsToTheLeft();
			MaskLower.SetActive(true);
			MaskUpper.SetActive(true);
			break;
		case Smek.SmekStates.Aiming:
		case Smek.SmekStates.Throwing:
			_specialMoveActivated = false;
			_powers = null;
			break;
		}
		switch (currentState)
		{
		case Smek.SmekStates.Idle:
			base.DeactivateSpecialMove();
			PlayHappy();
			break;
		case Smek.SmekStates.Aiming:
			Animator.SetTrigger("Trigger_StartAiming");
			_timeDelta = 0f;
			_specialMoveActivated = true;
			break;
		case Smek.SmekStates.Throwing:
			// Started by name, so the coroutine can be located by the string "ThrowStick".
			StartCoroutine("ThrowStick");
			break;
		}
	}
	
	private IEnumerator ThrowStick()
	{
		Animator.SetTrigger("Trigger_ThrowStick");
		yield return new WaitForSeconds(_ThrowStickAnimationDuration);
		float distance = 100f;
		// Converts the mask's position from UI camera space into game camera world space, then
		// offsets it to the throw origin at z 201.
		Vector3 screenPosition = LevelManager.Instance.UICamera.WorldToScreenPoint(_lowerMaskTrans.position);
		Vector3 worldPos = LevelManager.Instance.GameCamera.ScreenToWorldPoint(screenPosition);
		worldPos = new Vector3(worldPos.x + 20f, worldPos.y - 2f, 201f);
		Collider2D[] objects = Physics2D.OverlapCircleAll(worldPos, distance);
		// The cone's centre points up and to the left, (-1, 0.7) normalised; a Boov is inside when
		// its angle from this is at most half the cone width.
		Vector3 unitDirection = (new Vector3(-1f, 0f, 0f) + new Vector3(0f, 0.7f, 0f)).normalized;
		List<Boov> boovInRange = new List<Boov>();
		foreach (Collider2D obj in objects)
		{
			if (obj.gameObject.name == "Boov")
			{
				Vector3 target = (obj.transform.position - worldPos).normalized;
				float angleToTarget = Vector2.Angle(unitDirection, target);
				if (angleToTarget <= _fovAngle / 2f)
				{
					Boov b = obj.GetComponent<Boov>();
					// Only Boov without a power are candidates, so a throw never replaces an
					// existing power.
					if (b.Power == Boov.Powers.None)
					{
						boovInRange.Add(b);
					}
				}
			}
		}
		List<Boov> boovChosen = new List<Boov>();
		System.Random r = new System.Random(DateTime.Now.ToString().GetHashCode());
		int numberofPowers = 0;
		int boovsInRange = boovInRange.Count;
		// Tier example: 12 Boov in range gives 3 powers from Powerpacks[1]. With no Boov, or no
		// packs, numberofPowers stays 0, _powers keeps its value and nothing is chosen.
		if (Powerpacks.Count != 0)
		{
			if (boovsInRange >= 50)
			{
				numberofPowers = 10;
				_powers = Powerpacks[4].PowerNames;
			}
			else if (boovsInRange >= 30)
			{
				numberofPowers = 7;
				_powers = Powerpacks[3].PowerNames;
			}
			else if (boovsInRange >= 20)
			{
				numberofPowers = 5;
				_powers = Powerpacks[2].PowerNames;
			}
			else if (boovsInRange >= 10)
			{
				numberofPowers = 3;
				_powers = Powerpacks[1].PowerNames;
			}
			else if (boovsInRange > 0)
			{
				numberofPowers = 2;
				_powers = Powerpacks[0].PowerNames;
			}
		}
		// Draws until the candidates shrink by numberofPowers. With 12 candidates and 3 powers, it
		// runs while Count > 9, so it draws three distinct Boov, each removed once picked.
		while (boovInRange.Count > 0 && boovInRange.Count > boovsInRange - numberofPowers)
		{
			int index = r.Next(0, boovInRange.Count - 1);
			boovChosen.Add(boovInRange[index]);
			boovInRange.RemoveAt(index);
		}
		// The stick comes from the level's object pool, so the handler added here is removed again
		// in OnStickReturned.
		_stick = LevelManager.Instance.GetOrCreateLevelObject("SmekStick", false) as SmekStick;
		_stick.OnStickReturned += OnStickReturned;
		_stick.gameObject.SetActive(true);
		Vector3 screenPos = LevelManager.Instance.UICamera.WorldToScreenPoint(MaskLower.transform.position);
		worldPos = LevelManager.Instance.GameCamera.ScreenToWorldPoint(screenPos);
		// Placed at the lower mask's world position with the same +20/-2 offset as the cone
		// origin, but at z -1.5.
		_stick.CachedTransform.localScale = new Vector3(0.8f, 0.8f, 0f);
		_stick.CachedTransform.position = new Vector3(worldPos.x + 20f, worldPos.y - 2f, -1.5f);
		_stick.StartCoroutine("FlyToBoovs", boovChosen);
		_stick.PowersToGive = _powers;
		yield break;
	}
	
	private void OnStickReturned()
	{
		// Unsubscribes first; the pooled stick is subscribed again on every throw, and leaving the
		// handler attached would run it once per past throw.
		_stick.OnStickReturned -= OnStickReturned;
		Animator.SetTrigger("Trigger_CatchStick");
		// Leaving Throwing clears the special-move flags, and entering Idle deactivates the move
		// and plays Happy.
		SetState(Smek.SmekStates.Idle);
		MaskLower.SetActive(false);
		MaskUpper.SetActive(false);
		GameHUD.Instance.SlidePowerupsToTheRight();
		OnSpecialAbilityUsed();
		SpecialAbilityUsed();
	}
	
	private void UpdateMoodColor()
	{
		Smek.SmekMoods state = Smek.SmekMoods.Normal;
		// Mood is derived only from layer 0's current state; any state not listed maps to Normal.
		int currentState = Animator.GetCurrentAnimatorStateInfo(0).nameHash;
		if (currentState == _excitedState || currentState == _victoryState)
		{
			state = Smek.SmekMoods.Orange;
		}
		else if (currentState == _failInState || currentState == _failLoopState)
		{
			state = Smek.SmekMoods.Blue;
		}
		else if (currentState == _nervousInState || currentState == _nervousState)
		{
			state = Smek.SmekMoods.Yellow;
		}
		else if (currentState == _pokeHeadState || currentState == _pokeBellyState)
		{
			state = Smek.SmekMoods.Red;
		}
		// Only a change of mood restarts the fade, so staying in one state does not restart it
		// every frame.
		if (_currentMood != state)
		{
			ChangeMood(state);
		}
		_time += Time.deltaTime;
		// Blends each frame until the ratio passes 1. With a 0.5 s fade, 0.25 s in gives a ratio
		// of 0.5, halfway between the two materials.
		if (_lerpRatio <= 1f)
		{
			_lerpRatio = _time / _fadeDuration;
			SkinnedMeshRenderer.sharedMaterials[SkinMaterialIndex].Lerp(_lerpMaterialStart, _lerpMaterialEnd, _lerpRatio);
		}
	}
	
	private void ChangeMood(Smek.SmekMoods newMood)
	{
		_currentMood = newMood;
		_time = 0f;
		_lerpRatio = 0f;
		// Non-normal moods fade in over 0.5 s; returning to Normal takes 1 s.
		_fadeDuration = ((newMood != Smek.SmekMoods.Normal) ? 0.5f : 1f);
		Material currentMaterial = SkinnedMeshRenderer.sharedMaterials[SkinMaterialIndex];
		// Outside Idle the lerp materials are left unchanged, so the fade replays the previous
		// start and end pair.
		if (_currentState == Smek.SmekStates.Idle)
		{
			Material newMoodMaterial = MoodMaterials[(int)newMood];
			// When the shaders differ, the blend starts from the Normal material instead of the
			// current one.
			if (newMoodMaterial.shader != currentMaterial.shader)
			{
				currentMaterial = MoodMaterials[4];
			}
			_lerpMaterialStart.shader = currentMaterial.shader;
			_lerpMaterialStart.CopyPropertiesFromMaterial(currentMaterial);
			_lerpMaterialEnd.shader = newMoodMaterial.shader;
			_lerpMaterialEnd.CopyPropertiesFromMaterial(newMoodMaterial);
		}
		// Snaps the rendered material to the new start so the blend in UpdateMoodColor begins
		// there.
		SkinnedMeshRenderer.sharedMaterials[SkinMaterialIndex].shader = _lerpMaterialStart.shader;
		SkinnedMeshRenderer.sharedMaterials[SkinMaterialIndex].CopyPropertiesFromMaterial(_lerpMaterialStart);
	}
	
	public override void OnClick()
	{
		// Activation is only accepted while Idle.
		if (_currentState == Smek.SmekStates.Idle && (_currentState != Smek.SmekStates.Aiming || _currentState != Smek.SmekStates.Throwing))
		{
			Animator.SetBool("Bool_Nervous", false);
			ActivateSpecialMove();
		}
	}
	
	public override bool MustHideSpecialMove()
	{
		int currentState = Animator.GetCurrentAnimatorStateInfo(0).nameHash;
		// Hidden while activation is disabled, while the move is already running, while moved
		// aside, or during any fail or restart animation.
		if (SpecialMoveActivationDisabled || _specialMoveActivated || IsMovedOut() || currentState == _failInState || currentState == _failLoopState || currentState == _failOutState || currentState == _restartState)
		{
			return true;
		}
		return false;
	}
	
	protected override void ActivateSpecialMove()
	{
		// Ignored once the level has ended, so no aim can begin during the end screen.
		if (LevelManager.Instance.CurrentState == LevelManager.GameLogicStates.Ended)
		{
			return;
		}
		base.ActivateSpecialMove();
		SetState(Smek.SmekStates.Aiming);
		// The subscriber list starts with an empty delegate.
		if (OnCharacterReady != null)
		{
			OnCharacterReady();
		}
	}
	
	protected override void ReactivateSpecialMove()
	{
		SetState(Smek.SmekStates.Idle);
		GameHUD.Instance.SlidePowerupsToTheLeft();
	}
	
	protected override void SpecialAbilityUsed()
	{
		base.SpecialAbilityUsed();
		AudioController.Play("sfx_smek_powerup");
	}
	
	private void SetNameHashes()
	{
		// Each hash covers a layer-qualified name such as "FAIL GAME.Smek_Fail_IN"; these must
		// match the animator controller's layer and state names for the mood and guard checks to
		// work.
		_standState = Animator.StringToHash("Base Layer.Smek_Stand");
		_sideWayInState = Animator.StringToHash("INTERACTIONS.Smek_Sideway_IN");
		_sideWayLoopState = Animator.StringToHash("INTERACTIONS.Smek_Sideway_LOOP");
		_sideWayOutState = Animator.StringToHash("INTERACTIONS.Smek_Sideway_OUT");
		_failInState = Animator.StringToHash("FAIL GAME.Smek_Fail_IN");
		_failLoopState = Animator.StringToHash("FAIL GAME.Smek_Fail_LOOP");
		_failOutState = Animator.StringToHash("FAIL GAME.Smek_Fail_OUT");
		_restartState = Animator.StringToHash("FAIL GAME.Smek_Restart");
		_nervousInState = Animator.StringToHash("NERVOUS.Smek_Nervous_IN");
		_nervousState = Animator.StringToHash("NERVOUS.Smek_Nervous_LOOP");
		_victoryState = Animator.StringToHash("WIN GAME.Smek_Victory");
		_excitedState = Animator.StringToHash("REACTIONS.Smek_Excited");
		_pokeHeadState = Animator.StringToHash("INTERACTIONS.Smek_Poke_Head");
		_pokeBellyState = Animator.StringToHash("INTERACTIONS.Smek_Poke_Belly");
		_aimInState = Animator.StringToHash("POWER_ANIMATION.SMEK_AIM_IN");
		_aimLoopState = Animator.StringToHash("POWER_ANIMATION.SMEK_AIM_LOOP");
		_throwInState = Animator.StringToHash("POWER_ANIMATION.SMEK_THROW_IN");
		_throwLoopState = Animator.StringToHash("POWER_ANIMATION.SMEK_THROW_LOOP");
		_throwOutState = Animator.StringToHash("POWER_ANIMATION.SMEK_THROW_OUT");
	}
	
	private void SetAnimationEvents()
	{
		LevelManager.Instance.OnGameWin += PlayGameEnd;
		LevelManager.Instance.OnGoodCombo += PlayLookUp;
		LevelManager.Instance.OnNewScore += PlayExcited;
		// Both handlers run on restart, in the order they are added: flags are cleared before the
		// restart trigger fires.
		LevelManager.Instance.OnRestart += ResetAnimationFlags;
		LevelManager.Instance.OnRestart += PlayRestart;
		LevelManager.Instance.OnNearCharacter += PlayMoveAway;
		LevelManager.Instance.OnLeavingCharacter += PlayMoveBack;
	}
	
	private void ResetAnimationFlags()
	{
		_onGameEndAnimation = false;
		Animator.SetBool("Bool_Ready", false);
		Animator.SetBool("Bool_Nervous", false);
	}
	
	private void PlayGameEnd(bool pass, LevelManager.WinAnimationLength length)
	{
		// Clears the ready and nervous bools before the end trigger; the flag set next blocks head
		// and belly pokes.
		ResetAnimationFlags();
		_onGameEndAnimation = true;
		Animator.SetTrigger(GetGameEndTriggerName(pass, length));
	}
	
	/// <summary>
	/// The result depends only on pass; length does not change it.
	/// </summary>
	private string GetGameEndTriggerName(bool pass, LevelManager.WinAnimationLength length)
	{
		if (!pass)
		{
			return "Trigger_Begging";
		}
		return "Trigger_Pass";
	}
	
	public override void PlayMoveAway()
	{
		int currentState = Animator.GetCurrentAnimatorStateInfo(0).nameHash;
		// Already in the sideway loop, clearing MovingOut is enough. In the OUT transition it also
		// re-enters sideway. Otherwise it starts moving out.
		if (currentState == _sideWayLoopState)
		{
			Animator.SetBool("Bool_MovingOut", false);
		}
		else if (currentState == _sideWayOutState)
		{
			Animator.SetBool("Bool_MovingOut", false);
			Animator.SetTrigger("Trigger_ReenterSideway");
		}
		else
		{
			Animator.SetBool("Bool_MovingOut", true);
			Animator.SetBool("Bool_MovingIn", false);
		}
	}
	
	public override void PlayMoveBack()
	{
		Animator.SetBool("Bool_MovingIn", true);
		Animator.SetBool("Bool_MovingOut", false);
	}
	
	public override bool IsMovedOut()
	{
		int currentState = Animator.GetCurrentAnimatorStateInfo(0).nameHash;
		return currentState == _sideWayInState || currentState == _sideWayLoopState || currentState == _sideWayOutState;
	}
	
	protected override void UpdateNervous()
	{
		// Runs every Idle frame while the level has not ended, so the bool tracks whether the
		// level's restriction is critical.
		Animator.SetBool("Bool_Nervous", LevelManager.Instance.Level.Restriction.IsCritical());
	}
	
	public override bool IsStandingStill()
	{
		return Animator.GetCurrentAnimatorStateInfo(0).nameHash == _standState;
	}
	
	protected override void PokeBelly()
	{
		// Pokes are ignored while the special-move button is shown, during the end animation, or
		// while moved aside.
		if (ButtonIdleBody != null && !ButtonSpecialMove.activeInHierarchy && !_onGameEndAnimation && !IsMovedOut())
		{
			base.PokeBelly();
			Animator.SetTrigger("Trigger_PokeBelly");
			// The move prompt is only toggled when the move is unlocked and activation is allowed.
			if (!SpecialMoveActivationDisabled && _specialMoveUnlocked)
			{
				GameHUD.Instance.ToggleCharacterMovePrompt();
			}
		}
	}
	
	protected override void PokeHead()
	{
		if (ButtonIdleHead != null && !ButtonSpecialMove.activeInHierarchy && !_onGameEndAnimation && !IsMovedOut())
		{
			base.PokeHead();
			Animator.SetTrigger("Trigger_PokeHead");
			if (!SpecialMoveActivationDisabled && _specialMoveUnlocked)
			{
				GameHUD.Instance.ToggleCharacterMovePrompt();
			}
		}
	}
	
	protected override void PlayRestart()
	{
		Animator.SetTrigger("Trigger_Restart");
	}
	
	public override void PlayFacebookIdle()
	{
		// An integer Random.Range(1, 1) returns 1, so this always fires Trigger_IdleHighscore01.
		Animator.SetTrigger(string.Format("Trigger_IdleHighscore0{0}", UnityEngine.Random.Range(1, 1)));
	}
	
	protected override void PlayFail()
	{
		Animator.SetTrigger("Trigger_LevelFail");
	}
	
	protected void PlayFailExit()
	{
		Animator.SetTrigger("Trigger_Exit");
	}
	
	public override void PlayExcited()
	{
		Animator.SetTrigger("Trigger_Excited");
	}
	
	/// <summary>
	/// Handler for LevelManager.OnNewScore; only scores above 2000 trigger the excited reaction.
	/// </summary>
	private void PlayExcited(int score)
	{
		if (score > 2000)
		{
			Animator.SetTrigger("Trigger_Excited");
		}
	}
	
	public override void PlayCheering()
	{
		Animator.SetTrigger("Trigger_IdleTooLong");
	}
	
	public override void PlayHappy()
	{
		Animator.SetTrigger("Trigger_Happy");
	}
	
	public override void PlayLookUp()
	{
		Animator.SetTrigger("Trigger_Lookup");
	}
}
