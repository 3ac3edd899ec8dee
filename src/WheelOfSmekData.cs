using UnityEngine;
using System;
using System.Collections.Generic;

public class WheelOfSmekData : DataPage
{
	[Serializable]
	public class Reward
	{
		// Id of a GivableItem in the Rewardables list.
		public string LinkedGivableId;
		
		public int Weight = 1;
	}

	public List<Reward> Rewards;
	
	// In seconds.
	public int Cooldown = 86400;

	// Mapping of Givable Id to items in Rewards.
	private Dictionary<string, Reward> _idToRewardMap;

	protected override void OnEnable()
	{
		base.OnEnable();

		_idToRewardMap = new Dictionary<string, Reward>();
		
		for (int i = 0; i < Rewards.Count; ++i)
		{
			Reward reward = Rewards[i];
			// Rewards without a linked id are not indexed; with a repeated id the later reward
			// wins.
			if (!string.IsNullOrEmpty(reward.LinkedGivableId))
			{
				_idToRewardMap[reward.LinkedGivableId] = reward;
			}
		}
	}
	
	// Use this if you've got the Id and want the Reward.
	public Reward GetRewardById(string id)
	{
		Reward reward = null;
		
		_idToRewardMap.TryGetValue(id, out reward);
		
		return reward;
	}
	
	public void AddReward(Reward reward)
	{
		// Add throws on a repeated id before the list changes, so a rejected reward is never
		// appended.
		_idToRewardMap.Add(reward.LinkedGivableId, reward);
		Rewards.Add(reward);
	}
}
