// Checkpoint saves, death and continue, falls and death zones, cheat teleports.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Builds small levels with trigger boxes for checkpoints, pits, respawn changers, safe and kill
/// zones, then moves the player through them and checks saved PlayerPrefs, player position, health
/// and loaded scene. The save slot and cheat flag are set on PersistentData after the level is
/// built. Scene reloads are watched through Engine.Scenes factories and Engine.RunUntil with a
/// five-second limit.
/// </summary>
public class CheckpointTests : GameTest
{
	/// <summary>A scene object with a trigger box around a point, built before the level wakes.</summary>
	static GameObject Zone(string name, Vector3 at)
	{
		GameObject go = Scene.Object(name);
		go.transform.position = at;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		// A 2 × 4 × 2 trigger, so a player placed at the point is inside it and one at the origin
		// is not.
		box.size = new Vector3(2f, 4f, 2f);
		return go;
	}

	static CheckPoint NewCheckPoint(string name, Vector3 at)
	{
		GameObject go = Zone(name, at);
		// The spawn point is a child placed at the checkpoint's own position, so a respawn here
		// puts the player exactly on the trigger.
		GameObject spawn = Scene.Object("SpawnPoint", go.transform);
		spawn.transform.position = at;
		return Scene.Add<CheckPoint>(go, c => c.spawnPoint = spawn);
	}

