// Stand-in for the Unity engine: Application (paths, platform, quit) and PlayerPrefs (kept in a file under the data folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { Japanese = 22, English = 10, Chinese = 6, Korean = 23, Unknown = 43 }
	public enum ApplicationInstallMode { Unknown, Store, DeveloperBuild, Adhoc, Enterprise, Editor }

	public static class Application
	{
		private static string s_DataPath;
		/// <summary>The data folder: set by Start/ or a test (Engine host setting); else UNITY_DATA_PATH, else a temp folder.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_DataPath == null) SetPersistentDataPath(Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "cmt-data"));
				return s_DataPath;
			}
		}
		/// <summary>Host setting: points persistentDataPath (and PlayerPrefs) at a folder.</summary>
		public static void SetPersistentDataPath(string path)
		{
			s_DataPath = Path.GetFullPath(path);
			Directory.CreateDirectory(s_DataPath);
			PlayerPrefs.Forget();
		}
		public static string temporaryCachePath { get { string p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string streamingAssetsPath { get { return Path.Combine(Resources.Folder, "StreamingAssets"); } }
		/// <summary>The platform the game believes it runs on (UNITY_PLATFORM, default Android: a mobile game).</summary>
		public static RuntimePlatform platform = Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.Android;
		/// <summary>
		/// These are always false, true and true here, whereas Unity reports the real editor, play
		/// and focus state.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static bool isFocused { get { return true; } }
		public static string version = "1.0.0";
		public static string identifier = "com.example.game";
		public static string productName = "Game";
		public static string companyName = "";
		public static string unityVersion { get { return "stand-in"; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
		/// <summary>
		/// The language is always Japanese and the network always local here, unlike Unity, which
		/// reports the device's language and connection.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static ApplicationInstallMode installMode { get { return ApplicationInstallMode.Store; } }
		public static readonly List<string> OpenedUrls = new List<string>();

		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void RaiseLog(string c, string st, LogType t) { logMessageReceived?.Invoke(c, st, t); }

		public static void Quit() { Engine.Quit(); }
		/// <summary>
		/// The exit code is ignored.
		/// </summary>
		public static void Quit(int exitCode) { Engine.Quit(); }
		/// <summary>
		/// The address is recorded and logged instead of being opened as Unity does.
		/// </summary>
		public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, JsonElement> s_Values;
		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void Forget() { s_Values = null; }
		private static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_Values = File.Exists(FilePath)
					? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, JsonElement>()
					: new Dictionary<string, JsonElement>();
				return s_Values;
			}
		}
		/// <summary>
		/// Every change is written to the file at once, whereas Unity keeps changes in memory until
		/// Save or quit.
		/// </summary>
		private static void Set(string key, object v) { Values[key] = JsonSerializer.SerializeToElement(v); Save(); }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
	}
}
