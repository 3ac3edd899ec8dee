/*
 * Lists the possible mystery box contents and builds an id lookup over them in OnEnable. AddItem
 * keeps the lookup and the list in step.
 */
using UnityEngine;
using System.Collections.Generic;

public class MysteryBoxData : DataPage
{
	public List<MysteryBoxItem> MysteryBoxPossibleContent;
	
	public float SpawnRate = 0.1f;
	public string BoxSpriteName = "Gift02";
	
	private Dictionary<string, MysteryBoxItem> _idToContentMap;
	
	protected override void OnEnable ()
	{
		base.OnEnable();

		_idToContentMap = new Dictionary<string, MysteryBoxItem>();
		
		// Entries with an empty LinkedGivableId are left out of the lookup, and for duplicate ids
		// the later entry wins.
		for(int i = 0; i < MysteryBoxPossibleContent.Count; i++)
		{
			MysteryBoxItem item = MysteryBoxPossibleContent[i];

			if(string.IsNullOrEmpty(item.LinkedGivableId) == false)
			{
				_idToContentMap[item.LinkedGivableId] = item;
			}
		}
	}
	
	/// <summary>
	/// Returns null for an id that is not in the lookup.
	/// </summary>
	public MysteryBoxItem GetItemById(string id)
	{
		MysteryBoxItem item = null;
		
		_idToContentMap.TryGetValue(id, out item);
		
		return item;
	}
	
	public void AddItem(MysteryBoxItem Item)
	{
		// Dictionary.Add throws on an id that is already present, and this happens before the list
		// is touched.
		_idToContentMap.Add(Item.LinkedGivableId, Item);
		MysteryBoxPossibleContent.Add(Item);
	}
	
	[System.Serializable]
	public class MysteryBoxItem
	{
		public string LinkedGivableId;
		public int Weight = 1;
	}
}
