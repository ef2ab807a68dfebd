/*
 * Runs an in-game shop panel: the Buy* and Sell entry points set the mode, and FillWith filters
 * pData.allGear, sorts the matches by coste and instantiates one row per gear from the baseItem
 * template. Hovering a row fills the shop label set with that gear's absolute stats; for weapons
 * and artifacts it also fills two comparison sets, one for each equipped slot the gear could
 * replace. Selecting a row opens the confirmation window. BuyItem or CancelBuy then closes it
 * through CloseConfirm. itemList and gearList are parallel arrays that every rebuild, removal and
 * lookup keeps index-aligned, and checkingBearer chooses whose equipment the comparisons read.
 */
using UnityEngine; 

public class ShopManager : MonoBehaviour
{
	public UISprite bearerSprite;
	public UISprite ergoSprite;
	public Animator wanderer;
	public UIButtonKeys defaultButton;
	public MenuBack escBlocker;
	public InteractArea talk;
	public InteractArea shopTalk;
	public DropPickup velezProfile;
	public UILabel currentSouls;
	public UIDraggablePanel itemsDragPanel;
	public UIButtonKeys baseItem;
	public MenuBack itemsBack;
	public UIButtonKeys titleButton;
	public UILabel buySellLabel;
	public UILabel itemBuySellLabel;
	public UILabel[] shopGear;
	public UILabel[] equipedGear1;
	public UILabel[] equipedGear2;
	public UIScrollBar shopScroll;
	public ActiveAnimation hoverBlocker;
	public GameObject confirmation;
	public UILabel[] confirmationText;
	public UISprite[] confirmationSprite;
	public MenuBack confirmBack;
	public AudioClip confirmWndSound;
	public AudioClip buySound;
	public AudioClip noMoneySound;
	/// <summary>
	/// Placeholder shown as the only row when nothing matches; AddItemToList recognises it by
	/// reference, not by id.
	/// </summary>
	private Gear gearNone;
	private PersistentData pData;
	private TextManager txtMgr;
	/// <summary>
	/// Row i shows gearList[i]. The one exception is the placeholder row, which exists while
	/// gearList is empty.
	/// </summary>
	private UIButtonKeys[] itemList = new UIButtonKeys[0];
	/// <summary>
	/// Highest gear tier offered; MeetsRequisites and CanPayForIt reject gear whose tier exceeds
	/// it.
	/// </summary>
	private int currentTier; 
	private Gear[] gearList = new Gear[0];
	/// <summary>
	/// True while buying, false while selling; it switches the shown price to a quarter and hides
	/// both portraits.
	/// </summary>
	private bool buying = true;    
	private LevelEnemies lvlEnemies;
	/// <summary>
	/// Vertical spacing of rows in local units; row i sits at y = -70 * i.
	/// </summary>
	private float localItemHeight = 70f;
	/// <summary>
	/// Picks which character's equipped set pData.GetGear returns for the comparisons; the Update
	/// toggle flips it.
	/// </summary>
	private bool checkingBearer = true;
	/// <summary>
	/// Last hovered row, kept so a character toggle can recompute its comparison.
	/// </summary>
	private GameObject hoveredGob;
	/// <summary>
	/// Index of the row awaiting confirmation, or -1; BuyItem and CloseConfirm both read it.
	/// </summary>
	private int buyingItem = -1;

	private void Awake()
	{
		pData = PersistentData.FindPersistenData();
		txtMgr = TextManager.FindTextManager();
		lvlEnemies = LevelEnemies.GetLevelEnemies();

		// Id -1 and the translated "None" name are what FillGearInfo and the list show for the
		// placeholder.
		gearNone = new Gear();
		gearNone.id = -1;
		gearNone.name = Translate("None");
	}

	private void OnEnable()
	{
		// With cheats every tier up to 4 is available; otherwise the cap is the amount field of
		// gear 98.
		currentTier = pData.cheatsActive? 4 : pData.getGear(98).amount;

		UpdateGold();

		// The portrait shown on open follows pData.usingBearer until the player toggles it.
		checkingBearer = pData.usingBearer;

		bearerSprite.gameObject.SetActive(checkingBearer);
		ergoSprite.gameObject.SetActive(!checkingBearer);

		wanderer.SetBool("visible", true);

		shopTalk.HideInteractText();
		lvlEnemies.ShowCursor(true);
	}

