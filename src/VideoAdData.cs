using UnityEngine;
using System;

public class VideoAdData : DataPage
{
	public enum RewardType
	{
		Coin,
		Life,
		RainbowfyPowerUp,
		CrossClearPowerUp,
		MagneticPowerUp,
		AllPowerUps,
	}

	// Which reward the player gets for watching an ad on the map view.
	[Serializable]
	public class MapScreenReward
	{
		public RewardType RewardItem;
		public int RewardQuantity = 1;
	}
	
	// Which reward for watching a video on the fail screen: moves or time.
	[Serializable]
	public class FailScreenReward
	{
		/// <summary>
		/// Defaults are 5 moves or 30 of time. This class does not choose which of the two applies.
		/// </summary>
		public int MoveQuantity = 5;
		public int TimeQuantity = 30;
	}

	public MapScreenReward CurrentMapScreenReward;
	public FailScreenReward CurrentFailScreenReward;

	public int MaxViewsPerDay;
}
