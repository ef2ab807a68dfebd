// Stand-in for the Unity engine's application services: the simulated clock (Time), scene loading
// (Application), PlayerPrefs kept in a real file, Resources giving blank placeholders, the log
// (Debug, to standard output) and the script attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity, the clock moves only when Advance is called with a step: realtimeSinceStartup
	/// sums those steps rather than following the wall clock, and deltaTime is the step times
	/// timeScale.
	/// </summary>
	public class Time
	{
		static float s_Time, s_DeltaTime, s_Realtime, s_TimeScale = 1f, s_FixedDeltaTime = 0.02f;
		static int s_FrameCount;

		public static float time { get { return s_Time; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float realtimeSinceStartup { get { return s_Realtime; } }
		public static int frameCount { get { return s_FrameCount; } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Math.Max(0f, value); } }
		public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = value; } }

		internal static void Advance(float dt)
		{
			s_FrameCount++;
			s_Realtime += dt;
			s_DeltaTime = dt * s_TimeScale;
			s_Time += s_DeltaTime;
		}

		internal static void Reset()
		{
			s_Time = s_DeltaTime = s_Realtime = 0f;
			s_TimeScale = 1f;
			s_FixedDeltaTime = 0.02f;
			s_FrameCount = 0;
		}
	}

	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string m_Level;
		internal float m_Progress;
		/// <summary>
		/// Unity exposes isDone as a public read-only property; here it is an internal field that
		/// scripts cannot read.
		/// </summary>
		internal bool isDone;
		public float progress { get { return m_Progress; } }
		// A scene load advances a third of the way each frame and completes on a later frame.
		internal void Advance() { m_Progress = Math.Min(0.9f, m_Progress + 0.3f); }
	}

	public class Application
	{
		internal static string s_LoadedLevelName = "";
		internal static bool s_QuitRequested;

		public static string loadedLevelName { get { return s_LoadedLevelName; } }
		public static bool isLoadingLevel { get { return Engine.s_PendingAsync != null || Engine.s_PendingLevel != null; } }
		public static ThreadPriority backgroundLoadingPriority { get; set; }
		public static SystemLanguage systemLanguage { get; internal set; }
		public static int targetFrameRate { get; set; }

		// The load happens at the end of the current frame; a later call in the same frame wins.
		public static void LoadLevel(string name) { Engine.s_PendingLevel = name; }

		public static AsyncOperation LoadLevelAsync(string name)
		{
			Engine.s_PendingAsync = new AsyncOperation { m_Level = name };
			return Engine.s_PendingAsync;
		}

		/// <summary>
		/// Unity quits the player (and ignores the call in the editor) without logging; this stub
		/// only sets a flag and writes a log line.
		/// </summary>
		public static void Quit()
		{
			s_QuitRequested = true;
			Debug.Log("Application.Quit");
		}

		internal static void Reset(string level)
		{
			s_LoadedLevelName = level;
			s_QuitRequested = false;
			systemLanguage = SystemLanguage.English;
			targetFrameRate = -1;
			backgroundLoadingPriority = ThreadPriority.Normal;
		}
	}

	/// <summary>Preferences kept in a real file: the folder named by the environment variable
	/// PLAYERPREFS_DIR, else the working folder. Every change is written through.</summary>
	public class PlayerPrefs
	{
		static Dictionary<string, object> s_Prefs;

		internal static string FilePath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("PLAYERPREFS_DIR");
				return Path.Combine(string.IsNullOrEmpty(dir) ? Directory.GetCurrentDirectory() : dir, "playerprefs.txt");
			}
		}

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (s_Prefs == null) Reload();
				return s_Prefs;
			}
		}

		internal static void Reload()
		{
			s_Prefs = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string key = Unescape(p[0]), v = Unescape(p[2]);
				if (p[1] == "i") s_Prefs[key] = int.Parse(v, CultureInfo.InvariantCulture);
				else if (p[1] == "f") s_Prefs[key] = float.Parse(v, CultureInfo.InvariantCulture);
				else s_Prefs[key] = v;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else b.Append(s[i]);
			}
			return b.ToString();
		}

		public static void Save()
		{
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Prefs)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				b.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(Escape(v)).Append('\n');
			}
			string path = FilePath;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, b.ToString(), Encoding.UTF8);
		}

		static void Set(string key, object value)
		{
			Prefs[key] = value;
			Save();
		}

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return Prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void DeleteAll()
		{
			Prefs.Clear();
			Save();
		}
	}

	/// <summary>No assets ship with the scripts, so a load gives a blank placeholder: a texture
	/// under "Textures/", a silent clip under "Sounds/" or "Music/", an empty prefab elsewhere.
	/// The same path gives the same object; the start or a test may put a real one in its place.</summary>
	public class Resources
	{
		internal static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			Object o;
			if (s_Loaded.TryGetValue(path, out o) && o) return o;
			string leaf = path.Substring(path.LastIndexOf('/') + 1);
			if (path.StartsWith("Textures/")) o = new Texture2D(1, 1);
			else if (path.StartsWith("Sounds/") || path.StartsWith("Music/")) o = new AudioClip();
			else
			{
				GameObject go = new GameObject(leaf);
				go.m_IsAsset = true;
				o = go;
			}
			o.name = leaf;
			return s_Loaded[path] = o;
		}

		/// <summary>Puts an asset at a path, in place of the blank placeholder.</summary>
		internal static void Put(string path, Object asset) { s_Loaded[path] = asset; }

		/// <summary>
		/// Returns an operation that is already done, at progress 1, whereas Unity unloads over
		/// later frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Progress = 1f, isDone = true }; }
	}

	public class Debug
	{
		public static bool isDebugBuild { get; internal set; }
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		/// <summary>
		/// The context is ignored here; Unity uses it to point at that object in the editor
		/// console.
		/// </summary>
		public static void LogError(object message, Object context) { LogError(message); }
	}

	public class TextAsset : Object
	{
		internal string m_Text;
		internal TextAsset(string text) { m_Text = text; }
		/// <summary>
		/// Unity gives the asset file's raw bytes; this stub re-encodes the stored text as UTF-8.
		/// </summary>
		public byte[] bytes { get { return Encoding.UTF8.GetBytes(m_Text); } }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		/// <summary>
		/// The menu name is dropped; Unity uses it to place the component in the editor's Add
		/// Component menu.
		/// </summary>
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_Type;
		public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
	}
}

namespace UnityEngine.UI
{
	// Graphics.cs imports this namespace and uses nothing from it.
	internal static class NamespaceMarker { }
}
