/*
 * Marks a section field that DebugMenu shows as a live read-only label.
 */
using System;

public class DebugStringAttribute : Attribute
{
	public DebugStringAttribute()
	{
	}
}