	private void OnDisable()
	{
		shopTalk.AllowInteractText();
		lvlEnemies.ShowCursor(false);

		// Only runs when that reference is assigned, so the shop also works without it.
		if (velezProfile != null)
			velezProfile.ForceEnter();
	}

	public void HideWanderer()
	{
		wanderer.SetBool("visible", false);
	}

	public void StartTalk()
	{
		// Hides the parent of the default button while the talk cutscene plays; RestoreShop shows
		// it again and brings back the cursor.
		defaultButton.transform.parent.gameObject.SetActive(false);
		talk.ActivateCutscene();
	}

	public void RestoreShop()
	{
		defaultButton.transform.parent.gameObject.SetActive(true);
		lvlEnemies.ShowCursor(true);
	}

	public void UpdateGold()
	{
		currentSouls.text = ("" + pData.coins);
	}

	/// <summary>
	/// Each Buy* method sets buying first, because AddItemToList reads it for the price while
	/// FillWith builds the rows.
	/// </summary>
	public void BuyWeapons()
	{
		this.buying = true;

		UILabel buySellTitle = titleButton.transform.Find("Title").GetComponent<UILabel>();

		string buyText = TextManager.Translate("Buy");
		itemBuySellLabel.text = buyText;
		buySellLabel.text = buyText;
		buySellTitle.text = buyText;


		FillWith(GearType.Weapon, false);
		// The comparison tables are shown only for weapons and artifacts, the two types FillGear
		// fills them for.
		ComparativeTables(true);
		ShowFaces();
	}

	public void BuyArtifacts()
	{
		this.buying = true;

		UILabel buySellTitle = titleButton.transform.Find("Title").GetComponent<UILabel>();
		string buyText = TextManager.Translate("Buy");
		itemBuySellLabel.text = buyText;
		buySellLabel.text = buyText;
		buySellTitle.text = buyText;

		FillWith(GearType.Artifact, false);
		ComparativeTables(true);
		ShowFaces();
	}
	public void BuyItems()
	{
		this.buying = true;

		UILabel buySellTitle = titleButton.transform.Find("Title").GetComponent<UILabel>();
		string buyText = TextManager.Translate("Buy");
		itemBuySellLabel.text = buyText;
		buySellLabel.text = buyText;
		buySellTitle.text = buyText;

		FillWith(GearType.Consumable, false);
		ComparativeTables(false);
		ShowFaces();
	}

	public void BuySpecial()
	{
		this.buying = true;

		UILabel buySellTitle = titleButton.transform.Find("Title").GetComponent<UILabel>();
		string buyText = TextManager.Translate("Buy");
		itemBuySellLabel.text = buyText;
		buySellLabel.text = buyText;
		buySellTitle.text = buyText;

		FillWith(GearType.Other, false);
		ComparativeTables(false);
		ShowFaces();
	}

	/// <summary>
	/// The GearType passed by Sell is ignored, because the owned branch of FillWith filters only on
	/// sellable copies.
	/// </summary>
	public void Sell()
	{
		buying = false;

		UILabel buySellTitle = titleButton.transform.Find("Title").GetComponent<UILabel>();
		string sellText = TextManager.Translate("Sell");
		itemBuySellLabel.text = sellText;
		buySellLabel.text = sellText;
		buySellTitle.text = sellText;

		FillWith(GearType.Other, true);
		ComparativeTables(false);
		ShowFaces();
	}

	private void StopShop()
	{
		// Turning off every row's collider stops it receiving clicks; CloseConfirm turns them back
		// on.
		foreach (UIButtonKeys btn in itemList)
			btn.GetComponent<Collider>().enabled = false;
	}

	private void ShowFaces()
	{
		// Both portraits stay hidden in sell mode whatever checkingBearer is.
		bearerSprite.gameObject.SetActive(checkingBearer && buying);
		ergoSprite.gameObject.SetActive(!checkingBearer && buying);
	}

	private void ComparativeTables(bool state)
	{
		// Each table is switched through the parent of its first label, so all labels of a table
		// share one parent.
		equipedGear1[0].transform.parent.gameObject.SetActive(state);
		equipedGear2[0].transform.parent.gameObject.SetActive(state);
	}

	private void StopPanel()
	{
		itemsDragPanel.GetComponent<SpringPanel>().StopPanel();
		// Same clip range and position that FillWith resets to, so the scroll view returns to its
		// top state.
		itemsDragPanel.panel.clipRange = new Vector4(0f, -291.83f, 2000f, 708.2f);
		itemsDragPanel.transform.localPosition = new Vector3(1113.781f, 285.1941f, 0f);
	}

