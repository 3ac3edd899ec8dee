/*
 * Rebuilds the mystery box data from remote resources. Init registers handlers for two resource
 * classes and then runs ProcessData once. ProcessData resets MysteryBoxData to its defaults,
 * passes each resource of a mapped class to its handler, and finally marks the data dirty. Config
 * resources set the spawn rate and box sprite name. Content resources create or update one item
 * each.
 */
using System;
using System.Collections.Generic;
using Swrve;
using Swrve.ResourceManager;

using SwrveResource = Swrve.ResourceManager.SwrveResource;
using SwrveResourceMetadata = Swrve.ResourceManager.SwrveResourceMetadata;

public class MysteryBoxABTestingDataHandler : BaseABTestingDataHandler
{
	public override void Init(SwrveSDK swrveSDK) 
	{
		base.Init(swrveSDK);

		// map the classes to the handler for that class
		MapResourceClass("mystery_box_config", delegate(SwrveResource res) { ManageMysteryBoxConfigResource(res); });
		MapResourceClass("mystery_box_content", delegate(SwrveResource res) { ManageMysteryBoxContentResource(res); });

		// Processing has to come after both mappings, because resources of a class that isn't
		// mapped yet would be skipped with only a warning.
		ProcessData();
	}

	public override void OnPreDataProcess()
	{
		Database.Instance.ResetToDefaultData<MysteryBoxData>(ref Database.Instance.MysteryBoxData);
	}

	public override void OnPostDataProcess()
	{
		Database.Instance.MysteryBoxData.SetDirty();
	}

	private void ManageMysteryBoxConfigResource(SwrveResource res)
	{
		float value;
		if(res.TryGetAttribute("spawn_rate", (float)0, out value))
		{
			Database.Instance.MysteryBoxData.SpawnRate = value;
		}

		string sValue;
		if(res.TryGetAttribute("box_sprite_name", (string)null, out sValue))
		{
			Database.Instance.MysteryBoxData.BoxSpriteName = sValue;
		}
	}
	
	private void ManageMysteryBoxContentResource(SwrveResource res)
	{
		string uid = res.GetUid();
		// Resources without a uid, or whose uid lacks the prefix, are ignored.
		if(uid == null || !uid.StartsWith("content_"))
		{
			return;
		}

		// The prefix is stripped to get the item id, e.g. "content_abc" gives "abc".
		string itemId = uid.Remove(0, "content_".Length);
		MysteryBoxData.MysteryBoxItem item = Database.Instance.MysteryBoxData.GetItemById(itemId);
		// An item with this id that is already present is updated in place; only an unknown id
		// makes a new item, which is filled before it is added.
		if(item == null)
		{
			item = new MysteryBoxData.MysteryBoxItem();
			item.LinkedGivableId = itemId;
			HandleMysteryBoxItem(res, itemId, item);
			Database.Instance.MysteryBoxData.AddItem(item);
		}
		else
		{
			HandleMysteryBoxItem(res, itemId, item);
		}
	}
	
	private void HandleMysteryBoxItem(SwrveResource res, string itemId, MysteryBoxData.MysteryBoxItem item)
	{
		int iValue;
		if(res.TryGetAttribute("weight", (int)1, out iValue))
		{
			item.Weight = iValue;
		}
	}
}
