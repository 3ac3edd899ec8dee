/*
 * Read-only row that each frame overwrites LabelName with the bound field's current value via
 * ToString.
 */
using UnityEngine;

public class DebugFieldLabel : DebugField
{
	// Update is called once per frame
	void Update()
	{
		UpdateVisual();
	}
	
	public override void UpdateVisual()
	{
		if (LabelName != null && _fieldInfo != null && _fieldInstance != null)
		{
			LabelName.text = _fieldInfo.GetValue(_fieldInstance).ToString();
		}
	}
}
