// Stands in for the Facebook SDK's FB class (sign-in and Graph calls). Init succeeds, nobody is logged
// in, Login answers cancelled and every other call answers an error, unless a test's own call sets the
// answer through the test hooks below.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook;
using UnityEngine;

public static class FB
{
	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get; private set; }
	public static string AccessToken { get; private set; }

	// Test hook: when set, answers each call ("login <scope>", "api <METHOD> <query>" followed by
	// " key=value" for each form field,
	// "apprequest <message>", "apprequest <message> object <object id>" for an Open Graph
	// object, "deeplink"); a null answer keeps the stand-in's own.
	public static Func<string, FBResult> TestAnswer;

	// Test hook: a test logs a user in.
	public static void TestLogIn(string userId, string accessToken)
	{
		IsLoggedIn = true;
		UserId = userId;
		AccessToken = accessToken;
	}

	// Test hook: back to nobody logged in and the stand-in's own answers.
	public static void TestReset()
	{
		IsLoggedIn = false;
		UserId = string.Empty;
		AccessToken = string.Empty;
		TestAnswer = null;
	}

	static FB()
	{
		TestReset();
	}

	public static void Init(InitDelegate onInitComplete)
	{
		Debug.Log("FB: Init");
		IsInitialized = true;
		if (onInitComplete != null)
		{
			onInitComplete();
		}
	}

	public static void Login(string scope, FacebookDelegate callback = null)
	{
		FBResult result = IsLoggedIn
			? new FBResult("{\"is_logged_in\":true,\"user_id\":\"" + UserId + "\",\"access_token\":\"" + AccessToken + "\"}", null)
			: new FBResult("{\"is_logged_in\":false,\"cancelled\":true}", "cancelled");
		Answer("login " + scope, result, callback);
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		string fields = formData == null ? string.Empty : string.Concat(formData.Select(field => " " + field.Key + "=" + field.Value));
		Answer("api " + method + " " + query + fields, NotAvailable(), callback);
	}

	public static void AppRequest(string message, OGActionType actionType, string objectId, string[] to, string data = "", string title = "", FacebookDelegate callback = null)
	{
		Answer("apprequest " + message + " object " + objectId, NotAvailable(), callback);
	}

	public static void AppRequest(string message, OGActionType actionType, string objectId, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		Answer("apprequest " + message + " object " + objectId, NotAvailable(), callback);
	}

	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		Answer("apprequest " + message, NotAvailable(), callback);
	}

	public static void GetDeepLink(FacebookDelegate callback)
	{
		Answer("deeplink", new FBResult(string.Empty, null), callback);
	}

	private static FBResult NotAvailable()
	{
		return new FBResult(string.Empty, IsLoggedIn ? "no network" : "not logged in");
	}

	private static void Answer(string call, FBResult result, FacebookDelegate callback)
	{
		if (TestAnswer != null)
		{
			FBResult answer = TestAnswer(call);
			if (answer != null)
			{
				result = answer;
			}
		}
		Debug.Log("FB: " + call + " -> " + (result.Error != null ? "error " + result.Error : result.Text));
		if (callback != null)
		{
			callback(result);
		}
	}
}

public class FBResult
{
	public string Text { get; private set; }
	public string Error { get; private set; }

	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}
}