	void FillWith(GearType type, bool useOwned)
	{
		// Set on every rebuild; OnHoverItem only auto-scrolls while keyboard hover is on.
		UICamera.keyboardHover = true;
		
		itemsDragPanel.panel.clipRange = new Vector4(0f, -291.83f, 2000f, 708.2f);
		itemsDragPanel.transform.localPosition = new Vector3(1113.781f, 285.1941f, 0f);

		// Old rows are destroyed before the arrays are replaced, so no stale row stays parented
		// under the grid.
		for (int i = itemList.Length - 1; i >= 0; i--)
		{
			if (itemList[i] != null)
				Destroy(itemList[i].gameObject);
		}

		itemList = new UIButtonKeys[0];
		gearList = new Gear[0];

		foreach (Gear g in pData.allGear)
			if (!useOwned)
			{
				// In buy mode the Consumable tab also lists Other gear, and only gear passing tier
				// and quantity checks appears.
				if ((g.gearType == type || (g.gearType == GearType.Other && type == GearType.Consumable)) && MeetsRequisites(g))
				{
					System.Array.Resize<Gear>(ref gearList, gearList.Length + 1);
					gearList[gearList.Length - 1] = g;
				}
			}
			else
			{
				// A gear is sellable only while it owns more copies than its equipped slots use.
				if (HasItemsToSell(g) && g.canBeSold)
				{
					System.Array.Resize<Gear>(ref gearList, gearList.Length + 1);
					gearList[gearList.Length - 1] = g;
				}
			}
		
		// sort items
		Gear newGear;
		// Insertion sort by ascending coste; the strict < keeps equal prices in their original
		// order. Example: costs [30,10,20] become [10,30,20], then [10,20,30].
		for (int i = 1; i < gearList.Length; i++)
		{
			// The value shifted into place is this newly constructed Gear rather than the
			// reference taken from allGear, which is one reason later lookups go back to
			// pData.allGear by id.
			newGear = new Gear(gearList[i]);

			for (int j = i-1; j >= 0; j--)
			{
				if (newGear.coste < gearList[j].coste)
				{
					gearList[j + 1] = gearList[j];
					gearList[j] = newGear;
				}
				else
					break;
			}
		}

		// The rows are created in sorted order, so row index equals gearList index.
		if (gearList.Length > 0)
		{
			foreach (Gear g in gearList)
				AddItemToList(g);

			ResizeItemList();
		}
		else
		{
			// The placeholder row is added without ResizeItemList, so it keeps the position
			// AddItemToList gave it and the labels are cleared by hand.
			AddItemToList(gearNone);

			foreach(UILabel boutLabel in shopGear)
				boutLabel.text = string.Empty;
			foreach (UILabel boutLabel in equipedGear1)
				boutLabel.text = string.Empty;
			foreach (UILabel boutLabel in equipedGear2)
				boutLabel.text = string.Empty;
		}

		// With an empty gearList, index 0 fails the bounds check in FillGear and the cleared
		// labels stay blank.
		FillGear(0);

	}

	/// <summary>
	/// Counts how often the gear id appears in both characters' equipped sets. Example: amount 2
	/// with one copy equipped gives 2 &gt; 1, so one copy can be sold.
	/// </summary>
	bool HasItemsToSell(Gear g)
	{
		int numInFirstChar = 0;
		foreach (int id in pData.GetGear(true))
			if (id == g.id)
				numInFirstChar ++;
		int numInSecondChar = 0;
		foreach (int id in pData.GetGear(false))
			if (id == g.id)
				numInSecondChar ++;

		return g.amount > numInFirstChar + numInSecondChar;
	}

