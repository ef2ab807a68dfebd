// The start: `dotnet run --project host`. It builds the first scene, registers the menu scene's
// builder, runs frames on the engine stand-in's simulated clock and prints the log, until the menu
// has loaded and run its first frame, the game quits or a bound of simulated seconds has passed.
using System;
using UnityEngine;

public static class Program
{
	public const string MenuScene = "Main Menu";
	/// <summary>The first level and its entry, as New Game+ names the game's start (SaveGameMenu).</summary>
	const string FirstLevel = "ciudad inicial prueba", FirstEntry = "INICIO";

	public static int Main(string[] args)
	{
		Engine.Reset("Logos");
		Debug.Log("Start: scene \"Logos\"");
		Engine.Scenes[MenuScene] = () => Scene.BuildMenu(FirstLevel, FirstEntry);
		Scene.BuildFirst(MenuScene);
		Debug.Log("Settings read: language " + PersistentData.language + ", music " + GameConfig.Instance.MusicVolume
			+ ", sfx " + GameConfig.Instance.SfxVolume + ", voices " + GameConfig.Instance.VoiceVolume + ", vSync "
			+ QualitySettings.vSyncCount + ", frame rate " + Application.targetFrameRate + ", logo state " + PersistentData.pData.LogoState);
		Engine.RunUntil(() => Application.loadedLevelName == MenuScene || Application.s_QuitRequested, 60f);
		Engine.Step();
		Debug.Log("End at " + Time.time.ToString("0.00") + " s: scene \"" + Application.loadedLevelName + "\"");
		foreach (Exception e in Engine.Errors) Console.Error.WriteLine(e.Message);
		return Application.loadedLevelName == MenuScene && Engine.Errors.Count == 0 ? 0 : 1;
	}
}
