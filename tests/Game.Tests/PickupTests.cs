// Soul orbs, gold, item and flame pickups, the legacy potion, the search orb and the
// item remover, in a level built by Scene.BuildLevel with the player standing at the entry.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Places pickup scripts near the player of a built level and steps frames until a touch or homing
/// has paid out. It then reads PersistentData, the player's PlayerAttributes and Steam stats. This
/// Level() hides GameTest.Level: it builds without waiting for the fade, runs one frame and sets
/// Health to 1000. Placed() gives each object a trigger box and a ParticleSystem and activates it
/// only after setup. AtPlayer puts an object on the player at the entry. Orb() sets up the prefab
/// before instantiating it and calls SetUp on the copy.
/// </summary>
public class PickupTests : GameTest
{
	static PersistentData pData { get { return PersistentData.pData; } }

	/// <summary>A level, awake, with its player; the bearer is hurt so that healing shows.</summary>
	static PlayerAttributes Level()
	{
		LevelEnemies lvl = Scene.BuildLevel();
		Engine.Step();
		PlayerAttributes p = lvl.PlayerGObj.GetComponent<PlayerAttributes>();
		p.Health = 1000f;
		return p;
	}

	/// <summary>A scene object with a trigger box, script T set up before it wakes.</summary>
	static T Placed<T>(Vector3 at, Action<T> setup = null) where T : Component
	{
		GameObject go = Scene.Object(typeof(T).Name);
		go.transform.position = at;
		go.AddComponent<BoxCollider>().isTrigger = true;
		go.AddComponent<ParticleSystem>();
		T c = Scene.Add(go, setup);
		Scene.Activate();
		return c;
	}

	/// <summary>An orb prefab dropped at `at` and set up as EnemyAttributes.DropSpecificSoul does.</summary>
	static SoulScript Orb(Vector3 at, Action<SoulScript> setup)
	{
		GameObject prefab = Scene.Prefab("orb");
		prefab.AddComponent<ParticleSystem>();
		prefab.AddComponent<SphereCollider>().isTrigger = true;
		setup(prefab.AddComponent<SoulScript>());
		SoulScript orb = ((GameObject)UnityEngine.Object.Instantiate(prefab, at, Quaternion.identity)).GetComponent<SoulScript>();
		orb.SetUp();
		return orb;
	}

	[Fact]
	public void ASoulOrbHomesOnTheHandAndPaysItsRewardsScaledByDifficultyAndGear()
	{
		PlayerAttributes p = Level();
		PersistentData.dificultyLevel = E_DLevel.EASY;
		pData.setGear(20, 2, true);
		pData.setGear(27, 3, true);
		// Ki is drained first so that its gain can be measured.
		p.AddKi(-5000f);
		float ki = p.KiPower;
		// With EASY and gear 20 and 27 equipped, the orb's 100 health, 200 ki, 1000 exp and 10
		// gold are expected as health 1000 to 1150, a ki gain of 300 to 400, totalExp 1100 and 12
		// coins. The orb is gone 1.1 s after paying.
		SoulScript orb = Orb(new Vector3(3f, 1f, 0f), o =>
		{
			o.healthRecover = 100f;
			o.kiRecover = 200f;
			o.expGain = 1000f;
			o.goldGain = 10;
		});

		Assert.True(Engine.RunUntil(() => pData.coins > 0, 3f));
		Assert.Equal(1150f, p.Health);
		Assert.InRange(p.KiPower - ki, 300f, 400f);
		Assert.Equal(1100f, pData.totalExp);
		Assert.Equal(12, pData.coins);
		Engine.Run(1.1f);
		Assert.True(orb == null);
	}

	[Fact]
	public void AnOrbThatReachedTheHandPaysNoMoreWhenItsTriggerThenMeetsThePlayer()
	{
		PlayerAttributes p = Level();
		PersistentData.dificultyLevel = E_DLevel.EASY;
		// The hand bone is raised to y 5 beside an orb at y 5. Without the previous test's gear,
		// 10 gold pays exactly 10 coins and health still reaches 1150.
		p.handBone.localPosition = new Vector3(0f, 5f, 0f);
		SoulScript orb = Orb(new Vector3(3f, 5f, 0f), o =>
		{
			o.healthRecover = 100f;
			o.goldGain = 10;
		});
		Assert.True(Engine.RunUntil(() => pData.coins > 0, 3f));
		Assert.Equal(1150f, p.Health);

		// Moving the player under the orb lets its trigger meet the player afterwards. Health,
		// coins and the orb's own healthRecover of 100 are all expected unchanged.
		p.transform.position = orb.transform.position - Vector3.up;
		Engine.Step();
		Engine.Step();

		Assert.Equal(1150f, p.Health);
		Assert.Equal(10, pData.coins);
		Assert.Equal(100f, orb.healthRecover);
	}

