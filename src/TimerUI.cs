/*
 * Holds inspector references to a timer's icon animator, text animator and label.
 */
using UnityEngine;

public class TimerUI : MonoBehaviour
{
	public UIAnimator IconAnimator;
	public UIAnimator TextAnimator;
	public tk2dTextMesh TimerText;
}
