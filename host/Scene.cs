// The start's part of the engine: it builds in code the objects that the game's scenes would hold
// (scenes are not in the project), with the inspector data they need in its plainest working form.
// The tests build their scenes with the same helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using UnityEngine;

public static class Scene
{
	static readonly List<GameObject> pending = new List<GameObject>();

	/// <summary>A scene object, held inactive until Activate, so that its fields are set before
	/// Awake as the engine's scene loading does.</summary>
	public static GameObject Object(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		else
		{
			go.SetActive(false);
			pending.Add(go);
		}
		return go;
	}

	/// <summary>Adds a script to a scene object and sets its fields before it wakes.</summary>
	public static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
	{
		T c = go.AddComponent<T>();
		if (setup != null) setup(c);
		return c;
	}

	/// <summary>A prefab: an asset object, outside the scene, to be instantiated.</summary>
	public static GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		go.m_IsAsset = true;
		return go;
	}

	/// <summary>The screen fader prefab: a root with a FadeManager child drawing a texture.</summary>
	public static GameObject Fader()
	{
		GameObject root = Prefab("ScreenFader");
		GameObject fader = new GameObject("Fader");
		fader.transform.parent = root.transform;
		Add<FadeManager>(fader, f => f.black = fader.AddComponent<UITexture>());
		return root;
	}

	/// <summary>The interface root and its camera, the parent of HUD and loading screens.</summary>
	public static Transform GuiCamera()
	{
		GameObject cam = Object("Camera", Object("UI Root").transform);
		cam.AddComponent<Camera>().orthographic = true;
		return cam.transform;
	}

	/// <summary>Wakes the objects built since the last call, in the order they were made. As when
	/// a scene loads, all of them are active before the first Awake, so that an Awake finds the
	/// others (FindObjectOfType, Camera.main) even when they are not awake yet.</summary>
	public static void Activate()
	{
		List<GameObject> all = pending.ToList();
		pending.Clear();
		Engine.Silently(() => { foreach (GameObject go in all) go.SetActive(true); });
		foreach (GameObject go in all) Engine.ActivationChanged(go, false);
	}

	/// <summary>A LevelEnemies in menu mode, as every scene with a ChangeScene holds: the prefabs it
	/// instantiates and the interface camera that carries the loading screens.</summary>
	public static LevelEnemies MenuLevel()
	{
		return Add<LevelEnemies>(Object("LevelEnemies"), l =>
		{
			l.isMenu = true;
			l.pauseMenu = Prefab("pauseMenu");
			l.inventory = Prefab("inventory");
			l.screenFader = Fader();
			l.baseCamera = GuiCamera();
		});
	}

	/// <summary>A script on a new child object of parent.</summary>
	public static T Child<T>(string name, Transform parent) where T : Component
	{
		return Object(name, parent).AddComponent<T>();
	}

	static UIPopupList Popup(string name, Transform parent, params string[] items)
	{
		UIPopupList p = Child<UIPopupList>(name, parent);
		p.items.AddRange(items);
		return p;
	}

	/// <summary>A menu button: label, colours, key navigation and the collider NGUI clicks on.</summary>
	public static UIButtonKeys Button(string name, Transform parent)
	{
		GameObject go = Object(name, parent);
		go.AddComponent<UILabel>();
		go.AddComponent<UIButtonColor>();
		go.AddComponent<BoxCollider>();
		return go.AddComponent<UIButtonKeys>();
	}

	/// <summary>A UIIntergate with the option widgets its Awake reads (popup items stand for their
	/// values) and the difficulty popup and its confirmation wired as in the scenes. With mainMenu it
	/// also holds the main menu panels: login (with blank clips for a failed and a good login), slot
	/// list (selectMenu, five slot labels) and the skin choice, one skin per requirement kind (free,
	/// completed game, pack), named by its text code, each a player prefab. Under parent when given
	/// (a prefab's part).</summary>
	static UIIntergate Intergate(bool mainMenu, Transform parent = null)
	{
		GameObject go = Object(mainMenu ? "Main Menu" : "Options", parent);
		Transform t = go.transform;
		return Add<UIIntergate>(go, ui =>
		{
			ui.musicScroll = Child<UIScrollBar>("Music", t);
			ui.sfxScroll = Child<UIScrollBar>("Sfx", t);
			ui.voicesScroll = Child<UIScrollBar>("Voices", t);
			ui.mouseScroll = Child<UIScrollBar>("Mouse", t);
			ui.musicPercent = ui.musicScroll.gameObject.AddComponent<UILabel>();
			ui.sfxPercent = ui.sfxScroll.gameObject.AddComponent<UILabel>();
			ui.voicesPercent = ui.voicesScroll.gameObject.AddComponent<UILabel>();
			ui.mousePercent = ui.mouseScroll.gameObject.AddComponent<UILabel>();
			ui.resList = Popup("Resolution", t);
			ui.qualityList = Popup("Quality", t);
			ui.framerate = Popup("Framerate", t, "-1", "60", "30");
			ui.vSync = Popup("VSync", t, "0", "1", "2");
			ui.blur = Popup("Blur", t, "0", "1", "2");
			ui.antialiasing = Popup("Antialiasing", t, "None", "Low", "High");
			ui.language = Popup("Language", t, "ENG", "ESP", "FRE", "KOR");
			ui.dificulty = Popup("Difficulty", t, "EASY", "MEDIUM");
			ui.dificulty.gameObject.AddComponent<BoxCollider>();
			ui.dificulty.gameObject.AddComponent<UILabel>();
			ui.dificultColor = ui.dificulty.gameObject.AddComponent<UIButtonColor>();
			EventDelegate.Add(ui.dificulty.onChange, ui.SelectDificult);
			ui.confirmationDificulty = Object("Confirm", t);
			ui.confirmationDificulty.SetActive(false);
			ui.dificultyConfirmButtons = new[] { Child<UISprite>("Yes", ui.confirmationDificulty.transform), Child<UISprite>("No", ui.confirmationDificulty.transform) };
			ui.dificultyConfirmLabels = new[] { Child<UILabel>("Yes", ui.confirmationDificulty.transform), Child<UILabel>("No", ui.confirmationDificulty.transform) };
			ui.invertY = Child<UIToggle>("InvertY", t);
			ui.blackBarText = Child<UILabel>("BlackBar", t);
			if (!mainMenu) return;
			ui.mainMenu = Object("Buttons", t);
			ui.login = Object("Login", t);
			ui.login.SetActive(false);
			ui.username = ui.login.AddComponent<UIInput>();
			ui.failLogin = new AudioClip("failLogin", 0.5f);
			ui.successLogin = new AudioClip("successLogin", 0.5f);
			ui.selectMenu = Object("Slots", t);
			ui.selectMenu.SetActive(false);
			ui.slotText = Enumerable.Range(1, 5).Select(i => Child<UILabel>("Slot" + i, ui.selectMenu.transform)).ToArray();
			ui.continueText = Child<UILabel>("ContinueText", t);
			ui.bearerSkinName = Child<UILabel>("BearerSkin", t);
			ui.ergoSkinName = Child<UILabel>("ErgoSkin", t);
			ui.bearerSkins = new[] { "Default", "White Lady", "Inquisitor" };
			ui.ergoSkins = new[] { "Default", "True Form", "Martial Artist" };
			ui.bearerReq = ui.ergoReq = new[] { 0, 1, 2 };
			ui.bearerPrefabs = new[] { "bearer prefab", "bearer skinned", "bearer inquisitor" }.Select(n => Player(n, true, null).transform).ToArray();
			ui.ergoPrefabs = new[] { "ergo prefab", "ergo trueform", "ergo brucelee" }.Select(n => Player(n, false, null).transform).ToArray();
			ui.bearerImgs = ui.bearerSkins.Select(n => Child<UITexture>(n, t).gameObject).ToArray();
			ui.ergoImgs = ui.ergoSkins.Select(n => Child<UITexture>(n, t).gameObject).ToArray();
		});
	}

	/// <summary>The main menu scene: a LevelEnemies in menu mode, a TextManager, a
	/// MusicHandler, the UIIntergate with its panels and its option widgets (wired once its Awake has
	/// filled them), and the menu buttons Continue, New Game, Load Game and Tutorial (menuBts in that
	/// order). StartGame sits on Continue, New Game and Tutorial, all entering the newGameScene
	/// ChangeScene (to firstLevel at entry); the new-game and continue fades end on the New Game and
	/// Continue buttons, from a clear fade texture. Continue is grey until a save exists (then New
	/// Game's colours). The main camera carries the image effects; a StartFadeCamera brings back the
	/// time scale and the sound that the scene change left off.</summary>
	public static UIIntergate BuildMenu(string firstLevel, string entry)
	{
		MainCamera();
		MenuLevel();
		Texts();
		Music();
		Object("StartFade").AddComponent<StartFadeCamera>();
		UIIntergate ui = Intergate(true);
		ChangeScene first = Add<ChangeScene>(Object("New Game Scene"), c =>
		{
			c.nextLevel = firstLevel;
			c.checkPoint = entry;
		});
		Transform buttons = ui.mainMenu.transform;
		ui.menuBts = new[] { "Continue", "New Game", "Load Game", "Tutorial" }.Select(n => Button(n, buttons)).ToArray();
		ui.menuBts[0].GetComponent<UILabel>().color = Color.grey;
		foreach (int i in new[] { 0, 1, 3 })
			Add<StartGame>(ui.menuBts[i].gameObject, s =>
			{
				s.newGameScene = first;
				s.isContinue = i == 0;
				s.isTutorial = i == 3;
				s.selfColors = s.GetComponent<UIButtonColor>();
				s.sonColor = s.GetComponent<UILabel>();
				if (i == 0) s.refColors = ui.menuBts[1].GetComponent<UIButtonColor>();
			});
		UITexture black = Child<UITexture>("Fade", ui.transform);
		black.alpha = 0f;
		ui.newFade = Add<UIFade>(black.gameObject, f => { f.fadeWidget = black; f.target = ui.menuBts[1].gameObject; });
		ui.continueFade = Add<UIFade>(Object("ContinueFade", ui.transform), f => { f.fadeWidget = black; f.target = ui.menuBts[0].gameObject; });
		Activate();
		Wire(ui);
		return ui;
	}

	/// <summary>The start of the game: PersistentData, the main camera with the image effects the
	/// saved settings go to, a LevelEnemies in menu mode, and the logos with their ChangeScene
	/// pointing at the menu scene.</summary>
	public static void BuildFirst(string menuScene)
	{
		Add<PersistentData>(Object("PersistentData"), GameData.Fill);
		MainCamera();
		MenuLevel();
		GameObject logos = Object("Logos");
		ChangeScene next = Add<ChangeScene>(logos, c =>
		{
			c.nextLevel = menuScene;
			c.save = false;
		});
		Add<FirstTimeLogos>(logos, f => f.nextLevel = next);
		Activate();
	}

	/// <summary>A level scene: PersistentData first (the living
	/// one is kept, e.g. after StartGame), the main camera with MouseCamera and the image effects, the
	/// interface (bars, texts, level title, talk portraits, the minimap: its map, arrow and marks under
	/// the panel they hide with, the player's arrow turned against the panel three levels up, the enemy
	/// mark beside it), MusicHandler, HitManager, StepSoundManager, the "Enemy" and "Effect" pools, a
	/// floor, the CheckPoint named entryPoint (else pData's entry point, else
	/// "Start"), the StartFadeCamera, and the LevelEnemies, out of menu mode, with its menu prefabs,
	/// its ChangeScene to the menu scene (no save) and TextManager beside it. The two player prefabs are
	/// put where PersistentData loads them from ("PrefabPlayers/bearer prefab", "ergo prefab");
	/// players sets up each before the LevelEnemies spawns them at the CheckPoint. Objects the test
	/// built with Object before this call wake with the level; setup sets the LevelEnemies' other
	/// inspector fields before it wakes.</summary>
	public static LevelEnemies BuildLevel(string entryPoint = null, Action<GameObject> players = null, Action<LevelEnemies> setup = null)
	{
		PersistentData pd = PersistentData.FindPersistenData() ?? Add<PersistentData>(Object("PersistentData"), GameData.Fill);
		if (entryPoint != null || string.IsNullOrEmpty(pd.entryPoint)) pd.entryPoint = entryPoint ?? "Start";
		Resources.Put("PrefabPlayers/bearer prefab", Player("bearer prefab", true, players));
		Resources.Put("PrefabPlayers/ergo prefab", Player("ergo prefab", false, players));

		GameObject main = MainCamera();
		main.transform.position = new Vector3(0f, 2f, -6f);
		Add<MouseCamera>(main, m =>
		{
			m.normalDirection = new Vector3(-1f, 0f, 0f);
			m.normalDistance = 6f;
			m.minDistance = 1f;
			m.normalHeight = m.maxHeight = 2f;
			m.minHeight = 1f;
		});

		Transform gui = GuiCamera();
		Transform bars = Object("Bars", gui).transform;
		GameObject playerBar = Object("PlayerBar", bars);
		GameObject bossBar = Object("BossBar", bars);
		bossBar.SetActive(false);
		Transform hud = Object("HUD", gui).transform;
		Add<BarManager>(hud.gameObject, b =>
		{
			b.hpBar = Child<UISprite>("HP", playerBar.transform);
			b.kiBar = Child<UISprite>("Ki", playerBar.transform);
			b.zeonBar = Child<UISprite>("Zeon", playerBar.transform);
			b.bearerFace = Object("BearerFace", playerBar.transform);
			b.ergoFace = Object("ErgoFace", playerBar.transform);
			b.dizzyIcon = Object("Dizzy", playerBar.transform);
			b.bossBar = bossBar;
			b.bossHPBar = Child<UISprite>("BossHP", bossBar.transform);
			b.bossNameLabel = Child<UILabel>("BossName", bossBar.transform);
			b.iconGrid = Child<UIGrid>("Icons", hud);
			int n = Enum.GetValues(typeof(BarManager.IconTypes)).Length;
			b.icons = Enumerable.Range(0, n).Select(i => Object("Icon" + i, b.iconGrid.transform)).ToArray();
			b.plusIcons = Enumerable.Range(0, n).Select(i => Object("Plus" + i, b.icons[i].transform)).ToArray();
			foreach (GameObject icon in b.icons.Concat(b.plusIcons).Append(b.dizzyIcon)) icon.SetActive(false);
			b.comboBar = Object("Combo", hud);
			b.comboLabel = Child<UILabel>("Count", b.comboBar.transform);
			b.comboMultLabel = Child<UILabel>("Mult", b.comboBar.transform);
			b.comboTimeBar = Child<UISprite>("Time", b.comboBar.transform);
			b.comboStepBar = Child<UISprite>("Step", b.comboBar.transform);
			b.consumableFiller = Enumerable.Range(0, 3).Select(i => Child<UISprite>("Filler" + i, hud)).ToArray();
			foreach (UISprite filler in b.consumableFiller) filler.fillAmount = 0f;
			b.consumableName = Enumerable.Range(0, 3).Select(i => Child<UILabel>("Item" + i, hud)).ToArray();
		});
		Animator title = Child<Animator>("LevelTitle", gui);
		title.gameObject.SetActive(false);
		GameObject saving = Object("Saving", gui);
		saving.SetActive(false);
		Transform minimap = Object("Minimap", gui).transform;

		Music();
		Add<HitManager>(Object("HitManager"));
		Add<StepSoundManager>(Object("StepSoundManager"), s => s.defaultClip = new AudioClip("step", 0.2f));
		foreach (string pool in new[] { "Enemy", "Effect" })
			Add<SpawnPool>(Object("Pool_" + pool), p => p.poolName = pool);
		BoxCollider floor = Object("Floor").AddComponent<BoxCollider>();
		floor.center = new Vector3(0f, -0.5f, 0f);
		floor.size = new Vector3(200f, 1f, 200f);
		GameObject checkPoint = Object(pd.entryPoint);
		Add<CheckPoint>(checkPoint, c => c.spawnPoint = Object("SpawnPoint", checkPoint.transform));

		Transform models = Object("Models", Object("ModelsCamera", gui).transform).transform;
		models.parent.gameObject.AddComponent<AntialiasingAsPostEffect>();
		ConversationModelsPool[] portraits = { Child<ConversationModelsPool>("Left", models), Child<ConversationModelsPool>("Right", models) };
		Object("StartFade").AddComponent<StartFadeCamera>();

		GameObject level = Object("LevelAttributes");
		LevelEnemies lvl = Add<LevelEnemies>(level, l =>
		{
			l.isMenu = false;
			l.pauseMenu = PauseMenu();
			l.inventory = Inventory();
			l.deathMenu = DeathMenu();
			l.cheatsMenu = CheatsMenu();
			l.goMainMenu = Add<ChangeScene>(Object("GoMainMenu"), c =>
			{
				c.nextLevel = Program.MenuScene;
				c.save = false;
			});
			l.conversationModels = portraits;
			l.screenFader = Fader();
			l.baseCamera = gui;
			l.playerBar = playerBar;
			l.bossBar = bossBar;
			l.levelTitle = title;
			l.titleLabel = Child<UILabel>("Title", title.transform);
			l.subtitleLabel = Child<UILabel>("Subtitle", title.transform);
			l.savingImage = saving;
			l.mapTexture = Child<UITexture>("Map", Object("MapPanel", minimap).transform).transform;
			l.playerArrow = Child<UISprite>("Arrow", Object("Marks", Object("Frame", l.mapTexture.parent).transform).transform).transform;
			l.enemyMark = Prefab("EnemyMark");
			l.lockonPrefab = Prefab("lockon");
			l.lockonPrefab.AddComponent<MeshRenderer>();
			l.minibarPrefab = Prefab("minibar");
			Add<BarInfo>(l.minibarPrefab, b =>
			{
				b.hpBar = Child<UISprite>("HP", l.minibarPrefab.transform);
				b.nameLabel = Child<UILabel>("Name", l.minibarPrefab.transform);
			});
			l.itemUsedSound = new AudioClip("itemUsedSound", 0.5f);
			l.consumableOff = new AudioClip("consumableOff", 0.5f);
			l.enemiesLayer = l.enemiesWithoutAlwaysLayer = 1 << (int)CollisionLayers.Tangible;
			if (setup != null) setup(l);
		});
		Add<TextManager>(level, t =>
		{
			Transform talk = Object("Talk", Object("TalkPanel", gui).transform).transform;
			talk.parent.gameObject.SetActive(false);
			t.title = Child<UILabel>("Title", talk);
			t.titleRight = Child<UILabel>("TitleRight", talk);
			t.text = Child<UILabel>("Text", talk);
			t.biggerText = Child<UILabel>("BiggerText", talk);
			t.talkBackground = Child<UISprite>("Background", talk);
			t.nextText = Child<UISprite>("Next", talk);
			t.interactText = Child<UILabel>("Interact", Object("Interact", Object("InteractPanel", gui).transform).transform);
			t.interactText.transform.parent.parent.gameObject.SetActive(false);
			t.tutorialText = Child<UILabel>("Text", Object("Tutorial", Object("TutorialPanel", gui).transform).transform);
			t.tutorialText.transform.parent.parent.gameObject.SetActive(false);
			t.souls = Child<UILabel>("Souls", Object("Souls", Object("SoulsPanel", gui).transform).transform);
			t.souls.transform.parent.parent.gameObject.SetActive(false);
			t.exp = Child<UILabel>("Exp", Object("ExpPanel", gui).transform);
			t.exp.transform.parent.gameObject.SetActive(false);
			t.dmgNum = Child<UILabel>("DamageNumber", gui);
			t.dmgNum.gameObject.AddComponent<UIFloatingNumber>();
			t.dmgNum.gameObject.SetActive(false);
			t.unasignedPoints = Object("UnasignedPoints", gui);
			t.levelUp = Object("LevelUp", gui);
			t.unasignedPoints.SetActive(false);
			t.levelUp.SetActive(false);
			t.cutsceneFade = Child<UITexture>("CutsceneFade", Object("Fade", Object("FadePanel", gui).transform).transform);
			t.cutsceneFade.transform.parent.parent.gameObject.SetActive(false);
			t.backgroundTexture = Child<UITexture>("BackgroundTexture", gui);
			t.inferiorCutsceneBar = CutsceneBar("inferior", gui);
			t.superiorCutsceneBar = CutsceneBar("superior", gui);
			t.skip = Object("Skip", gui);
			t.skip.SetActive(false);
			GameObject narration = Object("Narration", gui);
			narration.SetActive(false);
			t.memoryReader = Add<MemoryReader>(Object("MemoryReader", narration.transform), m =>
			{
				m.titleMemory = Child<UILabel>("Title", m.transform);
				m.contentMemory = Child<UILabel>("Content", m.transform);
				m.scroll = Child<UIScrollBar>("Scroll", m.transform);
			});
			t.optionParent = Object("Options", gui);
			t.optionParent.SetActive(false);
			t.optionBack = t.optionParent.AddComponent<MenuBack>();
			t.questionLabels = Enumerable.Range(0, 6).Select(i => Widget<UILabel>("Question" + i, t.optionParent.transform)).ToArray();
			t.decisionParent = Object("Decisions", gui);
			t.decisionParent.SetActive(false);
			t.decisionBack = t.decisionParent.AddComponent<MenuBack>();
			t.decisionLabels = Enumerable.Range(0, 2).Select(i => Widget<UILabel>("Decision" + i, t.decisionParent.transform)).ToArray();
			foreach (UILabel d in t.decisionLabels)
				Activates(d.transform.parent.gameObject, (t.decisionParent, false));
			t.leftModels = portraits[0];
			t.rightModels = portraits[1];
			t.guiCam = gui.GetComponent<Camera>();
		});
		Activate();
		return lvl;
	}

	/// <summary>A widget two levels under group (group / its button / widget), as TextManager shows
	/// and hides a widget's button.</summary>
	static T Widget<T>(string name, Transform group) where T : Component
	{
		return Child<T>(name, Object(name + " button", group).transform);
	}

	/// <summary>A cinema bar: its Animation two levels under its hidden group, with the clips
	/// "barras cutscene side" and its reverse, none chosen.</summary>
	static Animation CutsceneBar(string side, Transform gui)
	{
		GameObject group = Object(side + "Bar", gui);
		group.SetActive(false);
		Animation bar = Widget<Animation>(side, group.transform);
		foreach (string clip in new[] { "barras cutscene " + side, "barras cutscene " + side + " reverse" })
			bar.AddClip(new AnimationClip(clip, 0.5f), clip);
		bar.clip = null;
		return bar;
	}

	/// <summary>Gives a button a UIButtonActivate per target: a click shows or hides each.</summary>
	static GameObject Activates(GameObject button, params (GameObject target, bool state)[] targets)
	{
		foreach (var a in targets) Add<UIButtonActivate>(button, b => { b.target = a.target; b.state = a.state; });
		return button;
	}

	/// <summary>The pause menu prefab, hidden until LevelEnemies opens it: the buttons Continue
	/// (Continue), Options (shows the options host in their place) and Main Menu (GoMainMenu), whose
	/// ExitOnEsc (Esc, pad cancel) closes the menu by Continue's DestroyWindow; the options host,
	/// hidden, whose MenuBack (Esc, pad cancel) clicks its Back button, which shows the buttons again.
	/// The buttons' ExitOnEsc turns that MenuBack off while they show and back on when they hide.</summary>
	static GameObject PauseMenu()
	{
		GameObject menu = Prefab("pauseMenu");
		menu.SetActive(false);
		GameObject buttons = Object("Buttons", menu.transform);
		GameObject cont = Button("Continue", buttons.transform).gameObject;
		cont.AddComponent<Continue>();
		UIIntergate options = OptionsHost(menu.transform);
		Wire(options);
		options.gameObject.SetActive(false);
		GameObject back = Activates(Button("Back", options.transform).gameObject, (options.gameObject, false), (buttons, true));
		MenuBack optionsBack = Add<MenuBack>(options.gameObject, b => b.backButton = back);
		Add<ExitOnEsc>(buttons, e =>
		{
			e.back = optionsBack;
			e.turnOffThisOnEsc = false;
			e.restoreEscOnDisable = true;
			e.sendMsgOnClose = cont;
			e.msg = "DestroyWindow";
		});
		Activates(Button("Options", buttons.transform).gameObject, (options.gameObject, true), (buttons, false));
		Button("Main Menu", buttons.transform).gameObject.AddComponent<GoMainMenu>();
		return menu;
	}

	/// <summary>The inventory prefab, hidden until opened: InventoryManager with its page tabs "0" to
	/// "4" (2 the items, 4 the map; buttons, whose colour shows the selected one), RLNavigation over
	/// the tabs (the triggers and left/right, held back while the manager has a list to scroll), a
	/// Close button (Continue) and ExitOnEsc, whose Esc or pad cancel closes the inventory by Close's
	/// DestroyWindow (its MenuBack, which would click Close, is off while it is open).</summary>
	static GameObject Inventory()
	{
		GameObject inv = Prefab("inventory");
		inv.SetActive(false);
		GameObject[] tabs = Enumerable.Range(0, 5).Select(i => Button(i.ToString(), inv.transform).gameObject).ToArray();
		InventoryManager manager = Add<InventoryManager>(inv, m => m.pages = tabs);
		Add<RLNavigation>(inv, n =>
		{
			n.navigationElements = tabs;
			n.usingTriggers = n.alsoLeftRight = n.alterMainButton = true;
			n.inventoryMgr = manager;
		});
		GameObject close = Button("Close", inv.transform).gameObject;
		close.AddComponent<Continue>();
		Add<ExitOnEsc>(inv, e =>
		{
			e.back = Add<MenuBack>(inv, b => b.backButton = close);
			e.sendMsgOnClose = close;
			e.msg = "DestroyWindow";
		});
		return inv;
	}

	/// <summary>The death menu prefab: UIDeathIntergate with its Continue (from the checkpoint, the
	/// slot reloaded) and Main Menu buttons.</summary>
	static GameObject DeathMenu()
	{
		GameObject menu = Prefab("deathMenu");
		Transform death = Object("Death", menu.transform).transform;
		GameObject cont = Button("Continue", death).gameObject, main = Button("Main Menu", death).gameObject;
		cont.AddComponent<Continue>().reloadSlot = true;
		main.AddComponent<GoMainMenu>();
		Add<UIDeathIntergate>(death.gameObject, d => d.buttons = new[] { cont, main });
		return menu;
	}

	/// <summary>The cheats menu prefab: UICheckpointCheats and its checkpoint button template, whose
	/// label shows the checkpoint's name.</summary>
	static GameObject CheatsMenu()
	{
		GameObject menu = Prefab("cheatsMenu");
		UIButtonKeys button = Button("CheckPoint", menu.transform);
		Add<GoToCheckPointButton>(button.gameObject, g =>
		{
			g.spawnName = button.GetComponent<UILabel>();
			g.baseWnd = Add<UICheckpointCheats>(menu, w => w.baseButton = g);
		});
		return menu;
	}

	/// <summary>The scene's main camera with the image effects that the antialiasing and motion
	/// blur settings drive.</summary>
	static GameObject MainCamera()
	{
		GameObject cam = Object("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<AntialiasingAsPostEffect>();
		cam.AddComponent<AmplifyMotionEffect>();
		return cam;
	}

	/// <summary>A player prefab: the scripts the character carries (with blank hit particles), its
	/// controller standing on the floor's layer, the audio source its sounds copy, a hand bone, the
	/// "ClosedZone Light", the "AttackCone" weapon (off) its combo switches on, RootMotion with its
	/// helper prefab holding "RootMotion_node", the commands (each issued when the key of its name
	/// goes down), the states of Moves, the charged beam "beam3", the blocked sound and the
	/// recuperation effect.</summary>
	static GameObject Player(string name, bool bearer, Action<GameObject> setup)
	{
		GameObject p = Prefab(name);
		p.tag = "Player";
		p.AddComponent<Animator>();
		p.AddComponent<CharacterController>().center = Vector3.up;
		p.AddComponent<AudioSource>();
		Transform hand = Object("Hand", p.transform).transform;
		GameObject cone = Object("AttackCone", p.transform);
		BoxCollider box = cone.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = new Vector3(0f, 1f, 1.5f);
		box.size = new Vector3(2f, 2f, 2f);
		Add<AttackInfo>(cone, a => a.Tag = "Enemy");
		cone.SetActive(false);
		Add<PlayerAttributes>(p, a =>
		{
			a.isTheBearer = bearer;
			a.handBone = hand;
		});
		Add<PlayerBehaviour>(p, b =>
		{
			b.damageParticle = Prefab("hit");
			b.parryParticle = Prefab("parry");
			b.commands = new[] { "jump", "dodge", "attack", "transformation", "skill0", "skill1", "skill2", "skill3" }.Select(k => new ActionCommand
			{
				name = k,
				condition = new[] { new CmdCondition { keyNames = new[] { k }, pressStyle = new[] { PressStyle.DOWN } } }
			}).ToArray();
		});
		Add<PlayerAnimationController>(p, c =>
		{
			c.groundLayer = 1;
			c.arrAnimInfo = Moves(cone, bearer);
			c.chargedConditions = new[] { "beam3" };
			c.skillBlockedSound = new AudioClip("skillBlockedSound", 0.3f);
			c.recuperationEffect = Prefab("recuperation");
		});
		GameObject helper = Prefab("RootMotionHelper");
		Object("RootMotion_node", helper.transform);
		Add<RootMotion>(p, r => r.RootMotionGObj = helper);
		Object("ClosedZone Light", p.transform).AddComponent<Light>();
		if (setup != null) setup(p);
		return p;
	}

	/// <summary>A state's inspector data (AnimInfo, named as its clip): the message its clip sends
	/// at its start, if any, and its cancel windows (command, condition, next state), open over the
	/// whole clip.</summary>
	static AnimInfo State(string name, bool loop, string message, params string[] cancels)
	{
		return new AnimInfo(name)
		{
			isLoop = loop,
			arrMsgWnds = message == null ? new MessageAnimWindow[0] : new[] { new MessageAnimWindow(0, message, MsgStyle.Timed) },
			arrComboWnds = Enumerable.Range(0, cancels.Length / 3).Select(i => new CancelComboWindow
			{
				iOnFrame = 0f, iOffFrame = 99f, command = cancels[3 * i], sCancelCondition = cancels[3 * i + 1], nextAnim = cancels[3 * i + 2]
			}).ToArray()
		};
	}

	/// <summary>A state's skill windows, open over the whole clip, each naming the state it enters
	/// (named as its condition), whose cost it checks.</summary>
	static SkillWindow[] Skills(params string[] conditions)
	{
		return conditions.Select(k => new SkillWindow { condition = k, nextAnim = k, frameRange = new FrameRange(0f, 99f) }).ToArray();
	}

	/// <summary>A hit window over the clip's first 0.5 s switching on the cone, 100 damage of the
	/// given types.</summary>
	static HitWindow[] Hit(GameObject cone, AttackType attack, DamageType damage)
	{
		return new[] { new HitWindow(cone, new DamageInfo(100f, attack, damage)) { frameRange = new[] { new FrameRange(0f, 0.5f) } } };
	}

	/// <summary>A step sound window at the clip's start, with the level's default step clip (the
	/// StepSoundManager swaps it by the floor's tag).</summary>
	static SoundAnimWindow[] Steps()
	{
		return new[] { new SoundAnimWindow(new AudioClip("step", 0.2f)) };
	}

	/// <summary>The states both characters go through: IdleRun and run (root motion, turning, cancels
	/// into the jump, dodge and combo, the transformation back into IdleRun; IdleRun the neutral
	/// skills, run a step sound), the jump ("Subida", MakeJump, cancelled into the double jump, the
	/// air skill), doublejump, the fall "Bajada" and "land" (ResetDoubleJump, a step sound), the air
	/// states steered by the stick; dodge (StartDodge, FinishDodge at 0.4 s), fly (ConsumeKiFly),
	/// combo1 (500 ki, cancelled into combo2, the combo skill, its hit window switching on the cone
	/// and its effect "slash" from the "Effect" pool) and combo2 (300 zeon), the skills "launcher"
	/// and "strongattack" (500 ki) and "airbeam" (300 zeon), each with a hit window on the cone, the
	/// charge "assaultbegin" (500 ki, moved by its clip's root motion, StartCharge, StopCharge when
	/// it is left), the charged beam's start "beam3begin" (300 zeon, which the skill "beam3" checks)
	/// and its free loop "beam3" (CheckBeam, its projectile spawned when it ends unless hurt),
	/// pushloop, minorhurt and hardhurt, both cancelled into the dodge, and the bearer's "dizzy" or
	/// the other's "dizzyloop" (ShowDizzy, HideDizzy when it is left).</summary>
	static AnimInfo[] Moves(GameObject cone, bool bearer)
	{
		string[] cancels = { "jump", "jump", "Subida", "dodge", "dodge", "dodge", "attack", "combo1", "combo1" };
		AnimInfo idle = State("IdleRun", true, null, cancels), run = State("run", true, null, cancels);
		foreach (AnimInfo ground in new[] { idle, run })
		{
			ground.bRootMotion = true;
			ground.allowsRotation = new[] { new FrameRange(0f, 99f) };
			ground.rotationSpeed = new[] { 1f };
			ground.transformWindow = new TransformWindow { frameRange = new FrameRange(0f, 99f), forcedState = "IdleRun" };
		}
		idle.allowedSkills = Skills("launcher", "beam3", "assaultbegin");
		idle.allowedSkills[1].nextAnim = "beam3begin";
		run.arrSoundWnds = Steps();
		AnimInfo rise = State("Subida", false, "MakeJump", "jump", "doublejump", "doublejump");
		rise.allowedSkills = Skills("airbeam");
		AnimInfo dodge = State("dodge", false, "StartDodge");
		dodge.arrMsgWnds = dodge.arrMsgWnds.Append(new MessageAnimWindow(0, "FinishDodge", MsgStyle.Timed) { iFrame = 0.4f }).ToArray();
		AnimInfo combo1 = State("combo1", false, null, "attack", "combo2", "combo2");
		combo1.ki = 500;
		combo1.allowedSkills = Skills("strongattack");
		combo1.arrHitWnds = Hit(cone, AttackType.SOFT, DamageType.PHYSICAL);
		combo1.arrEffWnds = new[] { new EffectWindow(0, Prefab("slash"), null, Vector3.forward, Quaternion.identity, MsgStyle.Timed) };
		AnimInfo combo2 = State("combo2", false, null);
		combo2.zeon = 300;
		AnimInfo charge = State("assaultbegin", false, "StartCharge");
		charge.ki = 500;
		charge.bRootMotion = true;
		charge.arrMsgWnds = charge.arrMsgWnds.Append(new MessageAnimWindow(99, "StopCharge", MsgStyle.ForceAlways)).ToArray();
		AnimInfo launcher = State("launcher", false, null), strong = State("strongattack", false, null), airbeam = State("airbeam", false, null);
		launcher.ki = strong.ki = 500;
		airbeam.zeon = 300;
		launcher.arrHitWnds = Hit(cone, AttackType.LAUNCHER, DamageType.PHYSICAL);
		strong.arrHitWnds = Hit(cone, AttackType.HARD, DamageType.PHYSICAL);
		airbeam.arrHitWnds = Hit(cone, AttackType.SOFT, DamageType.MAGICAL);
		AnimInfo beamStart = State("beam3begin", false, null);
		beamStart.zeon = 300;
		AnimInfo beam = State("beam3", true, "CheckBeam");
		beam.arrEffWnds = new[] { new EffectWindow(99, Missile(), null, new Vector3(0f, 1f, 1f), Quaternion.identity, MsgStyle.ForceIfNoHurt) };
		AnimInfo dizzy = State(bearer ? "dizzy" : "dizzyloop", true, "ShowDizzy");
		dizzy.arrMsgWnds = dizzy.arrMsgWnds.Append(new MessageAnimWindow(99, "HideDizzy", MsgStyle.ForceAlways)).ToArray();
		AnimInfo land = State("land", false, "ResetDoubleJump");
		land.arrSoundWnds = Steps();
		AnimInfo[] air = { rise, State("doublejump", false, "MakeJump"), State("Bajada", true, null) };
		foreach (AnimInfo a in air) a.allowsInputMovement = true;
		return new[] { idle, run, dodge, combo1, combo2, launcher, strong, airbeam, charge, land, State("fly", true, "ConsumeKiFly"), beamStart, beam,
			State("pushloop", true, null), State("minorhurt", false, null, "dodge", "dodge", "dodge"), State("hardhurt", false, null, "dodge", "dodge", "dodge"),
			dizzy }.Concat(air).ToArray();
	}

	/// <summary>The charged beam's projectile: a Kame tagged "missile" flying ahead at 10/s, its hit
	/// box "Box001" (a name the hit switches and platform activators take; a trigger with the
	/// AttackInfo for enemies, 100 magical damage) going with its first hit.</summary>
	static GameObject Missile()
	{
		GameObject kame = Prefab("kame");
		kame.tag = "missile";
		Add<Kame>(kame, k =>
		{
			k.translationSpeedY = 0f;
			k.translationSpeedZ = 10f;
		});
		GameObject box = Object("Box001", kame.transform);
		box.AddComponent<BoxCollider>().isTrigger = true;
		Add<AttackInfo>(box, a =>
		{
			a.Tag = "Enemy";
			a.Damage = 100f;
			a.damageType = DamageType.MAGICAL;
			a.removeAfterDamage = true;
			a.removesAlsoParent = 0f;
			a.manualParent = kame;
		});
		return kame;
	}

	/// <summary>An enemy prefab run by the AI T, whose behaviour tree is the text tree (IANode
	/// format): tagged "Enemy" on the enemies' layer (Tangible, as the level's masks), with the
	/// animator, controller and audio source its scripts use, EnemyAttributes (100 HP, named as the
	/// prefab, no orbs), EnemyAnimationController and the hit and parry particles the AI spawns when
	/// hit; setup sets up each before it is spawned.</summary>
	public static GameObject Enemy<T>(string name, string tree, Action<GameObject> setup = null) where T : IA
	{
		GameObject e = Prefab(name);
		e.tag = "Enemy";
		e.AddComponent<Animator>();
		e.AddComponent<CharacterController>().center = Vector3.up;
		e.AddComponent<AudioSource>();
		e.layer = (int)CollisionLayers.Tangible;
		Add<EnemyAttributes>(e, a =>
		{
			a.iHealth = 100f;
			a.name = name;
		});
		e.AddComponent<EnemyAnimationController>();
		Add<T>(e, ia =>
		{
			ia.treeAsset = new TextAsset(tree);
			ia.damageParticle = Prefab("hit");
			ia.parryParticle = Prefab("parry");
		});
		if (setup != null) setup(e);
		return e;
	}

	/// <summary>A key button of the options: UISetKey with its "KeyName" and "KeyCode" labels.</summary>
	static GameObject KeyButton(string keyName, bool isPad, Transform panel)
	{
		GameObject button = Object(keyName, panel);
		button.AddComponent<BoxCollider>();
		Add<UISetKey>(button, k =>
		{
			k.keyName = keyName;
			k.isPad = isPad;
		});
		Child<UILabel>("KeyName", button.transform).text = keyName;
		Child<UILabel>("KeyCode", button.transform);
		return button;
	}

	/// <summary>The pause menu's options host (UIIntergate) with the widgets it reads, a keyboard and
	/// a pad button per key binding, right under it so that the MenuBack a key capture turns off is
	/// the options' own (which takes Esc), SetKeysWithPData and the key defaults of GameData.</summary>
	static UIIntergate OptionsHost(Transform parent)
	{
		UIIntergate ui = Intergate(false, parent);
		Transform root = ui.transform;
		KeyCommand[] defaults = GameData.Keys();
		ui.showEnemyDmg = Child<UIToggle>("EnemyDamage", root);
		ui.showPlayerDmg = Child<UIToggle>("PlayerDamage", root);
		ui.showEnemyLifebars = Child<UIToggle>("EnemyLifebars", root);
		ui.autoRotateCam = Child<UIToggle>("AutoRotate", root);
		ui.smoothCamera = Child<UIToggle>("SmoothCamera", root);
		ui.showMinimap = Child<UIToggle>("Minimap", root);
		ui.keyNames = defaults.Select(k => k.name).ToArray();
		ui.origKeys = defaults.Select(k => k.primaryKey).ToArray();
		ui.padWin = defaults.Select(k => k.padKey).ToArray();
		ui.keys = defaults.Select(k => KeyButton(k.name, false, root)).ToArray();
		ui.padKeys = defaults.Select(k => KeyButton(k.name, true, root)).ToArray();
		root.gameObject.AddComponent<SetKeysWithPData>();
		return ui;
	}

	/// <summary>Wires the option widgets' onChange to their handlers, as the inspector does (the
	/// gameplay toggles where the options hold them).</summary>
	static void Wire(UIIntergate ui)
	{
		EventDelegate.Add(ui.musicScroll.onChange, ui.StoreMusic);
		EventDelegate.Add(ui.sfxScroll.onChange, ui.StoreSfx);
		EventDelegate.Add(ui.voicesScroll.onChange, ui.StoreVoices);
		EventDelegate.Add(ui.mouseScroll.onChange, ui.SetSensibility);
		EventDelegate.Add(ui.resList.onChange, ui.SetResolution);
		EventDelegate.Add(ui.qualityList.onChange, ui.SetQuality);
		EventDelegate.Add(ui.framerate.onChange, ui.SetFramerate);
		EventDelegate.Add(ui.vSync.onChange, ui.SetVSync);
		EventDelegate.Add(ui.blur.onChange, ui.SetBlur);
		EventDelegate.Add(ui.antialiasing.onChange, ui.SetAntialiasing);
		EventDelegate.Add(ui.language.onChange, ui.SetLanguage);
		EventDelegate.Add(ui.invertY.onChange, ui.StorePadUse);
		if (ui.showEnemyDmg == null) return;
		EventDelegate.Add(ui.showEnemyDmg.onChange, ui.ShowEnemyDamage);
		EventDelegate.Add(ui.showPlayerDmg.onChange, ui.ShowPlayerDamage);
		EventDelegate.Add(ui.showEnemyLifebars.onChange, ui.ShowEnemyLifebars);
		EventDelegate.Add(ui.autoRotateCam.onChange, ui.AutoRotateCamera);
		EventDelegate.Add(ui.smoothCamera.onChange, ui.SmoothCamera);
		EventDelegate.Add(ui.showMinimap.onChange, ui.ShowMinimap);
	}

	/// <summary>The scene's MusicHandler, with the audio source it plays the theme on.</summary>
	public static MusicHandler Music()
	{
		GameObject go = Object("MusicHandler");
		go.AddComponent<AudioSource>();
		return Add<MusicHandler>(go);
	}

	/// <summary>The scene's TextManager, with the labels its Awake reads (title and talk background
	/// two levels under their panels, the souls counter).</summary>
	public static TextManager Texts()
	{
		Transform root = Object("TextManager").transform;
		Transform panel = Object("Panel", Object("Talk", root).transform).transform;
		return Add<TextManager>(root.gameObject, t =>
		{
			t.title = Child<UILabel>("Title", panel);
			t.talkBackground = Child<UISprite>("Background", panel);
			t.souls = Child<UILabel>("Souls", root);
		});
	}
}
