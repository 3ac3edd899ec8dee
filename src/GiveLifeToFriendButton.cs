/*
 * A toggleable friend entry. Each toggle flips its checkmark and raises one of two static events,
 * and an image URL given to it is downloaded in a coroutine and applied as the entry's picture
 * texture.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GiveLifeToFriendButton : MonoBehaviour 
{
    /// <summary>
    /// These events are static, so every button raises the same pair; a listener learns only that
    /// some entry changed, not which one.
    /// </summary>
    public static Action ButtonUnchecked;
    public static Action ButtonChecked;

	//******************************************************************************** Public members
    public GameObject Checkmark;
    public tk2dTextMesh FriendName;
    public Renderer Picture;

    private bool _selected = true; 

    public string FBId { get; set; }

    public bool Selected
    {
        get
        {
            return _selected;
        }

        set
        {
            _selected = value;
            Checkmark.SetActive(value);
        }
    }
	
	
	//******************************************************************************** MonoBehaviour channels
    private void SetSelected()
    {
        if (Selected)
        {
            Selected = false;
            if (ButtonUnchecked != null)
                ButtonUnchecked();
        }
        else
        {
            Selected = true;
            if (ButtonChecked != null)
                ButtonChecked();
        }
    }

    public void DownloadFBPicture(string url)
    {
        // A null or empty URL starts no download, and the current picture stays as it is.
        if (!string.IsNullOrEmpty(url))
            StartCoroutine(GetFBUserPicture(url));
    }


    private IEnumerator GetFBUserPicture(string avatarUrl)
    {
        WWW url = new WWW(avatarUrl);
        Texture2D textFb2 = new Texture2D(128, 128, TextureFormat.RGB24, false);        

        // Yielding the WWW suspends the coroutine until the download finishes. Only then is the
        // image loaded into the texture and assigned to the renderer's material.
        yield return url;

        url.LoadImageIntoTexture(textFb2);

        Picture.material.mainTexture = textFb2;
    }
}
