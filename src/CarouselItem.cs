/*
 * Base picker entry: caches its transform and name object on first use, and by default reports
 * itself unlocked with an empty description for subclasses to override. It sets the lock icon and
 * icon tint from that state on Awake and on each UpdateLockIcon call.
 */
using UnityEngine;

public class CarouselItem : MonoBehaviour
{
	public tk2dBaseSprite Icon;
	public tk2dTextMesh Name;
	public tk2dBaseSprite LockIcon;
	public bool ShowLockIcon = false;
	private GameObject _cachedNameGameObject;
	private Transform _cachedTransform;

	/// <summary>
	/// Filled on first access, so this works even when another component's Awake reads it before
	/// this object's own Awake.
	/// </summary>
	public GameObject CachedNameGameObject
	{
		get
		{
			if (this._cachedNameGameObject == null)
			{
				this._cachedNameGameObject = this.Name.gameObject;
			}
			return this._cachedNameGameObject;
		}
	}

	public Transform CachedTransform
	{
		get
		{
			if (this._cachedTransform == null)
			{
				this._cachedTransform = this.transform;
			}
			return this._cachedTransform;
		}
	}

	public virtual bool IsUnlocked()
	{
		return true;
	}

	public virtual string GetDescriptionText()
	{
		return string.Empty;
	}

	private void Awake()
	{
		this.UpdateLockIcon();
	}

	public void UpdateLockIcon()
	{
		if (!this.IsUnlocked() && this.ShowLockIcon)
		{
			this.LockIcon.gameObject.SetActive(true);
		}
		else
		{
			this.LockIcon.gameObject.SetActive(false);
		}
		if (!this.IsUnlocked())
		{
			this.Icon.color = new Color(0.47843137f, 0.64705884f, 0.7372549f);
		}
		else
		{
			this.Icon.color = Color.white;
		}
	}
}
