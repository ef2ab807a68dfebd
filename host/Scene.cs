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

	/// <summary>The start of the game: PersistentData, a LevelEnemies in menu mode, and the logos
	/// with their ChangeScene pointing at the menu scene (jobs.md §0.1).</summary>
	public static void BuildFirst(string menuScene)
	{
		Add<PersistentData>(Object("PersistentData"), GameData.Fill);
		Add<LevelEnemies>(Object("LevelEnemies"), l =>
		{
			l.isMenu = true;
			l.pauseMenu = Prefab("pauseMenu");
			l.inventory = Prefab("inventory");
			l.screenFader = Fader();
			l.baseCamera = GuiCamera();
		});
		GameObject logos = Object("Logos");
		ChangeScene next = Add<ChangeScene>(logos, c =>
		{
			c.nextLevel = menuScene;
			c.save = false;
		});
		Add<FirstTimeLogos>(logos, f => f.nextLevel = next);
		Activate();
	}

	/// <summary>A level scene (jobs.md §0.2 point 3, §0.3, §0.4): PersistentData first (the living
	/// one is kept, e.g. after StartGame), the main camera with MouseCamera, the interface (bars,
	/// texts, level title), MusicHandler, HitManager, StepSoundManager, the "Enemy" and "Effect"
	/// pools, a floor, the CheckPoint named entryPoint (else pData's entry point, else "Start"), and
	/// the LevelEnemies, out of menu mode, with TextManager beside it. The two player prefabs are
	/// put where PersistentData loads them from ("PrefabPlayers/bearer prefab", "ergo prefab");
	/// players sets up each before the LevelEnemies spawns them at the CheckPoint. Objects the test
	/// built with Object before this call wake with the level.</summary>
	public static LevelEnemies BuildLevel(string entryPoint = null, Action<GameObject> players = null)
	{
		PersistentData pd = PersistentData.FindPersistenData() ?? Add<PersistentData>(Object("PersistentData"), GameData.Fill);
		if (entryPoint != null || string.IsNullOrEmpty(pd.entryPoint)) pd.entryPoint = entryPoint ?? "Start";
		Resources.Put("PrefabPlayers/bearer prefab", Player("bearer prefab", true, players));
		Resources.Put("PrefabPlayers/ergo prefab", Player("ergo prefab", false, players));

		GameObject main = Object("Main Camera");
		main.tag = "MainCamera";
		main.transform.position = new Vector3(0f, 2f, -6f);
		main.AddComponent<Camera>();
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
			b.hpBar = Widget<UISprite>("HP", playerBar.transform);
			b.kiBar = Widget<UISprite>("Ki", playerBar.transform);
			b.zeonBar = Widget<UISprite>("Zeon", playerBar.transform);
			b.bearerFace = Object("BearerFace", playerBar.transform);
			b.ergoFace = Object("ErgoFace", playerBar.transform);
			b.dizzyIcon = Object("Dizzy", playerBar.transform);
			b.bossBar = bossBar;
			b.bossHPBar = Widget<UISprite>("BossHP", bossBar.transform);
			b.bossNameLabel = Widget<UILabel>("BossName", bossBar.transform);
			b.iconGrid = Widget<UIGrid>("Icons", hud);
			int n = Enum.GetValues(typeof(BarManager.IconTypes)).Length;
			b.icons = Enumerable.Range(0, n).Select(i => Object("Icon" + i, b.iconGrid.transform)).ToArray();
			b.plusIcons = Enumerable.Range(0, n).Select(i => Object("Plus" + i, b.icons[i].transform)).ToArray();
			b.comboBar = Object("Combo", hud);
			b.comboLabel = Widget<UILabel>("Count", b.comboBar.transform);
			b.comboMultLabel = Widget<UILabel>("Mult", b.comboBar.transform);
			b.comboTimeBar = Widget<UISprite>("Time", b.comboBar.transform);
			b.comboStepBar = Widget<UISprite>("Step", b.comboBar.transform);
			b.consumableFiller = Enumerable.Range(0, 3).Select(i => Widget<UISprite>("Filler" + i, hud)).ToArray();
			foreach (UISprite filler in b.consumableFiller) filler.fillAmount = 0f;
			b.consumableName = Enumerable.Range(0, 3).Select(i => Widget<UILabel>("Item" + i, hud)).ToArray();
		});
		Animator title = Widget<Animator>("LevelTitle", gui);
		title.gameObject.SetActive(false);
		GameObject saving = Object("Saving", gui);
		saving.SetActive(false);

		GameObject music = Object("Music");
		music.AddComponent<AudioSource>();
		music.AddComponent<MusicHandler>();
		Add<HitManager>(Object("HitManager"));
		Add<StepSoundManager>(Object("StepSoundManager"));
		foreach (string pool in new[] { "Enemy", "Effect" })
			Add<SpawnPool>(Object("Pool_" + pool), p => p.poolName = pool);
		BoxCollider floor = Object("Floor").AddComponent<BoxCollider>();
		floor.center = new Vector3(0f, -0.5f, 0f);
		floor.size = new Vector3(200f, 1f, 200f);
		GameObject checkPoint = Object(pd.entryPoint);
		Add<CheckPoint>(checkPoint, c => c.spawnPoint = Object("SpawnPoint", checkPoint.transform));

		GameObject level = Object("LevelAttributes");
		LevelEnemies lvl = Add<LevelEnemies>(level, l =>
		{
			l.isMenu = false;
			l.pauseMenu = Prefab("pauseMenu");
			l.inventory = Prefab("inventory");
			l.pauseMenu.SetActive(false);
			l.inventory.SetActive(false);
			l.deathMenu = Prefab("deathMenu");
			Object("Death", l.deathMenu.transform).AddComponent<UIDeathIntergate>();
			l.cheatsMenu = Prefab("cheatsMenu");
			l.screenFader = Fader();
			l.baseCamera = gui;
			l.playerBar = playerBar;
			l.bossBar = bossBar;
			l.levelTitle = title;
			l.titleLabel = Widget<UILabel>("Title", title.transform);
			l.subtitleLabel = Widget<UILabel>("Subtitle", title.transform);
			l.savingImage = saving;
			l.lockonPrefab = Prefab("lockon");
			l.lockonPrefab.AddComponent<MeshRenderer>();
			l.itemUsedSound = new AudioClip("itemUsedSound", 0.5f);
			l.consumableOff = new AudioClip("consumableOff", 0.5f);
		});
		Add<TextManager>(level, t =>
		{
			Transform talk = Object("Talk", Object("TalkPanel", gui).transform).transform;
			t.title = Widget<UILabel>("Title", talk);
			t.titleRight = Widget<UILabel>("TitleRight", talk);
			t.text = Widget<UILabel>("Text", talk);
			t.biggerText = Widget<UILabel>("BiggerText", talk);
			t.talkBackground = Widget<UISprite>("Background", talk);
			t.nextText = Widget<UISprite>("Next", talk);
			t.interactText = Widget<UILabel>("Text", Object("Interact", Object("InteractPanel", gui).transform).transform);
			t.interactText.transform.parent.parent.gameObject.SetActive(false);
			t.tutorialText = Widget<UILabel>("Text", Object("Tutorial", Object("TutorialPanel", gui).transform).transform);
			t.tutorialText.transform.parent.parent.gameObject.SetActive(false);
			t.souls = Widget<UILabel>("Souls", Object("Souls", Object("SoulsPanel", gui).transform).transform);
			t.souls.transform.parent.parent.gameObject.SetActive(false);
			t.exp = Widget<UILabel>("Exp", Object("ExpPanel", gui).transform);
			t.exp.transform.parent.gameObject.SetActive(false);
			t.dmgNum = Widget<UILabel>("DamageNumber", gui);
			t.dmgNum.gameObject.AddComponent<UIFloatingNumber>();
			t.dmgNum.gameObject.SetActive(false);
			t.unasignedPoints = Object("UnasignedPoints", gui);
			t.levelUp = Object("LevelUp", gui);
			t.unasignedPoints.SetActive(false);
			t.levelUp.SetActive(false);
			t.cutsceneFade = Widget<UITexture>("Fade", Object("CutsceneFade", Object("FadePanel", gui).transform).transform);
			Transform models = Object("Models", Object("ModelsCamera", gui).transform).transform;
			models.parent.gameObject.AddComponent<AntialiasingAsPostEffect>();
			t.leftModels = Widget<ConversationModelsPool>("Left", models);
			t.rightModels = Widget<ConversationModelsPool>("Right", models);
			t.guiCam = gui.GetComponent<Camera>();
		});
		Activate();
		return lvl;
	}

	/// <summary>A player prefab: the scripts the character carries (with blank hit particles), its
	/// controller standing on the floor's layer, the audio source its sounds copy, a hand bone and
	/// the "ClosedZone Light".</summary>
	static GameObject Player(string name, bool bearer, Action<GameObject> setup)
	{
		GameObject p = Prefab(name);
		p.tag = "Player";
		p.AddComponent<Animator>();
		p.AddComponent<CharacterController>().center = Vector3.up;
		p.AddComponent<AudioSource>();
		Transform hand = Object("Hand", p.transform).transform;
		Add<PlayerAttributes>(p, a =>
		{
			a.isTheBearer = bearer;
			a.handBone = hand;
		});
		Add<PlayerBehaviour>(p, b =>
		{
			b.damageParticle = Prefab("damageParticle");
			b.parryParticle = Prefab("parryParticle");
		});
		Add<PlayerAnimationController>(p, c => c.groundLayer = 1);
		Object("ClosedZone Light", p.transform).AddComponent<Light>();
		if (setup != null) setup(p);
		return p;
	}

	static T Widget<T>(string name, Transform parent) where T : Component
	{
		return Object(name, parent).AddComponent<T>();
	}
}
