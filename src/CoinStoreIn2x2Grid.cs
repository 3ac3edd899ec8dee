using UnityEngine;
using System.Collections.Generic;

public class CoinStoreIn2x2Grid : CoinStore
{
	private const int kHorizontalOffset = 70;


	#region Overrides
	/// <summary>
	/// Assumes four slots ordered so that the first and last are diagonal corners of the grid.
	/// </summary>
	protected override void UpdateLayout(int validItemCount)
	{
		// We only have two columns and two rows, so these interpolations will be defining the middle x and y coordinates.
		float middleXCoordinate = Mathf.Lerp(_originalItemPositions[_originalItemPositions.Count - 1].x, _originalItemPositions[0].x, 0.5f);
		float middleYCoordinate = Mathf.Lerp(_originalItemPositions[_originalItemPositions.Count - 1].y, _originalItemPositions[0].y, 0.5f);
		Vector3 originalPos;

		List<StoreItemUI> validItems = new List<StoreItemUI>();

		// Hide invalid items.
		for (int validIndex = 0; validIndex < StoreItemUIs.Count; validIndex++)
		{
			StoreItemUI storeItem = StoreItemUIs[validIndex];

			if (storeItem.IsValid)
			{
				// Valid items are packed into the first original positions in order, so gaps from
				// invalid slots close up.
				originalPos = _originalItemPositions[validItems.Count];

				storeItem.gameObject.transform.localPosition = new Vector3(
					originalPos.x,
					originalPos.y,
					originalPos.z);

				storeItem.gameObject.SetActive(true);
				validItems.Add(storeItem);
			}
			else
			{
				storeItem.gameObject.SetActive(false);
			}
		}

		// Four items keep the packed positions; the cases below only recentre shorter rows.
		switch (validItems.Count)
		{
			case 3:
				// take the x coordinates of the first and last ones, and put the last item vertically at this middle on x.
				originalPos = validItems[2].gameObject.transform.localPosition;

				// With three items the lone bottom item is centred horizontally.
				validItems[2].gameObject.transform.localPosition = new Vector3(
					middleXCoordinate,
					originalPos.y,
					originalPos.z);
				break;

			case 2:
				// Only the y coordinates have to change. The first item goes on the first one, and the last one goes on the third row
				originalPos = validItems[0].gameObject.transform.localPosition;

				// Two items both sit on the vertical centre, keeping their columns.
				validItems[0].gameObject.transform.localPosition = new Vector3(
					originalPos.x,
					middleYCoordinate,
					originalPos.z);

				originalPos = validItems[1].gameObject.transform.localPosition;

				validItems[1].gameObject.transform.localPosition = new Vector3(
					originalPos.x,
					middleYCoordinate,
					originalPos.z);
				break;

			case 1:
				// We take the middle between columns' and rows' coordinates.
				originalPos = validItems[0].gameObject.transform.localPosition;

				// A single item goes to the grid's centre.
				validItems[0].gameObject.transform.localPosition = new Vector3(
					middleXCoordinate,
					middleYCoordinate,
					originalPos.z);
				break;
		}
	}
	#endregion
}
