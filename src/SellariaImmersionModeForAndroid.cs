/*
 * Turns on Android immersive mode at Awake, and again whenever the app regains focus or resumes.
 * It does this by calling a Java singleton's EnableImmersiveMode with the current Unity activity.
 * If any Java object along the way is null, the attempt ends quietly.
 */
using UnityEngine;

public class SellariaImmersionModeForAndroid : MonoBehaviour
{
	#region Singleton
	private static SellariaImmersionModeForAndroid sInstance;
	public static SellariaImmersionModeForAndroid Instance { get { return sInstance; } }
	#endregion

	private void Awake()
	{
		sInstance = this;
		EnableImmersionMode ();
	}

	private void OnApplicationFocus(bool focus)
	{
		if(focus)
		{
			EnableImmersionMode ();
		}
	}

	private void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			EnableImmersionMode();
		}
	}

	private void EnableImmersionMode()
	{
		using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			// The current Android activity, taken from Unity's player class; it is passed to the
			// Java call.
			AndroidJavaObject unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

			if (unityActivity == null)
				return;

			using (var activityJavaObject = new AndroidJavaClass("com.sellaria.immersionmode.SellariaImmersionMode"))
			{
				if (activityJavaObject == null)
					return;
				
				AndroidJavaObject javaObj = activityJavaObject.CallStatic< AndroidJavaObject > ( "instance" );
				
				if (javaObj == null)
					return;
				
				// The call is posted with runOnUiThread because Android view changes must run on
				// the UI thread.
				unityActivity.Call( "runOnUiThread", new AndroidJavaRunnable( () =>
  				{
					javaObj.Call( "EnableImmersiveMode", new object[]{ unityActivity } );
				} ) );
			}
		}
	}
}
