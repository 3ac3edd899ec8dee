/*
 * Marks an Action field of a section; DebugMenu turns it into a button.
 */
using System;

public class DebugActionAttribute : Attribute
{
	public DebugActionAttribute()
	{
	}
}
