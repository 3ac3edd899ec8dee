using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the custom actions of Swrve in-app messages and of the inbox buttons made from them. An
/// action is a type and its parameters, as parsed from "type;param;param".
/// </summary>
public class SwrveActionManager
{
	private static SwrveActionManager sInstance;

	public static SwrveActionManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new SwrveActionManager();
			}
			return sInstance;
		}
	}

	/// <summary>
	/// "open_unlock_gate" offers to open the current progression gate, and only while one is
	/// closed; other types are logged and ignored.
	/// </summary>
	public void PerformAction(string actionType, List<string> actionParams)
	{
		switch (actionType)
		{
			case "open_unlock_gate":
				if (HomePlayerProfile.Progression.ProgressionGate)
				{
					ViewManager.Instance.ShowView("UnlockGateNowPopup");
				}
				break;
			default:
				Debug.LogWarning("SwrveActionManager: unknown action " + actionType);
				break;
		}
	}
}
