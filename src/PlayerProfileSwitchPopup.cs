/*
 * Switches profiles through a login. After a short delay it starts a login with sync, then loads
 * the logged-in user's profile and either activates it in place or resets the game to the map
 * screen. Each event handler unsubscribes itself when it fires, and Close removes both in case the
 * popup closes while waiting.
 */
using System;
using System.Collections;
using UnityEngine;

public class PlayerProfileSwitchPopup : View
{
	/// <summary>
	/// The login waits 0.2 s; a failed login closes the popup, a successful one loads the user's
	/// profile first.
	/// </summary>
	protected override void OnShow()
	{
		base.StartCoroutine(this.DelayedLogin());
	}

	public override void Close()
	{
		ServerCommandManager.Instance.OnLoginFacebook -= new ServerCommandManager.OnBasicCallback(this.OnFacebookLogin);
		HomePlayerProfile.Instance.OnProfileLoaded -= new HomePlayerProfile.OnProfileLoadedCallback(this.OnProfileLoaded);
		base.Close();
	}

	private IEnumerator DelayedLogin()
	{
		yield return new WaitForSeconds(0.2f);
		ServerCommandManager.Instance.OnLoginFacebook += new ServerCommandManager.OnBasicCallback(this.OnFacebookLogin);
		ServerCommandManager.Instance.LoginAndSyncToFacebook(false);
		yield break;
	}

	private void OnFacebookLogin(bool loggedIn)
	{
		ServerCommandManager.Instance.OnLoginFacebook -= new ServerCommandManager.OnBasicCallback(this.OnFacebookLogin);
		if (!loggedIn)
		{
			this.Close();
			return;
		}
		HomePlayerProfile.Instance.OnProfileLoaded += new HomePlayerProfile.OnProfileLoadedCallback(this.OnProfileLoaded);
		HomePlayerProfile.Instance.LoadLocalUserProfile();
	}

	private void OnProfileLoaded()
	{
		HomePlayerProfile.Instance.OnProfileLoaded -= new HomePlayerProfile.OnProfileLoadedCallback(this.OnProfileLoaded);
		// If the loaded profile was moved to the pending slot, it is activated and the popup
		// closes; otherwise the game resets to the map screen.
		if (HomePlayerProfile.Instance.LocalUserProfileTransferedToPendingLoadedProfile)
		{
			HomePlayerProfile.Instance.ActivatePendingLoadedProfile();
			this.Close();
		}
		else
		{
			GameFlowManager.Instance.ResetToMapScreen(false);
		}
	}

	/// <summary>
	/// Unsubscribes from the server-down view, turns off the close transition animation, then
	/// closes.
	/// </summary>
	private void OnServerDownPopupClosed(View v)
	{
		v.OnClosed -= new Action<View>(this.OnServerDownPopupClosed);
		this._closeTransition.EnableAnimation(false);
		this.Close();
	}

	/// <summary>
	/// Empty, so back input does nothing while the popup is open.
	/// </summary>
	public override void OnBack()
	{
	}
}
