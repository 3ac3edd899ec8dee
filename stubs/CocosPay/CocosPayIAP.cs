// Stands in for the CocosPay payment plug-in's calls: the report info is empty (no channel), the sound
// status is on, the plug-in never handles the back key, and the views it would open are only recorded
// in CocosPay.CocosPayCalls and logged.
using System.Collections.Generic;
using UnityEngine;

public static class CocosPayIAP
{
	public static string getReportInfo()
	{
		return string.Empty;
	}

	public static bool getSoundStatus()
	{
		return true;
	}

	public static bool isThirdPartyHandleBackpress()
	{
		return false;
	}

	public static void exitGame()
	{
		CocosPay.CocosPayCalls.Record("exitGame");
	}

	public static void showDisclaimerView()
	{
		CocosPay.CocosPayCalls.Record("showDisclaimerView");
	}

	public static void showExchangeView()
	{
		CocosPay.CocosPayCalls.Record("showExchangeView");
	}

	public static void showShareImage()
	{
		CocosPay.CocosPayCalls.Record("showShareImage");
	}
}

namespace CocosPay
{
	public static class CocosPayCalls
	{
		public static readonly List<string> Calls = new List<string>();

		public static void Record(string call)
		{
			Calls.Add(call);
			Debug.Log("CocosPay: " + call);
		}
	}
}
