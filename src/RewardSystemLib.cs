/*
 * Checks, unlocks and gives reward items against the player profile reached through
 * HomePlayerProfile. ItemIsUnlocked answers per item type. Unlock applies an unlock along with
 * side effects such as analytics, achievements and setting the character to force. Give adds
 * consumables such as coins, lives, power-up counts and boov move ratios. Both Unlock and Give end
 * with SaveAllOnline, so every call persists the profile.
 */
using UnityEngine;
using System;
using static RewardablesData;
using Analytics;

/// <summary>
/// Holds only static members, and the private constructor blocks construction with new.
/// </summary>
public class RewardSystemLib : MonoBehaviour
{
    private RewardSystemLib()
    {
    }

    /// <summary>
    /// An item type with no case counts as unlocked, the opposite of the GivableItem overload,
    /// which returns false.
    /// </summary>
    public static bool ItemIsUnlocked(UnlockableItem item)
    {
        switch (item.ItemType)
        {
            case UnlockableItem.Type.PowerUP:
                return HomePlayerProfile.Powerup.IsPowerUpUnlocked(item.Id);
            case UnlockableItem.Type.CharacterBoovMove:
                return HomePlayerProfile.BoovMoves.IsBoovMoveUnlocked(item.Id);
            case UnlockableItem.Type.Booster:
                return HomePlayerProfile.Boosters.IsBoosterUnlocked(item.Id);
            case UnlockableItem.Type.Character:
                return HomePlayerProfile.Characters.IsCharacterUnlocked(item.Id);
            case UnlockableItem.Type.Coins:
                return HomePlayerProfile.Rewards.IsCoinUnlocked(item.Id);
            case UnlockableItem.Type.WheelOfSmek:
                return HomePlayerProfile.WheelOfSmek.IsWheelUnlocked;
            case UnlockableItem.Type.MysteryBox:
                return HomePlayerProfile.MysteryBox.IsMysteryBoxUnlocked;
            default:
                return true;
        }
    }

    /// <summary>
    /// Coin and Life rewards need no unlock and return true; the others depend on what they would
    /// give being unlocked.
    /// </summary>
    public static bool ItemIsUnlocked(GivableItem item)
    {
        switch (item.ItemType)
        {
            case GivableItem.Type.Coin:
                return true;
            case GivableItem.Type.Life:
                return true;
            case GivableItem.Type.RainbowfyPowerUp:
                // The profile key is typeof(...).ToString(), which is the type's full name
                // including any namespace.
                return HomePlayerProfile.Powerup.IsPowerUpUnlocked(typeof(Rainbowfy).ToString());
            case GivableItem.Type.CrossClearPowerUp:
                return HomePlayerProfile.Powerup.IsPowerUpUnlocked(typeof(CrossClear).ToString());
            case GivableItem.Type.MagneticPowerUp:
                return HomePlayerProfile.Powerup.IsPowerUpUnlocked(typeof(MagneticPowerup).ToString());
            case GivableItem.Type.AllPowerUps:
                // True only when all three power-ups are unlocked; evaluation stops at the first
                // locked one.
                return HomePlayerProfile.Powerup.IsPowerUpUnlocked(typeof(MagneticPowerup).ToString()) &&
                    HomePlayerProfile.Powerup.IsPowerUpUnlocked(typeof(CrossClear).ToString()) &&
                    HomePlayerProfile.Powerup.IsPowerUpUnlocked(typeof(Rainbowfy).ToString());
            // Each boov move reward maps to a fixed id, and Give uses the same ids for these
            // types.
            case GivableItem.Type.OhBoovMove:
                return HomePlayerProfile.BoovMoves.IsBoovMoveUnlocked("GravityGizmo");
            case GivableItem.Type.TipBoovMove:
                return HomePlayerProfile.BoovMoves.IsBoovMoveUnlocked("MusicalMixUp");
            case GivableItem.Type.SmekBoovMove:
                return HomePlayerProfile.BoovMoves.IsBoovMoveUnlocked("ShushStick");
            case GivableItem.Type.WheelOfSmekSpin:
                return HomePlayerProfile.WheelOfSmek.IsWheelUnlocked;
            default:
                return false;
        }
    }

