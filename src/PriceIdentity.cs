/*
 * Modifier that returns the price unchanged, for callers that need an entry that does nothing.
 */
using UnityEngine;

public class PriceIdentity : PriceModifier {
	public override int Apply(int price) {
		return price;
	}
}
