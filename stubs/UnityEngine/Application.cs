// Stands in for UnityEngine.Application: level loading (done by EngineHost at the end of the frame),
// persistentDataPath from the UNITY_PERSISTENT_DATA_PATH setting (by default a folder under the temp folder),
// the log callback; OpenURL only logs the address; Quit sets EngineHost.QuitRequested.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static string s_LoadedLevelName = string.Empty;
		static LogCallback s_LogCallback;
		internal static NetworkReachability s_Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		/// <summary>Reachable unless the host says otherwise (EngineHost.SetInternetReachability); even so, WWW
		/// answers any address other than this machine's with an error, as with no network.</summary>
		public static NetworkReachability internetReachability { get { return s_Reachability; } }

		public static int targetFrameRate { get; set; }

		public static string loadedLevelName { get { return s_LoadedLevelName; } }

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Path.GetTempPath(), "unity-persistent-data");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>The level loads at the end of this frame (see EngineHost.PlaceScene).</summary>
		public static void LoadLevel(string name)
		{
			EngineHost.s_PendingLevel = name;
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			EngineHost.s_PendingLevel = name;
			AsyncOperation op = new AsyncOperation();
			EngineHost.s_PendingLoads.Add(op);
			return op;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineHost.SendToAll("OnApplicationQuit", null);
			EngineHost.QuitRequested = true;
		}

		public static void RegisterLogCallback(LogCallback handler)
		{
			s_LogCallback = handler;
		}

		internal static void Logged(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = s_LogCallback;
			if (handler != null)
				handler(condition, stackTrace, type);
		}

		internal static void Reset()
		{
			s_LoadedLevelName = string.Empty;
			s_LogCallback = null;
			s_Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			targetFrameRate = 0;
		}
	}
}
