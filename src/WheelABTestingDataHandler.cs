/*
 * Applies Swrve resources for the wheel's cooldown and reward weights. Each pass resets
 * WheelOfSmekData, updates rewards by uid or adds new ones, and marks the data dirty.
 */
using System;
using System.Collections.Generic;
using Swrve.ResourceManager;

public class WheelABTestingDataHandler : BaseABTestingDataHandler {
	public WheelABTestingDataHandler () {
		// do nothing
	}

	public override void Init (SwrveSDK swrveSDK) {
		base.Init (swrveSDK);

		MapResourceClass ("wheel_of_smek_config", ManageWheelOfSmekConfigResource);
		MapResourceClass ("wheel_of_smek_reward", ManageWheelOfSmekRewardResource);

		ProcessData ();
	}

	public override void OnDataInvalidated () {
		base.OnDataInvalidated();

		// While the wheel is loading or shown, processing is deferred; the data stays invalid
		// until a later ProcessData call applies it.
		if (GameFlowManager.Instance.CurrentState != GameFlowManager.GameFlowStates.InWheelOfSmek && 
			GameFlowManager.Instance.CurrentState != GameFlowManager.GameFlowStates.LoadingWheelOfSmek) {
			ProcessData ();
		}
	}

	public override void OnPreDataProcess () {
		Database.Instance.ResetToDefaultData (ref Database.Instance.WheelOfSmekData);
	}

	public override void OnPostDataProcess () {
		Database.Instance.WheelOfSmekData.SetDirty ();
	}

	void ManageWheelOfSmekConfigResource (SwrveResource res) {
		int attributeCooldown = 0;
		// Cooldown likewise changes only when the attribute is present.
		if (res.TryGetAttribute("cooldown", 0, out attributeCooldown)) {
			Database.Instance.WheelOfSmekData.Cooldown = attributeCooldown;
		}
	}

	void ManageWheelOfSmekRewardResource (SwrveResource res) {
		string uid = res.GetUid ();
		// Only uids starting with wosreward_ are handled; the rest of the uid is the reward id, so
		// wosreward_coins gives coins.
		if (uid == null || !uid.StartsWith("wosreward_")) {
			// Bad resource class mapped!
			return;
		}
		
		string rewardId = uid.Remove(0, "wosreward_".Length);
		
		WheelOfSmekData.Reward reward = Database.Instance.WheelOfSmekData.GetRewardById (rewardId);
		// Unknown ids create a reward linked to that id and add it to the data.
		if (reward == null) {
			reward = new WheelOfSmekData.Reward();
			reward.LinkedGivableId = rewardId;
			ManageWheelOfSmekReward(res, rewardId, reward);
			Database.Instance.WheelOfSmekData.AddReward(reward);
		} 
		else {
			ManageWheelOfSmekReward(res, rewardId, reward);
		}
	}

	void ManageWheelOfSmekReward(SwrveResource res, string rewardId, WheelOfSmekData.Reward reward) {
		int attributeWeight = -1;
		// Weight changes only when the attribute is present, so a new reward without it keeps its
		// constructor value.
		if (res.TryGetAttribute ("weight", -1, out attributeWeight)) {
			reward.Weight = attributeWeight;
		}
	}
}
