// The main menu (UIIntergate, StartGame, UIFade, the newGameScene ChangeScene), driven by
// the messages NGUI would send, from the menu scene as the logos load it, into the level it loads;
// the difficulty popup, open only outside the main menu, in a level's pause menu.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Exercises the main menu by sending UIIntergate its method names as messages, then checks
/// PlayerPrefs, PersistentData and the loaded level name. Menu() registers builders for the menu
/// and two level names in Engine.Scenes, starts the game and runs until the menu has loaded.
/// BehindGate() switches selectMenu on directly instead of logging in. Saved() writes a save
/// through PersistentData and then calls NewProcess, so the next world starts with that save only
/// in PlayerPrefs. With two Saved calls, Continue is expected to load the slot of the later one.
/// The difficulty tests open the options from a level's pause menu through PauseTests.Options.
/// </summary>
public class MenuTests : GameTest
{
	const string First = "First Level";

	/// <summary>The main menu scene (Scene.BuildMenu) as the logos load it, run a frame.</summary>
	internal static UIIntergate Menu()
	{
		// First Level and Level B both build through Scene.BuildLevel, so any menu choice that
		// loads either gets a level scene with a player.
		Engine.Scenes["Main Menu"] = () => Scene.BuildMenu(First, "Start");
		Engine.Scenes[First] = Engine.Scenes["Level B"] = () => Scene.BuildLevel();
		StartGame();
		// The start scene reaches the menu on its own; up to 20 s of engine time is allowed before
		// the menu name must show.
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Main Menu", 20f));
		Engine.Step();
		return UIIntergate.GetIntergate();
	}

	/// <summary>A save made by the game itself: a checkpoint reached in slot at level/entry.</summary>
	static void Saved(int slot, string level, string entry, E_DLevel dificulty = E_DLevel.MEDIUM)
	{
		// Starts a world, clears saved values with ResetAllData, and stores a checkpoint in the
		// given slot. NewProcess then resets the engine and statics while PlayerPrefs keep the
		// save.
		PersistentData pData = StartGame();
		pData.ResetAllData();
		pData.setDificultyLevel(dificulty);
		pData.Slot = slot;
		pData.SetCheckPoint(level, entry, true, false, true);
		NewProcess();
	}

