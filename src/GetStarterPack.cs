/// <summary>
/// Offers the starter pack (Database StarterPackData) for real money. A completed purchase counts
/// towards the offer's purchase limit, and once the limit is reached the map's button hides.
/// </summary>
public class GetStarterPack : View
{
	public string PurchasableId;
	public tk2dTextMesh DescriptionText;

	private IAPResultPopup _currentResultPopup;

	protected override void OnShow()
	{
		SpecialOfferData offer = Database.Instance.StarterPackData;
		DescriptionText.text = string.IsNullOrEmpty(offer.DescriptionLocalizationKey) ? offer.Description : SellariaLocalization.Instance.GetValue(offer.DescriptionLocalizationKey);
	}

	protected void BuyClicked()
	{
		_currentResultPopup = ViewManager.Instance.ShowView("IAPResultPopup") as IAPResultPopup;
		_currentResultPopup.OnShown += OnResultPopupShown;
	}

	private void OnResultPopupShown(View view)
	{
		view.OnShown -= OnResultPopupShown;
		PurchasesManager.Instance.PurchaseIAP(PurchasableId, OnPurchaseResult);
	}

	/// <summary>
	/// PurchasesManager has already given the contents when a paid purchase reports its delivery.
	/// </summary>
	private void OnPurchaseResult(PurchasesManager.IAPPurchaseResult result, string errorMessage)
	{
		if (result == PurchasesManager.IAPPurchaseResult.SuccessfulDelivery || result == PurchasesManager.IAPPurchaseResult.UnsuccessfulDelivery)
		{
			SpecialOfferData offer = Database.Instance.StarterPackData;
			HomePlayerProfile.Progression.IncrementPurchaseCountForSpecialOffer(offer.UniqueId);
			if (offer.PurchaseLimit != -1 && HomePlayerProfile.Progression.GetPurchaseCountForSpecialOffer(offer.UniqueId) >= offer.PurchaseLimit)
			{
				StarterPackButton.Instance.Hide();
			}
		}

		_currentResultPopup.SetResult(result);
		_currentResultPopup = null;
	}
}
