// Stands in for UnityEngine.Time: the frame clock, advanced by EngineHost.Frame (not by the wall clock).
namespace UnityEngine
{
	public static class Time
	{
		static float s_Time;
		static float s_DeltaTime;
		static float s_UnscaledDeltaTime;
		static float s_Realtime;
		static int s_FrameCount;
		internal static float s_FixedAccumulator;
		internal static bool s_InFixedUpdate;

		/// <summary>Scaled seconds since the start.</summary>
		public static float time { get { return s_Time; } }

		/// <summary>Scaled seconds of this frame (fixedDeltaTime inside FixedUpdate).</summary>
		public static float deltaTime { get { return s_InFixedUpdate ? fixedDeltaTime : s_DeltaTime; } }

		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }

		/// <summary>Unscaled seconds since the start (the sum of the frames' times).</summary>
		public static float realtimeSinceStartup { get { return s_Realtime; } }

		public static int frameCount { get { return s_FrameCount; } }

		public static float timeScale { get; set; }
		public static float fixedDeltaTime { get; set; }
		public static float maximumDeltaTime { get; set; }

		static Time()
		{
			Reset();
		}

		internal static void Advance(float delta)
		{
			s_UnscaledDeltaTime = delta;
			s_DeltaTime = System.Math.Min(delta, maximumDeltaTime) * timeScale;
			s_Time += s_DeltaTime;
			s_Realtime += delta;
			s_FrameCount++;
		}

		internal static void Reset()
		{
			s_Time = s_DeltaTime = s_UnscaledDeltaTime = s_Realtime = s_FixedAccumulator = 0f;
			s_FrameCount = 0;
			s_InFixedUpdate = false;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
		}
	}
}
