/*
 * Update prompt with a spinning dot whose button opens the download link; ForceUpdate hides the
 * close button and makes Back quit.
 */
using UnityEngine;

public class NewVersion : View
{
    public Transform DotTransform;
    public GameObject CloseButton;

    bool _forcedUpdate;

    Vector3 _cachedZAxis = new Vector3(0, 0, 1);

    void Update()
    {
        float fps = 1 / Time.unscaledDeltaTime;

        // 360 / fps / 2 equals 180 * unscaledDeltaTime: half a turn per real second whatever the
        // time scale, for example 3 degrees per frame at 60 fps.
        DotTransform.Rotate(_cachedZAxis, -(360 / fps / 2));
    }

    public void ForceUpdate()
    {
        CloseButton.SetActive(false);
        _forcedUpdate = true;
    }

    void OnNextButtonClick()
    {
        Application.OpenURL(BundleVersion.DownloadLink);
    }

    void OnCloseButtonClick()
    {
        Close();
    }

    public override void OnBack()
    {
        if (_forcedUpdate)
        {
            Application.Quit();
        }
        else
        {
            base.OnBack();
        }
    }
}
