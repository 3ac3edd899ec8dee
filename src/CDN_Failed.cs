/*
 * Failure notice with an NPC: the NPC eases in when shown, and any of the three buttons closes the
 * view, easing the NPC out, then after 0.05 s hiding it and closing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CDN_Failed : View
{
    public EaseInEaseOutAnimator NPCAnimator;

    protected override void OnShow()
    {
        if (NPCAnimator != null)
        {
            NPCAnimator.EaseIn();
        }
    }

    private void OnYesButton()
    {
        Close();
    }

    private void OnNoButton()
    {
        Close();
    }

    private void OnLaterButton()
    { 
        Close();
    }

    public override void Close()
    {
        if (NPCAnimator != null)
        {
            NPCAnimator.EaseOut();
        }
        StartCoroutine(DelayedClose());
    }

    IEnumerator DelayedClose()
    {
        yield return new WaitForSeconds(0.05f);
        if (NPCAnimator != null)
        {
            NPCAnimator.gameObject.SetActive(false);
        }
        // Calls the base Close directly, since this class's Close would restart the delay.
        base.Close();
    }
}
