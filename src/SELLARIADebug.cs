#define SELLARIA_DEBUG_ON

using UnityEngine;
using System.Runtime.InteropServices;
using System;

public class SELLARIADebug : MonoBehaviour 
{
#if UNITY_IPHONE
	[DllImport ("__Internal")]
	extern static private void _Logger (string fmt);
	#endif
	
	static string sTag = "HomeJam - ";
	
	static float siOSVersion = -1;
	
	static float GetiOSVersion()
	{
		if(siOSVersion < 0)
		{
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				string versionToken = "iPhone OS ";
				string strippedString = SystemInfo.operatingSystem.Replace(versionToken, string.Empty);
				float.TryParse(strippedString.Substring(0, 1), out siOSVersion);
			}
			else
			{
				siOSVersion = 0;
			}
		}
		
		return siOSVersion;
	}
	
	static bool UseiOSNativeLog()
	{
		return GetiOSVersion() >= 7.0f;
	}
	
	static void iOSNativeLog(string msg)
	{
#if UNITY_IPHONE
		_Logger(msg);
#endif
	}
	
	[System.Diagnostics.Conditional("SELLARIA_DEBUG_ON")]
	public static void Break()
	{
		Debug.Break();
	}
	
	[System.Diagnostics.Conditional("SELLARIA_DEBUG_ON")]
	public static void Clear()
	{
		Debug.ClearDeveloperConsole();
	}
	
	[System.Diagnostics.Conditional("SELLARIA_DEBUG_ON")]
	public static void Log(string msg)
	{
		if(UseiOSNativeLog())
		{
			iOSNativeLog(sTag + msg);
		}
		else
		{
			Debug.Log(sTag + msg);
		}
	}
	
	[System.Diagnostics.Conditional("SELLARIA_DEBUG_ON")]
	public static void LogWarning(string msg)
	{
		if(UseiOSNativeLog())
		{
			iOSNativeLog(sTag + "<---- Warning! ----> " + msg);
		}
		else
		{
			Debug.LogWarning(sTag + msg);
		}
	}
	
	[System.Diagnostics.Conditional("SELLARIA_DEBUG_ON")]
	public static void LogError(string msg)
	{
		if(UseiOSNativeLog())
		{
			iOSNativeLog(sTag + "<---- Error! ----> " + msg);
		}
		else
		{
			Debug.LogError(sTag + msg);
		}
	}
	
	[System.Diagnostics.Conditional("SELLARIA_DEBUG_ON")]
	public static void AssertLog(bool condition, string msg)
	{
		if(!condition)
		{
		}
	}
	
	[System.Diagnostics.Conditional("SELLARIA_DEBUG_ON")]
	public static void AssertWarning(bool condition, string msg)
	{
		if(!condition)
		{
		}
	}
	
	[System.Diagnostics.Conditional("SELLARIA_DEBUG_ON")]
	public static void AssertError(bool condition, string msg)
	{
		if(!condition)
		{
		}
	}
	
	[System.Diagnostics.Conditional("SELLARIA_DEBUG_ON")]
	public static void DrawLine( Vector3 start, Vector3 end, 
								float duration = 0, bool depthTest = true) {
		Debug.DrawLine(start, end, Color.white, duration, depthTest);
	}
	
	[System.Diagnostics.Conditional("SELLARIA_DEBUG_ON")]
	public static void DrawLine( Vector3 start, Vector3 end, Color color,
							float duration = 0, bool depthTest = true) {
		Debug.DrawLine(start, end, color, duration, depthTest);
	}

	[System.Diagnostics.Conditional("SELLARIA_DEBUG_ON")]
	public static void DrawRay( Vector3 start, Vector3 end, float duration = 0, bool depthTest = true) {
		Debug.DrawRay(start, end, Color.white, duration, depthTest);
	}
	
	[System.Diagnostics.Conditional("SELLARIA_DEBUG_ON")]
	public static void DrawRay( Vector3 start, Vector3 end, Color color,
							float duration = 0, bool depthTest = true) {
		Debug.DrawRay(start, end, color, duration, depthTest);
	}
}
