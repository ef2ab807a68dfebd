// The ending screen, the credits, New Game+ and the cheats.
using System;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

public class EndingTests : GameTest
{
	/// <summary>
	/// A scene change to level with its save flag off, used for every exit the tests watch.
	/// </summary>
	static ChangeScene Exit(GameObject go, string level)
	{
		return Scene.Add<ChangeScene>(go, c => { c.nextLevel = level; c.save = false; });
	}

	/// <summary>
	/// The ending screen: title on the root, then the subtitle, the goals label and an exit to
	/// "Credits". plus is the replay achievement the exit may be armed with.
	/// </summary>
	static EndingTexts Ending(AchievementUnlocker plus = null)
	{
		GameObject go = Scene.Object("Ending");
		EndingTexts e = Scene.Add<EndingTexts>(go, t =>
		{
			t.endingTitle = go.AddComponent<UILabel>();
			t.endingSubtitle = Scene.Object("Sub", go.transform).AddComponent<UILabel>();
			t.goals = Scene.Object("Goals", go.transform).AddComponent<UILabel>();
			t.exit = Exit(Scene.Object("Exit", go.transform), "Credits");
			t.gamePlusAchievement = plus;
		});
		Scene.Activate();
		return e;
	}

	[Fact]
	public void EndingScreenShowsTheEndingItsAchievementAndTheCounts()
	{
		PersistentData pData = StartGame();
		foreach (E_PSwitchs s in new[] { E_PSwitchs.ENDING_BAD, E_PSwitchs.MEHIRIM_DEFEATED, E_PSwitchs.ERIOL_DEFEATED,
			E_PSwitchs.MESSENGER_ERIOL1, E_PSwitchs.PRISONERCAT })
			pData.Switchs.Active(s);

		EndingTexts e = Ending();

		Assert.Equal("BadEnding", e.endingTitle.text);
		Assert.Equal("BadEndingSub", e.endingSubtitle.text);
		Assert.True(SteamUserStats.IsAchieved("ENDING_BAD"));
		Assert.False(SteamUserStats.IsAchieved("ENDING_GOOD"));
		Assert.True(pData.GameCompleted);
		string n = Environment.NewLine;
		// Four blocks of label, count and blank line, joined by Environment.NewLine. With the
		// switches set above, the counts come to 2 of 8, 1 of 25 and 1 of 8. The level is read
		// back from the same run.
		Assert.Equal("MessengersDestroyed" + n + "2/8" + n + n + "MemoriesCollected" + n + "1/25" + n + n + "WanderersFreed" + n + "1/8"
			+ n + n + "Level" + n + pData.GetPlayerLevel(), e.goals.text);
	}

	/// <summary>
	/// Each row gives the switches set, whether the run is on New Game+, the title, the achievement
	/// unlocked and whether the exit carries plus. BAD wins over GOOD, and TRUE wins over EARLY.
	/// EARLY alone gives the first secret ending, and no switch at all gives the second. Only GOOD
	/// and TRUE on New Game+ arm the exit.
	/// </summary>
	[Theory]
	[InlineData("ENDING_GOOD", true, "GoodEnding", "ENDING_GOOD", true)]
	[InlineData("ENDING_BAD,ENDING_GOOD", false, "BadEnding", "ENDING_BAD", false)]
	[InlineData("ENDING_TRUE,ENDING_EARLY", true, "TrueEnding", "ENDING_TRUE", true)]
	[InlineData("ENDING_EARLY", true, "SecretEnding1", "ENDING_NAMELESS_START", false)]
	[InlineData("", true, "SecretEnding2", "ENDING_NAMELESS_INSIDE", false)]
	public void TheFirstEndingSwitchDecidesAndOnlyMainEndingsArmTheReplayAchievement(string switches, bool newGamePlus, string title, string achievement, bool armed)
	{
		PersistentData pData = StartGame();
		// RemoveEmptyEntries makes the empty row set no switch; without it Enum.Parse would get an
		// empty name and throw.
		foreach (string s in switches.Split(',', StringSplitOptions.RemoveEmptyEntries))
			pData.Switchs.Active((E_PSwitchs)Enum.Parse(typeof(E_PSwitchs), s));
		if (newGamePlus) pData.setDificultyLevel(E_DLevel.NEWGAMEPLUS);
		AchievementUnlocker plus = new GameObject("Plus").AddComponent<AchievementUnlocker>();

		EndingTexts e = Ending(plus);

		Assert.Equal(title, e.endingTitle.text);
		Assert.True(SteamUserStats.IsAchieved(achievement));
		Assert.Equal(armed ? plus : null, e.exit.achievementTriggered);
	}

