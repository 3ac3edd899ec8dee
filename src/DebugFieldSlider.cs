/*
 * Slider row for float, int or bool fields. While the left button is held over its collider, it
 * maps the hit point to a 0-1 ratio and writes MinValue + ratio * range into the field by
 * reflection. It then reports the change. UpdateVisual reads the field back each frame to set the
 * value text and the bar ratio.
 */
using UnityEngine;
using System.Reflection;

public class DebugFieldSlider : DebugField
{
	public ProgressBar ProgressBar;
	public tk2dTextMesh LabelValue;
	public Camera UnityCamera;
	public Collider SliderCollider;
	
	public float MinValue { get; set; }
	public float MaxValue { get; set; }
	public bool RoundValueToInt { get; set; }

	private bool _sideTouched;
	private bool _grabbedCursor;

	// Use this for initialization
	void Awake()
	{
		MinValue = 0.0f;
		MaxValue = 10.0f;
		_sideTouched = false;
		// Starts true, so the first press drags directly; release resets it to false.
		_grabbedCursor = true;
	}
	
	// Update is called once per frame
	void Update()
	{
		bool movedLeftOrRight = false;
		if (Input.GetMouseButton(0))
		{
			Vector3 mousePosition = Input.mousePosition;
			Vector3 worldNear = UnityCamera.ScreenToWorldPoint(mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(worldNear, new Vector3(0, 0, 1), out hit) && hit.collider == SliderCollider)
			{
				Vector3 pointLocal = ProgressBar.Bar.transform.worldToLocalMatrix.MultiplyPoint(hit.point);
				// Maps the hit's local x between the bar's MinSize and MaxSize; with 0 and 10, x
				// 2.5 gives 0.25.
				float wantedRatio = Mathf.Clamp01((pointLocal.x - ProgressBar.MinSize)/ (ProgressBar.MaxSize - ProgressBar.MinSize));
				
				if (!_sideTouched)
				{
					float realRatio = ProgressBar.Ratio;
					// A press within 0.1 of the current ratio, or an ongoing drag, makes the bar
					// follow the pointer. Otherwise the value steps one unit toward the pointer,
					// and _sideTouched blocks further steps until release.
					if (_grabbedCursor || Mathf.Abs(wantedRatio - ProgressBar.Ratio) < 0.1f)
					{
						_grabbedCursor = true;
						realRatio = wantedRatio;
					}
					else
					{
						movedLeftOrRight = true;
						// One unit of the range; for a 0-10 range this adds plus or minus 0.1.
						realRatio += 1.0f/(MaxValue - MinValue) * Mathf.Sign(wantedRatio - ProgressBar.Ratio);
					}
				
					if (RoundValueToInt)
					{
						// Snaps to whole units: range 10, ratio 0.34 becomes 3, then 0.3.
						realRatio = Mathf.Round(realRatio * (MaxValue - MinValue)) / (MaxValue - MinValue);
					}
					realRatio = Mathf.Clamp01(realRatio);
					
					// If getter/setter are defined.
					if (_fieldInfo != null && _fieldInstance != null)
					{
						if (RoundValueToInt)
						{
							SetFieldValue(MinValue + Mathf.Round(realRatio * (MaxValue - MinValue)));
						}
						else
						{
							SetFieldValue(MinValue + realRatio * (MaxValue - MinValue));
						}
					}
				}
			}
		}
		else
		{
			_sideTouched = false;
			_grabbedCursor = false;
		}
		
		if (movedLeftOrRight)
		{
			_sideTouched = true;
		}
			
		UpdateVisual();
	}
	
	public override void UpdateVisual()
	{
		base.UpdateVisual();
		if (_fieldInfo != null && _fieldInstance != null && LabelValue != null)
		{
			LabelValue.text = _fieldInfo.GetValue(_fieldInstance).ToString();

			if (_fieldInfo.FieldType == typeof(float))
			{
				// The stored value is mapped back to 0-1; float 7.5 in a 0-10 range gives 0.75.
				ProgressBar.Ratio = Mathf.Clamp01(((float)_fieldInfo.GetValue(_fieldInstance) - MinValue) / (MaxValue - MinValue));
			}
			else if (_fieldInfo.FieldType == typeof(int))
			{
				ProgressBar.Ratio = Mathf.Clamp01(((int)_fieldInfo.GetValue(_fieldInstance) - MinValue) / (MaxValue - MinValue));
			}
			else if (_fieldInfo.FieldType == typeof(bool))
			{
				ProgressBar.Ratio = Mathf.Clamp01((bool)_fieldInfo.GetValue(_fieldInstance) ? 1.0f : 0.0f);
			}
		}
	}
	
	private void SetFieldValue(float value)
	{
		if (_fieldInfo.FieldType == typeof(float))
		{
			_fieldInfo.SetValue(_fieldInstance, value);
		}
		else if (_fieldInfo.FieldType == typeof(int))
		{
			// Int fields get the rounded value, so 3.6 is stored as 4.
			_fieldInfo.SetValue(_fieldInstance, Mathf.RoundToInt(value));
		}
		else if (_fieldInfo.FieldType == typeof(bool))
		{
			// Bool fields are true unless the value rounds to 0, so ratio 1 with range 0-1 is
			// true.
			_fieldInfo.SetValue(_fieldInstance, Mathf.RoundToInt(value) == 0 ? false : true);
		}
		if (OnChangedCallback != null)
			OnChangedCallback(FieldInfo);
	}
}
