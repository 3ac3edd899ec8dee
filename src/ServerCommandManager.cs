/*
 * Connects the game to Facebook. It handles login and logout state, app requests that arrive
 * through deep links (asking for and sending lives and progression-gate keys), friend invites, a
 * merge of the server leaderboard with local best scores, and posting highscores to Open Graph.
 * The single instance is published in Awake, and GameBoot has to run before login or logout is
 * accepted. A deep link is read only when the one-shot _canCheckDeeplink gate is open. Its request
 * ids go into _fbRequestIds, each id gets its own Graph lookup, and ClearDeepLinkInfo or
 * DeepLinkCallback reopens the gate. The ask-for batch shares _fbRequestIds, the two recipient
 * lists and a lookup counter across its asynchronous callbacks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using SellariaMiniJSON;
using MirrorsPlayer;

public class ServerCommandManager : MonoBehaviour 
{
	public delegate void OnBasicCallback(bool sucess);
	public delegate void OnBasicLeaderboardCallback(bool sucess, int ID, Leaderboard leaderboard);
	public delegate void OnBasicNewVersionCallback(NewVersionResult sucess);

	/// <summary>
	/// Filled by OnCheckNewVersionCompleted from the revision status. NotAskedYet is only the
	/// starting value, and NoResponse covers both a missing status and a status that matches none
	/// of the three known ones.
	/// </summary>
	public enum NewVersionResult
	{
		NotAskedYet,
		NoResponse,
		Ok,
		Invalid,
		Depreciated
	}

	/// <summary>
	/// Raised with true after a successful login and false after logout. After a failed login, or
	/// when there is no network, it carries the persisted LoggedFacebook flag.
	/// </summary>
	public event OnBasicCallback OnLoginFacebook;
	/// <summary>
	/// Raised with true when a friend avatar refresh finishes and also after logout, once all
	/// pictures have been cleared.
	/// </summary>
	public event OnBasicCallback OnPictureDownloaded;
	/// <summary>
	/// Raised only when a version check ends with a result different from the previous one.
	/// </summary>
	public event OnBasicNewVersionCallback OnNewVersion;
		
	private bool _currentlyLoggingIn = false;
	private bool _currentlyLoggingOut = false;
	/// <summary>
	/// Set by GameBoot and FBInitCallback. Until it is true, IsInLoggingInProcess reports busy, so
	/// both login and logout are refused.
	/// </summary>
	private bool _isInited = false;
	private bool _isUpdatingUploadingScore = false;
	private bool _isAskingNewVersion = false;
	
	/// <summary>
	/// False while a profile picture refresh is pending. It is set true when Facebook is skipped at
	/// boot, after a failed login, and when the refresh coroutine finishes.
	/// </summary>
	private bool _isPictureDownloaded = false;
	
	/// <summary>
	/// One-shot gate for reading the deep link. CheckDeepLink closes it before asking the SDK, so a
	/// resume while a batch is in flight does not start a second batch.
	/// </summary>
	private bool _canCheckDeeplink = false;

	/// <summary>
	/// The counter hands out request ids and the current value numbers the callbacks. Both start at
	/// 1. RequestLeaderboard builds its result synchronously, so each advances once per call: the
	/// first call returns 1 and raises OnLeaderboardRequest with 1, and both then stand at 2.
	/// </summary>
	private int _leaderboardIDRequestCounter = 1;
	private int _leaderboardIDRequestCurrent = 1;
	public event OnBasicLeaderboardCallback OnLeaderboardRequest;
	
	FriendsList _friendList = null;

	NewVersionResult _newVersionResult = NewVersionResult.NotAskedYet;
	float _timeBeforeFetchLeaderboards = 0;
	float _timeBeforeAskNewVersion = 0;

	public static ServerCommandManager Instance { get; private set; }
	/// <summary>
	/// Fallback object id for life requests. LifeFacebookId uses it only when the A/B testing
	/// override is empty.
	/// </summary>
	public string LifeFacebookIdDefault = null;
	/// <summary>
	/// Object id attached to life requests and compared in GetFBObjectType. A non-empty A/B testing
	/// override always wins over LifeFacebookIdDefault.
	/// </summary>
	public string LifeFacebookId
	{
		get
		{
			if (!String.IsNullOrEmpty(Database.Instance.ABTestingData.LifeFacebookIdOverride))
			{
				return Database.Instance.ABTestingData.LifeFacebookIdOverride;
			}
			return LifeFacebookIdDefault;
		}
	}

	LeaderboardEntry _beatenPlayerScore;
	bool _isSubscribedToEvent = false;
	bool _isRegisteredAsSubscriber = false;
	/// <summary>
	/// Cap on the number of leaderboard items handed to listeners, and the threshold ParseScores
	/// uses to decide whether the list is full.
	/// </summary>
	const int MAX_LeaderboardEntry = 10;

	Subscriber _subscriber;

	/// <summary>
	/// Snapshots of the player's best local score and rank, refreshed only while in menus.
	/// OnRequestLeaderboard compares later scores against them to decide on a beaten-score
	/// notification.
	/// </summary>
	int _lastHighScore = 0;
	bool _newScore;
	int _lastRank;
	/// <summary>
	/// Request ids parsed from the latest deep link. The ask-for lookups count against its size,
	/// and RequestSendBack deletes every id in it.
	/// </summary>
	List<string> _fbRequestIds = new List<string> ();

	/// <summary>
	/// Recipients gathered during one ask-for batch: senders of gate-key requests and senders of
	/// life requests. _askForRequestsLookedUp counts the lookups that have finished.
	/// </summary>
	List<string> _idsToSendHelp = new List<string> ();
	List<string> _idsToSendLives = new List<string> ();
	int _askForRequestsLookedUp = 0;

	private DeviceTokenConverter _tokenConverter = new DeviceTokenConverter ();

	public FriendsList FriendList
	{
		get
		{
			return _friendList;
		}
	}

	/// <summary>
	/// Runs once at startup. _isInited is set before relogin, so LoginAndSyncToFacebook goes
	/// straight to FBInitCallback instead of FB.Init. Without a stored login, picture loading is
	/// marked done and the deep-link gate opens, though CheckDeepLink still waits for the SDK to
	/// report initialized.
	/// </summary>
	public void GameBoot()
	{
		_isInited = true;
		if (AppPersistentData.General.LoggedFacebook)
		{
			GameFlowManager.Instance.LoginFlowAnalyticEvent.IsFBRelogin = true;
			LoginAndSyncToFacebook(true);
		}
		else
		{
			_isPictureDownloaded = true;
			_canCheckDeeplink = true;
			CheckDeepLink();				
		}

	}

	public bool IsLoggedInFacebook()
	{
		return AppPersistentData.General.LoggedFacebook;
	}

	public bool IsPictureDownloaded()
	{
		return _isPictureDownloaded;
	}

	/// <summary>
	/// True while a login or logout is running, or before GameBoot or FBInitCallback has set
	/// _isInited. Login and logout both return early while it holds.
	/// </summary>
	public bool IsInLoggingInProcess()
	{
		return (_currentlyLoggingIn || !_isInited || _currentlyLoggingOut == true);
	}

	/// <summary>
	/// Returns without raising anything while busy. With no network it raises OnLoginFacebook with
	/// the stored flag but never sets _currentlyLoggingIn. Otherwise the busy flag stays set until
	/// OnFacebookOAuthCompleted clears it. The started event is logged only for manual logins.
	/// </summary>
	public void LoginAndSyncToFacebook(bool automaticLogin = false)
	{
		if (IsInLoggingInProcess())
		{
			return;
		}

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			GameFlowManager.Instance.LoginFlowAnalyticEvent.IsNetworkReachable = false;

			if (OnLoginFacebook != null)
			{
				OnLoginFacebook(AppPersistentData.General.LoggedFacebook);
			}
			return;
		}

		_currentlyLoggingIn = true;

		if (!automaticLogin)
		{
			AnalyticsService.Instance.LogEvent(new Analytics.FacebookLoginStartedEvent());
		}

		if (!_isInited)
		{
			FB.Init(FBInitCallback);
		}
		else
		{
			FBInitCallback();
		}
	}

	/// <summary>
	/// Returns false when busy or not logged in. The stored flag is cleared before logging out. The
	/// handler is attached before Logout runs so that a completion raised during the call is still
	/// received. When the last login did not succeed, the logout finishes synchronously through
	/// OnLogout.
	/// </summary>
	public bool LogOutFacebook()
	{
		if (!IsInLoggingInProcess() && AppPersistentData.General.LoggedFacebook == true)
		{
			_currentlyLoggingOut = true;

			AppPersistentData.General.LoggedFacebook = false;

			UserLogout.Instance.OnLogoutCompleted += OnLogout;

			if (FacebookLogin.LoginStatus == FacebookLogin.LoginStatusEnum.LoginSuccess)
			{
				UserLogout.Instance.Logout();
			}
			else
			{
				OnLogout(true);
			}

			return true;
		}
		return false;
	}

	/// <summary>
	/// Detaches itself so that a later logout does not run it twice, and ignores the success
	/// argument. It clears the friend list, the login cache and all avatars, and raises
	/// OnLoginFacebook(false) and OnPictureDownloaded(true).
	/// </summary>
	void OnLogout(bool sucess)
	{
		_currentlyLoggingOut = false;

		UserLogout.Instance.OnLogoutCompleted -= OnLogout;

		MirrorsManager.Instance.LoginKillSwitchDisable(false);

		AnalyticsService.Instance.LogEvent(new Analytics.FacebookLogoutCompletedEvent());

		if (OnLoginFacebook != null)
		{
			OnLoginFacebook(false);
		}
		_friendList = null;

		LoginCache.OnLogout();
		AvatarImageManager.Instance.ClearAllPicture();

		if (OnPictureDownloaded != null)
		{
			OnPictureDownloaded(true);
		}
	}

	/// <summary>
	/// The same pattern is used for asking for help, asking for lives and inviting: when logged in,
	/// the handler runs at once with an empty FBResult; otherwise user_friends is requested and the
	/// handler runs as the login callback. None of the handlers reads its FBResult argument.
	/// </summary>
	public void AskFacebookFriendsHelp()
	{
		if (FB.IsLoggedIn)
		{
			AskFriendsWhenLoggedIn(new FBResult(string.Empty, null));
		}
		else
		{
			FB.Login("user_friends", AskFriendsWhenLoggedIn);
		}
	}

	public void AskFriendsForLife()
	{
		if (FB.IsLoggedIn)
		{
			AskFriendsForLifeWhenLoggedIn(new FBResult(string.Empty, null));
		}
		else
		{
			FB.Login("user_friends", AskFriendsForLifeWhenLoggedIn);
		}
	}

	public void InviteFacebookFriendsToPlay()
	{
		if (FB.IsLoggedIn)
		{
			InviteFriendsWhenLoggedIn(new FBResult(string.Empty, null));
		}
		else
		{
			FB.Login("user_friends", InviteFriendsWhenLoggedIn);
		}
	}
	
	/// <summary>
	/// Starts the avatar refresh as if a friend fetch had succeeded, passing no request object.
	/// </summary>
	public void DownloadFriendList()
	{
		StartDownloadingProfilePict(RequestResult.Succeeded, null);
	}		
	
	/// <summary>
	/// Reads the dirty score lists, then reports success straight away, so
	/// OnUploadAllScoreCompleted clears every dirty score and resets the busy flag.
	/// </summary>
	public void UploadOfflineScore()
	{
		if (_isUpdatingUploadingScore)
			return;
					
		string[] levels = null;
		int[] scores = null;
		
		HomePlayerProfile.Progression.GetDirtyScoreList(out levels, out scores);

		OnUploadAllScoreCompleted(RequestResult.Succeeded, null);
	}
	
	/// <summary>
	/// Stores the level name in a static field, where OnRequestLeaderboard looks up the local best
	/// score when it has no request. The leaderboard is built synchronously, so
	/// OnLeaderboardRequest fires before this method returns and before the caller sees currentID.
	/// </summary>
	public void RequestLeaderboard(string leaderboard, out int currentID, string levelName)
	{
		_strippingPatchLeaderboardName = levelName;
		currentID = _leaderboardIDRequestCounter++;
		OnRequestLeaderboard(RequestResult.Succeeded, null);
	}

	static string _strippingPatchLeaderboardName = string.Empty;
	
	public NewVersionResult AskServerNewVersion()
	{
		return NewVersionResult.Ok;
	}
	
    /// <summary>
    /// Publishes the singleton and disables the login kill switch before any login runs.
    /// </summary>
    void Awake()
	{
		Instance = this;
		MirrorsManager.Instance.LoginKillSwitchDisable(false);
	}
	
	/// <summary>
	/// pauseStatus is false on resume, which is when a deep link that opened the app may need
	/// reading. CheckDeepLink still checks its own gate.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{

		if (!pauseStatus )
		{
			CheckDeepLink();
		}
	}
	
	/// <summary>
	/// Marks the SDK path as initialized and starts a Facebook login. The result arrives in
	/// OnFacebookLoginCompleted.
	/// </summary>
	private void FBInitCallback()
	{
		_isInited = true;

		FacebookLogin script = new FacebookLogin();
		script.Login(OnFacebookLoginCompleted, false);
	}

	/// <summary>
	/// Detaches from UserLogin in case it was attached, and maps the bool to Succeeded or
	/// UserFailure with no request object.
	/// </summary>
	private void OnFacebookLoginCompleted(bool success)
	{
		UserLogin.Instance.OnLoginCompleted -= OnFacebookLoginCompleted;

		OnFacebookOAuthCompleted(success ? RequestResult.Succeeded : RequestResult.UserFailure, null);
	}

	/// <summary>
	/// On success, the stored flags and the kill switch are set, listeners are told, friends and
	/// scores are synced, and the deep link is read. On failure, a cancelled login turns the kill
	/// switch off and any other failure turns it on. A session the SDK still holds keeps
	/// LoggedFacebook true. The failure path opens the deep-link gate without reading it, leaving
	/// that to the next resume. Both paths clear _currentlyLoggingIn last.
	/// </summary>
	private void OnFacebookOAuthCompleted(RequestResult result, OAuthRequest request)
	{
		GameFlowManager.Instance.LoginFlowAnalyticEvent.FBLoginSucceeded = FB.IsLoggedIn;
		GameFlowManager.Instance.LoginFlowAnalyticEvent.MirrorsLoginSucceeded = (result == RequestResult.Succeeded);

		if (result == RequestResult.Succeeded)
		{
			AnalyticsService.Instance.LogEvent(new Analytics.FacebookLoginCompletedEvent());
			AppPersistentData.General.LoggedToFacebookOnce = true;
			MirrorsManager.Instance.LoginKillSwitchDisable(true);
			AppPersistentData.General.LoggedFacebook = true;
			if (OnLoginFacebook != null)
			{
				OnLoginFacebook(true);
			}
			OnlineConnectionDetected();
			_canCheckDeeplink = true;
			CheckDeepLink();
		}
		else
		{
			if (FacebookLogin.LoginStatus == FacebookLogin.LoginStatusEnum.LoginCancelled)
			{
				MirrorsManager.Instance.LoginKillSwitchDisable(false);
			}
			else
			{
				MirrorsManager.Instance.LoginKillSwitchDisable(true);
			}
			if (FB.IsLoggedIn)
			{
				AppPersistentData.General.LoggedFacebook = true;
			}
			if (OnLoginFacebook != null)
			{
				OnLoginFacebook(AppPersistentData.General.LoggedFacebook);
			}

			_canCheckDeeplink = true;
			_isPictureDownloaded = true;
		}
		_currentlyLoggingIn = false;
	}

	private void OnlineConnectionDetected()
	{
		UploadFriendList();
		
		DownloadFriendList();
		
		UploadOfflineScore();
	}

	private void GetFriendListFromFacebook()
	{
	}

	private void APIFacebookCallback(FBResult result)
	{
	}

	private void UploadFriendList()
	{
	}

	private void OnFacebookUploadFriendDone(RequestResult result, AddNewFriendRequest request)
	{
		if (result == RequestResult.Succeeded)
		{
			
		}
	}
	
	/// <summary>
	/// Requires an initialized SDK and an open gate. The gate is closed before the request so that
	/// only one read is in flight.
	/// </summary>
	private void CheckDeepLink()
	{
		if (FB.IsInitialized && _canCheckDeeplink)
		{
			_canCheckDeeplink = false;

			FB.GetDeepLink(DeepLinkCallback);
		}
	}

	/// <summary>
	/// Clears the records of lives already sent before handling the link. "askfor" is tested first,
	/// so a link containing both words is handled as ask-for. When not logged in, both branches
	/// return with the gate still closed, and it stays closed until a login or ClearDeepLinkInfo
	/// reopens it.
	/// </summary>
	private void DeepLinkCallback(FBResult response)
	{
		HomePlayerProfile.LifeGifting.ClearSent();

		if (!string.IsNullOrEmpty(response.Text))
        {
            if (response.Text.Contains("askfor"))
            {
				_fbRequestIds = GetRequestIds(response.Text);
				if (FB.IsLoggedIn)
				{
					FBLoginCompleteAskFor(new FBResult(string.Empty, null));
				}
				else
				{
					return;
				}
            }
			else if (response.Text.Contains("send"))
			{
				_fbRequestIds = GetRequestIds(response.Text);

				if(FB.IsLoggedIn)
				{
					FBLoginCompleteSend(new FBResult(string.Empty, null));
				}
				else
				{
					return;
				}

            }
			else
			{
				// No request comes back to re-arm the check, so the next resume reads the link.
				_canCheckDeeplink = true;
			}
        }
		else
		{
			// No link at all: the next resume reads the link again.
			_canCheckDeeplink = true;
		}
	}

	/// <summary>
	/// Graph lookup of one request's object, sender and recipient. The reply goes to the ask-for
	/// handler, while ProceedSendRequest sends its reply to the send handler.
	/// </summary>
	void ProceedAskForRequest(string requestId) {
		FB.API(requestId + "?fields=object,from,to&access_token=" + FB.AccessToken, HttpMethod.GET, GetRequestInfoForAskForCallback);
	}

	void ProceedSendRequest(string requestId)
	{
		FB.API(requestId + "?fields=object,from,to&access_token=" + FB.AccessToken, HttpMethod.GET, GetRequestInfoForSendCallback);
	}

	/// <summary>
	/// Example: a link whose query is request_ids=123%2C456&amp;ref=x is unescaped to
	/// request_ids=123,456&amp;ref=x. Scanning starts at the 'r' of the key, collects
	/// "request_ids=123", splits at ',', collects "456", and stops at '&amp;'. After the prefix is
	/// trimmed, the result is ["123", "456"].
	/// </summary>
	List<string> GetRequestIds(string uri) {
		// Strip the beginning of the string
		if(!uri.StartsWith("http")) {
			int startIndex = uri.IndexOf("http");
			uri = uri.Substring(startIndex, uri.Length - startIndex);
		}

		System.Uri uri2 = new System.Uri(Uri.UnescapeDataString(uri));
		// The trailing '&' guarantees the scan ends on a character outside the accepted set even
		// when request_ids is the last parameter.
		string query = uri2.Query + "&";

		int index = query.IndexOf("request_ids");
		string temp = string.Empty;
		char c = query[index];

		List<string> requests = new List<string>();

		// Scans the request_ids value character by character; a '%' (escaped separator) skips
		// three characters and a ',' skips one, each closing the current id. The loop ends at the
		// first character outside digits, lowercase letters, '=', '_', '%' and ','; the '&' appended
		// to the query ends it after the last id.
		while (c >= '0' && c <= '9' || c >= 'a' && c <= 'z' || c == '=' || c == '_' || c == '%' || c == ',') {
			if(c == '%') {
				requests.Add(temp);
				temp = string.Empty;
				index += 3;
				c = query[index];
			}
			else if (c == ',') {
				requests.Add(temp);
				temp = string.Empty;
				index++;
				c = query[index];
			}
			else {
				temp += c;
				c = query[++index];
			}
		}

		requests.Add(temp);

		// TrimStart removes leading characters that belong to the set of "request_ids=", which
		// strips the key from the first id. Digits are not in that set, so "request_ids=123"
		// becomes "123".
		requests[0] = requests[0].TrimStart("request_ids=".ToCharArray());
		return requests;
	}

	private enum FBObjectType
	{
		ProgressionGateKey,
		Life,
		Unknown
	}

	/// <summary>
	/// The gate-key id is compared first, so if the two ids were equal a request would count as a
	/// key. Any other object id is Unknown.
	/// </summary>
	private FBObjectType GetFBObjectType(string objectId)
	{
		if (objectId == ProgressionGateManager.Instance.ProgressionGateKeyFacebookId)
		{
			return FBObjectType.ProgressionGateKey;
		}
		else if (objectId == LifeFacebookId)
		{
			return FBObjectType.Life;
		}
		return FBObjectType.Unknown;
	}

	/// <summary>
	/// Issues one lookup per id. Replies arrive asynchronously in GetRequestInfoForAskForCallback.
	/// _fbRequestIds is kept because that callback compares its count and RequestSendBack deletes
	/// the ids later.
	/// </summary>
	private void FBLoginCompleteAskFor(FBResult response)
	{
		// The batch counts only its own lookups and friends, not those of an aborted one.
		_askForRequestsLookedUp = 0;
		_idsToSendHelp.Clear();
		_idsToSendLives.Clear();
		for (int i = 0; i < _fbRequestIds.Count; i++) {
			ProceedAskForRequest(_fbRequestIds[i]);
		}
	}

	/// <summary>
	/// The list can be cleared right after issuing the lookups, because each send callback deletes
	/// its request by the id in its own response.
	/// </summary>
	private void FBLoginCompleteSend(FBResult response) {
		for (int i = 0; i < _fbRequestIds.Count; i++) {
			ProceedSendRequest(_fbRequestIds[i]);
		}
		_fbRequestIds.Clear();
	}

	/// <summary>
	/// Sends a life object to the given friends. SendLivesToFriendsCallback records each recipient.
	/// </summary>
	public void SendLivesToFriends(List<string> friendsIds) {
		string title = SellariaLocalization.Instance.GetValue ("FB_Life_Title");
		FB.AppRequest(SellariaLocalization.Instance.GetValue("FB_Send_Life"), OGActionType.Send, LifeFacebookId,
			friendsIds.ToArray(), string.Empty, title, SendLivesToFriendsCallback);
	}

	public System.Action OnLivesSend;

	/// <summary>
	/// Stamps every id in the response's "to" list with the current UTC ticks, then raises
	/// OnLivesSend. A response without "to" records nothing and raises nothing.
	/// </summary>
	private void SendLivesToFriendsCallback(FBResult response)
	{
		if (!string.IsNullOrEmpty(response.Text))
		{
			Dictionary<string, object> temp = Json.Deserialize(response.Text) as Dictionary<string, object>;
			if (temp.ContainsKey("to")) {
				List<object> list = temp["to"] as List<object>;
				foreach (string i in list) {
					HomePlayerProfile.LifeGifting.SetLifeSent(i, DateTime.UtcNow.Ticks);					
				}
				if (OnLivesSend != null) { OnLivesSend(); }
			}
		}
	}

	/// <summary>
	/// A lookup counts only when "to", "object.id" and "from.id" are all present. A response
	/// missing any of them is not counted, like an error. Example: with three ids from the link,
	/// two gate-key senders and one life sender, the third counted reply sends the help request and
	/// then the life request.
	/// </summary>
	void GetRequestInfoForAskForCallback(FBResult response) {
		if (!string.IsNullOrEmpty(response.Text)) {
			Dictionary<string, object> temp = Json.Deserialize(response.Text) as Dictionary<string, object>;
			object errorReturn;
			if (temp.TryGetValue("error", out errorReturn)){
				// User info retrieval failed, abort all help: a failed lookup is never counted, so
				// the batch never sends; deep-link checking is re-armed.
				ClearDeepLinkInfo();
				return;
			}
			object recipiant;
			if(temp.TryGetValue("to", out recipiant))
			{
				if (temp.TryGetValue("object", out recipiant))
				{
					Dictionary<string, object> objId = recipiant as Dictionary<string, object>;
					if (objId.TryGetValue("id", out recipiant))
					{
						FBObjectType objType = GetFBObjectType(recipiant as string);
						if (temp.TryGetValue("from", out recipiant))
						{
							Dictionary<string, object> userInfo = recipiant as Dictionary<string, object>;
							if (userInfo.TryGetValue("id", out recipiant)) {
								string userId = (string) recipiant;
								if (objType == FBObjectType.ProgressionGateKey) {
									_idsToSendHelp.Add(userId);
								}
								else if (objType == FBObjectType.Life) {
									_idsToSendLives.Add(userId);
								}

								// Sends back once every request id from the deep link has been
								// looked up. A request whose object is neither a key nor a life
								// adds nobody; with nobody to send to, deep-link checking is
								// re-armed here.
								_askForRequestsLookedUp++;
								if (_askForRequestsLookedUp == _fbRequestIds.Count) 
								{
									if (_idsToSendHelp.Count + _idsToSendLives.Count == 0) {
										ClearDeepLinkInfo();
									}
									if (_idsToSendHelp.Count > 0) {
										SendObject(_idsToSendHelp.ToArray(), ProgressionGateManager.Instance.ProgressionGateKeyFacebookId, SellariaLocalization.Instance.GetValue("FB_Send_Help_Message"), SellariaLocalization.Instance.GetValue("FB_Send_Help_Title"));
									}
									if (_idsToSendLives.Count > 0) {
										SendObject(_idsToSendLives.ToArray(), LifeFacebookId, SellariaLocalization.Instance.GetValue("FB_Send_Life"), SellariaLocalization.Instance.GetValue("FB_Life_Title"));
									}
								}
							}
						}
					}
					}
				}
			}
	}

	/// <summary>
	/// Sends an app request carrying the object id to the given users. RequestSendBack handles the
	/// result.
	/// </summary>
	void SendObject(string[] toId, string objectId, string message, string title)
	{
		string actionTitle = title;
		FB.AppRequest(message, OGActionType.Send, objectId, toId, string.Empty, actionTitle, RequestSendBack);
	}

	/// <summary>
	/// Consumes one request a friend sent to this player. A gate key is applied only while a
	/// progression gate is active: it opens the popup on the map screen, or adds a message with the
	/// sender's name (empty if missing) anywhere else. A life is added when below the maximum, or
	/// else the sender's profile is fetched for the message center.
	/// </summary>
	void GetRequestInfoForSendCallback(FBResult response) {
		if (!string.IsNullOrEmpty(response.Text)) {
			Dictionary<string, object> temp = Json.Deserialize(response.Text) as Dictionary<string, object>;
			object errorReturn;
			if (temp.TryGetValue("error", out errorReturn)){
				// User info retrieval failed, abort all help; deep-link checking is re-armed.
				ClearDeepLinkInfo();
				return;
			}
			if (temp.TryGetValue("to", out errorReturn))
			{
				if (temp.TryGetValue("object", out errorReturn))
				{
					Dictionary<string, object> objId = errorReturn as Dictionary<string, object>;
					if (objId.TryGetValue("id", out errorReturn))
					{
						FBObjectType objType = GetFBObjectType(errorReturn as string);
						if (temp.TryGetValue("from", out errorReturn))
						{
							Dictionary<string, object> userInfo = errorReturn as Dictionary<string, object>;
							if (userInfo.TryGetValue("id", out errorReturn)) {
								string userId = (string) errorReturn;
								if (objType == FBObjectType.ProgressionGateKey) {
									if (HomePlayerProfile.Progression.ProgressionGate) {
										HomePlayerProfile.Progression.SetProgressionGateAnswer("AnswerFrom:"+userId, userId);

										if (ViewManager.Instance.CurrentView.Name == "MapScreen") {
											// Invoke PG popup
											ViewManager.Instance.ShowView("ProgressionGatePopupNoFBRequest");
										}
										else {
											// Send to Message center
											string userNameString = string.Empty;
											if (temp.TryGetValue("from", out errorReturn))
											{
												Dictionary<string, object> userName = errorReturn as Dictionary<string, object>;
												if (userName.TryGetValue("name", out errorReturn)) {
													userNameString = (string) errorReturn;
												}
											}
											HomePlayerProfile.Messages.AddNewMessage(MessageData.MessageType.SlushReceived,
												string.Empty, userNameString);
										}
									}
								}
								else if (objType == FBObjectType.Life) {
									if (HomePlayerProfile.Player.Lives < HomePlayerProfile.Player.MaxLives) {
										HomePlayerProfile.Player.AddLives(1);
									}
									else {
										// Send to Message center
										FB.API(userId + "?fields=id,name,picture", HttpMethod.GET, AddLifeReceivedToMessageCenter);
									}
								}
									
								// Deleting the request by its own id keeps it from being handled
								// again on a later link. The delete callback reopens the deep-link
								// gate.
								if (temp.TryGetValue("id", out errorReturn)) {
									FB.API((errorReturn as string) + "?access_token=" + FB.AccessToken, HttpMethod.DELETE, DeleteRequestCallback);
								}
							}
						}
					}
				}
			}
			}
	}

	/// <summary>
	/// Ignores the response. RequestSendBack issues one delete per id, so this runs once for each
	/// deleted request.
	/// </summary>
	void DeleteRequestCallback(FBResult response) {
		ClearDeepLinkInfo();
	}

	/// <summary>
	/// Reopens the gate and drops pending recipients. _fbRequestIds and the lookup counter are left
	/// as they are.
	/// </summary>
	void ClearDeepLinkInfo() {
		_canCheckDeeplink = true;
		_idsToSendHelp.Clear();
		_idsToSendLives.Clear();
	}

	/// <summary>
	/// A non-empty reply without the substring "error" counts as sent, and every original ask-for
	/// request is then deleted. When both help and lives go out, this runs twice; the first run
	/// empties _fbRequestIds, so the second deletes nothing. A failed send leaves the requests in
	/// place and only reopens the gate.
	/// </summary>
	void RequestSendBack(FBResult response) {

		if (!string.IsNullOrEmpty(response.Text) && !response.Text.Contains("error")) {
			foreach (string requestId in _fbRequestIds) {
				FB.API(requestId + "?access_token=" + FB.AccessToken, HttpMethod.DELETE, DeleteRequestCallback);
			}
			_fbRequestIds.Clear();
		}
		else {
			ClearDeepLinkInfo();
		}
	}

	/// <summary>
	/// Builds a life-received message from the sender's id, name and picture.data.url. A missing
	/// key leaves that field empty, and the message is still added.
	/// </summary>
	void AddLifeReceivedToMessageCenter(FBResult response) {
		if (!string.IsNullOrEmpty(response.Text)) {
			Dictionary<string, object> temp = Json.Deserialize(response.Text) as Dictionary<string, object>;
			object message;
			string imageURL = string.Empty;
			string playerName = string.Empty;
			string playerId = string.Empty;

			if (temp.TryGetValue("id", out message)){
				playerId = message as string;
			}

			if (temp.TryGetValue("picture", out message))
			{
				Dictionary<string, object> pictureParent = message as Dictionary<string, object>;
				if (pictureParent.TryGetValue("data", out message)) {
					Dictionary<string, object> temp2 = message as Dictionary<string, object>;
					if (temp2.TryGetValue("url", out message)) {
						imageURL = message as string;
					}
				}
			}

			if (temp.TryGetValue("name", out message)){
				playerName = message as string;
			}
			HomePlayerProfile.Messages.AddNewMessage(MessageData.MessageType.FacebookLifeReceived, string.Empty, playerName, string.Empty, imageURL, string.Empty, false, false, 0, string.Empty, string.Empty, string.Empty, 0L, playerId);
		}
	}
	
	
	/// <summary>
	/// Lets the player pick app users and sends them a gate-key ask-for request. No callback is
	/// passed, so nothing is recorded.
	/// </summary>
	private void AskFriendsWhenLoggedIn(FBResult response)
	{
		List<object> filters = new List<object>();
		
		filters.Add("app_users");
		FB.AppRequest(SellariaLocalization.Instance.GetValue ("FB_AskFriend_Message") as string, OGActionType.AskFor, ProgressionGateManager.Instance.ProgressionGateKeyFacebookId, filters, null, null, string.Empty, SellariaLocalization.Instance.GetValue ("FB_AskFriend_Title") as string, null);
	}

	/// <summary>
	/// Friends already asked as of the current UTC ticks are passed as the exclude list, so they
	/// are left out of the dialog. The callback records who was asked.
	/// </summary>
	private void AskFriendsForLifeWhenLoggedIn(FBResult result)
	{
		List<object> filters = new List<object>();
		
		filters.Add("app_users");
		string[] idsAlreadyAsked = HomePlayerProfile.LifeGifting.GetAlreadyAskedForIds(DateTime.UtcNow.Ticks);
		string title = SellariaLocalization.Instance.GetValue ("FB_Life_Title");
		Facebook.FacebookDelegate callback = AskFriendsForLifeCallback;
		FB.AppRequest(SellariaLocalization.Instance.GetValue ("FB_Ask_For_Life"), OGActionType.AskFor, LifeFacebookId, filters, idsAlreadyAsked, null, string.Empty, title, callback);
	}

	/// <summary>
	/// Stamps each id in "to" with the current UTC ticks. The text is logged in every case,
	/// including when it is empty.
	/// </summary>
	void AskFriendsForLifeCallback(FBResult result) {
		if (!string.IsNullOrEmpty(result.Text))
		{
			Dictionary<string, object> temp = Json.Deserialize(result.Text) as Dictionary<string, object>;
			List<object> temp2 = temp["to"] as List<object>;
			foreach (string i in temp2) {
				HomePlayerProfile.LifeGifting.SetLifeAsked(i, DateTime.UtcNow.Ticks);
			}
		}
		Debug.Log(result.Text);
	}

	/// <summary>
	/// Invites friends who do not use the app. No object and no callback are passed.
	/// </summary>
	private void InviteFriendsWhenLoggedIn(FBResult result)
	{
		List<object> filters = new List<object>();
		filters.Add("app_non_users");
		FB.AppRequest(SellariaLocalization.Instance.GetValue ("Facebook_Invite"), null, filters, null, null, string.Empty, string.Empty, null);
	}

	/// <summary>
	/// Starts from NoResponse and overwrites it only for the OK, INVALID or DEPRECATED status. The
	/// event fires only on a change: NotAskedYet to Ok raises it, while Ok followed by Ok does not.
	/// </summary>
	private void OnCheckNewVersionCompleted(RequestResult result, RevisionCheckRequest request)
	{
		_isAskingNewVersion = false;

		NewVersionResult previousResult = _newVersionResult;

		_newVersionResult = NewVersionResult.NoResponse;

		if (request.ResponseRevisionStatus != null)
		{
			if (request.ResponseRevisionStatus.RevisionStatus == RevisionCheck.Status.OK)
			{
				_newVersionResult = NewVersionResult.Ok;
			}
			else if (request.ResponseRevisionStatus.RevisionStatus == RevisionCheck.Status.INVALID)
			{
				_newVersionResult = NewVersionResult.Invalid;
			}
			else if (request.ResponseRevisionStatus.RevisionStatus == RevisionCheck.Status.DEPRECATED)
			{
				_newVersionResult = NewVersionResult.Depreciated;
			}
		}

		if (OnNewVersion != null && previousResult != _newVersionResult)
		{
			OnNewVersion(_newVersionResult);
		}
	}
	
	
	/// <summary>
	/// On success, picture loading is marked pending and the coroutine starts. The friend count is
	/// logged only when a friend list with results exists.
	/// </summary>
	private void StartDownloadingProfilePict(RequestResult result, GetFriendsRequest request)
	{
		if (result == RequestResult.Succeeded)
		{
			_isPictureDownloaded = false;
			StartCoroutine(GetFacebookProfilePic());
			
			if (_friendList != null && _friendList.Result != null)
			{
				AnalyticsService.Instance.LogEvent(new Analytics.FacebookFriendCountUpdatedEvent(_friendList.Result.Count));
			}
		}
	}
	
	/// <summary>
	/// With a friend list, it waits for the avatar refresh, then marks pictures downloaded and
	/// raises the event. With no list, it ends at once and leaves the flag unchanged.
	/// </summary>
	IEnumerator GetFacebookProfilePic(FriendsList friendsList = null)
	{
		if (friendsList != null) 
		{
			yield return StartCoroutine(AvatarImageManager.Instance.CoroutineRefreshFriends(friendsList));
			_isPictureDownloaded = true;
			
			if (OnPictureDownloaded != null)
			{
				OnPictureDownloaded(true);
			}
		}
	}
	
	/// <summary>
	/// Dirty scores are cleared only on success, but the busy flag is always cleared, so a failed
	/// upload can be retried.
	/// </summary>
	private void OnUploadAllScoreCompleted(RequestResult result, PostMassScoreRequest request)
	{
		if (result == RequestResult.Succeeded)
		{
			HomePlayerProfile.Progression.ClearAllDirtyScore();
		}
		_isUpdatingUploadingScore = false;
	}
	
	//leaderboard crap begin
	void OnRequestLeaderboard(RequestResult result, FetchLeaderboardRequest request) 
	{
		// The id advances even when nobody listens, keeping it in step with the counter handed out
		// by RequestLeaderboard. Everything else runs only when a listener exists. Without a
		// request, an empty Leaderboard is used, so the list starts with only the player.
		int currentID = _leaderboardIDRequestCurrent;
		++_leaderboardIDRequestCurrent;


		if (OnLeaderboardRequest != null)
		{
			Leaderboard leaderboard = request != null && request.ResponseLeaderboard != null ? request.ResponseLeaderboard : new Leaderboard();

			LeaderboardEntry newMe = leaderboard.PlayerScore;

			if (newMe == null)
			{
				newMe = new LeaderboardEntry();
			}

			// A missing player gets a default online entry, filled from the active cached player
			// when one exists. The merge below reads Player.Id on every entry, so this entry must
			// have a Player.
			if (newMe.Player == null)
			{
				newMe.Player = new MirrorsPlayer.Player();
				newMe.Player.IsDefaultPlayer = true;
				newMe.Player.IsOnlinePlayer = true;

				if (MirrorsCache.Instance.ActivePlayer != null)
				{
					newMe.Player.Id = MirrorsCache.Instance.ActivePlayer.Id;
					newMe.Player.Name = MirrorsCache.Instance.ActivePlayer.Name;
				}
			}
			leaderboard.PlayerScore = newMe;

			// The local best score for the level replaces the server value when it is higher.
			// Example: server 400 and local 550 give the player 550.
			int localScore = HomePlayerProfile.Progression.GetLevelBestScore(request != null ? request.LeaderboardName : _strippingPatchLeaderboardName);
			if (localScore > newMe.Value)
			{
				newMe.Value = localScore;
			}
			// The snapshot is taken only in menus, so scores made during play compare against the
			// menu-time best.
			if (GameFlowManager.Instance.CurrentState == GameFlowManager.GameFlowStates.InMenus)
			{
				_lastHighScore = localScore;
				_lastRank = newMe.Rank;
			}

			// The player goes first, then items are merged by player id, keeping the higher value;
			// items with no id are skipped. Example: me A 500 with items A 450, B 700, B 650 gives
			// [A 500, B 700].
			List<LeaderboardEntry> entries = new List<LeaderboardEntry>();
			entries.Add(newMe);
			if (leaderboard.Items != null)
			{
				for(int i = 0; i < leaderboard.Items.Count; ++i)
				{
					if (leaderboard.Items[i] != null && leaderboard.Items[i].Player != null)
					{
						string proposedLeaderboardId = leaderboard.Items[i].Player.Id;
						if (!string.IsNullOrEmpty(proposedLeaderboardId))
						{
							int index = -1;
							for (int j = 0 ; j < entries.Count; ++j)
							{
								if (proposedLeaderboardId != entries[j].Player.Id)
								{
									continue;
								}
								else
								{
									index = j;
									break;
								}
							}
							if (index == -1)
							{
								entries.Add(leaderboard.Items[i]);
							}
							else if (entries[index].Value < leaderboard.Items[i].Value)
							{
								entries[index].Value = leaderboard.Items[i].Value;
							}
						}
					}
				}
			}


			// Selection sort, descending. The strict '>' keeps the earlier entry on ties, so the
			// player stays ahead of an item with an equal score. Each picked slot is nulled so it
			// is skipped on the next pass.
			List<LeaderboardEntry> sortedEntries = new List<LeaderboardEntry>(entries.Count);
			for (int i = 0; i < entries.Count; ++i)
			{
				int maxValue = int.MinValue;
				int index = -1;
				for (int j = 0 ; j < entries.Count; ++j)
				{
					if (entries[j] != null && entries[j].Value > maxValue)
					{
						maxValue = entries[j].Value;
						index = j;
					}
				}
				if (index >= 0)
				{
					sortedEntries.Add(entries[index]);
					entries[index] = null;
				}
			}

			// Dense ranking: values 900, 700, 700, 500 get ranks 1, 2, 2, 3. currentValue starts
			// at int.MaxValue so the first entry gets rank 1.
			int currentValue = int.MaxValue;
			int currentRanking = 0;
			for (int j = 0; j < sortedEntries.Count; ++j)
			{
				if (sortedEntries[j].Value != currentValue)
				{
					currentRanking++;
				}
				sortedEntries[j].Rank = currentRanking;
				currentValue = sortedEntries[j].Value;
			}
			leaderboard.Items = sortedEntries;

			// If a non-zero local score is below the last high score, the snapshot adopts the
			// player's value and the new-score flag is cleared. If both are zero, the snapshot
			// adopts the value and the flag is set.
			if(localScore != 0 && _lastHighScore > localScore){
				_lastHighScore = newMe.Value;
				_newScore = false;
			} else if (localScore == 0 && _lastHighScore == 0) {
				_lastHighScore = newMe.Value;
				_newScore = true;
			}
			// Example: a last high score of 300 and a local 500 looks for a beaten friend. The
			// search is skipped when the player is rank 1 in a full list of MAX_LeaderboardEntry
			// items.
			if (localScore > _lastHighScore || (localScore != 0 && _newScore)) {
				if (newMe.Rank != 1 || leaderboard.Items.Count < MAX_LeaderboardEntry) {
					LeaderboardEntry beaten;
					ParseScores(leaderboard, newMe, out beaten);
					if (beaten != null){
						NotifyPlayer(beaten, SellariaLocalization.Instance.GetValue("PushNotification_HighScoreBeaten") as string);
					}
				}
			}

			// Trimming happens after ranking, so the player may drop out of Items while still
			// present as PlayerScore.
			if (leaderboard.Items.Count >= MAX_LeaderboardEntry)
			{
				leaderboard.Items = leaderboard.Items.GetRange(0, MAX_LeaderboardEntry);
			}

			// Listeners always receive true together with the id taken at entry.
			OnLeaderboardRequest(true, currentID, leaderboard);
		}
	}
	
	/// <summary>
	/// Searches only when the list is not full or the player beats its tenth entry. The rank test
	/// does not depend on the loop, so either every position is checked or none is. Example: items
	/// B 900, me 800 at rank 2, C 700, with _lastRank 1: the first lower entry is C at index 2, not
	/// index 1, so C is the beaten entry.
	/// </summary>
	private void ParseScores(Leaderboard leaderboard, LeaderboardEntry player, out LeaderboardEntry beaten){
		beaten = null;
		int beatenPosition = -1;

		if (leaderboard.Items.Count < MAX_LeaderboardEntry || leaderboard.Items[MAX_LeaderboardEntry-1].Value < player.Value) {
			for(int i = 0; i < leaderboard.Items.Count; ++i){
				if(leaderboard.Items[i].Value < player.Value && player.Rank > _lastRank){
					beatenPosition = i;
					break;
				}
			}
			if( beatenPosition != -1 && beatenPosition != player.Rank-1){
				beaten = leaderboard.Items[beatenPosition];
			}
		}
	}

	/// <summary>
	/// Sends a push only when the beaten entry's player is among the loaded friends, and then to
	/// that one player alone. Without a friend list nothing is sent.
	/// </summary>
	private void NotifyPlayer(LeaderboardEntry leaderboardEntry, string message = ""){

		PushdPayload payload = new PushdPayload();
		payload.Msg = message;

		if (_friendList != null && _friendList.Result != null && _friendList.Result.Count > 0) {
			List<string> destination = new List<string>();
			if (_friendList.Result.Exists(x => x.Id == leaderboardEntry.Player.Id)) {
				destination.Add(leaderboardEntry.Player.Id);
			} else {

				return;
			}

			PushDirectNotification pushNotification = new PushDirectNotification();
			pushNotification.Payload = payload;
			pushNotification.FriendsList = destination;
			PushDirectNotif(pushNotification);
		}
	}

	public void SubscribeSelf(string registrationId)
	{
		Subscriber s = SetupSubscriber(registrationId, string.Empty);
		RegisterSubscriber(s);
	}
	
	/// <summary>
	/// Uses the cached login user id and registers only when setup returns a subscriber.
	/// </summary>
	public void SubscribeSelf()
	{
		Subscriber s = SetupSubscriber(MirrorsCache.Instance.LoginUserId, string.Empty);
		if (s != null)
		{
			RegisterSubscriber(s);
		}
	}

	/// <summary>
	/// Collects every friend id into one notification addressed to all of them. With no friend
	/// list, or an empty one, nothing is sent.
	/// </summary>
	public void NotifyAllFriends(string message = ""){
		PushdPayload payload = new PushdPayload();
		payload.Msg = message;
		if (_friendList != null && _friendList.Result != null && _friendList.Result.Count > 0) {

			List<string> tempList = new List<string>();
			for(int i = 0; i < _friendList.Result.Count; ++i){
				tempList.Add(_friendList.Result[i].Id);
			}

			PushDirectNotification pushNotification = new PushDirectNotification();
			pushNotification.Payload = payload;
			pushNotification.FriendsList = tempList;
			PushDirectNotif(pushNotification);
		}
	}

	private Subscriber SetupSubscriber(string Id, string gcmRegId = "")
	{
		return null;
	}
	
	
	
	private void RegisterSubscriber(Subscriber subscriber)
	{
	}

	/// <summary>
	/// On success, stores the server's subscriber, or a new empty one when the response has none.
	/// </summary>
	void OnRegistrationCompleted(RequestResult result, RegisterSubscriberRequest request)
	{
		if (result == RequestResult.Succeeded)
		{
			_isRegisteredAsSubscriber = true;
			
		    _subscriber = request.ResponseSubscriber != null ? request.ResponseSubscriber : new Subscriber();
		}
	}

	void SubscribePlayerToEvent(Subscriber subscriber, string eventName, bool ignoreMsg = false)
	{
	}
	
	void OnRequestSubscribedToEvent(RequestResult result, SubscribeToEventRequest request)
	{
		if (result == RequestResult.Succeeded)
		{
			_isSubscribedToEvent = true;
		}
	}

	void PushEvent(string eventName, PushdPayload payload)
	{
	}
	
	/// <summary>
	/// A successful push event resets the subscription state, so registration and event
	/// subscription start over.
	/// </summary>
	void OnPushEventCompleted(RequestResult result, PushEventRequest request)
	{
		if (result == RequestResult.Succeeded)
		{
			_isSubscribedToEvent = false;
			_isRegisteredAsSubscriber = false;
			_subscriber = null;
		}
	}

	void PushDirectNotif(PushDirectNotification notif)
	{
	}
	
	void OnPushDirectNotifCompleted(RequestResult result, PushDirectNotifRequest request)
	{
		if (result == RequestResult.Succeeded)
		{
		}
	}

	/// <summary>
	/// Checks /me/permissions for a granted publish_actions. When it is missing, the permission is
	/// requested through login, and a login error reports (false, false) without posting. The
	/// callback's second argument is false on every path shown here.
	/// </summary>
	public void PostOpenGraphHighscoreToWall(int highscore, string levelName, System.Action<bool, bool> callback) {
		FB.API("/me/permissions", HttpMethod.GET, permissionsResult => {
			bool hasPostPermissions = false;
			// A permissionsResult.Text that does not parse counts as no permission; the "permission"
			// and "status" keys are indexed directly.
			Dictionary<string, object> temp = Json.Deserialize(permissionsResult.Text) as Dictionary<string, object>;
			if (temp != null && temp.ContainsKey("data")) {
				List<object> permissions = temp["data"] as List<object>;
				if (permissions != null) {
					foreach(object o in permissions) {
						Dictionary<string, object> permission = o as Dictionary<string, object>;
						if (permission != null && (string) permission["permission"] == "publish_actions" && (string) permission["status"] == "granted") {
							hasPostPermissions = true;
							break;
						}
					}
				}
			}

			if (hasPostPermissions) {
				PublishOpenGraphHighscores(highscore, levelName, callback);
			}
			else {
				FB.Login("publish_actions", result => {
					if (result.Error != null) {
						callback(false, false);
					}
					else {
						PublishOpenGraphHighscores(highscore, levelName, callback);
					}
				});
			}
		});
	}

	/// <summary>
	/// player_name is the first space-separated word of the active player name, for example "First
	/// Last" becomes "First".
	/// </summary>
	private void PublishOpenGraphHighscores(int highscore, string levelName, System.Action<bool, bool> callback) {

		Dictionary<string, string> options = new Dictionary<string, string> ();
		options ["player_name"] = MirrorsCache.Instance.ActivePlayerName.Split (' ')[0];
		options ["highscore_number"] = highscore.ToString ();
		options ["highscore_level"] = levelName;
		options ["highscore"] = "YOUR_HIGHSCORE_OBJECT_ID";
		options["fb:explicitly_shared"] = "true";

		// Posts the custom Open Graph action with the options as form fields. Error and text are
		// logged, and the callback gets true when there is no error.
		FB.API ("me/homebooviepop:new_highscore", HttpMethod.POST, result2 => {
			Debug.Log (result2.Error);
			Debug.Log (result2.Text);
			callback(result2.Error == null, false);
		}, options);
	}

}
