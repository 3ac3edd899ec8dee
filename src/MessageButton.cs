using System;
using UnityEngine;

/// <summary>
/// Base of the inbox buttons. Id is the message's id in HomePlayerProfile.Messages; OnClick is sent
/// by the button's tk2dUIItem and marks the message read. A button that removes its message raises
/// OnMessageDeletion so the open inbox rebuilds.
/// </summary>
public class MessageButton : MonoBehaviour
{
	public static event Action OnMessageDeletion;

	public string Id;

	protected virtual void OnClick()
	{
		HomePlayerProfile.Messages.DecrementNewMessageCountIfNeeded(Id);
	}

	protected void DeleteMessage()
	{
		HomePlayerProfile.Messages.DeleteMessage(Id);
		if (OnMessageDeletion != null)
		{
			OnMessageDeletion();
		}
	}

	/// <summary>
	/// A gifted life is taken only while the player has room for it; otherwise the message stays.
	/// </summary>
	protected void CollectLife()
	{
		if (HomePlayerProfile.Player.Lives < HomePlayerProfile.Player.MaxLives)
		{
			HomePlayerProfile.Player.AddLives(1);
			DeleteMessage();
		}
	}
}
