/*
 * Shared behaviour for coin-pack store views. On Awake it records each slot's position and icon
 * layout, hooks each slot's buy event, and fills the slots once in-app purchase data is available,
 * showing a loading or failed panel until then. GetCoinStoreItemInfos joins the listing named by
 * this view's Name with store-side items and discount ids. LoadItems writes those into the slots
 * and passes the count of filled slots to the subclass's UpdateLayout. A purchase runs OnBuyItem,
 * then the result popup's OnShown, then PurchaseIAP, whose callback OnPurchaseResult reports to
 * the popup and clears the shared _purchasable and _currentResultPopup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Base class for all Coin Stores
/// </summary>
public abstract class CoinStore : View
{
	#region Inner Classes
	/// <summary>
	/// Icon sprite, scale and local position captured from one slot in Awake, so LoadItems can hand
	/// icons out by quantity rank.
	/// </summary>
	protected class ItemIconLayout
	{
		public int SpriteId;
		public Vector3 Scale;
		public Vector3 Position;
	}

	/// <summary>
	/// One listing entry joined with its store-side item; Purchasable or IAPStoreItem may be null,
	/// which LoadItems treats as an unfilled slot.
	/// </summary>
	protected class CoinStoreItemInfos
	{
		public CoinStoreItemInfos(string id, PurchasablesData.IAPPurchasable purchasable,
								StoreItem iapStoreItem, bool isTopSeller, int percentOff)
		{
			Id = id;
			Purchasable = purchasable;
			IAPStoreItem = iapStoreItem;
			IsTopSeller = isTopSeller;
			PercentOff = percentOff;
		}

		public string Id
		{
			get;
			protected set;
		}

		public PurchasablesData.IAPPurchasable Purchasable
		{
			get;
			protected set;
		}

		public StoreItem IAPStoreItem
		{
			get;
			protected set;
		}

		public bool IsTopSeller
		{
			get;
			protected set;
		}

		public int PercentOff
		{
			get;
			protected set;
		}
	}
	#endregion


	#region Members
	public List<StoreItemUI> StoreItemUIs = new List<StoreItemUI>();
	public GameObject LoadingPanel;
	public GameObject FailedLoadingPanel;
	public GameObject ItemsPanel;

	protected IAPResultPopup _currentResultPopup;
	protected PurchasablesData.IAPPurchasable _purchasable;

	protected InMenusTopBar.TopMenuState _inMenusTopBarState;
	protected GameHUD.TopMenuState _inGameTopBarState;

	// To go back to its original position and to have original icon if returning and this CoinStore object is reused.
	protected List<Vector3> _originalItemPositions = new List<Vector3>();
	protected List<ItemIconLayout> _originalItemIconLayouts = new List<ItemIconLayout>();

	/// <summary>
	/// -1 turns off the auto-close check in OnRecoverFocus; CloseWhenHasEnoughCoins sets any other
	/// value.
	/// </summary>
	protected int _closeWhenHasEnoughCoinsAmount = -1;
	#endregion


	#region Unity Inspector Variables
	#endregion


	#region Unity Methods
	protected virtual void Awake()
	{
		for (int i = 0; i < StoreItemUIs.Count; i++)
		{
			// Save original positions and local scales
			ItemIconLayout layout = new ItemIconLayout();
			layout.SpriteId = StoreItemUIs[i].Icon.spriteId;
			layout.Scale = StoreItemUIs[i].Icon.scale;
			layout.Position = StoreItemUIs[i].Icon.gameObject.transform.localPosition;

			StoreItemUIs[i].OnBuy += OnBuyItem;
			StoreItemUIs[i].IsTopSeller = false;

			Vector3 originalPos = StoreItemUIs[i].gameObject.transform.localPosition;
			_originalItemPositions.Add(new Vector3(originalPos.x, originalPos.y, originalPos.z));
			_originalItemIconLayouts.Add(layout);
		}

		// The loading branch is also taken when data is loaded but no slot could be filled, and it
		// then waits for another load; LoadIAPData is only started when no load is already in
		// progress.
		if (!PurchasesManager.Instance.IAPDataLoaded || !LoadItems())
		{
			ActivatePanel(LoadingPanel);
			PurchasesManager.Instance.OnIAPDataLoaded += OnIAPDataLoaded;

			if(!PurchasesManager.Instance.IAPDataLoading)
				PurchasesManager.Instance.LoadIAPData();
		}
		else
		{
			ActivatePanel(ItemsPanel);
		}
	}
	#endregion


	#region View Overrides
	protected override void OnShow()
	{
		if (InMenusTopBar.Instance != null)
		{
			_inMenusTopBarState = InMenusTopBar.Instance.TopElementState;
			InMenusTopBar.Instance.ShowTopElements(InMenusTopBar.TopMenuState.Normal);
		}
		else if (GameHUD.Instance != null)
		{
			_inGameTopBarState = GameHUD.Instance.TopElementState;
			GameHUD.Instance.ShowTopElements(GameHUD.TopMenuState.LifeAndCurrency, false);
		}

		UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.StoreEnteredEvent(GetType().ToString()));
	}

	private void OnIAPDataLoaded(bool success)
	{
		// Unsubscribes first, so each subscription made in Awake or Reload handles exactly one
		// load result.
		PurchasesManager.Instance.OnIAPDataLoaded -= OnIAPDataLoaded;
		if (!success || !LoadItems())
		{
			ActivatePanel(FailedLoadingPanel);
		}
		else
		{
			ActivatePanel(ItemsPanel);
		}
	}

	protected override void OnRecoverFocus()
	{
		if (InMenusTopBar.Instance != null)
		{
			InMenusTopBar.Instance.ShowTopElements(InMenusTopBar.TopMenuState.Normal);
		}
		else if (GameHUD.Instance != null)
		{
			GameHUD.Instance.ShowTopElements(GameHUD.TopMenuState.LifeAndCurrency, false);
		}

		// When a target was set and the player now has it, the store closes at once with its
		// recover-focus and close transitions disabled; Close turns them back on after base.Close.
		if (_closeWhenHasEnoughCoinsAmount != -1 && HomePlayerProfile.Player.HasEnoughCurrency(_closeWhenHasEnoughCoinsAmount))
		{
			_recoverFocusTransition.EnableAnimation(false);
			_closeTransition.EnableAnimation(false);
			Close();
		}
	}
	#endregion

	public void CloseWhenHasEnoughCoins(int amount)
	{
		_closeWhenHasEnoughCoinsAmount = amount;
	}

	protected virtual void OnDestroy()
	{
		PurchasesManager.Instance.OnIAPDataLoaded -= OnIAPDataLoaded;
	}

	protected void Reload()
	{
		PurchasesManager.Instance.OnIAPDataLoaded += OnIAPDataLoaded;
		PurchasesManager.Instance.LoadIAPData();
		ActivatePanel(LoadingPanel);
	}

	private bool LoadItems()
	{
		List<CoinStoreItemInfos> infos = GetCoinStoreItemInfos();

		List<CoinStoreItemInfos> validItemInfos = new List<CoinStoreItemInfos>();

		// remove elements without purchasable or item
		for (int validIndex = 0; validIndex < infos.Count && validIndex < StoreItemUIs.Count; validIndex++)
		{
			// Only entries within the slot count are ranked, and only those with a purchasable and
			// an item.
			if (infos[validIndex].Purchasable != null && infos[validIndex].Purchasable.Item != null)
				validItemInfos.Add(infos[validIndex]);
		}

		// Sorting by ascending quantity makes each entry's index its rank: quantities 500, 100,
		// 1000 in slots 0, 1, 2 get ranks 1, 0, 2.
		validItemInfos.Sort(delegate (CoinStoreItemInfos item1, CoinStoreItemInfos item2)
		{
			return item1.Purchasable.Item.Quantity.CompareTo(item2.Purchasable.Item.Quantity);
		});

		int validItemCount = 0;

		for (int i = 0; i < StoreItemUIs.Count; i++)
		{
			StoreItemUI store = StoreItemUIs[i];

			// Slots beyond the listing, or whose entry lacks a store item, purchasable or item,
			// are marked invalid for UpdateLayout to handle.
			if (i >= infos.Count)
			{
				store.IsValid = false;
				continue;
			}

			CoinStoreItemInfos itemInfo = infos[i];

			if (itemInfo.IAPStoreItem == null)
			{
				store.IsValid = false;
				continue;
			}

			if (itemInfo.Purchasable == null || itemInfo.Purchasable.Item == null)
			{
				store.IsValid = false;
				continue;
			}

			store.Id = itemInfo.Purchasable.Id;

			store.FormattedQuantity = GetFormattedQuantity(itemInfo.Purchasable.Item.Quantity);

			store.FormattedPrice = itemInfo.IAPStoreItem.FormattedPrice;
			store.FormattedRegularPrice = itemInfo.IAPStoreItem.FormattedRegularPrice;
			store.PercentOff = itemInfo.PercentOff;
			store.IsTopSeller = itemInfo.IsTopSeller;
			store.IsValid = true;

			// Reposition, reorder and adapt the texts BEFORE setting the parent's active state
			// otherwise, some tk2dsprites LocalBounds would be time of frame inaccurately calculated.
			ItemIconLayout layout = _originalItemIconLayouts[validItemInfos.IndexOf(itemInfo)];

			// The icon comes from the slot whose captured layout matches this entry's rank, so in
			// the example above slot 0 (500 coins) shows slot 1's original icon, keeping icons
			// ordered by pack size whatever the listing order.
			store.Icon.spriteId = layout.SpriteId;
			store.Icon.scale = layout.Scale;
			store.Icon.transform.localPosition = layout.Position;

			++validItemCount;
		}

		// False sends callers to the loading or failed panel instead of laying out.
		if (validItemCount == 0)
			return false;

		UpdateLayout(validItemCount);
		return true;
	}

	protected abstract void UpdateLayout(int validItemCount);

	protected List<CoinStoreItemInfos> GetCoinStoreItemInfos()
	{
		List<CoinStoreItemInfos> itemInfos = new List<CoinStoreItemInfos>();

		// The listing is looked up by this view's Name; a missing listing yields an empty list.
		PurchasablesData.StoreListing storeListing = Database.Instance.PurchasablesData.GetStoreListingByStoreId(Name);

		if (storeListing != null)
		{
			for (int i = 0; i < storeListing.Purchasables.Count; ++i)
			{
				int percentOff = 0;

				// Look for a store item coming from the store which has the same identifier.
				StoreItem itemInfo = InAppPurchasesManager.Instance.GetItemInfo(storeListing.Purchasables[i]);

				// server responses, having a regular price combined with the discounted one.
				if (itemInfo != null)
				{
					// A discounted store id carries its regular id and percentage, e.g.
					// "pack_discount_30" or "pack_discount_30_x" gives regular id "pack" and 30
					// percent; percentOff stays 0 unless the store also knows the regular id.
					Match discountedItemMatch = _discountItemIdRegex.Match(itemInfo.ItemId);

					if (discountedItemMatch.Success)
					{
						StoreItem regularIAPItem = InAppPurchasesManager.Instance.GetItemInfo(discountedItemMatch.Groups["regularid"].Value);

						if (regularIAPItem != null)
						{
							itemInfo.SetDataFromServerItemRegularPrice(regularIAPItem);
							percentOff = discountedItemMatch.Groups["percentoff"].Value.ToInt();
						}
					}
				}

				// The purchasable may be null for an unknown or non-IAP id; the entry is still
				// added so list indices stay aligned with the listing and the slots.
				PurchasablesData.IAPPurchasable purchasable = Database.Instance.PurchasablesData.GetPurchasableById(storeListing.Purchasables[i]) as PurchasablesData.IAPPurchasable;

				itemInfos.Add(new CoinStoreItemInfos(
							  storeListing.Purchasables[i],
							  purchasable,
							  itemInfo,
							  storeListing.Purchasables[i] == storeListing.TopSeller,
							  percentOff));
			}
		}

		return itemInfos;
	}

	protected static Regex _discountItemIdRegex = new Regex(@"^(?<regularid>.*)_discount_(?<percentoff>[0-9]+)(_\w+)?$");

	protected virtual string GetFormattedQuantity(int quantity)
	{
		return string.Format(SellariaLocalization.Instance.GetValue("GetCoins_XSmekCoins"), quantity);
	}

	protected void ActivatePanel(GameObject panel)
	{
		// Exactly one of the three panels stays active; passing any other object hides all three.
		LoadingPanel.SetActive(LoadingPanel == panel);
		FailedLoadingPanel.SetActive(FailedLoadingPanel == panel);
		ItemsPanel.SetActive(ItemsPanel == panel);
	}

	protected void OnBuyItem(string id)
	{
		_purchasable = Database.Instance.PurchasablesData.GetPurchasableById(id) as PurchasablesData.IAPPurchasable;

		// An unknown product is reported as a failure without opening the result popup.
		if (_purchasable == null)
		{
			OnPurchaseResult(PurchasesManager.IAPPurchaseResult.Failure, "Couldn't find the product.");
			return;
		}

		// Perform IAP
		_currentResultPopup = ViewManager.Instance.ShowView("IAPResultPopup", null) as IAPResultPopup;
		// The purchase starts only after the popup is shown, in OnResultPopupShown, which
		// unsubscribes itself.
		_currentResultPopup.OnShown += OnResultPopupShown;
	}

	protected virtual void OnResultPopupShown(View view)
	{
		_currentResultPopup.OnShown -= OnResultPopupShown;
		PurchasesManager.Instance.PurchaseIAP(_purchasable, OnPurchaseResult);
	}

	protected virtual void OnPurchaseResult(PurchasesManager.IAPPurchaseResult result, string errorMessage)
	{
		// Play a sound if the purchase was succesful.
		// We only do that here because Currency might get updated in the background (*new purchasables!*)...
		// and the sound might play when the change could not have taken place!
		// That's why we don't use a coroutine or an event when the currency changed.
		if (result == PurchasesManager.IAPPurchaseResult.SuccessfulDelivery)
		{
			// A pack at or above the database's expensive-quantity threshold plays the expensive
			// cue, anything smaller the cheap one.
			AudioController.Play(_purchasable.Item.Quantity >= Database.Instance.PurchasablesData.ExpensiveCoinPackAboveQuantity ? "sfx_ui_buy_expensive" : "sfx_ui_buy_cheap");
		}

		if (_currentResultPopup != null)
			_currentResultPopup.SetResult(result);
		// Both fields are cleared after every result so the next buy starts fresh.
		_currentResultPopup = null;
		_purchasable = null;
	}

	public override void Close()
	{
		if (InMenusTopBar.Instance != null)
		{
			// Restores the top bar state saved in OnShow.
			InMenusTopBar.Instance.ShowTopElements(_inMenusTopBarState);
		}
		else if (GameHUD.Instance != null)
		{
			GameHUD.Instance.ShowTopElements(_inGameTopBarState, false);
		}

		base.Close();
		_recoverFocusTransition.EnableAnimation(true);
		_closeTransition.EnableAnimation(true);
	}
}
