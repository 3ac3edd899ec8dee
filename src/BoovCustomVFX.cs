using UnityEngine;

/// <summary>
/// Sits on a power bubble's explosion effect. The effect's own transform is placed and reset to no
/// rotation by the bubble, so the direction turns the effect's children and the scale sizes the
/// whole effect.
/// </summary>
public class BoovCustomVFX : MonoBehaviour
{
	/// <summary>
	/// A horizontal lane turns the children a quarter turn; the other powers keep the authored
	/// direction.
	/// </summary>
	public void SetVFXDirection(Boov.Powers power)
	{
		float angle = power == Boov.Powers.HorizontalLane ? 90f : 0f;
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).localRotation = Quaternion.Euler(0f, 0f, angle);
		}
	}

	public void SetVFXScale(float scale)
	{
		transform.localScale = new Vector3(scale, scale, scale);
	}
}
