// Stand-in for Unity's engine (UnityEngine): Time, Debug, Application, Random, PlayerPrefs, Screen,
// Input and the attributes scripts use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		private static float s_time;
		private static float s_deltaTime;
		private static float s_unscaledDeltaTime;
		private static float s_realtime;
		private static int s_frameCount;
		private static float s_timeScale = 1f;

		public static float time { get { return s_time; } }
		public static float deltaTime { get { return s_deltaTime; } }
		public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
		public static float realtimeSinceStartup { get { return s_realtime; } }
		public static int frameCount { get { return s_frameCount; } }

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = Mathf.Max(0f, value); }
		}

		internal static void Advance(float frameTime)
		{
			s_frameCount++;
			s_unscaledDeltaTime = frameTime;
			s_realtime += frameTime;
			s_deltaTime = frameTime * s_timeScale;
			s_time += s_deltaTime;
		}

		internal static void Reset()
		{
			s_time = 0f;
			s_deltaTime = 0f;
			s_unscaledDeltaTime = 0f;
			s_realtime = 0f;
			s_frameCount = 0;
			s_timeScale = 1f;
		}
	}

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
		private static void Write(LogType type, string message, string stackTrace)
		{
			string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
			Console.WriteLine(prefix + message);
			Application.Notify(message, stackTrace, type);
		}

		private static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message) { Write(LogType.Log, Text(message), ""); }
		public static void Log(object message, Object context) { Write(LogType.Log, Text(message), ""); }
		public static void LogWarning(object message) { Write(LogType.Warning, Text(message), ""); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, Text(message), ""); }
		public static void LogError(object message) { Write(LogType.Error, Text(message), ""); }
		public static void LogError(object message, Object context) { Write(LogType.Error, Text(message), ""); }
		public static void LogException(Exception exception)
		{
			LogException(exception, null);
		}

		public static void LogException(Exception exception, Object context)
		{
			if (exception == null)
				return;
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
			Console.WriteLine(exception.StackTrace);
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum SystemLanguage
	{
		Afrikaans = 0,
		Arabic = 1,
		Basque = 2,
		Belarusian = 3,
		Bulgarian = 4,
		Catalan = 5,
		Chinese = 6,
		Czech = 7,
		Danish = 8,
		Dutch = 9,
		English = 10,
		Estonian = 11,
		Faroese = 12,
		Finnish = 13,
		French = 14,
		German = 15,
		Greek = 16,
		Hebrew = 17,
		Hugarian = 18,
		Hungarian = 18,
		Icelandic = 19,
		Indonesian = 20,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Latvian = 24,
		Lithuanian = 25,
		Norwegian = 26,
		Polish = 27,
		Portuguese = 28,
		Romanian = 29,
		Russian = 30,
		SerboCroatian = 31,
		Slovak = 32,
		Slovenian = 33,
		Spanish = 34,
		Swedish = 35,
		Thai = 36,
		Turkish = 37,
		Ukrainian = 38,
		Vietnamese = 39,
		Unknown = 40
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		private static readonly List<LogCallback> s_logCallbacks = new List<LogCallback>();
		internal static bool s_quitRequested;

		public static string persistentDataPath { get { return Engine.s_persistentDataPath; } }
		public static string streamingAssetsPath { get { return Engine.s_streamingAssetsPath; } }
		// The player's data folder: the streaming assets sit in dataPath + "/StreamingAssets".
		public static string dataPath
		{
			get
			{
				string s = Engine.s_streamingAssetsPath.TrimEnd('/', '\\');
				string parent = Path.GetDirectoryName(s);
				return string.IsNullOrEmpty(parent) ? s : parent;
			}
		}

		public static bool isEditor { get { return false; } }
		public static bool isLoadingLevel { get { return Engine.s_isLoadingLevel; } }
		/// <summary>
		/// Unity reports the device's language, but this stub always gives English.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		/// <summary>
		/// Unity reports the device's actual connection, NotReachable included, but this stub
		/// always reports a local network.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		public static RuntimePlatform platform
		{
			get
			{
				// Unity reports the platform the player runs on, but this stub maps the host OS to
				// a desktop player, so it never gives Android or IPhonePlayer.
				if (OperatingSystem.IsWindows())
					return RuntimePlatform.WindowsPlayer;
				if (OperatingSystem.IsMacOS())
					return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		public static string loadedLevelName { get { return Engine.s_loadedLevelName; } }
		public static void LoadLevel(string name) { Engine.LoadLevel(name, false, false); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.LoadLevel(levelName, false, true); }
		public static void LoadLevelAdditive(string name) { Engine.LoadLevel(name, true, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return Engine.LoadLevel(levelName, true, true); }
		public static void OpenURL(string url)
		{
			// Unity hands the URL to the system's browser or handler, but this stub only prints
			// it.
			Console.WriteLine("Application.OpenURL: " + url);
		}

		// A player quits after the frame; the stand-in sends OnApplicationQuit and notes it.
		public static void Quit()
		{
			Console.WriteLine("Application.Quit");
			if (s_quitRequested)
				return;
			s_quitRequested = true;
			Engine.SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		public static void RegisterLogCallback(LogCallback handler)
		{
			s_logCallbacks.Clear();
			if (handler != null)
				s_logCallbacks.Add(handler);
		}

		internal static void Notify(string condition, string stackTrace, LogType type)
		{
			foreach (LogCallback cb in s_logCallbacks.ToArray())
			{
				try
				{
					cb(condition, stackTrace, type);
				}
				catch (Exception e)
				{
					Console.WriteLine("Exception in log callback: " + e);
				}
			}
		}
	}

	public static class Random
	{
		private static System.Random s_random = new System.Random();
		private static int s_seed = Environment.TickCount;

		public static int seed
		{
			get { return s_seed; }
			set
			{
				s_seed = value;
				// Unity's generator is not System.Random, so the same seed gives a different
				// sequence here than in Unity; only the ranges match.
				s_random = new System.Random(value);
			}
		}

		// In [0, 1], both ends included.
		public static float value
		{
			get { return s_random.Next(0, 16777217) / 16777216f; }
		}

		// min included, max excluded.
		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			if (min < max)
				return min + (int)(((uint)s_random.Next() | ((uint)s_random.Next(2) << 31)) % (uint)(max - min));
			return max + 1 + (int)((uint)s_random.Next() % (uint)(min - max));
		}

		// min and max included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}
	}

	// Kept in a file (PlayerPrefs.txt) under persistentDataPath.
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> s_values;

		private static string FilePath
		{
			get { return Path.Combine(Engine.s_persistentDataPath, "PlayerPrefs.txt"); }
		}

		internal static void Unload()
		{
			s_values = null;
		}

		private static Dictionary<string, object> Values
		{
			get
			{
				if (s_values == null)
				{
					s_values = new Dictionary<string, object>();
					try
					{
						if (Engine.s_persistentDataPath.Length > 0 && File.Exists(FilePath))
						{
							foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
							{
								string[] parts = line.Split('\t');
								if (parts.Length != 3)
									continue;
								string key = Unescape(parts[1]);
								string v = Unescape(parts[2]);
								if (parts[0] == "i")
									s_values[key] = int.Parse(v, CultureInfo.InvariantCulture);
								else if (parts[0] == "f")
									s_values[key] = float.Parse(v, CultureInfo.InvariantCulture);
								else
									s_values[key] = v;
							}
						}
					}
					catch (Exception e)
					{
						Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message);
					}
				}
				return s_values;
			}
		}

		private static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else
				{
					sb.Append(s[i]);
				}
			}
			return sb.ToString();
		}

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }

		public static void Save()
		{
			if (Engine.s_persistentDataPath.Length == 0)
				return;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			try
			{
				Directory.CreateDirectory(Engine.s_persistentDataPath);
				File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs: could not write " + FilePath + ": " + e.Message);
			}
		}
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
		Landscape = 3
	}

	public static class Screen
	{
		/// <summary>
		/// Unity reports the real screen or window size, but this stub always reports 1280 by 720.
		/// </summary>
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		/// <summary>
		/// Setting orientation in Unity rotates the screen, but this stub only stores the value.
		/// </summary>
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
	}

	// No keyboard, mouse or touch on the stand-in: nothing is ever pressed.
	public static class Input
	{
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyDown(string name) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetKeyUp(string name) { return false; }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index)
		{
			throw new ArgumentException("Index out of bounds.");
		}
	}

	public sealed class SerializeField : Attribute
	{
	}

	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public Type m_Type1;
		public Type m_Type2;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
			m_Type2 = requiredComponent3;
		}
	}
}
