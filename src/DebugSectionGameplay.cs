/*
 * Debug menu section for in-level cheats, all routed through LevelManager.Instance. Update copies
 * the level's shake detection threshold into ShakeThreshold every frame so the slider shows the
 * live value. OnValueChanged writes an edited value back and runs the actions. Every case does
 * nothing while no LevelManager exists, as outside a level.
 */
using System;
using System.Reflection;
using UnityEngine;

public class DebugSectionGameplay : DebugSection
{
    [DebugAction]
    public Action CompleteLevel;
        
    [DebugAction]
    public Action NoCooldownPowerup;
    
    [DebugAction]
    public Action Reshuffle;
	
	[DebugAction]
	public Action ShakeBoovs;
	
	/// <summary>
	/// The slider is limited to 0 to 10; LevelManager accepts whatever value is written back here.
	/// </summary>
	[DebugFloat(0.0f, 10.0f)]
	public float ShakeThreshold;
	
	/// <summary>
	/// Because this overwrites ShakeThreshold every frame, a slider edit only survives by reaching
	/// LevelManager through OnValueChanged when the change is reported.
	/// </summary>
	public void Update()
	{
		if(LevelManager.Instance != null)
		{
			ShakeThreshold = LevelManager.Instance.ShakeDetectionThreshold;
		}
		
	}
    
    public override void OnValueChanged(FieldInfo fieldInfo)
    {
        // This guard makes every action a no-op outside a level.
        if (LevelManager.Instance == null)
        {
            return;
        }
            
        switch (fieldInfo.Name)
        {
            case "CompleteLevel":
                
                if(LevelManager.Instance != null)
                {
                    // The generated debug menu is hidden before the win is forced.
                    DebugMenu.Instance.GeneratedMenu.gameObject.SetActive(false);
				
                    LevelManager.Instance.ForceWin();
                }
                break;
            	
            case "NoCooldownPowerup":
                
                if(LevelManager.Instance != null)
                {
                    // Each of the three power-up UI objects must carry a PowerUp component; the
                    // cooldown of each is set to 1 second.
                    LevelManager.Instance.PowerUpOneUI.GetComponent<PowerUp>().CoolDownInSeconds = 1;
                    LevelManager.Instance.PowerUpTwoUI.GetComponent<PowerUp>().CoolDownInSeconds = 1;
                    LevelManager.Instance.PowerUpThreeUI.GetComponent<PowerUp>().CoolDownInSeconds = 1;
                }
                break;
            
            case "Reshuffle":
                
                if(LevelManager.Instance != null)
                {
                    LevelManager.Instance.RequestReshuffle();
                }
                break;
			
			case "ShakeBoovs":
				if(LevelManager.Instance != null)
				{
					LevelManager.Instance.ShakeBoovs();
				}
				break;
			
			case "ShakeThreshold":
				if( LevelManager.Instance != null )
				{
					LevelManager.Instance.ShakeDetectionThreshold = ShakeThreshold;
				}
				break;
        }
    }    
}
