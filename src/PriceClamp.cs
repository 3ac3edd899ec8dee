/*
 * Modifier that limits the price to the range min to max; the default bounds leave every int
 * unchanged.
 */
using UnityEngine;

public class PriceClamp : PriceModifier {
	private int _min;
	private int _max;

	public PriceClamp(int min = int.MinValue, int max = int.MaxValue) {
		_min = min;
		_max = max;
	}

	public override int Apply(int price) {
		return Mathf.Clamp(price, _min, _max);
	}
}
