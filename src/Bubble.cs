/*
 * Pins the bubble at z 200 and plays an impact sound on every HP change. When its Damageable is
 * destroyed, it plays a pop effect, recycles itself and registers an obstacle match under its type
 * name.
 */
using UnityEngine;

[RequireComponent(typeof(Damageable))]
public class Bubble : LevelObject
{
	protected override void Awake()
	{
		base.Awake();
		_cachedTransform.position = new Vector3(_cachedTransform.position.x, _cachedTransform.position.y, 200f);
		CachedDamageable.OnDamaged += OnDamaged;
		CachedDamageable.OnDestruction += OnDestruction;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		CachedDamageable.OnDamaged -= OnDamaged;
	}

	protected void OnDamaged(Damageable.DamageContext context, int oldHP, int newHP)
	{
		AudioController.Play("sfx_impact_bubble");
	}

	protected void OnDestruction(Damageable.DamageContext context)
	{
		FXHelper.Effect orCreateEffect = FXHelper.Instance.GetOrCreateEffect("BubblePop", false);
		// The pop sits 10 units nearer in z and keeps the effect's own rotation.
		FXHelper.Instance.PlayInstantEffect(orCreateEffect, _cachedTransform.position - new Vector3(0f, 0f, 10f), orCreateEffect.CachedTransform.rotation, null);
		LevelManager.Instance.RecycleObject(this);
		LevelManager.Instance.RegisterObstacleMatch(GetType().ToString());
	}
}
