using UnityEngine;

/// <summary>
/// First HUD power-up: once activated, the tapped bubble becomes a rainbow, which matches any
/// colour.
/// </summary>
public class Rainbowfy : PowerUp {

	protected override void Update() {
		base.Update();

		if (this._currentState == PowerUp.PowerUpStates.Activated) {
			if (LevelManager.Instance.CurrentState != LevelManager.GameLogicStates.Ended) {
				if (Input.GetMouseButtonDown(0)) {
					Vector3 mouseWorldPos = LevelManager.Instance.GameCamera.ScreenToWorldPoint(Input.mousePosition);
					RaycastHit2D hit = Physics2D.Raycast(mouseWorldPos, Vector2.zero);
					Boov boov = hit.collider != null ? hit.collider.GetComponent<Boov>() : null;

					// Rainbows and obstacles are left as they are, and the power-up stays active.
					if (boov != null && !boov.IsRainbow() && !boov.IsObstacle()) {
						boov.SetOriginalColor(Boov.Colors.Rainbow);
						OnPowerUpUsed();
					}
				}
			} else {
				SetState(PowerUpStates.Available);
			}
		}
	}

}