	[Fact]
	public void EnteringACheckPointSavesTheSlotShowsTheIconAndWaits20s()
	{
		NewCheckPoint("CP_Bridge", new Vector3(10f, 0f, 0f));
		LevelEnemies lvl = Scene.BuildLevel();
		PersistentData pData = PersistentData.pData;
		pData.Slot = 1;
		Engine.Step();
		Transform player = lvl.PlayerGObj.transform;

		player.position = new Vector3(10f, 0f, 0f);
		Engine.Step();
		// The save key carries the slot number. The place string starts with the scene name and
		// the checkpoint name.
		Assert.StartsWith("Test;CP_Bridge;", PlayerPrefs.GetString("currentPlace1"));
		Assert.True(lvl.savingImage.activeSelf);
		Engine.Run(2.1f);
		Assert.False(lvl.savingImage.activeSelf);

		pData.coins = 40;
		player.position = Vector3.zero;
		Engine.Step();
		player.position = new Vector3(10f, 0f, 0f);
		Engine.Step();
		// Re-entering at once writes nothing: coins1 still holds the 0 of the first save, not the
		// 40 set since then.
		Assert.Equal(0, PlayerPrefs.GetInt("coins1"));
		player.position = Vector3.zero;
		Engine.Run(20.1f);
		player.position = new Vector3(10f, 0f, 0f);
		Engine.Step();
		// After more than 20 s away, entering saves again and the 40 coins are stored.
		Assert.Equal(40, PlayerPrefs.GetInt("coins1"));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void DeathAndContinueOrAFallReloadTheSlotInItsLevelAtItsCheckPoint(bool byFall)
	{
		Scene.Add<FallTrigger>(Zone("Pit", new Vector3(30f, 0f, 0f)));
		LevelEnemies lvl = Level();
		PersistentData pData = PersistentData.pData;
		pData.Slot = 1;
		// The slot's checkpoint points to CP_B in the Ruinas scene, which the factory below
		// builds. The 99 coins are set without a save, and they come back as 0 after the reload.
		pData.SetCheckPoint("Ruinas", "CP_B", false, false, true);
		pData.coins = 99;
		Engine.Scenes["Ruinas"] = () => Scene.BuildLevel();

		if (byFall) lvl.PlayerGObj.transform.position = new Vector3(30f, 0f, 0f);
		else
		{
			lvl.PlayerGObj.SendMessage("ApplyDamage", new DamageInfo(1e9f, AttackType.SOFT, DamageType.TRUE, true));
			UIDeathIntergate death = Object.FindObjectOfType<UIDeathIntergate>();
			Assert.False(death.buttons[0].activeSelf);
			// The first death button only appears some time after death. While it shows, time is
			// frozen.
			Assert.True(Engine.RunUntil(() => death.buttons[0].activeSelf, 5f));
			Assert.Equal(0f, Time.timeScale);
			death.buttons[0].GetComponent<Continue>().RestartFromCheckPoint();
		}

		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Ruinas", 5f));
		Assert.Equal(0, pData.coins);
		Assert.Equal("CP_B", pData.entryPoint);
		Assert.Equal(Object.FindObjectsOfType<CheckPoint>().Single(c => c.name == "CP_B").spawnPoint.transform.position,
			LevelEnemies.GetLevelEnemies().PlayerGObj.transform.position);
		Engine.Step();
		// The reloaded level restores normal time one step after it loads.
		Assert.Equal(1f, Time.timeScale);
	}

	static Transform Point(string name, float x)
	{
		Transform t = Scene.Object(name).transform;
		t.position = new Vector3(x, 0f, 0f);
		return t;
	}

	[Theory]
	[InlineData("nearest", 40f)]
	[InlineData("point", -20f)]
	[InlineData("changer", 60f)]
	[InlineData("message", 70f)]
	[InlineData("checkpoint", 0f)]
	public void AFallHurtsAndRespawns(string how, float respawnX)
	{
		FallTrigger fall = Scene.Add<FallTrigger>(Zone("Pit", new Vector3(30f, 0f, 0f)), f =>
		{
			f.fallDamage = 100;
			f.reloadsLevel = false;
			// Nearest: the pit at x = 30 is 20 from A and 10 from B, so B at 40 is chosen. Point:
			// the single respawn point at -20 is used.
			if (how == "nearest") f.respawnPoints = new[] { Point("A", 10f), Point("B", 40f) };
			if (how == "point") f.respawnPoint = Point("P", -20f);
		});
		Transform q = Point("Q", 60f);
		// Walking through the changer at x = 15 redirects the pit to Q at 60. The SetRespawn1
		// message makes the setter send the pit to its second point, R1 at 70. With neither, the
		// player comes back at 0.
		Scene.Add<FallRespawnChanger>(Zone("Changer", new Vector3(15f, 0f, 0f)), c => { c.newRespawnPoint = q; c.affectedTriggers = new[] { fall }; });
		GameObject setter = Scene.Object("Setter");
		Scene.Add<SetDeathZoneSpawn>(setter, d => { d.respawnPoints = new[] { Point("R0", 65f), Point("R1", 70f) }; d.deathZones = new[] { fall }; });
		LevelEnemies lvl = Level();
		PlayerAttributes attr = lvl.PlayerGObj.GetComponent<PlayerAttributes>();
		float health = attr.Health;
		Transform player = lvl.PlayerGObj.transform;
		if (how == "changer")
		{
			player.position = new Vector3(15f, 0f, 0f);
			Engine.Step();
		}
		if (how == "message") setter.SendMessage("SetRespawn1");

		player.position = new Vector3(30f, 0f, 0f);
		Engine.Step();
		// Waits for the static fallTriggered flag to clear, which marks the end of the fall
		// handling.
		Assert.True(Engine.RunUntil(() => !FallTrigger.fallTriggered, 5f));

		Assert.Equal(respawnX, player.position.x, 3);
		// A non-lethal fall costs exactly fallDamage and gives control back.
		Assert.Equal(health - 100f, attr.Health);
		Assert.True(lvl.PlayerGObj.GetComponent<PlayerBehaviour>().CanControl);
	}

	[Fact]
	public void AFatalFallKillsAndShowsTheDeathMenu()
	{
		// A fallDamage of -1 with no reload makes the fall fatal.
		Scene.Add<FallTrigger>(Zone("Pit", new Vector3(30f, 0f, 0f)), f => { f.fallDamage = -1; f.reloadsLevel = false; });
		LevelEnemies lvl = Level();

		lvl.PlayerGObj.transform.position = new Vector3(30f, 0f, 0f);
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<UIDeathIntergate>() != null, 5f));
		Engine.Step();

