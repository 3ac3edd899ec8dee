/// <summary>
/// Unlocks RewardablesData's unlockables as the player progresses: an item names either the level
/// that unlocks it or, with no level, the number of collected stars it needs.
/// </summary>
public static class UnlockLib
{
	/// <summary>
	/// The first unlockable tied to the level, or null.
	/// </summary>
	public static RewardablesData.UnlockableItem GetLevelUnlockableItem(string levelNumber)
	{
		foreach (RewardablesData.UnlockableItem item in Database.Instance.RewardablesData.Unlockables)
		{
			if (item.LevelNumber == levelNumber)
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// Unlocks what the completed level, or the stars collected so far, earn and is not unlocked
	/// yet. Each item's feedback is queued before it is given, and coins count as pending until
	/// their popup closes, as for mystery-box gifts.
	/// </summary>
	public static void UnlockItemsAfterLevel(string levelNumber)
	{
		foreach (RewardablesData.UnlockableItem item in Database.Instance.RewardablesData.Unlockables)
		{
			bool earned = string.IsNullOrEmpty(item.LevelNumber)
				? item.CollectedStars > 0 && HomePlayerProfile.Progression.CollectedStars >= item.CollectedStars
				: item.LevelNumber == levelNumber;
			if (!earned || RewardSystemLib.ItemIsUnlocked(item))
			{
				continue;
			}

			RewardFeedBackManager.Instance.EnqueuePendingFeedback(item);
			RewardSystemLib.Unlock(item);
			if (item.ItemType == RewardablesData.UnlockableItem.Type.Coins)
			{
				RewardFeedBackManager.Instance.VirtualCurrencyPendingFeedback += item.Amount;
			}
		}
	}
}
