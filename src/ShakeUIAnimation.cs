/*
 * Jitters the target around its original local position by a random offset within a circle whose
 * radius is ShakeIntensity times Curve at the animation time.
 */
using UnityEngine;

public class ShakeUIAnimation : BaseUIAnimation
{
	public AnimationCurve Curve = null;
	public float ShakeIntensity = 5.0f;
	
	public override void UpdateAnimation (UIAnimator uiAnimator, float animationTime)
	{
		Vector3 newLocalPosition = uiAnimator.OriginalLocalPosition + (Random.insideUnitCircle * ShakeIntensity * Curve.Evaluate(animationTime)).ToVector3();
		
		if (uiAnimator.CachedTransform.localPosition != newLocalPosition)
		{
			uiAnimator.CachedTransform.localPosition = newLocalPosition;
		}
	}
}
