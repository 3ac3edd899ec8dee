/// <summary>
/// Offers to open the current progression gate at once for coins. If the player lacks coins, it
/// opens the coin store and retries when the store closes. UnlockedGate tells the gate popup
/// whether to close too.
/// </summary>
public class UnlockGateNowPopup : View
{
	public string PurchasableId;
	public tk2dTextMesh PriceText;

	public bool UnlockedGate { get; private set; }

	private PurchasablesData.VirtualCurrencyPurchasable Purchasable
	{
		get { return Database.Instance.PurchasablesData.GetPurchasableById(PurchasableId) as PurchasablesData.VirtualCurrencyPurchasable; }
	}

	protected override void OnShow()
	{
		UnlockedGate = false;
		PriceText.text = Purchasable.Price.ToString();
	}

	protected void UnlockClicked()
	{
		if (PurchasesManager.Instance.Purchase(Purchasable, 1))
		{
			UnlockedGate = true;
			Close();
		}
		else
		{
			CoinStore store = ViewManager.Instance.ShowView("GetCoinsMenu") as CoinStore;
			store.CloseWhenHasEnoughCoins(Purchasable.Price);
			store.OnClosed += OnCoinsStoreClosed;
		}
	}

	protected void OnCoinsStoreClosed(View view)
	{
		view.OnClosed -= OnCoinsStoreClosed;

		// If the retry fails too, this popup stays open.
		if (PurchasesManager.Instance.Purchase(Purchasable, 1))
		{
			UnlockedGate = true;
			Close();
		}
	}
}
