/*
 * Exposes map-reveal steps and a car motor sound as public methods; each map call is skipped when
 * no MapScreen instance exists.
 */
using UnityEngine;

public class LevelIslandCarLeaving : MonoBehaviour {

	public void RevealNextLevelMapElement()
	{
		if (MapScreen.Instance != null)
		{
			MapScreen.Instance.RevealNextLevelForWorldUnlockAnimation();
		}
	}

	public void EndReveal()
	{
		if (MapScreen.Instance != null)
		{
			MapScreen.Instance.EndWorldUnlockAnimation();
		}
	}

	public void PlayMovingCarSound()
	{
		AudioController.Play("sfx_car_motor_move");
	}
}
