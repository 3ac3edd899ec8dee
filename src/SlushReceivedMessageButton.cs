/*
 * On click, deletes this button's message and closes the current view, then shows the gate popup
 * if the progression gate is set.
 */
using UnityEngine;

public class SlushReceivedMessageButton : MessageButton
{
	public tk2dTextMesh		FriendName;

	protected override void OnClick()
	{
		base.OnClick();

		HomePlayerProfile.Messages.DeleteMessage(Id);
		
		View currentMenu = ViewManager.Instance.CurrentView;
		currentMenu.Close();

        if (HomePlayerProfile.Progression.ProgressionGate)
        {
            ViewManager.Instance.ShowView("ProgressionGatePopupNoFBRequest");
        }
	}
}