	static readonly Vector3 AtPlayer = new Vector3(0f, 1f, 0f);

	[Fact]
	public void GoldIsPaidOnTouchAndItsSwitchKeepsItPickedUpOnALaterLoad()
	{
		Level();
		// Touching the gold pays 50 coins and sets ITEM003, and the object is removed within 3.1
		// s.
		GoldPickup gold = Placed<GoldPickup>(AtPlayer, g => { g.soulAmount = 50; g.itemSwitch = E_PSwitchs.ITEM003; });
		Engine.Step();
		Assert.Equal(50, pData.coins);
		Assert.True(pData.Switchs.IsActive(E_PSwitchs.ITEM003));
		Assert.True(Engine.RunUntil(() => gold == null, 3.1f));

		// A second gold on the same switch is gone after one frame and pays nothing, although it
		// is placed away from the player.
		GoldPickup again = Placed<GoldPickup>(Vector3.one * 5f, g => { g.soulAmount = 50; g.itemSwitch = E_PSwitchs.ITEM003; });
		Engine.Step();
		Assert.True(again == null);
		Assert.Equal(50, pData.coins);
	}

	static DropPickup Drop(int item, E_PSwitchs sw, GameObject tutorial = null)
	{
		return Placed<DropPickup>(AtPlayer, d =>
		{
			d.itemCode = item;
			d.itemSwitch = sw;
			d.tutorial = tutorial;
			// Both arrays are set on every drop; this test only reads their switches.
			d.inOrderObjects = new[] { E_PSwitchs.ITEM010, E_PSwitchs.ITEM011 };
			d.inOrderMemories = new[] { E_PSwitchs.MEMORYMEHIRIM1, E_PSwitchs.MEMORYMEHIRIM2 };
		});
	}

