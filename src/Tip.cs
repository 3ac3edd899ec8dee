/*
 * Drives the Tip character's idle, reaction and fail animations and its special move. A click
 * while Idle calls ActivateSpecialMove, whose state change passes through Ready straight into
 * Dancing. During Dancing, Update grows and then shrinks a run of boovs taken in order from the
 * level's assimilation list, recoloring each one to a neighbour's color as a preview. A mouse
 * press then returns to Idle, which commits the previewed colors, plays effects and reports the
 * ability as used. State hashes from SetNameHashes are compared with the animator's current state
 * to gate pokes and to hide the special move.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Constants = Character;

public class Tip : Character
{
	public enum TipStates
	{
		Idle,
		Ready,
		Dancing
	}
	
	/// <summary>
	/// Tuning for the Dancing loop: how many steps it climbs before turning back, how many boovs
	/// each step adds or removes, the starting delay between steps, and how much each step shortens
	/// or lengthens that delay.
	/// </summary>
	public int NumberOfIterations;
	public int BoovAmountIncrementation;
	public float InitialDelayBetweenBoovs;
	public float DelayDecrementation;
	public TipGravityBall TipGravityBall;
	
	private TipStates _currentState;
	private float _timeSinceLastBoov;
	/// <summary>
	/// Set to +1 while the selection grows and to -1 while it shrinks. It flips at
	/// NumberOfIterations and again at 1.
	/// </summary>
	private int iterationIncrementation = 1;
	/// <summary>
	/// Candidates in the order they are picked, where _selectedBoovs is always a leading slice of
	/// this list.
	/// </summary>
	private List<Boov> _boovsAssimilationList;
	private List<Boov> _selectedBoovs;
	private List<FXHelper.Effect> _selectedBoovsEffects;
	private int _currentIteration;
	private float _currentDelayBetweenBoovs;
	private TipGravityBall _gravityBall;
	private Animator _gravityBallAnimator;
	
	/// <summary>
	/// Animator state hashes filled by SetNameHashes and compared with the nameHash of layer 0.
	/// </summary>
	private int _standState;
	private int _failInState;
	private int _failLoopState;
	private int _failOutState;
	private int _restartState;
	private int _sideWayInState;
	private int _sideWayLoopState;
	private int _sideWayOutState;
	/// <summary>
	/// Set while the win or beg animation plays, and it blocks pokes until ResetAnimationFlags runs
	/// on restart.
	/// </summary>
	private bool _onGameEndAnimation;
	private float _timeLastIdleAnimation;
	
	/// <summary>
	/// Initialized with empty handlers so they can be raised without a null check.
	/// </summary>
	public event Action OnCharacterReady = () => { };
	public event Action OnSpecialAbilityUsed = () => { };
	
	public override string Id
	{
		get
		{
			return Constants.kTip;
		}
	}
	
	public override string SpecialMovePurchasableId
	{
		get
		{
			return "TipAbilityRefill";
		}
	}
	
	/// <summary>
	/// Subscribes to LevelManager events and reads the saved special move ratio. LevelManager,
	/// GameHUD and the localization instance must therefore already exist when this runs.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake();
		
		Animator = gameObject.GetComponentInChildren<Animator>();
		
		SetNameHashes();
		SetAnimationEvents();
		
		SpecialMoveRatio = HomePlayerProfile.BoovMoves.GetBoovMoveRatio(Constants.kTipSpecialAbility);
		
		GameHUD.Instance.SetPowerMoveText(SellariaLocalization.Instance.GetValue("TipPowerMove_Activated_Message"));
	}
	
	protected override void Start ()
	{
		base.Start ();
		
		// Must be at start since Awake is too early in the init process
		SpawnGravityBallBall();
	}
	
	/// <summary>
	/// Returns to Idle by direct assignment rather than SetState, so no exit or entry actions run.
	/// It also reloads the saved ratio.
	/// </summary>
	public override void Reset ()
	{
		base.Reset ();

		_currentState = TipStates.Idle;
		SpecialMoveRatio = HomePlayerProfile.BoovMoves.GetBoovMoveRatio(Constants.kTipSpecialAbility);
	}
	
	protected override void Update ()
	{
		base.Update ();
		
		// Re-checked every frame, and while the move is unlocked the current ratio is written back
		// to the profile every frame.
		if(HomePlayerProfile.BoovMoves.IsBoovMoveUnlocked(Constants.kTipSpecialAbility))
		{
			_specialMoveUnlocked = true;
			HomePlayerProfile.BoovMoves.SetBoovMoveRatio(Constants.kTipSpecialAbility, SpecialMoveRatio);
		}
		else
		{
			_specialMoveUnlocked = false;
		}
		switch(_currentState)
		{
			case TipStates.Idle:
				
				if(LevelManager.Instance.CurrentState != LevelManager.GameLogicStates.Ended)
				{
					
					// Resetting the timer means the cheer plays at most once per 20 seconds
					// without a touch.
					if(LevelManager.Instance.TimeSinceTouch > 20f)
					{
						PlayCheering();
						LevelManager.Instance.TimeSinceTouch = 0f;
					}
					
					
					// The threshold is redrawn each frame as a whole number from 10 to 14 seconds.
					// Past it there is still only a 0.5% chance per frame, and the trigger name
					// ends in 01 to 03.
					if(IsStandingStill() && Time.time - _timeLastIdleAnimation > UnityEngine.Random.Range(10, 15) && UnityEngine.Random.Range(0f, 1f) < 0.005f)
					{	
						Animator.SetTrigger(string.Format("Trigger_Idle0{0}", UnityEngine.Random.Range(1, 4)));
						_timeLastIdleAnimation = Time.time;
					}
					
					UpdateNervous();	
				}
				else if(LevelManager.Instance.HighscoresAreVisible && UnityEngine.Random.Range(0f, 1f) < 0.005f && IsStandingStill())
				{
					// Once the level has ended, this idle plays only while highscores are visible
					// and Tip is standing, with the same 0.5% chance per frame.
					PlayFacebookIdle();	
				}
				
				break;
			case TipStates.Ready:
				break;
			case TipStates.Dancing:
				// Re-sets the ready pose whenever the animator settles back in the stand state.
				if(Animator.GetCurrentAnimatorStateInfo(0).nameHash == _standState)
				{
					Animator.SetBool("Bool_Ready", true);
					_gravityBallAnimator.SetBool("Bool_Ready", true);
				}
				
				_timeSinceLastBoov += Time.deltaTime;
				
				// Each time the delay elapses, one step runs. Growing steps shorten the delay and
				// add BoovAmountIncrementation boovs, shrinking steps lengthen it and remove as
				// many, and at the top step the loop waits one extra second. Example with
				// NumberOfIterations 3, BoovAmountIncrementation 2, InitialDelayBetweenBoovs 1 and
				// DelayDecrementation 0.2: 2 boovs at the start, 4 after 1s, 6 after 0.8s, then 4
				// after 1.6s, 2 after 0.8s, then growing again.
				if(_timeSinceLastBoov >= _currentDelayBetweenBoovs)
				{
					//Needs to be done once more, firstly converting all and then removing them one by one..
					if(_currentIteration != NumberOfIterations || _timeSinceLastBoov >= (_currentDelayBetweenBoovs + 1f))
					{
						_currentIteration += iterationIncrementation;
						Debug.Log (_currentDelayBetweenBoovs);
						
						if(iterationIncrementation == 1)
						{
							_currentDelayBetweenBoovs -= DelayDecrementation;
							AddBoovsToConversionList();
						}
						else
						{
							_currentDelayBetweenBoovs += DelayDecrementation;
							RemoveBoovsFromConversionList();
						}
						
						// The direction flips when the counter reaches NumberOfIterations and
						// again when it falls back to 1.
						if(_currentIteration == NumberOfIterations)
						{
							iterationIncrementation = -1;
						}
						else if(_currentIteration == 1)
						{
							iterationIncrementation = 1;
						}
						
						_timeSinceLastBoov = 0f;
					}
				}
				
				// Any mouse press while Dancing, not only one on the character, releases the ball.
				// Leaving Dancing commits the previewed colors before the ability is reported as
				// used.
				if(Input.GetMouseButtonDown(0))
				{
					PlayReleased();
					SetState(TipStates.Idle);
					
					OnSpecialAbilityUsed();
					SpecialAbilityUsed();
				}
				break;
		}
	}
	
	/// <summary>
	/// The new state is assigned before OnStateChanged is called, so a nested SetState inside the
	/// handler leaves its later state in place.
	/// </summary>
	private void SetState(TipStates state)
	{
		TipStates oldState = _currentState;
		_currentState = state;
		OnStateChanged (oldState, _currentState);
	}
	
	/// <summary>
	/// Exit actions for the old state run first, then entry actions for the new one. Leaving Idle
	/// always forces a nested SetState(Dancing), so a request for Ready ends in Dancing, and the
	/// outer Ready entry then does nothing.
	/// </summary>
	private void OnStateChanged(TipStates oldState, TipStates newState)
	{
		switch (oldState) {
		case TipStates.Idle:
			Animator.SetTrigger("Trigger_TipActive");
			Animator.SetBool("Bool_Ready", true);
			_gravityBallAnimator.SetBool("Bool_Ready", true);
			
			SetState(TipStates.Dancing);
			
			GameHUD.Instance.SlidePowerupsToTheLeft();
			
			break;
		case TipStates.Dancing:
			// Leaving Dancing commits the preview, and ConvertSelectedBoovsColors also empties the
			// selection.
			_specialMoveActivated = false;
			
			ConvertSelectedBoovsColors();
			GameHUD.Instance.SlidePowerupsToTheRight();
			break;
		}
		switch (newState) {
		case TipStates.Ready:
			break;
		// Entering Dancing shows the gravity ball, fetches a fresh candidate list and selects the
		// first batch at once, so a preview appears before the first delay passes.
		case TipStates.Dancing:
			_gravityBall.gameObject.SetActive(true);
			_gravityBall.PlayEffects();
			
			_specialMoveActivated = true;
			
			_boovsAssimilationList = LevelManager.Instance.GetBoovsAssimilationList();
			_selectedBoovs = new List<Boov>();
			_selectedBoovsEffects = new List<FXHelper.Effect>();
			
			_timeSinceLastBoov = 0f;
			_currentDelayBetweenBoovs = InitialDelayBetweenBoovs;
			_currentIteration = 1;
			iterationIncrementation = 1;
			
			AddBoovsToConversionList();
			break;
		case TipStates.Idle:
			// Entering Idle calls DeactivateSpecialMove on the base class and plays the happy
			// reaction.
			DeactivateSpecialMove();
			PlayHappy();
			break;
		}
	}
	
	/// <summary>
	/// Ignored unless Idle, so a click while Dancing does not restart the move. The release is
	/// handled by the mouse check in Update.
	/// </summary>
	public override void OnClick ()
	{
		if(_currentState == TipStates.Idle)
		{
			ActivateSpecialMove();
		}
	}
	
	/// <summary>
	/// True while activation is disabled, while the move is running, while the character has
	/// stepped aside, or while layer 0 is in a fail or restart state.
	/// </summary>
	public override bool MustHideSpecialMove ()
	{
		int stateHash = Animator.GetCurrentAnimatorStateInfo(0).nameHash;
		
		if(SpecialMoveActivationDisabled || _specialMoveActivated || IsMovedOut() || stateHash == _failInState || stateHash == _failLoopState || stateHash ==  _failOutState || stateHash == _restartState)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// SetState(Ready) passes through to Dancing before OnCharacterReady is raised.
	/// </summary>
	protected override void ActivateSpecialMove ()
	{
		base.ActivateSpecialMove();
		
		SetState(TipStates.Ready);
		
		OnCharacterReady();
	}
	
	/// <summary>
	/// Sets Dancing directly, and if the current state is Idle, the Idle exit branch also runs.
	/// </summary>
	protected override void ReactivateSpecialMove ()
	{
		SetState(TipStates.Dancing);
		
		GameHUD.Instance.SlidePowerupsToTheLeft();
	}
	
	protected override void SpecialAbilityUsed ()
	{
		base.SpecialAbilityUsed ();
		
		AudioController.Play("sfx_tip_powerup");
	}
	
	private void AddBoovsToConversionList()
	{
		for(int iteration = 0; iteration < BoovAmountIncrementation; iteration++)
		{
			AddBoovToConversionList();
		}
	}
	
	private void RemoveBoovsFromConversionList()
	{
		for(int iteration = BoovAmountIncrementation - 1; iteration >= 0; iteration--)
		{
			RemoveBoovFromConversionList();
		}
	}
	
	/// <summary>
	/// Takes the next unselected candidate by index, so the selection follows the order of the
	/// assimilation list. Nothing happens once every candidate is selected.
	/// </summary>
	private void AddBoovToConversionList()
	{
		if(_selectedBoovs.Count >= _boovsAssimilationList.Count)
		{
			return;
		}
		
		Boov selectedBoov = _boovsAssimilationList[_selectedBoovs.Count];
		ChangeToClosestColor(selectedBoov);
		_selectedBoovs.Add(selectedBoov);
	}
	
	/// <summary>
	/// Undoes only the most recent pick and restores its original color, so removals run in reverse
	/// order of additions. Does nothing when the selection is empty.
	/// </summary>
	private void RemoveBoovFromConversionList()
	{
		if(_selectedBoovs.Count == 0)
		{
			return;
		}
		
		Boov boov = _selectedBoovs[_selectedBoovs.Count - 1];
		boov.SetHighlight(false);
		boov.Color = boov.GetOriginalColor();
		
		_selectedBoovs.RemoveAt(_selectedBoovs.Count - 1);
	}
	
	/// <summary>
	/// Writes each selected boov's stored original color back. After ConvertSelectedBoovsColors,
	/// that stored color is already the new one.
	/// </summary>
	private void ResetSelectedBoovs()
	{
		for(int index = 0; index < _selectedBoovs.Count; index++)
		{
			Boov boov = _selectedBoovs[index];
			boov.SetHighlight(false);
			boov.Color = boov.GetOriginalColor();
		}
		
		_currentDelayBetweenBoovs = InitialDelayBetweenBoovs;
		_selectedBoovs.Clear();
	}
	
	/// <summary>
	/// Uses the first neighbour, in the order LevelManager returns them, that has a different,
	/// non-rainbow color. If there is none, the boov keeps its color and is not highlighted, but
	/// the caller still adds it to the selection.
	/// </summary>
	private void ChangeToClosestColor(Boov boov)
	{
		List<Boov> adjacentBoovs = LevelManager.Instance.GetAllNeighbouringBoovs(boov);
		
		foreach(Boov adjacentBoov in adjacentBoovs)
		{
			if(adjacentBoov.Color != boov.Color && !adjacentBoov.IsRainbow())
			{
				boov.Color = adjacentBoov.Color;
				boov.SetHighlight(true);
				break;
			}
		}
	}
	
	/// <summary>
	/// SetOriginalColor must run before ResetSelectedBoovs, which writes the original color back,
	/// or the preview would be undone. A color outside the seven listed leaves prefabName empty.
	/// </summary>
	private void ConvertSelectedBoovsColors()
	{
		for(int index = _selectedBoovs.Count - 1; index >= 0; index--)
		{
			Boov boov = _selectedBoovs[index];
			boov.SetHighlight(false);
			boov.SetOriginalColor(boov.Color);
			
			string prefabName = string.Empty;
			
			switch(boov.Color)
			{
				case Boov.Colors.Purple: prefabName = "FX_TipTile_Purple";break;
				case Boov.Colors.Red: prefabName = "FX_TipTile_Red";break;
				case Boov.Colors.Green: prefabName = "FX_TipTile_Green";break;
				case Boov.Colors.Yellow: prefabName = "FX_TipTile_Yellow";break;
				case Boov.Colors.Blue: prefabName = "FX_TipTile_Blue";break;
				case Boov.Colors.Orange: prefabName = "FX_TipTile_Orange";break;
				case Boov.Colors.Pink: prefabName = "FX_TipTile_Pink";break;
			}
			
			FXHelper.Effect effect = FXHelper.Instance.GetOrCreateEffect(prefabName, false);
			
			// The effect is placed at the boov's position offset by -10 on z.
			FXHelper.Instance.PlayInstantEffect(effect, boov.CachedTransform.position - new Vector3(0f, 0f, 10f), effect.CachedTransform.rotation, null);
		}
		
		_selectedBoovsEffects.Clear();
		ResetSelectedBoovs();
	}
	
	/// <summary>
	/// Full paths of the layer and state names, matching the form that the nameHash of
	/// AnimatorStateInfo reports.
	/// </summary>
	private void SetNameHashes ()
	{
		_standState = Animator.StringToHash("Base Layer.Tip_Stand");
		_failInState = Animator.StringToHash("FAIL.TIP_FAIL_IN");
		_failLoopState = Animator.StringToHash("FAIL.TIP_FAIL_LOOP");
		_failOutState = Animator.StringToHash("FAIL.TIP_FAIL_OUT");
		_restartState = Animator.StringToHash("FAIL.TIP_RESTART");
		_sideWayInState = Animator.StringToHash("REACTIONS.Tip_Sideway_IN");
		_sideWayLoopState = Animator.StringToHash("REACTIONS.Tip_Sideway_LOOP");
		_sideWayOutState = Animator.StringToHash("REACTIONS.Tip_Sideway_OUT");
	}
	
	/// <summary>
	/// The two handlers on OnRestart run in subscription order, so the flags are cleared before the
	/// restart trigger fires.
	/// </summary>
	private void SetAnimationEvents()
	{
		LevelManager.Instance.OnGameWin += PlayGameEnd;
		LevelManager.Instance.OnGoodCombo += PlayLookUp;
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
	
	public override void PlayCheering ()
	{
		Animator.SetTrigger("Trigger_IdleTooLong");
	}
	
	protected override void PlayFail()
	{
		Animator.SetTrigger("Trigger_LevelFail");
	}
	
	protected void PlayFailExit()
	{
		Animator.SetTrigger("Trigger_Exit");
	}
	
	/// <summary>
	/// pass chooses the pass or the beg animation, and length is not used here.
	/// </summary>
	private void PlayGameEnd (bool pass, LevelManager.WinAnimationLength length)
	{
		ResetAnimationFlags(); // Needed to prevent mouth staying open after restart
		_onGameEndAnimation = true;
		
		if(pass)
		{
			Animator.SetTrigger("Trigger_Pass");
		}
		else
		{
			Animator.SetTrigger("Trigger_Beg");
		}
	}
	
	public override void PlayHappy ()
	{
		Animator.SetTrigger("Trigger_Happy");	
	}
	
	/// <summary>
	/// If Tip is already looping sideways, this just stops the exit. If it is on the way back, it
	/// cancels the return and re-enters. Otherwise it starts moving out.
	/// </summary>
	public override void PlayMoveAway ()
	{
		int stateHash = Animator.GetCurrentAnimatorStateInfo(0).nameHash;
		
		if(stateHash == _sideWayLoopState)
		{
			Animator.SetBool("Bool_MovingOut", false);
		}
		else if(stateHash == _sideWayOutState)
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
	
	/// <summary>
	/// True in any of the three sideways states, which blocks pokes and hides the special move.
	/// </summary>
	public override bool IsMovedOut ()
	{
		int stateHash = Animator.GetCurrentAnimatorStateInfo(0).nameHash;
		return stateHash == _sideWayInState || stateHash == _sideWayLoopState || stateHash == _sideWayOutState;
	}
	
	public override void PlayLookUp ()
	{
		Animator.SetTrigger("Trigger_LookUp");
	}
	
	private void PlayReleased()
	{
		//For security
		Animator.SetBool("Bool_Ready", false);
		_gravityBallAnimator.SetBool("Bool_Ready", false);
		Animator.SetTrigger("Trigger_ReleaseBall");
		_gravityBallAnimator.SetTrigger("Trigger_ReleaseBall");
	}
	
	protected override void PlayRestart ()
	{
		Animator.SetTrigger("Trigger_Restart");
	}
	
	/// <summary>
	/// Ignored while the special move button is active, during the end-of-game animation, or while
	/// Tip has stepped aside. The move prompt toggles only if the move is unlocked and not
	/// disabled.
	/// </summary>
	protected override void PokeBelly ()
	{
		if(ButtonIdleBody != null && ButtonSpecialMove.activeInHierarchy == false && _onGameEndAnimation == false && IsMovedOut() == false)
		{
			base.PokeBelly ();
			Animator.SetTrigger("Trigger_PokeBelly");
			if(SpecialMoveActivationDisabled == false && _specialMoveUnlocked == true)
			{
				GameHUD.Instance.ToggleCharacterMovePrompt();
			}
		}
	}
	
	protected override void PokeHead ()
	{
		if(ButtonIdleHead != null && ButtonSpecialMove.activeInHierarchy == false && _onGameEndAnimation == false && IsMovedOut() == false)
		{
			base.PokeHead ();
			Animator.SetTrigger("Trigger_PokeHead");
			if(SpecialMoveActivationDisabled == false && _specialMoveUnlocked == true)
			{
				GameHUD.Instance.ToggleCharacterMovePrompt();
			}
		}
	}
	
	protected override void UpdateNervous ()
	{
		// Recomputed every Idle frame from the level restriction, so the nervous pose clears as
		// soon as the restriction is no longer critical.
		if(LevelManager.Instance.Level.Restriction.IsCritical() == false)
		{
			Animator.SetBool("Bool_Nervous", false);
		}
		else
		{
			Animator.SetBool("Bool_Nervous", true);
		}
	}
	
	/// <summary>
	/// The null check makes this spawn only once. The ball is parented under the character at a
	/// fixed local offset and stays hidden until Dancing shows it.
	/// </summary>
	private void SpawnGravityBallBall()
	{
		if(_gravityBall == null)
		{
			_gravityBall = Instantiate(TipGravityBall) as TipGravityBall;
			_gravityBall.name = "TipGravityBall";
			_gravityBall.transform.parent = Transform;
			_gravityBall.transform.localPosition = new Vector3(22.8f, -82.76f, 67f);
			_gravityBall.transform.localScale = new Vector3(1, 1, 1);
			_gravityBallAnimator = _gravityBall.GetComponentInChildren<Animator>();
			_gravityBall.gameObject.SetActive(false);
		}
	}
	
	public override bool IsStandingStill ()
	{
		return Animator.GetCurrentAnimatorStateInfo(0).nameHash == _standState;
	}
	
	public override void PlayFacebookIdle ()
	{
		// Random.Range(1, 1) on ints returns 1, so the trigger is always Trigger_IdleHighscore01.
		Animator.SetTrigger(string.Format("Trigger_IdleHighscore0{0}", UnityEngine.Random.Range(1, 1)));
	}
}
