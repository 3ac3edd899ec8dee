/*
 * Shows the continue screen after a level is lost, where the player can spend currency on extra
 * moves or time, or give up. Init picks the purchasable, texts and button icon from the level's
 * restriction type. OnShow logs a quit or failure trigger and fills the goal bar. A successful
 * purchase goes through ResumeGame, which continues the level only once the restriction reports
 * disabled; a failed purchase opens the coins menu. Giving up opens the quit view, first behind a
 * one-time lost-life prompt, and marks the game over so that regaining focus closes this view.
 */
using UnityEngine;
using System.Collections;

public class LevelFailContinue : View {
	public tk2dTextMesh FailReason;
	public tk2dTextMesh Continue;
	public tk2dTextMesh PurchaseText;
	public tk2dTextMesh PriceText;
	public tk2dTextMesh ButtonNumber;
	public tk2dSprite ButtonIcon;
	public GameObject BuyButton;
	public Transform BuyButtonDot;
	public GoalContainer GoalBar;
	/// <summary>
	/// Found under the perspective HUD in Awake; every trigger call checks it for null, since no
	/// Animator may be found.
	/// </summary>
	Animator _charAnimator;

	PurchasablesData.VirtualCurrencyPurchasable _failPurchasable;
	RestrictionBase _levelRestriction;
	Vector3 _cachedZAxis = new Vector3(0f,0f,1f);
	Collider _theaterButtonCollider;
	Transform _theaterButtonTransform;
	/// <summary>
	/// ShowTheaterButton sets this to the requested state when its animation starts;
	/// HideTheaterButton runs the hide animation only while it is true.
	/// </summary>
	bool _theaterButtonIsVisible = false;
	/// <summary>
	/// Set when the player gives up, and read by OnRecoverFocus to close this view instead of
	/// restoring it.
	/// </summary>
	bool _gameOver = false;
	int _moveVideoRewardQuantity;
	int _timeVideoRewardQuantity;
	LostALife _lostLifeFTUE;

	protected override void OnShow()
	{
		_gameOver = false;

		// UserEnded means the player ended the level, so it is logged as a quit; any other
		// completion state is logged as a failure.
		Analytics.InAppMessageTrigger.Triggers trigger = LevelManager.Instance.CompletionState == LevelManager.GameCompletionStates.UserEnded
			? Analytics.InAppMessageTrigger.Triggers.LevelQuit
				: Analytics.InAppMessageTrigger.Triggers.LevelFailure;
		StartCoroutine(LogTriggerEvent(trigger));

		GoalBar.IsFullFormat = true;
		GoalBar.Level = LevelManager.Instance.Level;
	}

