using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ExecuteInEditMode makes this component's Unity callbacks run in the editor as well as in Play
/// mode.
/// </summary>
[ExecuteInEditMode]
public class PrefabModel : MonoBehaviour {
	
#region Non-exposed Variables
	// Storage for script variables
	[HideInInspector]
	public bool TargetInited;
#endregion
	
#region Exposed Variables
	public Object PrefabTarget;
	
	// Storage container for dependencies used to ensure that assets are linked when linking the prefab
	[HideInInspector]
	public List<Object> PrefabDependencies = new List<Object>();
#endregion
}
