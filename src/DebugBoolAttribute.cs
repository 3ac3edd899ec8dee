/*
 * Marks a bool section field; DebugMenu shows it as a 0-to-1 slider.
 */
using System;

public class DebugBoolAttribute : Attribute
{
	public DebugBoolAttribute()
	{
	}
}
