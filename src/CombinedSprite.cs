/*
 * Applies one Color to every tk2d sprite under this object, inactive ones included, whenever Color
 * changes; it also runs in edit mode. Sprites are gathered once in Awake, so sprites added later
 * are not tinted.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CombinedSprite : MonoBehaviour
{
	public Color Color = Color.white;
	private Color _cachedColor;
	private tk2dBaseSprite[] _cachedSprites;
	private Transform _cachedTransform;

	public Transform CachedTransform
	{
		get
		{
			return this._cachedTransform;
		}
	}

	private void Awake()
	{
		this._cachedColor = this.Color;
		this._cachedTransform = base.gameObject.transform;
		this._cachedSprites = base.gameObject.GetComponentsInChildren<tk2dBaseSprite>(true);
	}

	private void Update()
	{
		if (this._cachedColor != this.Color)
		{
			this.UpdateColor();
			this._cachedColor = this.Color;
		}
	}

	public void UpdateColor()
	{
		for (int i = 0; i < this._cachedSprites.Length; i++)
		{
			this._cachedSprites[i].color = this.Color;
		}
	}
}
