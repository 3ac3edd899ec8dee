using UnityEngine;
using System.Collections.Generic;

public class CoinStoreIn3x2Grid : CoinStore
{
	private const int kHorizontalOffset = 70;


	#region Overrides
	/// <summary>
	/// Quantity shown as a bare number with a plus sign, e.g. 500 becomes "+500".
	/// </summary>
	protected override string GetFormattedQuantity(int quantity)
	{
		return "+" + quantity;
	}

	/// <summary>
	/// Assumes six slots, indices 0 to 2 in the first row and 3 to 5 in the second, first and last
	/// at opposite rows.
	/// </summary>
	protected override void UpdateLayout(int validItemCount)
	{
		// We only have two columns, so this interpolation will be defining the middle y coordinates.
		float middleYCoordinate = Mathf.Lerp(_originalItemPositions[_originalItemPositions.Count - 1].y, _originalItemPositions[0].y, 0.5f);

		Vector3 originalPos;

		List<StoreItemUI> validItems = new List<StoreItemUI>();

		// Hide invalid items.
		for (int validIndex = 0; validIndex < StoreItemUIs.Count; validIndex++)
		{
			StoreItemUI storeItem = StoreItemUIs[validIndex];

			if (storeItem.IsValid)
			{
				// Valid items first fill the leading original positions in order.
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

		// Six items keep the packed positions; each case below works from the original slot
		// positions, not the packed ones.
		switch (validItems.Count)
		{
			case 5:
				// Only the x coordinate has to change. The first item goes on the right x of the second item, and the last one goes on the left x of the third item
				originalPos = _originalItemPositions[3];

				// Five items: the first row stays full and the two bottom items are pulled inward
				// by kHorizontalOffset from the outer slots.
				validItems[3].gameObject.transform.localPosition = new Vector3(
					originalPos.x + kHorizontalOffset,
					originalPos.y,
					originalPos.z);

				originalPos = _originalItemPositions[5];

				validItems[4].gameObject.transform.localPosition = new Vector3(
					originalPos.x - kHorizontalOffset,
					originalPos.y,
					originalPos.z);
				break;

			case 4:
				// Only the x coordinates has to change. First and last items are placed on the right x of item 0 and 3.
				// First and last items are placed on the left x of item 2 and 5
				originalPos = _originalItemPositions[0];

				// Four items: two per row, each pulled inward from the outer slots by
				// kHorizontalOffset.
				validItems[0].gameObject.transform.localPosition = new Vector3(
					originalPos.x + kHorizontalOffset,
					originalPos.y,
					originalPos.z);

				originalPos = _originalItemPositions[2];

				validItems[1].gameObject.transform.localPosition = new Vector3(
					originalPos.x - kHorizontalOffset,
					originalPos.y,
					originalPos.z);

				originalPos = _originalItemPositions[3];

				validItems[2].gameObject.transform.localPosition = new Vector3(
					originalPos.x + kHorizontalOffset,
					originalPos.y,
					originalPos.z);

				originalPos = _originalItemPositions[5];

				validItems[3].gameObject.transform.localPosition = new Vector3(
					originalPos.x - kHorizontalOffset,
					originalPos.y,
					originalPos.z);
				break;

			case 3:
				// take the x coordinates of the first and last ones, and put the last item vertically at this middle on y.
				originalPos = _originalItemPositions[0];

				// Three items form one row on the vertical centre, keeping the first row's x
				// positions.
				validItems[0].gameObject.transform.localPosition = new Vector3(
					originalPos.x,
					middleYCoordinate,
					originalPos.z);

				originalPos = _originalItemPositions[1];

				validItems[1].gameObject.transform.localPosition = new Vector3(
					originalPos.x,
					middleYCoordinate,
					originalPos.z);

				originalPos = _originalItemPositions[2];

				validItems[2].gameObject.transform.localPosition = new Vector3(
					originalPos.x,
					middleYCoordinate,
					originalPos.z);
				break;

			case 2:
				// The first item goes on the right x of the first item, the second one on the left x of the third item,
				// both on the middle between rows' coordinates.
				originalPos = _originalItemPositions[0];

				// Two items sit on the vertical centre, pulled inward from the outer columns.
				validItems[0].gameObject.transform.localPosition = new Vector3(
					originalPos.x + kHorizontalOffset,
					middleYCoordinate,
					originalPos.z);

				originalPos = _originalItemPositions[2];

				validItems[1].gameObject.transform.localPosition = new Vector3(
					originalPos.x - kHorizontalOffset,
					middleYCoordinate,
					originalPos.z);
				break;

			case 1:
				// We keep the x coordinate, and take the middle between rows' coordinates.
				originalPos = _originalItemPositions[1];

				// One item takes the middle column on the vertical centre.
				validItems[0].gameObject.transform.localPosition = new Vector3(
					originalPos.x,
					middleYCoordinate,
					originalPos.z);
				break;
		}
	}
	#endregion
}