	void ResizeItemList()
	{
		int firstRef = -1;
		bool set = false;
		for (int i = 0; i < itemList.Length; i ++)
		{
			// Only row 0 starts selected and firstRef ends as 0; it stays -1 only when the list is
			// empty.
			itemList[i].startsSelected = !set;
			if (!set)
			{
				firstRef = i;
				set = true;
			}

			// Navigation wraps: Up from the first row goes to the last, Down from the last returns
			// to the first.
			itemList[i].selectOnUp = i > 0? itemList[i-1] : itemList[itemList.Length-1];
			itemList[i].selectOnDown = i < itemList.Length-1? itemList[i+1] : itemList[0];
			itemList[i].transform.localPosition = new Vector3(0f, -localItemHeight * i, 0f);
		}

		// The drag height is the world-space distance from the template to a point count * 70
		// local units below it, so it follows the template's scale.
		itemsDragPanel.manualHeight = Mathf.Abs(baseItem.transform.position.y - baseItem.transform.TransformPoint(new Vector3(0f,-localItemHeight * itemList.Length, 0f)).y);
		itemsDragPanel.GetComponent<UIGrid>().repositionNow = true;

		// Refreshes the info panels for the first row after the list changes, or blanks them when
		// no rows are left.
		if (firstRef > -1)
			FillGear(firstRef);
		else
		{
			foreach(UILabel boutLabel in shopGear)
				boutLabel.text = string.Empty;
			foreach (UILabel boutLabel in equipedGear1)
				boutLabel.text = string.Empty;
			foreach (UILabel boutLabel in equipedGear2)
				boutLabel.text = string.Empty;
		}
	}

	void AddItemToList(Gear g)
	{
		// Appends to the end, so rows are created in the same order as gearList.
		int index = itemList.Length;
		System.Array.Resize<UIButtonKeys>(ref itemList, index+1);

		itemList[index] = Instantiate(baseItem.gameObject).GetComponent<UIButtonKeys>();
		itemList[index].transform.parent = baseItem.transform.parent;
		itemList[index].transform.localPosition = new Vector3(0f, -localItemHeight * index, 0f);
		itemList[index].transform.localScale = new Vector3(1f, 1f, 1f);
		itemList[index].transform.FindChild("Name").GetComponent<UILabel>().text = g == gearNone? Translate("None"):Translate(g.name);
		// Sell prices are coste / 4, the same amount BuyItem adds to coins on a sale; for example
		// 100 shows as 25.
		itemList[index].transform.FindChild("Cost").GetComponent<UILabel>().text = "" + g.coste/(buying? 1 : 4);

		//Get rid of target selection actions for none
		if (g == gearNone)
		{
			// Strips the placeholder's click target, price, buy text, icon and select/hover
			// notifier components, so it only displays "None".
			itemList[index].selectOnClick = null;
			itemList[index].transform.FindChild("Cost").gameObject.SetActive(false);
			itemList[index].transform.FindChild("Buy").GetComponent<UILabel>().text = string.Empty;
			itemList[index].transform.FindChild("Sprite").GetComponent<UISprite>().enabled = false;

			foreach (UIOnSelectNotify nSlctr in itemList[ index ].GetComponents<UIOnSelectNotify>())
				Destroy(nSlctr);

			foreach (UIOnHoverNotify nHover in itemList[ index ].GetComponents<UIOnHoverNotify>())
				Destroy(nHover);
		}

		itemList[index].gameObject.SetActive(true);
	}

	bool MeetsRequisites(Gear g)
	{
		// Same checks as CanPayForIt minus the coin check, so unaffordable gear is still listed.
		return g.CanHaveMore() && g.tier <= currentTier && g.CanBuyMore();
	}

	private void Update()
	{
		// Input is read only 0.25 s after UISetKey.started, which must be non-negative, and 0.25 s
		// after the last UI input.
		if (UISetKey.started >= 0 && Time.realtimeSinceStartup >= UISetKey.started + 0.25f && UICamera.lastInputAt + 0.25f < Time.realtimeSinceStartup)
		{
			if (pData.GetKeyWithoutPad("transformation",PressStyle.DOWN) ||
			    InputManager.PadRTriggerPressed())
			{
				// Flipping this makes every Compare* method read the other character's equipment
				// through pData.GetGear.
				checkingBearer = !checkingBearer;
				ShowFaces();
				// Re-running the hover handler rebuilds the comparison labels for the row already
				// highlighted.
				if (hoveredGob != null)
					OnHoverItem(hoveredGob);
				
				// Updating lastInputAt restarts the 0.25 s wait, so a held key toggles at most
				// once per window.
				UICamera.lastInputAt = Time.realtimeSinceStartup;
			}
		}
	}

	private string Translate(string textId)
	{
		return TextManager.Translate(textId);
	}

