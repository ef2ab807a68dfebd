// Stand-in for Steamworks.NET (an old surface: GetQuota takes ints), namespace Steamworks.
// Does: SteamAPI.Init succeeds; RestartAppIfNecessary answers from the app id alone (0 = no app,
// nothing to relaunch -> false; any other id -> true, as no Steam client is here to relaunch through);
// callbacks queued with the internal Callback<T>.Post are delivered to every Callback<T> made with
// Create, on the next SteamAPI.RunCallbacks; SteamRemoteStorage keeps real files in a folder
// (STEAM_CLOUD_DIR, else PLAYERPREFS_DIR/steamcloud, else ./steamcloud, created on first write);
// SteamUserStats keeps stats and achievements in memory.
// Doesn't: talk to a Steam client, check licences or ownership, load a stats schema (any name is
// accepted), sync anything anywhere, or post callbacks on its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Steamworks
{
	public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

	public struct AppId_t
	{
		internal readonly uint m_AppId;
		internal AppId_t(uint value) { m_AppId = value; }
		public static explicit operator AppId_t(uint value) { return new AppId_t(value); }
	}

	public struct GameOverlayActivated_t
	{
		public byte m_bActive;
	}

	public static class Packsize { public static bool Test() { return true; } }

	public static class DllCheck { public static bool Test() { return true; } }

	public static class SteamAPI
	{
		static readonly object gate = new object();
		static readonly Queue<Action> pending = new Queue<Action>();
		static readonly List<Action> clearRegistrations = new List<Action>();

		internal static bool Initialized { get; private set; }

		public static bool Init() { Initialized = true; return true; }

		public static bool RestartAppIfNecessary(AppId_t unOwnAppID) { return unOwnAppID.m_AppId != 0u; }

		/// <summary>Delivers every callback queued so far (ones queued during delivery wait for the next call).</summary>
		public static void RunCallbacks()
		{
			Action[] batch;
			lock (gate) { batch = pending.ToArray(); pending.Clear(); }
			foreach (Action a in batch) a();
		}

		public static void Shutdown()
		{
			Initialized = false;
			lock (gate) pending.Clear();
		}

		internal static void Enqueue(Action dispatch) { lock (gate) pending.Enqueue(dispatch); }

		internal static void OnReset(Action clear) { lock (gate) clearRegistrations.Add(clear); }

		/// <summary>Back to a fresh process: not initialised, no queued or registered callbacks, no stats.</summary>
		internal static void Reset()
		{
			Action[] clears;
			lock (gate) { Initialized = false; pending.Clear(); clears = clearRegistrations.ToArray(); }
			foreach (Action c in clears) c();
			SteamUserStats.Reset();
		}
	}

	public sealed class Callback<T> where T : struct
	{
		public delegate void DispatchDelegate(T param);

		static readonly List<Callback<T>> registered = new List<Callback<T>>();
		readonly DispatchDelegate func;

		static Callback() { SteamAPI.OnReset(() => { lock (registered) registered.Clear(); }); }

		Callback(DispatchDelegate func) { this.func = func; }

		public static Callback<T> Create(DispatchDelegate func)
		{
			if (func == null) throw new ArgumentNullException(nameof(func));
			var cb = new Callback<T>(func);
			lock (registered) registered.Add(cb);
			return cb;
		}

		/// <summary>Queues a callback value; the next SteamAPI.RunCallbacks hands it to every registered Callback&lt;T&gt;.</summary>
		internal static void Post(T value)
		{
			SteamAPI.Enqueue(() =>
			{
				Callback<T>[] targets;
				lock (registered) targets = registered.ToArray();
				foreach (Callback<T> cb in targets) cb.func(value);
			});
		}

		internal void Unregister() { lock (registered) registered.Remove(this); }
	}

	public static class SteamRemoteStorage
	{
		internal const int QuotaBytes = 100 * 1024 * 1024;

		internal static string Folder
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("STEAM_CLOUD_DIR");
				if (!string.IsNullOrEmpty(dir)) return dir;
				string prefs = Environment.GetEnvironmentVariable("PLAYERPREFS_DIR");
				return Path.Combine(string.IsNullOrEmpty(prefs) ? Directory.GetCurrentDirectory() : prefs, "steamcloud");
			}
		}

		// Cloud names are flat: anything with a folder part, or empty, is refused.
		static string PathOf(string pchFile)
		{
			if (string.IsNullOrEmpty(pchFile) || Path.GetFileName(pchFile) != pchFile || pchFile == "." || pchFile == "..") return null;
			return Path.Combine(Folder, pchFile);
		}

		public static bool FileExists(string pchFile)
		{
			string path = PathOf(pchFile);
			return path != null && File.Exists(path);
		}

		public static int GetFileSize(string pchFile)
		{
			return FileExists(pchFile) ? (int)new FileInfo(PathOf(pchFile)).Length : 0;
		}

		/// <summary>Reads up to cubDataToRead bytes (no more than the buffer holds) and returns how many were read.</summary>
		public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
		{
			if (pvData == null || cubDataToRead <= 0 || !FileExists(pchFile)) return 0;
			byte[] all = File.ReadAllBytes(PathOf(pchFile));
			int n = Math.Min(Math.Min(cubDataToRead, pvData.Length), all.Length);
			Array.Copy(all, pvData, n);
			return n;
		}

		/// <summary>Replaces the file with the first cubData bytes; false if they don't fit the buffer or the quota.</summary>
		public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
		{
			string path = PathOf(pchFile);
			if (path == null || pvData == null || cubData < 0 || cubData > pvData.Length) return false;
			GetQuota(out int _, out int available);
			if (cubData > available + GetFileSize(pchFile)) return false;
			Directory.CreateDirectory(Folder);
			byte[] data = new byte[cubData];
			Array.Copy(pvData, data, cubData);
			string tmp = path + ".tmp";
			File.WriteAllBytes(tmp, data);
			File.Move(tmp, path, true);
			return true;
		}

		/// <summary>A fixed 100 MB quota, less the size of the files in the folder.</summary>
		public static bool GetQuota(out int pnTotalBytes, out int puAvailableBytes)
		{
			long used = 0;
			if (Directory.Exists(Folder))
				foreach (string f in Directory.GetFiles(Folder)) used += new FileInfo(f).Length;
			pnTotalBytes = QuotaBytes;
			puAvailableBytes = (int)Math.Max(0L, QuotaBytes - used);
			return true;
		}
	}

	public static class SteamUserStats
	{
		static readonly object gate = new object();
		static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
		static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();
		static readonly Dictionary<string, int> storedStats = new Dictionary<string, int>();
		static readonly Dictionary<string, bool> storedAchievements = new Dictionary<string, bool>();

		internal static int StoreCount { get; private set; }
		internal static int RequestCount { get; private set; }

		public static bool RequestCurrentStats() { lock (gate) RequestCount++; return true; }

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = false;
			if (pchName == null) return false;
			lock (gate) achievements.TryGetValue(pchName, out pbAchieved);
			return true;
		}

		public static bool SetAchievement(string pchName)
		{
			if (pchName == null) return false;
			lock (gate) achievements[pchName] = true;
			return true;
		}

		public static bool SetStat(string pchName, int nData)
		{
			if (pchName == null) return false;
			lock (gate) stats[pchName] = nData;
			return true;
		}

		/// <summary>Copies the current stats and achievements to the "stored" set.</summary>
		public static bool StoreStats()
		{
			lock (gate)
			{
				storedStats.Clear(); foreach (var kv in stats) storedStats[kv.Key] = kv.Value;
				storedAchievements.Clear(); foreach (var kv in achievements) storedAchievements[kv.Key] = kv.Value;
				StoreCount++;
			}
			return true;
		}

		// Test helpers.
		internal static bool TryGetStat(string name, out int value) { lock (gate) return stats.TryGetValue(name, out value); }
		internal static bool IsAchieved(string name) { lock (gate) return achievements.TryGetValue(name, out bool a) && a; }
		internal static Dictionary<string, int> StatsSnapshot(bool stored = false) { lock (gate) return new Dictionary<string, int>(stored ? storedStats : stats); }
		internal static Dictionary<string, bool> AchievementsSnapshot(bool stored = false) { lock (gate) return new Dictionary<string, bool>(stored ? storedAchievements : achievements); }

		internal static void Reset()
		{
			lock (gate)
			{
				stats.Clear(); achievements.Clear(); storedStats.Clear(); storedAchievements.Clear();
				StoreCount = 0; RequestCount = 0;
			}
		}
	}
}
