// Experience and levels, the sphere table and its reset, the scripted level 3, gear
// and the quick consumable slots, in a level built by Scene.BuildLevel.
using System.Linq;
using UnityEngine;
using Xunit;

public class ProgressTests : GameTest
{
	/// <summary>
	/// Reads the static PersistentData.pData on every access, so the helpers use whichever instance
	/// is current at the time of the call.
	/// </summary>
	static PersistentData pData { get { return PersistentData.pData; } }

	/// <summary>Puts item in quick slot `slot` and holds that slot's key until its filler is full.</summary>
	static void UseFromSlot(int item, int slot = 0)
	{
		// Adds a copy to the inventory before assigning it, so the slot holds an item that Hold
		// can use up.
		pData.AddToInventory(item);
		pData.assignedConsumable[slot] = item;
		Hold(slot);
	}

	static void Hold(int slot)
	{
		// Slot indexes 0, 1 and 2 map to the Z, X and C keys; any other index throws
		// IndexOutOfRangeException.
		KeyCode key = new[] { KeyCode.Z, KeyCode.X, KeyCode.C }[slot];
		Input.SetKey(key, true);
		// A 1.2 second hold outlasts the slot's fill time. StatusTests shows the item still unused
		// after 0.9 s and used by 1.1 s.
		Engine.Run(1.2f);
		Input.SetKey(key, false);
	}

	/// <summary>
	/// Slot 1 with the arcane switch set is a case in which Exp grants experience. Item 43 gives
	/// 1000 experience, which reaches level 2 and two points in each table. The level-up banner has
	/// gone after three more seconds.
	/// </summary>
	[Fact]
	public void AnExpItemAfterEnteringTheArcaneLevelsUpAndGivesSpherePoints()
	{
		LevelEnemies lvl = Level();
		pData.Slot = 1;
		pData.Switchs.Active(E_PSwitchs.ENTER_THE_ARCANE);
		UseFromSlot(43);

		Assert.Equal(2, pData.GetPlayerLevel());
		Assert.Equal(new[] { 2, 2 }, new[] { pData.spherePoints, pData.spherePointsErgo });
		TextManager texts = TextManager.FindTextManager();
		Assert.True(texts.levelUp.activeSelf && texts.unasignedPoints.activeSelf);
		Assert.StartsWith("+1000 ", texts.exp.text);
		int stat;
		Assert.True(Steamworks.SteamUserStats.TryGetStat("MAX_LEVELSTAT", out stat));
		Assert.Equal(2, stat);
		Engine.Run(3f);
		Assert.False(texts.levelUp.activeSelf);
	}

	/// <summary>
	/// With slot 1, experience is granted only when the arcane switch is set or the game is in New
	/// Game Plus. With slot -1 it is granted in either case, so only the first row gets 0.
	/// </summary>
	[Theory]
	[InlineData(false, false, 1, 0f)]
	[InlineData(true, false, 1, 500f)]
	[InlineData(false, true, 1, 500f)]
	[InlineData(false, false, -1, 500f)]
	public void ExperienceIsOnlyGrantedAfterTheArcaneInNewGamePlusOrWithoutSlot(bool arcane, bool plus, int slot, float expected)
	{
		Level();
		pData.Slot = slot;
		pData.Switchs.Active(E_PSwitchs.ENTER_THE_ARCANE, arcane);
		if (plus) pData.setDificultyLevel(E_DLevel.NEWGAMEPLUS);
		pData.Exp(500f);
		Assert.Equal(expected, pData.totalExp);
	}

	/// <summary>
	/// Level 2 needs 1000 experience and level 3 needs 1000 + 1250 = 2250, so 2249 stays at 2. 1e7
	/// stops at level 20. Exp returns true only when a level was gained from level 1. Each level
	/// gives two ergo points, so level 20 gives 38.
	/// </summary>
	[Theory]
	[InlineData(999f, 1)]
	[InlineData(1000f, 2)]
	[InlineData(2249f, 2)]
	[InlineData(2250f, 3)]
	[InlineData(1e7f, 20)]
	public void LevelNNeedsAThousandPlus250PerLevelMoreAndStopsAtTwenty(float exp, int level)
	{
		Level();
		Assert.Equal(level > 1, pData.Exp(exp));
		Assert.Equal(level, pData.GetPlayerLevel());
		Assert.Equal((level - 1) * 2, pData.spherePointsErgo);
	}