	private void FillGearInfo(UILabel[] infoLabels, int otherGearIndex, int gearRefIndex, int currGearIndex)
	{
		// currGear supplies the shown name, otherGear the stats, description and count, and
		// refGear switches Compare* from absolute to comparative values.
		Gear currGear = pData.getGear(currGearIndex);
		Gear otherGear = pData.getGear(otherGearIndex);
		Gear refGear = pData.getGear(gearRefIndex);
		
		// Possible Gear Names
		string gearName = (currGearIndex != -1)? Translate(currGear.name):Translate("None");

		// Comparative Gear Types
		GearType gearType = refGear != null? refGear.gearType :  otherGear.gearType;
		// Replaced by an empty Gear so the description and amount lines still have an object to
		// read.
		if (otherGear == null)
			otherGear = new Gear();
		
		// Label layout: 0 name, 1–4 two stat pairs, 5–6 crit damage, 7–8 crit chance, 9 special,
		// then optional 10 description and 11 amount/max.
		infoLabels[0].text = gearName;

		//Attack Type labels
		infoLabels[1].text = gearType == GearType.Weapon? Translate("Dmg") : gearType == GearType.Artifact? Translate("PArm") : string.Empty;
		infoLabels[2].text = gearType == GearType.Weapon? CompareDamage(otherGear, refGear) : gearType == GearType.Artifact? CompareArmor(otherGear, refGear) : string.Empty;
		infoLabels[3].text = gearType == GearType.Weapon? Translate("Mag") : gearType == GearType.Artifact? Translate("MArm") : string.Empty;
		infoLabels[4].text = gearType == GearType.Weapon? CompareMagicDamage(otherGear, refGear) : gearType == GearType.Artifact? CompareMagicArmor(otherGear, refGear) : string.Empty;
		

		//Criticial Chance and Critical Damage labels
		infoLabels[7].text = gearType == GearType.Weapon ? Translate("Crit") : string.Empty;
		// The crit pairs are filled out of index order, with chance in 7–8 and damage in 5–6.
		infoLabels[8].text = gearType == GearType.Weapon? CompareCritChance(otherGear, refGear) : string.Empty;
		infoLabels[5].text = gearType == GearType.Weapon ? Translate("C.Dm") : string.Empty;
		infoLabels[6].text = gearType == GearType.Weapon? CompareCritDamage(otherGear, refGear) : string.Empty;

		// Specials use currGear, so comparison tables show the special of the equipped item in
		// that slot.
		infoLabels[9].text = CompareSpecials(currGear, otherGear, refGear);
		
		//Description
		if (infoLabels.Length > 10)
			infoLabels[10].text = otherGear.id != 99 ? Translate(otherGear.description) : Translate("Paper Scrap desc shop");

		if (infoLabels.Length > 11)
			infoLabels[11].text = otherGear.amount + "/" + otherGear.maxAmount;
	}
	
	/// <summary>
	/// Without a reference it shows the gear's own bonus as a percentage: physicDamage 1.25 gives
	/// 25.
	/// </summary>
	string CompareDamage(Gear currGear, Gear comparedGear)
	{
		if (comparedGear == null)
			return "" + Mathf.Round(currGear.physicDamage * 100f - 100f) ;
		else
		{
			// The hypothetical loadout holds just the shop gear plus the other equipped item, as
			// if the shop gear replaced this slot.
			int[] gearI = new int[] { comparedGear.id , currGear.id};
			float newD = Mathf.Round(pData.CalculatePDamage(gearI) * 100);
			
			int[] gearP = pData.GetGear(checkingBearer);
			float oldD = Mathf.Round(pData.CalculatePDamage(gearP) * 100);
			
			// Example: new 135 against current 120 displays "+15"; a negative result keeps its own
			// minus sign and 0 gets no sign.
			float diffD = Mathf.Round(newD-oldD);
			
			// GetColor receives old and new values so the colour prefix can reflect the direction
			// of the change.
			return InventoryManager.GetColor(oldD, newD, "[FFFFFF]") + (diffD>0?"+":"") + diffD + InventoryManager.GetColor(0, 0, "[FFFFFF]");
		}
	}
	
	/// <summary>
	/// Armor has no -100 offset, so pArmor 0.15 shows as 15.
	/// </summary>
	string CompareArmor(Gear currGear, Gear comparedGear)
	{
		if (comparedGear == null)
			return "" + Mathf.Round(currGear.pArmor * 100f) ;
		else
		{
			int[] gearI = new int[] { comparedGear.id , currGear.id};
			float newD = Mathf.Round(pData.getMult(MultType.PhysicalArmor, gearI) * 100);
			
			int[] gearP = pData.GetGear(checkingBearer);
			float oldD = Mathf.Round(pData.getMult(MultType.PhysicalArmor, gearP) * 100);
			
			float diffD = Mathf.Round(newD-oldD);
			
			return InventoryManager.GetColor(oldD, newD, "[FFFFFF]") + (diffD>0?"+":"") + diffD + InventoryManager.GetColor(0, 0, "[FFFFFF]");
		}
	}
	
