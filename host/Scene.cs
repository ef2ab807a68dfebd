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
}
