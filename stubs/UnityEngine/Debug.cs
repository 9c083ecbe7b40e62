// Stand-in for the Unity engine (UnityEngine): Debug — every log call writes one line to standard error.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		static readonly object s_Lock = new object();

		/// <summary>
		/// Always true in this stub, while Unity returns false in a non-development player build.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		/// <summary>Raised for every line written (type, message); hosts and tests may listen.</summary>
		public static event Action<LogType, string> LogWritten;

		static void Write(LogType type, string message)
		{
			// Line breaks are flattened to spaces so each message stays on one line, whereas Unity
			// keeps multi-line messages intact.
			string line = (message ?? "Null").Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
			string prefix;
			switch (type)
			{
				case LogType.Warning: prefix = "[Warning] "; break;
				case LogType.Error: prefix = "[Error] "; break;
				case LogType.Assert: prefix = "[Assert] "; break;
				case LogType.Exception: prefix = "[Exception] "; break;
				default: prefix = "[Log] "; break;
			}
			lock (s_Lock)
				Console.Error.WriteLine(prefix + line);
			Action<LogType, string> h = LogWritten;
			if (h != null) h(type, line);
		}

		static string Str(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Write(LogType.Log, Str(message)); }
		/// <summary>
		/// The context object is ignored here, while Unity uses it to link the message to that
		/// object in the Editor console.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, Str(message)); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, Str(message)); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, Str(message)); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, Str(message)); }
		public static void LogError(object message, Object context) { Write(LogType.Error, Str(message)); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception == null ? "Null" : exception.ToString()); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }

		public static void LogAssertion(object message) { Write(LogType.Assert, Str(message)); }
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Str(message)); }
		public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message); }

		/// <summary>
		/// Drawing calls do nothing in this stub, where Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		/// <summary>
		/// Does nothing here, while Unity pauses the Editor.
		/// </summary>
		public static void Break() { }
	}
}
