/*
 * Provides a globally reachable starter-pack button that opens the purchase view and hides itself
 * when the offer does not apply.
 */
using UnityEngine;

public class StarterPackButton : MonoBehaviour {
    
    private static StarterPackButton _instance = null;
    
    void Awake() 
    {
        _instance = this;

		// The button hides when the feature is off or the minimum level is not completed. It also
		// hides when a purchase limit is set and already reached; a limit of -1 skips that check.
		if(!Database.Instance.ABTestingData.IsABTestedFeatureEnabled(ABTestingData.ABTestedFeatures.StarterPack) 
		   || !HomePlayerProfile.Progression.GetLevelIsCompleted("Level " + Database.Instance.StarterPackData.MinimumLevel, true)
		   || (Database.Instance.StarterPackData.PurchaseLimit != -1 
		           && HomePlayerProfile.Progression.GetPurchaseCountForSpecialOffer(Database.Instance.StarterPackData.UniqueId) >= Database.Instance.StarterPackData.PurchaseLimit)
		   )
		{
			Hide();
		}
    }

    public static StarterPackButton Instance 
    {
        get 
        {
            return _instance;
        }
    }

	private void OnClick()
	{
		ViewManager.Instance.ShowView("GetStarterPack");
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		// Hiding also makes the map screen deactivate its special-offer slot.
		MapScreen.Instance.DeactivateSpecialButton(MapScreen.SpecialButtonsIndex.SpecialOffer);
	}
}
