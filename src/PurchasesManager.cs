/*
 * Handles two purchase paths. Virtual-currency purchases pass the unit price through
 * PriceModifiers, multiply it by amount, spend coins and deliver the items at once. Store
 * purchases go through InAppPurchasesManager events: awaiting confirmation delivers the items and
 * finishes the transaction, and the success event counts the purchase, logs it and reports to the
 * single tracked caller callback. _unsuccessfulItemsDeliveries and _invalidPurchases carry
 * outcomes, keyed by purchase id, from one event to the next. Catalogue loading is guarded by a
 * loading flag, with at most one reload queued.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Analytics;

public class PurchasesManager : MonoBehaviour {

	public enum IAPPurchaseResult {
		Cancellation,
		Failure,
		Deferral,
		UnsuccessfulDelivery,
		SuccessfulDelivery
	}

	public enum ItemsDeliveryResult {
		Unknown,
		Failure,
		Partial,
		Success
	}

	/// <summary>
	/// Set when LoadIAPData is called during a load; the result handler then starts loading once
	/// more instead of notifying listeners.
	/// </summary>
	private bool _pendingIapDataLoad = false;
	private bool _iapDataLoading = false;
	public bool IAPDataLoading {
		get { return this._iapDataLoading; }
	}

	private bool _iapDataLoaded = false;
	public bool IAPDataLoaded {
		get { return this._iapDataLoaded; }
	}

	/// <summary>
	/// Raised with the outcome of a load, except when a queued reload replaces that load.
	/// </summary>
	public System.Action<bool> OnIAPDataLoaded = (_) => {};

	/// <summary>
	/// Purchase ids whose delivery was partial or failed, so that the success event reports
	/// UnsuccessfulDelivery; an entry is removed once it has been used.
	/// </summary>
	private List<string> _unsuccessfulItemsDeliveries = new List<string>();
	/// <summary>
	/// Purchase ids rejected by receipt validation; when the success event arrives for such an id,
	/// it is skipped instead of counted.
	/// </summary>
	private List<string> _invalidPurchases = new List<string>();

	/// <summary>
	/// Only one callback is tracked at a time. While it is set, further PurchaseIAP calls return
	/// without buying anything or calling back.
	/// </summary>
	private System.Action<IAPPurchaseResult, string> _currentIAPPurchaseCallback;
	private string _currentIAPPurchasableId;
	private float _timeBeforePurchaseValidation;

	private static PurchasesManager sInstance = null;
	public static PurchasesManager Instance {
		get { return sInstance; }
	}
	
	void Awake() {
		sInstance = this;

		InAppPurchasesManager.Instance.OnGetItemsSucceeded += OnGetItemsSucceeded;
		InAppPurchasesManager.Instance.OnGetItemsFailed += OnGetItemsFailed;
		InAppPurchasesManager.Instance.OnPurchaseDeferred += OnPurchaseDeferred;
		InAppPurchasesManager.Instance.OnPurchaseCancelled += OnPurchaseCancelled;
		InAppPurchasesManager.Instance.OnPurchaseFailed += OnPurchaseFailed;
		InAppPurchasesManager.Instance.OnPurchaseAwaitingConfirmation += OnPurchaseAwaitingConfirmation;
		InAppPurchasesManager.Instance.OnPurchaseSucceeded += OnPurchaseFinished;
	}

	/// <summary>
	/// Builds one Item per IAP purchasable, with its id and consumable flag, and hands the list to
	/// the store. A call made during an active load only queues a reload, and several such calls
	/// still produce a single reload.
	/// </summary>
	public void LoadIAPData() {
		if (this._iapDataLoading) {
			this._pendingIapDataLoad = true;
			return;
		}
		
		List<Item> itemIds = new List<Item>();
		Item item;
		PurchasablesData.IAPPurchasable purchasable;
		for (int i = 0; i < Database.Instance.PurchasablesData.IAPPurchasables.Count; i++) {
			item = new Item();
			purchasable = (PurchasablesData.IAPPurchasable) Database.Instance.PurchasablesData.IAPPurchasables[i];
			item.ItemId = purchasable.Id;
			item.IsConsumable = purchasable.IsConsumable;

			itemIds.Add(item);
		}
		
		this._iapDataLoading = true;
		this._iapDataLoaded = false;
		
		InAppPurchasesManager.Instance.SetInAppPurchasesData(itemIds);
	}

	public bool Purchase(string id, int amount = 1, params PriceModifier[] priceModifiers) {
		PurchasablesData.VirtualCurrencyPurchasable purchasable = Database.Instance.PurchasablesData.GetPurchasableById(id) as PurchasablesData.VirtualCurrencyPurchasable;
		if (purchasable == null)
			return false;

		return this.Purchase(purchasable, amount, priceModifiers);
	}

	/// <summary>
	/// Modifiers run in array order on the unit price before amount is applied, so their order
	/// changes the result. Example: a price of 100 with Multiply(0.75) then Clamp(0,50) gives 50,
	/// and an amount of 2 spends 100 coins; with Clamp first and Multiply second, each unit costs
	/// 38. Only Coin purchasables can succeed; any other currency returns false without spending or
	/// delivering.
	/// </summary>
	public bool Purchase(PurchasablesData.VirtualCurrencyPurchasable purchasable, int amount = 1, params PriceModifier[] priceModifiers) {
		bool purchaseSucceeded = false;

		int price = purchasable.Price;
		int value = 0;
		for (int i = 0; i < priceModifiers.Length; i++) {
			price = priceModifiers[i].Apply(price);
		}

		value = price * amount;

		if (purchasable.Currency == PurchasablesData.VirtualCurrency.Coin) {
			purchaseSucceeded = HomePlayerProfile.Player.UseVirtualCurrency(value);
		}

		if (purchaseSucceeded) {
			// The delivery outcome is not checked; once coins are spent, the purchase is counted,
			// saved and logged with the modified unit price.
			this.DeliverItems(purchasable, amount);

			HomePlayerProfile.Stats.IncrementPurchaseCount();

			HomePlayerProfile.Instance.SaveAllOnline();

			AnalyticsService.Instance.LogEvent(new PurchaseCompletedEvent(purchasable, amount, price));
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// If the id is missing or is not an IAP purchasable, Failure is reported to the callback at
	/// once.
	/// </summary>
	public void PurchaseIAP(string id, System.Action<IAPPurchaseResult, string> callback = null) {
		PurchasablesData.IAPPurchasable purchasable = Database.Instance.PurchasablesData.GetPurchasableById(id) as PurchasablesData.IAPPurchasable;
		if (purchasable == null) {
			if (callback != null) {
				callback(PurchasesManager.IAPPurchaseResult.Failure, "Couldn't find IAP purchasable.");
			}
			return;
		}

		this.PurchaseIAP(purchasable, callback);
	}

	/// <summary>
	/// The purchasable id is stored only together with a callback, so a purchase made without one
	/// is not tracked and its later events report to no caller. If a callback is already pending,
	/// this call returns silently and the new callback is never invoked.
	/// </summary>
	public void PurchaseIAP(PurchasablesData.IAPPurchasable purchasable, System.Action<IAPPurchaseResult, string> callback = null) {
		if(this._currentIAPPurchaseCallback != null)
			return;

		if (callback != null) {
			this._currentIAPPurchaseCallback = callback;
			this._currentIAPPurchasableId = purchasable.Id;
		}

		AnalyticsService.Instance.LogEvent(new IAPStartedEvent(purchasable));

		InAppPurchasesManager.Instance.PurchaseItem(purchasable.Id);
	}

	public void RestoreIAP() {
		InAppPurchasesManager.Instance.RetrieveCompletedTransactions();
	}

	/// <summary>
	/// A queued reload takes precedence over notifying listeners, so they only hear about the
	/// newest catalogue request; the failure handler below follows the same flow.
	/// </summary>
	private void OnGetItemsSucceeded(Dictionary<string, StoreItem> newItems) {
		this._iapDataLoaded = true;
		this._iapDataLoading = false;
		if(this._pendingIapDataLoad) {
			this._pendingIapDataLoad = false;
			this.LoadIAPData();
		} else if (this.OnIAPDataLoaded != null) {
			this.OnIAPDataLoaded(true);
		}
	}
	
	private void OnGetItemsFailed() {
		this._iapDataLoaded = false;
		this._iapDataLoading = false;
		
		if(this._pendingIapDataLoad) {
			this._pendingIapDataLoad = false;
			this.LoadIAPData();
		} else if (this.OnIAPDataLoaded != null) {
			this.OnIAPDataLoaded(false);
		}		
	}

	/// <summary>
	/// Cancellation and failure carry no item id, so they are reported to whichever callback is
	/// tracked; the deferral handler does check the id.
	/// </summary>
	private void OnPurchaseCancelled(string error) {
		if(this._currentIAPPurchaseCallback != null) {
			this._currentIAPPurchaseCallback(PurchasesManager.IAPPurchaseResult.Cancellation, error);
			this.ClearCurrentIAP();
		}
	}
	
	private void OnPurchaseDeferred(InAppPurchase purchase) {
		if(this._currentIAPPurchaseCallback != null && purchase.ItemId == this._currentIAPPurchasableId) {
			this._currentIAPPurchaseCallback(PurchasesManager.IAPPurchaseResult.Deferral, null);
			this.ClearCurrentIAP();
		}
	}
	
	private void OnPurchaseFailed(string error) {
		if(this._currentIAPPurchaseCallback != null) {
			this._currentIAPPurchaseCallback(PurchasesManager.IAPPurchaseResult.Failure, error);
			this.ClearCurrentIAP();
		}
	}

	/// <summary>
	/// Items are delivered at once with no validation event, so nothing is logged for validation on
	/// this path.
	/// </summary>
	private void OnPurchaseAwaitingConfirmation(InAppPurchase purchase) {
		this._timeBeforePurchaseValidation = Time.time;
		this.OnPurchaseValidated(purchase, null);
	}

	/// <summary>
	/// The handler unsubscribes itself first, so each request is handled here only once. When the
	/// request succeeds, the receipt decides the outcome only if ApplyReceiptValidation is on; with
	/// it off, valid and invalid receipts are delivered alike. A cancelled or failed request also
	/// delivers, and the event records whether the mirrors kill switch was on during a
	/// cancellation.
	/// </summary>
	private void OnPurchaseValidationCompleted<T>(RequestResult result, BasePurchaseValidationRequest<T> request) where T : BasePurchaseValidationRequest<T> {
		InAppPurchase purchase = request.CustomData["InAppPurchase"] as InAppPurchase;
		IAPValidationEvent validationAnalyticEvent = new IAPValidationEvent();
		request.OnCompleted -= OnPurchaseValidationCompleted;
		
		validationAnalyticEvent.MirrorsKillSwitchOn = result == RequestResult.Cancelled && MirrorsManager.Instance.KillSwitch;
		validationAnalyticEvent.ValidationRequestResult = result;
		validationAnalyticEvent.ValidationRequestErrorCode = request.ErrorCode;
		validationAnalyticEvent.ValidationApplied = Database.Instance.ABTestingData.ApplyReceiptValidation;
		validationAnalyticEvent.ReceiptIsValid = request.IsPurchaseValid;
		
		if(result == RequestResult.Success) {
			if(!Database.Instance.ABTestingData.ApplyReceiptValidation) {
				this.OnPurchaseValidated(purchase, validationAnalyticEvent);
			} else if(request.IsPurchaseValid){
				this.OnPurchaseValidated(purchase, validationAnalyticEvent);
			} else {
				this.OnPurchaseInvalidated(purchase, validationAnalyticEvent);
			}
		} else {
			this.OnPurchaseValidated(request.CustomData["InAppPurchase"] as InAppPurchase, validationAnalyticEvent);
		}
	}

	/// <summary>
	/// Logs the failure, reports Failure to a matching callback and records the purchase id, so
	/// that the later success event skips counting it. Then it finishes the store transaction.
	/// </summary>
	private void OnPurchaseInvalidated(InAppPurchase purchase, IAPValidationEvent validationAnalyticEvent) {
		if(validationAnalyticEvent != null) {
			validationAnalyticEvent.PurchasedItemsDeliveryResult = ItemsDeliveryResult.Failure;
			AnalyticsService.Instance.LogEvent(validationAnalyticEvent);
		}

		if(this._currentIAPPurchaseCallback != null && purchase.ItemId == this._currentIAPPurchasableId) {
			this._currentIAPPurchaseCallback(PurchasesManager.IAPPurchaseResult.Failure, "Purchase validation failed.");
			this.ClearCurrentIAP();
		}

		if(!this._invalidPurchases.Contains(purchase.PurchaseId)) {
			this._invalidPurchases.Add(purchase.PurchaseId);
		}
		InAppPurchasesManager.Instance.FinishTransaction(purchase);
	}

	/// <summary>
	/// Delivery is Failure when the id matches no IAP purchasable, and any result other than
	/// Success is recorded so that the success event reports UnsuccessfulDelivery. Removing the id
	/// from _invalidPurchases lets a purchase that was first rejected and later validated be
	/// counted. The validation event is logged only when one was supplied.
	/// </summary>
	private void OnPurchaseValidated(InAppPurchase purchase, IAPValidationEvent validationAnalyticEvent) {
		ItemsDeliveryResult deliveryResult = ItemsDeliveryResult.Failure;
		PurchasablesData.IAPPurchasable purchasable = Database.Instance.PurchasablesData.GetPurchasableById(purchase.ItemId) as PurchasablesData.IAPPurchasable;
		if(purchasable!=null) {
			deliveryResult = this.DeliverItems(purchasable);
		}
		
		if (deliveryResult != ItemsDeliveryResult.Success) {
			if(!this._unsuccessfulItemsDeliveries.Contains(purchase.PurchaseId)) {
				this._unsuccessfulItemsDeliveries.Add(purchase.PurchaseId);
			}
		}
		
		if(validationAnalyticEvent != null) {
			validationAnalyticEvent.PurchasedItemsDeliveryResult = deliveryResult;
			AnalyticsService.Instance.LogEvent(validationAnalyticEvent);
		}

		this._invalidPurchases.Remove(purchase.PurchaseId);
		InAppPurchasesManager.Instance.FinishTransaction(purchase);
	}

	/// <summary>
	/// An invalidated purchase is only removed from its list. Any other purchase increments the
	/// purchase count, is logged only when the store has item info for it, and reports
	/// UnsuccessfulDelivery or SuccessfulDelivery to a matching callback. The profile is saved in
	/// both branches.
	/// </summary>
	private void OnPurchaseFinished(InAppPurchase purchase) {
		if(this._invalidPurchases.Contains(purchase.PurchaseId)) {
			this._invalidPurchases.Remove(purchase.PurchaseId);
		} else {
			PurchasablesData.IAPPurchasable purchasable = Database.Instance.PurchasablesData.GetPurchasableById(purchase.ItemId) as PurchasablesData.IAPPurchasable;
			StoreItem itemInfo = InAppPurchasesManager.Instance.GetItemInfo(purchase.ItemId);

			bool unsuccessfulDelivery = false;
			if (this._unsuccessfulItemsDeliveries.Contains(purchase.PurchaseId)) {
				unsuccessfulDelivery = true;
				this._unsuccessfulItemsDeliveries.Remove(purchase.PurchaseId);
			}

			HomePlayerProfile.Stats.IncrementPurchaseCount();

			if (itemInfo != null) {
				AnalyticsService.Instance.LogEvent(new IAPCompletedEvent(itemInfo, purchasable, purchase));
			}

			if(this._currentIAPPurchaseCallback != null && purchase.ItemId == this._currentIAPPurchasableId) {
				this._currentIAPPurchaseCallback(unsuccessfulDelivery ? PurchasesManager.IAPPurchaseResult.UnsuccessfulDelivery : PurchasesManager.IAPPurchaseResult.SuccessfulDelivery, null);
				this.ClearCurrentIAP();
			}
		}

		HomePlayerProfile.Instance.SaveAllOnline();
	}

	private void ClearCurrentIAP() {
		this._currentIAPPurchaseCallback = null;
		this._currentIAPPurchasableId = null;
	}

	/// <summary>
	/// Null entries are skipped and not counted. Success needs every counted item delivered,
	/// Failure means none was, and Partial covers anything between; with 3 items and 2 delivered,
	/// the result is Partial. An empty list gives 0 == 0, so it counts as Success.
	/// </summary>
	private ItemsDeliveryResult DeliverItems(PurchasablesData.BasePurchasable purchasable, int amount = 1) {
		int successfulDeliveryItems = 0;
		int totalDeliveryItems = 0;
		foreach(PurchasablesData.PurchasableItem item in purchasable.Items) {
			if(item == null)
				continue;
			totalDeliveryItems++;
			if(this.DeliverItem(item, amount)) {
				successfulDeliveryItems++;
			}
		}
		
		if(successfulDeliveryItems == totalDeliveryItems)
			return PurchasesManager.ItemsDeliveryResult.Success;
		else if(successfulDeliveryItems == 0)
			return PurchasesManager.ItemsDeliveryResult.Failure;
		else
			return PurchasesManager.ItemsDeliveryResult.Partial;
	}

	/// <summary>
	/// value multiplies the item quantity by amount, so 5 coins bought 3 times adds 15.
	/// LifeExtension and the booster types ignore value, and a booster does nothing but still
	/// returns true when there is no LevelManager. Any exception returns false, and so does an
	/// unknown type, through missFeature.
	/// </summary>
	private bool DeliverItem(PurchasablesData.PurchasableItem item, int amount = 1) {
		bool missFeature = false;
		int value = item.Quantity * amount;
		try {
			switch(item.Type) {
			case PurchasablesData.PurchasableItemType.Coin:
				HomePlayerProfile.Player.AddVirtualCurrency(value, true);				
				break;
			case PurchasablesData.PurchasableItemType.Life:
				HomePlayerProfile.Player.AddLives(value, true);
				break;
			case PurchasablesData.PurchasableItemType.LifeExtension:
				HomePlayerProfile.Player.ExtendMaxLives();
				HomePlayerProfile.Player.RefillLives();
				break;
			case PurchasablesData.PurchasableItemType.Move:
				// Moves and time are added by a coroutine, so this returns true before the
				// increments happen, and errors raised inside the coroutine are not caught here.
				this.IncrementMoveCount(value);
				break;
			case PurchasablesData.PurchasableItemType.Time:
				this.IncrementTimeCounter(value);
				break;
			case PurchasablesData.PurchasableItemType.SpawnRainbowsBooster:
				if(LevelManager.Instance != null) {
					LevelManager.Instance.RainbowBoostEnabled = true;
				}
				break;
			case PurchasablesData.PurchasableItemType.BoovPowerBooster:
				if(LevelManager.Instance != null) {
					LevelManager.Instance.PowerMoveBoostEnabled = true;
				}
				break;
			case PurchasablesData.PurchasableItemType.RainbowfyPowerUp:
				HomePlayerProfile.Powerup.IncrementPowerUpCount("Rainbowfy", value);
				break;
			case PurchasablesData.PurchasableItemType.CrossClearPowerUp:
				HomePlayerProfile.Powerup.IncrementPowerUpCount("CrossClear", value);
				break;
			case PurchasablesData.PurchasableItemType.MagneticPowerUp:
				HomePlayerProfile.Powerup.IncrementPowerUpCount("MagneticPowerup", value);
				break;
			case PurchasablesData.PurchasableItemType.UnlockProgressionGate:
				// Logged before the unlock, because UnlockCurrentProgressionGate clears
				// ProgressionGateId.
				AnalyticsService.Instance.LogEvent(new GateUnlocked(HomePlayerProfile.Progression.ProgressionGateId, GateUnlocked.Vias.PayingFee));
				ProgressionGateManager.Instance.UnlockCurrentProgressionGate();
				break;
			case PurchasablesData.PurchasableItemType.CharacterMoveRefill:
				LevelManager.Instance.CurrentCharacter.RefillSpecialMove();
				break;
			default:
				missFeature = true;
				break;
			}
		} catch (System.Exception) {
			return false;
		}

		return !missFeature; // Returns false if there's a miss integrated feature or there's an exception
	}

	/// <summary>
	/// Adds one move every half second with restriction sounds muted, and turns the sounds back on
	/// after the last increment. The finally block also restores them when the iterator finishes or
	/// is disposed, so with 0 moves the sounds come back at once.
	/// </summary>
	private IEnumerator IncrementMoveCountCoroutine(int movesQuantity) {
		GameHUD.Instance.PlayRestrictionSounds = false;
		try {
			for (int i = 0; i < movesQuantity; i++) {
				if (LevelManager.Instance != null) {
					LevelManager.Instance.UpdateNewRestrictions(0, 1);
				}
				if(i == movesQuantity-1) {
					GameHUD.Instance.PlayRestrictionSounds = true;
				}
				yield return new WaitForSeconds(0.5f);
			}
		} finally {
			GameHUD.Instance.PlayRestrictionSounds = true;
		}
	}

	/// <summary>
	/// Adds one time unit every 0.01 seconds through UpdateNewRestrictions(1, 0), plus one bomb
	/// move on steps 0, 6, 12 and so on; 15 units give 3 bomb moves. Sounds are handled as in the
	/// move coroutine.
	/// </summary>
	private IEnumerator IncrementTimeCounterCoroutine(int timeQuantity) {
		GameHUD.Instance.PlayRestrictionSounds = false;
		try {
			for (int i = 0; i < timeQuantity; i++) {
				if (LevelManager.Instance != null) {
					LevelManager.Instance.UpdateNewRestrictions(1, 0);
					if (i % 6 == 0) {
						LevelManager.Instance.AddMovesToBombs(1);
					}
				}
				if(i == timeQuantity-1) {
					GameHUD.Instance.PlayRestrictionSounds = true;
				}
				yield return new WaitForSeconds(0.01f);
			}
		} finally {
			GameHUD.Instance.PlayRestrictionSounds = true;
		}
	}

	public void IncrementMoveCount(int movesQuantity) {
		StartCoroutine(this.IncrementMoveCountCoroutine(movesQuantity));
	}

	public void IncrementTimeCounter(int timeQuantity) {
		StartCoroutine(this.IncrementTimeCounterCoroutine(timeQuantity));
	}
}
