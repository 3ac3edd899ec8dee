/*
 * Collapsible section header that stacks below the previous header and folds its rows by scaling
 * FieldsParent vertically. Each frame it repositions itself from the previous header's current
 * fold. A left click whose ray hits its collider flips the target scale. The fields' y scale then
 * eases toward that target.
 */
using UnityEngine;

public class DebugFieldHeader : DebugField
{
	public Transform FieldsParent;
	public Camera UnityCamera;
	public Collider HeaderCollider;
	
	private Vector3 _offsetFromPreviousHeader;
	private DebugFieldHeader _previousHeader;
	public DebugFieldHeader PreviousHeader
	{
		get { return _previousHeader; }
		set
		{
			_previousHeader = value;
			if (_previousHeader != null)
			{
				// Compute offset so we can rerun the same calculation even if the
				// number of fields changes.
				_offsetFromPreviousHeader = transform.position - _previousHeader.transform.position;
			}
		}
	}

	private float _wantedScale;
	
	// Use this for initialization
	void Start()
	{
		// Starts collapsed, so the rows shrink toward zero y scale on the first frames.
		_wantedScale = 0.0f;
	}
	
	// Update is called once per frame
	void Update()
	{
		if (_previousHeader != null)
		{
			// Recompute position when the number of fields changes.
			Vector3 currentPosition = _previousHeader.transform.position + _offsetFromPreviousHeader;
			// At fold scale 1 this yields prevY + offset.y, the original spot; at scale 0 it
			// yields prevY - (Height + spacing), just below the collapsed previous header.
			currentPosition.y = _previousHeader.transform.position.y + (_offsetFromPreviousHeader.y + _previousHeader.Height + DebugMenu.sPreHeaderSpacing) * _previousHeader.FieldsParent.transform.localScale.y - (_previousHeader.Height + DebugMenu.sPreHeaderSpacing);
			transform.position = currentPosition;
		}
		
		if (Input.GetMouseButtonDown(0))
		{
			Vector3 mousePosition = Input.mousePosition;
			Vector3 worldNear = UnityCamera.ScreenToWorldPoint(mousePosition);
			RaycastHit hit;
			// The ray is cast along +z from the click's world point and must hit this header's own
			// collider.
			if (Physics.Raycast(worldNear, new Vector3(0, 0, 1), out hit) && hit.collider == HeaderCollider)
			{
				_wantedScale = _wantedScale == 1.0f ? 0.0f : 1.0f;
			}
		}
		
		// The factor 0.0001^dt leaves about 0.01% of the gap after one second at any frame rate;
		// at dt 0.5 the factor is 0.01.
		float previousRatio = Mathf.Pow(0.0001f, Time.deltaTime);
		float ratio = FieldsParent.transform.localScale.y * previousRatio + _wantedScale * (1.0f - previousRatio);
		FieldsParent.transform.localScale = new Vector3(FieldsParent.transform.localScale.x, ratio, FieldsParent.transform.localScale.z);
	}
}
