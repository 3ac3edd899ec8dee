/*
 * Debug menu section for visual and monitoring toggles: FPS and memory displays, HUDs, ground,
 * shadows, character shader quality and Boov effects. Update reads the live scene state into the
 * toggles every frame, so the menu shows what is actually on screen rather than what was last
 * chosen. OnValueChanged pushes a changed toggle out to the matching object, light, material or
 * static flag. Each side checks the singletons it touches, so a toggle whose target is missing is
 * overwritten again on the next frame wherever Update reads that target.
 */
using System;
using System.Reflection;
using UnityEngine;

public class DebugSectionVisual : DebugSection
{
    // Monitoring
    [DebugBool]
    public bool ShowFPS;
    
    [DebugBool]
    public bool ShowMemUsage;

    // HUD
    [DebugBool]
    public bool ShowHUD;

    [DebugBool]
    public bool ShowCharacter;

    [DebugBool]
    public bool ShowReflectiveGround;

    [DebugBool]
    public bool ShowDynamicShadows;
    
    [DebugBool]
    public bool ShowBlobShadow;
    
    [DebugBool]
    public bool ShowHighQualityOhShader;
		
	// VFX
	[DebugBool]
	public bool ShowVFX;

	// TextVFX
	[DebugBool]
	public bool ShowTextFX;
    
    // Chartboost
    [DebugBool]
    public bool ShowChartboost;
    
    [DebugAction]
    public Action TriggerInterstitial;

    public void Update()
    {
        // Monitoring
        if (FPS.Instance != null)
        {
            // activeInHierarchy is used so an inactive parent also counts as hidden.
            this.ShowFPS = FPS.Instance.gameObject.activeInHierarchy;
        }
        
        if (MemoryUsage.Instance != null)
        {
            this.ShowMemUsage = MemoryUsage.Instance.gameObject.activeInHierarchy;
        }
        
        // HUD
        if (GameHUD.Instance != null)
        {
            this.ShowHUD = GameHUD.Instance.gameObject.activeInHierarchy;
        }
        
        if (GameHUDPersp.Instance != null)
        {
            this.ShowCharacter = GameHUDPersp.Instance.gameObject.activeInHierarchy;
        }
        
        if (GameHUDPersp.Instance != null)
        {
            // The reflective ground counts as shown when its normal ground object is active.
            this.ShowReflectiveGround = GameHUDPersp.Instance.GroundHud.GroundNormal.activeInHierarchy;
        }
        
        if (GameHUDPersp.Instance != null)
        {
            // Any shadow type other than None counts as on; turning it on sets hard shadows.
            this.ShowDynamicShadows = (GameHUDPersp.Instance.DirectionLight.shadows != LightShadows.None);
        }

        if (LevelManager.Instance != null && LevelManager.Instance.CurrentCharacter != null)
        {
            // A character without a blob shadow reads as off.
            this.ShowBlobShadow = (LevelManager.Instance.CurrentCharacter.BlobShadow != null && LevelManager.Instance.CurrentCharacter.BlobShadow.gameObject.activeSelf);
        }

        if (LevelManager.Instance != null && LevelManager.Instance.CurrentCharacter as Oh != null)
        {
            // The high-quality shader counts as on when material slot 3 of the skinned mesh is the
            // high-quality material.
            this.ShowHighQualityOhShader = ((LevelManager.Instance.CurrentCharacter as Oh).SkinnedMeshRenderer.sharedMaterials[3] == (LevelManager.Instance.CurrentCharacter as Oh).MaterialQualityHigh);
        }
		
		// The effect toggles mirror Boov static flags and are read without any instance check.
		this.ShowVFX = Boov.EffectEnabled;
		this.ShowTextFX = Boov.TextEffectEnabled;
    }
    
    public override void OnValueChanged(FieldInfo fieldInfo)
    {
        switch (fieldInfo.Name)
        {
            // Monitoring
            case "ShowFPS":
                if (FPS.Instance != null)
                {
                    FPS.Instance.gameObject.SetActive(this.ShowFPS);
                }
                break;
                    
            case "ShowMemUsage":
                if (MemoryUsage.Instance != null)
                {
                    // The parent object is toggled, which also makes the instance inactive in
                    // hierarchy for Update; StartActive keeps the choice for later.
                    MemoryUsage.Instance.transform.parent.gameObject.SetActive(this.ShowMemUsage);
                    MemoryUsage.StartActive = this.ShowMemUsage;
                }
                break;
            
            // HUD
            case "ShowHUD":
                if (GameHUD.Instance != null)
                {
                    GameHUD.Instance.gameObject.SetActive(this.ShowHUD);
                }
                break;

            case "ShowCharacter":
                if (GameHUDPersp.Instance != null)
                {
                    GameHUDPersp.Instance.gameObject.SetActive(this.ShowCharacter);
                }
                break;

            case "ShowReflectiveGround":
                // The normal and low-end grounds are always set to opposite states; nothing
                // changes unless the low-end ground is assigned.
                if (GameHUDPersp.Instance != null && GameHUDPersp.Instance.GroundHud.GroundLowEnd != null )
                {
                    GameHUDPersp.Instance.GroundHud.GroundNormal.SetActive(this.ShowReflectiveGround);
                    GameHUDPersp.Instance.GroundHud.GroundLowEnd.SetActive(!this.ShowReflectiveGround);
                }
                break;

            case "ShowDynamicShadows":
                if (GameHUDPersp.Instance != null)
                {
                    GameHUDPersp.Instance.DirectionLight.shadows = (this.ShowDynamicShadows ? LightShadows.Hard : LightShadows.None);
                }
                break;
                
            case "ShowBlobShadow":
                if (LevelManager.Instance != null)
                {
                    LevelManager.Instance.CurrentCharacter.BlobShadow.gameObject.SetActive(this.ShowBlobShadow);
                }
                break;
                
            case "ShowHighQualityOhShader":
                if (LevelManager.Instance != null && LevelManager.Instance.CurrentCharacter as Oh != null)
                {
                    Oh oh = (LevelManager.Instance.CurrentCharacter as Oh);
                    // Swaps the skin to the high- or low-quality material held by the character.
                    oh.SetSkinMaterial(this.ShowHighQualityOhShader ? oh.MaterialQualityHigh : oh.MaterialQualityLow);
                }
                break;
                
		    // VFX
		    case "ShowVFX":
			    // The effect flags are written only while GameHUDPersp exists; otherwise Update
			    // resets the toggle to the unchanged flag on the next frame.
			    if( GameHUDPersp.Instance != null )
			    {
				    Boov.EffectEnabled = this.ShowVFX;
			    }
			    break;

		case "ShowTextFX":
			if( GameHUDPersp.Instance != null )
			{
				Boov.TextEffectEnabled = this.ShowTextFX;
			}
			break;
        }
    }
}
