/*
 * Popup for buying a power-up refill with coins. Callers fill it through three write-only
 * properties. The purchasable sets the quantity, price and body text, the id picks the localized
 * name and description, and the sprite id sets both icons. A successful purchase closes the popup,
 * and a failed one opens the coin store and retries when that store closes. A flag makes the
 * purchase-started event log once per opening, and Close clears it.
 */
using System;

public class RechargePowerUpPopup : View
{
    public tk2dTextMesh QuantityText;
    public tk2dTextMesh PriceText;
    public tk2dTextMesh BuyText;
    public tk2dTextMesh NameText;
    public tk2dTextMesh DescriptionText;
    public tk2dSprite SmallPowerUpIcon;
    public tk2dSprite BigPowerUpIcon;

    private PurchasablesData.VirtualCurrencyPurchasable _purchasable;
    private bool _purchaseStarted;

    protected override void OnShow()
    {
        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.StoreEnteredEvent(this.GetType().ToString()));
    }

    public PurchasablesData.VirtualCurrencyPurchasable PowerUpPurchasable
    {
        set
        {
            _purchasable = value;
            // For a quantity of 3 the label reads "+3"; the same quantity fills the localized body
            // format.
            QuantityText.text = "+" + _purchasable.Item.Quantity;
            PriceText.text = _purchasable.Price.ToString();
            BuyText.text = string.Format(SellariaLocalization.Instance.GetValue("RechargePowerUp_Body"), _purchasable.Item.Quantity);
        }
    }

    public string PowerUpId
    {
        set
        {
            // Line breaks in the localized strings are replaced with spaces so each field renders
            // on one line.
            NameText.text = SellariaLocalization.Instance.GetValue("UnlockSystem_PowerUpName" + value).Replace("\n", " ");
            DescriptionText.text = SellariaLocalization.Instance.GetValue("UnlockSystem_PowerUpDescription" + value).Replace("\n", " ");
        }
    }

    public int PowerUpSpriteId
    {
        set
        {
            SmallPowerUpIcon.SetSprite(value);
            BigPowerUpIcon.SetSprite(value);
        }
    }

    protected void RechargeClicked()
    {
		// Repeated clicks in one opening log the start event only once; Close resets the flag for
		// the next opening.
		if (!_purchaseStarted)
		{
			_purchaseStarted = true;
			UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.PurchaseStartedEvent(_purchasable));
		}

		if (PurchasesManager.Instance.Purchase(_purchasable, 1))
        {
            HomePlayerProfile.Stats.IncrementPowerUpPurchaseCount();
            Close();
        }
        else
        {
            // When the purchase fails, the coin store opens with the price passed to
            // CloseWhenHasEnoughCoins, and its close event triggers a retry.
            CoinStore store = ViewManager.Instance.ShowView("GetCoinsMenu") as CoinStore;
            store.CloseWhenHasEnoughCoins(_purchasable.Price);
			store.OnClosed += OnCoinsStoreClosed;
        }
    }

    protected void OnCoinsStoreClosed(View view)
    {
        view.OnClosed -= OnCoinsStoreClosed;

        // Retries after the store closes. On success the animations are disabled so the popup
        // closes instantly; on failure it stays open.
        if (PurchasesManager.Instance.Purchase(_purchasable, 1))
        {
            HomePlayerProfile.Stats.IncrementPowerUpPurchaseCount();
            _recoverFocusTransition.EnableAnimation(false);
            _closeTransition.EnableAnimation(false);
            Close();
        }
    }

    public override void Close()
    {
        // Clears the flag so the next opening logs a new purchase-started event.
        _purchaseStarted = false;
        base.Close();
    }
}
