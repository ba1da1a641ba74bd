// Stand-in for Unity's Time, Application, Screen, SystemInfo, Debug, PlayerPrefs and Gizmos (UnityEngine): simulated clock, host-set device facts, logs, prefs file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>The simulated clock, advanced by Engine.Step.</summary>
	public static class Time
	{
		internal static float m_Time, m_DeltaTime, m_UnscaledTime, m_UnscaledDeltaTime, m_FixedTime, m_LevelLoadTime;
		internal static bool m_InFixed;
		public static float time => m_InFixed ? m_FixedTime : m_Time;
		public static float deltaTime => m_InFixed ? fixedDeltaTime : m_DeltaTime;
		public static float unscaledDeltaTime => m_UnscaledDeltaTime;
		public static float realtimeSinceStartup => m_UnscaledTime;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
		public static float timeSinceLevelLoad => m_Time - m_LevelLoadTime;
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

	/// <summary>Application facts and requests; the host sets paths and reads Quit/OpenURL.</summary>
	public static class Application
	{
		static string s_PersistentDataPath;
		public static string persistentDataPath
		{
			get => s_PersistentDataPath ??= Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "standin-persistent-" + Environment.ProcessId)).FullName;
			set { s_PersistentDataPath = value; PlayerPrefs.s_Values = null; }
		}
		/// <summary>Set by the host (default: StreamingAssets beside the program).</summary>
		public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		/// <summary>Set by the host (default: reachable by local network).</summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static void OpenURL(string i_Url) => Engine.OpenedURL = i_Url;
		public static void Quit() => Engine.QuitRequested = true;
		public static void ExternalCall(string i_Function, params object[] i_Args) { }
	}

	/// <summary>Screen size in pixels, set by the host.</summary>
	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
	}

	public static class SystemInfo
	{
		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
	}

	/// <summary>Logs: errors and exceptions go to stderr.</summary>
	public static class Debug
	{
		public static void LogError(object i_Message) => Console.Error.WriteLine("Error: " + i_Message);
		public static void LogException(Exception i_Exception) => Console.Error.WriteLine("Exception: " + i_Exception);
	}

	/// <summary>Small key-value store persisted to PlayerPrefs.json under persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		internal static Dictionary<string, JsonElement> s_Values;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		static Dictionary<string, JsonElement> Values => s_Values ??= File.Exists(FilePath)
			? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();

		static void Set(string i_Key, object i_Value) { Values[i_Key] = JsonSerializer.SerializeToElement(i_Value); Save(); }
		public static void SetString(string i_Key, string i_Value) => Set(i_Key, i_Value);
		public static string GetString(string i_Key, string i_Default = "") => Values.TryGetValue(i_Key, out JsonElement l_V) && l_V.ValueKind == JsonValueKind.String ? l_V.GetString() : i_Default;
		public static bool HasKey(string i_Key) => Values.ContainsKey(i_Key);
		public static void Save() { Directory.CreateDirectory(Application.persistentDataPath); File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
	}

	/// <summary>Editor drawing: nothing is drawn.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; }
		public static Matrix4x4 matrix { get; set; }
		public static void DrawWireCube(Vector3 i_Center, Vector3 i_Size) { }
		public static void DrawRay(Vector3 i_From, Vector3 i_Dir) { }
	}
}
