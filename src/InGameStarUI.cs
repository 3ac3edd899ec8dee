/*
 * Clips a star icon and its missing stroke to a fill ratio. When the ratio first reaches exactly
 * 1, it pulses, plays an effect and switches to the full sprite; dropping below 1 switches back.
 */
using UnityEngine;

public class InGameStarUI : MonoBehaviour {
	public tk2dClippedSprite Icon;
	public tk2dClippedSprite MissingStroke;
	public PulseAnimator PulseAnimator;
	public string FilledStarVFXName;

	/// <summary>
	/// Starts at float.MinValue so the first SetRatio call never returns early.
	/// </summary>
	private float _ratio = float.MinValue;

	public void SetRatio(float newRatio) {
		if(_ratio == newRatio) {
			return;
		}

		Icon.clipTopRight = new Vector2(1, newRatio);
		MissingStroke.clipBottomLeft = new Vector2(0, newRatio);
		
		if(_ratio < 1 && newRatio == 1) {
			this.PulseAnimator.Pulse();

                Transform tr = this.transform;

                FXHelper.Instance.PlayInstantEffect(
                    FilledStarVFXName,
                    new Vector3(tr.position.x, tr.position.y, tr.position.z - 10f),
                    Quaternion.identity);

			Icon.SetSprite("StarSmall_Full");
		}
		else if(_ratio >= 1 && newRatio < 1) {
			Icon.SetSprite("StarSmall_Fill");
		}
		
		_ratio = newRatio;
	}
}
