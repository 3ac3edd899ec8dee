/*
 * Base for integer price transforms. The static helpers build each concrete modifier, and
 * PurchasesManager.Purchase applies a list of them in order to an item's unit price.
 */
using UnityEngine;

public abstract class PriceModifier {
	
	public abstract int Apply(int price);

	// Static Helper

	public static PriceNullify Nullify() {
		return new PriceNullify();
	}
	
	public static PriceIdentity Identity() {
		return new PriceIdentity();
	}
	
	public static PriceAdd Add(int value) {
		return new PriceAdd(value);
	}
	
	public static PriceMultiply Multiply(float multiplier) {
		return new PriceMultiply(multiplier);
	}
	
	public static PriceClamp Clamp(int min, int max) {
		return new PriceClamp(min, max);
	}
}
