/*
 * Modifier that scales the price and rounds up, so 15 times 0.5 gives 8.
 */
using UnityEngine;

public class PriceMultiply : PriceModifier {
	private float _multiplier;
	
	public PriceMultiply(float multiplier = 1f) {
		_multiplier = multiplier;
	}
	
	public override int Apply(int price) {
		return Mathf.CeilToInt(price * _multiplier);
	}
}