	/// <summary>Two linked bearer spheres, the table reset (the start's preset unlocks undone): Air
	/// Beam (unlocks the air skill "airbeam", linked to Assault by HP) and Assault (unlocks
	/// "assaultbegin", linked back by HP), both needing level 2 for their first rank.</summary>
	static LvlImprove[] LinkedSpheres()
	{
		pData.ResetSphereTable();
		LvlImprove a = pData.FindSphere(ImproveSkill.BAirBeam), b = pData.FindSphere(ImproveSkill.BAssault);
		a.dependeDe = new[] { ImproveSkill.BAssault };
		b.dependeDe = new[] { ImproveSkill.BAirBeam };
		a.linkDependencia = b.linkDependencia = new[] { ImproveLink.VIDA };
		a.lvlReq = b.lvlReq = new[] { 2 };
		a.Reset();
		b.Reset();
		return new[] { a, b };
	}

	/// <summary>What the sphere table's button does: checks the requirement, spends a point, raises
	/// the sphere and activates it.</summary>
	static bool Spend(LvlImprove sphere)
	{
		// A refusal returns before anything changes, so the points and the rank stay as they were.
		if (pData.spherePoints <= 0 || !sphere.MeetsNextLvlReq()) return false;
		pData.spherePoints--;
		sphere.SetState(sphere.nivel + 1);
		sphere.Activar();
		return true;
	}

	[Fact]
	public void ActivatingSpheresUnlocksTheSkillIntoAFreeSlotAndAddsTheLinkBonusOnce()
	{
		// 1000 experience reaches level 2 and gives two points. The first sphere puts "airbeam"
		// into the bearer's skill slot 8, but health stays at 20000 until the linked sphere is
		// raised too. That adds the 500 once, and activating the first sphere again adds nothing.
		Level();
		LvlImprove[] s = LinkedSpheres();
		pData.Exp(1000f);
		Assert.True(Spend(s[0]));
		Assert.Equal("airbeam", pData.getSkill(8, true));
		Assert.Equal(new[] { "airbeam" }, pData.GetUnlockedSkills(true));
		Assert.Equal(20000f, pData.GetHealth(true));
		Assert.True(Spend(s[1]));
		Assert.Equal(20500f, pData.GetHealth(true));
		Assert.Equal(0, pData.spherePoints);
		s[0].Activar();
		Assert.Equal(20500f, pData.GetHealth(true));
		Assert.Equal(new[] { "airbeam", "assaultbegin" }, pData.GetUnlockedSkills(true));
	}

	[Theory]
	[InlineData(1, 0, false)]
	[InlineData(2, 0, true)]
	[InlineData(3, 1, false)]
	public void ASphereIsRefusedBelowItsLevelRequirementOrAtItsLastRank(int playerLevel, int rank, bool taken)
	{
		// In the third row, level 3 is refused because the sphere's lvlReq has one entry, so rank
		// 1 is already its last. The points are set to 2 after Exp so that they do not depend on
		// the level.
		Level();
		LvlImprove sphere = LinkedSpheres()[0];
		pData.Exp(pData.TotalLevelExpReq(playerLevel));
		pData.spherePoints = 2;
		sphere.SetState(rank);
		Assert.Equal(taken, Spend(sphere));
		Assert.Equal(taken ? rank + 1 : rank, sphere.nivel);
		Assert.Equal(taken ? 1 : 2, pData.spherePoints);
	}

