/*
 * Keeps a list of id-tagged banner objects, hides all of them in Awake, and shows or hides one by
 * finding its id with a linear search. The static Instance points at the most recently awakened
 * manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class BannerManager : MonoBehaviour
{
    [System.Serializable]
    public class Banner
    {
        public string Id;
        public GameObject BannerPrefab;
    }

    public List<Banner> Banners = new List<Banner>();

    private static BannerManager _sInstance;

    public static BannerManager Instance
    {
        get
        {
            return _sInstance;
        }
    }

	void Awake()
	{
		_sInstance = this;

        foreach (Banner banner in Banners)
        {
            banner.BannerPrefab.SetActive(false);
        }
	}

    /// <summary>
    /// Activates the first banner with a matching id, plays the popup sound and returns that
    /// banner. With no match it returns null and plays no sound. Duplicate ids leave the later
    /// entries unreachable.
    /// </summary>
    public GameObject ShowBanner(string id)
    {
        foreach (Banner banner in Banners)
        {
            if (banner.Id == id)
            {
				AudioController.Play("sfx_ui_popup");

                banner.BannerPrefab.SetActive(true);
                return banner.BannerPrefab;
            }
        }

        return null;
    }

    public GameObject HideBanner(string id)
    {
        foreach (Banner banner in Banners)
        {
            if (banner.Id == id)
            {
                banner.BannerPrefab.SetActive(false);
                return banner.BannerPrefab;
            }
        }

        return null;
    }

    public void HideAllBanners()
    {
        foreach (Banner banner in Banners)
        {
            banner.BannerPrefab.SetActive(false);
        }
    }
}
