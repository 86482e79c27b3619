// Stand-in for UnityEngine.Time (Unity is not available here): frame times from the real clock
// (a Stopwatch); the frame loop in StandIn/Runtime.cs advances them once per frame.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch s_clock = Stopwatch.StartNew();
		static float s_timeScale = 1f;

		/// <summary>Scaled time at the start of this frame.</summary>
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float smoothDeltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float fixedDeltaTime { get; set; }
		public static float maximumDeltaTime { get; set; }
		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}

		public static float realtimeSinceStartup { get { return (float)s_clock.Elapsed.TotalSeconds; } }

		static Time() { fixedDeltaTime = 0.02f; maximumDeltaTime = 1f / 3f; }

		/// <summary>Starts a new frame: reads the clock and advances the times.</summary>
		internal static void BeginFrame()
		{
			float now = realtimeSinceStartup;
			float unscaled = frameCount == 0 ? 0f : now - unscaledTime;
			if (frameCount == 0) unscaledTime = now;
			unscaledDeltaTime = unscaled;
			unscaledTime = now;
			float scaled = unscaled * s_timeScale;
			if (scaled > maximumDeltaTime) scaled = maximumDeltaTime;
			deltaTime = scaled;
			time += scaled;
			smoothDeltaTime = smoothDeltaTime == 0f ? scaled : smoothDeltaTime * 0.8f + scaled * 0.2f;
			frameCount++;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = smoothDeltaTime = 0f;
			unscaledTime = realtimeSinceStartup;
			frameCount = 0;
			s_timeScale = 1f;
		}
	}
}
