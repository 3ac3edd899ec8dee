/*
 * Displays one leaderboard row: name, score and position labels, a tint for the circle parts, and
 * a give-life control that is shown only when the LifeGifting test feature is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class UILeaderboardEntry : MonoBehaviour
{
	public tk2dTextMesh LabelName;
	public tk2dTextMesh LabelScore;
	public tk2dTextMesh LabelPosition;

	public GameObject GiveLifeCircle;
	public tk2dSprite GiveLifeIcon;
	public BoxCollider GiveLifeCollider;

	public GameObject Image;

	public tk2dClippedSprite[] CircleParts;

	private string _facebookId;
	public string FacebookId 
	{
		get
		{
			return _facebookId;
		}
		set
		{
			_facebookId = value;
		}
	}

	private void Awake()
	{
		if (Database.Instance.ABTestingData.IsABTestedFeatureEnabled(ABTestingData.ABTestedFeatures.LifeGifting))
		{
			GiveLifeCircle.SetActive(true);
		}
		else
		{
			GiveLifeCircle.SetActive(false);
		}
	}

	public void SetColor(Color newColor)
	{
		foreach (tk2dClippedSprite part in CircleParts)
		{
			part.color = newColor;
		}
	}

	private void SendLife()
	{
		// Sends one life to the single player whose id is stored in FacebookId.
		List<string> facebookIds = new List<string>();
		facebookIds.Add(FacebookId);
		ServerCommandManager.Instance.SendLivesToFriends(facebookIds);
	}
}
