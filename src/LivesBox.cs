/*
 * Colours one filler sprite per current life and shows only as many sprites as the player's
 * maximum. When the maximum rises above 5 or falls back to 5 or less, all sprites shift by 10
 * units on y. It subscribes to both life events in Start and unsubscribes in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class LivesBox : MonoBehaviour
{
    public List<tk2dSprite> FillerSprites;
    public Color FilledColor;
    public Color UnfilledColor;

    private bool _fillerSpritesTranslated;

    private void Start()
    {
        HomePlayerProfile.Player.OnLivesChanged += OnLivesChanged;
        HomePlayerProfile.Player.OnMaxLivesChanged += OnLivesChanged;
        
        OnLivesChanged(0);
    }

    private void OnLivesChanged(int newValue)
    {
        // move them down by about 10px
        float shift = 0;

		// The flag limits the shift to once per crossing. For example, MaxLives going from 5 to 6
		// shifts by 10, a later change to 7 shifts by 0, and a drop to 4 shifts by -10.
		if (HomePlayerProfile.Player.MaxLives > 5 && !_fillerSpritesTranslated) {
			shift = 10;
			_fillerSpritesTranslated = true;
		}
		else if (HomePlayerProfile.Player.MaxLives <= 5 && _fillerSpritesTranslated) {
			shift = -10;
			_fillerSpritesTranslated = false;
		}

		for (int i = 0; i < FillerSprites.Count; ++i)
		{
			FillerSprites[i].color = i < HomePlayerProfile.Player.Lives ? FilledColor : UnfilledColor;
			FillerSprites [i].gameObject.SetActive (i < HomePlayerProfile.Player.MaxLives);
			FillerSprites[i].transform.Translate(0, shift, 0);
		}
    }

    public void BuyLives()
    {
		ViewManager.Instance.ShowView("BuyLivesMenu");
    }

    public void OnDestroy()
    {
        HomePlayerProfile.Player.OnLivesChanged -= OnLivesChanged;
        HomePlayerProfile.Player.OnMaxLivesChanged -= OnLivesChanged;
    }
}
