/*
 * Moves the target vertically from its original local position by Offset times Curve at the
 * animation time, writing only when the position changes.
 */
using UnityEngine;

public class YPositionUIAnimation : BaseUIAnimation
{
	public AnimationCurve Curve = null;
	public float Offset = 0.0f;
	
	public override void UpdateAnimation (UIAnimator uiAnimator, float animationTime)
	{
		Vector3 newLocalPosition = uiAnimator.OriginalLocalPosition + new Vector3(0.0f, Curve.Evaluate(animationTime) * Offset, 0.0f);
		
		if (uiAnimator.CachedTransform.localPosition != newLocalPosition)
		{
			uiAnimator.CachedTransform.localPosition = newLocalPosition;
		}
	}
}
