// The start's part of the engine: it builds in code the objects that the game's scenes would hold
// (scenes are not in the project), with the inspector data they need in its plainest working form.
// The tests build their scenes with the same helpers.
using System;
using System.Collections.Generic;
using System.Linq;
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

	/// <summary>Wakes the objects built since the last call, in the order they were made.</summary>
	public static void Activate()
	{
		List<GameObject> all = pending.ToList();
		pending.Clear();
		foreach (GameObject go in all) go.SetActive(true);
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

	static UILabel Label(string name, Transform parent)
	{
		return Object(name, parent).AddComponent<UILabel>();
	}

	static T Widget<T>(string name, Transform parent, params string[] items) where T : Component
	{
		T w = Object(name, parent).AddComponent<T>();
		UIPopupList popup = w as UIPopupList;
		if (popup != null) popup.items = items.ToList();
		return w;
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
		Label("KeyName", button.transform).text = keyName;
		Label("KeyCode", button.transform);
		return button;
	}

	/// <summary>The options' host (UIIntergate, in the main menu and the pause menu) with the
	/// widgets it reads, a keyboard and a pad button per key binding (panels "Keys" and "PadKeys",
	/// each with MenuBack and SetKeysWithPData) and the key defaults of GameData. Built after
	/// PersistentData; Activate wakes it (with anything else pending), then the widgets' onChange
	/// is wired to the handlers as the inspector wires it, after Awake has filled the widgets.</summary>
	public static UIIntergate Options()
	{
		Transform root = Object("Options").transform;
		KeyCommand[] defaults = GameData.Keys();
		GameObject keys = Object("Keys", root), pads = Object("PadKeys", root);
		UIIntergate ui = Add<UIIntergate>(root.gameObject, u =>
		{
			u.musicScroll = Widget<UIScrollBar>("Music", root); u.musicPercent = Label("MusicPercent", root);
			u.sfxScroll = Widget<UIScrollBar>("Sfx", root); u.sfxPercent = Label("SfxPercent", root);
			u.voicesScroll = Widget<UIScrollBar>("Voices", root); u.voicesPercent = Label("VoicesPercent", root);
			u.mouseScroll = Widget<UIScrollBar>("Mouse", root); u.mousePercent = Label("MousePercent", root);
			u.resList = Widget<UIPopupList>("Resolution", root);
			u.qualityList = Widget<UIPopupList>("Quality", root);
			u.framerate = Widget<UIPopupList>("FrameRate", root, "-1", "60", "30");
			u.vSync = Widget<UIPopupList>("VSync", root, "0", "1", "2");
			u.blur = Widget<UIPopupList>("Blur", root, "0", "1", "2");
			u.antialiasing = Widget<UIPopupList>("Antialiasing", root, "None", "Low", "High");
			u.language = Widget<UIPopupList>("Language", root, "ENG", "ESP", "FRE", "KOR");
			u.dificulty = Widget<UIPopupList>("Dificulty", root, "EASY", "MEDIUM");
			u.dificulty.gameObject.AddComponent<BoxCollider>();
			u.dificultColor = u.dificulty.gameObject.AddComponent<UIButtonColor>();
			u.invertY = Widget<UIToggle>("InvertY", root);
			u.showEnemyDmg = Widget<UIToggle>("EnemyDamage", root);
			u.showPlayerDmg = Widget<UIToggle>("PlayerDamage", root);
			u.showEnemyLifebars = Widget<UIToggle>("EnemyLifebars", root);
			u.autoRotateCam = Widget<UIToggle>("AutoRotate", root);
			u.smoothCamera = Widget<UIToggle>("SmoothCamera", root);
			u.showMinimap = Widget<UIToggle>("Minimap", root);
			u.blackBarText = Label("BlackBar", root);
			u.keyNames = defaults.Select(k => k.name).ToArray();
			u.origKeys = defaults.Select(k => k.primaryKey).ToArray();
			u.padWin = defaults.Select(k => k.padKey).ToArray();
			u.keys = defaults.Select(k => KeyButton(k.name, false, keys.transform)).ToArray();
			u.padKeys = defaults.Select(k => KeyButton(k.name, true, pads.transform)).ToArray();
		});
		foreach (GameObject panel in new[] { keys, pads })
		{
			panel.AddComponent<MenuBack>();
			panel.AddComponent<SetKeysWithPData>();
		}
		Activate();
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
		EventDelegate.Add(ui.dificulty.onChange, ui.SelectDificult);
		EventDelegate.Add(ui.invertY.onChange, ui.StorePadUse);
		EventDelegate.Add(ui.showEnemyDmg.onChange, ui.ShowEnemyDamage);
		EventDelegate.Add(ui.showPlayerDmg.onChange, ui.ShowPlayerDamage);
		EventDelegate.Add(ui.showEnemyLifebars.onChange, ui.ShowEnemyLifebars);
		EventDelegate.Add(ui.autoRotateCam.onChange, ui.AutoRotateCamera);
		EventDelegate.Add(ui.smoothCamera.onChange, ui.SmoothCamera);
		EventDelegate.Add(ui.showMinimap.onChange, ui.ShowMinimap);
		return ui;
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
			t.title = Label("Title", panel);
			t.talkBackground = Object("Background", panel).AddComponent<UISprite>();
			t.souls = Label("Souls", root);
		});
	}
}