	/// <summary>
	/// Credits whose one clip lasts length seconds, with exits to "SaveForReplay" and "LastScene".
	/// </summary>
	static CreditsAnim Credits(float length)
	{
		GameObject go = Scene.Object("Credits");
		Animation anim = go.AddComponent<Animation>();
		anim.AddClip(new AnimationClip("credits", length), "credits");
		CreditsAnim c = Scene.Add<CreditsAnim>(go, a =>
		{
			a.creditsAnim = anim;
			a.saveAfterCredits = Exit(Scene.Object("Save", go.transform), "SaveForReplay");
			a.lastScene = Exit(Scene.Object("Last", go.transform), "LastScene");
		});
		Scene.Activate();
		return c;
	}

	[Fact]
	public void CreditsPlayFasterWhileJumpIsHeldThenGoToTheSaveScene()
	{
		StartGame();
		Credits(8f);
		Engine.Run(1f);
		Input.SetKey(KeyCode.Space, true);
		// After one second at normal speed, 7 s of clip are left and must pass within 1.6 s.
		// Holding Space therefore plays the credits more than four times as fast.
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "SaveForReplay", 1.6f));
	}

	/// <summary>
	/// No scene change may come before seconds minus 0.3, and one must come within 0.6 s after
	/// that. This gives 8.4 to 9.0 s for the whole 8 s clip, and 0.4 to 1.0 s after Escape or pad
	/// button "1". The true ending leads to "LastScene".
	/// </summary>
	[Theory]
	[InlineData(false, "", "SaveForReplay", 8.7f)]
	[InlineData(true, "esc", "LastScene", 0.7f)]
	[InlineData(false, "pad", "SaveForReplay", 0.7f)]
	public void CreditsEndWithTheClipOrOnCancelAndTheTrueEndingGoesToTheLastScene(bool trueEnding, string skip, string scene, float seconds)
	{
		PersistentData pData = StartGame();
		if (trueEnding) pData.Switchs.Active(E_PSwitchs.ENDING_TRUE);
		Credits(8f);
		Engine.Step();
		if (skip == "esc") Press(KeyCode.Escape);
		if (skip == "pad") Input.SetButton("1", true);
		Assert.False(Engine.RunUntil(() => Application.loadedLevelName != "Test", seconds - 0.3f));
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == scene, 0.6f));
	}

	/// <summary>
	/// A save menu of three slots, each with a label, a used mark and a collider, that moves on to
	/// "Main Menu" once it has saved.
	/// </summary>
	static SaveGameMenu SaveMenu(bool newGamePlus)
	{
		GameObject go = Scene.Object("SaveMenu");
		UILabel[] labels = new UILabel[3];
		UISlicedSprite[] marks = new UISlicedSprite[3];
		Collider[] buttons = new Collider[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject slot = Scene.Object("Slot" + i, go.transform);
			labels[i] = slot.AddComponent<UILabel>();
			marks[i] = slot.AddComponent<UISlicedSprite>();
			buttons[i] = slot.AddComponent<BoxCollider>();
		}
		SaveGameMenu m = Scene.Add<SaveGameMenu>(go, s =>
		{
			s.newGamePlus = newGamePlus;
			s.slotText = labels;
			s.slotUsedMark = marks;
			s.btColliders = buttons;
			s.parentObj = Scene.Object("Parent", go.transform);
			s.afterSave = Exit(Scene.Object("After", go.transform), "Main Menu");
		});
		Scene.Activate();
		return m;
	}

	[Fact]
	public void NewGamePlusResetsTheRunAndSavesItIntoTheChosenSlot()
	{
		PersistentData pData = StartGame();
		pData.AddToInventory(64);
		pData.AddToInventory(6);
		pData.Switchs.Active(E_PSwitchs.MEHIRIM_DEFEATED);
		pData.Switchs.Active(E_PSwitchs.ENDING_TRUE);
		SaveGameMenu menu = SaveMenu(true);
		Engine.Step();

		// Entry 1 of the list is save slot 2, the one loaded back below.
		menu.SaveGame(menu.slotText[1].gameObject);

		Assert.False(menu.btColliders[0].enabled);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Main Menu", 2f));
		// Start over, so the run below comes from the save just written.
		NewProcess();
		pData = StartGame();
		pData.LoadGame(2, true);
		Assert.True(pData.IsNewGamePlus);
		Assert.Equal(E_DLevel.NEWGAMEPLUS, pData.getDificultyLevel());
		Assert.Equal("ciudad inicial prueba", pData.currLevel);
		Assert.Equal("INICIO", pData.entryPoint);
		// The reset run drops gear 64 and keeps gear 6. It clears the defeat and ending switches
		// and sets GAIA_ENTRY01 and GAIA_ENTRY04.
		Assert.Equal(0, pData.getGear(64).amount);
		Assert.Equal(1, pData.getGear(6).amount);
		Assert.False(pData.Switchs.IsActive(E_PSwitchs.MEHIRIM_DEFEATED));
		Assert.False(pData.Switchs.IsActive(E_PSwitchs.ENDING_TRUE));
		Assert.True(pData.Switchs.IsActive(E_PSwitchs.GAIA_ENTRY01) && pData.Switchs.IsActive(E_PSwitchs.GAIA_ENTRY04));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void APlainSaveKeepsTheRunAndTheReopenedListMarksReplaySlots(bool newGamePlus)
	{
		PersistentData pData = StartGame();
		pData.Switchs.Active(E_PSwitchs.MEHIRIM_DEFEATED);
		SaveGameMenu menu = SaveMenu(newGamePlus);
		Engine.Step();

		menu.SaveGame(menu.slotText[0].gameObject);
		menu.CloseWindow();
		menu.gameObject.SetActive(true);

		Assert.Equal(!newGamePlus, pData.Switchs.IsActive(E_PSwitchs.MEHIRIM_DEFEATED));
		// A New Game+ save is listed with a leading plus, and list entry 0 shows as "Slot1".
		Assert.StartsWith((newGamePlus ? "+" : "") + "Slot1 - Lv 1", menu.slotText[0].text);
		Assert.Equal("- Empty -", menu.slotText[1].text);
		Assert.True(menu.btColliders[1].enabled);
	}

	/// <summary>A level whose PersistentData has the inspector's cheats flag as given; without it,
	/// a slot is in play (slot -1 also counts as cheats).</summary>
	static LevelEnemies Level(bool cheats)
	{
		Scene.Add<PersistentData>(Scene.Object("PersistentData"), p =>
		{
			GameData.Fill(p);
			p.cheatsActive = cheats;
			if (!cheats) p.currentSlot = 1;
		});
		Scene.Activate();
		LevelEnemies lvl = Scene.BuildLevel();
		GameObject shrine = Scene.Object("Shrine");
		shrine.transform.position = new Vector3(10f, 0f, 0f);
		shrine.AddComponent<BoxCollider>().isTrigger = true;
		Scene.Add<CheckPoint>(shrine, c => c.spawnPoint = shrine);
		Scene.Activate();
		Engine.Step();
		return lvl;
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void CheatsGiveAHundredfoldHealthThatACheckpointRefills(bool cheats)
	{
		LevelEnemies lvl = Level(cheats);
		Assert.Equal(cheats, PersistentData.pData.Cheats);
		PlayerAttributes player = lvl.PlayerGObj.GetComponent<PlayerAttributes>();
		player.Health = 5000f;

		// At x 10 the player is inside the shrine's trigger, which records the shrine object's
		// name as the entry point.
		lvl.PlayerGObj.transform.position = new Vector3(10f, 0f, 0f);
		Engine.Step();

		Assert.Equal(PersistentData.pData.GetHealth(true) * (cheats ? 100f : 1f), player.FullHealth);
		Assert.Equal(cheats ? player.FullHealth : 5000f, player.Health);
		Assert.Equal("Shrine", PersistentData.pData.entryPoint);

		player.Health = 5000f;
		ChangeScene door = Exit(Scene.Object("Door"), "Next");
		Scene.Activate();
		Engine.Step();
		door.ForceEnter();
		Assert.Equal(cheats ? player.FullHealth : 5000f, player.Health);
	}

	static UILabel Label(string name, Transform parent) { return Scene.Object(name, parent).AddComponent<UILabel>(); }

	/// <summary>The shop window: its faces, wanderer and talk, the title, the scrolled list with its
	/// template row (Name, Cost, Buy, Sprite) and the info tables.</summary>
	static ShopManager Shop()
	{
		InteractArea talk = Scene.Object("ShopTalk").AddComponent<InteractArea>();
		GameObject go = Scene.Object("Shop", Scene.Object("Window").transform);
		go.SetActive(false);
		Transform t = go.transform;
		GameObject list = Scene.Object("List", t);
		list.AddComponent<UIGrid>();
		GameObject row = Scene.Object("Row", list.transform);
		foreach (string n in new[] { "Name", "Cost", "Buy" }) Label(n, row.transform);
		Scene.Object("Sprite", row.transform).AddComponent<UISprite>();
		row.AddComponent<BoxCollider>();
		GameObject title = Scene.Object("TitleButton", t);
		Label("Title", title.transform);
		ShopManager shop = Scene.Add<ShopManager>(go, m =>
		{
			m.bearerSprite = Scene.Object("Bearer", t).AddComponent<UISprite>();
			m.ergoSprite = Scene.Object("Ergo", t).AddComponent<UISprite>();
			m.wanderer = Scene.Object("Wanderer", t).AddComponent<Animator>();
			m.shopTalk = talk;
			m.currentSouls = Label("Souls", t);
			m.titleButton = title.AddComponent<UIButtonKeys>();
			m.buySellLabel = Label("BuySell", t);
			m.itemBuySellLabel = Label("ItemBuySell", t);
			m.itemsDragPanel = list.AddComponent<UIDraggablePanel>();
			m.baseItem = row.AddComponent<UIButtonKeys>();
			Transform info = Scene.Object("Info", t).transform;
			m.shopGear = Enumerable.Range(0, 12).Select(i => Label("Info" + i, info)).ToArray();
			m.equipedGear1 = new[] { Label("Equiped1", Scene.Object("Table1", t).transform) };
			m.equipedGear2 = new[] { Label("Equiped2", Scene.Object("Table2", t).transform) };
		});
		Scene.Activate();
		return shop;
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void CheatsOpenTheShopAtTierFour(bool cheats)
	{
		Level(cheats);
		// Every gear but 40 is moved to tier 5, so a shop opened at tier 4 lists gear 40 alone.
		// Without cheats, the list shows only its "None" row.
		foreach (Gear g in PersistentData.pData.allGear) g.tier = 5;
		PersistentData.pData.allGear[40].tier = 4;
		ShopManager shop = Shop();
		Engine.Step();

		shop.gameObject.SetActive(true);
		shop.BuyItems();

		// Rows are clones of the template named "Row(Clone)", and Single also checks there is
		// exactly one.
		UIButtonKeys row = shop.GetComponentsInChildren<UIButtonKeys>().Single(b => b.name == "Row(Clone)");
		Assert.Equal(cheats ? TextManager.Translate("gear40") : "None", row.transform.Find("Name").GetComponent<UILabel>().text);
	}
}