		Assert.True(lvl.PlayerGObj.GetComponent<PlayerAttributes>().IsDead);
		Assert.True(Object.FindObjectOfType<UIDeathIntergate>().buttons[1].activeSelf);
		// The death menu's GoMainMenu click leads to the Main Menu scene.
		Object.FindObjectOfType<GoMainMenu>().SendMessage("OnClick");
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Main Menu", 5f));
	}

	[Fact]
	public void ASafeZoneHoldsOffTheKillerUntilThePlayerLeavesIt()
	{
		KillToCheckpoint killer = Scene.Add<KillToCheckpoint>(Zone("Killer", new Vector3(50f, 0f, 0f)));
		// The killer box is 20 wide around x = 50, covering 40 to 60. The 2-wide safe zone at 45
		// lies inside it.
		killer.GetComponent<BoxCollider>().size = new Vector3(20f, 4f, 20f);
		Scene.Add<SafeZone>(Zone("Safe", new Vector3(45f, 0f, 0f)), z => z.allTheThingsThatKILL = new[] { killer });
		bool reloaded = false;
		// Replacing the Test factory turns a reload of this scene into a flag the test can watch.
		Engine.Scenes["Test"] = () => reloaded = true;
		LevelEnemies lvl = Level();

		lvl.PlayerGObj.transform.position = new Vector3(45f, 0f, 0f);
		Engine.Run(1f);
		Assert.False(reloaded);
		lvl.PlayerGObj.transform.position = new Vector3(55f, 0f, 0f);
		// At 55 the player is inside the killer but outside the safe zone, so the level reloads.
		Assert.True(Engine.RunUntil(() => reloaded, 5f));
	}

	[Theory]
	[InlineData(-1, false, true)]
	[InlineData(1, true, true)]
	[InlineData(1, false, false)]
	public void WithCheatsDeleteListsTheCheckPointsAndTeleportsToOne(int slot, bool cheatsActive, bool opens)
	{
		NewCheckPoint("CP_B", new Vector3(20f, 0f, 0f));
		LevelEnemies lvl = Level();
		PersistentData.pData.Slot = slot;
		PersistentData.pData.cheatsActive = cheatsActive;

		Press(KeyCode.Delete);
		Engine.Step();

		GoToCheckPointButton[] buttons = Object.FindObjectsOfType<GoToCheckPointButton>();
		// Slot -1 opens the list with or without cheats, and slot 1 only with cheats. When open,
		// there are two buttons, one of them for CP_B.
		Assert.Equal(opens ? 2 : 0, buttons.Length);
		if (!opens) return;
		Assert.True(lvl.IsPaused);
		buttons.Single(b => b.spawnName.text == "CP_B").SendMessage("OnClick");
		// Clicking a button puts the player on that checkpoint's spawn and unpauses the game.
		Assert.Equal(new Vector3(20f, 0f, 0f), lvl.PlayerGObj.transform.position);
		Assert.False(lvl.IsPaused);
	}

	[Theory]
	[InlineData(false, false, false)]
	[InlineData(true, false, true)]
	[InlineData(false, true, true)]
	public void ACheckPointSavesTheHealthAndWithDestroyAfterSaveOnlyOnceUntilForced(bool fullHP, bool cheatsActive, bool savesFull)
	{
		CheckPoint cp = NewCheckPoint("CP_B", new Vector3(20f, 0f, 0f));
		cp.fullHP = fullHP;
		cp.destroyAfterSave = true;
		LevelEnemies lvl = Level();
		PersistentData.pData.Slot = 1;
		PersistentData.pData.cheatsActive = cheatsActive;
		PlayerAttributes attr = lvl.PlayerGObj.GetComponent<PlayerAttributes>();
		attr.Health -= 1000f;

		cp.SaveGame();
		// The first field of playerAttr1 is health. fullHP or active cheats store full health;
		// otherwise the reduced value is stored.
		Assert.Equal(savesFull ? attr.FullHealth : attr.FullHealth - 1000f, float.Parse(PlayerPrefs.GetString("playerAttr1").Split(';')[0]));
		PlayerPrefs.DeleteAll();
		cp.SaveGame();
		// With destroyAfterSave set, a second SaveGame writes nothing even after the prefs are
		// wiped, while ForceSave still writes.
		Assert.Null(PlayerPrefs.GetString("playerAttr1", null));
		cp.ForceSave();
		Assert.NotNull(PlayerPrefs.GetString("playerAttr1", null));
	}
}