	[Fact]
	public void TheSkillResetItemRefundsThePointsAndClearsTheTable()
	{
		// Reaching level 3 and spending on both spheres, then using item 45, leaves 6 points in
		// each table. It also leaves both ranks at 0, health at its base and no skill unlocked,
		// and the item is used up.
		Level();
		LvlImprove[] s = LinkedSpheres();
		pData.Exp(2250f);
		Spend(s[0]);
		Spend(s[1]);
		UseFromSlot(45);

		Assert.Equal(new[] { 6, 6 }, new[] { pData.spherePoints, pData.spherePointsErgo });
		Assert.Equal(new[] { 0, 0 }, s.Select(x => x.nivel));
		Assert.Equal(20000f, pData.GetHealth(true));
		Assert.Empty(pData.GetUnlockedSkills(true));
		// Joining the bearer's and the ergo's skill names checks that both are empty in one
		// assert, for each of the 12 slots.
		Assert.All(Enumerable.Range(0, 12), i => Assert.Equal("", pData.getSkill(i, true) + pData.getSkill(i, false)));
		Assert.DoesNotContain(45, pData.CheckInventory());
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TheArcaneEndingSetsLevelThreeWithSixPointsEachOutsideNewGamePlus(bool plus)
	{
		// Outside New Game Plus, the "PlayerLevel3" message sets level 3 with 2250 experience and
		// 6 points in each table, and undoes the raised sphere. In New Game Plus, level,
		// experience, points and sphere are all left as they were.
		Level();
		LvlImprove sphere = LinkedSpheres()[0];
		sphere.SetState(1);
		sphere.Activar();
		if (plus) pData.setDificultyLevel(E_DLevel.NEWGAMEPLUS);
		ExteriorArcaneManager arcane = Scene.Add<ExteriorArcaneManager>(Scene.Object("Arcane"), m =>
		{
			m.redLadyClosedZone = new GameObject("RedLadyZone");
			m.namelessClosedZone = new GameObject("NamelessZone");
		});
		Scene.Activate();
		arcane.SendMessage("PlayerLevel3");

		Assert.Equal(plus ? 1 : 3, pData.GetPlayerLevel());
		Assert.Equal(plus ? 0f : 2250f, pData.totalExp);
		Assert.Equal(new[] { plus ? 0 : 6, plus ? 0 : 6 }, new[] { pData.spherePoints, pData.spherePointsErgo });
		Assert.Equal(plus ? 1 : 0, sphere.nivel);
		Assert.Equal(plus ? "airbeam" : "", pData.getSkill(8, true));
	}

	/// <summary>The bearer's four slots hold the host's weapons 0 (tier 0) and 4 (tier 1) and
	/// artifacts 24 (tier 1, physical resistance) and 21 (tier 0, health regeneration).</summary>
	[Fact]
	public void GearInTheFourSlotsReachesDamageArmourAndCritsAndIsCompared()
	{
		// Both damage multipliers read 1.3 with weapons of damage 1.1 and 1.2. Artifact 24 brings
		// physical armour reduction to 0.7. The ergo's damage of 1 and armour of 0 show that gear
		// set for the bearer does not reach it.
		LevelEnemies lvl = Level();
		PlayerAttributes bearer = lvl.PlayerGObj.GetComponent<PlayerAttributes>();
		int[] gear = { 0, 4, 24, 21 };
		for (int slot = 0; slot < 4; slot++) pData.setGear(gear[slot], slot, true);
		EnemyAttributes enemy = new GameObject("Enemy").AddComponent<EnemyAttributes>();
		enemy.hasSelfBar = false;

		Assert.Equal(1.3f, enemy.DamageMultiplier(DamageType.PHYSICAL, 0f), 4);
		Assert.Equal(1.3f, enemy.DamageMultiplier(DamageType.MAGICAL, 0f), 4);
		Assert.Equal(0.7f, bearer.ArmorReduction(DamageType.PHYSICAL), 4);
		Assert.Equal(0.2f, pData.CriticalChance(true), 4);
		Assert.Equal(new[] { 1f, 0f }, new[] { pData.PDamage(false), pData.FArmor(false) });

		Gear sword = pData.getGear(8);
		sword.description = "[Damage]";  // the description's words are not in the project
		// The tooltip for weapon 8 lists its value and then the two green differences against the
		// equipped weapons.
		Assert.Contains("10.3[00FF00]+10[-]\t[00FF00]+20[-]\n", TextManager.FindTextManager().GetGearInfo(sword));
	}

	[Fact]
	public void TheThreeQuickSlotsAreSavedAndTheLoadedSlotUsesItsItem()
	{
		// The quick-slot assignment is saved to slot 1 and read back in a new process. Holding
		// slot 2 (C) uses item 44, which brings the coins to 1000. Item 40 in slot 0 keeps its one
		// copy.
		Level();
		foreach (int id in new[] { 40, 41, 44 }) pData.AddToInventory(id);
		pData.assignedConsumable = new[] { 40, 41, 44 };
		pData.SaveGame(1);

		NewProcess();
		Level();
		pData.LoadGame(1, false);
		Assert.Equal(new[] { 40, 41, 44 }, pData.assignedConsumable);
		Hold(2);
		Assert.Equal(1000, pData.coins);
		Assert.Equal(0, pData.allGear[44].amount);
		Assert.Equal(1, pData.allGear[40].amount);
	}
}
