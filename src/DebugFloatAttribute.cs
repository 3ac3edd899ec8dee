/*
 * Marks a float section field; DebugMenu makes a slider from Min to Max.
 */
using System;

public class DebugFloatAttribute : Attribute
{
	public float Min;
	public float Max;
	
	public DebugFloatAttribute(float min, float max)
	{
		Min = min;
		Max = max;
	}
}
