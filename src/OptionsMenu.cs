/*
 * Settings view. Music and sound toggles are saved in AppPersistentData, applied to
 * AudioController and shown by checkmarks, and most actions log an analytics event. Other buttons
 * open the About view, the profile switch popup, purchase restoring, CocosPayIAP views, or terms
 * and privacy pages picked by the current language.
 */
using UnityEngine;

public class OptionsMenu : View
{
    public tk2dUIItem MusicBtn;
    public tk2dUIItem SoundBtn;
    public tk2dUIItem HowToPlayBtn;
    public tk2dUIItem AboutBtn;
    public tk2dUIItem RestoreBtn;
    public GameObject MusicCheckMark;
    public GameObject SoundCheckMark;
    public GameObject HelpshiftNotificationCount;

	Transform _optTransform;
    tk2dTextMesh _helpshiftNotificationCountText;
	
	void Awake()
	{
		_optTransform = transform;
		// Zero x and y scale leaves the view invisible until something scales it up; this class
		// does not.
		_optTransform.localScale = new Vector3(0,0,1);
	}

	void OnEnable()
	{
        ServerCommandManager.Instance.OnLoginFacebook += OnLoginStatusChange;
        // Calls the handler once with the current login state, so the view starts in sync rather
        // than waiting for the next event.
        OnLoginStatusChange(ServerCommandManager.Instance.IsLoggedInFacebook());
		// Checkmarks are reread from saved settings on each enable, since the pause menu writes
		// the same settings.
		UpdateMusicCheckmark();
		UpdateSoundCheckmark();
	}

    void OnDisable()
    {
        ServerCommandManager.Instance.OnLoginFacebook -= OnLoginStatusChange;
    }
    protected override void OnShow()
    {
        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.SettingsMenuUIEvent(Analytics.SettingsMenuUIEvent.Types.Enter));
    }
    void OnHelpshiftNotificationCountUpdate(int count)
    {
        // The badge shows only for a positive count; zero or negative hides it.
        HelpshiftNotificationCount.SetActive(count > 0);
    }

    void OnLoginStatusChange(bool isLogedIn)
    {
    }

    void OnMusicToggle()
    {
        // The setting is flipped first, so the checkmark and the audio call both read the new
        // value.
        AppPersistentData.Settings.MusicOn = !AppPersistentData.Settings.MusicOn;
        UpdateMusicCheckmark();
        if(AppPersistentData.Settings.MusicOn) AudioController.EnableMusic(true);
        else AudioController.EnableMusic(false);
        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.SettingsMenuUIEvent(Analytics.SettingsMenuUIEvent.Types.MusicButton));
    }

    void OnSoundToggle()
    {
        AppPersistentData.Settings.SoundOn = !AppPersistentData.Settings.SoundOn;
        UpdateSoundCheckmark();
		// Sound is muted or unmuted, while music is enabled or disabled.
		if(AppPersistentData.Settings.SoundOn) AudioController.MuteSound(false);
        else AudioController.MuteSound(true);
        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.SettingsMenuUIEvent(Analytics.SettingsMenuUIEvent.Types.SoundButton));
    }

    void UpdateMusicCheckmark()
    {
        MusicCheckMark.SetActive(AppPersistentData.Settings.MusicOn);
    }
    void UpdateSoundCheckmark()
    {
        SoundCheckMark.SetActive(AppPersistentData.Settings.SoundOn);
    }
    void HelpClicked()
    {
		string cnInfoHelp = CocosPayIAP.getReportInfo();
		CocosPayIAP.showDisclaimerView();
    }
    void AboutClicked()
    {
        ViewManager.Instance.ShowView("About", null);
    }

    void HowToPlayClicked()
    {
        //nothingness
    }
	
	void OnWeChatShareButtonClick() {
		string cnInfo = CocosPayIAP.getReportInfo();
		CocosPayIAP.showShareImage();
	}

    void RestoreClicked()
    {
        // Restoring is left entirely to PurchasesManager.
        PurchasesManager.Instance.RestoreIAP();
    }

    void LogInClicked()
    {
        UnityService<AnalyticsService>.Instance.LogEvent(new Analytics.SettingsMenuUIEvent(Analytics.SettingsMenuUIEvent.Types.FBButton));
        ViewManager.Instance.ShowView("PlayerProfileSwitchPopup", null);
    }

    void LogOutClicked()
    {
        // The login handler is detached while logging out. On success the local profile is loaded
        // and the game returns to the main menu; on failure the handler is reattached and the view
        // is resynced.
        ServerCommandManager.Instance.OnLoginFacebook -= OnLoginStatusChange;
        if (ServerCommandManager.Instance.LogOutFacebook())
        {
			HomePlayerProfile.Instance.LoadLocalUserProfile();
			GameFlowManager.Instance.ResetToMainMenu();
        }
        else
        {
            ServerCommandManager.Instance.OnLoginFacebook += OnLoginStatusChange;
            OnLoginStatusChange(ServerCommandManager.Instance.IsLoggedInFacebook());
        }
    }
	
	
    void ToSClicked()
    {
		// English and any unlisted language fall through to the default English page.
		switch(SellariaLocalization.Instance.CurrentLanguage)
		{
			case "French":
				Application.OpenURL("http://www.studio.example/tou-fr/");
				break;
			case "FrenchCanadian":
				Application.OpenURL("http://www.studio.example/tou-fr/");
				break;
			case "Italian":	
				Application.OpenURL("http://www.studio.example/tou-it/");
				break;
			case "German":
				Application.OpenURL("http://www.studio.example/tou-de/");
				break;
			case "Spanish":
				Application.OpenURL("http://www.studio.example/tou-es/");
				break;
			case "Russian":
				Application.OpenURL("http://www.studio.example/tou-ru/");
				break;
			case "Dutch":
				Application.OpenURL("http://www.studio.example/tou-de/");
				break;
			case "Portuguese":
				Application.OpenURL("http://www.studio.example/tou-pt/");
				break;
			case "English":
			default:
				Application.OpenURL("http://www.studio.example/tou-en/");
				break;
		};
    }
    void PrivacyPolicyClicked()
    {
		string cnInfoPrivacy = CocosPayIAP.getReportInfo();
		// A report info of "CT" shows the disclaimer view in place of a privacy page.
		if (cnInfoPrivacy.Equals("CT")) {
			CocosPayIAP.showDisclaimerView();
			return;
		}
		// Same language choice as the terms page; unlisted languages get the English page.
		switch(SellariaLocalization.Instance.CurrentLanguage)
		{
			case "French":
				Application.OpenURL("http://www.studio.example/privacy-fr/");
				break;
			case "FrenchCanadian":
				Application.OpenURL("http://www.studio.example/privacy-fr/");
				break;
			case "Italian":	
				Application.OpenURL("http://www.studio.example/privacy-it/");
				break;
			case "German":
				Application.OpenURL("http://www.studio.example/privacy-de/");
				break;
			case "Spanish":
				Application.OpenURL("http://www.studio.example/privacy-es");
				break;
			case "Russian":
				Application.OpenURL("http://www.studio.example/privacy-ru/");
				break;
			case "Dutch":	
				Application.OpenURL("http://www.studio.example/privacy-de/");
				break;
			case "Portuguese":
				Application.OpenURL("http://www.studio.example/privacy-pt/");
				break;
			case "English":
			default:
				Application.OpenURL("http://www.studio.example/pp-en/");
				break;
		};
    }
}
