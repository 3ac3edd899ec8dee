// Stands in for the in-app purchase plug-in (the store). It answers unpaid: the products load from
// the items the game hands it (with no price known), a purchase fails (or is cancelled, when a test's
// own call sets TestCancelNextPurchase), restore finds nothing. Only a test's own call
// (TestPayNextPurchase) makes one purchase go through: it then awaits confirmation, and
// FinishTransaction reports it succeeded.
using System;
using System.Collections.Generic;
using UnityEngine;

public class InAppPurchasesManager
{
	private static InAppPurchasesManager sInstance;

	public static InAppPurchasesManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new InAppPurchasesManager();
			}
			return sInstance;
		}
	}

	public event Action<Dictionary<string, StoreItem>> OnGetItemsSucceeded;
	public event Action OnGetItemsFailed;
	public event Action<InAppPurchase> OnPurchaseDeferred;
	public event Action<string> OnPurchaseCancelled;
	public event Action<string> OnPurchaseFailed;
	public event Action<InAppPurchase> OnPurchaseAwaitingConfirmation;
	public event Action<InAppPurchase> OnPurchaseSucceeded;

	// Test hook: only a test sets it; the next purchase then goes through, and it is cleared.
	public bool TestPayNextPurchase;
	// Test hook: the next purchase is cancelled by the player instead of failing; cleared after.
	public bool TestCancelNextPurchase;

	private Dictionary<string, StoreItem> _items = new Dictionary<string, StoreItem>();
	private List<InAppPurchase> _pending = new List<InAppPurchase>();

	public void SetInAppPurchasesData(List<Item> items)
	{
		_items = new Dictionary<string, StoreItem>();
		for (int i = 0; i < items.Count; i++)
		{
			StoreItem storeItem = new StoreItem();
			storeItem.ItemId = items[i].ItemId;
			_items[storeItem.ItemId] = storeItem;
		}
		Debug.Log("InAppPurchases: " + _items.Count + " products loaded");
		if (OnGetItemsSucceeded != null)
		{
			OnGetItemsSucceeded(_items);
		}
	}

	public StoreItem GetItemInfo(string itemId)
	{
		StoreItem item;
		return itemId != null && _items.TryGetValue(itemId, out item) ? item : null;
	}

	public void PurchaseItem(string itemId)
	{
		if (TestCancelNextPurchase)
		{
			TestCancelNextPurchase = false;
			Debug.Log("InAppPurchases: purchase of " + itemId + " cancelled");
			if (OnPurchaseCancelled != null)
			{
				OnPurchaseCancelled("Cancelled");
			}
			return;
		}
		if (!TestPayNextPurchase)
		{
			Debug.Log("InAppPurchases: purchase of " + itemId + " failed, billing unavailable");
			if (OnPurchaseFailed != null)
			{
				OnPurchaseFailed("Billing unavailable");
			}
			return;
		}
		TestPayNextPurchase = false;
		InAppPurchase purchase = new InAppPurchase();
		purchase.ItemId = itemId;
		purchase.PurchaseId = Guid.NewGuid().ToString();
		_pending.Add(purchase);
		Debug.Log("InAppPurchases: purchase of " + itemId + " awaiting confirmation");
		if (OnPurchaseAwaitingConfirmation != null)
		{
			OnPurchaseAwaitingConfirmation(purchase);
		}
	}

	public void FinishTransaction(InAppPurchase purchase)
	{
		if (!_pending.Remove(purchase))
		{
			return;
		}
		Debug.Log("InAppPurchases: purchase of " + purchase.ItemId + " finished");
		if (OnPurchaseSucceeded != null)
		{
			OnPurchaseSucceeded(purchase);
		}
	}

	public void RetrieveCompletedTransactions()
	{
		Debug.Log("InAppPurchases: restore found no purchases");
	}
}

public class Item
{
	public string ItemId;
	public bool IsConsumable;
}

public class StoreItem
{
	public string ItemId;
	public float Price;
	public string CurrencyCode = string.Empty;
	public string FormattedPrice = string.Empty;
	public string FormattedRegularPrice = string.Empty;

	public void SetDataFromServerItemRegularPrice(StoreItem regularItem)
	{
		FormattedRegularPrice = regularItem.FormattedPrice;
	}
}

public class InAppPurchase
{
	public string ItemId;
	public string PurchaseId;
}
