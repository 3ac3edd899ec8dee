/*
 * Abstract level restriction that reports whether its limit is hit, gives a failure message and a
 * near-limit critical state, and can be reset.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

// Restrictions
// - Move Count
// - Time Trials


[Serializable]
public abstract class RestrictionBase
{
	public abstract bool IsEnabled();
	
	public abstract string FailMessage();
	
	public abstract bool IsCritical();

	public abstract void Reset();
}
