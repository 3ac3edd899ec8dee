/*
 * Shows the final fail screen, giving the reason the level was lost and offering a retry or a
 * quit. Init sets the reason from the moves or time left, and an exploded bomb takes precedence
 * over both. Retrying needs at least one life; without one the lives shop opens, and the retry
 * happens when the shop closes if lives were bought. Closing plays the character's exit animation.
 */
using UnityEngine;

public class LevelFailQuit : View {
	public tk2dTextMesh FailReason;
	public tk2dTextMesh TryAgain1;
	public tk2dTextMesh TryAgain2;
	public Transform ButtonDot;
	Animator _charAnimator;

	RestrictionBase _levelRestriction;
	Vector3 _cachedZAxis = new Vector3(0f,0f,1f);
	
	public override void Init(ViewManager viewManager)
	{
		base.Init(viewManager);
		
		_levelRestriction = LevelManager.Instance.Level.Restriction;

		if (_levelRestriction != null)
		{
			if (_levelRestriction is LimitedMoves)
			{
				LimitedMoves moveLimit = LevelManager.Instance.Level.Restriction as LimitedMoves;
				// Zero moves left means the level ran out; any remaining moves mean the player
				// gave up early.
				if (moveLimit.MovesLeft == 0)
					FailReason.text = SellariaLocalization.Instance.GetValue("LevelFail_OutOfMove");
				else
					FailReason.text = SellariaLocalization.Instance.GetValue("LevelFail_YouGaveUp");
			}
			else
			{
				TimeLimit timeLimit = LevelManager.Instance.Level.Restriction as TimeLimit;
				if (timeLimit.TimeLeft == 0)
					FailReason.text = SellariaLocalization.Instance.GetValue("LevelFail_OutOfTime");
				else
					FailReason.text = SellariaLocalization.Instance.GetValue("LevelFail_YouGaveUp");
			}
		}
		
		if (LevelManager.Instance.BombExploded)
		{
			FailReason.text = SellariaLocalization.Instance.GetValue("LevelFail_BombExploded");

			// Bomb detonation is triggered as this view initializes.
			LevelManager.Instance.DetonateBombsAtZero();
		}

		TryAgain1.text = SellariaLocalization.Instance.GetValue("LevelFail_Please");
		TryAgain2.text = SellariaLocalization.Instance.GetValue("LevelFail_TryAgain");
	}

	void Awake()
	{
		_charAnimator = GameHUDPersp.Instance.GetComponentInChildren<Animator>();
	}

	void OnEnable()
	{
		//Just in case
		GameHUD.Instance.HidePowerUpsAndCharacterMovePrompt();
	}

	void Update()
	{
		float refreshRate = 1 / Time.deltaTime;
		// Spins the dot half a turn per second, for example -3 degrees per frame at 60 fps.
		ButtonDot.Rotate(_cachedZAxis, -360 / refreshRate / 2f);
	}

	void OnTryAgainClicked()
	{
		// Check if user has at least one life
		if (HomePlayerProfile.Player.HasEnoughLives(1))
		{
			ActivateTryAgain();
		}
		else 
		{
			View buyLivesView = ViewManager.Instance.ShowView("BuyLivesMenu");
			// The retry then continues in OnBuyLivesMenuClose once the lives menu closes.
			buyLivesView.OnClosed += OnBuyLivesMenuClose;
		}

	}

	void ActivateTryAgain()
	{
		// The view closes and fires the exit trigger before the level restarts.
		Close();
		LevelManager.Instance.RestartLevel();
	}

	public override void OnBack()
	{
		OnQuitGameClicked();
	}

	void OnBuyLivesMenuClose(View view)
	{
		view.OnClosed -= OnBuyLivesMenuClose;
		
		//just in case
		if (HomePlayerProfile.Player.HasEnoughLives(1))
		{
			ActivateTryAgain();
		}
	}

	public override void Close ()
	{
		base.Close ();

		if (_charAnimator != null)
		{
			_charAnimator.SetTrigger("Trigger_Exit");
		}
	}

	void OnQuitGameClicked()
	{
		// Restores normal time scale before leaving the level.
		Time.timeScale = 1;
		LevelManager.Instance.PromptedBoosters = false;
		Close ();

		GameFlowManager.Instance.ExitCurrentLevel(false);
	}
}
