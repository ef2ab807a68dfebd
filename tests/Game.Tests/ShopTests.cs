// The wanderer's shop in a level, opened by enabling it as its talk does. The item rows
// are clones of the base row, which forwards NGUI's select and hover to the shop.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	static PersistentData pData { get { return PersistentData.pData; } }

	ShopManager shop;
	/// <summary>
	/// Both clips are kept as fields so that the asserts can find these same instances in the
	/// AudioSource's m_Played list.
	/// </summary>
	AudioClip buySound = new AudioClip("buy", 0.5f), noMoney = new AudioClip("nomoney", 0.5f);

	static UILabel[] Labels(string table, Transform parent, int n)
	{
		// Creates a parent named table with n UILabel children named table0 to table(n-1).
		Transform t = Scene.Object(table, parent).transform;
		return Enumerable.Range(0, n).Select(i => Scene.Child<UILabel>(table + i, t)).ToArray();
	}

	/// <summary>A level with the shop built inside it, closed; the player has 1500 coins. The host's
	/// weapons 0-3 are of tier 0 (1000 coins, damage 1.1), 4-7 of tier 1 (2000, 1.2) and so on.</summary>
	public ShopTests()
	{
		Scene.BuildLevel();
		Transform wanderer = Scene.Object("Wanderer").transform;
		GameObject go = Scene.Object("Shop", wanderer);
		// The shop is built inactive so that it stays closed until Open enables it.
		go.SetActive(false);
		Transform t = go.transform;
		go.AddComponent<AudioSource>();
		shop = Scene.Add<ShopManager>(go, s =>
		{
			s.bearerSprite = Scene.Child<UISprite>("Bearer", t);
			s.ergoSprite = Scene.Child<UISprite>("Ergo", t);
			s.wanderer = Scene.Child<Animator>("Wanderer", t);
			s.defaultButton = Scene.Button("Weapons", Scene.Object("Menu", t).transform);
			s.talk = Scene.Child<InteractArea>("Talk", wanderer);
			s.shopTalk = Scene.Child<InteractArea>("ShopTalk", wanderer);
			s.currentSouls = Scene.Child<UILabel>("Souls", t);
			s.itemsDragPanel = Scene.Child<UIDraggablePanel>("Items", t);
			s.itemsDragPanel.gameObject.AddComponent<SpringPanel>();
			s.itemsDragPanel.gameObject.AddComponent<UIGrid>();
			s.baseItem = Scene.Button("Item", s.itemsDragPanel.transform);
			foreach (string n in new[] { "Name", "Cost", "Buy" }) Scene.Child<UILabel>(n, s.baseItem.transform);
			Scene.Child<UISprite>("Sprite", s.baseItem.transform);
			// Each row cloned from the base row carries these notifiers, so clicking or hovering a
			// row reaches the shop object.
			Scene.Add<UIOnSelectNotify>(s.baseItem.gameObject, n => n.target = go);
			Scene.Add<UIOnHoverNotify>(s.baseItem.gameObject, n => n.target = go);
			// The base row is inactive, so the row lookup, which skips inactive objects, counts
			// only the clones.
			s.baseItem.gameObject.SetActive(false);
			s.titleButton = Scene.Button("TitleButton", t);
			Scene.Child<UILabel>("Title", s.titleButton.transform);
			s.buySellLabel = Scene.Child<UILabel>("BuySell", t);
			s.itemBuySellLabel = Scene.Child<UILabel>("ItemBuySell", t);
			s.shopGear = Labels("ShopGear", t, 12);
			s.equipedGear1 = Labels("Equiped1", t, 10);
			s.equipedGear2 = Labels("Equiped2", t, 10);
			s.shopScroll = Scene.Child<UIScrollBar>("Scroll", t);
			s.hoverBlocker = Scene.Child<ActiveAnimation>("HoverBlocker", t);
			s.confirmation = Scene.Object("Confirm", t);
			s.confirmation.SetActive(false);
			s.confirmationText = Labels("ConfirmText", t, 2);
			s.confirmationSprite = new[] { Scene.Child<UISprite>("Yes", t), Scene.Child<UISprite>("No", t) };
			s.confirmBack = Scene.Child<MenuBack>("ConfirmBack", t);
			s.confirmWndSound = new AudioClip("confirm", 0.5f);
			s.buySound = buySound;
			s.noMoneySound = noMoney;
		});
		Scene.Activate();
		// One frame runs before the coins are set to 1500, so the shop has started before the
		// value is changed.
		Engine.Step();
		pData.coins = 1500;
	}

	/// <summary>The shown rows (clones of the base row) by their name labels' gear ids.</summary>
	GameObject[] Rows()
	{
		return shop.itemsDragPanel.GetComponentsInChildren<UIOnSelectNotify>().Select(n => n.gameObject).ToArray();
	}

	int[] RowIds()
	{
		// Maps each row back to a gear id by comparing its name label with each gear's translated
		// name. First throws if no gear matches.
		return Rows().Select(r => pData.allGear.First(g => TextManager.Translate(g.name) == r.transform.Find("Name").GetComponent<UILabel>().text).id).ToArray();
	}

	void Open(string tab)
	{
		shop.gameObject.SetActive(true);
		shop.SendMessage(tab);
		Engine.Step();
	}

	/// <summary>Selects the row of gear id as a click does, then clicks the confirmation (which
	/// takes the selection) when it opened.</summary>
	bool Choose(int id)
	{
		// A row whose id is not listed gives IndexOf -1, and indexing with it throws. Selecting a
		// row opens the confirmation only when the purchase or sale can go ahead.
		UICamera.selectedObject = Rows()[Array.IndexOf(RowIds(), id)];
		if (!shop.confirmation.activeSelf) return false;
		// BuyItem acts on the current selection, so the confirmation is selected before it is
		// sent.
		UICamera.selectedObject = shop.confirmation;
		shop.SendMessage("BuyItem");
		Engine.Step();
		return true;
	}

	[Fact]
	public void BuyingAWeaponWithinTierAndCoinsAddsItAndTakesTheCoins()
	{
		// With tier 0, weapons 0 to 3 are listed. Buying weapon 0 for 1000 leaves 500 coins.
		// Weapon 1 also costs 1000, so the confirmation does not open and the no-money sound
		// plays.
		Open("BuyWeapons");
		Assert.Equal(new[] { 0, 1, 2, 3 }, RowIds());
		Assert.True(Choose(0));

		Assert.Contains(0, pData.CheckInventory());
		Assert.Equal(500, pData.coins);
		Assert.Equal("500", shop.currentSouls.text);
		Assert.False(shop.confirmation.activeSelf);
		Assert.Contains(buySound, shop.GetComponent<AudioSource>().m_Played);

		Assert.False(Choose(1));
		Assert.Contains(noMoney, shop.GetComponent<AudioSource>().m_Played);
		Assert.Equal(500, pData.coins);
	}

	[Theory]
	[InlineData(0, false, 4)]
	[InlineData(1, false, 8)]
	[InlineData(0, true, 20)]
	public void TheTierHeldInGear98OrCheatsDecidesWhatIsSold(int tier, bool cheats, int rows)
	{
		// Each copy of gear 98 raises the tier by one: tier 0 sells ids 0 to 3 and tier 1 sells
		// ids 0 to 7. Cheats list the first 20 ids.
		for (int i = 0; i < tier; i++) pData.AddToInventory(98);
		pData.cheatsActive = cheats;
		Open("BuyWeapons");
		Assert.Equal(Enumerable.Range(0, rows), RowIds());
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AnItemAtItsBuyingLimitOrItsCapLeavesTheList(bool bySwitch)
	{
		Gear g = pData.allGear[0];
		// Either the ITEM030 switch limits purchases to one, or the amount already held is one
		// short of maxAmount.
		if (bySwitch) { g.limitedAmountBySwitch = E_PSwitchs.ITEM030; g.maxBuyableItems = 1; }
		else g.amount = g.maxAmount - 1;
		Open("BuyWeapons");
		Assert.True(Choose(0));
		Assert.Equal(new[] { 1, 2, 3 }, RowIds());
		Assert.Equal(bySwitch ? 1 : 0, pData.Switchs.GetValue(E_PSwitchs.ITEM030));
		// Reopening the tab still leaves weapon 0 out, and the coins stay at 500 after the single
		// purchase.
		shop.SendMessage("BuyWeapons");
		Engine.Step();
		Assert.Equal(new[] { 1, 2, 3 }, RowIds());
		Assert.Equal(500, pData.coins);
	}

	[Fact]
	public void TheItemsTabSellsTheConsumablesAndNoKeyItem()
	{
		Open("BuyItems");
		// The items tab lists ids 40 to 55, then 107.
		Assert.Equal(Enumerable.Range(40, 16).Append(107), RowIds());
	}

	[Fact]
	public void SellingGivesAQuarterOfTheCostForCopiesNotEquipped()
	{
		// Two copies of weapon 0 are held. The only copy of weapon 4 is equipped on the ergo, so
		// only weapon 0 can be sold. It sells for a quarter of its 1000 cost: 1500 + 250 = 1750,
		// then 2000, after which no row is left.
		pData.AddToInventory(0);
		pData.AddToInventory(0);
		pData.AddToInventory(4);
		pData.setGear(4, 0, false);
		Open("Sell");
		Assert.Equal(new[] { 0 }, RowIds());
		Assert.Equal("250", Rows()[0].transform.Find("Cost").GetComponent<UILabel>().text);
		Assert.True(Choose(0));
		Assert.Equal(1750, pData.coins);
		Assert.Equal(1, pData.allGear[0].amount);
		Assert.True(Choose(0));
		Assert.Equal(2000, pData.coins);
		Assert.Empty(RowIds());
	}

	[Fact]
	public void HoveringARowComparesItAndTheTransformationKeySwitchesTheCharacterCompared()
	{
		// The bearer's equipped weapon 4 is of tier 1, so the tier-0 row shows a damage of 10 in
		// red as -10 against it.
		pData.setGear(4, 0, true);
		Open("BuyWeapons");
		GameObject[] rows = Rows();
		// Hovering row 1 first checks that the Buy label follows the hover and ends on row 0 only.
		UICamera.hoveredObject = rows[1];
		UICamera.hoveredObject = rows[0];
		Assert.Equal(new[] { true, false, false, false }, rows.Select(r => r.transform.Find("Buy").gameObject.activeSelf));
		Assert.Equal("10", shop.shopGear[2].text);
		Assert.Equal("[FF0000]-10[FFFFFF]", shop.equipedGear1[2].text);

		Engine.Run(0.5f);
		// E switches the comparison to the ergo, which has no weapon, so the same row shows green
		// +10 and the ergo's sprite replaces the bearer's.
		Input.Tap(KeyCode.E);
		Engine.Step();
		Assert.Equal("[00FF00]+10[FFFFFF]", shop.equipedGear1[2].text);
		Assert.True(shop.ergoSprite.gameObject.activeSelf);
		Assert.False(shop.bearerSprite.gameObject.activeSelf);
	}
}
