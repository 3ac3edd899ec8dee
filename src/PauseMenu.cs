/*
 * In-level pause view that titles itself with the level number or a Slushious challenge name and
 * keeps the music and SFX toggles in step with saved settings. The level resumes whenever the menu
 * closes. Restart and quit act at once if the player has not started playing. Otherwise a
 * LevelQuitWarning popup is shown and _quitWindowsActivated is set. Until the next show, that flag
 * suppresses resuming, the HUD reset and this view's own transitions.
 */
using UnityEngine;

public class PauseMenu : View
{
    public GameObject WhiteOverlay;

    public tk2dUIToggleButton MusicToggleBtn;
    public tk2dUIToggleButton SFXToggleBtn;

    public tk2dTextMesh LevelNumber;
    public tk2dTextMesh SlushiousTitle;
	
	/// <summary>
	/// Set while a restart or quit warning is up; cleared only in OnShow.
	/// </summary>
	bool _quitWindowsActivated = false;
	
	LevelQuitWarning _warnPopup;

    void Awake()
    {
        // Every close, by any path, runs ResumeGame, which checks the warning flag.
        OnClosing += ResumeGame;
    }

	void Start()
	{
		Level level = LevelManager.Instance.Level;
		SlushiousTitle.gameObject.SetActive(level.IsSlushiousChallenge);
		LevelNumber.gameObject.SetActive(!level.IsSlushiousChallenge);

		if(level.IsSlushiousChallenge)
		{
			// Slushious levels use LevelNumber "1", "2" or "3" to pick a named title; any other
			// value gets the generic title.
			switch (level.LevelNumber)
			{
				case "1":
					SlushiousTitle.text = SellariaLocalization.Instance.GetValue("Progression_Slushious_GrapeEscape");
					break;
				case "2":
					SlushiousTitle.text = SellariaLocalization.Instance.GetValue("Progression_Slushious_TangerineTwist");
					break;
				case "3":
					SlushiousTitle.text = SellariaLocalization.Instance.GetValue("Progression_Slushious_LimeSensation");
					break;
				default:
					SlushiousTitle.text = SellariaLocalization.Instance.GetValue("Progression_Slushious_Title");
					break;
			}
		}
		else
		{
            string levelNumberColor = "^Gcf4400fffb7853ff";
            string levelPrifixColor = "^Gad2be2fff716f1ff";
            // The localized SelectChar_Level string is the format, and {0} receives the level
            // number. Each part carries its own tk2d inline style code, so the prefix and the
            // number are styled differently.
            LevelNumber.text = string.Format(levelPrifixColor + SellariaLocalization.Instance.GetValue("SelectChar_Level"), levelNumberColor + level.LevelNumber);
		}
	}

	void OnEnable()
	{
		bool on = true;

		// Toggles are reset from saved settings on every enable, so changes made in the options
		// menu show here.
		MusicToggleBtn.IsOn = AppPersistentData.Settings.MusicOn == on;
		SFXToggleBtn.IsOn = AppPersistentData.Settings.SoundOn == on;
	}

    protected override void OnShow()
    {
		// Re-enables the transitions a warning switched off and clears the warning flag for this
		// showing.
		_recoverFocusTransition.EnableAnimation(true);
		_closeTransition.EnableAnimation(true);
		_quitWindowsActivated = false;
		GameHUD.Instance.ShowTopElements(GameHUD.TopMenuState.LifeAndCurrency, false);
        base.OnShow();
        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.PauseMenuUIEvent(Analytics.PauseMenuUIEvent.Types.Enter));
    }

    public override void Close()
    {   
		// While a warning is up, the HUD top bar is left as it is rather than restored to Normal.
		if(!_quitWindowsActivated)
		{
			GameHUD.Instance.ShowTopElements(GameHUD.TopMenuState.Normal, false);
		}
		
		base.Close();

    }
    
	void ResumeGame(View view)
    {
		if(!_quitWindowsActivated)
		{
			Debug.Log("resuming...");
			LevelManager.Instance.Resume();
		}
    }
    void OnMusicToggle(tk2dUIToggleButton btn)
    {
        AppPersistentData.Settings.MusicOn = btn.IsOn;

        if (AppPersistentData.Settings.MusicOn)
            AudioController.EnableMusic(true);
        else
            AudioController.EnableMusic(false);
		
		// Plays an on or off sound matching the new state.
		if(AppPersistentData.Settings.MusicOn)SellariaAudioManager.PlayEvent("AudioObjectEvent_Music_On");
		else SellariaAudioManager.PlayEvent("AudioObjectEvent_Music_Off");
		
        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.PauseMenuUIEvent(Analytics.PauseMenuUIEvent.Types.MusicButton));
    }

    void OnSoundToggle(tk2dUIToggleButton btn)
    {
        AppPersistentData.Settings.SoundOn = btn.IsOn;

        if (AppPersistentData.Settings.SoundOn)
            AudioController.MuteSound(false);
        else
            AudioController.MuteSound(true);
		
		if(AppPersistentData.Settings.SoundOn)SellariaAudioManager.PlayEvent("AudioObjectEvent_SFX_On");
		else SellariaAudioManager.PlayEvent("AudioObjectEvent_SFX_Off");
		
        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.PauseMenuUIEvent(Analytics.PauseMenuUIEvent.Types.SoundButton));
    }

    void HowToPlayClicked()
    {
        //nothingness
    }

    void OnRestartClicked()
    {
        if (LevelManager.Instance.UserHasStartedPlaying)
        {
            _quitWindowsActivated = true;
            ShowRestartWarning();
            // Turns off this view's focus-recovery and close animations while the warning is up.
            _recoverFocusTransition.EnableAnimation(false);
            _closeTransition.EnableAnimation(false);
        }
        else
        {
			// Closing first runs ResumeGame, since the flag is still false, and then the level
			// restarts.
			Close();
            LevelManager.Instance.RestartLevel();
        }
    }
    void ShowRestartWarning()
    {
        AudioController.Play("sfx_crowd_hoo");
        _warnPopup = (LevelQuitWarning)ViewManager.Instance.ShowView("LevelQuitWarning", null);
        _warnPopup.IsRestartWarning = true;
    }

    void OnQuitClicked()
    {
        if (LevelManager.Instance.UserHasStartedPlaying)
        {
            
            _quitWindowsActivated = true;
            ShowQuitWarning();
            _recoverFocusTransition.EnableAnimation(false);
            _closeTransition.EnableAnimation(false);
        }
        else
        {
            // GoBackToMap is hooked before Close, so the level is exited from the OnClosed event;
            // it unhooks itself and so fires once. ResumeGame also runs on this close.
            OnClosed += GoBackToMap;
            LevelManager.Instance.ForceLevelEnd();
            Close();
        }
    }

    void GoBackToMap(View view)
    {
        OnClosed -= GoBackToMap;
        GameFlowManager.Instance.ExitCurrentLevel(false);
    }

    void ShowQuitWarning()
    {
        AudioController.Play("sfx_crowd_hoo");
        _warnPopup = (LevelQuitWarning)ViewManager.Instance.ShowView("LevelQuitWarning", null);
        _warnPopup.IsRestartWarning = false;
    }
    /// <summary>
    /// Regaining focus closes the menu. If the warning flag is still set at that point, this close
    /// neither resumes the level nor restores the HUD.
    /// </summary>
    protected override void OnRecoverFocus()
    {
        Close();
    }
}
