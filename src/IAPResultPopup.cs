/*
 * Popup that shows a purchasing panel while an in-app purchase runs, then one panel per result,
 * and won't close until a result arrives.
 */
using UnityEngine;

public class IAPResultPopup : View
{
	#region Unity Inspector Variables
	public GameObject PurchasingPanel;
	public GameObject SuccessPanel;
	public GameObject FailurePanel;
	public GameObject CouldNotDeliverPanel;
	public GameObject DeferredPanel;

	public GameObject CloseButton;
	#endregion


	#region Private members
	private bool forceClose;
	#endregion

	#region View Overriden Methods
	protected override void OnShow()
	{
		forceClose = false;
		ActivatePanel(PurchasingPanel);
	}
	#endregion

	/// <summary>
	/// A cancellation closes the popup directly, setting forceClose so Close passes its guard;
	/// every other result swaps panels and leaves the popup open.
	/// </summary>
	public void SetResult(PurchasesManager.IAPPurchaseResult result)
	{
		switch (result)
		{
			case PurchasesManager.IAPPurchaseResult.Cancellation:
				forceClose = true;
				Close();
				break;

			case PurchasesManager.IAPPurchaseResult.UnsuccessfulDelivery:
				ActivatePanel(CouldNotDeliverPanel);
				break;

			case PurchasesManager.IAPPurchaseResult.SuccessfulDelivery:
				ActivatePanel(SuccessPanel);
				break;

			case PurchasesManager.IAPPurchaseResult.Deferral:
				ActivatePanel(DeferredPanel);
				break;

			case PurchasesManager.IAPPurchaseResult.Failure:
				ActivatePanel(FailurePanel);
				break;
		}
	}
	protected void ActivatePanel(GameObject panel)
	{
		PurchasingPanel.SetActive(PurchasingPanel == panel);
		SuccessPanel.SetActive(SuccessPanel == panel);
		FailurePanel.SetActive(FailurePanel == panel);
		DeferredPanel.SetActive(DeferredPanel == panel);
		CouldNotDeliverPanel.SetActive(CouldNotDeliverPanel == panel);
		// The close button stays hidden while the purchasing panel is shown.
		CloseButton.SetActive(panel != PurchasingPanel);
	}

	protected void ContactUs()
	{
		SupportEmailHelper.OpenSupportEmail();
	}

	public override void Close()
	{
		// Close requests are ignored while purchasing unless a cancellation forced them; OnShow
		// resets the flag for each showing.
		if (!forceClose && PurchasingPanel.activeSelf)
		{
			return;
		}
		base.Close();
	}
}
