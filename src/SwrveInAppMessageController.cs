/*
 * Hooks the game into Swrve in-app messages. It freezes the UI and the level while a message is
 * up, turns button actions into game actions and optional message-centre entries, and animates
 * messages in and out. OnShow takes focus, level play and input away, and OnDismiss gives them
 * back. OnAction splits a semicolon-separated action string with ExtractParts and runs the action.
 * When a message_center section carries key=value pairs, it also stores a message whose fields
 * fall back to fixed defaults.
 */
using System;
using System.Collections.Generic;
using Swrve.Messaging;
using UnityEngine;


public class SwrveInAppMessageController : ISwrveCustomButtonListener, ISwrveMessageAnimator, ISwrveMessageListener
{
    private float _cachedTimeScale;

    public void OnShow(SwrveMessageFormat format)
    {
        // The view is only touched when both the manager and a current view exist; OnDismiss
        // re-enables it under the same check.
        if (ViewManager.Instance != null && ViewManager.Instance.CurrentView != null)
        {
            ViewManager.Instance.CurrentView.LoseFocus();
            ViewManager.Instance.enabled = false;
        }

        if (LevelManager.Instance != null)
        {
            LevelManager.Instance.Pause();
        }

        tk2dUIManager.Instance.InputEnabled = false;
        // A message offering the unlock-gate action is dismissed at once while the player's
        // progression gate flag is false, and one matching button is enough.
        for(int i=0;i<format.Buttons.Count;++i)
        {
            if(HomePlayerProfile.Progression.ProgressionGate == false  && format.Buttons[i].Action == "open_unlock_gate")
            {
                format.Dismiss();
                break;
            }
        }
    }

    public void OnShowing(SwrveMessageFormat format)
    {

    }

    public void OnDismiss(SwrveMessageFormat format)
    {
        if (LevelManager.Instance != null)
        {
            LevelManager.Instance.Resume();
        }

        tk2dUIManager.Instance.InputEnabled = true;
        if (ViewManager.Instance != null && ViewManager.Instance.CurrentView != null)
        {
            ViewManager.Instance.enabled = true;
            ViewManager.Instance.CurrentView.RecoverFocus();
        }
    }
    
    public void OnAction(string customAction)
    {
        string actionType;
        List<string> actionParams = new List<string>();
        Dictionary<string, string> messageCenterParams = new Dictionary<string, string>();

        ExtractParts(customAction, out actionType, ref actionParams, ref messageCenterParams);

        // The action runs before any message-centre entry is built, whether or not one is built.
        SwrveActionManager.Instance.PerformAction(actionType, actionParams);

        // Only a message_center section with at least one key=value pair creates a message; a bare
        // marker adds nothing.
        if (messageCenterParams.Count > 0)
        {
            string id;
            string shortText;
            string spriteIcon;
            string endDate;
            DateTime endDateTime;

            string parameters = string.Empty;

            if (messageCenterParams.TryGetValue("id", out id) == false)
            {
                string guid = System.Guid.NewGuid().ToString();
                id = "swrve_unique_id_" + guid;
            }

            if (messageCenterParams.TryGetValue("shortText", out shortText) == false)
            {
                shortText = "MESSAGE FROM SWRVE";
            }

            if (messageCenterParams.TryGetValue("spriteIcon", out spriteIcon) == false)
            {
                spriteIcon = "CharacterSmekSmall";
            }

            // A missing or unparseable endDate gives an expiry one day after now, in UTC.
            if (messageCenterParams.TryGetValue("endDate", out endDate) == false || DateTime.TryParse(endDate, out endDateTime) == false)
            {
                endDateTime = DateTime.UtcNow.AddDays(1);
            }

            // Rejoins the action parameters with ';' to store with the message; for example,
            // ["100", "gold"] becomes "100;gold".
            for (int i = 0; i < actionParams.Count; i++)
            {
                parameters += actionParams[i];
                if (i != actionParams.Count - 1)
                {
                    parameters += ";";
                }
            }

            HomePlayerProfile.Messages.AddNewMessage(MessageData.MessageType.FromSwrve, string.Empty,  shortText, string.Empty, string.Empty, spriteIcon, false, false, 0, id, actionType, parameters, endDateTime.Ticks, string.Empty);   
        }
    }

