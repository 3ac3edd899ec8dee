/*
 * Queues reward items and shows them one at a time as localized popups, while tracking a pending
 * coin total that shrinks as coin popups close. EnqueuePendingFeedback adds items, and each
 * ShowNextRewardFeedback call dequeues one into _currentRewardableFeedback and opens it through
 * the static ShowRewardFeedback, which hooks the closing handler through the static Instance.
 * Closing a popup does not open the next one, so the next appears only when ShowNextRewardFeedback
 * is called again. Ending the game session clears both the queue and the coin total.
 */
using System.Collections.Generic;
using UnityEngine;
using static RewardablesData;
using Analytics;

public class RewardFeedBackManager : MonoBehaviour
{
    /// <summary>
    /// The item whose popup is open; the closing handler reads it to decide the coin adjustment,
    /// then sets it back to null.
    /// </summary>
    private RewardableItem _currentRewardableFeedback = null;
    private Queue<RewardableItem> _RewardsPendingFeedback = new Queue<RewardableItem>();
    public static RewardFeedBackManager Instance = null;

    private void Awake()
    {
        // The static ShowRewardFeedback reaches the closing handler through this, so it must be
        // set before any popup is shown; a later Awake on another instance replaces it.
        Instance = this;
    }

    private void Start()
    {
        // Done in Start because Unity runs Start after the scene's Awake calls, so
        // GameFlowManager.Instance is expected to be set by now.
        GameFlowManager.Instance.OnGameSessionEnded += OnGameSessionEnded;   
    }

    /// <summary>
    /// Coins still waiting to be shown; outside code sets it, and each closing coin popup subtracts
    /// its Amount. Example: with 150 pending, a Coin item with Amount 50 closes and leaves 100.
    /// </summary>
    public int VirtualCurrencyPendingFeedback { get; set; }

    public bool HasPendingFeedback
    {
        get
        {
            return _RewardsPendingFeedback.Count > 0;
        }
    }

    /// <summary>
    /// Null items are dropped instead of being queued.
    /// </summary>
    public void EnqueuePendingFeedback(RewardableItem item)
    {
        if (item != null)
        {
            _RewardsPendingFeedback.Enqueue(item);
        }
    }

    public void ShowNextRewardFeedback()
    {
        if (_RewardsPendingFeedback.Count > 0)
        {
            // Stored before showing so the closing handler knows which amount to subtract.
            _currentRewardableFeedback = _RewardsPendingFeedback.Dequeue();
            ShowRewardFeedback(_currentRewardableFeedback);
        }
    }

    public void ClearPendingFeedback()
    {
        _RewardsPendingFeedback.Clear();
        VirtualCurrencyPendingFeedback = 0;
    }

