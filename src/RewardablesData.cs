using UnityEngine;
using System;
using System.Collections.Generic;

public class RewardablesData : DataPage
{
	// Base class for Unlockable and Givable shared info.
	public class RewardableItem
	{
		public string Id;
		
		// Name of sprite in atlas to show in reward overlay.
		public string SpriteName;
		
		public int Amount;
		
		public bool IsGift;
	}
	
	// Stuff that gets awarded when the player passes a level.
	[Serializable]
	public class UnlockableItem : RewardableItem
	{
		public string LevelNumber;
		
		public int CollectedStars = -1;
		
		public enum Type
		{
			None,
			PowerUP,
			CharacterBoovMove,
			Booster,
			Character,
			WheelOfSmek,
			Coins,
			MysteryBox,
		}
		
		public Type ItemType;

		public UnlockableItem()
		{
			// The constructor only sets the default; serialized data loaded afterwards can still
			// change it.
			IsGift = false;
		}
	}

	// Stuff that gets awarded when the player does something other than passing a level.
	[Serializable]
	public class GivableItem : RewardableItem
	{
		public enum Type
		{
			None,
			Coin,
			Life,
			RainbowfyPowerUp,
			CrossClearPowerUp,
			MagneticPowerUp,
			AllPowerUps,

			OhBoovMove,
			TipBoovMove,
			SmekBoovMove,

			WheelOfSmekSpin,
		}
		
		public bool IsMysteryGift = false;

		public Type ItemType;

		public GivableItem()
		{
			IsGift = true;
		}
	}

	// List of UnlockableItem objects, given to the player when they pass a level.
	public List<UnlockableItem> Unlockables = new List<UnlockableItem>();
	
	// Cache of Unlockables.
	private Dictionary<string, UnlockableItem> _nameToItemMapUnlockables;

	// List of GivableItem objects.
	public List<GivableItem> Givables = new List<GivableItem>();

	// Cache of Givables.
	private Dictionary<string, GivableItem> _nameToItemMapGivables;

	protected override void OnEnable()
	{
		base.OnEnable();

		_nameToItemMapUnlockables = new Dictionary<string, UnlockableItem>();
		
		for (int i = 0; i < Unlockables.Count; ++i)
		{
			UnlockableItem item = Unlockables[i];
			// Items without an Id stay in the list but cannot be looked up; with a repeated Id the
			// later item wins.
			if (!string.IsNullOrEmpty(item.Id))
			{
				_nameToItemMapUnlockables[item.Id] = item;
			}
		}

		_nameToItemMapGivables = new Dictionary<string, GivableItem>();
		
		for (int i = 0; i < Givables.Count; ++i)
		{
			GivableItem item = Givables[i];
			if (!string.IsNullOrEmpty(item.Id))
			{
				_nameToItemMapGivables[item.Id] = item;
			}
		}
	}

	public UnlockableItem GetUnlockableItemByName(string name)
	{
		UnlockableItem item = null;
		
		// An unknown name gives null.
		_nameToItemMapUnlockables.TryGetValue(name, out item);
		
		return item;
	}

	public GivableItem GetGivableItemByName(string name)
	{
		GivableItem item = null;
		
		_nameToItemMapGivables.TryGetValue(name, out item);
		
		return item;
	}

	public void AddUnlockableItem(UnlockableItem item)
	{
		// Add throws on a repeated Id before the list changes, so a rejected item is never
		// appended.
		_nameToItemMapUnlockables.Add(item.Id, item);
		Unlockables.Add(item);
	}

	public void AddGivableItem(GivableItem item)
	{
		_nameToItemMapGivables.Add(item.Id, item);
		Givables.Add(item);
	}
}
