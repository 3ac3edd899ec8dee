/*
 * Runs a horizontally scrolling item picker. Update reads the mouse, or the fake touch state, and
 * drags the strip while a press that began on DragCollider is held; on release it coasts on the
 * averaged drag speed, then eases back to the selected item. Motion is driven by two positions:
 * _targetPosition is where the strip should go, and _currentPosition follows it each frame by a
 * factor that does not depend on frame rate. The item container sits at minus the current
 * position. UpdateSprites scales items by their distance from the centre, shows names for items
 * near the centre and passes the centred item's description to LockedText. The unlock coroutine
 * steers the selection to one character, with slower easing and dragging blocked, while reveal
 * effects play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Carousel : MonoBehaviour
{
	/// <summary>
	/// Fraction of the gap between current and target position still left after one second of
	/// easing; at this value one second closes practically all of it.
	/// </summary>
	private const float _kNormalLockingSpeedRatio = 0.000000001f;
	/// <summary>
	/// Slower easing for the unlock animation: after one second, 1% of the gap is still left.
	/// </summary>
	private const float _kSlowLockingSpeedRatio = 0.01f;
	/// <summary>
	/// Holds at most five samples, the latest frames: when full, the oldest is dropped.
	/// </summary>
	private List<FrameDeltaInfo> _touchLastDeltas = new List<FrameDeltaInfo>(5);
	/// <summary>
	/// Starts at the lowest float, so the first Update sees a large change and lays out the sprites
	/// and the container.
	/// </summary>
	private float _lastPosition = float.MinValue;
	public float MinimumScale = 0.75f;
	public GameObject ItemContainer;
	public CarouselItem[] Items;
	public Collider DragCollider;
	public CarouselLockedText LockedText;
	private bool _touching;
	private Camera _uiCamera;
	private Transform _carouselTransform;
	private float _touchSpeed;
	private Vector3 _fakeTouchPos = Vector3.zero;
	private Vector3 _touchLastPosition;
	private float _currentPosition;
	private float _targetPosition;
	/// <summary>
	/// Update raises this to the power Time.deltaTime to get the per-frame easing factor.
	/// </summary>
	private float _lockingSpeedRatio = 0.000000001f;
	private int _selectedIndex;
	private int _lastIndexDescriptionTextShown = -1;
	/// <summary>
	/// Width of the first item's icon; it sets the scroll limits and the distance over which items
	/// shrink.
	/// </summary>
	private float _itemWidth;
	/// <summary>
	/// Scrolling runs from half an item width before zero to half an item width past the last item;
	/// both limits are set in Awake.
	/// </summary>
	private float _maximumScrollDistance;
	private float _minimumScrollDistance;
	private bool _fakeMouseButtonDown;
	private bool _fakeMouseButtonUp;
	private bool _fakeMouseButtonHeld;

	/// <summary>
	/// When true, a held mouse button no longer drags the strip, and the frame falls through to the
	/// coasting and easing branch instead.
	/// </summary>
	public bool WasMovedAutomatically
	{
		get;
		set;
	}

	public int SelectedIndex
	{
		get
		{
			return this._selectedIndex;
		}
		// A new index aims the target at that item's x and raises OnSelectedIndexChanged;
		// assigning the current index again does nothing.
		set
		{
			if (value != this._selectedIndex)
			{
				this._selectedIndex = value;
				this._targetPosition = this.Items[this._selectedIndex].CachedTransform.localPosition.x;
				this.OnSelectedIndexChanged(value);
			}
		}
	}

	/// <summary>
	/// Starts with an empty delegate, so it can be invoked without a null check.
	/// </summary>
	public event Action<int> OnSelectedIndexChanged = delegate(int _)
	{
	};

	/// <summary>
	/// Jumps with no easing: target, current and last positions all equal the item's x, so the next
	/// Update sees no movement and does not redraw.
	/// </summary>
	public void MoveToSelectedIndexInstantly()
	{
		this._targetPosition = this.Items[this._selectedIndex].CachedTransform.localPosition.x;
		this._currentPosition = this._targetPosition;
		this._lastPosition = this._currentPosition;
		this.ItemContainer.transform.localPosition = new Vector3(-this._currentPosition, 0f, 0f);
		this.UpdateSprites(true);
	}

	private void Awake()
	{
		this._uiCamera = ViewManager.Instance.Camera;
		this._carouselTransform = this.transform;
		// Needs at least one item; the first icon's width stands for every item.
		this._itemWidth = this.Items[0].Icon.GetBounds().size.x;
		float num = this._itemWidth * 0.5f;
		// Example: with width 2 and the last item at x 10, scrolling is limited to -1 through 11.
		this._maximumScrollDistance = this.Items[this.Items.Length - 1].CachedTransform.localPosition.x + num;
		this._minimumScrollDistance = 0f - num;
		for (int i = 0; i < this.Items.Length; i++)
		{
			this.Items[i].CachedTransform.localScale = new Vector3(this.MinimumScale, this.MinimumScale, this.MinimumScale);
			this.Items[i].CachedNameGameObject.SetActive(false);
		}
	}

	private void Start()
	{
		base.enabled = true;
	}

	private void Update()
	{
		// Per-frame easing factor: at 60 fps, 1e-9 to the power 1/60 is about 0.708, so each frame
		// closes about 29% of the remaining gap. At any frame rate, one second of frames leaves
		// exactly the ratio's fraction of the gap.
		float num = Mathf.Pow(this._lockingSpeedRatio, Time.deltaTime);
		Vector3 vector = Input.mousePosition;
		if (this._fakeMouseButtonHeld || this._fakeMouseButtonDown)
		{
			vector = this._fakeTouchPos;
		}
		// A drag starts only if the press's ray through the UI camera hits DragCollider among all
		// colliders. Disabled colliders are not hit, which is how the unlock coroutine blocks
		// dragging.
		if (!this._touching && (Input.GetMouseButtonDown(0) || this._fakeMouseButtonDown))
		{
			RaycastHit[] array = Physics.RaycastAll(this._uiCamera.ScreenPointToRay(vector));
			for (int i = 0; i < array.Length; i++)
			{
				RaycastHit raycastHit = array[i];
				if (raycastHit.collider == this.DragCollider)
				{
					this._touching = true;
					// Old samples are cleared, so the release speed reflects only this drag.
					this._touchLastDeltas.Clear();
					this._touchLastPosition = this.ConvertTouchPositionToLocalPosition(vector);
					break;
				}
			}
		}
		else if (((Input.GetMouseButton(0) && !this.WasMovedAutomatically) || this._fakeMouseButtonHeld) && this._touching)
		{
			vector = this.ConvertTouchPositionToLocalPosition(vector);
			// A pointer moving toward lower x gives a positive delta, which raises the position
			// and slides the container, placed at minus the position, the same way as the pointer.
			float num2 = this._touchLastPosition.x - vector.x;
			this.AddFrameDeltaInfo(num2);
			this._touchSpeed = this.GetAverageSpeed();
			this._targetPosition += num2;
			// While dragging, current snaps to target, so the strip follows the pointer without
			// easing lag.
			this._currentPosition = this._targetPosition;
			this._touchLastPosition = vector;
		}
		else
		{
			if (Input.GetMouseButtonUp(0) || this._fakeMouseButtonUp)
			{
				this._touching = false;
				// On release, the selection becomes the item nearest to where the strip is now,
				// before any coasting.
				this.SelectedIndex = this.GetIndexFromPosition(this._currentPosition);
			}
			// Decay takes 3 units per second off the speed every frame, not scaled by frame time,
			// and any speed below 3 in size snaps to zero. Example: 10 becomes 7, then 4, then 1,
			// then 0.
			float num3 = 3f * Mathf.Sign(this._touchSpeed);
			if (Mathf.Abs(this._touchSpeed) < Mathf.Abs(num3))
			{
				this._touchSpeed = 0f;
			}
			else
			{
				this._touchSpeed -= num3;
			}
			this._targetPosition += this._touchSpeed * Time.deltaTime;
			// Only once coasting has nearly stopped is the target pulled toward the selected item,
			// with the same easing factor as the current position.
			if (Mathf.Abs(this._touchSpeed) < 0.6f)
			{
				this._targetPosition = this._targetPosition * num + this.Items[this._selectedIndex].CachedTransform.localPosition.x * (1f - num);
			}
		}
		this._targetPosition = Mathf.Clamp(this._targetPosition, this._minimumScrollDistance, this._maximumScrollDistance);
		// Current eases toward the clamped target and is clamped again, so it never leaves the
		// scroll range.
		this._currentPosition = this._currentPosition * num + this._targetPosition * (1f - num);
		this._currentPosition = Mathf.Clamp(this._currentPosition, this._minimumScrollDistance, this._maximumScrollDistance);
		// Sprites and container are updated only when the position moved more than 0.0001 since
		// the last frame.
		if (Mathf.Abs(this._lastPosition - this._currentPosition) > 0.0001f)
		{
			Debug.Log(this._lastPosition);
			Debug.Log(this._currentPosition);
			this.UpdateSprites(false);
			this.ItemContainer.transform.localPosition = new Vector3(-this._currentPosition, 0f, 0f);
		}
		this._lastPosition = this._currentPosition;
	}

	public void ShowCharacterUnlockAnimation(string characterId)
	{
		base.StartCoroutine(this.CoroutineCharacterUnlockAnimation(characterId));
	}

	/// <summary>
	/// Returns the index of the first character item whose CharacterId matches, or -1; items that
	/// are not CharacterCarouselItem are skipped.
	/// </summary>
	public int GetIndexFromCharacterId(string id)
	{
		for (int i = 0; i < this.Items.Length; i++)
		{
			CharacterCarouselItem characterCarouselItem = this.Items[i] as CharacterCarouselItem;
			if (!(characterCarouselItem == null) && characterCarouselItem.CharacterId == id)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Blocks drags and waits a second. Then it slows the easing and selects the character so the
	/// strip glides to it, waits again, and plays both reveal effects at the item and at its lock
	/// icon.
	/// </summary>
	private IEnumerator CoroutineCharacterUnlockAnimation(string characterId)
	{
		int index = this.GetIndexFromCharacterId(characterId);
		this.DragCollider.enabled = false;
		yield return new WaitForSeconds(1f);
		this._lockingSpeedRatio = 0.01f;
		this.SelectedIndex = index;
		yield return new WaitForSeconds(1f);
		FXHelper.Effect fx = FXHelper.Instance.GetOrCreateEffect("CharacterReveal", false);
		fx.CachedTransform.parent = this.Items[index].CachedTransform;
		fx.CachedTransform.localPosition = Vector3.zero;
		fx.Fx.Play();
		FXHelper.Effect fxLock = FXHelper.Instance.GetOrCreateEffect("LockReveal", false);
		fxLock.CachedTransform.parent = this.Items[index].LockIcon.transform;
		fxLock.CachedTransform.localPosition = Vector3.zero;
		fxLock.Fx.Play();
		while (fxLock.Fx.isPlaying)
		{
			yield return null;
		}
		// After the lock effect ends: normal easing and drags come back, and CharacterToForce is
		// cleared so the item reports itself unlocked. Then its lock icon and, forced, the
		// description text are refreshed.
		this._lockingSpeedRatio = 0.000000001f;
		this.DragCollider.enabled = true;
		HomePlayerProfile.Progression.CharacterToForce = string.Empty;
		this.Items[index].UpdateLockIcon();
		this.UpdateSprites(true);
		while (fx.Fx.isPlaying)
		{
			yield return null;
		}
		// Both effect objects are destroyed only after the reveal effect has finished as well.
		UnityEngine.Object.Destroy(fx.CachedGameObject);
		UnityEngine.Object.Destroy(fxLock.CachedGameObject);
	}

	/// <summary>
	/// Maps a screen point through the UI camera into world space, then into the carousel's local
	/// space, where drag deltas are measured.
	/// </summary>
	private Vector3 ConvertTouchPositionToLocalPosition(Vector3 touchPosition)
	{
		touchPosition = this._uiCamera.ScreenToWorldPoint(touchPosition);
		touchPosition = this._carouselTransform.worldToLocalMatrix.MultiplyPoint(touchPosition);
		return touchPosition;
	}

	private void AddFrameDeltaInfo(float deltaX)
	{
		if (this._touchLastDeltas.Count == 5)
		{
			// Drops the oldest sample, so the average is over the last five frames.
			this._touchLastDeltas.RemoveAt(0);
		}
		this._touchLastDeltas.Add(new FrameDeltaInfo(deltaX, Time.deltaTime));
	}

	/// <summary>
	/// Expects items in ascending x order. A position at or before the first item gives 0, at or
	/// after the last item gives the last index. Otherwise the nearer of the two items around it
	/// wins, with ties going to the lower index. Example: items at 0, 4 and 8 with position 5 give
	/// 1. An empty list gives 0.
	/// </summary>
	private int GetIndexFromPosition(float position)
	{
		for (int i = 0; i < this.Items.Length; i++)
		{
			float x = this.Items[i].CachedTransform.localPosition.x;
			if (i == 0 && position <= x)
			{
				return i;
			}
			if (i == this.Items.Length - 1 && position >= x)
			{
				return i;
			}
			if (position < x)
			{
				float x2 = this.Items[i - 1].CachedTransform.localPosition.x;
				float num = Mathf.Abs(x - position);
				float num2 = Mathf.Abs(x2 - position);
				if (num < num2)
				{
					return i;
				}
				return i - 1;
			}
		}
		return 0;
	}

	/// <summary>
	/// Speed is total distance over total time of the stored samples, in local units per second:
	/// deltas 0.2 and 0.3 over two 0.02 s frames give 12.5.
	/// </summary>
	private float GetAverageSpeed()
	{
		if (this._touchLastDeltas.Count == 0)
		{
			return 0f;
		}
		float pos = 0f;
		float time = 0f;
		this._touchLastDeltas.ForEach(delegate(FrameDeltaInfo a)
		{
			pos += a.DeltaX;
			time += a.DeltaTime;
		});
		return pos / time;
	}

	/// <summary>
	/// Scale falls from 1 at the centre to MinimumScale at three quarters of an item width away.
	/// With width 2 and MinimumScale 0.75, an item 0.75 off centre gets 0.875.
	/// </summary>
	private void UpdateSprites(bool force = false)
	{
		float num = this._itemWidth * 0.75f;
		// While dragging, the description is hidden and the shown index is reset, so after release
		// the centred item's text appears again.
		if (this._touching)
		{
			this.LockedText.EaseOut();
			this._lastIndexDescriptionTextShown = -1;
		}
		int num2 = -1;
		for (int i = 0; i < this.Items.Length; i++)
		{
			Transform cachedTransform = this.Items[i].CachedTransform;
			float b = Mathf.Abs(this._currentPosition - cachedTransform.localPosition.x);
			float num3 = Mathf.Lerp(1f, this.MinimumScale, b / num);
			// Unless forced, items whose scale is unchanged are skipped, so they cannot become the
			// description candidate in that call.
			if (cachedTransform.localScale.x != num3 || force)
			{
				cachedTransform.localScale = new Vector3(num3, num3, num3);
				// Items near the centre show their name and move forward to z -0.5; the others
				// hide it and go back to z 0.
				if (num3 >= 0.9f && !this.Items[i].CachedNameGameObject.activeSelf)
				{
					this.Items[i].CachedNameGameObject.SetActive(true);
					cachedTransform.localPosition = new Vector3(cachedTransform.localPosition.x, cachedTransform.localPosition.y, -0.5f);
				}
				else if (num3 <= 0.9f && this.Items[i].CachedNameGameObject.activeSelf)
				{
					this.Items[i].CachedNameGameObject.SetActive(false);
					cachedTransform.localPosition = new Vector3(cachedTransform.localPosition.x, cachedTransform.localPosition.y, 0f);
				}
				// An item at scale 0.99 or more, outside a drag, becomes the candidate; if several
				// qualify, the last one wins.
				if (num3 >= 0.99f && !this._touching)
				{
					num2 = i;
				}
			}
		}
		// The text changes only when the candidate differs from the one last shown, or when
		// forced; with no candidate, the text eases out.
		if (num2 != this._lastIndexDescriptionTextShown || force)
		{
			this._lastIndexDescriptionTextShown = num2;
			if (num2 >= 0)
			{
				this.LockedText.LockedTextMesh.text = this.Items[num2].GetDescriptionText();
				this.LockedText.EaseIn();
			}
			else
			{
				this.LockedText.EaseOut();
			}
		}
	}

	/// <summary>
	/// Hides the text at once and resets tracking. With the last position at 0, the next Update
	/// redraws unless the strip sits within 0.0001 of zero.
	/// </summary>
	private void OnDisable()
	{
		this.LockedText.Hide();
		this._lastIndexDescriptionTextShown = -1;
		this._lastPosition = 0f;
	}

	/// <summary>
	/// One frame of drag: the horizontal distance moved and that frame's duration.
	/// </summary>
	private struct FrameDeltaInfo
	{
		public float DeltaX;

		public float DeltaTime;

		public FrameDeltaInfo(float deltaX, float deltaTime)
		{
			this.DeltaX = deltaX;
			this.DeltaTime = deltaTime;
		}
	}
}
