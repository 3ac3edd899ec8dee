// Stands in for the game-server client's saved player states: states are made locally; saving or
// loading one fails as with no network, through the callback.
using System;
using Chuzzle.Integration.Common;
using MirrorsPlayer;
using UnityEngine;

public class PersistentManager : MonoBehaviour
{
	public static State CreateState(string name)
	{
		State state = new State();
		state.Name = name;
		return state;
	}

	public void SaveState(State state, UpdatePlayerStateRequest.OnCompletedHandler onCompleted)
	{
		UpdatePlayerStateRequest request = new UpdatePlayerStateRequest();
		request.OnCompleted += onCompleted;
		MirrorsManager.Instance.Commit(request);
	}

	public void LoadState(string name, UpdatePlayerStateRequest.OnCompletedHandler onCompleted)
	{
		UpdatePlayerStateRequest request = new UpdatePlayerStateRequest();
		request.OnCompleted += onCompleted;
		MirrorsManager.Instance.Commit(request);
	}
}