    /// <summary>
    /// When called directly instead of through ShowNextRewardFeedback, _currentRewardableFeedback
    /// is not updated, so the closing handler works on whatever value it already holds.
    /// </summary>
    public static void ShowRewardFeedback(RewardableItem item)
    {
        string title = string.Empty;
        string name = string.Empty;
        string description = string.Empty;
        string sprite = item.SpriteName;

        RewardItemPopup popup = ViewManager.Instance.ShowView("RewardItemPopup", null) as RewardItemPopup;

        if (item is UnlockableItem)
        {
            UnlockableItem unlockItem = item as UnlockableItem;

            // Keys append item.Id, so a character boov move with Id GravityGizmo reads
            // UnlockSystem_BoovMoveNameGravityGizmo. Coins, wheel and mystery box leave the
            // description empty, and an unmatched type leaves all three texts empty but the popup
            // is still filled.
            switch (unlockItem.ItemType)
            {
                case UnlockableItem.Type.PowerUP:
                    title = SellariaLocalization.Instance.GetValue("UnlockSystem_TitlePowerUp");
                    name = SellariaLocalization.Instance.GetValue("UnlockSystem_PowerUpName" + item.Id);
                    description = SellariaLocalization.Instance.GetValue("UnlockSystem_PowerUpDescription" + item.Id);
                    break;
                case UnlockableItem.Type.CharacterBoovMove:
                    title = SellariaLocalization.Instance.GetValue("UnlockSystem_TitleCharacterBoovMove");
                    name = SellariaLocalization.Instance.GetValue("UnlockSystem_BoovMoveName" + item.Id);
                    description = SellariaLocalization.Instance.GetValue("UnlockSystem_BoovMoveDescription" + item.Id);
                    break;
                case UnlockableItem.Type.Booster:
                    title = SellariaLocalization.Instance.GetValue("UnlockSystem_TitleBooster");
                    name = SellariaLocalization.Instance.GetValue("UnlockSystem_BoosterName" + item.Id);
                    description = SellariaLocalization.Instance.GetValue("UnlockSystem_BoosterDescription" + item.Id);
                    break;
                case UnlockableItem.Type.Character:
                    title = SellariaLocalization.Instance.GetValue("UnlockSystem_TitleCharacter");
                    name = SellariaLocalization.Instance.GetValue("UnlockSystem_CharacterName" + item.Id);
                    description = SellariaLocalization.Instance.GetValue("UnlockSystem_CharacterDescription" + item.Id);
                    break;
                // The name is the amount as text, so Amount 200 shows 200, paired with the
                // CoinsGift sprite.
                case UnlockableItem.Type.Coins:
                    sprite = "CoinsGift";
                    title = SellariaLocalization.Instance.GetValue("UnlockSystem_TitleCoins");
                    name = item.Amount.ToString();
                    break;
                case UnlockableItem.Type.WheelOfSmek:
                    title = SellariaLocalization.Instance.GetValue("UnlockSystem_TitleWheel");
                    name = SellariaLocalization.Instance.GetValue("UnlockSystem_WheelName");
                    break;
                case UnlockableItem.Type.MysteryBox:
                    title = SellariaLocalization.Instance.GetValue("UnlockSystem_TitleMysteryBox");
                    name = SellariaLocalization.Instance.GetValue("UnlockSystem_MysteryBoxName");
                    break;
                default:
                    break;
            }

            popup.SetContent(title, sprite, name, description, item.IsGift, false, false);
        }
        else if (item is GivableItem)
        {
            GivableItem giveItem = item as GivableItem;

            // The mystery gift title wins over the plain gift title, and IsMysteryGift is only
            // read when IsGift is true; otherwise the reward title is used.
            if (giveItem.IsGift)
            {
                if (giveItem.IsMysteryGift)
                {
                    title = SellariaLocalization.Instance.GetValue("GiftSystem_TitleMysteryGift");
                }
                else
                {
                    title = SellariaLocalization.Instance.GetValue("GiftSystem_TitleGift");
                }
            }
            else
            {
                title = SellariaLocalization.Instance.GetValue("GiftSystem_TitleReward");
            }

            // Only the name varies; givable items keep an empty description and the item's own
            // sprite.
            switch (giveItem.ItemType)
            {
                case GivableItem.Type.Coin:
                    name = SellariaLocalization.Instance.GetValue("GiftSystem_CoinsName");
                    break;
                case GivableItem.Type.Life:
                    name = SellariaLocalization.Instance.GetValue("GiftSystem_LivesName");
                    break;
                case GivableItem.Type.OhBoovMove:
                    name = SellariaLocalization.Instance.GetValue("GiftSystem_OhBoovMoveName");
                    break;
                case GivableItem.Type.RainbowfyPowerUp:
                    name = SellariaLocalization.Instance.GetValue("GiftSystem_PowerUpNameRainbowfy");
                    break;
                case GivableItem.Type.CrossClearPowerUp:
                    name = SellariaLocalization.Instance.GetValue("GiftSystem_PowerUpNameCrossClearPowerUp");
                    break;
                case GivableItem.Type.MagneticPowerUp:
                    name = SellariaLocalization.Instance.GetValue("GiftSystem_PowerUpNameMagneticPowerUp");
                    break;
                case GivableItem.Type.AllPowerUps:
                    name = SellariaLocalization.Instance.GetValue("GiftSystem_PowerUpNameAllPowerUps");
                    break;
                case GivableItem.Type.SmekBoovMove:
                    name = SellariaLocalization.Instance.GetValue("GiftSystem_SmekBoovMoveName");
                    break;
                case GivableItem.Type.TipBoovMove:
                    name = SellariaLocalization.Instance.GetValue("GiftSystem_TipBoovMoveName");
                    break;
                case GivableItem.Type.WheelOfSmekSpin:
                    name = SellariaLocalization.Instance.GetValue("GiftSystem_WheelOfSmekSpinName");
                    break;
                default:
                    break;
            }

            popup.SetContent(title, sprite, name, description, item.IsGift, giveItem.IsMysteryGift, false);
        }
        else
        {
            // Items of neither kind get no content and no closing handler, so closing that popup
            // leaves the coin total untouched.
            return;
        }

        popup.OnClosing += Instance.OnRewardItemPopupClosing;
    }

    private void OnRewardItemPopupClosing(View view)
    {
        // Removed first so the handler runs once per popup and does not stack if the view is
        // reused.
        view.OnClosing -= OnRewardItemPopupClosing;

        // Both coin kinds count; a null current item fails both type checks, and then nothing is
        // subtracted.
        if ( ( _currentRewardableFeedback is GivableItem && (_currentRewardableFeedback as GivableItem).ItemType == GivableItem.Type.Coin) ||
             (_currentRewardableFeedback is UnlockableItem && (_currentRewardableFeedback as UnlockableItem).ItemType == UnlockableItem.Type.Coins) )
        {
            VirtualCurrencyPendingFeedback -= _currentRewardableFeedback.Amount;
        }

        _currentRewardableFeedback = null;
    }

    private void OnGameSessionEnded()
    {
        ClearPendingFeedback();
    }
}
