/*
 * Applies Swrve store resources to the purchasables database: store listings, in-app and
 * virtual-currency purchasables, and the sale item style. Each pass resets PurchasablesData in the
 * pre hook and lets the mapped callbacks update existing entries or add new ones by uid. The post
 * hook then marks the data dirty and reloads IAP data when needed. Purchasable items come from a
 * semicolon- and comma-separated attribute and are replaced only when at least one pair parses.
 */
using System;
using System.Collections.Generic;
using Swrve.ResourceManager;

public class StoreABTestingDataHandler : BaseABTestingDataHandler {
	/// <summary>
	/// IAP ids present before a reprocess, compared afterwards to spot newly added ones.
	/// </summary>
	List<string> _previousIapPurchasableIds = new List<string> ();

	public StoreABTestingDataHandler () {
		// do nothing
	}

	public override void Init (SwrveSDK swrveSDK) {
		base.Init (swrveSDK);

		MapResourceClass ("store_listing", ManageStoreListingResource);
		MapResourceClass ("iap_purchasable", ManageIapPurchasableResource);
		MapResourceClass ("virtual_purchasable", ManageVirtualPurchasableResource);
		MapResourceClass ("store_appearance", ManageStoreAppearanceResource);

		ProcessData ();
	}

	public override void OnPreDataProcess () {
		// If IAP data has not been loaded, a reload is due anyway, so no ids need recording.
		bool isReloadingIapData = !PurchasesManager.Instance.IAPDataLoaded;

		_previousIapPurchasableIds.Clear ();
		if (!isReloadingIapData) {
			for (int i = 0; i < Database.Instance.PurchasablesData.IAPPurchasables.Count; i++) {
				_previousIapPurchasableIds.Add (Database.Instance.PurchasablesData.IAPPurchasables [i].Id);
			}
		}

		// Runs before the resource callbacks, so they modify the reset data rather than the
		// previous pass's result.
		Database.Instance.ResetToDefaultData (ref Database.Instance.PurchasablesData);
	}

	public override void OnPostDataProcess () {
		bool isReloadingIapData = !PurchasesManager.Instance.IAPDataLoaded;

		Database.Instance.PurchasablesData.SetDirty ();

		// Any IAP id absent before the reset counts as new and triggers a reload. For example,
		// previous [a, b] and current [a, b, c] reloads, while current [a] alone does not.
		if (!isReloadingIapData) {
			for (int i = 0; i < Database.Instance.PurchasablesData.IAPPurchasables.Count; i++) {
				if (!_previousIapPurchasableIds.Contains (Database.Instance.PurchasablesData.IAPPurchasables [i].Id)) {
					isReloadingIapData = true;
					break;
				}
			}
		}
		
		// LoadIAPData runs when IAP data was not loaded before, or when a new IAP id appeared.
		if (PurchasesManager.Instance != null && isReloadingIapData) {
			PurchasesManager.Instance.LoadIAPData ();
		}
	}

	void ManageStoreListingResource (SwrveResource res) {
		string uid = res.GetUid ();
		// Only uids ending in _listing are handled; the suffix is cut off to get the store id, so
		// coins_listing gives coins.
		if (uid == null || !uid.EndsWith ("_listing")) {
			// Bad resource class mapped!
			return;
		}

		string carouselId = uid.Remove (uid.Length - "_listing".Length, "_listing".Length);

		PurchasablesData.StoreListing storeListing = Database.Instance.PurchasablesData.GetStoreListingByStoreId (carouselId);
		if (storeListing != null) {
			// Listings are only updated, never created, so a uid for an unknown store is ignored.
			ManageStoreListingListAttributeResource (res, "purchasables", ref storeListing);

			string attributePurchasablesTopSeller;
			if (res.TryGetAttribute ("top_seller", null, out attributePurchasablesTopSeller)) {
				storeListing.TopSeller = attributePurchasablesTopSeller;
			}
		} else {
			// bad data
		}
	}

