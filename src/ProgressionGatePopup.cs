/*
 * Popup shown while a progression gate blocks the player, offering the next challenge and an
 * immediate unlock. Every frame while the gate flag is set, Update picks the challenge button's
 * text and colours. A playable challenge gets the light palette, while a pending second challenge
 * gets the dark palette and an hours:minutes:seconds countdown. When that countdown runs out, the
 * challenge is recorded as unlocked. Both buttons hide once the gate manager reports the gate
 * should open, and unlocking now closes this popup silently only if the unlock popup reports
 * success.
 */
using System;
using UnityEngine;

public class ProgressionGatePopup : View
{
    /// <summary>
    /// Stroke, background and car-icon colours come as a light set used when a challenge can be
    /// played and a dark set used while waiting.
    /// </summary>
    private Color _lightBlueStroke = new Color(0 / 255f, 171 / 255f, 245 / 255f, 255 / 255f);
    private Color _darkBlueStroke = new Color(0 / 255f, 99 / 255f, 140 / 255f, 255 / 255f);
    private Color _lightBlueBackground = new Color(12 / 255f, 63 / 255f, 113 / 255f, 255 / 255f);
    private Color _darkBlueBackground = new Color(7 / 255f, 35 / 255f, 62 / 255f, 255 / 255f);
    private Color _darkCarColor = new Color(133 / 255f, 158 / 255f, 183 / 255f, 255 / 255f);
    private Color _lightCarColor = Color.white;

    public GameObject PlayNextChallengeButton;
    public GameObject UnlockGateNowButton;

    public tk2dCameraAnchor XButton;
    public tk2dCameraAnchor UnlockNowButton;

    public tk2dTextMesh PlayNextChallengeTextMesh;
    public tk2dSlicedSprite PlayNextChallengeBackground;
    public tk2dSlicedSprite PlayNextChallengeStroke;
    public tk2dBaseSprite PlayNextChallengeCarIcon;

    public override void Init(ViewManager viewManager)
    {
        base.Init(viewManager);
        // Pixel offsets for the close and unlock anchors in this layout; the friends variant
        // replaces them with larger vertical offsets.
        XButton.AnchorOffsetPixels = new Vector2(-35f, 210f);
        UnlockNowButton.AnchorOffsetPixels = new Vector2(-85, -210f);
    }

    private void Update()
    {
        if (HomePlayerProfile.Progression.ProgressionGate)
        {
            // Default text for this frame; only the countdown case below replaces it.
            PlayNextChallengeTextMesh.text = SellariaLocalization.Instance.GetValue("Progression_Gate_PlayNextChallenge");

            // First case: challenge 1 is unlocked but not yet completed, so it is playable.
            if (HomePlayerProfile.Progression.IsSlushiousChallengeUnlocked("Challenge1") && !HomePlayerProfile.Progression.IsSlushiousChallengeCompleted("Challenge1"))
            {
                PlayNextChallengeTextMesh.text = SellariaLocalization.Instance.GetValue("Progression_Gate_PlayNextChallenge");
                SetPlayNextChallengeButtonBackgroundColor(_lightBlueBackground, _lightBlueStroke, _lightCarColor);
            }
            // if not, challenge 2 was offered but not accepted nor completed, so we keep player waiting.
            else if (!HomePlayerProfile.Progression.IsSlushiousChallengeUnlocked("Challenge2") && !HomePlayerProfile.Progression.IsSlushiousChallengeCompleted("Challenge2"))
            {
                // Reached when challenge 1 is locked or already completed and challenge 2 is
                // neither unlocked nor completed.
                SetDateTimeForNextChallenge("Challenge2");
            }
            else
            {
                // should never get here, but in case we set challenge 1 as default
                SetPlayNextChallengeButtonBackgroundColor(_lightBlueBackground, _lightBlueStroke, _lightCarColor);
            }

            // Evaluated every frame, so both buttons disappear as soon as the gate qualifies for
            // unlocking.
            var isGateShouldBeUnlocked = ProgressionGateManager.Instance.VerifyIfGateShouldBeUnlocked();
            PlayNextChallengeButton.SetActive(!isGateShouldBeUnlocked);
            UnlockGateNowButton.SetActive(!isGateShouldBeUnlocked);
        }
    }

    private void SetDateTimeForNextChallenge(string challengeId)
    {
        // The stored tick count is compared with DateTime.UtcNow, so it is treated as a UTC time.
        var activationTime = new DateTime(HomePlayerProfile.Progression.GetSlushiousChallengeUnlockDateTick(challengeId));
        if (DateTime.UtcNow > activationTime)
        {
            // Stores the challenge as unlocked now and not completed, keeping its ad-viewed flag;
            // later frames then fail the else-if and fall through to the final branch, which keeps
            // the light palette.
            HomePlayerProfile.Progression.SetSlushiousChallenge(challengeId, true, DateTime.UtcNow.Ticks, false, HomePlayerProfile.Progression.IsSlushiousChallengeAdViewd(challengeId));
            PlayNextChallengeTextMesh.text = SellariaLocalization.Instance.GetValue("Progression_Gate_PlayNextChallenge");
            SetPlayNextChallengeButtonBackgroundColor(_lightBlueBackground, _lightBlueStroke, _lightCarColor);
        }
        else
        {
            var timeSpan = activationTime - DateTime.UtcNow;
            // TimeSpan.Hours excludes whole days, so a remaining span of 1 day 2 h 3 min 4 s is
            // shown as 02:03:04.
            var timeLeft = timeSpan.Hours.ToString("00") + ":" + timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00");
            // The localized string is used as a format string, with the countdown as its only
            // argument.
            PlayNextChallengeTextMesh.text = string.Format(SellariaLocalization.Instance.GetValue("Progression_Gate_PlaySpecialLevel"), timeLeft);
            SetPlayNextChallengeButtonBackgroundColor(_darkBlueBackground, _darkBlueStroke, _darkCarColor);
        }
    }

    private void SetPlayNextChallengeButtonBackgroundColor(Color backgroundColor, Color strokeColor, Color carColor)
    {
        PlayNextChallengeBackground.color = backgroundColor;
        PlayNextChallengeStroke.color = strokeColor;
        PlayNextChallengeCarIcon.color = carColor;
    }

    public void UnlockNow()
    {
        // ShowView returns the opened popup so that its close event can be subscribed here.
        var pop = ViewManager.Instance.ShowView("UnlockGateNowPopup");
        pop.OnClosed += OnUnlockNowClosed;
    }

    private void OnUnlockNowClosed(View view)
    {
        // Unsubscribes first so this handler runs only once for this opening of the unlock popup.
        view.OnClosed -= OnUnlockNowClosed;

        // The closed view is read as the unlock popup. Only when it reports the gate unlocked does
        // this popup turn off its refocus and close animations and close without animating.
        if ((view as UnlockGateNowPopup).UnlockedGate)
        {
            _recoverFocusTransition.EnableAnimation(false);
            _closeTransition.EnableAnimation(false);
            Close();
        }
    }

    private void AskFriends()
    {
        ServerCommandManager.Instance.AskFacebookFriendsHelp();
    }

    private void SlushiousChallenges()
    {
        ViewManager.Instance.ShowView("SlushiousChallengePopup");
    }
}
