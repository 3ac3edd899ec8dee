/*
 * Base component for one generated debug-menu row, bound by reflection to a field of an object.
 * Setting FieldInfo or FieldInstance redraws the row at once, so FieldInfo must be set first
 * whenever LabelName exists.
 */
using UnityEngine;
using System;
using System.Reflection;

public class DebugField : MonoBehaviour
{
	public tk2dTextMesh LabelName;
	
	protected FieldInfo _fieldInfo;
	public FieldInfo FieldInfo
	{
		get { return _fieldInfo; }
		set 
		{ 
			_fieldInfo = value;
			UpdateVisual();			
		}
	}
	
	protected object _fieldInstance;
	public object FieldInstance
	{
		get { return _fieldInstance; }
		set 
		{ 
			_fieldInstance = value; 
			UpdateVisual();
		}
	}
	
	/// <summary>
	/// Receives this row's FieldInfo after a click or value change; DebugMenu wires it to the
	/// section's OnValueChanged.
	/// </summary>
	public Action<FieldInfo> OnChangedCallback { get; set; }
	
	// Height of the UI primitive.
	public float Height;
	
	public virtual void UpdateVisual()
	{
		if (LabelName != null)
		{
			LabelName.text = _fieldInfo.Name;
		}
	}
}