	IEnumerator LogTriggerEvent(Analytics.InAppMessageTrigger.Triggers inAppMessageTrigger)
	{
		// Delays the log by half a second of scaled game time.
		yield return new WaitForSeconds(0.5f);
		UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.InAppMessageTrigger(inAppMessageTrigger));
	}

	void Awake()
	{
		_charAnimator = GameHUDPersp.Instance.GetComponentInChildren<Animator>();
	}

	public override void Init(ViewManager viewManager)
	{
		base.Init(viewManager);
		// Reward sizes are read once here and used later by GiveTheaterMoves.
		_moveVideoRewardQuantity = Database.Instance.VideoAdData.CurrentFailScreenReward.MoveQuantity;
		_timeVideoRewardQuantity = Database.Instance.VideoAdData.CurrentFailScreenReward.TimeQuantity;

		_levelRestriction = LevelManager.Instance.Level.Restriction;
		if (_levelRestriction != null)
		{
			// Any restriction that is not LimitedMoves is handled as a time limit in the else
			// branch.
			if (_levelRestriction is LimitedMoves)
			{
				FailReason.text = SellariaLocalization.Instance.GetValue("LevelFail_OutOfMove");
				
				_failPurchasable = Database.Instance.PurchasablesData.GetPurchasableById("ExtraMoves_Fail") as PurchasablesData.VirtualCurrencyPurchasable;
				PurchaseText.text = string.Format(SellariaLocalization.Instance.GetValue("LevelFail_BuyMoves"), _failPurchasable.Item.Quantity);
				PriceText.text = _failPurchasable.Price.ToString();
				
				ButtonIcon.SetSprite("AddMoves");
				ButtonNumber.gameObject.SetActive(true);
				// With a purchasable quantity of 5, the button shows "+5".
				ButtonNumber.text = "+" + _failPurchasable.Item.Quantity;
			}
			else
			{
				FailReason.text = SellariaLocalization.Instance.GetValue("LevelFail_OutOfTime");
				
				_failPurchasable = Database.Instance.PurchasablesData.GetPurchasableById("ExtraTime_Fail") as PurchasablesData.VirtualCurrencyPurchasable;
				PurchaseText.text = string.Format(SellariaLocalization.Instance.GetValue("LevelFail_BuyTime"), _failPurchasable.Item.Quantity);
				PriceText.text = _failPurchasable.Price.ToString();
				
				ButtonIcon.SetSprite("AddTime");
				ButtonIcon.scale = new Vector3(1,1,1);
				ButtonNumber.gameObject.SetActive(false);
			}
		}

		// Checked after the restriction branch, so the bomb message replaces the moves or time
		// reason.
		if (LevelManager.Instance.BombExploded)
		{
			FailReason.text = SellariaLocalization.Instance.GetValue("LevelFail_BombWillExplode");
		}
	}

	void Update()
	{
		// Turns the dot half a turn per second, clockwise: at 60 fps refreshRate is 60, so each
		// frame rotates -360/60/2 = -3 degrees, which adds up to 180 degrees per second.
		float refreshRate = 1 / Time.deltaTime;
		BuyButtonDot.Rotate(_cachedZAxis, -360 / refreshRate / 2f);
	}

	void OnBuyClicked()
	{
		// Without a restriction Init resolves no purchasable, so the click does nothing.
		if (_levelRestriction != null)
		{
			// _failPurchasable resolved in Init(), it is the dummy purchasable defining the values of extra time and moves purchasable from the fail message
			if (PurchasesManager.Instance.Purchase(_failPurchasable))
			{
				ResumeGame();
			}
			else 
			{
				// Purchase returned false, so the coins menu is offered instead.
				ViewManager.Instance.ShowView("GetCoinsMenu");
			}
		}
	}

	private void ResumeGame()
	{
		// The level continues only once the restriction reports it is no longer enabled after the
		// added moves or time; otherwise nothing happens and this view is not closed.
		if (!LevelManager.Instance.Level.Restriction.IsEnabled())
		{
			if (_charAnimator != null)
				_charAnimator.SetTrigger("Trigger_Exit");
			
			LevelManager.Instance.ContinueGame();
			
			Close();
		}
	}
 
	public override void Close ()
	{
		base.Close ();
		// Also fades the theater button out if it is showing.
		HideTheaterButton();
	}

	public override void OnBack()
	{
		OnGiveUp();
	}
	void OnGiveUp()
	{
		if (_charAnimator != null)
			_charAnimator.SetTrigger("Trigger_LevelFail");

		// If the prompt has not been seen, show it over the fail ui.
		if (!HomePlayerProfile.Player.LivesLostFTUESeen)
		{		
			// Marked seen before the prompt runs, so the prompt appears only once; the quit popup
			// then waits for OnFTUEEnded.
			HomePlayerProfile.Player.LivesLostFTUESeen = true;
			_lostLifeFTUE = gameObject.AddComponent<LostALife>();
			_lostLifeFTUE.OnFTUEEnded += ShowLevelFailQuitPopup;
		}
		else // otherwise prompt immediately
		{			
			ShowLevelFailQuitPopup();
		}	

		_gameOver = true;
	}

	void ShowLevelFailQuitPopup()
	{
		if (_lostLifeFTUE != null)
		{
			// Unsubscribes so that a later FTUE end event cannot open the quit view a second time.
			_lostLifeFTUE.OnFTUEEnded -= ShowLevelFailQuitPopup;
		}

		ViewManager.Instance.ShowView("LevelFailQuit");
	}

	protected override void OnRecoverFocus()
	{
		// After giving up, regaining focus closes this view rather than restoring it.
		if (_gameOver)
			Close();
		else
			base.OnRecoverFocus();
	}

	/// <summary>
	/// Shows the button by growing it from half to its current scale and its children's alpha from
	/// zero to their captured values; hiding does the reverse. The collider is off for the 0.5 s
	/// animation.
	/// </summary>
	IEnumerator ShowTheaterButton(bool state)
	{
		_theaterButtonIsVisible = state;

		float ratio = 0;
		const float animationDuration = 0.5f;
		float halfScaleX = _theaterButtonTransform.localScale.x / 2;
		float halfScaleY = _theaterButtonTransform.localScale.y / 2;
		Vector3 initialScale = new Vector3(halfScaleX, halfScaleY, 1);
		Vector3 finalScale = _theaterButtonTransform.localScale;

		_theaterButtonCollider.enabled = false;

		tk2dBaseSprite[] childSprites = _theaterButtonTransform.GetComponentsInChildren<tk2dBaseSprite>();
		tk2dTextMesh[] childTextMeshs = _theaterButtonTransform.GetComponentsInChildren<tk2dTextMesh>();

		Color[] spriteColors = new Color[childSprites.Length];
		Color[] textMeshColors = new Color[childTextMeshs.Length];

		for (int i = 0; i < childSprites.Length; i++)
			spriteColors[i] = childSprites[i].color;
		for (int i = 0; i < childTextMeshs.Length; i++)
			textMeshColors[i] = childTextMeshs[i].color;

		while (ratio < 1.0f)
		{
			// At 60 fps ratio grows by about 0.033 per frame and ends after about 30 frames; Lerp
			// clamps any overshoot past 1.
			ratio += Time.deltaTime / animationDuration;
			_theaterButtonTransform.localScale = state ? Vector3.Lerp(initialScale, finalScale, ratio) : Vector3.Lerp(finalScale, initialScale, ratio);
			for (int i = 0; i < childSprites.Length; i++)
			{
				float newAlpha = state ? Mathf.Lerp(0, spriteColors[i].a, ratio) : Mathf.Lerp(spriteColors[i].a, 0, ratio);
				childSprites[i].color = new Color(spriteColors[i].r, spriteColors[i].g, spriteColors[i].b, newAlpha);
			}
			for (int i = 0; i < childTextMeshs.Length; i++)
			{
				float newAlpha = state ? Mathf.Lerp(0, textMeshColors[i].a, ratio) : Mathf.Lerp(textMeshColors[i].a, 0, ratio);
				childTextMeshs[i].color = new Color(textMeshColors[i].r, textMeshColors[i].g, textMeshColors[i].b, newAlpha);
			}

			yield return null;
		}

		_theaterButtonCollider.enabled = true;
	}

	void HideTheaterButton()
	{
		if (_theaterButtonIsVisible)
			StartCoroutine(ShowTheaterButton(false));
	}

	void OnVideoAdClosed()
	{
		UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.VideoAdFlowEvent(Analytics.VideoAdFlowEvent.Contexts.Level, Analytics.VideoAdFlowEvent.FlowPoints.VideoClosed, false));
	}

	void GiveTheaterMoves(int amount)
	{
		// The reward size comes from the quantity cached in Init for the matching restriction
		// type.
		if (_levelRestriction is LimitedMoves)
			PurchasesManager.Instance.IncrementMoveCount(_moveVideoRewardQuantity);
		else
			PurchasesManager.Instance.IncrementTimeCounter(_timeVideoRewardQuantity);

		// Logs whether this is the first claimed level video reward, then clears that flag so that
		// later claims log false.
		UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.VideoAdFlowEvent(Analytics.VideoAdFlowEvent.Contexts.Level, Analytics.VideoAdFlowEvent.FlowPoints.RewardClaimed, HomePlayerProfile.VideoAd.FirstTimeLevelVideoRewardClaimed));
		HomePlayerProfile.VideoAd.FirstTimeLevelVideoRewardClaimed = false;

		ResumeGame ();
	}
}
