/*
 * Sells two life offers: refilling missing lives and extending the life pool. Init fetches both
 * virtual-currency purchasables by id, and Update reprices and toggles the controls each frame
 * from the player's lives. Refill and Extend show a confirmation popup with the price, and the
 * confirm handlers attempt the purchase. On failure they open GetCoinsMenu; on success they play a
 * sound and close without the close animation. Focus and close transitions are toggled around each
 * popup and view change.
 */
using UnityEngine;

public class BuyLivesMenu : View
{
    public tk2dTextMesh RefillPriceLabel;
    public GameObject RefillButton;
    public GameObject RefillCheck;

    public tk2dTextMesh LifePoolQuantityLabel;
    public tk2dTextMesh LifePoolPriceLabel;
    public GameObject LifePoolButton;
    public GameObject LifePoolCheck;

    public GameObject GreyedOutOverlay;
    public GameObject LifePoolGreyedOutOverlay;

    /// <summary>
    /// Looked up by id in Init; the cast yields null if the entry is not a virtual-currency
    /// purchasable.
    /// </summary>
    private PurchasablesData.VirtualCurrencyPurchasable _lifePurchasable;
    private PurchasablesData.VirtualCurrencyPurchasable _lifeExtensionPurchasable;

    /// <summary>
    /// Per-opening flags so each offer logs its purchase-started event once; Close resets them.
    /// </summary>
    private bool _lifeRefillPurchaseStarted;
    private bool _lifeExtendPurchaseStarted;
    private int _defaultLife;
    private int _extendedLife;

    public override void Init(ViewManager menuManager)
    {
        base.Init(menuManager);
        _lifePurchasable = Database.Instance.PurchasablesData.GetPurchasableById("RefillLife") as PurchasablesData.VirtualCurrencyPurchasable;
        _lifeExtensionPurchasable = Database.Instance.PurchasablesData.GetPurchasableById("LifeExtension") as PurchasablesData.VirtualCurrencyPurchasable;
    }