	string CompareMagicDamage(Gear currGear, Gear comparedGear)
	{
		if (comparedGear == null)
			return "" + Mathf.Round(currGear.magicDamage * 100f - 100f);
		else
		{
			int[] gearI = new int[] { comparedGear.id , currGear.id};
			float newD = Mathf.Round(pData.CalculateMDamage(gearI)*100);
			
			int[] gearP = pData.GetGear(checkingBearer);
			float oldD = Mathf.Round(pData.CalculateMDamage(gearP)*100);
			
			float diffD = Mathf.Round(newD-oldD);
			
			return InventoryManager.GetColor(oldD, newD, "[FFFFFF]") + (diffD>0?"+":"") + diffD + InventoryManager.GetColor(0, 0, "[FFFFFF]");
		}
	}
	
	string CompareMagicArmor(Gear currGear, Gear comparedGear)
	{
		if (comparedGear == null)
			return "" + Mathf.Round(currGear.mArmor * 100f);
		else
		{
			int[] gearI = new int[] { comparedGear.id , currGear.id};
			float newD = Mathf.Round(pData.getMult(MultType.MagicalArmor, gearI)*100);
			
			int[] gearP = pData.GetGear(checkingBearer);
			float oldD = Mathf.Round(pData.getMult(MultType.MagicalArmor, gearP)*100);
			
			float diffD = Mathf.Round(newD-oldD);
			
			return InventoryManager.GetColor(oldD, newD, "[FFFFFF]") + (diffD>0?"+":"") + diffD + InventoryManager.GetColor(0, 0, "[FFFFFF]");
		}
	}
	
	/// <summary>
	/// The -100 applied to both newD and oldD cancels in the difference; it only matters in the
	/// absolute branch.
	/// </summary>
	string CompareCritChance(Gear currGear, Gear comparedGear)
	{
		if (comparedGear == null)
			return Mathf.Round(currGear.critical * 100f - 100f) + "%";
		else
		{
			int[] gearI = new int[] { comparedGear.id , currGear.id};
			float newD = Mathf.Round(pData.getMult(MultType.Critical, gearI) * 100f - 100f);
			
			int[] gearP = pData.GetGear(checkingBearer);
			float oldD = Mathf.Round(pData.getMult(MultType.Critical, gearP)*100f - 100f);
			
			float diffD = Mathf.Round(newD-oldD);
			
			return InventoryManager.GetColor(oldD, newD, "[FFFFFF]") + (diffD>0?"+":"") + diffD + "%" + InventoryManager.GetColor(0, 0, "[FFFFFF]");
		}
	}
	
	string CompareCritDamage(Gear currGear, Gear comparedGear)
	{
		if (comparedGear == null)
			return Mathf.Round(currGear.criticalDmg * 100f - 100f) + "%";
		else
		{
			int[] gearI = new int[] { comparedGear.id , currGear.id};
			float newD = Mathf.Round(pData.getMult(MultType.CriticalDamage, gearI) * 100f - 100f);
			
			int[] gearP = pData.GetGear(checkingBearer);
			float oldD = Mathf.Round(pData.getMult(MultType.CriticalDamage, gearP) * 100f - 100f);
			
			float diffD = Mathf.Round(newD-oldD);
			
			return InventoryManager.GetColor(oldD, newD, "[FFFFFF]") + (diffD>0?"+":"") + diffD + "%" + InventoryManager.GetColor(0, 0, "[FFFFFF]");
		}
	}

	/// <summary>
	/// Returns nothing for gear other than weapons and artifacts. Comparisons show the equipped
	/// item's special (or "None"), while the shop panel shows the listed gear's special.
	/// </summary>
	string CompareSpecials(Gear currGear, Gear secondaryGear, Gear comparedGear)
	{
		if (secondaryGear.gearType != GearType.Weapon && secondaryGear.gearType != GearType.Artifact)
		{
			return string.Empty;
		}

		return comparedGear != null ?
				   Translate("Sp") + ": " + Translate((currGear != null ? currGear : gearNone).SpecialText()) :
				   Translate("Special") + ": " + System.Environment.NewLine + Translate(secondaryGear.SpecialText());
		
	}
	
