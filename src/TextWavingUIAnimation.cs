/*
 * Sets the waving scale of every text mesh under the target to the original scale times Curve at
 * the animation time.
 */
using UnityEngine;

public class TextWavingUIAnimation : BaseUIAnimation
{
	public AnimationCurve Curve = null;
	
	public override void UpdateAnimation (UIAnimator uiAnimator, float animationTime)
	{
		// Every mesh gets the same value, derived from the first mesh's captured scale.
		float newWavingScale = Curve.Evaluate(animationTime) * uiAnimator.OriginalTextWavingScale;
		
		foreach (tk2dTextMesh textMesh in uiAnimator.CachedTextMeshes)
		{
			textMesh.WavingScale = newWavingScale;
		}
	}
}
