/*
 * Asset holding one serialisable amount-and-price pair for lives.
 */
using UnityEngine;

public class VirtualCurrencyPriceTable: ScriptableObject
{
	[System.Serializable]
	public class PriceTableItem
	{
		public int Amount;
        public int Price;
	}

	public PriceTableItem Life;
}
