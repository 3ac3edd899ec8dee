// Stands in for the audio toolkit's UnitySingleton<T>: the scene's one live T, found on first use.
using UnityEngine;

public class UnitySingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T _instance;

	public static T GetSingleton()
	{
		if (_instance == null)
			_instance = FindObjectOfType<T>();
		return _instance;
	}
}
