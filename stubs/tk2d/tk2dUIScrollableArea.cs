// Stands in for 2D Toolkit's scrollable areas (tk2dUIScrollableArea, tk2dUISnappableScrollableArea). No touches
// are read: an area keeps its content, length and scroll value.
using System;
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
	public GameObject contentContainer;
	public bool allowSwipeScrolling = true;
	[SerializeField] float contentLength = 1f;
	[SerializeField] float percent = 0f;

	public float ContentLength { get { return contentLength; } set { contentLength = value; } }
	public float Value { get { return percent; } set { percent = Mathf.Clamp01(value); } }
}

public class tk2dUISnappableScrollableArea : tk2dUIScrollableArea
{
	public event Action<tk2dUILayoutItem> OnSnappedUIItem;
}
