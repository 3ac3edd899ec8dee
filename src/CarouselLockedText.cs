/*
 * Drives the description banner through a pole animation and a text animation. The two are
 * chained, so the text eases in once the pole has finished showing and eases out as soon as the
 * pole starts easing out. Only Hide stops both at once.
 */
using System;
using UnityEngine;

public class CarouselLockedText : MonoBehaviour
{
	public tk2dClippedSprite PoleFill;
	public tk2dClippedSprite PoleStroke;
	public tk2dClippedSprite CircleFill;
	public tk2dClippedSprite CircleStroke;
	public tk2dTextMesh LockedTextMesh;
	public EaseInEaseOutAnimator PoleAnimator;
	public EaseInEaseOutAnimator TextAnimator;
	private GameObject _cachedGameObject;

	public GameObject CachedGameObject
	{
		get
		{
			return this._cachedGameObject;
		}
	}

	private void Awake()
	{
		this._cachedGameObject = base.gameObject;
		this.PoleAnimator.OnShown = new Action(this.EaseInText);
		this.PoleAnimator.OnEasingOut = new Action(this.EaseOutText);
	}

	private void EaseInText()
	{
		this.TextAnimator.EaseIn();
	}

	private void EaseOutText()
	{
		this.TextAnimator.EaseOut();
	}

	private void OnDestroy()
	{
		this.PoleAnimator.OnShown = null;
		this.PoleAnimator.OnEasingOut = null;
	}

	/// <summary>
	/// Relies on Awake having stored the cached game object; the object is activated before the
	/// pole animation starts.
	/// </summary>
	public void EaseIn()
	{
		this.CachedGameObject.SetActive(true);
		this.PoleAnimator.EaseIn();
	}

	public void EaseOut()
	{
		this.PoleAnimator.EaseOut();
	}

	public void Hide()
	{
		this.PoleAnimator.Hide();
		this.TextAnimator.Hide();
	}
}
