using System.Collections.Generic;

/// <summary>
/// What the game's analytics adapters log, sent to the Swrve SDK.
/// </summary>
public class SwrveAnalytics
{
	private SwrveSDK _sdk;

	public SwrveAnalytics(SwrveSDK sdk)
	{
		_sdk = sdk;
	}

	public void LogNamedEvent(string eventName, Dictionary<string, string> parameters)
	{
		_sdk.NamedEvent(eventName, parameters);
	}

	public void UpdateUserProperty(string property, string value)
	{
		Dictionary<string, string> attributes = new Dictionary<string, string>();
		attributes[property] = value;
		_sdk.UserUpdate(attributes);
	}

	public void LogCurrencyGiven(string currency, int amount)
	{
		_sdk.CurrencyGiven(currency, amount);
	}

	/// <summary>
	/// A purchase of an item with in-game currency.
	/// </summary>
	public void LogPurchase(string itemId, int quantity, int cost, string currency)
	{
		_sdk.Purchase(itemId, currency, cost, quantity);
	}

	/// <summary>
	/// A purchase with real money. The rewards are the currencies the purchase gave; the currency and
	/// receipt that the callers give are not sent.
	/// </summary>
	public void LogIAP(string productId, double price, string currencyCode, IapRewards rewards, int quantity, string currency, string receipt)
	{
		_sdk.Iap(quantity, productId, price, currencyCode, rewards);
	}

	public void SendQueuedEvents()
	{
		_sdk.SendQueuedEvents();
	}
}
