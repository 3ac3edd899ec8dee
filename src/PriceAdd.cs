/*
 * Modifier that adds a fixed offset to the price, and the offset may be negative.
 */
using UnityEngine;

public class PriceAdd : PriceModifier {
	private int _value;
	
	public PriceAdd(int value = 0) {
		_value = value;
	}
	
	public override int Apply(int price) {
		return price + _value;
	}
}
