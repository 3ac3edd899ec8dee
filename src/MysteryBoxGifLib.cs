/*
 * Awards one random mystery box gift. It filters the configured contents down to items whose
 * linked givable is unlocked, picks one by weight, gives it and queues its reward feedback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MysteryBoxGifLib : MonoBehaviour
{
	public static void AwardMysteryBoxGift()
	{
		MysteryBoxData.MysteryBoxItem gift = RollForMysteryBoxGift(GetAvailableGifts());
		if (gift == null)
		{
			return;
		}
		RewardablesData.GivableItem item = Database.Instance.RewardablesData.GetGivableItemByName(
			gift.LinkedGivableId);
		item.IsMysteryGift = true;
		RewardFeedBackManager.Instance.EnqueuePendingFeedback(item);
		RewardSystemLib.Give(item);
		if (item.ItemType == RewardablesData.GivableItem.Type.Coin)
		{
			// Coins also add their amount to the pending currency feedback counter.
			RewardFeedBackManager.Instance.VirtualCurrencyPendingFeedback += item.Amount;
		}
	}
	
	private static List<MysteryBoxData.MysteryBoxItem> GetAvailableGifts()
	{
		List<MysteryBoxData.MysteryBoxItem> AvailableGifts = new List<MysteryBoxData.MysteryBoxItem>();
		foreach(MysteryBoxData.MysteryBoxItem item in Database.Instance.MysteryBoxData.MysteryBoxPossibleContent)
		{
			if(RewardSystemLib.ItemIsUnlocked(
				Database.Instance.RewardablesData.GetGivableItemByName(item.LinkedGivableId)))
			{
				AvailableGifts.Add(item);
			}
		}
		return AvailableGifts;
	}

	private static MysteryBoxData.MysteryBoxItem RollForMysteryBoxGift(
		List<MysteryBoxData.MysteryBoxItem> AvailableGifts)
	{
		int totalWeight = 0;
		foreach(MysteryBoxData.MysteryBoxItem item in AvailableGifts)
		{
			totalWeight += item.Weight;
		}
		// Weighted pick: with weights 3 and 5 the total is 8, so rand falls in 0..7. A rand of 4
		// skips the first item (4 >= 3), drops to 1 and selects the second. An empty list returns
		// null.
		int rand = UnityEngine.Random.Range(0, totalWeight);
		foreach(MysteryBoxData.MysteryBoxItem item in AvailableGifts)
		{
			if(rand < item.Weight)
			{
				return item;
			}
			rand -= item.Weight;
		}
		return null;
	}
}
