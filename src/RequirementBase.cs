/*
 * An abstract ScriptableObject condition whose subclasses decide IsMet, for example from level
 * progress.
 */
using UnityEngine;

[System.Serializable]
public abstract class RequirementBase : ScriptableObject {
	public abstract bool IsMet();
}
