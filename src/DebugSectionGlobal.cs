/*
 * Debug menu section for app-wide settings: logging, profile management, unlock cheats, parallax,
 * first-boot flags, notifications and Game Center. Update rewrites CurrentProfileLabel every frame
 * from the current profile id. OnValueChanged dispatches on the reflected field name and pushes
 * each toggle or action into HomePlayerProfile, AppPersistentData or the relevant manager
 * singleton. The level and character unlock toggles are also reapplied through
 * OnGameSessionStarted whenever a session starts, so they stay in force beyond the moment of
 * toggling. Destructive actions are routed through a confirmation popup after the debug menu is
 * hidden.
 */
using System;
using System.Reflection;
using UnityEngine;

public class DebugSectionGlobal : DebugSection
{
    [DebugString]
    public string CurrentProfileLabel;

    // Logging
    [DebugBool]
    public bool DebugLog = true;

    [DebugAction]
    public Action SaveToMirror;

    [DebugAction] 
    public Action ClearCurrentProfile;

    [DebugAction]
    public Action DisableDebugMenu;

    
    // Gameplay
    [DebugBool]
    public bool UnlockLevels;

    [DebugBool]
    public bool UnlockCharacters;

    [DebugBool]
    public bool UnlockCharacterMoves;

    [DebugBool]
    public bool NoCooldownCharacterMoves;

    [DebugAction] 
    public Action UnlockAllPowerups;

    [DebugAction] 
    public Action UnlockAllBoosters;
    
    // Parallax
    [DebugBool]
    public bool UseAccelerometerParallax;
    
	// FIRST BOOT FLOW
	[DebugAction]
	public Action SetFirstBootFlow;
	
    [DebugBool]
    public bool UseQuadelioSplash;

    [DebugAction]
    public Action GenerateLocalNotification;

    [DebugAction]
    public Action ResetGameCenter;

	// Supersonic Ads
	[DebugAction]
	public Action ShowSupersonicVideo;
	
    /// <summary>
    /// GameFlowManager.Instance must already exist when Start runs, or the subscription throws.
    /// </summary>
    private void Start()
    {
        GameFlowManager.Instance.OnGameSessionStarted += OnGameSessionStarted;
    }

    /// <summary>
    /// Pushes both unlock toggles into the profile each time a session starts, not only when they
    /// are changed in the menu.
    /// </summary>
    private void OnGameSessionStarted()
    {
        HomePlayerProfile.Progression.DebugAllLevelsUnlocked = this.UnlockLevels;
        HomePlayerProfile.Characters.DebugCharactersUnlocked = this.UnlockCharacters;
    }

    /// <summary>
    /// Needs HomePlayerProfile.Instance and its CurrentProfile to be set every frame this section
    /// is active.
    /// </summary>
    private void Update()
    {
        // Profile label
        this.CurrentProfileLabel = "Current Profile : " + HomePlayerProfile.Instance.CurrentProfile.Id;
    }
    
    public override void OnValueChanged(FieldInfo fieldInfo)
    {
        switch (fieldInfo.Name)
        {
            // Logging
            case "DebugLog":
                // The logger is switched by enabling or disabling its component; without a logger
                // instance the toggle only changes this field.
                if (FileLogger.Instance != null)
                {
                    FileLogger.Instance.enabled = this.DebugLog;
                }
                break;

            case "SaveToMirror":
                HomePlayerProfile.Instance.SaveAllOnline(false);
                break;

            case "ClearCurrentProfile":

                // The profile is cleared and the game returned to the main menu only inside the
                // confirm callback; null is passed as the second callback.
                DebugMenu.Instance.GeneratedMenu.gameObject.SetActive(false);
                
                ViewManager.Instance.ShowGenericPopup("Confirmation!",
                                                      "Are you sure you want to clear the current player profile?",
                                                      () =>
                                                      {
                                                          HomePlayerProfile.Instance.ClearAll();
                                                          GameFlowManager.Instance.ResetToMainMenu();
                                                      },
                                                      null);
                break;

            case "DisableDebugMenu":
                DebugMenu.Instance.GeneratedMenu.gameObject.SetActive(false);
                // Confirming deactivates the whole DebugMenu object, not just the generated menu,
                // as the popup text warns.
                ViewManager.Instance.ShowGenericPopup("Confirmation!", "Are you sure you want to disable the debug menu? You will not be able to turn it back on unless you restart the app.", () => DebugMenu.Instance.gameObject.SetActive(false), null);                
                break;

            // Game
            case "UnlockLevels":
                // The map screen is refreshed only when it exists, so the change shows without
                // leaving the map.
                HomePlayerProfile.Progression.DebugAllLevelsUnlocked = this.UnlockLevels;

                // Refresh world selection
                if (MapScreen.Instance != null)
                {
                    MapScreen.Instance.UpdateAllMapElementProgress();
                }
                break;

            case "UnlockCharacters":
                HomePlayerProfile.Characters.DebugCharactersUnlocked = this.UnlockCharacters;
                break;
                
            case "UnlockCharacterMoves":
                break;
                
            case "NoCooldownCharacterMoves":
                break;

            case "UnlockAllPowerups":
                // Unlocks five power-ups by name; each string must match the name the profile
                // uses.
                HomePlayerProfile.Powerup.SetPowerUpUnlocked("XClear", true);
                HomePlayerProfile.Powerup.SetPowerUpUnlocked("Rainbowfy", true);
                HomePlayerProfile.Powerup.SetPowerUpUnlocked("Kaboom", true);
                HomePlayerProfile.Powerup.SetPowerUpUnlocked("MagneticPowerup", true);
                HomePlayerProfile.Powerup.SetPowerUpUnlocked("CrossClear", true);
                break;
                
            case "UnlockAllBoosters":
                // Unlocks the booster menu itself, then four named boosters.
                HomePlayerProfile.Boosters.SetBoosterMenuUnlocked(true);
                HomePlayerProfile.Boosters.SetBoosterUnlocked("ExtraMovesBooster", true);
                HomePlayerProfile.Boosters.SetBoosterUnlocked("ExtraTimeBooster", true);
                HomePlayerProfile.Boosters.SetBoosterUnlocked("SpawnRainbowsBooster", true);
                HomePlayerProfile.Boosters.SetBoosterUnlocked("BoovPowerBooster", true);
                break;
                
            // Parallax
            case "UseAccelerometerParallax":
                // Written to a static field on MapScreen, so it applies whether or not a map
                // screen instance exists.
                MapScreen.UseAccelerometerParallax = this.UseAccelerometerParallax;
                break;

            case "ResetGameCenter":
                GamePlatformServicesManager.Instance.ResetGameCenter();
                break;

            // FIRST BOOT FLOW
            case "UseQuadelioSplash":
                // Marks the splash choice as known and stores the toggle value as that choice.
                AppPersistentData.General.KnowQuadelioSplash = true;
                AppPersistentData.General.IsQuadelioSplash = this.UseQuadelioSplash;
                break;
						
			case "SetFirstBootFlow":
				// Clears the known-splash flag and the IAP disclaimer seen flag so the first-boot
				// state comes back.
				AppPersistentData.General.KnowQuadelioSplash = false;
				AppPersistentData.General.IAPDisclaimerHasBeenSeen = false;				
				break;

            // Notifications
            case "GenerateLocalNotification":
            	// The same hash ties the localized text to the scheduled notification.
            	string notifHash = "TestNotification";
            	NotificationLocalManager.Instance.LocalizeNotificationText(notifHash, "TestTitle", "TestBody");
            	NotificationLocalManager.Instance.UpdateNotification(notifHash, 2);
                break;
        }
    }
}
