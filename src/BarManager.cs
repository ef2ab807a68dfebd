using UnityEngine;

/// <summary>
/// The in-game HUD: player bars and face, the boss bar, buff and status icons, the combo counter,
/// damage numbers and the consumable slots.
/// Combo rules: each hit that damages an enemy adds its comboScore (1 when the attack has none)
/// and restarts a comboTimeout window; when the window runs out the combo ends. Being hurt takes
/// hurtPenalty times the share of full health lost off the combo, so with 4 a hit of 25% ends it.
/// The multiplier is 1 plus multPerStep for every comboStep points, capped at maxComboMult: with
/// the defaults 25 points give 1.2.
/// Icon timers hold the absolute time the effect ends; callers decide whether to extend them.
/// </summary>
public class BarManager : MonoBehaviour {
	public enum IconTypes
	{
		PDef, MDef, PDmg, MDmg, CritDmg, CritChance, LifeRegen, KiRegen, ZeonRegen, LifeSteal,
		Potion, Confusion, Seal, Poison, PoisonKi, PoisonZeon
	}

	public static BarManager Instance = null;

	// Player
	public UISprite hpBar;
	public UISprite kiBar;
	public UISprite zeonBar;
	public GameObject bearerFace;
	public GameObject ergoFace;
	public GameObject dizzyIcon;
	public Color notEnoughColor = Color.red;
	public float notEnoughFlash = 0.5f;

	// Boss
	public GameObject bossBar;
	public UISprite bossHPBar;
	public UILabel bossNameLabel;
	public float removeBossDelay = 2f;

	// Icons, both arrays indexed by IconTypes
	public UIGrid iconGrid;
	public GameObject[] icons;
	public GameObject[] plusIcons;

	// Combo
	public GameObject comboBar;
	public UILabel comboLabel;
	public UILabel comboMultLabel;
	public UISprite comboTimeBar;
	public UISprite comboStepBar;
	public float comboTimeout = 5f;
	public int comboStep = 10;
	public float multPerStep = 0.1f;
	public float maxComboMult = 2f;
	public float hurtPenalty = 4f;
	public float comboBarSpeed = 2f;

	// Consumables
	public UISprite[] consumableFiller;
	public UILabel[] consumableName;
	public float consumableFillTime = 1f;

	private float[] iconTimers = new float[System.Enum.GetValues(typeof(IconTypes)).Length];
	private string currentBoss = null;
	private float removeBossAt = Mathf.Infinity;
	private int comboPoints = 0;
	private float comboEndsAt = 0f;
	private bool comboAllowed = true;
	private Color kiColor;
	private Color zeonColor;
	private float kiFlashUntil = 0f;
	private float zeonFlashUntil = 0f;

	void Awake()
	{
		Instance = this;
		kiColor = kiBar.color;
		zeonColor = zeonBar.color;
	}

	public static BarManager FindBarManager()
	{
		if (Instance == null)
			Instance = FindObjectOfType(typeof(BarManager)) as BarManager;

		return Instance;
	}

	void Update()
	{
		// A boss removed with RemoveBoss keeps its bar for removeBossDelay seconds.
		if (IsBossActive() && Time.time >= removeBossAt)
			RemoveBossNow();

		kiBar.color = Time.time < kiFlashUntil ? notEnoughColor : kiColor;
		zeonBar.color = Time.time < zeonFlashUntil ? notEnoughColor : zeonColor;
	}

	#region Player
	public void setHP(float value)
	{
		hpBar.fillAmount = value;
	}

	public void setKi(float value)
	{
		kiBar.fillAmount = value;
	}

	public void setZeon(float value)
	{
		zeonBar.fillAmount = value;
	}

	public void SetFace(bool isBearer)
	{
		bearerFace.SetActive(isBearer);
		ergoFace.SetActive(!isBearer);
	}

	public void ShowDizzy(bool show)
	{
		dizzyIcon.SetActive(show);
	}

	// The bar flashes in notEnoughColor for notEnoughFlash seconds.
	public void NotEnoughKi()
	{
		kiFlashUntil = Time.time + notEnoughFlash;
	}

	public void NotEnoughZeon()
	{
		zeonFlashUntil = Time.time + notEnoughFlash;
	}
	#endregion

	#region Boss
	public void setBossHP(float value, string bossName)
	{
		// A new name takes the bar over from the boss it showed before.
		if (bossName != currentBoss)
		{
			currentBoss = bossName;
			bossNameLabel.text = TextManager.Translate(bossName);
		}
		removeBossAt = Mathf.Infinity;
		bossHPBar.fillAmount = value;
		ReloadBossBar();
	}

	public bool IsBossActive()
	{
		return currentBoss != null;
	}

	public bool IsCurrentBoss(string bossName)
	{
		return IsBossActive() && currentBoss == bossName;
	}