    /// <summary>
    /// Example: "give; 100 ;message_center;id=a7;shortText=Hi" gives actionType "give", params
    /// ["100"] and {id: a7, shortText: Hi}. Parameters stop at the first part equal to
    /// message_center, and empty parts are skipped.
    /// </summary>
    private void ExtractParts(string customAction, out string actionType, ref List<string> actionParams, ref Dictionary<string, string> messageCenterParams)
    {
        var customActionParts = customAction.Split(';');
        actionType = customActionParts.Length > 0 ? customActionParts[0].Trim() : null;
        for (int i = 1; i < customActionParts.Length; i++)
        {
            customActionParts[i] = customActionParts[i].Trim();
            if (!string.IsNullOrEmpty(customActionParts[i]) && customActionParts[i] == "message_center")
            {
                break;
            }
            else if (!string.IsNullOrEmpty(customActionParts[i]))
            {
                actionParams.Add(customActionParts[i]);
            }
        }

        if (customAction.Contains("message_center"))
        {
            string messageCenter = customAction.Substring(customAction.IndexOf("message_center;"));
            string[] customMessageCenterData = messageCenter.Split(';');
            for (int i = 1; i < customMessageCenterData.Length; i++)
            {
                customMessageCenterData[i] = customMessageCenterData[i].Trim();
                
                // Only the text between the first and second '=' is kept as the value, and parts
                // without '=' are ignored; a repeated key keeps its last value.
                string[] messageCenterKey = customMessageCenterData[i].Split('=');
                if (messageCenterKey.Length > 1)
                {
                    messageCenterParams[messageCenterKey[0]] = messageCenterKey[1];
                }
            }
        }
    }

    #region ISwrveMessageAnimator methods

    /// <summary>
    /// Starts fully transparent and at zero scale, so AnimateOpening can grow both from nothing.
    /// </summary>
    public void InitMessage(SwrveMessageFormat format)
    {
        //Use to init starting values for animations etc.
        format.Message.BackgroundAlpha = 0;	// alpha 0 - 1.0f
        format.Message.AnimationScale = 0.0f; //animation scale 0 - 1.0f

        //Set up original positions for background and close button, only needs called once when the message is loaded.
        format.Init(new Point(0, 0), new Point(0, 0));
    }

    public void AnimateMessage(SwrveMessageFormat format)
    {
        //Perform animations(optional)
        if (format.Closing)
        {
            AnimateClosing(format); 
        }
        else
        {
            AnimateOpening(format);
        }
    }

    /// <summary>
    /// Both values rise at 2 per real second: scale goes from 0 to 1 in 0.5 s, and alpha from 0 to
    /// its 0.75 cap in 0.375 s. Using unscaled time keeps this independent of Time.timeScale.
    /// </summary>
    private void AnimateOpening(SwrveMessageFormat format)
    {
        if (format.Message.BackgroundAlpha < 0.75f)
        {
            format.Message.BackgroundAlpha = Mathf.Min(0.75f, format.Message.BackgroundAlpha + Time.unscaledDeltaTime * 2);
        }
        if (format.Message.AnimationScale < 1.0f)
        {
            format.Message.AnimationScale = Mathf.Min(1.0f, format.Message.AnimationScale + Time.unscaledDeltaTime * 2);
        }
    }  

    /// <summary>
    /// Both values fall at the same rate of 2 per second. Mathf.Max clamps them to exactly 0, which
    /// the equality checks in IsMessageDismissed rely on.
    /// </summary>
    private void AnimateClosing(SwrveMessageFormat format)
    {
        if (format.Message.BackgroundAlpha > 0.0f)
        {
            format.Message.BackgroundAlpha = Mathf.Max(0.0f, format.Message.BackgroundAlpha - Time.unscaledDeltaTime * 2);
        }
        if (format.Message.AnimationScale > 0.0f)
        {
            format.Message.AnimationScale = Mathf.Max(0.0f, format.Message.AnimationScale - Time.unscaledDeltaTime * 2);
        }
    }

    public bool IsMessageDismissed(SwrveMessageFormat format)
    {
        return (format.Closing && format.Message.BackgroundAlpha == 0 && format.Message.AnimationScale == 0);
    }

    public void AnimateButton(SwrveButton button)
    {

    }

    //Called when a button is pressed with the corresponding SwrveButton
    public void AnimateButtonPressed(SwrveButton button)
    {
    }

    #endregion
}
