/*
 * Applies Swrve video ad resources for the map screen reward, the fail screen reward and a daily
 * view limit. Init writes fixed starting values, maps three resource classes and processes at
 * once; unlike the base class, this handler also reprocesses right after every invalidation. Each
 * pass resets VideoAdData in the pre hook and marks it dirty in the post hook.
 */
using Swrve.ResourceManager;

public class VideoAdABTestingDataHandler : BaseABTestingDataHandler {
	public VideoAdABTestingDataHandler () {
		// do nothing
	}

	public override void Init (SwrveSDK swrveSDK) {
		base.Init (swrveSDK);

		MapResourceClass ("video_ad_mapscreen_config", ManageMapscreenConfigurationResource);
		MapResourceClass ("video_ad_failscreen_config", ManageFailscreenConfigurationResource);
		MapResourceClass ("video_ad_common_config", ManageCommonConfigurationResource);

		// set default values
		Database.Instance.VideoAdData.MaxViewsPerDay = 3;
		Database.Instance.VideoAdData.CurrentMapScreenReward.RewardQuantity = 3;
		// These values match the fallbacks used when reading the attributes below.
		Database.Instance.VideoAdData.CurrentFailScreenReward.MoveQuantity = 5;
		Database.Instance.VideoAdData.CurrentFailScreenReward.TimeQuantity = 30;

		ProcessData ();
	}

	public override void OnDataInvalidated () {
		base.OnDataInvalidated ();

		// Processing right away means updates take effect without waiting for
		// ProcessDataUsingHandler.
		ProcessData ();
	}

	public override void OnPreDataProcess () {
		Database.Instance.ResetToDefaultData (ref Database.Instance.VideoAdData);
	}

	public override void OnPostDataProcess () {
		Database.Instance.VideoAdData.SetDirty ();
	}

	void ManageMapscreenConfigurationResource (SwrveResource res) {
		string attributeRewardType;
		int attributeRewardQuantity;

		if (res.TryGetAttribute ("reward_type", "coin", out attributeRewardType)) {
			VideoAdData.RewardType? rewardType = GetVideoAdRewardType (attributeRewardType);
			// An unrecognised reward type keeps the current reward item.
			if (rewardType != null) {
				Database.Instance.VideoAdData.CurrentMapScreenReward.RewardItem = rewardType.Value;
			} else {
				// do nothing (already at default)
			}
		}

		// Quantities change only when the attribute is present and not the default marker.
		if (res.TryGetAttribute ("reward_quantity", 3, out attributeRewardQuantity)) {
			Database.Instance.VideoAdData.CurrentMapScreenReward.RewardQuantity = attributeRewardQuantity;
		} 
	}

	void ManageFailscreenConfigurationResource (SwrveResource res) {
		int attributeMoveQuantity;
		int attributeTimeQuantity;

		if (res.TryGetAttribute ("move_quantity", 5, out attributeMoveQuantity)) {
			Database.Instance.VideoAdData.CurrentFailScreenReward.MoveQuantity = attributeMoveQuantity;
		} 
		
		if (res.TryGetAttribute ("time_quantity", 30, out attributeTimeQuantity)) {		
			Database.Instance.VideoAdData.CurrentFailScreenReward.TimeQuantity = attributeTimeQuantity;
		}
	}

	void ManageCommonConfigurationResource (SwrveResource res) {
		int attributeMaxViewsPerDay;
		
		// Unlike the other fields, MaxViewsPerDay is always written: a missing value sets it to 3.
		res.TryGetAttribute ("max_views_per_day", 3, out attributeMaxViewsPerDay);
		
		Database.Instance.VideoAdData.MaxViewsPerDay = attributeMaxViewsPerDay;
	}

	/// <summary>
	/// Codes match exactly and case-sensitively; any other code returns null.
	/// </summary>
	VideoAdData.RewardType? GetVideoAdRewardType (string typeCode) {
		switch (typeCode) {
		case "coin":
			return VideoAdData.RewardType.Coin;
		case "life":
			return VideoAdData.RewardType.Life;
		case "rainbowfy":
			return VideoAdData.RewardType.RainbowfyPowerUp;
		case "crossClear":
			return VideoAdData.RewardType.CrossClearPowerUp;
		case "magnetic":
			return VideoAdData.RewardType.MagneticPowerUp;
		case "allPowerups":
			return VideoAdData.RewardType.AllPowerUps;
		default:
			return null;
		}
	}
}
