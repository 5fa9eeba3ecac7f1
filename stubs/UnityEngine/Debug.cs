// Stands in for the Unity engine API: logging, the application and its paths (a screen capture is a blank image).
using System;
using System.IO;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public static class Debug
	{
		public static void Log(object message) => Write(LogType.Log, message);
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogError(object message) => Write(LogType.Error, message);
		public static void LogAssertion(object message) => Write(LogType.Assert, message);
		public static void LogException(Exception exception)
		{
			string trace = exception.InnerException == null ? exception.StackTrace : exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace;
			for (Exception inner = exception.InnerException; inner != null; inner = inner.InnerException)
				trace = inner.GetType().Name + ": " + inner.Message + "\n" + inner.StackTrace + "\nRethrow as " + trace;
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, trace);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }

		static void Write(LogType type, object message, string stackTrace = null)
		{
			string text = message == null ? "Null" : message.ToString();
			(type == LogType.Log ? Console.Out : Console.Error).WriteLine(type == LogType.Log ? text : type + ": " + text);
			Application.Report(text, stackTrace ?? string.Empty, type);
		}
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static LogCallback logHandler;
		static LogCallback threadedLogHandler;

		public static event LogCallback logMessageReceived;

		// Where the player's data lies: set by UNITY_DATA_PATH, else "Data" beside the running program.
		public static string dataPath => Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Path.Combine(AppContext.BaseDirectory, "Data");

		// Where the player keeps files between runs: set by UNITY_PERSISTENT_DATA_PATH, else a folder in the user's local application data.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityPlayer");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static bool isPlaying => true;
		public static bool isEditor => false;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
		public static string loadedLevelName { get; internal set; } = string.Empty;

		public static void RegisterLogCallback(LogCallback handler) => logHandler = handler;
		public static void RegisterLogCallbackThreaded(LogCallback handler) => threadedLogHandler = handler;

		internal static void Report(string condition, string stackTrace, LogType type)
		{
			logHandler?.Invoke(condition, stackTrace, type);
			threadedLogHandler?.Invoke(condition, stackTrace, type);
			logMessageReceived?.Invoke(condition, stackTrace, type);
		}

		public static void OpenURL(string url) { }
		// Nothing is drawn: the capture is a blank image of the screen's size.
		public static void CaptureScreenshot(string filename, int superSize = 0) => File.WriteAllBytes(filename, new Texture2D(Screen.width * Math.Max(superSize, 1), Screen.height * Math.Max(superSize, 1)).EncodeToPNG());

		// The player quits once the frame ends: no later frame runs, and whoever runs the loop ends its run.
		public static void Quit()
		{
			EngineLoop.Broadcast("OnApplicationQuit");
			EngineLoop.quit = true;
		}

		public static void CommitSuicide(int mode) => Environment.Exit(1);
	}

	public enum ThreadPriority
	{
		BelowNormal = 1,
		High = 4
	}
}
