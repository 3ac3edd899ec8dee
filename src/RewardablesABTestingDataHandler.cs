using System;
using System.Collections.Generic;
using Swrve;
using Swrve.ResourceManager;
using UnityEngine;

using SwrveResource = Swrve.ResourceManager.SwrveResource;
using SwrveResourceMetadata = Swrve.ResourceManager.SwrveResourceMetadata;

public class RewardablesABTestingDataHandler : BaseABTestingDataHandler
{
	public override void Init(SwrveSDK swrveSDK) 
	{
		base.Init(swrveSDK);
		MapResourceClass("rewardables_unlockables", delegate(SwrveResource res) { HandleUnlockableResource(res); });
		MapResourceClass("rewardables_givables", delegate(SwrveResource res) { HandleGivableResource(res); });		
		ProcessData();
	}

	public override void OnPreDataProcess()
	{
		Database.Instance.ResetToDefaultData<RewardablesData>(ref Database.Instance.RewardablesData);
	}

	public override void OnPostDataProcess()
	{
		Database.Instance.RewardablesData.SetDirty();
	}
	
	private void HandleGivableResource(SwrveResource res)
	{
		string uid = res.GetUid();
		if(uid == null || !uid.StartsWith("givable_"))
		{
			return;
		}
		
		string itemId = uid.Remove(0, "givable_".Length);
		RewardablesData.GivableItem item = Database.Instance.RewardablesData.GetGivableItemByName(itemId);
		if(item == null)
		{
			item = new RewardablesData.GivableItem();
			item.Id = itemId;
			HandleGivableItem(res, itemId, item);
			Database.Instance.RewardablesData.AddGivableItem(item);
		}
		else
		{
			HandleGivableItem(res, itemId, item);
		}
	}
	
	private void HandleUnlockableResource(SwrveResource res)
	{
		string uid = res.GetUid();
		if(uid == null || !uid.StartsWith("unlockable_"))
		{
			return;
		}
		
		string unlockableName = uid.Remove(0, "unlockable_".Length);
		RewardablesData.UnlockableItem item = Database.Instance.RewardablesData.GetUnlockableItemByName(unlockableName);
		if(item == null)
		{
			item = new RewardablesData.UnlockableItem();
			item.Id = unlockableName;
			HandleUnlockableItem(res, unlockableName, item);
			Database.Instance.RewardablesData.AddUnlockableItem(item);
		}
		else
		{
			HandleUnlockableItem(res, unlockableName, item);
		}
	}

	private void HandleUnlockableItem(SwrveResource res, string unlockableName, RewardablesData.UnlockableItem item)
	{
		string sValue;
		int iValue;
		bool bValue;
		string id = res.GetUid();
		

		if(res.TryGetAttribute("level", (string)null, out sValue))
		{
			item.LevelNumber = sValue;
		}
		
		if(res.TryGetAttribute("collected_stars", (int)1, out iValue))
		{
			item.CollectedStars = iValue;
		}
		
		if(res.TryGetAttribute("sprite_name", (string)null, out sValue))
		{
			item.SpriteName = sValue;
		}
		
		if(res.TryGetAttribute("is_gift", (bool)false, out bValue))
		{
			item.IsGift = bValue;
		}
		
		if(res.TryGetAttribute("amount", (int)1, out iValue))
		{
			item.Amount = iValue;
		}
		
		if(res.TryGetAttribute("type", (string)null, out sValue))
		{
			RewardablesData.UnlockableItem.Type? type = GetUnlockableItemType(sValue);
			
			if(type.HasValue)
			{
				item.ItemType = type.Value;
			}
			else
			{
				#if UNITY_EDITOR
				Debug.LogError("MysteryBoxData.HandleUnlockableItem - Error unlockable["+id+"] ignored, type["+sValue+"] not recognized");
				#endif
			}
		}
	}

	private void HandleGivableItem(SwrveResource res, string givableName, RewardablesData.GivableItem item)
	{
		string sValue;
		int iValue;
		bool bValue;
		string id = res.GetUid();

		if(res.TryGetAttribute("sprite_name", (string)null, out sValue))
		{
			item.SpriteName = sValue;
		}
		
		if(res.TryGetAttribute("is_gift", (bool)false, out bValue))
		{
			item.IsGift = bValue;
		}
		
		if(res.TryGetAttribute("is_mystery_gift", (bool)false, out bValue))
		{
			item.IsMysteryGift = bValue;
		}
		
		if(res.TryGetAttribute("amount", (int)1, out iValue))
		{
			item.Amount = iValue;
		}
		
		if(res.TryGetAttribute("type", (string)null, out sValue))
		{
			RewardablesData.GivableItem.Type? type = GetUGivableItemType(sValue);
			
			if(type.HasValue)
			{
				item.ItemType = type.Value;
			}
			else
			{
				#if UNITY_EDITOR
				Debug.LogError("MysteryBoxData.HandleGivableItem - Error unlockable["+id+"] ignored, type["+sValue+"] not recognized");
				#endif
			}
		}
	}
	
	private RewardablesData.GivableItem.Type? GetUGivableItemType(string typeCode)
	{
		switch(typeCode)
		{
		case "coin":
			return RewardablesData.GivableItem.Type.Coin;
		case "life":
			return RewardablesData.GivableItem.Type.Life;
		case "rainbowfyPowerUp":
			return RewardablesData.GivableItem.Type.RainbowfyPowerUp;
		case "crossClearPowerUp":
			return RewardablesData.GivableItem.Type.CrossClearPowerUp;
		case "magneticPowerUp":
			return RewardablesData.GivableItem.Type.MagneticPowerUp;
		case "allPowerUps":
			return RewardablesData.GivableItem.Type.AllPowerUps;
		case "ohBoovMove":
			return RewardablesData.GivableItem.Type.OhBoovMove;
		case "tipBoovMove":
			return RewardablesData.GivableItem.Type.TipBoovMove;
		case "smekBoovMove":
			return RewardablesData.GivableItem.Type.SmekBoovMove;
		case "wheelOfSmekSpin":
			return RewardablesData.GivableItem.Type.WheelOfSmekSpin;
		default:
			#if UNITY_EDITOR
			Debug.LogError("GetUGivableItemType - Unknow typeCode["+typeCode+"]");
			#endif
			break;
		}
		return null;
	}
	
	private RewardablesData.UnlockableItem.Type? GetUnlockableItemType(string typeCode)
	{
		switch(typeCode)
		{
		case "powerUp":
			return RewardablesData.UnlockableItem.Type.PowerUP;
		case "characterBoovMove":
			return RewardablesData.UnlockableItem.Type.CharacterBoovMove;
		case "booster":
			return RewardablesData.UnlockableItem.Type.Booster;
		case "character":
			return RewardablesData.UnlockableItem.Type.Character;
		case "wheel":
			return RewardablesData.UnlockableItem.Type.WheelOfSmek;
		case "coins":
			return RewardablesData.UnlockableItem.Type.Coins;
		case "mysteryBox":
			return RewardablesData.UnlockableItem.Type.MysteryBox;
		default:
			#if UNITY_EDITOR
			Debug.LogError("GetUnlockableItemType - Unknow typeCode["+typeCode+"]");
			#endif
			break;
		}
		return null;
	}
}
