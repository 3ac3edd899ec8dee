using System;
using UnityEngine;

/// <summary>
/// In-level power-up button of the HUD. Its id is its class name ("Rainbowfy", "CrossClear",
/// "MagneticPowerup", "XClear"), the key of HomePlayerProfile.Powerup. A tap activates it when
/// the player has one (a free tutorial use first, then the stock), a second tap cancels it, and a
/// tap with none left offers a recharge. Using it spends one and starts the cooldown.
/// </summary>
public class PowerUp : MonoBehaviour
{
	public enum PowerUpStates
	{
		Available,
		Activated,
		Cooldown,
	}

	public float CoolDownInSeconds;
	public string ActivationMessageKey;
	public string PurchasableId;
	public tk2dSprite Icon;
	public tk2dTextMesh CountText;

	public event Action OnUsed;

	protected PowerUpStates _currentState = PowerUpStates.Available;

	private float _cooldownLeft;
	private Transform _cachedTransform;

	public string Id
	{
		get { return GetType().ToString(); }
	}

	public PowerUpStates CurrentState
	{
		get { return _currentState; }
	}

	/// <summary>
	/// False from the moment it leaves Activated until the HUD has slid the buttons back.
	/// </summary>
	public bool HasFinishDeactivation { get; private set; }

	public Vector3 InitialPosition { get; private set; }

	public Transform CachedTransform
	{
		get
		{
			if (_cachedTransform == null)
			{
				_cachedTransform = transform;
			}
			return _cachedTransform;
		}
	}

	public string ActivationMessage
	{
		get { return SellariaLocalization.Instance.GetValue(ActivationMessageKey); }
	}

	/// <summary>
	/// Free tutorial uses plus the stock; the stock counts only once the power-up is unlocked.
	/// </summary>
	public int Count
	{
		get
		{
			int count = HomePlayerProfile.Powerup.GetPowerUpFTUECount(Id);
			if (HomePlayerProfile.Powerup.IsPowerUpUnlocked(Id))
			{
				count += HomePlayerProfile.Powerup.GetPowerUpCount(Id);
			}
			return count;
		}
	}

	protected virtual void Awake()
	{
		InitialPosition = CachedTransform.localPosition;
		HasFinishDeactivation = true;
		GetComponent<tk2dUIItem>().OnClick += OnClick;
	}

	protected virtual void Update()
	{
		if (_currentState == PowerUpStates.Cooldown)
		{
			_cooldownLeft -= Time.deltaTime;
			if (_cooldownLeft <= 0f)
			{
				SetState(PowerUpStates.Available);
			}
		}

		if (CountText != null)
		{
			CountText.text = Count.ToString();
		}
	}

	/// <summary>
	/// A tap on the button (its tk2dUIItem). Taps count only while the board waits for the player.
	/// </summary>
	protected virtual void OnClick()
	{
		if (LevelManager.Instance.CurrentState != LevelManager.GameLogicStates.Playing)
		{
			return;
		}

		if (_currentState == PowerUpStates.Activated)
		{
			SetState(PowerUpStates.Available);
		}
		else if (_currentState == PowerUpStates.Available)
		{
			if (Count > 0)
			{
				SetState(PowerUpStates.Activated);
			}
			else if (HomePlayerProfile.Powerup.IsPowerUpUnlocked(Id))
			{
				ShowRechargePopup();
			}
		}
	}

	protected void SetState(PowerUpStates newState)
	{
		if (newState == _currentState)
		{
			return;
		}

		PowerUpStates oldState = _currentState;
		_currentState = newState;

		if (newState == PowerUpStates.Activated)
		{
			LevelManager.Instance.ClearSelectedObjects();
			GameHUD.Instance.ActivatePowerup(this);
		}
		else if (oldState == PowerUpStates.Activated)
		{
			HasFinishDeactivation = false;
			GameHUD.Instance.DeactivatePowerup(this, () => { HasFinishDeactivation = true; });
		}

		if (newState == PowerUpStates.Cooldown)
		{
			_cooldownLeft = CoolDownInSeconds;
		}
	}

	/// <summary>
	/// Called by the power-up once its effect has hit the board: spends a free use before the
	/// stock, then cools down.
	/// </summary>
	protected void OnPowerUpUsed()
	{
		if (HomePlayerProfile.Powerup.GetPowerUpFTUECount(Id) > 0)
		{
			HomePlayerProfile.Powerup.DecrementPowerUpFTUECount(Id);
		}
		else
		{
			HomePlayerProfile.Powerup.DecrementPowerUpCount(Id);
		}

		UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.PowerUpUsedEvent(LevelManager.Instance.Level, Id));
		SetState(PowerUpStates.Cooldown);

		if (OnUsed != null)
		{
			OnUsed();
		}
	}

	/// <summary>
	/// The level waits behind the popup; a bought refill lands in the profile stock.
	/// </summary>
	private void ShowRechargePopup()
	{
		RechargePowerUpPopup popup = ViewManager.Instance.ShowView("RechargePowerUpPopup") as RechargePowerUpPopup;
		LevelManager.Instance.Pause();
		popup.PowerUpPurchasable = Database.Instance.PurchasablesData.GetPurchasableById(PurchasableId) as PurchasablesData.VirtualCurrencyPurchasable;
		popup.PowerUpId = Id;
		popup.PowerUpSpriteId = Icon.spriteId;
		popup.OnClosed += OnRechargePopupClosed;
	}

	private void OnRechargePopupClosed(View view)
	{
		view.OnClosed -= OnRechargePopupClosed;
		LevelManager.Instance.Resume();
	}
}
