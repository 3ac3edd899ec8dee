/*
 * Debug menu section for player resources: lives, virtual currency, Slushious challenges and
 * collected stars. OnValueChanged dispatches on the reflected field name and calls into
 * HomePlayerProfile or LifeSystem. The infinite-lives toggle works by setting the life
 * regeneration interval to zero, keeping the interval it found first so it can be restored. Update
 * copies the collected star count into UnlockStars every frame so the slider shows the live value.
 */
using System;
using System.Reflection;
using UnityEngine;

public class DebugSectionPlayer : DebugSection
{
    /// <summary>
    /// A value of -1 means no interval has been captured yet.
    /// </summary>
    private float _NewLifeEveryXMinutesBackup = -1.0f;

    // Lifes
    [DebugBool]
    public bool InfinitLifes;

    [DebugAction]
    public Action RemoveOneLife;

    [DebugAction]
    public Action AddOneLife;

    [DebugAction]
    public Action UnlockExtendedLifePool;

    // SmekCoins
    [DebugAction]
    public Action AddSmekCoin;
    
    // Challenges
    [DebugAction]
    public Action UnlockNextSlushiousChallenge;

    /// <summary>
    /// The slider is limited to 0 to 200.
    /// </summary>
    [DebugInt(0, 200)]
    public int UnlockStars;

    public void Update()
    {
        UnlockStars = HomePlayerProfile.Progression.CollectedStars;
    }

    public override void OnValueChanged(FieldInfo fieldInfo)
    {
        switch (fieldInfo.Name)
        {
            case "InfinitLifes":
                if (LifeSystem.Instance != null)
                {
                    // The interval is captured only on the first toggle, so later toggles restore
                    // the original. Example: interval 30, toggle on keeps 30 and sets 0; toggle
                    // off sets 30 again.
                    if (this._NewLifeEveryXMinutesBackup == -1.0f)
                    {
                        this._NewLifeEveryXMinutesBackup = LifeSystem.Instance.NewLifeEveryXMinutes;
                    }

                    if (this.InfinitLifes)
                    {
                        LifeSystem.Instance.NewLifeEveryXMinutes = 0.0f;
                    }
                    else
                    {
                        LifeSystem.Instance.NewLifeEveryXMinutes = this._NewLifeEveryXMinutesBackup;
                    }
                }
                break;

            case "RemoveOneLife":
                HomePlayerProfile.Player.RemoveLives(1);
                break;

            case "AddOneLife":
                HomePlayerProfile.Player.AddLives(1);
                break;
                
            case "UnlockExtendedLifePool":
                HomePlayerProfile.Player.ExtendMaxLives();
                break;
                
            case "AddSmekCoin":
                // Each press adds 50 units of virtual currency.
                HomePlayerProfile.Player.AddVirtualCurrency(50);
                break;
                
            case "UnlockNextSlushiousChallenge":
                // Unlock second level Slushious challenge only if first one is already completed
                if (HomePlayerProfile.Progression.ProgressionGate)
                {
                    // At most one challenge is unlocked per press, checked in order: Challenge2
                    // after Challenge1 is completed, otherwise Challenge3 after Challenge2 is
                    // completed.
                    if (HomePlayerProfile.Progression.IsSlushiousChallengeCompleted("Challenge1") && !HomePlayerProfile.Progression.IsSlushiousChallengeUnlocked("Challenge2"))
                    {
                        HomePlayerProfile.Progression.SetSlushiousChallenge("Challenge2", true, DateTime.UtcNow.Ticks, false, false);
                    }
                    else if (HomePlayerProfile.Progression.IsSlushiousChallengeCompleted("Challenge2") && !HomePlayerProfile.Progression.IsSlushiousChallengeUnlocked("Challenge3"))
                    {
                        HomePlayerProfile.Progression.SetSlushiousChallenge("Challenge3", true, DateTime.UtcNow.Ticks, false, false);
                    }
                }
                break;

            case "UnlockStars":
                // Passes the slider value itself, not its difference from the current count.
                HomePlayerProfile.Progression.AddCollectedStars(UnlockStars);
                break;
        }
    }
}