	private void OnHoverItem(UnityEngine.Object row)
	{
		// Hover events are ignored while hoverBlocker plays, and also for a null row.
		if (!hoverBlocker.isPlaying && row != null)
		{
			hoveredGob = (GameObject)row;
			for (int i = 0; i < itemList.Length; i++)
			{
				// Only the hovered row shows its Buy label and sprite.
				itemList[i].transform.FindChild("Buy").gameObject.SetActive(hoveredGob == itemList[i].gameObject);
				itemList[i].transform.FindChild("Sprite").gameObject.SetActive(hoveredGob == itemList[i].gameObject);
				
				if (hoveredGob == itemList[i].gameObject)
				{
					// The row index doubles as the gearList index, which relies on both arrays
					// staying aligned.
					FillGear(i);
					if (UICamera.keyboardHover && itemsDragPanel.moveVerticallyForced)
						shopScroll.value = CalculateScroll(i);
					
					itemsDragPanel.GetComponent<UIGrid>().repositionNow = true;
				}
			}
		}
	}


	/// <summary>
	/// Weapons compare against equipped slots 0 and 1, artifacts against slots 2 and 3; other types
	/// fill only the shop panel.
	/// </summary>
	void FillGear(int index)
	{
		if (index < gearList.Length)
		{
			int[] gearP = pData.GetGear(checkingBearer);

			// Passing -1 as the reference lets the Compare* methods take their absolute branch
			// whenever getGear yields null for it.
			FillGearInfo(shopGear, gearList[index].id, -1, gearList[index].id);

			if (gearList[index].gearType == GearType.Weapon)
			{
				// Table 1 names slot 0 and evaluates the shop gear with slot 1 kept; table 2 does
				// the reverse.
				FillGearInfo(equipedGear1, gearP[1], gearList[index].id, gearP[0]);
				FillGearInfo(equipedGear2, gearP[0], gearList[index].id, gearP[1]);
			}
			else if (gearList[index].gearType == GearType.Artifact)
			{
				FillGearInfo(equipedGear1, gearP[3], gearList[index].id, gearP[2]);
				FillGearInfo(equipedGear2, gearP[2], gearList[index].id, gearP[3]);
			}
		}
	}


	/// <summary>
	/// Keeps row i inside a 10-row window. Example: 20 rows, i = 15 gives max 1.5 and min 0.6, so a
	/// scroll value of 0.3 becomes 0.6.
	/// </summary>
	private float CalculateScroll(int i)
	{
		float itemsInScreen = 10f;
		// ItemHeight * i <= X * (itemHeight * itemCount - itemHeight*shownCount)
		float maxScrollValue = (localItemHeight * (i)) / (localItemHeight * itemList.Length - localItemHeight * (itemsInScreen));
		
		// ItemHeight * (i + 1) >= X * (itemHeight * itemCount - itemHeight*shownCount) + itemHeight + shownCount
		float minScrollValue = Mathf.Min((localItemHeight * (i-itemsInScreen+1)) / (localItemHeight * itemList.Length - localItemHeight * (itemsInScreen)), 1f);
		
		// A bar size of 1 or more means every row fits, so the scroll is reset to 0.
		if (shopScroll.barSize >= 1f)
			return 0f;
		else if (shopScroll.value <= maxScrollValue && shopScroll.value >= minScrollValue)
			return shopScroll.value;
		else if (shopScroll.value < minScrollValue)
			return minScrollValue;
		else if (shopScroll.value > maxScrollValue)
			return maxScrollValue;
		
		return 0f;
	}

	/// <summary>
	/// Affordability plus the same tier and quantity checks MeetsRequisites applies when the list
	/// is built.
	/// </summary>
	private bool CanPayForIt(Gear g)
	{
		return pData.coins >= g.coste && g.CanHaveMore() && g.tier <= currentTier && g.CanBuyMore();
	}

