/*
 * Variant of the gate popup that adds help from friends. On show it switches between an
 * ask-friends button and an unlock-by-friends button depending on whether the gate should open.
 * For answer key "1" it shows either the answered or the unanswered marker and, if answered,
 * downloads that friend's profile picture. Unlocking by friends closes the popup, unlocks the
 * current gate and logs the unlock as coming from friends' help.
 */
using System.Collections;
using UnityEngine;

public class ProgressionGatePopupWithFriends : ProgressionGatePopup
{
    public GameObject AskFriendButton;
    public GameObject UnlockGateByFriendsButton;

    public GameObject Friend1Answer;
    public GameObject Friend2Answer;
    public GameObject Friend3Answer;

    public GameObject Friend1NoAnswer;
    public GameObject Friend2NoAnswer;
    public GameObject Friend3NoAnswer;

    public Renderer Picture1;
    public Renderer Picture2;
    public Renderer Picture3;
    
    public override void Init(ViewManager viewManager)
    {
        base.Init(viewManager);
        
        // Runs after base Init and overwrites its button offsets with the larger ones this taller
        // layout uses.
        XButton.AnchorOffsetPixels = new Vector2(-35f, 350f);
        UnlockNowButton.AnchorOffsetPixels = new Vector2(-85, -350f);
    }

    protected override void OnShow()
    {
        var isGateShouldBeUnlocked = ProgressionGateManager.Instance.VerifyIfGateShouldBeUnlocked();
        AskFriendButton.SetActive(!isGateShouldBeUnlocked);
        UnlockGateByFriendsButton.SetActive(isGateShouldBeUnlocked);

        // Answer key "1" is shown in the second friend slot, and its picture is loaded into
        // renderer 2.
        Friend2Answer.SetActive(HomePlayerProfile.Progression.IsAnswerReceived("1"));
        Friend2NoAnswer.SetActive(!HomePlayerProfile.Progression.IsAnswerReceived("1"));
        if (HomePlayerProfile.Progression.IsAnswerReceived("1"))
        {
            StartCoroutine(GetFBUserPicture(HomePlayerProfile.Progression.GetFromWhoIsAnswer("1"), 2));
        }
    }

    private IEnumerator GetFBUserPicture(string fbUserId, int whichPicture)
    {
        var url = new WWW("http://graph.facebook.com/" + fbUserId + "/picture?type=large&width=128&height=128");
        // The texture exists before the request finishes; once the request is yielded to
        // completion, LoadImageIntoTexture fills it with the downloaded image.
        var textFb2 = new Texture2D(128, 128, TextureFormat.DXT1, false);
        yield return url;
        url.LoadImageIntoTexture(textFb2);
        // Slot numbers other than 1 to 3 leave the downloaded texture unassigned.
        switch (whichPicture)
        {
            case 1:
                Picture1.material.mainTexture = textFb2;
                break;
            case 2:
                Picture2.material.mainTexture = textFb2;
                break;
            case 3:
                Picture3.material.mainTexture = textFb2;
                break;
        }
    }

    private void UnlockGateByFriends()
    {
        Close();
        // The gate id is read before the unlock call, so the analytics event gets the id as it was
        // before unlocking.
        var gateId = HomePlayerProfile.Progression.ProgressionGateId;
        ProgressionGateManager.Instance.UnlockCurrentProgressionGate(false);
        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.GateUnlocked(gateId, Analytics.GateUnlocked.Vias.FriendsHelp));
    }
}
