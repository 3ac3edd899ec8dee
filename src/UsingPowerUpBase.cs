/*
 * Base for power-up tutorials: sets _mustShowPowerUp and points the hand at a power-up's normal
 * HUD position.
 */
using UnityEngine;

public class UsingPowerUpBase : FTUESequenceBase {
	protected virtual void Awake() {
		_mustShowPowerUp = true;
	}

	protected void ShowPointAndClickHand(PowerUp powerup)
	{
		ShowPointAndClickHand(GameHUD.Instance.GetPowerupNormalPosition(powerup), 45);
	}
}
