// Stands in for UnityEngine.Screen: the size the host sets (EngineHost.SetScreenSize), 640x1136 by default.
namespace UnityEngine
{
	public static class Screen
	{
		internal static int s_Width = 640;
		internal static int s_Height = 1136;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }

		internal static void Reset()
		{
			s_Width = 640;
			s_Height = 1136;
		}
	}
}