	/// <summary>The level the menu loads (Scene.BuildLevel), with the player of the chosen skins,
	/// runs without errors.</summary>
	static void InLevel(string level)
	{
		// Up to 3 s are allowed for the load, then a further second of frames runs so the level's
		// scripts have created the player.
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == level, 3f));
		Engine.Run(1f);
		Assert.NotNull(LevelEnemies.Instance.PlayerGObj);
	}

	// Past the tester gate: what its success shows (LoginSuccesful), never a login.
	static UIIntergate BehindGate()
	{
		UIIntergate ui = Menu();
		// Only selectMenu is switched on; the login panel and its name check are never used.
		ui.selectMenu.SetActive(true);
		return ui;
	}

	[Fact]
	public void NewGameInASlotSavesItAndLoadsTheFirstLevel()
	{
		UIIntergate ui = BehindGate();
		PersistentData pData = PersistentData.pData;
		// Set to 50 beforehand, so the 0 read from coins2 shows the slot was not saved from that
		// live value.
		pData.coins = 50;

		ui.SendMessage("NewGame");
		ui.SendMessage("SetSlot2");

		InLevel(First);
		Assert.Equal(2, pData.Slot);
		Assert.Equal(2, PlayerPrefs.GetInt("lastSlot"));
		// The saved place begins with the level and entry, each followed by a semicolon.
		Assert.StartsWith(First + ";Start;", PlayerPrefs.GetString("currentPlace2"));
		Assert.Equal(0, PlayerPrefs.GetInt("coins2"));
		Assert.True(pData.Switchs.IsActive((E_PSwitchs)400));
		Assert.Equal(new[] { "airbeam", "assaultbegin", "beam3" }, pData.GetUnlockedSkills(true));
		Assert.Equal(new[] { "airbeam", "assaultbegin", "launcher" }, pData.GetUnlockedSkills(false));
	}

	[Fact]
	public void ContinueLoadsTheLastSlotAtItsSavedPlace()
	{
		Saved(1, "Level A", "Door1");
		Saved(3, "Level B", "Door2");
		UIIntergate ui = BehindGate();

		ui.SendMessage("ContinueGame");

		InLevel("Level B");
		Assert.Equal(3, PersistentData.pData.Slot);
		Assert.Equal("Door2", PersistentData.pData.entryPoint);
	}

	[Theory]
	[InlineData(E_DLevel.MEDIUM, "")]
	[InlineData(E_DLevel.NEWGAMEPLUS, "+")]
	public void LoadListsTheSavedSlotsAndAnEmptyOneStartsANewGame(E_DLevel dificulty, string plus)
	{
		// The slot label joins the plus mark, slot number, level 1, "save" with the level name,
		// and the date. The date is read back from dateString3, so the expected text does not
		// depend on the clock.
		Saved(3, "ciudad inicial prueba", "INICIO", dificulty);
		UIIntergate ui = BehindGate();

		ui.SendMessage("LoadGame");

		string date = PlayerPrefs.GetString("dateString3");
		Assert.Equal(plus + "Slot3 - Lv 1  saveciudad inicial prueba  " + date, ui.slotText[2].text);
		// slotText is zero-based: index 2 is slot 3 and index 3 is slot 4. SetSlot4 on the empty
		// slot starts a new game in First Level.
		Assert.Equal("- Empty -", ui.slotText[3].text);
		Assert.Equal("Continue" + plus, ui.continueText.text);
		ui.SendMessage("SetSlot4");
		InLevel(First);
		Assert.Equal(4, PlayerPrefs.GetInt("lastSlot"));
	}

	[Fact]
	public void ChoosingASavedSlotInLoadModeLoadsIt()
	{
		Saved(2, "Level B", "Door2");
		Saved(1, "Level A", "Door1");
		UIIntergate ui = BehindGate();

		ui.SendMessage("LoadGame");
		ui.SendMessage("SetSlot2");

		InLevel("Level B");
		Assert.Equal(2, PersistentData.pData.Slot);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ContinueAndLoadAreGreyAndOffWithoutASave(bool saved)
	{
		if (saved) Saved(5, "Level A", "Door1");
		UIIntergate ui = Menu();

		// Buttons 0 and 2 follow whether a save exists, in both collider and colour, while 1 and 3
		// stay on. With no save, selecting the first button is expected to hover index 1.
		Assert.Equal(new[] { saved, true, saved, true }, ui.menuBts.Select(b => b.GetComponent<Collider>().enabled));
		Assert.Equal(saved ? Color.white : Color.grey, ui.menuBts[0].GetComponent<UILabel>().color);
		ui.SendMessage("SelectFirstMenuButton");
		Assert.Same(ui.menuBts[saved ? 0 : 1].gameObject, UICamera.hoveredObject);
	}

	[Fact]
	public void ContinueWithoutASaveListsTheSlotsForANewGame()
	{
		UIIntergate ui = BehindGate();
		ui.SendMessage("ContinueGame");
		Engine.Run(1f);
		// With no save, ContinueGame stays in the menu and every slot label reads "- Empty -".
		Assert.Equal("Main Menu", Application.loadedLevelName);
		Assert.All(ui.slotText, l => Assert.Equal("- Empty -", l.text));
	}

	[Fact]
	public void TheTutorialButtonLoadsTheTutorial()
	{
		UIIntergate ui = Menu();
		PersistentData.pData.currLevel = "Level A";

		// Selecting button 3 through UICamera.selectedObject is enough, with no message; half a
		// second later the tutorial scene has loaded.
		UICamera.selectedObject = ui.menuBts[3].gameObject;
		Engine.Run(0.5f);

		Assert.Equal("TUTORIAL EN ELLO", Application.loadedLevelName);
	}

	[Fact]
	public void TheTesterGateRefusesUnknownNamesAndQuitsAfterTen()
	{
		UIIntergate ui = Menu();
		ui.SendMessage("NewGameLogin");

		// Ten tries: an empty name first, then Tester152 to Tester160. The login stays open after
		// each try, quit is requested only after the tenth, and failLogin is expected to have
		// played once per try across all AudioSources.
		for (int i = 1; i <= 10; i++)
		{
			Assert.False(Application.s_QuitRequested);
			ui.username.value = i == 1 ? "" : "Tester" + (150 + i);
			ui.SendMessage("TryLogin");
			Assert.True(ui.login.activeSelf);
			Assert.False(ui.selectMenu.activeSelf);
		}
		Assert.True(Application.s_QuitRequested);
		Assert.Equal(10, Object.FindObjectsOfType<AudioSource>().Sum(a => a.m_Played.Count(c => c == ui.failLogin)));
	}

	[Fact]
	public void ChoosingEasyAsksThenLocksItAndTheSlotSavesIt()
	{
		Level();
		PersistentData pData = PersistentData.pData;
		UIIntergate ui = PauseTests.Options();

		// Setting EASY only shows the confirmation and leaves MEDIUM. DifConfirm applies EASY,
		// hides the popup and turns off both the popup and its collider. A checkpoint saved
		// afterwards in slot 4 writes 1 to dificultyLevel4.
		ui.dificulty.value = "EASY";
		Assert.True(ui.confirmationDificulty.activeSelf);
		Assert.Equal(E_DLevel.MEDIUM, pData.getDificultyLevel());
		ui.SendMessage("DifConfirm");

		Assert.Equal(E_DLevel.EASY, pData.getDificultyLevel());
		Assert.False(ui.confirmationDificulty.activeSelf);
		Assert.False(ui.dificulty.enabled);
		Assert.False(ui.dificulty.GetComponent<Collider>().enabled);
		pData.Slot = 4;
		pData.SetCheckPoint(First, "Start", true, false, true);
		Assert.Equal(1, PlayerPrefs.GetInt("dificultyLevel4"));
	}

	[Fact]
	public void CancellingEasyKeepsMediumAndTheMainMenuPopupIsLocked()
	{
		Level();
		PersistentData pData = PersistentData.pData;
		UIIntergate ui = PauseTests.Options();
		ui.dificulty.value = "EASY";
		ui.SendMessage("DifCancel");
		Assert.Equal("MEDIUM", ui.dificulty.value);
		Assert.False(ui.confirmationDificulty.activeSelf);
		Assert.Equal(E_DLevel.MEDIUM, pData.getDificultyLevel());
		Assert.True(ui.dificulty.enabled);

		// After a new process, the main menu's difficulty collider is expected off.
		NewProcess();
		Assert.False(Menu().dificulty.GetComponent<Collider>().enabled);
	}

	[Theory]
	[InlineData("Bearer", 12)]
	[InlineData("Ergo", 13)]
	public void SkinsAreChosenByTheirRequirementAndSavedInTheConfig(string who, int field)
	{
		UIIntergate ui = Menu();
		Transform[] prefabs = who == "Bearer" ? ui.bearerPrefabs : ui.ergoPrefabs;
		System.Func<Transform> worn = () => who == "Bearer" ? LevelEnemies.bearerPrefab : LevelEnemies.ergoPrefab;
		// The * in each message name becomes Bearer or Ergo, so one body checks both pickers.
		System.Action<string> send = m => ui.SendMessage(m.Replace("*", who));

		// Next shows the second skin's name, but Select keeps prefab 0 until GameFinished; after
		// that Select wears prefab 1 and writes "1" to the config field. One more Next and Select
		// still leave prefab 1 worn. Two Previous and Select return to prefab 0 and write "0".
		send("Next*Skin");
		Assert.Equal(who == "Bearer" ? "White Lady" : "True Form", (who == "Bearer" ? ui.bearerSkinName : ui.ergoSkinName).text);
		send("Select*Skin");
		Assert.Same(prefabs[0], worn());
		PersistentData.pData.GameFinished();
		send("Select*Skin");
		Assert.Same(prefabs[1], worn());
		Assert.Equal("1", PlayerPrefs.GetString("config").Split(';')[field]);
		send("Next*Skin");
		send("Select*Skin");
		Assert.Same(prefabs[1], worn());
		send("Previous*Skin");
		send("Previous*Skin");
		send("Select*Skin");
		Assert.Same(prefabs[0], worn());
		Assert.Equal("0", PlayerPrefs.GetString("config").Split(';')[field]);
	}

	[Fact]
	public void QuitReachesApplicationQuitAndSteamShutdown()
	{
		UIIntergate ui = Menu();
		// The menu start has initialised the Steam API; QuitGame requests the quit and shuts the
		// API down.
		Assert.True(Steamworks.SteamAPI.Initialized);
		ui.SendMessage("QuitGame");
		Assert.True(Application.s_QuitRequested);
		Assert.False(Steamworks.SteamAPI.Initialized);
	}

	[Fact]
	public void UserReaderHidesBothPanelsAtStart()
	{
		Menu();
		GameObject no = Scene.Object("NoUser"), si = Scene.Object("SiUser");
		Scene.Add<UserReader>(Scene.Object("User"), u =>
		{
			u.noUser = no;
			u.siUser = si;
		});
		Scene.Activate();
		// Both panels are active when the UserReader is activated and both are expected inactive
		// one frame later.
		Assert.True(no.activeSelf && si.activeSelf);
		Engine.Step();
		Assert.False(no.activeSelf || si.activeSelf);
	}
}