    protected override void OnShow()
    {
        // An override of -1 means none, so the profile value is used; for example, a default of 5
        // and an extended value of 8 label the pool as 3 extra lives.
        int defaultLives = Database.Instance.ABTestingData.MaxLivesOverride != -1 ? Database.Instance.ABTestingData.MaxLivesOverride : HomePlayerProfile.Instance.DefaultMaxLives;
        int extendedLives = Database.Instance.ABTestingData.ExtendedMaxLivesOverride != -1 ? Database.Instance.ABTestingData.ExtendedMaxLivesOverride : HomePlayerProfile.Instance.ExtendedMaxLives;
        LifePoolQuantityLabel.text = (extendedLives - defaultLives).ToString();
        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.StoreEnteredEvent(GetType().ToString()));
    }

    private void Update()
    {
        // The price scales with missing lives: a unit price of 10, a max of 5 and 2 lives gives
        // 30. At full lives, or above max where the product goes negative, the total is at most
        // zero, and the check and overlay replace the button.
        int refillTotalPrice = _lifePurchasable.Price * (HomePlayerProfile.Player.MaxLives - HomePlayerProfile.Player.Lives);
        RefillPriceLabel.text = refillTotalPrice.ToString();
        RefillCheck.SetActive(refillTotalPrice <= 0);
        GreyedOutOverlay.SetActive(refillTotalPrice <= 0);
        RefillButton.SetActive(refillTotalPrice > 0);

        LifePoolPriceLabel.text = _lifeExtensionPurchasable.Price.ToString();
        // The pool offer is one-off: once it is extended, the check and overlay show and the
        // button hides.
        LifePoolCheck.SetActive(HomePlayerProfile.Player.MaxLivesExtended);
        LifePoolGreyedOutOverlay.SetActive(HomePlayerProfile.Player.MaxLivesExtended);
        LifePoolButton.SetActive(!HomePlayerProfile.Player.MaxLivesExtended);
    }

    public void Refill()
    {
        // Clamped at zero, so no popup opens when lives are at or above max.
        int totalRefill = System.Math.Max(0, HomePlayerProfile.Player.MaxLives - HomePlayerProfile.Player.Lives);
        if (totalRefill > 0)
        {
            string titleText = string.Format(SellariaLocalization.Instance.GetValue("General_ConfirmTitle"));
            // The coin icon character and the total, placed between the two markup codes, fill the
            // body's format placeholder.
            string refillPriceText = IconCharUtils.GetUnicodeFromIconName("icon_smekcoin") + "^GFEF583FFFCA82DFF" + _lifePurchasable.Price * totalRefill + "^GFFFFFFFFFFFFFFFF";
            string bodyText = string.Format(SellariaLocalization.Instance.GetValue("FullLivesRefill_Confirm"), refillPriceText);

            if (!_lifeRefillPurchaseStarted)
            {
                _lifeRefillPurchaseStarted = true;
                UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.PurchaseStartedEvent(_lifePurchasable));
            }

            // Don't play the recover focus, we don't want to play the move back in animation when a popup
            // is displayed on top of it (it starts below the line)
            _recoverFocusTransition.EnableAnimation(false);
            // Cancel shares the extend-cancel handler, which only replays the recover animation
            // and recovers focus.
            ViewManager.Instance.ShowGenericPopup(titleText, bodyText, OnBuyRefillConfirmed, OnExtendLifePoolCancelled);
        }
    }

    public void Extend()
    {
        string titleText = string.Format(SellariaLocalization.Instance.GetValue("General_ConfirmTitle"));
        string priceText = IconCharUtils.GetUnicodeFromIconName("icon_smekcoin") + "^GFEF583FFFCA82DFF" + _lifeExtensionPurchasable.Price + "^GFFFFFFFFFFFFFFFF";
        string bodyText = string.Format(SellariaLocalization.Instance.GetValue("LivesExtend_Confirm"), priceText);

        if (!_lifeExtendPurchaseStarted)
        {
            _lifeExtendPurchaseStarted = true;
            UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.PurchaseStartedEvent(_lifeExtensionPurchasable));
        }

        // Don't play the recover focus, we don't want to play the move back in animation when a popup
        // is displayed on top of it (it starts below the line)
        _recoverFocusTransition.EnableAnimation(false);
        ViewManager.Instance.ShowGenericPopup(titleText, bodyText, OnExtendLifePoolConfirmed, OnExtendLifePoolCancelled);
    }

    private void OnBuyRefillConfirmed()
    {
        // Missing lives are counted again at confirmation, so the charged quantity follows the
        // lives at that moment.
        int totalRefill = System.Math.Max(0, HomePlayerProfile.Player.MaxLives - HomePlayerProfile.Player.Lives);
        if (PurchasesManager.Instance.Purchase(_lifePurchasable, totalRefill) == false)
        {
            // When the purchase fails, the recover animation is re-enabled for the return from
            // GetCoinsMenu, and the lost-focus animation is off only for the ShowView call.
            _recoverFocusTransition.EnableAnimation(true);
            _lostFocusTransition.EnableAnimation(false);
            ViewManager.Instance.ShowView("GetCoinsMenu");
            _lostFocusTransition.EnableAnimation(true);
        }
        else
        {
            AudioController.Play("sfx_ui_lives_get");

            // Don't play the close animation, it redirect to it's parent (lives menu)
            _closeTransition.EnableAnimation(false);
            Close();
            _closeTransition.EnableAnimation(true);
        }
    }

    private void OnExtendLifePoolConfirmed()
    {
        if (PurchasesManager.Instance.Purchase(_lifeExtensionPurchasable, 1) == false)
        {
            _recoverFocusTransition.EnableAnimation(true);
            _lostFocusTransition.EnableAnimation(false);
            View getCoinsView = ViewManager.Instance.ShowView("GetCoinsMenu");
            // Unlike the refill path, this path recovers this menu's focus when GetCoinsMenu
            // closes.
            getCoinsView.OnClosed += ShowLivesMenu;
            _lostFocusTransition.EnableAnimation(true);
        }
        else
        {
            AudioController.Play("sfx_ui_lives_upgrade");

            // Don't play the close animation, it redirect to it's parent (lives menu)
            _closeTransition.EnableAnimation(false);
            Close();
            _closeTransition.EnableAnimation(true);
        }
    }

    private void OnExtendLifePoolCancelled()
    {
        // Play that animation so the screen goes back in
        _recoverFocusTransition.EnableAnimation(true);
        RecoverFocus();
    }

    private void ShowLivesMenu(View view)
    {
        // Unsubscribes itself first: ShowView may return a cached coins view, which would
        // otherwise call this on later closings too.
        view.OnClosed -= ShowLivesMenu;
        OnRecoverFocus();
    }

    private void OnOKClicked()
    {
        Close();
    }

    public override void Close()
    {
        // Resetting the flags lets the next opening log purchase-started events again.
        _lifeRefillPurchaseStarted = false;
        _lifeExtendPurchaseStarted = false;
        base.Close();
    }
}