	public void RemoveBoss(string bossName)
	{
		if (IsCurrentBoss(bossName))
			removeBossAt = Mathf.Min(removeBossAt, Time.time + removeBossDelay);
	}

	public void RemoveCurrentBoss()
	{
		RemoveBoss(currentBoss);
	}

	public void RemoveBossNow()
	{
		currentBoss = null;
		removeBossAt = Mathf.Infinity;
		ReloadBossBar();
	}

	/// <summary>
	/// The boss bar shows while a boss is set and the player's bars are showing, so a HUD hidden
	/// for a cutscene keeps it hidden.
	/// </summary>
	public void ReloadBossBar()
	{
		bossBar.SetActive(IsBossActive() && hpBar.gameObject.activeInHierarchy);
	}
	#endregion

	#region Icons
	public void ShowIcon(IconTypes icon, bool showPlus, bool visible)
	{
		icons[(int)icon].SetActive(visible);
		plusIcons[(int)icon].SetActive(visible && showPlus);
		RepositionIconGrid();
	}

	public void SetIconTimer(IconTypes icon, float duration)
	{
		iconTimers[(int)icon] = Time.time + duration;
	}

	public float GetIconTimer(IconTypes icon)
	{
		return iconTimers[(int)icon];
	}

	public void RepositionIconGrid()
	{
		iconGrid.repositionNow = true;
	}
	#endregion

	#region Combo
	public void Combo(int damage, DamageInfo dmInfo)
	{
		if (damage <= 0)
			return;

		comboPoints += dmInfo.comboScore > 0 ? dmInfo.comboScore : 1;
		comboEndsAt = Time.time + comboTimeout;
		UpdateComboLabels();
	}

	public void ComboDamaged(float healthLost, DamageInfo dmInfo)
	{
		comboPoints -= Mathf.CeilToInt(comboPoints * Mathf.Clamp01(healthLost * hurtPenalty));
		UpdateComboLabels();
	}

	public float GetComboMult()
	{
		return Mathf.Min(maxComboMult, 1f + (comboPoints / comboStep) * multPerStep);
	}

	public void ShowComboBar(bool show)
	{
		comboAllowed = show;
		comboBar.SetActive(comboAllowed && comboPoints > 0);
	}

	public void UpdateComboBars(float time, float deltaTime)
	{
		if (comboPoints > 0 && time > comboEndsAt)
		{
			comboPoints = 0;
			UpdateComboLabels();
		}

		bool show = comboAllowed && comboPoints > 0;
		if (comboBar.activeSelf != show)
			comboBar.SetActive(show);

		comboTimeBar.fillAmount = comboPoints > 0 ? (comboEndsAt - time) / comboTimeout : 0f;
		// The step bar slides towards the progress to the next multiplier step and stays full at
		// the cap.
		float stepProgress = GetComboMult() >= maxComboMult ? 1f : (float)(comboPoints % comboStep) / comboStep;
		comboStepBar.fillAmount = Mathf.MoveTowards(comboStepBar.fillAmount, stepProgress, deltaTime * comboBarSpeed);
	}

	private void UpdateComboLabels()
	{
		comboLabel.text = comboPoints.ToString();
		comboMultLabel.text = "x" + GetComboMult().ToString("0.0");
	}
	#endregion

	/// <summary>
	/// Hits on a character add up on its current floating number while it lasts; otherwise, and
	/// for every critical hit, the TextManager spawns a new one.
	/// </summary>
	public void ShowDamage(Transform at, Vector3 offset, int amount, Color color, CharacterAttributes target, bool isCritical)
	{
		if (target.currDmgNumber != null && !isCritical)
			target.currDmgNumber.UpdateAmount(amount);
		else
			TextManager.FindTextManager().SpawnDamage(at, offset, amount, color, target, isCritical);
	}

	#region Consumables
	/// <summary>
	/// While filling, the slot fills over consumableFillTime and stops at exactly 1. A press that
	/// is still active keeps its fill; once it is not, the slot empties.
	/// </summary>
	public void FillConsumable(bool filling, bool active, int slot)
	{
		UISprite filler = consumableFiller[slot];
		if (filling)
			filler.fillAmount = Mathf.Min(1f, filler.fillAmount + Time.deltaTime / consumableFillTime);
		else if (!active)
			filler.fillAmount = 0f;
	}

	// Each slot shows the translated name of its assigned consumable; -1 is an empty slot.
	public void SetConsumableName()
	{
		PersistentData pData = PersistentData.FindPersistenData();
		for (int i = 0; i < consumableName.Length; i++)
		{
			int id = pData.assignedConsumable[i];
			consumableName[i].text = id != -1 ? TextManager.Translate(pData.getGear(id).name) : string.Empty;
		}
	}
	#endregion

	public void ChangeLanguage()
	{
		if (IsBossActive())
			bossNameLabel.text = TextManager.Translate(currentBoss);

		SetConsumableName();
	}
}
