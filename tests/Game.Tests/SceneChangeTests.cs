// The intro, the pool pre-warm "Loading" scene, the timed scene change and ChangeScene,
// each in the scene the logos load, with the LevelEnemies (menu mode) that ChangeScene needs.
using System;
using System.Linq;
using PathologicalGames;
using UnityEngine;
using Xunit;

public class SceneChangeTests : GameTest
{
	/// <summary>Starts the game and runs until the logos have loaded scene, built by build.</summary>
	static PersistentData Into(string scene, Action build)
	{
		// Registers the builder under the scene's name, so it runs when the logos load that scene.
		// MenuLevel supplies the menu-mode LevelEnemies that ChangeScene needs.
		Engine.Scenes[scene] = () =>
		{
			Scene.MenuLevel();
			build();
			Scene.Activate();
		};
		PersistentData pData = StartGame(scene);
		// Allows up to 20 seconds for the game's start sequence to reach the scene.
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == scene, 20f));
		return pData;
	}

	static ChangeScene Door(string next, GameObject go = null)
	{
		// A go that is passed in lets the door share an object with another component, as the
		// timed change does. save = false stops the door from writing a save.
		return Scene.Add<ChangeScene>(go ?? Scene.Object("Door"), c =>
		{
			c.nextLevel = next;
			c.save = false;
		});
	}

	static IntroManager Intro()
	{
		return Scene.Add<IntroManager>(Scene.Object("Intro"), i =>
		{
			i.nextLevel = Door("Main Menu");
			i.logoStateNeeded = 1;
		});
	}

	[Theory]
	[InlineData("Escape")]
	[InlineData("1")]
	[InlineData("7")]
	public void SkippingTheIntroSetsTheLogoStateAndLoadsTheNextScene(string press)
	{
		// Escape, or either of the buttons "1" and "7", skips the intro on the next frame. The
		// skip sets LogoState to 1, mutes the listener and loads "Main Menu" within two seconds.
		PersistentData pData = Into("Intro", () => Intro());
		Engine.Run(1f);
		Assert.Equal(0, pData.LogoState);

		if (press == "Escape") Input.Tap(KeyCode.Escape);
		else Input.SetButton(press, true);
		Engine.Step();

		Assert.Equal(1, pData.LogoState);
		Assert.Equal(0f, AudioListener.volume);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Main Menu", 2f));
	}

	[Fact]
	public void UnskippedTheIntroFadesItsSoundAndEndsAtItsLength()
	{
		PersistentData pData = Into("Intro", () => Intro());
		// At 83.25 seconds the volume is fading and is near 0.5, and LogoState is still 0. Within
		// the next second the intro ends by itself and goes on to the menu.
		Engine.Run(83.25f);
		Assert.Equal(0.5f, AudioListener.volume, 1);
		Assert.Equal(0, pData.LogoState);
		Assert.True(Engine.RunUntil(() => pData.LogoState == 1, 1f));
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Main Menu", 1f));
	}

	[Fact]
	public void TheLoadingSceneSpawnsEachPooledPrefabOnceThenLoadsItsLevel()
	{
		// Three prefabs are split over two pools, so the check covers more than one pool and more
		// than one prefab per pool.
		Transform[] prefabs = { Scene.Prefab("a").transform, Scene.Prefab("b").transform, Scene.Prefab("c").transform };
		SpawnPool enemy = null, effect = null;
		Into("Loading", () =>
		{
			enemy = Scene.Add<SpawnPool>(Scene.Object("Enemy"), p => p._perPrefabPoolOptions.AddRange(new[] { new PrefabPool { prefab = prefabs[0] }, new PrefabPool { prefab = prefabs[1] } }));
			effect = Scene.Add<SpawnPool>(Scene.Object("Effect"), p => p._perPrefabPoolOptions.Add(new PrefabPool { prefab = prefabs[2] }));
			Scene.Add<LoadingBlack>(Scene.Object("Black"), l =>
			{
				l.allPools = new[] { enemy, effect };
				l.nextLevel = "Main Menu";
			});
		});
		Engine.Step();

		// Each prefab is spawned exactly once on the first frame, while the sound is muted.
		Assert.Equal(new[] { 1, 1, 1 }, new[] { enemy.CountOf(prefabs[0]), enemy.CountOf(prefabs[1]), effect.CountOf(prefabs[2]) });
		Assert.Equal(0f, AudioListener.volume);
		// The scene stays on "Loading" for 0.9 seconds and reaches "Main Menu" before 1.1 seconds,
		// with the volume back at 1.
		Engine.Run(0.9f);
		Assert.Equal("Loading", Application.loadedLevelName);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Main Menu", 0.2f));
		Assert.Equal(1f, AudioListener.volume);
	}

	[Fact]
	public void TheTimedChangeEntersItsSceneChangeAfterItsWait()
	{
		Into("Credits", () =>
		{
			GameObject go = Scene.Object("Timer");
			// The timer's own object carries the ChangeScene it enters.
			Scene.Add<ChangeSceneTimed>(go, t => t.nextLevel = Door("Next", go));
		});
		// Nothing is loading at 9.9 seconds, and "Next" loads within one more second.
		Engine.Run(9.9f);
		Assert.False(Application.isLoadingLevel);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Next", 1f));
	}

	const E_PSwitchs Fight = E_PSwitchs.NAMELESS_FINALFIGHT;

	/// <summary>A level with a door (ChangeScene trigger to "Level B" at "Gate", saving) whose
	/// loading screens are "night" while Fight is at least 2 and "day" while it is 1, and a player
	/// object standing away from it. The player is the object ChangeScene reads: tagged, with
	/// PlayerAttributes (held disabled, as no level LevelEnemies registers it as its player here) and
	/// the HUD that its health bar needs.</summary>
	static PlayerAttributes DoorAndPlayer(int fight, string tag = "Player")
	{
		PlayerAttributes player = null;
		// The player data is set after the scene has loaded. Slot 2 is why the checkpoint is read
		// from "currentPlace2".
		PersistentData pData = Into("Level A", () =>
		{
			GameObject door = Scene.Object("Door");
			door.AddComponent<BoxCollider>().isTrigger = true;
			Scene.Add<ChangeScene>(door, c =>
			{
				c.nextLevel = "Level B";
				c.checkPoint = "Gate";
				// The loading screens are matched in order: "night" when Fight is at least 2, then
				// "day" when it equals 1.
				c.loadingScreens = new[] { "night", "day" };
				c.loadingSwitchs = new[] { Fight, Fight };
				c.loadingSwitchValues = new[] { 2, 1 };
				c.loadingSwitchValueOperations = new[] { SwitchValue.GreaterOrEqual, SwitchValue.Equal };
			});
			Transform hud = Scene.Object("HUD").transform;
			Scene.Add<BarManager>(hud.gameObject, b =>
			{
				b.hpBar = Scene.Child<UISprite>("HP", hud);
				b.kiBar = Scene.Child<UISprite>("Ki", hud);
				b.zeonBar = Scene.Child<UISprite>("Zeon", hud);
			});
			GameObject p = Scene.Object("Bearer");
			p.tag = tag;
			p.transform.position = new Vector3(5f, 0f, 0f);
			p.AddComponent<BoxCollider>();
			player = Scene.Add<PlayerAttributes>(p, a => a.enabled = false);
		});
		pData.Slot = 2;
		pData.Switchs.SetValue(Fight, fight);
		return player;
	}

	static int Count(string name)
	{
		return Engine.LiveObjects().Count(g => g.name == name);
	}

	[Fact]
	public void ALivingPlayerAtTheDoorSavesTheCheckpointAndLoadsTheNextLevelOnce()
	{
		Transform player = DoorAndPlayer(2).transform;
		// The player steps onto the door, off it, and back on. Only one save and one loading
		// screen may follow.
		foreach (float x in new[] { 0f, 5f, 0f })
		{
			player.position = new Vector3(x, 0f, 0f);
			Engine.Step();
		}

		Assert.StartsWith("Level B;Gate;", PlayerPrefs.GetString("currentPlace2"));
		int screens = 0;
		// screens keeps the largest number of "night" clones seen in any frame until "Level B" is
		// loaded, so two screens shown at once would be caught.
		Assert.True(Engine.RunUntil(() => (screens = Math.Max(screens, Count("night(Clone)"))) > 0 && Application.loadedLevelName == "Level B", 2f));
		Assert.Equal(1, screens);
	}

	[Theory]
	[InlineData(1, "day(Clone)")]
	[InlineData(3, "night(Clone)")]
	[InlineData(0, "black(Clone)")]
	public void TheLoadingScreenFollowsTheSwitches(int fight, string screen)
	{
		DoorAndPlayer(fight).transform.position = Vector3.zero;
		Assert.True(Engine.RunUntil(() => LevelEnemies.Instance.loadedScreen, 1f));
		Assert.Equal(1, Count(screen));
	}

	/// <summary>
	/// A tagged player at 0 health, or a living object that is not tagged as the player, leaves the
	/// level unchanged for two seconds and saves no place.
	/// </summary>
	[Theory]
	[InlineData("Player", true)]
	[InlineData("Untagged", false)]
	public void OnlyALivingPlayerOpensTheDoor(string tag, bool dead)
	{
		PlayerAttributes player = DoorAndPlayer(2, tag);
		if (dead) player.Health = 0f;
		player.transform.position = Vector3.zero;
		Engine.Run(2f);
		Assert.Equal("Level A", Application.loadedLevelName);
		Assert.Equal("", PlayerPrefs.GetString("currentPlace2"));
	}
}