	[Fact]
	public void AnItemPickupFillsTheInventoryAdvancesItsSwitchesAndShowsTheFirstItemTutorial()
	{
		Level();
		GameObject tutorial = Scene.Prefab("tutorial");
		DropPickup drop = Drop(5, E_PSwitchs.ITEM011, tutorial);
		Engine.Step();

		Assert.Contains(5, pData.CheckInventory());
		Assert.Equal(1, pData.allGear[5].amount);
		// Picking up ITEM011 is expected to activate MEMORYMEHIRIM1 but not MEMORYMEHIRIM2, set
		// tutorial to 1, spawn one tutorial clone and set the Steam stat to 1.
		Assert.True(pData.Switchs.IsActive(E_PSwitchs.ITEM011));
		Assert.True(pData.Switchs.IsActive(E_PSwitchs.MEMORYMEHIRIM1));
		Assert.False(pData.Switchs.IsActive(E_PSwitchs.MEMORYMEHIRIM2));
		Assert.Equal(1, LevelEnemies.GetLevelEnemies().tutorial);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<GameObject>(), t => t.name == "tutorial(Clone)");
		int found;
		Assert.True(Steamworks.SteamUserStats.TryGetStat("ALL_ITEMS_FOUNDSTAT", out found));
		Assert.Equal(1, found);
		Assert.True(Engine.RunUntil(() => drop == null, 3.1f));
	}

	[Fact]
	public void TheTutorialShowsOnceForEachKindOfItem()
	{
		Level();
		GameObject tutorial = Scene.Prefab("tutorial");
		foreach (int item in new[] { 5, 6, 40, 41 })
		{
			// Each item uses its own switch, ITEM000 plus the id. The four pickups are expected to
			// produce two tutorial clones and FIRSTITEM at 3.
			Drop(item, E_PSwitchs.ITEM000 + item, tutorial);
			Engine.Step();
		}
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<GameObject>().Count(t => t.name == "tutorial(Clone)"));
		Assert.Equal(3, pData.Switchs.GetValue(E_PSwitchs.FIRSTITEM));
	}

	[Fact]
	public void ADuplicateBeyondTheCapIsPaidAsCoins()
	{
		Level();
		Drop(5, E_PSwitchs.ITEM004);
		Engine.Step();
		// The amount is raised to maxAmount before the second drop. The amount then stays at 99
		// and the duplicate is paid as 2000 coins, with the inventory still holding a single
		// entry.
		pData.allGear[5].amount = pData.allGear[5].maxAmount;
		Drop(5, E_PSwitchs.ITEM005);
		Engine.Step();
		Assert.Equal(99, pData.allGear[5].amount);
		Assert.Equal(2000, pData.coins);
		Assert.Single(pData.CheckInventory());
	}

	[Fact]
	public void AFlameStopsItsGlowWhenThePlayerTouchesIt()
	{
		Level();
		ParticleSystem glow = Placed<FlamePickup>(new Vector3(5f, 1f, 0f)).GetComponent<ParticleSystem>();
		Engine.Step();
		Assert.True(glow.enableEmission);
		// The particle object itself is moved onto the player. Emission stops but the object
		// stays.
		glow.transform.position = AtPlayer;
		Engine.Step();
		Assert.False(glow.enableEmission);
		Assert.NotNull(glow.gameObject);
	}

	[Fact]
	public void AUsedPotionHealsOnceEachHalfSecondForItsSteps()
	{
		PlayerAttributes p = Level();
		// 100 per heal for 3 steps: the first heal lands in the first frame (1000 to 1100), 1.2 s
		// adds the other two (1300), and a further second adds nothing. With one potion, a second
		// UsePotion fails and currPociones reads 0.
		Potion potion = Scene.Add<Potion>(new GameObject("Potion"), o => { o.vida = 100; o.numVeces = 3; o.currPociones = 1; });
		Assert.True(potion.UsePotion());
		p.usePotion(potion);
		Engine.Step();
		Assert.Equal(1100f, p.Health);
		Engine.Run(1.2f);
		Assert.Equal(1300f, p.Health);
		Engine.Run(1f);
		Assert.Equal(1300f, p.Health);
		Assert.False(potion.UsePotion());
		Assert.Equal(0, potion.currPociones);
	}

	/// <summary>Uses the search orb (item 107, consumeSpecial 0) from quick slot 0 by holding its
	/// key until the slot's filler is full, as PlayerAnimationController does.</summary>
	static void UseSearchOrb()
	{
		pData.AddToInventory(107);
		pData.assignedConsumable[0] = 107;
		Input.SetKey(KeyCode.Z, true);
		Engine.Run(1.2f);
		Input.SetKey(KeyCode.Z, false);
	}

	[Fact]
	public void TheSearchOrbFoundAtThePlayerPlaysItsCutsceneAndLeavesTheInventory()
	{
		Level();
		// Placed off the player at y -5, with a cutscene that has no actions and destroys itself.
		InteractArea found = Placed<InteractArea>(new Vector3(0f, -5f, 0f), a => a.triggerMode = TriggerMode.Message);
		found.cutscene = Scene.Add<CutscenePlayer>(found.gameObject, c => { c.usesPriority = false; c.canSkipSequence = false; c.destroyAfter = true; c.actions = new CutsceneAction[0]; });
		// Distances 20 and 10 with the orb on the player give hint searchorb3. Item 107 leaves the
		// inventory and the cutscene object is destroyed within 2 s.
		Placed<SearchOrb>(AtPlayer, o => { o.distances = new[] { 20f, 10f }; o.orbFoundCut = found; });
		UseSearchOrb();

		Assert.Equal("searchorb3", TextManager.FindTextManager().tutorialText.text);
		Assert.DoesNotContain(107, pData.CheckInventory());
		Assert.True(Engine.RunUntil(() => found == null, 2f));
	}

	[Theory]
	[InlineData(15f, "searchorb2")]
	[InlineData(30f, "searchorb1")]
	[InlineData(-1f, "searchorb0")]
	public void FartherAwayTheSearchOrbHintsItsDistanceBandAndStaysInTheInventory(float distance, string hint)
	{
		Level();
		// 15 lies between 10 and 20 (searchorb2), 30 is beyond 20 (searchorb1), and no orb at all
		// gives searchorb0. Item 107 stays in every case.
		if (distance >= 0f) Placed<SearchOrb>(AtPlayer + Vector3.right * distance, o => o.distances = new[] { 20f, 10f });
		UseSearchOrb();
		Assert.Equal(hint, TextManager.FindTextManager().tutorialText.text);
		Assert.Contains(107, pData.CheckInventory());
	}

	[Fact]
	public void TheItemRemoverTakesItsAmountOutOfTheInventory()
	{
		Level();
		pData.AddToInventory(5);
		pData.AddToInventory(5);
		pData.AddToInventory(6);
		// Two of item 5 and one of item 6 are added first. The RemoveItem message sent after a
		// frame takes 2 of item 5, leaving only 6 with item 5's amount at 0.
		ItemRemover remover = Placed<ItemRemover>(Vector3.one * 9f, r => { r.itemId = 5; r.amount = 2; });
		Engine.Step();
		remover.SendMessage("RemoveItem");
		Assert.Equal(new[] { 6 }, pData.CheckInventory());
		Assert.Equal(0, pData.allGear[5].amount);
	}
}
