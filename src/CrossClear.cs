using UnityEngine;

/// <summary>
/// Second HUD power-up: once activated, the tapped bubble blasts its row and its column, as XClear
/// blasts the diagonals.
/// </summary>
public class CrossClear : PowerUp {

	protected override void Update() {
		base.Update();

		if (this._currentState == PowerUp.PowerUpStates.Activated) {
			if (LevelManager.Instance.CurrentState != LevelManager.GameLogicStates.Ended) {
				if (Input.GetMouseButtonDown(0)) {
					Vector3 mouseWorldPos = LevelManager.Instance.GameCamera.ScreenToWorldPoint(Input.mousePosition);
					RaycastHit2D hit = Physics2D.Raycast(mouseWorldPos, Vector2.zero);
					Boov tapped = hit.collider != null ? hit.collider.GetComponent<Boov>() : null;

					if (tapped != null) {
						// The tapped bubble shows the cross power; a lone cross bubble does not start
						// a cascade, so LevelManager drops the tap's own selection.
						tapped.Power = Boov.Powers.CrossClear;
						Vector3 effectPos = new Vector3(tapped.CachedTransform.position.x, tapped.CachedTransform.position.y, tapped.CachedTransform.position.z - 10);
						for (int angle = 0; angle < 180; angle += 90) {
							FXHelper.Effect effect = FXHelper.Instance.GetOrCreateEffect("BoovLineExplode_Rainbow");
							FXHelper.Instance.PlayInstantEffect(effect, effectPos, Quaternion.Euler(0, 0, angle), null);
						}

						Vector2[] directions = {new Vector2(1, 0), new Vector2(0, 1)};
						foreach (Vector2 direction in directions) {
							RaycastHit2D[] hits = Physics2D.RaycastAll((Vector2)tapped.CachedTransform.position - direction * 100, direction);

							for (int k = 0; k < hits.Length; k++) {
								LevelObject hitLO = hits[k].collider.GetComponent<LevelObject>();
								if (hitLO != null && hitLO.CachedDamageable != null && LevelManager.Instance.IsOnScreen(hitLO)) {
									Boov boov = hitLO as Boov;
									if (boov != null) {
										if (boov.IsRainbow()) {
											continue;
										}

										boov.SetHighlight(true);
										boov.SetHighlightColor(Color.blue);
									}

									hitLO.CachedDamageable.Damage(Damageable.DamageContext.Initial(Damageable.DamageTypes.PowerUps, this), 1);
								}
							}
						}

						OnPowerUpUsed();
					}
				}
			} else {
				SetState(PowerUpStates.Available);
			}
		}
	}

}
