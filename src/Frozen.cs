/*
 * Frozen is a damageable ice block placed over a tile. Every frame its body and its remaining HP
 * bar sprites pulse in alpha. Each hit plays a crack effect at the bar for the HP just lost,
 * refreshes the sprites and raises OnBreak. On destruction it plays effects, raises OnBroken,
 * recycles itself and registers an obstacle match. FreezingSource listens to both events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(Damageable))]
public class Frozen : LevelObject
{

    /// <summary>
    /// Starting with empty delegates lets OnBreak and OnBroken be raised without a null check.
    /// </summary>
    public event Action<Frozen> OnBreak = delegate {};
    public event Action<Frozen> OnBroken = delegate {};
	
	public tk2dSprite UpperBodySprite = new tk2dSprite();
	public List<tk2dSprite> HPBarSprites = new List<tk2dSprite>();
	
	public float GlowSpeed = 4f;
	public float GlowIntensity = 0.12f;
	
	public Color AliveColor = Color.white;
	public Color DamagedColor = Color.white;
	
    protected override void Awake()
    {
		base.Awake();
		
		// Forces depth to 200 whatever z the block was placed at.
		_cachedTransform.position = new Vector3(_cachedTransform.position.x, _cachedTransform.position.y, 200f);

        CachedDamageable.OnDamaged += OnDamaged;
        CachedDamageable.OnDestruction += OnDestruction;
    }

    protected void Start()
    {
		UpdateSprite();
    }

    protected void Update()
    {
		// Maps the sine from [-1,1] to [0,1]; with GlowIntensity 0.12, alpha swings between 0.88
		// and 1.
		var glowAmount = (Mathf.Sin(Time.time * GlowSpeed) + 1f) / 2f;
		var alpha = 1f - glowAmount * GlowIntensity;
		
		UpperBodySprite.color = new Color(UpperBodySprite.color.r, UpperBodySprite.color.g, UpperBodySprite.color.b, alpha);
		
		// Only bars for remaining HP pulse; the count is capped by both the sprite list and the
		// current HP.
		for (var i = 0 ; i < HPBarSprites.Count && i < CachedDamageable.HP ; ++i) 
		{
			HPBarSprites[i].color = new Color(HPBarSprites[i].color.r, HPBarSprites[i].color.g, HPBarSprites[i].color.b, alpha);
		}
    }
	
    protected void OnDamaged(Damageable.DamageContext context, int oldHP, int newHP)
    {
        // HPBarSprites[oldHP - 1] is the bar for the HP just lost (oldHP 3 to newHP 2 uses index
        // 2); the guard keeps the index in range and skips the killing hit, which OnDestruction
        // handles.
        if (newHP > 0 && oldHP <= HPBarSprites.Count)
		{
			var crackEffect = FXHelper.Instance.GetOrCreateEffect("FrozenHit", false);
	        FXHelper.Instance.PlayInstantEffect(crackEffect, HPBarSprites[oldHP - 1].transform.position, crackEffect.CachedTransform.rotation, null);
		}
		
		UpdateSprite();
		OnBreak(this);
    }

    protected void OnDestruction(Damageable.DamageContext context)
    {
        var fxBreak = FXHelper.Instance.GetOrCreateEffect("FrozenDeath", false);
        FXHelper.Instance.PlayInstantEffect(fxBreak, _cachedTransform.position - new Vector3(0f, 0f, 10f), fxBreak.CachedTransform.rotation, null);
		
		AudioController.Play("sfx_impact_break");
		
		// OnBroken is raised before recycling so listeners can unsubscribe and drop this block
		// first.
		OnBroken(this);
		
        LevelManager.Instance.RecycleObject(this);
        LevelManager.Instance.RegisterObstacleMatch(GetType().ToString());
    }
	
	protected void UpdateSprite()
	{
		// Above 1 HP the alive look is used; at 1 HP or less the damaged look replaces it.
		var bodyColor = (CachedDamageable.HP > 1) ? AliveColor : DamagedColor;
		UpperBodySprite.SetSprite((CachedDamageable.HP > 1) ? "Baby_Gorg_light_lines_green" : "Baby_Gorg_light_lines_yellow");
		UpperBodySprite.color = new Color(bodyColor.r, bodyColor.g, bodyColor.b, UpperBodySprite.color.a);
		
		for (var i = 0 ; i < HPBarSprites.Count ; ++i)
		{
			HPBarSprites[i].SetSprite((CachedDamageable.HP > 1) ? "Baby_Gorg_light_green" : "Baby_Gorg_light_red");
			// Bar i stays visible while HP > i, so at 2 HP bars 0 and 1 show.
			HPBarSprites[i].gameObject.SetActive(CachedDamageable.HP > i);
		}
	}

}
