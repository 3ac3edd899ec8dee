/*
 * Holds the app-wide saved data as one profile with three pages (general, settings and
 * permissions) and exposes each page through a static property. Awake stores the instance and
 * registers the pages, so the static properties only work after that has run. Every frame, Update
 * writes each page whose local copy is outdated to the local provider.
 */
using UnityEngine;
using SellariaMiniJSON;
using AppPersistentDataPages;

public class AppPersistentData : MonoBehaviour
{
    public const string kAppPersistentDataId = "App";


    /// <summary>
    /// Set in Awake. The static page properties dereference it, so reading any of them before Awake
    /// has run throws a NullReferenceException.
    /// </summary>
    public static AppPersistentData Instance;

    PlayerProfile _persistentDataProfile;


    public static PageGeneral General
    {
        get { return Instance._persistentDataProfile.GetPage<PageGeneral>(PageGeneral.kPageName); }
    }

    public static PageSettings Settings
    {
        get { return Instance._persistentDataProfile.GetPage<PageSettings>(PageSettings.kPageName); }
    }

    public static PagePermissions Permissions
    {
        get { return Instance._persistentDataProfile.GetPage<PagePermissions>(PagePermissions.kPageName); }
    }


    void Awake()
    {
        Instance = this;   

        LoadPersistentDataProfile();
    }

    
    void LoadPersistentDataProfile()
    {
        _persistentDataProfile = new PlayerProfile(kAppPersistentDataId);
        _persistentDataProfile.AddPage<PageGeneral>(PageGeneral.kPageName);
        _persistentDataProfile.AddPage<PageSettings>(PageSettings.kPageName);
        _persistentDataProfile.AddPage<PagePermissions>(PagePermissions.kPageName);
    }

    public void Save()
    {
        for(int i = 0; i < _persistentDataProfile.Pages.Count; ++i)
        {
            if(_persistentDataProfile.Pages[i].IsOutdated(PlayerProfile.ProviderTypes.Local))
            {
                _persistentDataProfile.SavePage(_persistentDataProfile.Pages[i], PlayerProfile.ProviderTypes.Local, null);                
            }
        }
    }


    void Update()
    {
        Save();
    }
}
