using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Third HUD power-up: once activated, the next match the player draws pulls in every other bubble
/// of its colour on screen and clears them with it.
/// </summary>
public class MagneticPowerup : PowerUp {

	public float PullSpeed = 10f;

	private void Start() {
		LevelManager.Instance.OnMovePlaying += OnMovePlaying;
	}

	private void OnDestroy() {
		if (LevelManager.Instance != null) {
			LevelManager.Instance.OnMovePlaying -= OnMovePlaying;
		}
	}

	protected override void Update() {
		base.Update();

		if (this._currentState == PowerUp.PowerUpStates.Activated && LevelManager.Instance.CurrentState == LevelManager.GameLogicStates.Ended) {
			SetState(PowerUpStates.Available);
		}
	}

	/// <summary>
	/// Runs as the match starts cascading; a chain made only of rainbows has no colour to attract.
	/// </summary>
	private void OnMovePlaying() {
		List<Boov> selected = LevelManager.Instance.SelectedBoovs;
		if (this._currentState != PowerUp.PowerUpStates.Activated || selected.Count == 0 || selected[0].IsRainbow()) {
			return;
		}

		Vector3 target = selected[selected.Count - 1].CachedTransform.position;
		List<Boov> attracted = LevelManager.Instance.GetBoovListForColor(selected[0].Color);
		attracted.RemoveAll(b => selected.Contains(b) || !LevelManager.Instance.IsOnScreen(b));

		for (int i = 0; i < attracted.Count; i++) {
			Boov boov = attracted[i];
			if (boov.CachedRigidBody != null && !boov.CachedRigidBody.isKinematic) {
				boov.CachedRigidBody.velocity = ((Vector2)(target - boov.CachedTransform.position)).normalized * PullSpeed;
			}
			boov.SetHighlight(true);
			// Same stagger as the power bubbles: the pulled bubbles pop one after another over 0.6 s.
			boov.CachedDamageable.DelayedDamage(Damageable.DamageContext.Initial(Damageable.DamageTypes.PowerUps, this), Mathf.Lerp(0, 0.6f, (float)i / attracted.Count), 1);
		}

		OnPowerUpUsed();
	}

}
