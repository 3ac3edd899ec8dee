// Stands in for UnityEngine.Input: the state the host sets through EngineHost (mouse, buttons, keys,
// touches, acceleration). "Down" and "up" last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static Vector3 s_MousePosition;
		internal static readonly bool[] s_Held = new bool[3];
		internal static readonly bool[] s_Down = new bool[3];
		internal static readonly bool[] s_Up = new bool[3];
		internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
		internal static Touch[] s_Touches = new Touch[0];
		internal static Vector3 s_Acceleration;

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static Vector3 acceleration { get { return s_Acceleration; } }
		public static int touchCount { get { return s_Touches.Length; } }

		public static bool GetMouseButton(int button) { return s_Held[button]; }
		public static bool GetMouseButtonDown(int button) { return s_Down[button]; }
		public static bool GetMouseButtonUp(int button) { return s_Up[button]; }
		public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
		public static Touch GetTouch(int index) { return s_Touches[index]; }

		internal static void EndFrame()
		{
			for (int i = 0; i < 3; i++)
				s_Down[i] = s_Up[i] = false;
			s_KeysDown.Clear();
		}

		internal static void Reset()
		{
			EndFrame();
			for (int i = 0; i < 3; i++)
				s_Held[i] = false;
			s_MousePosition = Vector3.zero;
			s_Touches = new Touch[0];
			s_Acceleration = Vector3.zero;
		}
	}
}
