/*
 * Base class for data assets. It records the asset a runtime copy was cloned from and whether the
 * copy was changed, so Database can restore it.
 */
using UnityEngine;

public class DataPage : ScriptableObject
{
	#region properties

	public DataPage OriginalPage { get; set; }

	public bool IsDirty { get; protected set; }

	#endregion
	
	#region methods
	
	public void SetDirty() 
	{ 
		IsDirty = true; 
	}

	protected virtual void OnEnable() 
	{ 
		IsDirty = false; 
	}
	
	#endregion
}
