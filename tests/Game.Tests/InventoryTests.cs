// The inventory and its map page, opened from LevelEnemies' key polling, on the
// inventory the level holds (page tabs, RLNavigation, Close, ExitOnEsc); what the game's callers
// need of InventoryManager (start page, colour tags, skill lists, scroll, trigger navigation).
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the inventory of a built level through key presses, pad axis values and frame steps.
/// Results are read from which page tabs show their button's hover colour. Inventory() builds the
/// level past its start fade and fetches the InventoryManager of the instance PauseTests finds.
/// Selected() turns the tabs into a space-separated list of page names, so "" means no tab is
/// highlighted. Each test steps at least one frame after a press before reading state. The gear and
/// skill tests use the same level only to reach PersistentData, TextManager and the bearer's
/// PlayerAnimationController.
/// </summary>
public class InventoryTests : GameTest
{
	/// <summary>The level after its start fade, and the InventoryManager of its inventory instance.</summary>
	static InventoryManager Inventory()
	{
		Level();
		return PauseTests.Instance("inventory").GetComponent<InventoryManager>();
	}

	/// <summary>The page tabs a selection has reached: those in their button's hover colour.</summary>
	static string Selected(InventoryManager mgr)
	{
		// A tab counts as selected when its UILabel colour equals its UIButtonColor hover colour.
		// Names join with spaces, so two highlighted tabs would read "0 2" and none would read "".
		return string.Join(" ", mgr.pages.Where(p => p.GetComponent<UILabel>().color == p.GetComponent<UIButtonColor>().hover).Select(p => p.name));
	}

	/// <summary>
	/// Looked up anew on each read, so it gives whatever GetLevelEnemies finds at that moment.
	/// </summary>
	static LevelEnemies Lvl { get { return LevelEnemies.GetLevelEnemies(); } }

	/// <summary>
	/// Without the tutorial the inventory opens on tab "0". A TutorialInventory with goToItems set
	/// makes it open on "2", and the tutorial object is expected gone one frame after opening.
	/// </summary>
	[Theory]
	[InlineData(false, "0")]
	[InlineData(true, "2")]
	public void TheInventoryKeyPausesAndOpensTheInventoryOnItsPage(bool tutorial, string page)
	{
		InventoryManager mgr = Inventory();
		// Added before Scene.Activate so goToItems is already set when the tutorial wakes.
		if (tutorial) Scene.Add<TutorialInventory>(Scene.Object("Tutorial"), t => t.goToItems = true);
		Scene.Activate();
		Engine.Step();

		Press(KeyCode.I);
		Engine.Step();

		Assert.True(mgr.gameObject.activeSelf);
		// Opening pauses the level and sets Time.timeScale to 0. startMenuIn is expected to read 0
		// once the page is shown.
		Assert.True(Lvl.IsPaused);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(page, Selected(mgr));
		Assert.Equal(0, Lvl.startMenuIn);
		Engine.Step();
		Assert.Null(UnityEngine.Object.FindObjectOfType<TutorialInventory>());
	}

	/// <summary>
	/// Gear 8 is equipped through both setGear calls, so the info is expected to show the
	/// comparison twice, tab-separated. Id 16 is expected in green with +20, id 0 in red with -20,
	/// and id 8 itself in [-] with 0.
	/// </summary>
	[Theory]
	[InlineData(16, "[00FF00]+20[-]")]
	[InlineData(0, "[FF0000]-20[-]")]
	[InlineData(8, "[-]0[-]")]
	public void GearComparisonsAreColouredByBetterOrWorse(int id, string shown)
	{
		Inventory();
		PersistentData pData = PersistentData.pData;
		pData.setGear(8, 0, true);
		pData.setGear(8, 1, true);
		Gear gear = pData.allGear[id];
		// GetGearInfo's output must contain the coloured comparison line for this description.
		gear.description = "[Damage]";

		Assert.Contains(shown + "\t" + shown + "\n", TextManager.FindTextManager().GetGearInfo(gear));
	}