    /// <summary>
    /// No unlocked check is made here, so a second call repeats every effect, including adding
    /// item.Amount coins again. A type with no case changes nothing but still saves.
    /// </summary>
    public static void Unlock(UnlockableItem item)
    {
        switch (item.ItemType)
        {
            case UnlockableItem.Type.PowerUP:
                
                HomePlayerProfile.Powerup.SetPowerUpUnlocked(item.Id, true);
                break;
            case UnlockableItem.Type.CharacterBoovMove:

                HomePlayerProfile.BoovMoves.SetBoovMoveUnlocked(item.Id, true);

                // GravityGizmo only logs a tutorial event. Any other boov move id instead sets
                // CharacterToForce to the id that GetCharacterIdForSpecialAbility returns for it.
                if (item.Id == "GravityGizmo")
                {
                    UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.TutorialEvent("23_character_ability_unlocked"));
                }
                else
                {
                    HomePlayerProfile.Progression.CharacterToForce = Character.GetCharacterIdForSpecialAbility(item.Id);
                }

                break;
            case UnlockableItem.Type.Booster:

                HomePlayerProfile.Boosters.SetBoosterUnlocked(item.Id, true);
                // Unlocking any booster also unlocks the booster menu.
                HomePlayerProfile.Boosters.SetBoosterMenuUnlocked(true);
                break;
            case UnlockableItem.Type.Character:

                HomePlayerProfile.Characters.SetCharacterUnlocked(item.Id, true);
                AchievementManager.Instance.UpdateUnlockCharacterAchievements(item.Id);

                // A character unlock also unlocks that character's special ability with ratio 1
                // and makes the character the CharacterToForce.
                string specialAbilityId = Character.GetSpecialAbilityIdForCharacter(item.Id);
                HomePlayerProfile.BoovMoves.SetBoovMoveUnlocked(specialAbilityId, true);
                HomePlayerProfile.BoovMoves.SetBoovMoveRatio(specialAbilityId, 1);

                HomePlayerProfile.Progression.CharacterToForce = item.Id;

                break;
            case UnlockableItem.Type.Coins:

                HomePlayerProfile.Rewards.SetCoinUnlocked(item.Id, true);
                // The coin id is marked first, then the amount is added and logged as currency
                // given.
                HomePlayerProfile.Player.AddVirtualCurrency(item.Amount);

                UnityService<AnalyticsService>.Instance.LogEvent(new CurrencyGivenEvent(PurchasablesData.VirtualCurrency.Coin, item.Amount));
                break;
            case UnlockableItem.Type.WheelOfSmek:

                HomePlayerProfile.WheelOfSmek.SetAsUnlocked();
                break;
            case UnlockableItem.Type.MysteryBox:

                HomePlayerProfile.MysteryBox.SetAsUnlocked();               
                break;
        }

        // Runs for every type, after the profile changes above.
        HomePlayerProfile.Instance.SaveAllOnline();
    }

    /// <summary>
    /// Unlike Unlock, Give has a default case that leaves the profile unchanged, though it still
    /// saves at the end.
    /// </summary>
    public static void Give(GivableItem item)
    {
        switch (item.ItemType)
        {
            case GivableItem.Type.Coin:
                
                HomePlayerProfile.Player.AddVirtualCurrency(item.Amount);

                break;
            case GivableItem.Type.Life:

                // Room below the cap; this is zero or negative when lives are full.
                int freeHeartsAvailables = HomePlayerProfile.Player.MaxLives - HomePlayerProfile.Player.Lives;

                // Example with MaxLives 5 and Lives 3, so 2 are free: Amount 1 adds 1 life, and
                // Amount 4 adds 2 lives and queues 2 ExtraLifeReceived messages. With lives full,
                // Amount 3 queues 3 messages and adds no lives.
                if (freeHeartsAvailables > 0 && item.Amount <= freeHeartsAvailables)
                {
                    HomePlayerProfile.Player.AddLives(item.Amount);
                }
                else if (freeHeartsAvailables > 0 && item.Amount > freeHeartsAvailables)
                {
                    HomePlayerProfile.Player.AddLives(freeHeartsAvailables);

                    for(int i = 0; i < item.Amount - freeHeartsAvailables; i ++)
                    {
                        HomePlayerProfile.Messages.AddNewMessage(MessageData.MessageType.ExtraLifeReceived);
                    }
                }
                else
                {
                    for (int i = 0; i < item.Amount; i ++)
                    {
                        HomePlayerProfile.Messages.AddNewMessage(MessageData.MessageType.ExtraLifeReceived);
                    }
                }

                break;
            case GivableItem.Type.RainbowfyPowerUp:

                HomePlayerProfile.Powerup.IncrementPowerUpCount("Rainbowfy", item.Amount);
                break;
            case GivableItem.Type.CrossClearPowerUp:

                HomePlayerProfile.Powerup.IncrementPowerUpCount("CrossClear", item.Amount);
                break;
            case GivableItem.Type.MagneticPowerUp:

                HomePlayerProfile.Powerup.IncrementPowerUpCount("MagneticPowerup", item.Amount);
                break;
            case GivableItem.Type.AllPowerUps:
                
                // AllPowerUps adds the same amount to each of the three counts, so Amount 2 gives
                // +2 to each.
                HomePlayerProfile.Powerup.IncrementPowerUpCount("Rainbowfy", item.Amount);
                HomePlayerProfile.Powerup.IncrementPowerUpCount("CrossClear", item.Amount);
                HomePlayerProfile.Powerup.IncrementPowerUpCount("MagneticPowerup", item.Amount);
                break;
            case GivableItem.Type.OhBoovMove:
                // These set the ratio to 1 rather than adding to it, so repeated gifts give the
                // same result.
                HomePlayerProfile.BoovMoves.SetBoovMoveRatio("GravityGizmo", 1);
                break;
            case GivableItem.Type.TipBoovMove:
                HomePlayerProfile.BoovMoves.SetBoovMoveRatio("MusicalMixUp", 1);
                break;
            case GivableItem.Type.SmekBoovMove:
                HomePlayerProfile.BoovMoves.SetBoovMoveRatio("ShushStick", 1);
                break;
            case GivableItem.Type.WheelOfSmekSpin:
                // Marks the wheel as available; item.Amount is not used here.
                HomePlayerProfile.WheelOfSmek.SetAsAvailable();
                break;
            default:
                break;
        }

        HomePlayerProfile.Instance.SaveAllOnline();
    }
}
