using UnityEngine;

/// <summary>
/// A config asset: the plain config it holds, as ConfigPattern serves it.
/// </summary>
public class UnityConfig<TConfig> : ScriptableObject
{
	public TConfig Config;
}