	void ManageStoreListingListAttributeResource (SwrveResource res, string attributeKey, ref PurchasablesData.StoreListing storeListing) {
		string attributePurchasables;
		if (res.TryGetAttribute (attributeKey, null, out attributePurchasables)) {
			List<string> parsedPurchasables = ExtractParts (',', attributePurchasables);
			// An attribute with no non-empty entries, such as " , ", leaves the existing list
			// unchanged rather than emptying it.
			if (parsedPurchasables.Count > 0) {
				storeListing.Purchasables.Clear ();
				storeListing.Purchasables.AddRange (parsedPurchasables);
			}
		}
	}

	void ManageIapPurchasableResource (SwrveResource res) {
		string purchasableId = res.GetUid ();
		if (purchasableId == null) {
			// bad data
			return;
		}

		PurchasablesData.BasePurchasable iapPurchasable = Database.Instance.PurchasablesData.GetPurchasableById (purchasableId);
		// Unknown ids create a new IAP purchasable; known ids only get their items and analytic
		// category updated and keep their consumable flag.
		if (iapPurchasable == null) {
			int isConsumable;
			// is_consumable defaults to 1, so a missing or default-marked value makes the item
			// consumable; any other number makes it non-consumable.
			res.TryGetAttribute<int> ("is_consumable", 1, out isConsumable);

			iapPurchasable = new PurchasablesData.IAPPurchasable ();
			iapPurchasable.Id = purchasableId;

			(iapPurchasable as PurchasablesData.IAPPurchasable).IsConsumable = (isConsumable == 1);

			ManagePurchasableResource (res, iapPurchasable);

			Database.Instance.PurchasablesData.AddPurchasable (iapPurchasable);
		} else {
			ManagePurchasableResource (res, iapPurchasable);
		}
	}

	void ManageStoreAppearanceResource (SwrveResource res) {
		string uid = res.GetUid ();
		if (uid == null) {
			// bad data
			return;
		}

		string attributeValue;
		// Only the sale_item uid is handled; the override object is created on first use.
		if (uid == "sale_item" && res.TryGetAttribute ("color_style", "blue_and_pink", out attributeValue)) {
			if (Database.Instance.PurchasablesData.CoinStoreOverride == null) {
				Database.Instance.PurchasablesData.CoinStoreOverride = new PurchasablesData.CoinStoreDataOverride ();
			}
			Database.Instance.PurchasablesData.CoinStoreOverride.SaleItemColorStyle = attributeValue;
		}
	}

	void ManageVirtualPurchasableResource (SwrveResource res) {
		string purchasableId = res.GetUid ();
		if (purchasableId == null) {
			// bad data
			return;
		}

		PurchasablesData.BasePurchasable virtualPurchasable = Database.Instance.PurchasablesData.GetPurchasableById (purchasableId);
		if (virtualPurchasable == null) {
			// A new virtual purchasable without a price attribute gets price 0.
			int price;
			res.TryGetAttribute<int> ("price", 0, out price);

			virtualPurchasable = new PurchasablesData.VirtualCurrencyPurchasable ();
			PurchasablesData.VirtualCurrencyPurchasable virtualCurrencyPurchasable = virtualPurchasable as PurchasablesData.VirtualCurrencyPurchasable;
			virtualCurrencyPurchasable.Id = purchasableId;
			virtualCurrencyPurchasable.Price = price;

			ManagePurchasableResource (res, virtualCurrencyPurchasable);

			Database.Instance.PurchasablesData.AddPurchasable (virtualCurrencyPurchasable);
		} else {
			int attributePrice = 0;
			PurchasablesData.VirtualCurrencyPurchasable virtualCurrencyPurchasable = virtualPurchasable as PurchasablesData.VirtualCurrencyPurchasable;
			// For an existing one, the price changes only when the attribute is present.
			if (res.TryGetAttribute<int> ("price", 0, out attributePrice)) {
				if (virtualCurrencyPurchasable.Price != attributePrice) {
					virtualCurrencyPurchasable.Price = attributePrice;
				}
			}

			ManagePurchasableResource (res, virtualPurchasable);
		}
	}

