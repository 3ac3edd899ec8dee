/*
 * At Awake, adds ItemRenderer to LevelManager's list of items that fade out with the background.
 */
using UnityEngine;

public class FadeOutWithBackgroundItem : MonoBehaviour {

	public Renderer ItemRenderer;

	void Awake()
	{
		LevelManager.Instance.ItemsToFadeOutWithBackground.Add(ItemRenderer);
	}
}
