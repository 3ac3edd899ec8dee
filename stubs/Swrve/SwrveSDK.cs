// Stands in for the Swrve SDK's main class, its config and IAP rewards. Named events, user properties,
// currency and purchases are queued, written to the log and kept in QueuedEvents. User resources (the
// A/B data) are read from the JSON file that the SWRVE_RESOURCES_PATH environment variable names,
// {"resourceName": {"attribute": value, ...}, ...}; with no file there are none, as with no network.
// No in-app message or push notification ever comes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Swrve;
using Swrve.Messaging;
using Swrve.ResourceManager;
using UnityEngine;

public class SwrveSDK
{
	public const string ResourcesPathVariable = "SWRVE_RESOURCES_PATH";

	public string UserId;
	public SwrveConfig Config;
	public SwrveResourceManager ResourceManager = new SwrveResourceManager();
	public Action ResourcesUpdatedCallback;
	public ISwrveMessageListener GlobalMessageListener;
	public ISwrveCustomButtonListener GlobalCustomButtonListener;
	public ISwrvePushNotificationListener PushNotificationListener;

	// Every queued event as logged: "<kind> <json>".
	public readonly List<string> QueuedEvents = new List<string>();

	public virtual void Init(MonoBehaviour container, int appId, string apiKey, SwrveConfig config)
	{
		Config = config != null ? config : new SwrveConfig();
		if (string.IsNullOrEmpty(UserId))
		{
			UserId = Guid.NewGuid().ToString();
		}
		RefreshUserResourcesAndCampaigns();
	}

	// Reads the user resources again and then calls ResourcesUpdatedCallback.
	public virtual void RefreshUserResourcesAndCampaigns()
	{
		string path = Environment.GetEnvironmentVariable(ResourcesPathVariable);
		if (string.IsNullOrEmpty(path))
		{
			return;
		}
		if (!File.Exists(path))
		{
			Debug.LogWarning("Swrve: no user resources file at " + path);
			return;
		}
		var data = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, object>>>(File.ReadAllText(path));
		var resources = new Dictionary<string, SwrveResource>();
		foreach (KeyValuePair<string, Dictionary<string, object>> pair in data)
		{
			var attributes = new Dictionary<string, string>();
			attributes["uid"] = pair.Key;
			foreach (KeyValuePair<string, object> attribute in pair.Value)
			{
				attributes[attribute.Key] = Convert.ToString(attribute.Value, CultureInfo.InvariantCulture);
			}
			resources[pair.Key] = new SwrveResource(attributes);
		}
		ResourceManager.SetResources(resources);
		Debug.Log("Swrve: " + resources.Count + " user resources loaded from " + path);
		if (ResourcesUpdatedCallback != null)
		{
			ResourcesUpdatedCallback();
		}
	}

	public virtual void NamedEvent(string name, Dictionary<string, string> payload = null)
	{
		Queue("event", new { name = name, payload = payload });
	}

	public virtual void UserUpdate(Dictionary<string, string> attributes)
	{
		Queue("user", new { attributes = attributes });
	}

	public virtual void CurrencyGiven(string givenCurrency, double amount)
	{
		Queue("currency_given", new { given_currency = givenCurrency, given_amount = amount });
	}

	public virtual void Purchase(string item, string currency, int cost, int quantity)
	{
		Queue("purchase", new { item = item, currency = currency, cost = cost, quantity = quantity });
	}

	public virtual void Iap(int quantity, string productId, double productPrice, string currency, IapRewards rewards = null)
	{
		Queue("iap", new { product_id = productId, quantity = quantity, cost = productPrice, local_currency = currency, rewards = rewards != null ? rewards.Currencies : null });
	}

	private void Queue(string kind, object fields)
	{
		string line = kind + " " + JsonConvert.SerializeObject(fields);
		QueuedEvents.Add(line);
		Debug.Log("Swrve: " + line);
	}
}

public class SwrveConfig
{
	public int NewSessionInterval = 30;
	public HashSet<string> PushNotificationEvents = new HashSet<string>() { "Swrve.session.start" };
}

public class IapRewards
{
	public readonly Dictionary<string, long> Currencies = new Dictionary<string, long>();

	public void AddCurrency(string currencyName, long amount)
	{
		Currencies[currencyName] = amount;
	}
}
