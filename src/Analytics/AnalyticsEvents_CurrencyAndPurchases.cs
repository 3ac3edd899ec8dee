/*
 * Defines analytics events for currency grants, store visits, virtual-currency purchases, in-app
 * purchases and receipt validation. Purchase and in-app purchase events share abstract bases that
 * hold the purchasable, each with started and completed variants. The completed ones add either an
 * amount and price, or the store item and purchase record.
 */
using Chuzzle.Integration.Common;

namespace Analytics {
	public class CurrencyGivenEvent : IAnalyticsEvent {
		public PurchasablesData.VirtualCurrency Currency;
		public int Amount;

		public CurrencyGivenEvent(PurchasablesData.VirtualCurrency currency, int amount) {
			Currency = currency;
			Amount = amount;
		}
	}

	public class StoreEnteredEvent : IAnalyticsEvent {
		public string Store;

		public StoreEnteredEvent (string store) {
			Store = store;
		}
	}

	public abstract class PurchaseEvent : IAnalyticsEvent {
		public PurchasablesData.VirtualCurrencyPurchasable Purchasable;
		
		public PurchaseEvent(PurchasablesData.VirtualCurrencyPurchasable purchasable) {
			Purchasable = purchasable;
		}
	}
	
	public class PurchaseStartedEvent : PurchaseEvent {
		public PurchaseStartedEvent(PurchasablesData.VirtualCurrencyPurchasable purchasable) : base(purchasable) {}
	}
	
	public class PurchaseCompletedEvent : PurchaseEvent {
		public int PurchasablePrice;
		public int Amount;

		/// <summary>
		/// Note the parameter order: amount comes before price here.
		/// </summary>
		public PurchaseCompletedEvent(PurchasablesData.VirtualCurrencyPurchasable purchasable, int amount, int purchasablePrice) : base(purchasable) {
			Amount = amount;
			PurchasablePrice = purchasablePrice;
		}
	}


	/// <summary>
	/// Counterpart of PurchaseEvent for IAPPurchasable items.
	/// </summary>
	public abstract class IAPEvent : IAnalyticsEvent {
		public PurchasablesData.IAPPurchasable Purchasable;
		
		public IAPEvent(PurchasablesData.IAPPurchasable purchasable) {
			Purchasable = purchasable;
		}
	}
	
	public class IAPStartedEvent : IAPEvent {
		public IAPStartedEvent(PurchasablesData.IAPPurchasable purchasable) : base(purchasable) {}
	}
	
	public class IAPCompletedEvent : IAPEvent {
		public StoreItem StoreItem;
		public InAppPurchase InAppPurchase;
		
		public IAPCompletedEvent(StoreItem storeItem, PurchasablesData.IAPPurchasable purchasable, InAppPurchase inAppPurchase) : base(purchasable) {
			StoreItem = storeItem;
			InAppPurchase = inAppPurchase;
		}
	}


	/// <summary>
	/// Unlike the other events, this one has no constructor, so callers fill its fields by
	/// assignment; until assigned, the two request fields read Unknown and None.
	/// </summary>
	public class IAPValidationEvent : IAnalyticsEvent {
		public bool MirrorsKillSwitchOn;
		public bool ReceiptIsValid;
		public bool ValidationApplied;
		public PurchasesManager.ItemsDeliveryResult PurchasedItemsDeliveryResult;
		public RequestResult ValidationRequestResult = RequestResult.Unknown;
		public RequestErrorCode ValidationRequestErrorCode = RequestErrorCode.None;
	}
}
