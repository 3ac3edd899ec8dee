using UnityEngine;

/// <summary>
/// A service component: Instantiate makes it once, on its own object under the UnityServiceManager,
/// and registers its name there. Instance is that service, or null while there is none.
/// </summary>
public class UnityService<T> : MonoBehaviour where T : Component
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType<T>();
			}
			return _instance;
		}
	}

	public static T Instantiate()
	{
		string serviceName = typeof(T).Name;
		GameObject serviceObject = new GameObject(serviceName);
		serviceObject.transform.parent = UnityServiceManager.Instance.transform;
		_instance = serviceObject.AddComponent<T>();
		UnityServiceManager.Instance.Services.Add(serviceName);
		return _instance;
	}
}
