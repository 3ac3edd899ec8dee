using UnityEngine;
using System;
using System.Collections.Generic;

public class PurchasablesData : DataPage
{
	// Different types of purchasable features.
	public enum PurchasableItemType
	{
		/// <summary>
		/// Unity stores enum fields by their number, so changing a value remaps saved data; the
		/// listed order itself does not matter.
		/// </summary>
		Coin = 0,
		Life = 1,
		LifeExtension = 5,
		Move = 2,
		Time = 3,

		SpawnRainbowsBooster = 8,
		BoovPowerBooster = 9,

		RainbowfyPowerUp = 11,
		CrossClearPowerUp = 12,
		MagneticPowerUp = 13,

		UnlockProgressionGate = 10,

		CharacterMoveRefill = 14,
	}
	
	// Different currencies, so far just one coin.
	public enum VirtualCurrency
	{
		Coin,
	}

	public enum AnalyticCategory
	{
		None,
		SCPack,
		Life,
		Booster,
		PowerUp,
		CharacterAbility,
		SpecialOffer,
	}
	
	// Thing that gets bought or sold in the store.
	[Serializable]
	public class PurchasableItem
	{
		// Type of feature.
		public PurchasableItemType Type;
		
		// Amount of that.
		public int Quantity;
	}
	
	// Base class for store stuff.
	[Serializable]
	public abstract class BasePurchasable
	{			
		// E.g. iap001.
		public string Id;
		
		// For analytics, what are we selling?
		public PurchasablesData.AnalyticCategory AnalyticCategory = PurchasablesData.AnalyticCategory.None;
					
		// What the player gets from it.
		public List<PurchasableItem> Items = new List<PurchasableItem>();

		// Shortcut to get the first item as most items are a single-item purchase.
		public PurchasableItem Item
		{
			get
			{
				// Returns null when the list is empty, so callers must handle purchasables with no
				// items.
				return Items.Count == 0 ? null : Items[0];
			}
		}

		// Copy of this purchasable with its own list of items.
		internal BasePurchasable Copy()
		{
			// MemberwiseClone is shallow and would leave the copy sharing the Items list, so the
			// list and each item are rebuilt below.
			BasePurchasable copy = (BasePurchasable)MemberwiseClone();
			if (Items != null)
			{
				copy.Items = new List<PurchasableItem>(Items.Count);
				for (int i = 0; i < Items.Count; ++i)
				{
					PurchasableItem item = Items[i];
					if (item == null)
					{
						// Null entries are kept so the copy's indexes match the source's.
						copy.Items.Add(null);
					}
					else
					{
						PurchasableItem itemCopy = new PurchasableItem();
						itemCopy.Type = item.Type;
						itemCopy.Quantity = item.Quantity;
						copy.Items.Add(itemCopy);
					}
				}
			}
			return copy;
		}
	}
	
	// Thing purchasable with virtual currency.
	[Serializable]
	public class VirtualCurrencyPurchasable : BasePurchasable
	{			
		// Currency type (so far always coin).
		public VirtualCurrency Currency;
		
		public int Price;
	}

	// Thing purchasable with real currency.
	[Serializable]
	public class IAPPurchasable : BasePurchasable
	{
		public bool IsConsumable;
	}

	// Layout of a store page: its purchasables and the top seller.
	[Serializable]
	public class StoreListing
	{
		public string StoreId;
		public List<string> Purchasables;
		public string TopSeller;		
	}
	
	public List<StoreListing> StoreListings;

	public List<VirtualCurrencyPurchasable> VirtualCurrencyPurchasables;

	public List<IAPPurchasable> IAPPurchasables;

	// Dictionary for quick access to a BasePurchasable.
	private Dictionary<string, BasePurchasable> _idToPurchasableMap;

	// Dictionary for quick access to a StoreListing.
	private Dictionary<string, StoreListing> _idToStoreListingMap;
	
	public int ExpensiveCoinPackAboveQuantity = 200;
	
	// Overrides for the Coin Store design.
	[Serializable]
	public class CoinStoreDataOverride
	{
		public string SaleItemColorStyle;
	}
	
	public CoinStoreDataOverride CoinStoreOverride { get; set; }

	protected override void OnEnable()
	{
		base.OnEnable();

		_idToPurchasableMap = new Dictionary<string, BasePurchasable>();
		_idToStoreListingMap = new Dictionary<string, StoreListing>();
		
		// Reset on every enable, so an override lasts only until the next OnEnable.
		CoinStoreOverride = null;
		
		// Build a lookup table by ID.

		for (int i = 0; i < IAPPurchasables.Count; ++i)
		{
			BasePurchasable purchasable = IAPPurchasables[i];
			
			// A repeated id overwrites the earlier entry; virtual-currency entries are indexed
			// after IAP ones, so they win a clash.
			_idToPurchasableMap[purchasable.Id] = purchasable;
		}

		for (int i = 0; i < VirtualCurrencyPurchasables.Count; ++i)
		{
			BasePurchasable purchasable = VirtualCurrencyPurchasables[i];
			
			_idToPurchasableMap[purchasable.Id] = purchasable;
		}
						
		for (int i = 0; i < StoreListings.Count; ++i)
		{
			StoreListing storeListing = StoreListings[i];
			
			// A repeated StoreId keeps the last listing.
			_idToStoreListingMap[storeListing.StoreId] = storeListing;
		}	
	}
	
	// Copies an existing purchasable so it can be modified without touching the original.

	public BasePurchasable ClonePurchasable(BasePurchasable source)
	{
		return source.Copy();
	}
	
	// Use this to get IAPPurchasable and VirtualCurrencyPurchasable objects by ID.
	
	public BasePurchasable GetPurchasableById(string id)
	{
		BasePurchasable purchaseable = null;

		// An unknown id gives null rather than throwing.
		_idToPurchasableMap.TryGetValue(id, out purchaseable);
		
		return purchaseable;
	}
	
	// Use this to get store listings by store ID.

	public StoreListing GetStoreListingByStoreId(string storeId)
	{
		StoreListing storeListing = null;

		_idToStoreListingMap.TryGetValue(storeId, out storeListing);
		
		return storeListing;
	}	
		
	public void AddPurchasable(BasePurchasable purchasable)
	{
		// Dictionary.Add throws on a repeated id before the list is touched, so a rejected
		// purchasable is never appended. Anything that is not an IAPPurchasable goes to the
		// virtual-currency list.
		_idToPurchasableMap.Add(purchasable.Id, purchasable);
		if (purchasable is IAPPurchasable) IAPPurchasables.Add(purchasable as IAPPurchasable);
		else VirtualCurrencyPurchasables.Add(purchasable as VirtualCurrencyPurchasable);
	}
}

public static class PurchasableItemTypeExtensions
{
	public static bool IsCurrency(this PurchasablesData.PurchasableItemType type)
	{
		// Only Coin counts as currency.
		return type == PurchasablesData.PurchasableItemType.Coin;
	}
}
