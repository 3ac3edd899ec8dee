/*
 * Shows one of three text groups according to the cloud's mode, starting in Awake with the
 * coming-soon group. Unassigned groups are skipped, so a mode whose group is missing shows
 * nothing.
 */
using UnityEngine;

public class MapEndCloud : MonoBehaviour {
	public GameObject TextGroupComingSoon;
    public GameObject TextGroupDownloadLevel;
    public GameObject TextGroupLocked;

    /// <summary>
    /// Each value selects the text group of the same name, which SetMode turns on while it turns
    /// the other two off.
    /// </summary>
    public enum CloudMode
    {
        ComingSoon,
        DownloadLevel,
        Locked
    }

	// Use this for initialization
	void Awake () {
        SetMode(CloudMode.ComingSoon);
	}
	
    /// <summary>
    /// Each case sets all three groups, so the result does not depend on the previous mode. A value
    /// outside the enum changes nothing.
    /// </summary>
    public void SetMode(CloudMode mode)
    {
        switch (mode)
        {
            case CloudMode.ComingSoon:
                if (TextGroupComingSoon != null)
                {
                    TextGroupComingSoon.SetActive(true);
                }
                if (TextGroupDownloadLevel != null)
                {
                    TextGroupDownloadLevel.SetActive(false);
                }
                if (TextGroupLocked != null)
                {
                    TextGroupLocked.SetActive(false);
                }
                break;
            case CloudMode.DownloadLevel:
                if (TextGroupComingSoon != null)
                {
                    TextGroupComingSoon.SetActive(false);
                }
                if (TextGroupDownloadLevel != null)
                {
                    TextGroupDownloadLevel.SetActive(true);
                }
                if (TextGroupLocked != null)
                {
                    TextGroupLocked.SetActive(false);
                }
                break;
            case CloudMode.Locked:
                if (TextGroupComingSoon != null)
                {
                    TextGroupComingSoon.SetActive(false);
                }
                if (TextGroupDownloadLevel != null)
                {
                    TextGroupDownloadLevel.SetActive(false);
                }
                if (TextGroupLocked != null)
                {
                    TextGroupLocked.SetActive(true);
                }
                break;
        }
    }
}
