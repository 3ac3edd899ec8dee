// Stands in for the game-server client's logins and logouts. With no server every login fails: a
// Facebook login is cancelled when nobody is logged in to Facebook (FB.Login answers cancelled) and
// fails otherwise; LoginUsed stays null and OnLoginCompleted is called with false.
using System;
using System.Collections.Generic;
using MirrorsPlayer;
using UnityEngine;

public abstract class BaseLogin
{
	public virtual UserLogout CreateLogout()
	{
		return UserLogout.Instance;
	}

	// Tries to log in; with no server it answers false.
	public virtual void Authenticate(Action<bool> onDone)
	{
		onDone(false);
	}
}

public class GuestLogin : BaseLogin
{
}

public class FacebookLogin : BaseLogin
{
	public enum LoginStatusEnum
	{
		NotLoggedIn,
		LoginSuccess,
		LoginCancelled,
		LoginFailed
	}

	public static LoginStatusEnum LoginStatus = LoginStatusEnum.NotLoggedIn;

	public void Login(Action<bool> onCompleted, bool forceFacebookLogin)
	{
		UserLogin.Instance.OnLoginCompleted += onCompleted;
		UserLogin.Instance.Login(this);
	}

	public override void Authenticate(Action<bool> onDone)
	{
		FB.Login("public_profile,user_friends", result =>
		{
			LoginStatus = FB.IsLoggedIn ? LoginStatusEnum.LoginFailed : LoginStatusEnum.LoginCancelled;
			onDone(false);
		});
	}
}

public class UserLogin
{
	private static UserLogin sInstance;

	public static UserLogin Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new UserLogin();
			}
			return sInstance;
		}
	}

	public BaseLogin LoginUsed;

	public event Action<bool> OnLoginCompleted;

	public void Login(BaseLogin login)
	{
		login.Authenticate(success =>
		{
			Debug.Log("Mirrors: " + login.GetType().Name + " failed");
			if (OnLoginCompleted != null)
			{
				OnLoginCompleted(success);
			}
		});
	}
}

public class UserLogout
{
	private static UserLogout sInstance;

	public static UserLogout Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new UserLogout();
			}
			return sInstance;
		}
	}

	public event Action<bool> OnLogoutCompleted;

	public void Logout()
	{
		Logout(null);
	}

	public void Logout(Action<bool> onDone)
	{
		UserLogin.Instance.LoginUsed = null;
		FacebookLogin.LoginStatus = FacebookLogin.LoginStatusEnum.NotLoggedIn;
		LoginCache.OnLogout();
		if (onDone != null)
		{
			onDone(true);
		}
		if (OnLogoutCompleted != null)
		{
			OnLogoutCompleted(true);
		}
	}
}

public static class LoginCache
{
	public static void OnLogout()
	{
		MirrorsCache.Instance.Clear();
	}
}

public class FacebookLinkHelper
{
	public bool ForceLink;

	public void LinkGuestToFacebook(Action<bool, List<State>, List<State>> onDone)
	{
		Debug.Log("Mirrors: FacebookLinkHelper failed, no network");
		onDone(false, null, null);
	}
}
