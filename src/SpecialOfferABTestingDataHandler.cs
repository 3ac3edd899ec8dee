/*
 * Rebuilds the special offer and starter pack records from remote resources. Init maps one config
 * class to each record and processes once, and OnDataInvalidated processes again. Each pass first
 * resets both records to defaults, then applies the config attributes, and then marks both records
 * dirty.
 */
using Swrve;
using Swrve.ResourceManager;
using Swrve.Messaging;

using SwrveResource = Swrve.ResourceManager.SwrveResource;

public class SpecialOfferABTestingDataHandler : BaseABTestingDataHandler
{
	public override void Init(SwrveSDK swrveSDK) 
	{
		base.Init(swrveSDK);
		
		// map the classes to the handler for that class
		MapResourceClass("special_offer_config", delegate(SwrveResource res) { ManageSpecialOfferConfig(res); });
		MapResourceClass("starter_pack_config", delegate(SwrveResource res) { ManageStarterPackConfig(res); });
		ProcessData();
	}

	public override void OnDataInvalidated()
	{
		base.OnDataInvalidated();
		// The base OnDataInvalidated does nothing, so this call is what refreshes both records
		// when the remote data changes.
		ProcessData();
	}
	
	public override void OnPreDataProcess()
	{
		// Both fields are of type SpecialOfferData, since ref needs an exact type match, so one
		// generic reset serves both records.
		Database.Instance.ResetToDefaultData<SpecialOfferData>(ref Database.Instance.StarterPackData);
		Database.Instance.ResetToDefaultData<SpecialOfferData>(ref Database.Instance.SpecialOfferData);
	}
	
	public override void OnPostDataProcess()
	{
		Database.Instance.SpecialOfferData.SetDirty();
		Database.Instance.StarterPackData.SetDirty();
	}

	private void ManageSpecialOfferConfig(SwrveResource res)
	{
		string sValue;
		if(res.TryGetAttribute("title", string.Empty, out sValue))
		{
			Database.Instance.SpecialOfferData.Description = sValue;
		}

		if(res.TryGetAttribute("localization_key", (string)null, out sValue))
		{
			Database.Instance.SpecialOfferData.DescriptionLocalizationKey = sValue;
		}
		

		int iValue;
		// The return value is ignored, so PurchaseLimit is always overwritten with whatever value
		// was written to iValue, even when the attribute is missing.
		res.TryGetAttribute("purchase_limit", (int)1, out iValue);
		Database.Instance.SpecialOfferData.PurchaseLimit = iValue;

		if(res.TryGetAttribute("unique_id", string.Empty, out sValue))
		{
			Database.Instance.SpecialOfferData.UniqueId = sValue;
		}

		if(res.TryGetAttribute("minimum_level", -1, out iValue))
		{
			Database.Instance.SpecialOfferData.MinimumLevel = iValue;
		}
	}

	private void ManageStarterPackConfig(SwrveResource res)
	{
		string sValue;
		if(res.TryGetAttribute("title", string.Empty, out sValue))
		{
			Database.Instance.StarterPackData.Description = sValue;
		}
		
		if(res.TryGetAttribute("localization_key", (string)null, out sValue))
		{
			Database.Instance.StarterPackData.DescriptionLocalizationKey = sValue;
		}
		
		
		int iValue;
		res.TryGetAttribute("purchase_limit", (int)1, out iValue);
		Database.Instance.StarterPackData.PurchaseLimit = iValue;
		
		if(res.TryGetAttribute("unique_id", string.Empty, out sValue))
		{
			Database.Instance.StarterPackData.UniqueId = sValue;
		}
		
		// This matches the special offer handler except that 13 is passed as the fallback for the
		// minimum level instead of -1.
		if(res.TryGetAttribute("minimum_level", 13, out iValue))
		{
			Database.Instance.StarterPackData.MinimumLevel = iValue;
		}
	}
}
