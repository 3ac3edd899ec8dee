/*
 * Marks an int section field; DebugMenu makes a whole-number slider from Min to Max.
 */
using System;

public class DebugIntAttribute : Attribute
{
	public int Min;
	public int Max;
	
	public DebugIntAttribute(int min, int max)
	{
		Min = min;
		Max = max;
	}
}
