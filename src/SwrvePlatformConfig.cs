using System;
using Swrve;

/// <summary>
/// The game's Swrve settings: the app it reports to and the SDK's own config.
/// </summary>
[Serializable]
public class SwrvePlatformConfig
{
	public int AppId;
	public string ApiKey = string.Empty;
	public SwrveConfig SdkConfig = new SwrveConfig();
}

public class UnitySwrvePlatformConfig : UnityConfig<SwrvePlatformConfig>
{
}
