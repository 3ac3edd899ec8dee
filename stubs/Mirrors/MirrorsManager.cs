// Stands in for the game-server client's manager and its requests. There is no server: every request
// committed completes at once as with no network, with RequestResult.NetworkFailure and
// RequestErrorCode.NoNetwork, through the request's own OnCompleted.
using System.Collections.Generic;
using Chuzzle.Integration.Common;
using UnityEngine;

public enum RequestResult
{
	Unknown,
	Success,
	Succeeded,
	Successful,
	Cancelled,
	UserFailure,
	NetworkFailure
}

public abstract class MirrorsRequest
{
	public RequestErrorCode ErrorCode = RequestErrorCode.None;
	public Dictionary<string, object> CustomData = new Dictionary<string, object>();

	public abstract void Complete(RequestResult result);
}

public abstract class MirrorsRequest<T> : MirrorsRequest where T : MirrorsRequest<T>
{
	public delegate void OnCompletedHandler(RequestResult result, T request);

	public event OnCompletedHandler OnCompleted;

	public override void Complete(RequestResult result)
	{
		if (OnCompleted != null)
		{
			OnCompleted(result, (T)this);
		}
	}
}

public class MirrorsManager : MonoBehaviour
{
	private static MirrorsManager sInstance;

	public static MirrorsManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				GameObject go = new GameObject("MirrorsManager");
				DontDestroyOnLoad(go);
				sInstance = go.AddComponent<MirrorsManager>();
			}
			return sInstance;
		}
	}

	// On until a login turns it off with LoginKillSwitchDisable(true).
	public bool KillSwitch = true;

	void Awake()
	{
		if (sInstance == null)
		{
			sInstance = this;
		}
	}

	public void LoginKillSwitchDisable(bool disable)
	{
		KillSwitch = !disable;
	}

	public void Commit(MirrorsRequest request)
	{
		Debug.Log("Mirrors: " + request.GetType().Name + " failed, no network");
		request.ErrorCode = RequestErrorCode.NoNetwork;
		request.Complete(RequestResult.NetworkFailure);
	}
}

public class PostScoreRequest : MirrorsRequest<PostScoreRequest>
{
	public string LeaderboardName;
	public int Score;

	public void SetupRequest(string leaderboardName, int score)
	{
		LeaderboardName = leaderboardName;
		Score = score;
	}
}

public abstract class BasePurchaseValidationRequest<T> : MirrorsRequest<T> where T : BasePurchaseValidationRequest<T>
{
	public bool IsPurchaseValid;
}

public class UpdatePlayerStateRequest : MirrorsRequest<UpdatePlayerStateRequest>
{
	public MirrorsPlayer.State ResponseState;
}

public class RevisionCheck
{
	public enum Status
	{
		OK,
		INVALID,
		DEPRECATED
	}

	public Status RevisionStatus;
}
