/*
 * Provides an on-screen test panel for login, account linking and remote saving of a small state
 * that holds a name and a coin count. Awake restores the state from the JSON stored under the
 * "StateData" preference, or creates a fresh state and fills it with random values. OnGUI then
 * draws buttons every frame that drive the login singleton, the link helper and the persistent
 * manager, and prints the state's version and fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using MirrorsPlayer;

public class MirrorsTestScene : MonoBehaviour
{
	/// <summary>
	/// Shared by the GUI handlers and the setters, and replaced by the response's copy after a
	/// successful save.
	/// </summary>
	private State _stateData;

    private void Awake()
    {
        string jsonObject = PlayerPrefs.GetString("StateData", string.Empty);
        if (string.IsNullOrEmpty(jsonObject))
        {
            // A new state is filled at once so that the Name and CoinCount keys read by the label
            // in OnGUI are set.
            _stateData = PersistentManager.CreateState("Settings");
            RandomizeDataClick();
        }
        else
        {
            _stateData = State.FromJson(jsonObject);
        }
    }

	private void OnGUI()
	{
		// Guest login.
		if (GUI.Button(new Rect(10, 10, 200, 25), "Guest Login"))
		{
			UserLogin.Instance.Login(new GuestLogin());
		}

		// Guest logout
		if (GUI.Button(new Rect(10, 45, 200, 25), "Guest Logout"))
		{
			// Logout goes through the login object last used, so it is skipped while none is
			// recorded.
			if (UserLogin.Instance.LoginUsed != null)
			{
				UserLogin.Instance.LoginUsed.CreateLogout().Logout((bool success) => {});
			}
		}
		
		// Facebook login.
		if (GUI.Button(new Rect(10, 90, 200, 25), "Facebook login"))
		{
			FacebookLogin login = new FacebookLogin();
			UserLogin.Instance.Login(login);
		}
		
		// Facebook link (without forcing).
		if (GUI.Button(new Rect(10, 125, 200, 25), "Facebook link - not forced"))
		{
			FacebookLinkHelper linkHelper = new FacebookLinkHelper();
			linkHelper.LinkGuestToFacebook((bool success, List<State> guestStates, List<State> facebookStates) =>
			{
			});
		}
		
		// Facebook link (forcing).
		if (GUI.Button(new Rect(10, 160, 200, 25), "Facebook link - forced"))
		{
			FacebookLinkHelper linkHelper = new FacebookLinkHelper();
			// This flag is the only difference from the previous button; both callbacks ignore the
			// success flag and the state lists.
			linkHelper.ForceLink = true;
			linkHelper.LinkGuestToFacebook((bool success, List<State> guestStates, List<State> facebookStates) =>
			{
			});
		}

		// Load state.
		if (GUI.Button(new Rect(300, 10, 150, 25), "Load State"))
		{
		}
		
		// Save state.
		if (GUI.Button(new Rect(460, 10, 150, 25), "Save State"))
		{
			UnityService<PersistentManager>.Instance.SaveState(_stateData, 
			                                                   delegate(RequestResult result, UpdatePlayerStateRequest request)
			                                                   {
				if (result == RequestResult.Successful)
				{
					// Adopting the returned state means the next save and the version shown in the
					// label use the response's copy.
					_stateData = request.ResponseState;
				}
			});
		}
		
		// Randomize name and coins.
		if (GUI.Button(new Rect(300, 45, 150, 25), "Randomize"))
		{
			RandomizeDataClick();
		}
		
		if (GUI.Button(new Rect(460, 92, 70, 25), "Refresh"))
		{
		}
		
		GUI.Label(new Rect(300, 80, 150, 200), 
		          "[Data version = " + _stateData.Version.ToString() + "] " + "\r\n" +
		          "Name = " + _stateData.Data["Name"] + "\r\n" + 
		          "Coins = " + _stateData.Data["CoinCount"]);
	}
	
	private string StatesToString(List<State> states)
	{
		if (states == null)
		{
			return "(null)";
		}
		
		string result = string.Empty;
		foreach (State state in states)
		{
			result += state.ToString() + "\n";
		}
		
		return result;
	}
	
	public void RandomizeDataClick()
	{
		SetName(GetNewName());
		// The integer overload of Range excludes its upper bound, so coins fall between 0 and
		// 9999.
		SetCoinCount(UnityEngine.Random.Range(0, 10000));
	}
	
	private string GetNewName()
	{
		// The upper bound is exclusive, so index is 0 to 4 and the default case is never reached.
		int index = UnityEngine.Random.Range(0, 5);
		switch (index)
		{
		case 0:
			return "Roger";
		case 1:
			return "Timothy";
		case 2:
			return "Alphonso";
		case 3:
			return "Oliver";
		case 4:
			return "Johnny";
		default:
			return string.Empty;
		}
	}
	
	private void SetName(string name)
	{
		_stateData.Data["Name"] = name;
	}
	
	private void SetCoinCount(int count)
	{
		_stateData.Data["CoinCount"] = count;
	}
	
}
