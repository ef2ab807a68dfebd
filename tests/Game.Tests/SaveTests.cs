// Save slots, config, wiping, cloud copy, achievements, enemy teleport points.
using System.IO;
using System.Linq;
using System.Text;
using Steamworks;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
	/// <summary>
	/// Keys a slot is stored under, each with the slot number appended (coins3 for slot 3). The
	/// round-trip test compares every one of them between two slots.
	/// </summary>
	static readonly string[] slotKeys =
		{ "dificultyLevel", "gear", "skills", "playerAttr", "coins", "currentPlace", "level", "sphereTable", "switchs", "inventory" };

	/// <summary>
	/// Reads the key as a string. When no string is stored under it, this falls back to the int
	/// value, so int keys such as coins compare as text beside string keys. -99 appears where the
	/// key is absent in both forms.
	/// </summary>
	static string Pref(string key) { return PlayerPrefs.GetString(key, null) ?? PlayerPrefs.GetInt(key, -99).ToString(); }

	/// <summary>
	/// Fills every kind of slot data with distinct values, saves into slot 3 and checks the text
	/// format of each key.
	/// </summary>
	[Fact]
	public void SaveGameWritesEveryKeyOfTheSlot()
	{
		PersistentData pData = StartGame();
		pData.setGear(5, 0, true);
		pData.setGear(7, 3, false);
		pData.setSkill("beam", 11, true);
		pData.AddToInventory(3);
		pData.AddToInventory(3);
		pData.AddToInventory(9);
		pData.coins = 250;
		pData.currLevel = "ruinas";
		pData.entryPoint = "CP2";
		pData.Exp(2300f);
		pData.FindSphere(ImproveSkill.BAssault).SetState(2);
		pData.Switchs.SetValue(E_PSwitchs.FIRSTITEM, 12);
		pData.Switchs.SetValue(E_PSwitchs.PS_DUNGEON2A1, -1);
		pData.setDificultyLevel(E_DLevel.EASY);

		// Besides the slot's own keys, SaveGame records lastSlot, a version of 1 and the 17-field
		// config string.
		pData.SaveGame(3);

		Assert.Equal(3, PlayerPrefs.GetInt("lastSlot"));
		Assert.Equal(1f, PlayerPrefs.GetFloat("version", 0f));
		Assert.Equal(17, PlayerPrefs.GetString("config").Split(';').Length);
		Assert.Equal(1, PlayerPrefs.GetInt("dificultyLevel3"));
		Assert.Matches(@"^\d\d:\d\d  \d\d/\d\d/\d{4}$", PlayerPrefs.GetString("dateString3"));
		// Gear is eight entries: the false set fills the first four and the true set the last
		// four. So setGear(5, 0, true) lands at index 4 and setGear(7, 3, false) lands at index 3.
		Assert.Equal("-1,-1,-1,7,5,-1,-1,-1", PlayerPrefs.GetString("gear3"));
		string[] skills = PlayerPrefs.GetString("skills3").Split(':');
		// Skills are two colon-separated groups of twelve names. The true group comes first, so
		// the name set at 11 is the twelfth entry of group 0.
		Assert.Equal(new[] { 12, 12 }, skills.Select(s => s.Split(',').Length));
		Assert.Equal("beam", skills[0].Split(',')[11]);
		Assert.Equal("20000;10000;10000;-1;20000;0;-1;-1", PlayerPrefs.GetString("playerAttr3"));
		Assert.Equal(250, PlayerPrefs.GetInt("coins3"));
		Assert.StartsWith("ruinas;CP2;", PlayerPrefs.GetString("currentPlace3"));
		// The level record starts with total experience, here the 2300 given to Exp.
		Assert.Equal("2300;4;4", PlayerPrefs.GetString("level3"));
		string spheres = PlayerPrefs.GetString("sphereTable3");
		Assert.Equal(pData.SphereTable.Length, spheres.Length);
		// The sphere table is one digit per sphere, in SphereTable order, holding the state set on
		// that sphere.
		Assert.Equal('2', spheres[System.Array.FindIndex(pData.SphereTable, s => s.skill == ImproveSkill.BAssault)]);
		string[] switchs = PlayerPrefs.GetString("switchs3").Split(',');
		Assert.Equal(468, switchs.Length);
		// Switches are 468 comma-separated values indexed by the enum, so the value of FIRSTITEM
		// sits at its enum number.
		Assert.Equal(new[] { "12", "-1" }, new[] { switchs[(int)E_PSwitchs.FIRSTITEM], switchs[0] });
		// Inventory is id#count pairs joined by ';'. Adding item 3 twice and item 9 once gives
		// 3#2;9#1.
		Assert.Equal("3#2;9#1", PlayerPrefs.GetString("inventory3"));
	}

	/// <summary>A slot as an earlier save left it.</summary>
	static void WriteSlot2(int spheres)
	{
		PlayerPrefs.SetInt("dificultyLevel2", 1);
		PlayerPrefs.SetString("dateString2", "10:00  05/03/2020");
		PlayerPrefs.SetString("gear2", "8,-1,-1,-1,-1,4,-1,6");
		PlayerPrefs.SetString("skills2", "a,b,c,d,e,f,g,h,i,j,k,l:m,n,o,p,q,r,s,t,u,v,w,");
		PlayerPrefs.SetString("playerAttr2", "1500;800;600;4;900;0;5;6");
		PlayerPrefs.SetInt("coins2", 77);
		PlayerPrefs.SetString("currentPlace2", "mansion;CP_HALL;3600");
		PlayerPrefs.SetString("level2", "2300;1;2");
		// The sphere string must match the game's sphere count, so the caller passes
		// SphereTable.Length. Sphere 2 gets state 2 and all the others 0.
		PlayerPrefs.SetString("sphereTable2", "002".PadRight(spheres, '0'));
		// Every switch is 0 except FIRSTITEM, which is 13.
		PlayerPrefs.SetString("switchs2", string.Join(",", Enumerable.Range(0, 468).Select(i => i == (int)E_PSwitchs.FIRSTITEM ? 13 : 0)));
		PlayerPrefs.SetString("inventory2", "4#3;6#1");
	}

	/// <summary>
	/// Loads the hand-written slot 2 and checks each field. It then saves into slot 4 and requires
	/// every key to match slot 2 text for text.
	/// </summary>
	[Fact]
	public void LoadGameReadsTheSlotBackAndSavesItUnchanged()
	{
		PersistentData pData = StartGame();
		WriteSlot2(pData.SphereTable.Length);

		pData.LoadGame(2, true);

		Assert.Equal(2, pData.Slot);
		Assert.Equal(E_DLevel.EASY, pData.getDificultyLevel());
		// From gear2, entries 4 to 7 become the true gear and entries 0 to 3 the false gear.
		Assert.Equal(new[] { -1, 4, -1, 6 }, pData.GetGear(true));
		Assert.Equal(new[] { 8, -1, -1, -1 }, pData.GetGear(false));
		Assert.Equal("l", pData.getSkill(11, true));
		Assert.Equal("m", pData.getSkill(0, false));
		// The playerAttr fields map as follows: 0 is true health, 1 is ki, 2 is zeon and 4 is
		// false health. Fields 3, 6 and 7 (values 4, 5 and 6) become the three assigned
		// consumables.
		Assert.Equal(new[] { 1500f, 900f, 800f, 600f }, new[] { pData.GetCurrHealth(true), pData.GetCurrHealth(false), pData.GetCurrKi(), pData.GetCurrZeon() });
		Assert.Equal(new[] { 4, 5, 6 }, pData.assignedConsumable);
		Assert.Equal(77, pData.coins);
		Assert.Equal(new[] { "mansion", "CP_HALL" }, new[] { pData.currLevel, pData.entryPoint });
		// The level record 2300;1;2 gives total experience 2300, sphere points 1 and ergo points
		// 2, and the player level comes out as 3.
		Assert.Equal(new[] { 2300f, 3f, 1f, 2f }, new[] { pData.totalExp, pData.GetPlayerLevel(), pData.spherePoints, pData.spherePointsErgo });
		Assert.Equal(2, pData.SphereTable[2].nivel);
		Assert.Equal(13, pData.Switchs.GetValue(E_PSwitchs.FIRSTITEM));
		Assert.Equal(new[] { 4, 6 }, pData.CheckInventory());
		// The count from 4#3 is kept on the gear entry for item 4.
		Assert.Equal(3, pData.allGear[4].amount);

		pData.SaveGame(4);
		foreach (string key in slotKeys)
			Assert.Equal(Pref(key + "2"), Pref(key + "4"));
	}

	/// <summary>
	/// Changes every config setting and saves through GameFinished. It then starts a fresh process
	/// to prove the settings come back from the stored string.
	/// </summary>
	[Fact]
	public void ConfigIsSavedAndReadBackAtTheNextStart()
	{
		PersistentData pData = StartGame();
		pData.SetAntialiasing("Low");
		pData.SetVSync(1);
		pData.SetFrameRate(30);
		GameConfig c = GameConfig.Instance;
		c.showEnemyDamages = c.showPlayerDamages = c.autoRotateCam = c.showMinimap = c.showEnemyLifebars = false;
		c.smoothCamMov = true;
		pData.InvertY = -1f;
		PersistentData.language = "FRE";
		pData.LogoState = 2;
		pData.Switchs.SetAchievement(Achievements.ALL_MEMORIES, SwitchTriggerType.IncreaseUpTo, 3, 25);
		pData.SetMotionBlur(2);

		pData.GameFinished(); // sets gameCompleted and calls SaveGameConfig

		// The achievement field is 26 counters joined by 'x'. The 3 at index 15 is the
		// ALL_MEMORIES progress set above.
		string achievements = string.Join("x", Enumerable.Range(0, 26).Select(i => i == 15 ? 3 : 0));
		Assert.Equal("Low;1;60;0;0;0;0;1;0;1;FRE;1;0;0;2;" + achievements + ";2", PlayerPrefs.GetString("config"));
		// NewProcess drops in-memory state, so everything below is read from the saved prefs.
		NewProcess();
		pData = StartGame();
		Assert.Equal("Low", pData.GetAntialiasing());
		Assert.Equal(new[] { 1, 60, 2 }, new[] { pData.GetVSync(), pData.GetFrameRate(), pData.GetBlur() });
		c = GameConfig.Instance;
		Assert.Equal(new[] { false, false, false, false, false, true },
			new[] { c.showEnemyDamages, c.showPlayerDamages, c.autoRotateCam, c.showMinimap, c.showEnemyLifebars, c.smoothCamMov });
		Assert.Equal(-1f, pData.InvertY);
		Assert.Equal("FRE", PersistentData.language);
		Assert.Equal(2, pData.LogoState);
		Assert.True(pData.GameCompleted);
		Assert.Equal(achievements, pData.Switchs.AchievementsForSave());
	}

	/// <summary>
	/// One frame after the clearer is added, both the slot keys and the config are gone.
	/// </summary>
	[Fact]
	public void SaveClearerDeletesAllSaves()
	{
		StartGame().SaveGame(1);
		new GameObject("Clearer").AddComponent<SaveClearer>();
		Engine.Step();
		NewProcess(); // the prefs file is read again
		Assert.Null(PlayerPrefs.GetString("dateString1", null));
		Assert.Null(PlayerPrefs.GetString("config", null));
	}

	/// <summary>
	/// The single cloud copy file inside the remote storage folder.
	/// </summary>
	static string CloudFile { get { return Path.Combine(SteamRemoteStorage.Folder, "gomsave.dat"); } }

	/// <summary>
	/// Saving writes a cloud file of '$'-separated records. Record 0 is the saved slot, 1 and the
	/// config joined by '+'. Record n holds slot n.
	/// </summary>
	[Fact]
	public void ASaveIsCopiedToTheCloud()
	{
		PersistentData pData = StartGame();
		pData.coins = 5;
		pData.SaveGame(2);

		string[] records = File.ReadAllText(CloudFile, Encoding.UTF8).Split('$');
		Assert.Equal(6, records.Length);
		Assert.Equal("2+1+" + PlayerPrefs.GetString("config"), records[0]);
		string[] order = { "dificultyLevel", "dateString", "gear", "skills", "playerAttr", "coins", "currentPlace", "level", "sphereTable", "inventory", "switchs" };
		// Slot fields in the cloud record follow this order. Unlike slotKeys, it includes
		// dateString and puts inventory before switchs.
		Assert.Equal(order.Select(k => Pref(k + "2")), records[2].Split('+'));
	}

	/// <summary>
	/// The cloud slot replaces the local one only when its date is later or the local date is
	/// empty. A later day wins even at an earlier hour, and an earlier day loses even at a later
	/// hour. An unreadable cloud date keeps the local slot. Coins read 999 when the cloud copy wins
	/// and 5 when the local slot stays.
	/// </summary>
	[Theory]
	[InlineData("10:00  05/03/2020", "10:00  05/03/2021", 999)]
	[InlineData("10:00  05/03/2020", "09:00  06/03/2020", 999)]
	[InlineData("10:00  05/03/2020", "10:01  05/03/2020", 999)]
	[InlineData("", "10:00  01/01/2000", 999)]
	[InlineData("10:00  05/03/2020", "11:00  04/03/2020", 5)]
	[InlineData("10:00  05/03/2020", "23:59  31/12/2019", 5)]
	[InlineData("10:00  05/03/2020", "bad", 5)]
	public void AtStartANewerCloudCopyReplacesTheLocalSlots(string localDate, string cloudDate, int coins)
	{
		PersistentData pData = StartGame();
		pData.coins = 5;
		pData.SaveGame(1);
		// Only the local date is overwritten after saving, so the two copies differ in date and,
		// below, in coins.
		PlayerPrefs.SetString("dateString1", localDate);
		string[] records = File.ReadAllText(CloudFile).Split('$');
		string[] slot = records[1].Split('+');
		// Field 1 of a slot record is its date and field 5 is its coins, matching the order
		// checked in the cloud copy test.
		slot[1] = cloudDate;
		slot[5] = "999";
		records[1] = string.Join("+", slot);
		File.WriteAllText(CloudFile, string.Join("$", records));

		// The comparison with the cloud copy happens during StartGame of the new process.
		NewProcess();
		StartGame();

		Assert.Equal(coins, PlayerPrefs.GetInt("coins1"));
	}

	/// <summary>
	/// Each stat is named after its achievement plus STAT. A lower value never overwrites a higher
	/// one. The stat reaching its maximum of 25 unlocks the achievement, and a later lower value
	/// leaves both the config and the stat at 25.
	/// </summary>
	[Fact]
	public void SetAchievementRecordsProgressNeverLowersItThenUnlocks()
	{
		PersistentData pData = StartGame();
		PersistentSwitchs sw = pData.Switchs;

		sw.SetAchievement(Achievements.ALL_MEMORIES, SwitchTriggerType.IncreaseUpTo, 3, 25);
		Assert.Equal(3, SteamUserStats.StatsSnapshot(true)["ALL_MEMORIESSTAT"]);
		Assert.False(SteamUserStats.IsAchieved("ALL_MEMORIES"));
		// Setting 2 after 3 leaves the stored progress at 3, both in the config string and in the
		// stat.
		sw.SetAchievement(Achievements.ALL_MEMORIES, SwitchTriggerType.IncreaseUpTo, 2, 25);
		pData.SaveGameConfig();
		Assert.Equal("3", PlayerPrefs.GetString("config").Split(';')[15].Split('x')[(int)Achievements.ALL_MEMORIES]);
		Assert.Equal(3, SteamUserStats.StatsSnapshot()["ALL_MEMORIESSTAT"]);
		sw.SetAchievement(Achievements.ALL_MEMORIES, SwitchTriggerType.IncreaseUpTo, 25, 25);
		Assert.True(SteamUserStats.AchievementsSnapshot(true)["ALL_MEMORIES"]);
		sw.SetAchievement(Achievements.ALL_MEMORIES, SwitchTriggerType.IncreaseUpTo, 4, 25);

		pData.SaveGameConfig();
		Assert.Equal("25", PlayerPrefs.GetString("config").Split(';')[15].Split('x')[(int)Achievements.ALL_MEMORIES]);
		Assert.Equal(25, SteamUserStats.StatsSnapshot()["ALL_MEMORIESSTAT"]);
	}

	/// <summary>
	/// With a built level, Steam is initialized. 1000 experience lifts MAX_LEVELSTAT to 2. Picking
	/// up a memory that carries an item switch adds one to both the memory stat and the item stat.
	/// </summary>
	[Fact]
	public void WithSteamTheLevelMemoryAndItemAchievementsProgress()
	{
		Scene.BuildLevel();
		PersistentData pData = PersistentData.pData;
		Assert.True(pData.SteamInitialized());
		DropPickup pickup = Scene.Add<DropPickup>(Scene.Object("Memory"), d =>
		{
			d.itemSwitch = E_PSwitchs.ITEM000;
			d.inOrderObjects = d.inOrderMemories = new[] { E_PSwitchs.MESSENGER_MALEKITH1 };
			d.narrationTitles = d.narrationTexts = d.narrationAudios = new[] { "memory" };
		});
		Scene.Activate();

		pData.Exp(1000f);
		pickup.ForceEnter();

		Assert.Equal(2, SteamUserStats.StatsSnapshot(true)["MAX_LEVELSTAT"]);
		Assert.Equal(1, SteamUserStats.StatsSnapshot(true)["ALL_MEMORIESSTAT"]);
		Assert.Equal(1, SteamUserStats.StatsSnapshot(true)["ALL_ITEMS_FOUNDSTAT"]);
	}

	/// <summary>
	/// With all three switches active, Unlock leaves the FREE_WANDERERS stat at 2. Raising the
	/// second switch to 2 and then entering the ChangeScene that holds the unlocker unlocks the
	/// achievement, and the scene change still happens.
	/// </summary>
	[Fact]
	public void AchievementUnlockerCountsItsSwitchesWhenTheSceneChanges()
	{
		PersistentData pData = StartGame();
		E_PSwitchs[] switches = { E_PSwitchs.ITEM000, E_PSwitchs.ITEM001, E_PSwitchs.ITEM002 };
		GameObject exit = Scene.Object("Exit");
		AchievementUnlocker unlocker = Scene.Add<AchievementUnlocker>(exit, a =>
		{
			a.logro = Achievements.FREE_WANDERERS;
			a.logroTrigger = SwitchTriggerType.IncreaseUpTo;
			a.dependantSwitches = switches;
			a.switchValues = new[] { 1, 2 };
		});
		ChangeScene change = Scene.Add<ChangeScene>(exit, c => { c.nextLevel = "Next"; c.save = false; c.achievementTriggered = unlocker; });
		Scene.Activate();
		Engine.Step();
		pData.Switchs.Active(switches[0]);
		pData.Switchs.Active(switches[1]);
		pData.Switchs.Active(switches[2]);

		unlocker.Unlock();
		Assert.Equal(2, SteamUserStats.StatsSnapshot()["FREE_WANDERERSSTAT"]);
		pData.Switchs.SetValue(switches[1], 2);
		change.ForceEnter();

		Assert.True(SteamUserStats.IsAchieved("FREE_WANDERERS"));
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Next", 3f));
	}

	/// <summary>
	/// The enemy is at the origin. The points lie on x at 0.5, 5, 9 and -3 with special values 1,
	/// 0, 1 and 2. A value of -1 matches points of every value here, and asking for value 3, which
	/// no point has, gives Vector3.zero.
	/// </summary>
	[Fact]
	public void EnemyTeleportPointsAreChosenByDistanceAndValue()
	{
		StartGame();
		LevelEnemies lvl = LevelEnemies.GetLevelEnemies();
		EnemiesWave wave = new GameObject("Wave").AddComponent<EnemiesWave>();
		// The y of each vector is only the special value; every point stays on the x axis.
		foreach (Vector2 p in new[] { new Vector2(0.5f, 1), new Vector2(5, 0), new Vector2(9, 1), new Vector2(-3, 2) })
		{
			GameObject go = new GameObject("Tp");
			go.transform.parent = wave.transform;
			go.transform.position = new Vector3(p.x, 0, 0);
			go.AddComponent<TeleportPoint>().specialValue = (int)p.y;
			go.GetComponent<TeleportPoint>().allowedDistance = 0;
		}
		Transform enemy = new GameObject("Enemy").transform;

		Assert.Equal(-3f, lvl.NearestTpPoint(enemy, wave, -1, 2f).x); // the nearer point inside minDist, listed first, is skipped
		// Only 0.5 and 9 have value 1. 0.5 is inside the minimum distance of 2, so 9 is picked.
		Assert.Equal(9f, lvl.NearestTpPoint(enemy, wave, 1, 2f).x);
		Assert.Equal(9f, lvl.FarestTpPoint(enemy, wave, -1).x);
		// Value 2 matches only the point at -3, so that point is both nearest and farthest.
		Assert.Equal(-3f, lvl.FarestTpPoint(enemy, wave, 2).x);
		// Only the point at 5 has value 0, so the random pick is fixed.
		Assert.Equal(5f, lvl.RandomTpPoint(wave, 0).x);
		Assert.Equal(Vector3.zero, lvl.NearestTpPoint(enemy, wave, 3, 2f));
	}

	/// <summary>
	/// Slot 1 is saved beforehand, so the menu shows one used slot and two empty ones. Pressing the
	/// second label saves into slot 2 and disables its button before the scene changes.
	/// </summary>
	[Fact]
	public void SaveMenuListsTheSlotsSavesIntoTheChosenOneThenChangesScene()
	{
		PersistentData pData = StartGame();
		pData.currLevel = "ruinas";
		pData.SaveGame(1);
		pData.Slot = 1;
		GameObject window = Scene.Object("SaveMenu");
		UILabel[] labels = Enumerable.Range(0, 3).Select(i => new GameObject("Slot" + i).AddComponent<UILabel>()).ToArray();
		ChangeScene after = Scene.Add<ChangeScene>(Scene.Object("AfterSave"), c => { c.nextLevel = "Next"; c.save = false; });
		SaveGameMenu menu = Scene.Add<SaveGameMenu>(window, m =>
		{
			m.slotText = labels;
			m.slotUsedMark = labels.Select(l => l.gameObject.AddComponent<UISlicedSprite>()).ToArray();
			m.btColliders = labels.Select(l => (Collider)l.gameObject.AddComponent<BoxCollider>()).ToArray();
			m.parentObj = new GameObject("Panel");
			m.afterSave = after;
		});
		Scene.Activate();
		Engine.Step();

		Assert.EndsWith(PlayerPrefs.GetString("dateString1"), labels[0].text);
		Assert.Equal("- " + TextManager.Translate("Empty") + " -", labels[1].text);
		Assert.Equal(new[] { true, false, false }, menu.slotUsedMark.Select(m => m.enabled));
		// Here labels[1] maps to slot 2.
		menu.SaveGame(labels[1].gameObject);

		Assert.Equal(2, PlayerPrefs.GetInt("lastSlot"));
		Assert.StartsWith("ruinas;", PlayerPrefs.GetString("currentPlace2"));
		Assert.False(menu.btColliders[1].enabled);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Next", 3f));
	}

	/// <summary>
	/// Loads a slot whose records carry fewer fields. Missing consumables read as -1, and a
	/// two-character switch string still sets switch 1. A level record with only experience gives 0
	/// sphere points, and a place with no entry point leaves currLevel empty.
	/// </summary>
	[Fact]
	public void AnOlderShorterSlotLoadsWithDefaults()
	{
		PersistentData pData = StartGame();
		WriteSlot2(pData.SphereTable.Length);
		PlayerPrefs.SetString("playerAttr2", "1500;800;600");
		PlayerPrefs.SetString("switchs2", "01");
		PlayerPrefs.SetString("level2", "2300");
		PlayerPrefs.SetString("currentPlace2", "mansion");

		pData.LoadGame(2, true);

		Assert.Equal(new[] { -1, -1, -1 }, pData.assignedConsumable);
		Assert.Equal(1500f, pData.GetCurrHealth(true));
		Assert.True(pData.Switchs.IsActive((E_PSwitchs)1));
		Assert.Equal(0, pData.Switchs.GetValue(E_PSwitchs.FIRSTITEM));
		Assert.Equal(new[] { 2300f, 0f }, new[] { pData.totalExp, pData.spherePoints });
		Assert.Equal(string.Empty, pData.currLevel);
	}

	/// <summary>
	/// Each case breaks one record: empty attributes, an inventory item without '#', too few skill
	/// names or a non-numeric switch. Each one makes LoadGame throw.
	/// </summary>
	[Theory]
	[InlineData("playerAttr2", "")]
	[InlineData("inventory2", "4")]
	[InlineData("skills2", "a,b")]
	[InlineData("switchs2", "0x")]
	public void ABrokenSlotRecordStopsTheLoad(string key, string value)
	{
		PersistentData pData = StartGame();
		WriteSlot2(pData.SphereTable.Length);
		PlayerPrefs.SetString(key, value);
		Assert.ThrowsAny<System.Exception>(() => pData.LoadGame(2, true));
	}
}