	void ManagePurchasableResource (SwrveResource res, PurchasablesData.BasePurchasable purchasable) {
		string attributePurchasableItems;
		// Items use the form type,quantity;type,quantity. For example, "coin,100; move,5; bogus,3"
		// gives a coin item and a move item and skips the unknown type.
		if (res.TryGetAttribute ("items", null, out attributePurchasableItems)) {
			bool attributeParsedAtLeastOnce = false;

			List<string> partsItemType = ExtractParts (';', attributePurchasableItems);
			for (int i = 0; i < partsItemType.Count; ++i) {
				List<string> partsTypeQuantity = ExtractParts (',', partsItemType [i]);
				if (partsTypeQuantity.Count == 2) {
					// Duplicate types are both added, not merged.
					PurchasablesData.PurchasableItemType? contentType = GetPurchasableItemType (partsTypeQuantity [0].Trim ());
					if (contentType != null) {
						int quantity = -1;
						if (Int32.TryParse (partsTypeQuantity [1], out quantity)) {
							// The existing items are cleared only at the first valid pair, so an
							// attribute with no valid pair keeps the previous items.
							if (!attributeParsedAtLeastOnce) {
								attributeParsedAtLeastOnce = true;
								purchasable.Items.Clear ();
							}

							PurchasablesData.PurchasableItem item = new PurchasablesData.PurchasableItem () {
								Type = contentType.Value,
								Quantity = quantity
							};
							purchasable.Items.Add (item);
						} else {
							// bad quantity
						}
					} else {
						// unsupported content type - just continue
					}
				}
				else {
					// badly structured purchasable item - just continue
				}
			}
		}
		
		string attributeAnalyticCategory;
		if (res.TryGetAttribute ("analytic_category", null, out attributeAnalyticCategory)) {
			PurchasablesData.AnalyticCategory? analyticCategory = GetAnalyticCategory (attributeAnalyticCategory);
			if (analyticCategory != null) {
				purchasable.AnalyticCategory = analyticCategory.Value;
			} else {
				// unsupported analytic category - just continue
			}
		}
	}

	/// <summary>
	/// Codes are matched exactly and case-sensitively; unknown codes return null and are skipped by
	/// the caller.
	/// </summary>
	PurchasablesData.PurchasableItemType? GetPurchasableItemType (string itemTypeCode) {
		switch (itemTypeCode) {
		case "coin":
			return PurchasablesData.PurchasableItemType.Coin;
		case "life":
			return PurchasablesData.PurchasableItemType.Life;
		case "life_extension":
			return PurchasablesData.PurchasableItemType.LifeExtension;
		case "move":
			return PurchasablesData.PurchasableItemType.Move;
		case "time":
			return PurchasablesData.PurchasableItemType.Time;
		case "rainbows_booster":
			return PurchasablesData.PurchasableItemType.SpawnRainbowsBooster;
		case "boov_power_booster":
			return PurchasablesData.PurchasableItemType.BoovPowerBooster;
		case "unlock_progression_gate":
			return PurchasablesData.PurchasableItemType.UnlockProgressionGate;
		case "rainbowfy_powerup":
			return PurchasablesData.PurchasableItemType.RainbowfyPowerUp;
		case "crossclear_powerup":
			return PurchasablesData.PurchasableItemType.CrossClearPowerUp;
		case "magnetic_powerup":
			return PurchasablesData.PurchasableItemType.MagneticPowerUp;
		default:
			return null;
		}
	}

	/// <summary>
	/// Same exact-match rule; an unknown category leaves the purchasable's current category.
	/// </summary>
	PurchasablesData.AnalyticCategory? GetAnalyticCategory(string categoryCode) {
		switch (categoryCode) {
		case "characterAbility":
			return PurchasablesData.AnalyticCategory.CharacterAbility;
		case "scPack":
			return PurchasablesData.AnalyticCategory.SCPack;
		case "life":
			return PurchasablesData.AnalyticCategory.Life;
		case "booster":
			return PurchasablesData.AnalyticCategory.Booster;
		case "powerUp":
			return PurchasablesData.AnalyticCategory.PowerUp;
		case "none":
			return PurchasablesData.AnalyticCategory.None;
		default:
			return null;
		}
	}
}
