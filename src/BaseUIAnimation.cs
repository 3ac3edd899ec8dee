/*
 * Base for effects a UIAnimator updates with its current animation time.
 */
using UnityEngine;

[System.Serializable]
public class BaseUIAnimation : MonoBehaviour
{
	public virtual void UpdateAnimation(UIAnimator uiAnimator, float animationTime)
	{
	}
	
	public virtual void Reset()
	{
	}
}
