// Each test starts a fresh world: a new PlayerPrefs file and cloud folder, the engine stand-in
// reset (as a new process), and the game's statics back at their first values. A test fails when
// its world logged script errors, unless it expects them and says which.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	static Dictionary<FieldInfo, object> statics;
	static readonly List<Exception> errors = new List<Exception>();
	/// <summary>The kinds of script error this test expects its world to log.</summary>
	protected readonly List<Type> expectedErrors = new List<Type>();
	protected readonly string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", dir);
		Environment.SetEnvironmentVariable("STEAM_CLOUD_DIR", Path.Combine(dir, "cloud"));
		errors.Clear();
		NewProcess();
	}

	/// <summary>A new start of the program: the engine and the game's statics are reset, and
	/// what was saved (PlayerPrefs, the cloud folder) stays.</summary>
	protected static void NewProcess(string level = "Test")
	{
		errors.AddRange(Engine.Errors);
		Engine.Reset(level);
		Steamworks.SteamAPI.Reset();
		UICamera.ResetState();
		if (statics == null)
			statics = typeof(PersistentData).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
				.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
		foreach (KeyValuePair<FieldInfo, object> kv in statics) kv.Key.SetValue(null, kv.Value);
	}

	/// <summary>The first scene as the start builds it, with frames run until it is awake.</summary>
	protected static PersistentData StartGame(string menuScene = "Main Menu")
	{
		Scene.BuildFirst(menuScene);
		Engine.Step();
		return PersistentData.pData;
	}

	/// <summary>A level scene (Scene.BuildLevel) with its player at the entry, after its start fade.</summary>
	protected static LevelEnemies Level()
	{
		LevelEnemies lvl = Scene.BuildLevel();
		FadeIn();
		return lvl;
	}

	/// <summary>Runs the level until its start fade (StartFadeCamera) has ended: the camera is back
	/// and pausing is allowed.</summary>
	protected static void FadeIn()
	{
		Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<StartFadeCamera>() == null, 3f, 0.1f);
	}

	protected static void Press(KeyCode key) { Input.Tap(key); }

	public void Dispose()
	{
		errors.AddRange(Engine.Errors);
		Engine.Reset();
		try { Directory.Delete(dir, true); } catch (IOException) { }
		Assert.Empty(errors.Where(e => !expectedErrors.Contains(e.GetType())));
	}
}
