/*
 * Modifier that makes any price zero, whatever its input or earlier modifiers.
 */
using UnityEngine;

public class PriceNullify : PriceModifier {
	public override int Apply(int price) {
		return 0;
	}
}