	private void OnSelectItem(UnityEngine.Object row)
	{
		GameObject gob = (GameObject)row;
		
		for (int i = 0; i < itemList.Length; i++)
		{
			if (gob == itemList[i].gameObject)
			{
				// buyingItem is set before the payment check; BuyItem and CloseConfirm both use it
				// later.
				buyingItem = i;
				// The live entry is taken from pData.allGear by id, so each gear must sit at the
				// index equal to its id; selling skips the payment check.
				if (CanPayForIt(pData.allGear[gearList[buyingItem].id]) || !buying)
				{
					// All rows are disabled so no second selection can start while the
					// confirmation window is open.
					foreach(UIButtonKeys button in itemList)
						button.GetComponent<Collider>().enabled = false;
					
					GetComponent<AudioSource>().PlayOneShot(confirmWndSound,GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes);
					confirmation.SetActive(true);
				}
				else
				{
					GetComponent<AudioSource>().PlayOneShot(noMoneySound,GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Plays the same sound as a failed purchase and closes the window without changing anything.
	/// </summary>
	private void CancelBuy()
	{
		GetComponent<AudioSource>().PlayOneShot(noMoneySound,GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes);
		CloseConfirm();
	}

	/// <summary>
	/// Must run after BuyItem has shrunk the arrays, because it uses buyingItem to choose the row
	/// to hover next.
	/// </summary>
	private void CloseConfirm()
	{
		confirmation.SetActive(false);
		confirmBack.EnableEsc();
		
		foreach (UIButtonKeys button in itemList)
			button.GetComponent<Collider>().enabled = true;
		
		// If the chosen row was the last one and got removed, hover falls back to the row above.
		// Example: 3 rows, row 2 removed, so row 1 is hovered.
		if (itemList.Length > 0)
			UICamera.hoveredObject = (itemList.Length > buyingItem? itemList[buyingItem]: itemList[buyingItem-1]).gameObject;
		
		// Reset last so the hover choice above could still read the index.
		buyingItem = -1;
	}

	/// <summary>
	/// Performs the trade chosen in the confirmation window on the allGear entry, then removes the
	/// row when that gear can no longer be traded.
	/// </summary>
	private void BuyItem()
	{
		Gear currentItem = pData.allGear[gearList[buyingItem].id];

		if (buying)
		{
			pData.AddToInventory(currentItem.id);
			
			// Gear limited by a switch also advances that switch by one per purchase.
			if (currentItem.limitedAmountBySwitch != E_PSwitchs.PS_NULL)
			{
				pData.Switchs.IncreaseBy(currentItem.limitedAmountBySwitch, 1);
			}
			
			pData.coins -= currentItem.coste;
			
			UpdateGold();
			
			// Sold-out gear loses its row at once; both arrays shift left together so their
			// indices stay aligned, then ResizeItemList repositions the rows and rewires
			// navigation.
			if (!currentItem.CanBuyMore() || !currentItem.CanHaveMore())
			{
				DestroyImmediate(itemList[buyingItem].gameObject);
				
				for (int i = buyingItem; i < itemList.Length-1; i++)
				{
					itemList[i] = itemList[i+1];
					gearList[i] = gearList[i+1];
				}
				
				System.Array.Resize<UIButtonKeys>(ref itemList, itemList.Length-1);
				System.Array.Resize<Gear>(ref gearList, gearList.Length-1);
				
				ResizeItemList();
			}
		}
		else
		{
			// Selling lowers the stored amount and pays a quarter of coste, matching the price
			// shown on the row.
			currentItem.amount --;

			pData.coins += currentItem.coste/4;

			UpdateGold();
			
			// The row stays while unequipped copies remain, since HasItemsToSell is checked
			// against the new amount.
			if (!HasItemsToSell(currentItem))
			{
				Destroy(itemList[buyingItem].gameObject);

				for (int i = buyingItem; i < itemList.Length - 1; i++)
				{
					itemList[i] = itemList[i+1];
					gearList[i] = gearList[i+1];
				}
				
				System.Array.Resize<UIButtonKeys>(ref itemList, itemList.Length-1);
				System.Array.Resize<Gear>(ref gearList, gearList.Length-1);
				
				ResizeItemList();
			}
		}
		
		GetComponent<AudioSource>().PlayOneShot(buySound,GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes);
		CloseConfirm();
	}

	/// <summary>
	/// Highlights entry 1 of the confirmation text and sprite arrays in white and dims entry 0;
	/// ConfirmHover mirrors this.
	/// </summary>
	private void CancelHover()
	{
		confirmationText[0].color = Color.grey;
		confirmationText[1].color = Color.white;

		confirmationSprite[0].color = Color.black;
		confirmationSprite[1].color = Color.white;
	}
	
	private void ConfirmHover()
	{
		confirmationText[1].color = Color.grey;
		confirmationText[0].color = Color.white;
		
		confirmationSprite[1].color = Color.black;
		confirmationSprite[0].color = Color.white;
	}
}
