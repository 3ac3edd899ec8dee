/*
 * Button row: OnClick runs the bound Action, then reports its field to OnChangedCallback.
 */
using UnityEngine;
using System;
using System.Reflection;

public class DebugFieldButton : DebugField
{
	public Action ClickCallBack;
	
	public void OnClick()
	{
		if (ClickCallBack != null)
			ClickCallBack();
		if (OnChangedCallback != null)
			OnChangedCallback(FieldInfo);
	}
}
