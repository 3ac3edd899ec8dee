/*
 * Coin store for five or six slots, with shining coin effects that Init hides and each OnShown
 * shows only if the items panel is active.
 */
using UnityEngine;

public class CoinStore5or6Slots : CoinStore
{
	#region Unity Inspector Variables
	public GameObject[] CoinsShinningVFXs;
	#endregion


	#region Overrides
	protected override void Awake()
	{
		base.Awake();
		OnShown += OnShownDelegate;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		OnShown -= OnShownDelegate;
	}

	public override void Init(ViewManager viewManager)
	{
		base.Init(viewManager);

		CoinShiningVFXSetActive(false);
	}

	private void OnShownDelegate(View view)
	{
		CoinShiningVFXSetActive(ItemsPanel.activeSelf);
	}

	/// <summary>
	/// Six filled slots keep the scene layout. With five, slot 2 moves midway between slots 2 and
	/// 3, slots 3 and 4 take the world positions of 4 and 5, slot 4 takes slot 5's icon, and slot 5
	/// is hidden. Other counts change nothing.
	/// </summary>
	protected override void UpdateLayout(int validItemCount)
	{
		if (validItemCount == 6)
		{
			// We don't have to do nothing, it's already well positionned.
			return;
		}
		else if (validItemCount == 5)
		{
			StoreItemUIs[2].transform.position = Vector3.Lerp(StoreItemUIs[2].transform.position, StoreItemUIs[3].transform.position, 0.5f);
			StoreItemUIs[3].transform.position = StoreItemUIs[4].transform.position;
			StoreItemUIs[4].transform.position = StoreItemUIs[5].transform.position;

			// ugly, but ok.
			StoreItemUIs[4].Icon.SetSprite(StoreItemUIs[5].Icon.spriteId);
			StoreItemUIs[4].Icon.transform.localPosition = StoreItemUIs[5].Icon.transform.localPosition;

			StoreItemUIs[5].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// E.g. 500 gives "+500".
	/// </summary>
	protected override string GetFormattedQuantity(int quantity)
	{
		return "+" + quantity.ToString();
	}
	#endregion

	private void CoinShiningVFXSetActive(bool active)
	{
		for (int i = 0; i < CoinsShinningVFXs.Length; i++)
		{
			CoinsShinningVFXs[i].SetActive(active);
		}
	}
}
