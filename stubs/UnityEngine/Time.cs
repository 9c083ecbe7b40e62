// Stand-in for the Unity engine (UnityEngine): Time — game time that advances only when Engine.Step runs a frame.
using System;

namespace UnityEngine
{
	public static class Time
	{
		static double s_Time;
		static double s_Unscaled;
		static float s_TimeScale = 1f;
		static float s_DeltaTime;
		static float s_UnscaledDeltaTime;
		static int s_FrameCount;
		static double s_LevelLoadTime;

		/// <summary>Game time at the start of this frame (scaled).</summary>
		public static float time { get { return (float)s_Time; } }
		public static double timeAsDouble { get { return s_Time; } }
		public static float unscaledTime { get { return (float)s_Unscaled; } }
		public static double unscaledTimeAsDouble { get { return s_Unscaled; } }
		/// <summary>Unscaled game time; advances with Engine.Step, not with the wall clock.</summary>
		public static float realtimeSinceStartup { get { return (float)s_Unscaled; } }
		public static double realtimeSinceStartupAsDouble { get { return s_Unscaled; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		/// <summary>
		/// Returns the scaled delta as it is, with no smoothing, unlike Unity.
		/// </summary>
		public static float smoothDeltaTime { get { return s_DeltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>
		/// Follows the frame time here; Unity advances fixedTime in fixedDeltaTime steps.
		/// </summary>
		public static float fixedTime { get { return (float)s_Time; } }
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static int frameCount { get { return s_FrameCount; } }
		public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }

		public static float timeScale
		{
			get { return s_TimeScale; }
			set
			{
				if (value < 0f) throw new ArgumentException("Time.timeScale can't be negative");
				s_TimeScale = value;
			}
		}

		internal static void BeginFrame(float dt, int frame)
		{
			s_DeltaTime = dt * s_TimeScale;
			s_UnscaledDeltaTime = dt;
			s_FrameCount = frame;
		}

		internal static void EndFrame(float dt)
		{
			s_Time += dt * s_TimeScale;
			s_Unscaled += dt;
		}

		internal static void LevelLoaded() { s_LevelLoadTime = s_Time; }

		internal static void Reset()
		{
			s_Time = 0;
			s_Unscaled = 0;
			s_TimeScale = 1f;
			s_DeltaTime = 0f;
			s_UnscaledDeltaTime = 0f;
			s_FrameCount = 0;
			s_LevelLoadTime = 0;
		}
	}
}
