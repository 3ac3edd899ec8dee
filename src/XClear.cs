/*
 * A power-up that works while it is Activated and the level has not ended. A press of mouse button
 * 0 on a Boov plays two line effects at that Boov and damages the on-screen damageable level
 * objects along both diagonals through it, then registers one use. If the level ends while the
 * power-up is Activated, it returns to Available.
 */
using UnityEngine;

public class XClear : PowerUp {

	public Camera GameCamera;

	protected override void Update() {
		base.Update();

		// Raycast for XClear
		if (this._currentState == PowerUp.PowerUpStates.Activated) {
			if (LevelManager.Instance.CurrentState != LevelManager.GameLogicStates.Ended) {
				if (Input.GetMouseButtonDown(0)) {
					Vector3 mousePos = Input.mousePosition;
					Vector3 mouseWorldPos = GameCamera.ScreenToWorldPoint(mousePos);
					// A zero direction makes this a point query at the clicked world position.
					RaycastHit2D hit = Physics2D.Raycast(mouseWorldPos, Vector2.zero);
					GameObject objectHit = null;
					if (hit.collider != null) {
						objectHit = hit.collider.gameObject;
					}

					if (objectHit != null && objectHit.GetComponent<Boov>() != null) {
						if (objectHit != null) {
							FXHelper.Effect boovRainbowGroupHitEffect;
							Vector2[] boovRainbowEffectDirections = {new Vector2(1,1),new Vector2(-1,1)};
							Vector3 boovRainbowEffectPos = new Vector3(objectHit.transform.position.x, objectHit.transform.position.y, objectHit.transform.position.z - 10);

							// Runs for 45 and 135 degrees, one effect for each diagonal.
							for (int angle = 45; angle < 180; angle+=90) {
								boovRainbowGroupHitEffect = FXHelper.Instance.GetOrCreateEffect("BoovLineExplode_Rainbow");
								FXHelper.Instance.PlayInstantEffect(boovRainbowGroupHitEffect, boovRainbowEffectPos, Quaternion.Euler(0,0,angle), null);
							}

							// Raycast along both diagonals..
							foreach (Vector2 direction in boovRainbowEffectDirections) {
								// The ray starts 100 direction lengths back, so one RaycastAll
								// covers both sides of the tapped Boov. That Boov lies on both
								// rays, so it is damaged once per ray.
								RaycastHit2D[] hits = Physics2D.RaycastAll((Vector2)objectHit.transform.position - direction*100, direction);

								for (int k = 0; k < hits.Length; k++) {
									LevelObject hitLO = hits[k].collider.GetComponent<LevelObject>();
									if (hitLO != null && hitLO.CachedDamageable != null && LevelManager.Instance.IsOnScreen(hitLO)) {
										Boov boov = hitLO as Boov;
										if (boov != null) {
											// Rainbow Boovs are skipped entirely, so they are
											// neither highlighted nor damaged.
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

							OnPowerUpUsed(); // This registers usage
						}
					}
				}
			} else {
				// Turn if off
				SetState(PowerUpStates.Available);
			}
		}
	}

}
