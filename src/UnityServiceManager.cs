using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the services made through UnityService&lt;T&gt;.Instantiate under one object that lasts across
/// scenes, and the names of those services.
/// </summary>
public class UnityServiceManager : MonoBehaviour
{
	private static UnityServiceManager _instance;

	public List<string> Services = new List<string>();

	/// <summary>
	/// Made on first use.
	/// </summary>
	public static UnityServiceManager Instance
	{
		get
		{
			if (!_instance)
			{
				GameObject managerObject = new GameObject("UnityServiceManager");
				DontDestroyOnLoad(managerObject);
				_instance = managerObject.AddComponent<UnityServiceManager>();
			}
			return _instance;
		}
	}
}
