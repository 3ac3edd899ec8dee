/*
 * Coin store that packs filled slots into the first saved positions of a column and shifts them so
 * the group stays centred.
 */
using UnityEngine;

public class CoinStoreInList : CoinStore
{
	#region Overrides
	protected override void UpdateLayout(int validItemCount)
	{
		float difference = _originalItemPositions[_originalItemPositions.Count - 1].y - _originalItemPositions[0].y;
		// E.g. four saved y values from 0 to -300 with two filled: half spacing -50, gap -100, so
		// the items sit at -100 and -200.
		float gap = (_originalItemPositions.Count - validItemCount) * (difference / (_originalItemPositions.Count - 1) / 2);

		// Hide invalid items.
		int validIndex = 0;
		for (int i = 0; i < StoreItemUIs.Count; i++)
		{
			if (!StoreItemUIs[i].IsValid)
			{
				StoreItemUIs[i].gameObject.SetActive(false);
			}
			else
			{
				Vector3 originalPos = _originalItemPositions[validIndex];
				StoreItemUIs[i].gameObject.transform.localPosition = new Vector3(
					originalPos.x,
					originalPos.y + gap,
					originalPos.z);

				StoreItemUIs[i].gameObject.SetActive(true);
				++validIndex;
			}
		}
	}
	#endregion
}
