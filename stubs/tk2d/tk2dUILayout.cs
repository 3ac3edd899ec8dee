// Stands in for 2D Toolkit's UI layouts (tk2dUILayout, tk2dUILayoutItem, tk2dUILayoutContainerSizer). They keep
// their bounds and items; nothing is moved or resized.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class tk2dUILayoutItem
{
	public tk2dBaseSprite sprite;
	public tk2dUILayout layout;
	public GameObject gameObj;
	public bool fixedSize = false;

	public static tk2dUILayoutItem FixedSizeLayoutItem()
	{
		tk2dUILayoutItem item = new tk2dUILayoutItem();
		item.fixedSize = true;
		return item;
	}
}

public class tk2dUILayout : MonoBehaviour
{
	public Vector3 bMin = new Vector3(0f, -1f, 0f);
	public Vector3 bMax = new Vector3(1f, 0f, 0f);
	public List<tk2dUILayoutItem> layoutItems = new List<tk2dUILayoutItem>();

	public Vector3 GetMinBounds()
	{
		return bMin;
	}

	public Vector3 GetMaxBounds()
	{
		return bMax;
	}

	public void SetBounds(Vector3 pMin, Vector3 pMax)
	{
		bMin = pMin;
		bMax = pMax;
	}

	public tk2dUILayoutItem AddLayout(tk2dUILayout layout, tk2dUILayoutItem item)
	{
		item.gameObj = layout.gameObject;
		item.layout = layout;
		layoutItems.Add(item);
		return item;
	}
}

public class tk2dUILayoutContainerSizer : tk2dUILayout
{
	/// <summary>
	/// Empty here; 2D Toolkit's Refresh resizes the container to fit its items.
	/// </summary>
	public void Refresh()
	{
	}
}
