// Stand-in for the Unity engine: Time (fixed frame steps from Engine) and Debug (log lines to Engine.LogWriter).
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		private static Stopwatch s_Clock = Stopwatch.StartNew();
		private static float s_UnscaledDelta;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float maximumDeltaTime = 0.3333333f;
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float deltaTime { get { return s_UnscaledDelta * timeScale; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDelta; } }
		/// <summary>
		/// No smoothing here; this is the plain deltaTime.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		/// <summary>
		/// This follows time in this stub; Unity's fixedTime moves only in fixedDeltaTime steps.
		/// </summary>
		public static float fixedTime { get { return time; } }
		public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }
		public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }
		public static int frameCount { get { return Engine.FrameCount; } }
		private static float s_LevelLoadTime;

		internal static void Advance(float dt)
		{
			s_UnscaledDelta = dt;
			time += dt * timeScale;
			unscaledTime += dt;
		}
		internal static void LevelLoaded() { s_LevelLoadTime = time; }
		internal static void ResetClock() { time = 0f; unscaledTime = 0f; s_UnscaledDelta = 0f; timeScale = 1f; s_LevelLoadTime = 0f; }
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		/// <summary>
		/// Always true in this stub; Unity gives true only in the editor or a development build.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		public static bool developerConsoleVisible { get; set; }
		public static void Log(object message) { Engine.Log(LogType.Log, Str(message)); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Engine.Log(LogType.Warning, Str(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Engine.Log(LogType.Error, Str(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { Engine.Log(LogType.Exception, exception.ToString()); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void LogAssertion(object message) { Engine.Log(LogType.Assert, Str(message)); }
		public static void Assert(bool condition) { if (!condition) Engine.Log(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Engine.Log(LogType.Assert, Str(message)); }
		/// <summary>
		/// Empty in this stub, as are the draw calls below; Unity pauses the editor here and draws
		/// lines in the scene view.
		/// </summary>
		public static void Break() { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		private static string Str(object o) { return o == null ? "Null" : o.ToString(); }
	}
}
