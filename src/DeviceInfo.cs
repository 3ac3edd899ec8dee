using UnityEngine;

public static class DeviceInfo
{
	/// <summary>
	/// Devices with this much memory (MB) or less get the low quality level and art.
	/// </summary>
	private const int kLowEndMemorySize = 1024;

	public static bool IsLowEndDevice()
	{
		return SystemInfo.systemMemorySize <= kLowEndMemorySize;
	}
}
