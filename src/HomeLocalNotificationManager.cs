/*
 * Schedules three local notifications through NotificationLocalManager: one for a life refill, one
 * for a progression gate unlocking on its own, and one for the next challenge unlocking. Each is
 * keyed by one of the id constants. RecreateAllNotifications cancels all three, then asks each
 * Update method to reschedule its notification. Each Update method works out the seconds until its
 * event from the player profile. If that delay is positive, it sets localized text, schedules the
 * notification and returns true. The Update methods never cancel anything, so they rely on that
 * earlier cancel to clear notifications that no longer apply.
 */
using UnityEngine;

public class HomeLocalNotificationManager : MonoBehaviour
{
    public const string kLifeRefillNotificationId = "LifeRefill";
    public const string kProgressionGateAutoUnlockNotificationId = "ProgressionGateNotification";
    public const string kProgressionGateNextChallengeNotificationId = "ProgressionGateNotification_NextChallenge";

    /// <summary>
    /// Assigned in Awake, so it is null until an instance has woken, and a later instance replaces
    /// it.
    /// </summary>
    private static HomeLocalNotificationManager sInstance;

    public static HomeLocalNotificationManager Instance
    {
        get { return sInstance; }
    }

    void Awake()
    {
        sInstance = this;
    }

    public void RecreateAllNotifications()
    {
        // The cancels come first because an Update method that returns false leaves any earlier
        // scheduled notification in place.
        CancelNotification(kLifeRefillNotificationId);
        CancelNotification(kProgressionGateAutoUnlockNotificationId);
        CancelNotification(kProgressionGateNextChallengeNotificationId);
        UpdateLifeRefillNotification();
        UpdateProgressionGateAutoUnlockNotification();
        UpdateProgressionGateNextChallengeNotification();
    }

    public void CancelNotification(string notificationId)
    {
        if (NotificationLocalManager.Instance != null)
        {
            NotificationLocalManager.Instance.CancelNotification(notificationId);
        }
    }

    public bool UpdateLifeRefillNotification()
    {
        if (NotificationLocalManager.Instance != null && AppPersistentData.Permissions.IsNotificationAllowed(AppPersistentDataPages.PagePermissions.NotificationPermission.LifeRefill))
        {
            // This is the number of missing lives. When lives are full it is zero or less, so
            // nothing is scheduled.
            int numLivesToRefill = HomePlayerProfile.Player.MaxLives - HomePlayerProfile.Player.Lives;

            if (numLivesToRefill > 0)
            {
                // This is when the last missing life returns: the timer start plus one interval
                // per missing life, minus now. For example, with 5 max lives, 2 lives and 30
                // minutes per life, the time is 90 minutes after the timer start. If the timer
                // started 10 minutes ago, that leaves 80 minutes, or 4800 seconds.
                System.TimeSpan refillTime = HomePlayerProfile.Player.NewLifeTimerStart.ToUniversalTime() +
                        System.TimeSpan.FromMinutes(LifeSystem.Instance.NewLifeEveryXMinutes * numLivesToRefill) -
                        System.DateTime.UtcNow;

                if (refillTime.TotalSeconds > 0.0)
                {
                    NotificationLocalManager.Instance.LocalizeNotificationText(kLifeRefillNotificationId,
                        SellariaLocalization.Instance.GetValue("Notification_LifeRefill_Title"),
                        SellariaLocalization.Instance.GetValue("Notification_LifeRefill_Message"));
                    // The cast drops fractional seconds from the delay.
                    NotificationLocalManager.Instance.UpdateNotification(kLifeRefillNotificationId, (int)refillTime.TotalSeconds);
                    return true;
                }
            }
        }
        return false;
    }

    public bool UpdateProgressionGateAutoUnlockNotification()
    {
        if (NotificationLocalManager.Instance != null && AppPersistentData.Permissions.IsNotificationAllowed(AppPersistentDataPages.PagePermissions.NotificationPermission.ProgressionGate) && HomePlayerProfile.Progression.ProgressionGate)
        {
            // The stored tick count is compared directly with UtcNow.
            System.DateTime unlockTime = new System.DateTime(HomePlayerProfile.Progression.ProgressionGateAutoUnlockTick);

            // The cast truncates, so under one second left gives 0 and no notification.
            int seconds = (int)unlockTime.Subtract(System.DateTime.UtcNow).TotalSeconds;

            if (seconds > 0)
            {
                NotificationLocalManager.Instance.LocalizeNotificationText(kProgressionGateAutoUnlockNotificationId,
                    SellariaLocalization.Instance.GetValue("Notification_Progression_Gate_Unlocked"),
                    SellariaLocalization.Instance.GetValue("Notification_Progression_Gate_Message"));
                NotificationLocalManager.Instance.UpdateNotification(kProgressionGateAutoUnlockNotificationId, seconds);
                return true;
            }
        }
        return false;
    }

    public bool UpdateProgressionGateNextChallengeNotification()
    {
        // This only applies once Challenge1 is completed and the progression gate is active.
        if (NotificationLocalManager.Instance != null && AppPersistentData.Permissions.IsNotificationAllowed(AppPersistentDataPages.PagePermissions.NotificationPermission.ProgressionGate) && HomePlayerProfile.Progression.IsSlushiousChallengeCompleted("Challenge1") && HomePlayerProfile.Progression.ProgressionGate)
        {
            string levelToUnlock = null;

            // Picks the first challenge still incomplete, Challenge2 before Challenge3. If both
            // are done, levelToUnlock stays null and the method returns false.
            if (!HomePlayerProfile.Progression.IsSlushiousChallengeCompleted("Challenge2"))
            {
                levelToUnlock = "Challenge2";
            }
            else if (!HomePlayerProfile.Progression.IsSlushiousChallengeCompleted("Challenge3"))
            {
                levelToUnlock = "Challenge3";
            }

            if (levelToUnlock != null)
            {
                System.DateTime unlockTime = new System.DateTime(HomePlayerProfile.Progression.GetSlushiousChallengeUnlockDateTick(levelToUnlock));

                if (System.DateTime.UtcNow < unlockTime)
                {
                    System.TimeSpan timeTillUnlock = unlockTime - System.DateTime.UtcNow;

                    NotificationLocalManager.Instance.LocalizeNotificationText(kProgressionGateNextChallengeNotificationId,
                        SellariaLocalization.Instance.GetValue("Notification_Progression_Gate_Challenge_Unlocked"),
                        SellariaLocalization.Instance.GetValue("Notification_Progression_Gate_Challenge_Message"));
                    // The delay is truncated to whole seconds.
                    NotificationLocalManager.Instance.UpdateNotification(kProgressionGateNextChallengeNotificationId, (int)timeTillUnlock.TotalSeconds);
                    return true;
                }
            }
        }
        return false;
    }
}
