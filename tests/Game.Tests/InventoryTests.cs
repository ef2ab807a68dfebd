// Jobs 27 and 28: the inventory and its map page, opened from LevelEnemies' key polling; what the
// game's callers need of InventoryManager (start page, colour tags, skill lists, scroll, trigger
// navigation); RLNavigation, OnEnableSelect and OnEnablePlay.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class InventoryTests : GameTest
{
	/// <summary>Stands for the NGUI part that answers a selection (a page tab, the map's navigation).</summary>
	class Tab : MonoBehaviour
	{
		internal static readonly List<string> log = new List<string>();
		void OnSelect(bool isSelected) { if (isSelected) log.Add(name); }
	}

	/// <summary>The level after its start fade, and the InventoryManager of its inventory instance,
	/// whose page tabs log their selection.</summary>
	static InventoryManager Inventory()
	{
		Tab.log.Clear();
		Level();
		InventoryManager mgr = PauseTests.Instance("inventory").GetComponent<InventoryManager>();
		foreach (GameObject page in mgr.pages) page.AddComponent<Tab>();
		return mgr;
	}

	static LevelEnemies Lvl { get { return LevelEnemies.GetLevelEnemies(); } }

	// ---------------------------------------------------------------- job 27

	[Theory]
	[InlineData(false, "0")]
	[InlineData(true, "2")]
	public void TheInventoryKeyPausesAndOpensTheInventoryOnItsPage(bool tutorial, string page)
	{
		InventoryManager mgr = Inventory();
		if (tutorial) Scene.Add<TutorialInventory>(Scene.Object("Tutorial"), t => t.goToItems = true);
		Scene.Activate();
		Engine.Step();

		Press(KeyCode.I);
		Engine.Step();

		Assert.True(mgr.gameObject.activeSelf);
		Assert.True(Lvl.IsPaused);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(new[] { page }, Tab.log);
		Assert.Equal(0, Lvl.startMenuIn);
		Engine.Step();
		Assert.Null(UnityEngine.Object.FindObjectOfType<TutorialInventory>());
	}

	[Theory]
	[InlineData(1.5f, "[00FF00]+50[-]")]
	[InlineData(0.5f, "[FF0000]-50[-]")]
	[InlineData(1f, "[-]0[-]")]
	public void GearComparisonsAreColouredByBetterOrWorse(float damage, string shown)
	{
		Inventory();
		PersistentData pData = PersistentData.pData;
		pData.allGear[0].physicDamage = 1f;
		Gear gear = pData.allGear[7];
		gear.physicDamage = damage;
		gear.description = "[Damage]";

		Assert.Contains(shown + "\t" + shown + "\n", TextManager.FindTextManager().GetGearInfo(gear));
	}

	[Fact]
	public void SkillSlotsGoToTheirGroupsAnimationsNeutralComboAndAir()
	{
		Level();
		PersistentData pData = PersistentData.pData;
		string[] slots = { "beam3", "", "", "", "", "strongattack", "", "", "airbeam", "beam3", "", "" };
		for (int i = 0; i < slots.Length; i++) pData.setSkill(slots[i], i, true);
		PlayerAnimationController pc = Lvl.GetBearer().GetComponent<PlayerAnimationController>();

		pc.LoadSkills();

		Assert.Equal("beam3", pc.FindListItem("IdleRun").assignedSkills[0].condition);
		Assert.Equal("strongattack", pc.FindListItem("combo2").assignedSkills[1].condition);
		Assert.Equal("airbeam", pc.FindListItem("Subida").assignedSkills[0].condition);
		Assert.Equal("airbeam", pc.FindListItem("Bajada").assignedSkills[0].condition);
		Assert.Equal("", pc.FindListItem("Bajada").assignedSkills[1].condition);
		Assert.Equal("", pData.getSkill(9, true));
	}

	[Fact]
	public void WhileAListIsShownTheTriggersScrollItInsteadOfTurningPages()
	{
		InventoryManager mgr = Inventory();
		Scene.Add<RLNavigation>(Scene.Object("Tabs", mgr.transform), n => { n.navigationElements = mgr.pages; n.usingTriggers = true; n.inventoryMgr = mgr; });
		GameObject list = Scene.Object("List", mgr.transform);
		UIScrollBar bar = list.AddComponent<UIScrollBar>();
		bar.barSize = 0.5f;
		bar.value = 0f;
		Scene.Add<ScrollReader>(list, r => { r.invMgr = mgr; r.scroll = bar; });
		list.SetActive(false);
		Press(KeyCode.I);
		Engine.Run(0.3f);

		list.SetActive(true);
		Input.SetAxis("Axis3", -1f);
		Engine.Run(1f);
		Assert.InRange(bar.value, 0.05f, 0.2f);
		Input.SetAxis("Axis3", 1f);
		Engine.Run(0.5f);
		Assert.InRange(bar.value, 0.01f, 0.15f);
		Assert.Equal(new[] { "0" }, Tab.log);

		Input.SetAxis("Axis3", 0f);
		list.SetActive(false);
		Engine.Run(0.3f);
		Input.SetAxis("Axis3", -1f);
		Engine.Step();
		Assert.Equal(new[] { "0", "1" }, Tab.log);
	}

	// ---------------------------------------------------------------- job 28

	[Fact]
	public void TheMapKeyOpensTheMapPageWhichSelectsAndPlaysItsParts()
	{
		InventoryManager mgr = Inventory();
		Transform map = Scene.Object("Map", mgr.transform).transform;
		GameObject nav = Scene.Object("Navigation", map);
		nav.AddComponent<Tab>();
		Scene.Add<OnEnableSelect>(map.gameObject, s => s.target = nav);
		GameObject legend = Scene.Object("Legend", map);
		legend.AddComponent<Animation>().AddClip(new AnimationClip("show", 1f), "show");
		legend.AddComponent<UIPlayAnimation>();
		legend.SetActive(false);
		AnimatedAlpha fondo = Scene.Object("Background", map).AddComponent<AnimatedAlpha>();
		Scene.Add<OnEnablePlay>(map.gameObject, p => { p.fondo = fondo; p.toEnable = new[] { legend }; });

		Press(KeyCode.M);
		Engine.Step();

		Assert.True(Lvl.IsPaused);
		Assert.Equal(new[] { "4", "Navigation" }, Tab.log.OrderBy(n => n));
		Assert.Equal(0f, fondo.alpha);
		Assert.True(legend.activeSelf);
		Assert.True(legend.GetComponent<ActiveAnimation>().isPlaying);
	}

	[Theory]
	[InlineData("tutorial", false)]
	[InlineData("itemsAsked", false)]
	[InlineData("reopened", true)]
	public void TheMapKeyWaitsForTheTutorialAndAnAskedPageAndWorksAgainAfterClosing(string state, bool opens)
	{
		InventoryManager mgr = Inventory();
		if (state == "tutorial") Lvl.tutorial = 1;
		if (state == "itemsAsked") Lvl.startMenuIn = 2;
		if (state == "reopened")
		{
			Press(KeyCode.M);
			Engine.Step();
			mgr.GetComponentInChildren<Continue>().DestroyWindow();
			Engine.Step();
			Tab.log.Clear();
		}

		Press(KeyCode.M);
		Engine.Step();

		Assert.Equal(opens, mgr.gameObject.activeSelf);
		Assert.Equal(opens ? new[] { "4" } : new string[0], Tab.log);
	}

	[Theory]
	[InlineData(true, false, "R1 R1 L1", "1 2 1")]
	[InlineData(false, false, "L1 L1", "4 4")]
	[InlineData(true, true, "RT right LT", "1 2 1")]
	[InlineData(true, false, "R1now R1", "1")]
	public void RLNavigationSelectsTheNeighbourPageAndWrapsAQuarterSecondApart(bool alter, bool triggers, string presses, string selected)
	{
		InventoryManager mgr = Inventory();
		Scene.Add<RLNavigation>(Scene.Object("Tabs", mgr.transform), n =>
		{
			n.navigationElements = mgr.pages;
			n.alterMainButton = alter;
			n.usingTriggers = triggers;
			n.alsoLeftRight = triggers;
		});
		Press(KeyCode.I);
		Engine.Run(0.3f);
		Tab.log.Clear();

		foreach (string p in presses.Split(' '))
		{
			if (p.StartsWith("R1")) Input.SetButton("5", true);
			if (p == "L1") Input.SetButton("4", true);
			if (p == "RT" || p == "LT") Input.SetAxis("Axis3", p == "RT" ? -1f : 1f);
			if (p == "right") Input.SetKey(KeyCode.D, true);
			Engine.Step();
			Input.SetButton("5", false);
			Input.SetButton("4", false);
			Input.SetAxis("Axis3", 0f);
			Input.SetKey(KeyCode.D, false);
			Engine.Step();
			if (!p.EndsWith("now")) Engine.Run(0.3f);
		}

		Assert.Equal(selected.Split(' '), Tab.log);
	}
}
