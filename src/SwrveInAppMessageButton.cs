/*
 * Represents an in-app message button: a "read_message" action shows the text in a popup, and any
 * other action type is passed with its parameters to the action manager.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SwrveInAppMessageButton : MessageButton
{
	public tk2dTextMesh ShortText;
	public tk2dClippedSprite SpriteIcon;

	public string ActionType { get; set; }
	public string ActionParams { set { SetActionParameters(value); } }
	public string Message { get; set; }

	private List<string> _actionParams = new List<string>();

	private void SetActionParameters(string actionParams)
	{
		// Parameters arrive as one semicolon-separated string; e.g. " a ; ;b" yields "a" and "b",
		// since pieces are trimmed and empty ones are dropped.
		string[] splittedParams = actionParams.Split(new char[]{';'});

		for (int i = 0; i < splittedParams.Length; i++)
		{
			splittedParams[i] = splittedParams[i].Trim();
			if(!String.IsNullOrEmpty(splittedParams[i]))
			{
				_actionParams.Add(splittedParams[i]);
			}
		}
	}

	protected override void OnClick()
	{
		base.OnClick();

		if (ActionType == "read_message")
		{
			MessagePopup messagePopup = ViewManager.Instance.ShowView("MessagePopup") as MessagePopup;
			messagePopup.SetMessage(ShortText.text, Message);
		}
		else
		{
            SwrveActionManager.Instance.PerformAction(ActionType, _actionParams);
		}
	}

}
