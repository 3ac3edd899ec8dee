/*
 * Switches a star between full and empty sprites, using this object's own sprite when Icon is
 * unset.
 */
using UnityEngine;

/// <summary>
/// This class manages the star somewhere on the map.
/// </summary>
public class StarUI : MonoBehaviour
{
	private const string kEnabledSpriteName		= "StarSmall_Full";
	private const string kDisabledSpriteName	= "StarSmall_Empty";

	public tk2dSprite Icon;
	public tk2dSprite Stroke;

	void Awake()
	{
		if(!Icon)
		{
			Icon = gameObject.GetComponent<tk2dSprite>();
		}
	}
	
	public bool StarEnabled
	{
		set
		{
			int newSpriteId = Icon.GetSpriteIdByName(value ? kEnabledSpriteName : kDisabledSpriteName);
			// Swapping only when the id differs avoids resetting the sprite when the same state is
			// set again.
			if(Icon.spriteId != newSpriteId)
			{
				Icon.SetSprite(newSpriteId);
			}
		}
	}
}
