// Stands in for the GCM (Android push) plug-in: calls are recorded in Calls and logged; registration
// never succeeds (Register answers the error callback as with no network), so there is no
// registration id and no message ever comes.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GCM
{
	public static readonly List<string> Calls = new List<string>();

	private static Action<string> _onError;

	public static void Initialize()
	{
		Record("Initialize");
	}

	public static void SetErrorCallback(Action<string> callback)
	{
		_onError = callback;
	}

	public static void SetMessageCallback(Action<Dictionary<string, object>> callback)
	{
	}

	public static void SetRegisteredCallback(Action<string> callback)
	{
	}

	public static void SetUnregisteredCallback(Action<string> callback)
	{
	}

	public static void SetDeleteMessagesCallback(Action<int> callback)
	{
	}

	public static void Register(params string[] senderIds)
	{
		Record("Register " + string.Join(",", senderIds));
		if (_onError != null)
		{
			_onError("SERVICE_NOT_AVAILABLE");
		}
	}

	public static void Unregister()
	{
		Record("Unregister");
	}

	public static bool IsRegistered()
	{
		return false;
	}

	public static string GetRegistrationId()
	{
		return string.Empty;
	}

	public static bool IsRegisteredOnServer()
	{
		return false;
	}

	public static long GetRegisterOnServerLifespan()
	{
		return 0;
	}

	public static void ShowToast(string message)
	{
		Record("ShowToast " + message);
	}

	private static void Record(string call)
	{
		Calls.Add(call);
		Debug.Log("GCM: " + call);
	}
}
