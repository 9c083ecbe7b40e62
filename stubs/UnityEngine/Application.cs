// Stand-in for the Unity engine (UnityEngine): Application, RuntimePlatform, SystemInfo — player settings held in memory; OpenURL/Quit are logged.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum SystemLanguage
	{
		English = 10,
		Unknown = 42
	}

	public static class Application
	{
		public static bool isShowingSplashScreen { get { return false; } }
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return false; } }
		public static bool isFocused { get { return true; } }
		/// <summary>
		/// Fixed at LinuxPlayer; Unity reports the platform the game actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string version { get; set; } = "1.0";
		public static string unityVersion { get { return "5.6.0f3"; } }
		public static string productName { get; set; } = "Darts";
		public static string companyName { get; set; } = "";
		public static string identifier { get; set; } = "com.darts.game";
		public static string bundleIdentifier { get { return identifier; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>The host's data folder (Engine.DataPath).</summary>
		public static string persistentDataPath
		{
			get
			{
				// Built from the host's Engine.DataPath and created if absent; Unity returns a
				// per-platform folder.
				string p = Path.GetFullPath(Engine.DataPath);
				Directory.CreateDirectory(p);
				return p;
			}
		}

		public static string temporaryCachePath
		{
			get
			{
				string p = Path.Combine(Path.GetFullPath(Engine.DataPath), "cache");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		/// <summary>Logs the URL (no browser here).</summary>
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		/// <summary>Logged; sets Engine.QuitRequested for the host.</summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Engine.QuitRequested = true;
		}

		/// <summary>
		/// The exit code is ignored; Unity returns it from the player on Windows, Mac and Linux.
		/// </summary>
		public static void Quit(int exitCode) { Quit(); }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get; set; } = "stand-in-device-0001";
		public static string deviceModel { get { return "StandIn"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int systemMemorySize { get { return 4096; } }
		public static bool supportsGyroscope { get { return false; } }
	}
}
