using System.Collections;
using UnityEngine;

/// <summary>
/// Inbox button of a life sent by a friend: it shows the friend's name and picture, and a tap takes
/// the life.
/// </summary>
public class LifeReceivedMessageButton : MessageButton
{
	public tk2dTextMesh FriendName;
	public Renderer Picture;

	public void DownloadFBPicture(string url)
	{
		StartCoroutine(CoroutineDownloadPicture(url));
	}

	private IEnumerator CoroutineDownloadPicture(string url)
	{
		WWW www = new WWW(url);
		yield return www;

		// Without the picture the button keeps its default art.
		if (string.IsNullOrEmpty(www.error))
		{
			Picture.material.mainTexture = www.texture;
		}
	}

	protected override void OnClick()
	{
		base.OnClick();
		CollectLife();
	}
}
