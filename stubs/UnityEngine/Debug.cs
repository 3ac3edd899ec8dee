// Stands in for UnityEngine.Debug: logs go to the console (and to Application.RegisterLogCallback's handler);
// drawing calls do nothing.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write(message, LogType.Log, null); }
		public static void LogWarning(object message) { Write(message, LogType.Warning, null); }
		public static void LogError(object message) { Write(message, LogType.Error, null); }

		internal static void LogException(Exception e)
		{
			Write(e.GetType().Name + ": " + e.Message, LogType.Exception, e.StackTrace);
		}

		/// <summary>
		/// Does nothing in this stub, while Unity pauses the editor.
		/// </summary>
		public static void Break() { }
		/// <summary>
		/// Does nothing in this stub, while Unity clears the developer console of a development
		/// build.
		/// </summary>
		public static void ClearDeveloperConsole() { }

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }

		static void Write(object message, LogType type, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			switch (type)
			{
				case LogType.Log: Console.WriteLine(text); break;
				case LogType.Warning: Console.WriteLine("Warning: " + text); break;
				default: Console.WriteLine(type + ": " + text + (stackTrace != null ? Environment.NewLine + stackTrace : "")); break;
			}
			Application.Logged(text, stackTrace ?? string.Empty, type);
		}
	}
}
