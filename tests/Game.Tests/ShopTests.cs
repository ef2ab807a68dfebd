// Job 65: the wanderer's shop in a level, opened by enabling it as its talk does. The item rows
// are clones of the base row, which forwards NGUI's select and hover to the shop.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	static PersistentData pData { get { return PersistentData.pData; } }

	ShopManager shop;
	AudioClip buySound = new AudioClip("buy", 0.5f), noMoney = new AudioClip("nomoney", 0.5f);

	static UILabel[] Labels(string table, Transform parent, int n)
	{
		Transform t = Scene.Object(table, parent).transform;
		return Enumerable.Range(0, n).Select(i => Scene.Child<UILabel>(table + i, t)).ToArray();
	}

	/// <summary>A level with the shop built inside it, closed. Weapons: 30 (tier 0, 100 coins,
	/// physical 1.5), 31 (tier 1, 200) and 32 (tier 0, 5000); the player has 1000 coins.</summary>
	public ShopTests()
	{
		Scene.BuildLevel();
		Transform wanderer = Scene.Object("Wanderer").transform;
		GameObject go = Scene.Object("Shop", wanderer);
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
			Scene.Add<UIOnSelectNotify>(s.baseItem.gameObject, n => n.target = go);
			Scene.Add<UIOnHoverNotify>(s.baseItem.gameObject, n => n.target = go);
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
		Engine.Step();
		Weapon(30, 0, 100).physicDamage = 1.5f;
		Weapon(31, 1, 200);
		Weapon(32, 0, 5000);
		pData.coins = 1000;
	}

	static Gear Weapon(int id, int tier, int cost)
	{
		Gear g = pData.allGear[id];
		g.gearType = GearType.Weapon;
		g.tier = tier;
		g.coste = cost;
		return g;
	}

	/// <summary>The shown rows (clones of the base row) by their name labels' gear ids.</summary>
	GameObject[] Rows()
	{
		return shop.itemsDragPanel.GetComponentsInChildren<UIOnSelectNotify>().Select(n => n.gameObject).ToArray();
	}

	int[] RowIds()
	{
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
		UICamera.selectedObject = Rows()[Array.IndexOf(RowIds(), id)];
		if (!shop.confirmation.activeSelf) return false;
		UICamera.selectedObject = shop.confirmation;
		shop.SendMessage("BuyItem");
		Engine.Step();
		return true;
	}

	[Fact]
	public void BuyingAWeaponWithinTierAndCoinsAddsItAndTakesTheCoins()
	{
		Open("BuyWeapons");
		Assert.Equal(new[] { 30, 32 }, RowIds());
		Assert.True(Choose(30));

		Assert.Contains(30, pData.CheckInventory());
		Assert.Equal(900, pData.coins);
		Assert.Equal("900", shop.currentSouls.text);
		Assert.False(shop.confirmation.activeSelf);
		Assert.Contains(buySound, shop.GetComponent<AudioSource>().m_Played);

		Assert.False(Choose(32));
		Assert.Contains(noMoney, shop.GetComponent<AudioSource>().m_Played);
		Assert.Equal(900, pData.coins);
	}

	[Theory]
	[InlineData(0, false, new[] { 30, 32 })]
	[InlineData(1, false, new[] { 30, 31, 32 })]
	[InlineData(0, true, new[] { 30, 31, 32 })]
	public void TheTierHeldInGear98OrCheatsDecidesWhatIsSold(int tier, bool cheats, int[] rows)
	{
		for (int i = 0; i < tier; i++) pData.AddToInventory(98);
		pData.cheatsActive = cheats;
		Weapon(33, 5, 10);
		Open("BuyWeapons");
		Assert.Equal(rows, RowIds());
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AnItemAtItsBuyingLimitOrItsCapLeavesTheList(bool bySwitch)
	{
		Gear g = pData.allGear[30];
		if (bySwitch) { g.limitedAmountBySwitch = E_PSwitchs.ITEM030; g.maxBuyableItems = 1; }
		else g.maxAmount = 1;
		Open("BuyWeapons");
		Assert.True(Choose(30));
		Assert.Equal(new[] { 32 }, RowIds());
		Assert.Equal(bySwitch ? 1 : 0, pData.Switchs.GetValue(E_PSwitchs.ITEM030));
		shop.SendMessage("BuyWeapons");
		Engine.Step();
		Assert.Equal(new[] { 32 }, RowIds());
		Assert.Equal(900, pData.coins);
	}

	[Fact]
	public void SellingGivesAQuarterOfTheCostForCopiesNotEquipped()
	{
		pData.AddToInventory(30);
		pData.AddToInventory(30);
		pData.AddToInventory(31);
		pData.setGear(31, 0, false);
		Open("Sell");
		Assert.Equal(new[] { 30 }, RowIds());
		Assert.Equal("25", Rows()[0].transform.Find("Cost").GetComponent<UILabel>().text);
		Assert.True(Choose(30));
		Assert.Equal(1025, pData.coins);
		Assert.Equal(1, pData.allGear[30].amount);
		Assert.True(Choose(30));
		Assert.Equal(1050, pData.coins);
		Assert.Empty(RowIds());
	}

	[Fact]
	public void HoveringARowComparesItAndTheTransformationKeySwitchesTheCharacterCompared()
	{
		Weapon(33, 5, 100).physicDamage = 1.2f;
		pData.setGear(33, 0, true);
		Open("BuyWeapons");
		GameObject[] rows = Rows();
		UICamera.hoveredObject = rows[1];
		UICamera.hoveredObject = rows[0];
		Assert.Equal(new[] { true, false }, rows.Select(r => r.transform.Find("Buy").gameObject.activeSelf));
		Assert.Equal("50", shop.shopGear[2].text);
		Assert.Equal("[00FF00]+30[FFFFFF]", shop.equipedGear1[2].text);

		Engine.Run(0.5f);
		Input.Tap(KeyCode.E);
		Engine.Step();
		Assert.Equal("[00FF00]+50[FFFFFF]", shop.equipedGear1[2].text);
		Assert.True(shop.ergoSprite.gameObject.activeSelf);
		Assert.False(shop.bearerSprite.gameObject.activeSelf);
	}
}
