using UnityEngine;

/// <summary>
/// Starts the Swrve SDK with the game's Swrve config when it wakes, and gives the analytics that log
/// through it.
/// </summary>
public class SwrveService : MonoBehaviour
{
	private static SwrveService _instance;

	public SwrveSDK SDK { get; private set; }
	public SwrveAnalytics Analytics { get; private set; }

	public static SwrveService Instance { get { return _instance; } }

	private void Awake()
	{
		_instance = this;
		SwrvePlatformConfig config = ConfigPattern<SwrvePlatformConfig, UnitySwrvePlatformConfig>.Instance.Config;
		SDK = new SwrveSDK();
		SDK.Init(this, config.AppId, config.ApiKey, config.SdkConfig);
		Analytics = new SwrveAnalytics(SDK);
	}
}
