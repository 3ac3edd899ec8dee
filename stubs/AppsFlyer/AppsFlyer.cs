// Stands in for the AppsFlyer attribution plug-in: calls are recorded in Calls and logged; nothing is
// sent.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
	public static readonly List<string> Calls = new List<string>();

	public static void setAppsFlyerKey(string key)
	{
		Record("setAppsFlyerKey " + key);
	}

	public static void setCustomerUserID(string id)
	{
		Record("setCustomerUserID " + id);
	}

	public static void trackAppLaunch()
	{
		Record("trackAppLaunch");
	}

	private static void Record(string call)
	{
		Calls.Add(call);
		Debug.Log("AppsFlyer: " + call);
	}
}
