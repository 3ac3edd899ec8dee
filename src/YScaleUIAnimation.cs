/*
 * Scales the target's original local scale on Y by Curve at the animation time times Multiplier,
 * writing only when the scale changes.
 */
using UnityEngine;

public class YScaleUIAnimation : BaseUIAnimation
{
	public AnimationCurve Curve = null;
	public float Multiplier = 1.0f;
	
	public override void UpdateAnimation (UIAnimator uiAnimator, float animationTime)
	{
		Vector3 newLocalScale = Vector3.Scale(uiAnimator.OriginalLocalScale, new Vector3(1.0f, Curve.Evaluate(animationTime) * Multiplier, 1.0f));
		
		if (uiAnimator.CachedTransform.localScale != newLocalScale)
		{
			uiAnimator.CachedTransform.localScale = newLocalScale;
		}
	}
}