	[Fact]
	public void SkillSlotsGoToTheirGroupsAnimationsNeutralComboAndAir()
	{
		Level();
		PersistentData pData = PersistentData.pData;
		// Twelve slots: indexes 0 and 9 hold beam3, 5 holds strongattack and 8 holds airbeam.
		// After LoadSkills, beam3 is expected first in IdleRun, strongattack second in combo2, and
		// airbeam first in both Subida and Bajada. Slot 9 is expected to read back empty.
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
		// The List child starts inactive, so opening the inventory uses page turning; it is shown
		// afterwards so Axis3 reaches the scroll bar.
		GameObject list = Scene.Object("List", mgr.transform);
		UIScrollBar bar = list.AddComponent<UIScrollBar>();
		bar.barSize = 0.5f;
		bar.value = 0f;
		Scene.Add<ScrollReader>(list, r => { r.invMgr = mgr; r.scroll = bar; });
		list.SetActive(false);
		Press(KeyCode.I);
		Engine.Run(0.3f);

		list.SetActive(true);
		// Axis3 at -1 for a second moves the bar from 0 into 0.05..0.2, and +1 for half a second
		// brings it to 0.01..0.15. Tab 0 stays selected throughout.
		Input.SetAxis("Axis3", -1f);
		Engine.Run(1f);
		Assert.InRange(bar.value, 0.05f, 0.2f);
		Input.SetAxis("Axis3", 1f);
		Engine.Run(0.5f);
		Assert.InRange(bar.value, 0.01f, 0.15f);
		Assert.Equal("0", Selected(mgr));

		// With the list hidden again and a 0.3 s gap, the same -1 turns to tab 1 within one frame.
		Input.SetAxis("Axis3", 0f);
		list.SetActive(false);
		Engine.Run(0.3f);
		Input.SetAxis("Axis3", -1f);
		Engine.Step();
		Assert.Equal("1", Selected(mgr));
	}

	/// <summary>
	/// Each word is one press: LT sets Axis3 to +1, right holds D, left holds A, and any other word
	/// sets Axis3 to -1. A press is held one frame and released for one frame. A 0.3 s wait follows
	/// unless the word ends in "now", so in "RTnow RT" the second press falls inside the
	/// quarter-second gap and only one move from 0 to 1 lands. From 0, "LT left" ends on 3, which
	/// needs a wrap.
	/// </summary>
	[Theory]
	[InlineData("RT right", "2")]
	[InlineData("LT left", "3")]
	[InlineData("RTnow RT", "1")]
	public void TheTriggersAndLeftRightSelectTheNextTabWrappingAroundAQuarterSecondApart(string presses, string selected)
	{
		InventoryManager mgr = Inventory();
		Press(KeyCode.I);
		Engine.Run(0.3f);

		foreach (string p in presses.Split(' '))
		{
			if (p != "right" && p != "left") Input.SetAxis("Axis3", p == "LT" ? 1f : -1f);
			Input.SetKey(KeyCode.D, p == "right");
			Input.SetKey(KeyCode.A, p == "left");
			Engine.Step();
			Input.SetAxis("Axis3", 0f);
			Input.SetKey(KeyCode.D, false);
			Input.SetKey(KeyCode.A, false);
			Engine.Step();
			if (!p.EndsWith("now")) Engine.Run(0.3f);
		}

		Assert.Equal(selected, Selected(mgr));
	}

	[Fact]
	public void TheMapKeyPausesAndOpensTheInventoryOnTheMapPage()
	{
		InventoryManager mgr = Inventory();

		Press(KeyCode.M);
		Engine.Step();

		Assert.True(Lvl.IsPaused);
		Assert.True(mgr.gameObject.activeSelf);
		// M opens straight onto the map tab, "4".
		Assert.Equal("4", Selected(mgr));
	}

	/// <summary>
	/// States: startMenuIn set to 2; the map opened with M and closed with Esc; an item with a
	/// tutorial picked up; and that pickup followed by opening and closing the inventory with I. M
	/// is expected to open the map only in the second and fourth.
	/// </summary>
	[Theory]
	[InlineData("itemsAsked", false)]
	[InlineData("reopened", true)]
	[InlineData("tutorial", false)]
	[InlineData("tutorialThenInventory", true)]
	public void TheMapKeyWaitsForAnAskedPageAndATutorialUntilTheInventoryHasOpened(string state, bool opens)
	{
		InventoryManager mgr = Inventory();
		if (state == "itemsAsked") Lvl.startMenuIn = 2;
		if (state.StartsWith("tutorial"))
		{
			GameObject item = Scene.Object("Item");
			// The item sits on the player with a trigger box, so the DropPickup is touched in the
			// next step.
			item.transform.position = Lvl.PlayerGObj.transform.position;
			item.AddComponent<BoxCollider>().isTrigger = true;
			Scene.Add<DropPickup>(item, d => { d.itemCode = 5; d.tutorial = Scene.Prefab("tutorial"); });
			Scene.Activate();
			Engine.Step();
		}
		if (state == "reopened" || state == "tutorialThenInventory")
		{
			// Two frames after the press, then Esc and one frame to close it again before M is
			// tried.
			Press(state == "reopened" ? KeyCode.M : KeyCode.I);
			Engine.Step();
			Engine.Step();
			Press(KeyCode.Escape);
			Engine.Step();
		}

		Press(KeyCode.M);
		Engine.Step();

		Assert.Equal(opens, mgr.gameObject.activeSelf);
		Assert.Equal(opens ? "4" : "", Selected(mgr));
	}
}
