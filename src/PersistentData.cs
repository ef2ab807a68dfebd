/*
 * Keeps the game state that must outlive scene changes in one MonoBehaviour reached through the
 * static pData: character stats, gear, inventory, sphere upgrades, skill bars, buffs, settings and
 * key bindings. Awake keeps a single instance alive, starts the Steam API, copies a newer cloud
 * save into PlayerPrefs and only then reads the settings from PlayerPrefs. SaveGame and
 * SaveGameConfig write each slot and the settings as delimited strings under PlayerPrefs keys,
 * SteamSave bundles those keys into one remote-storage file, and LoadGame parses the same strings
 * back, rebuilding derived bonuses by replaying every sphere through ActiveImprove. Combat code
 * reads damage, armor, critical and regeneration values that combine gear multipliers, sphere
 * levels, link bonuses and timed consumable buffs.
 */
using System;
using System.Collections;
using System.Text;
using Steamworks;
using UnityEngine;

public class PersistentData : MonoBehaviour
{
	/// <summary>
	/// Link bonus counters, raised by ActiveImprove each time a sphere link becomes active and
	/// zeroed by ResetSphereTable; health, damage and critical counters exist per character, while
	/// the Ki and Zeon counters are shared by both.
	/// </summary>
	protected int bearerExtraHealth;
	protected int ergoExtraHealth;
	protected int extraKi;
	protected int extraZeon;
	protected int bearerExtraPhDmg;
	protected int ergoExtraPhDmg;
	protected int bearerExtraMagDmg;
	protected int ergoExtraMagDmg;
	protected int bearerCrit;
	protected int ergoCrit;
	/// <summary>
	/// Sphere upgrades; SaveGame and LoadGame store their levels by array position, so the order of
	/// entries is part of the save format.
	/// </summary>
	public LvlImprove[] SphereTable;
	/// <summary>
	/// Unspent sphere points, tracked separately for each character; Exp adds two per level gained
	/// to each.
	/// </summary>
	public int spherePoints;
	public int spherePointsErgo;
	protected string currZone = string.Empty;
	[HideInInspector]
	public bool usingBearer = true;
	/// <summary>
	/// Current health of each character as last saved; the maxima come from GetHealth.
	/// </summary>
	protected float bearerHealth = 20000f;
	protected float ergoHealth = 20000f;
	/// <summary>
	/// Ki and Zeon are single pools shared by both characters.
	/// </summary>
	protected float currKi = 10000f;
	protected float currZeon = 10000f;
	protected string[] bearerUnlockedSkills = new string[0];
	protected string[] ergoUnlockedSkills = new string[0];
	protected int playerLvl = 1;
	public float totalExp;
	private int maxLevel = 20;
	public float currentVersion;
	[HideInInspector]
	public string entryPoint;
	[HideInInspector]
	public string currLevel;
	/// <summary>
	/// Save slot in use, 1 to 5; -1 means no slot is loaded, which turns Cheats on, lets Exp always
	/// grant experience and makes SaveGame() do nothing.
	/// </summary>
	public int currentSlot = -1;
	/// <summary>
	/// One flag per slot at index slot - 1, set when that slot has a stored date string or has just
	/// been saved.
	/// </summary>
	private bool[] anySave = new bool[5];
	[HideInInspector]
	public PersistentSwitchs Switchs;
	public int console;
	public bool cheatsActive;
	public bool koreanOnly;
	public bool isDemo;
	/// <summary>
	/// Twelve skill slots: the defaults repeat entries 0-3 in 4-7, and ActiveImprove treats 8-11 as
	/// the air bar and mirrors a ground skill from index i into i + 4 when that slot is empty.
	/// </summary>
	private string[] skillsBearer = new string[12]
	{
		"launcher", "beam3", "assaultbegin", "strongattack", "launcher", "beam3", "assaultbegin", "strongattack", "diveattackbegin", "airbeam",
		"airmulticombo", string.Empty
	};
	private string[] skillsErgo = new string[12]
	{
		"launcher", "beam", "assaultbegin", "chargeup", "launcher", "beam", "assaultbegin", "chargeup", "diveattackbegin", "airbeam",
		"relauncher", string.Empty
	};
	/// <summary>
	/// Four equipped gear codes per character once Awake runs, -1 marking an empty slot; the codes
	/// index allGear directly.
	/// </summary>
	private int[] gearBearer = new int[0];
	private int[] gearErgo = new int[0];
	/// <summary>
	/// Resource names under PrefabPlayers; GetBasePrefab always loads entry 0 of each list.
	/// </summary>
	private string[] skinsBearer = new string[4] { "bearer prefab", "bearer skinned", "bearer inquisitor", "bearer xmas" };
	private string[] skinsErgo = new string[4] { "ergo prefab", "ergo trueform", "ergo brucelee", "ergo bunny" };
	private int currBearerSkin;
	private int currErgoSkin;
	[HideInInspector]
	public bool savedKeys;
	public KeyCommand[] keysInfo = new KeyCommand[0];
	public static string language = "ENG";
	public static E_DLevel dificultyLevel = E_DLevel.MEDIUM;
	private string antialiasingValue = "None";
	private int vSyncValue = 1;
	private int frameRateValue = -1;
	private int defaultFrameRate = -1;
	private float sensibility = 0.5f;
	/// <summary>
	/// Real-time deadline of the debounced PlayerPrefs save started by SaveConfigAsap; each new
	/// call pushes it one second ahead.
	/// </summary>
	private float saveConfigAt = 1f;
	public static float initialGameTime;
	public static int gameTime;
	private int gameCompleted;
	public string obtainedTitle;
	public Texture2D visibleCursor;
	public Texture2D invisibleCursor;
	private int deadMessengers;
	protected int playedTime;
	protected float lastSavedTime;
	private bool steamInitialized;
	private bool storeSteamStats;
	private Steamworks.SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;
	protected Callback<GameOverlayActivated_t> steamOverlayActivated;
	private bool isDlc;
	public Gear[] allGear;
	private int blurValue;
	private int newGamePlus;
	private bool lastWasPlus;
	private int logoState;
	public int[] assignedConsumable;
	/// <summary>
	/// Potion effects still to be handed out by GetPotion and the totals they started from; each
	/// call hands out total * deltaTime / potDuration, clamped to what remains.
	/// </summary>
	protected float remainingHpPot;
	protected float remainingKiPot;
	protected float remainingZeonPot;
	protected float totalHpPot;
	protected float totalKiPot;
	protected float totalZeonPot;
	/// <summary>
	/// Additive buffs are neutral at 0 and the multiplier buffs below are neutral at 1; ResetBuffs
	/// puts every one back to its neutral value.
	/// </summary>
	protected float critDmgBuff;
	protected float critChanceBuff;
	protected float healthRegenBuff;
	protected float kiRegenBuff;
	protected float zeonRegenBuff;
	protected float lifeStealBuff;
	private float potDuration = 9f;
	protected float FArmorBuff = 1f;
	protected float MArmorBuff = 1f;
	protected float FDamageBuff = 1f;
	protected float MDamageBuff = 1f;
	[HideInInspector]
	public int lastSlot;
	protected int[] inventory = new int[0];
	/// <summary>
	/// Wave codes cleared since the last checkpoint, and the snapshot taken by SetCheckPoint that
	/// OnDeathReset copies back after a death.
	/// </summary>
	protected string[] completedWaves = new string[0];
	protected string[] savedCompletedWaves = new string[0];
	protected bool reducedAmbientSounds;
	public int coins;
	/// <summary>
	/// 1 for normal vertical camera input and -1 for inverted; config field 7 stores -1 as "1".
	/// </summary>
	protected float invertY = 1f;
	/// <summary>
	/// Behaviour trees cached by SetIA; a tree's index is its position in this array.
	/// </summary>
	private IANode[] ias = new IANode[0];
	/// <summary>
	/// The single live instance, set in Awake or found lazily by FindPersistenData.
	/// </summary>
	public static PersistentData pData;
	private int loading;
	private int saving;

	/// <summary>
	/// Gear array of the character currently in play, as reported by the player's PlayerAttributes;
	/// it reads GetPlayerAttr without a null check, so it needs a level with a player object.
	/// </summary>
	private int[] gear
	{
		get
		{
			return (!GetPlayerAttr.isTheBearer) ? gearErgo : gearBearer;
		}
	}

	public int[] GetGear(bool fromBearer)
	{
		return (!fromBearer) ? gearErgo : gearBearer;
	}

	private static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText)
	{
		Debug.LogWarning(pchDebugText);
	}

	public bool IsDlc
	{
		get
		{
			return isDlc;
		}
	}

	/// <summary>
	/// Each buff setter below ignores the assigned value and writes the neutral value, so any
	/// assignment just resets that buff; ResetBuffs relies on this.
	/// </summary>
	public float GetFArmorBuff
	{
		get
		{
			return FArmorBuff;
		}
		set
		{
			FArmorBuff = 1f;
		}
	}

	public float GetMArmorBuff
	{
		get
		{
			return MArmorBuff;
		}
		set
		{
			MArmorBuff = 1f;
		}
	}

	public float GetFDamageBuff
	{
		get
		{
			return FDamageBuff + AlLimite;
		}
		set
		{
			FDamageBuff = 1f;
		}
	}

	private float AlLimite
	{
		get
		{
			// Adds 0.2 to both damage buffs while health is at or below 20% and the AlLimite
			// sphere of the active character is taken.
			return (!(GetPlayerAttr.Clamped01Health <= 0.2f) || pData.FindSphere((!usingBearer) ? ImproveSkill.EAlLimite : ImproveSkill.BAlLimite).nivel <= 0) ? 0f : 0.2f;
		}
	}

	public float GetMDamageBuff
	{
		get
		{
			return MDamageBuff + AlLimite;
		}
		set
		{
			MDamageBuff = 1f;
		}
	}

	public float GetCritDmgBuff
	{
		get
		{
			return critDmgBuff;
		}
		set
		{
			critDmgBuff = 0f;
		}
	}

	public float GetCritChanceBuff
	{
		get
		{
			return critChanceBuff;
		}
		set
		{
			critChanceBuff = 0f;
		}
	}

	public float GetHealthRegenBuff
	{
		get
		{
			return healthRegenBuff;
		}
		set
		{
			healthRegenBuff = 0f;
		}
	}

	public float GetKiRegenBuff
	{
		get
		{
			// Each KiRegen sphere level adds 0.2 to the regeneration buff.
			return kiRegenBuff + (float)pData.FindSphere((!usingBearer) ? ImproveSkill.EKiRegen : ImproveSkill.BKiRegen).nivel * 0.2f;
		}
		set
		{
			kiRegenBuff = 0f;
		}
	}

	/// <summary>
	/// Same sum as the GetKiRegenBuff getter, but for an explicitly chosen character instead of
	/// usingBearer: kiRegenBuff 0.5 with sphere level 2 gives 0.5 + 2 * 0.2 = 0.9.
	/// </summary>
	public float GetKiRegenBuffFrom(bool checkingBearer)
	{
		return kiRegenBuff + (float)pData.FindSphere((!checkingBearer) ? ImproveSkill.EKiRegen : ImproveSkill.BKiRegen).nivel * 0.2f;
	}

	public float GetZeonRegenBuff
	{
		get
		{
			// Each ZeonRegen sphere level adds 0.2, the same rule as for Ki.
			return zeonRegenBuff + (float)pData.FindSphere((!usingBearer) ? ImproveSkill.EZeonRegen : ImproveSkill.BZeonRegen).nivel * 0.2f;
		}
		set
		{
			zeonRegenBuff = 0f;
		}
	}

	public float GetZeonRegenBuffFrom(bool checkingBearer)
	{
		return zeonRegenBuff + (float)pData.FindSphere((!checkingBearer) ? ImproveSkill.EZeonRegen : ImproveSkill.BZeonRegen).nivel * 0.2f;
	}

	public float GetLifeStealBuff
	{
		get
		{
			return lifeStealBuff;
		}
		set
		{
			lifeStealBuff = 0f;
		}
	}

	public float InvertY
	{
		get
		{
			return invertY;
		}
		set
		{
			invertY = value;
		}
	}

	/// <summary>
	/// Returns null when there is no LevelEnemies or no player object, such as outside a level.
	/// </summary>
	protected PlayerAttributes GetPlayerAttr
	{
		get
		{
			LevelEnemies levelEnemies = LevelEnemies.GetLevelEnemies();
			if (levelEnemies != null && levelEnemies.PlayerGObj != null)
			{
				return levelEnemies.PlayerGObj.GetComponent<PlayerAttributes>();
			}
			return null;
		}
	}

	public bool IsNewGamePlus
	{
		get
		{
			return newGamePlus > 0;
		}
	}

	public bool LastSaveGamePlus
	{
		get
		{
			return lastWasPlus;
		}
	}

	public void GameFinished()
	{
		// The completed flag is persisted at once through field 11 of the config string.
		gameCompleted = 1;
		SaveGameConfig();
	}

	public bool GameCompleted
	{
		get
		{
			return gameCompleted > 0;
		}
	}

	/// <summary>
	/// Returns the cached instance, or searches the scene once and caches whatever is found, which
	/// may be null.
	/// </summary>
	public static PersistentData FindPersistenData()
	{
		if (pData != null)
		{
			return pData;
		}
		pData = UnityEngine.Object.FindObjectOfType(typeof(PersistentData)) as PersistentData;
		return pData;
	}

	public void Awake()
	{
		UnityEngine.Object[] instances = UnityEngine.Object.FindSceneObjectsOfType(typeof(PersistentData));
		Debug.Log("Hemos encontrado " + instances.Length + " persistentData");
		// A second instance in the scene is a duplicate brought in by a scene load; it destroys
		// its own GameObject and stops, so pData keeps pointing at the first one.
		if (instances.Length > 1)
		{
			UnityEngine.Object.DestroyObject(base.gameObject);
			return;
		}
		// pData must be set before GetSystemLang, which reads pData.koreanOnly.
		pData = this;
		try
		{
			if (!global::Steamworks.Packsize.Test())
			{
				Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
			}
			if (!DllCheck.Test())
			{
				Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
			}
			// When Steam asks for the game to be relaunched through its client, this process quits
			// and the relaunched one continues.
			if (SteamAPI.RestartAppIfNecessary((AppId_t)0u))
			{
				Application.Quit();
				return;
			}
			steamInitialized = SteamAPI.Init();
			if (steamInitialized)
			{
				// Runs before LoadGameConfig, so a newer cloud save is already copied into
				// PlayerPrefs when the settings and slot flags are read.
				SteamLoad();
				SteamUserStats.RequestCurrentStats();
			}
			else
			{
				Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);
			}
		}
		catch (Exception message)
		{
			// A Steam setup exception is only logged and startup goes on; steamInitialized keeps
			// whatever value it had, so it stays true if Init succeeded before the failure.
			Debug.Log(message);
		}
		// Picks a language from the OS; LoadGameConfig replaces it with the language stored in
		// config field 10 when present.
		GetSystemLang();
		// Captured before the config changes targetFrameRate.
		defaultFrameRate = Application.targetFrameRate;
		// On consoles the cursor is hidden, swapped for the invisible texture and locked.
		if (console > 0)
		{
			InvertY = 1f;
			Cursor.SetCursor(invisibleCursor, Vector2.zero, CursorMode.ForceSoftware);
			Cursor.visible = false;
			Cursor.lockState = CursorLockMode.Locked;
		}
		LoadGameConfig();
		UnityEngine.Object.DontDestroyOnLoad(this);
		// With no slot loaded, the base skills of both characters are unlocked right away.
		if (Slot == -1)
		{
			PresetSkills();
		}
		// Gear, inventory and consumable slots start empty, -1 marking an empty slot; LoadGame
		// replaces them with the slot's data.
		gearBearer = new int[4];
		gearErgo = new int[4];
		inventory = new int[0];
		for (int i = 0; i < gearBearer.Length; i++)
		{
			gearBearer[i] = -1;
			gearErgo[i] = -1;
		}
		assignedConsumable = new int[3];
		for (int j = 0; j < assignedConsumable.Length; j++)
		{
			assignedConsumable[j] = -1;
		}
		if (ias == null)
		{
			ias = new IANode[0];
		}
		UIIntergate intergate = UIIntergate.GetIntergate();
		if (intergate != null)
		{
			intergate.ReloadLanguage(language);
		}
	}

	private void OnEnable()
	{
		// OnEnable runs after Awake on this object, so steamInitialized already reflects Init when
		// the overlay callback is registered.
		if (steamInitialized)
		{
			steamOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnSteamOverlayActivated);
		}
	}

	private void OnSteamOverlayActivated(GameOverlayActivated_t pCallback)
	{
		// m_bActive is nonzero when the overlay opens; the pause menu is opened only then and only
		// if pausing is allowed, and closing the overlay does nothing here.
		if (pCallback.m_bActive != 0)
		{
			LevelEnemies levelEnemies = LevelEnemies.GetLevelEnemies();
			if (levelEnemies != null && levelEnemies.PauseAvailable)
			{
				levelEnemies.OpenMenu();
			}
		}
	}

	private void OnDisable()
	{
		// Only the registered instance shuts the Steam API down, so destroying a duplicate does
		// not cut off the live one.
		if (!(pData != this))
		{
			SteamQuit();
		}
	}

	public void SteamQuit()
	{
		if (!steamInitialized)
		{
			return;
		}
		try
		{
			SteamAPI.Shutdown();
		}
		catch (Exception message)
		{
			Debug.LogError(message);
		}
	}

	public void StoreSteamStats()
	{
		// Only sets a flag; Update performs the store so a failed attempt can be retried.
		storeSteamStats = true;
	}

	public bool SteamInitialized()
	{
		return steamInitialized;
	}

	private void Update()
	{
		if (!steamInitialized)
		{
			return;
		}
		// Steam callbacks, the overlay one included, are dispatched only from this call.
		SteamAPI.RunCallbacks();
		if (storeSteamStats)
		{
			// The flag stays set while StoreStats returns false, so a failed store is retried
			// every frame.
			storeSteamStats = !SteamUserStats.StoreStats();
		}
	}

	private void GetSystemLang()
	{
		// Korean wins whenever koreanOnly is set; otherwise each supported system language maps to
		// a three-letter code and any other language falls back to ENG.
		if (pData.koreanOnly || Application.systemLanguage == SystemLanguage.Korean)
		{
			language = "KOR";
		}
		else if (Application.systemLanguage == SystemLanguage.Spanish)
		{
			language = "ESP";
		}
		else if (Application.systemLanguage == SystemLanguage.French)
		{
			language = "FRE";
		}
		else if (Application.systemLanguage == SystemLanguage.Japanese)
		{
			language = "JAP";
		}
		else if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
		{
			language = "CHI";
		}
		else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
		{
			language = "TCH";
		}
		else
		{
			language = "ENG";
		}
	}

	private void DefaultConfig()
	{
		LevelEnemies.bearerPrefab = null;
		LevelEnemies.ergoPrefab = null;
		currBearerSkin = 0;
		currErgoSkin = 0;
		GetSystemLang();
		GameConfig.DeleteInstance();
		SetAntialiasing(DefaultAntialiasing);
		SetVSync(1);
		SetFrameRate(defaultFrameRate);
		InvertY = ((console <= 0) ? (-1) : 1);
		gameCompleted = 0;
		Switchs.ResetAchievements();
	}

	/// <summary>
	/// The setter only moves the value up: with logoState 2, assigning 1 leaves 2 and assigning 3
	/// stores 3.
	/// </summary>
	public int LogoState
	{
		get
		{
			return logoState;
		}
		set
		{
			logoState = Mathf.Max(logoState, value);
		}
	}

	/// <summary>
	/// Consoles default to High; elsewhere the default is None.
	/// </summary>
	private string DefaultAntialiasing
	{
		get
		{
			if (console > 0)
			{
				return "High";
			}
			return "None";
		}
	}

	public void SaveGameConfig()
	{
		// Seventeen ';'-separated fields in a fixed order: 0 antialiasing, 1 vsync, 2 frame rate,
		// 3-6 enemy damages, player damages, auto-rotate and minimap, 7 inverted Y as "1", 8
		// lifebars, 9 smooth camera, 10 language, 11 completed, 12-13 skin indexes, 14 logo state,
		// 15 achievements, 16 motion blur; LoadGameConfig and LoadGame read the fields by these
		// positions.
		PlayerPrefs.SetString("config", antialiasingValue + ";" + vSyncValue + ";" + frameRateValue + ";" + ((!GameConfig.Instance.showEnemyDamages) ? "0" : "1") + ";" + ((!GameConfig.Instance.showPlayerDamages) ? "0" : "1") + ";" + ((!GameConfig.Instance.autoRotateCam) ? "0" : "1") + ";" + ((!GameConfig.Instance.showMinimap) ? "0" : "1") + ";" + ((!(InvertY == -1f)) ? "0" : "1") + ";" + ((!GameConfig.Instance.showEnemyLifebars) ? "0" : "1") + ";" + ((!GameConfig.Instance.smoothCamMov) ? "0" : "1") + ";" + language + ";" + ((!GameCompleted) ? "0" : "1") + ";" + GetBearerIndexSkin + ";" + GetErgoIndexSkin + ";" + logoState + ";" + Switchs.AchievementsForSave() + ";" + blurValue);
		// The cloud copy holds the config too and overwrites the local one at the next start.
		SteamSave();
	}

	private void LoadGameConfig()
	{
		// lastWasPlus comes from the difficulty stored for the last used slot; 0 means nothing has
		// been saved yet.
		lastSlot = PlayerPrefs.GetInt("lastSlot", 0);
		if (lastSlot > 0)
		{
			lastWasPlus = PlayerPrefs.GetInt("dificultyLevel" + lastSlot, 0) >= (int)E_DLevel.NEWGAMEPLUS;
		}
		// A slot counts as saved when its dateString key is non-empty.
		for (int i = 1; i <= 5; i++)
		{
			if (!string.IsNullOrEmpty(PlayerPrefs.GetString("dateString" + i, null)))
			{
				anySave[i - 1] = true;
			}
		}
		// The running version is written back when the stored one differs.
		if (PlayerPrefs.GetFloat("version", currentVersion) != currentVersion)
		{
			PlayerPrefs.SetFloat("version", currentVersion);
			PlayerPrefs.Save();
		}
		// The default string, used when no config exists yet, has fifteen fields, so it has no
		// achievements or motion blur entry and the guards below skip those.
		string config = PlayerPrefs.GetString("config", DefaultAntialiasing + ";" + ((console <= 0) ? "0" : "1") + ";" + Application.targetFrameRate + ";" + ((!GameConfig.Instance.showEnemyDamages) ? "0" : "1") + ";" + ((!GameConfig.Instance.showPlayerDamages) ? "0" : "1") + ";" + ((!GameConfig.Instance.autoRotateCam) ? "0" : "1") + ";" + ((!GameConfig.Instance.showMinimap) ? "0" : "1") + ";" + ((console <= 0) ? "0" : "1") + ";" + ((!GameConfig.Instance.showEnemyLifebars) ? "0" : "1") + ";" + ((!GameConfig.Instance.smoothCamMov) ? "0" : "1") + ";" + language + ";0;0;0;0");
		string[] values = config.Split(';');
		// Each field is applied only if present, so a shorter string still loads field by field;
		// int.Parse throws on a non-numeric numeric field.
		if (values.Length > 0)
		{
			SetAntialiasing(values[0]);
		}
		if (values.Length > 1)
		{
			SetVSync(int.Parse(values[1]));
		}
		if (values.Length > 2)
		{
			SetFrameRate(int.Parse(values[2]));
		}
		if (values.Length > 3)
		{
			GameConfig.Instance.showEnemyDamages = values[3] == "1";
		}
		if (values.Length > 4)
		{
			GameConfig.Instance.showPlayerDamages = values[4] == "1";
		}
		if (values.Length > 5)
		{
			GameConfig.Instance.autoRotateCam = values[5] == "1";
		}
		if (values.Length > 6)
		{
			GameConfig.Instance.showMinimap = values[6] == "1";
		}
		if (values.Length > 7)
		{
			// A stored "1" becomes -1, inverted.
			InvertY = ((!(values[7] == "1")) ? 1f : (-1f));
		}
		if (values.Length > 8)
		{
			GameConfig.Instance.showEnemyLifebars = values[8] == "1";
		}
		if (values.Length > 9)
		{
			GameConfig.Instance.smoothCamMov = values[9] == "1";
		}
		if (values.Length > 10)
		{
			language = values[10];
		}
		if (values.Length > 11)
		{
			// Mathf.Max keeps an already set completed flag from being cleared by a config holding
			// 0.
			gameCompleted = Mathf.Max(gameCompleted, int.Parse(values[11]));
		}
		// Skin indexes are applied only when the UI integration object exists.
		if (values.Length > 12 && UIIntergate.GetIntergate() != null)
		{
			UIIntergate.GetIntergate().SetSkin(true, int.Parse(values[12]));
		}
		if (values.Length > 13 && UIIntergate.GetIntergate() != null)
		{
			UIIntergate.GetIntergate().SetSkin(false, int.Parse(values[13]));
		}
		if (values.Length > 14)
		{
			logoState = int.Parse(values[14]);
		}
		if (values.Length > 15)
		{
			Switchs.SetAchievements(values[15]);
		}
		if (values.Length > 16)
		{
			SetMotionBlur(int.Parse(values[16]));
		}
		SetAntialiasing(antialiasingValue);
		// Key bindings, sensitivity and audio volumes come from their own PlayerPrefs keys rather
		// than the config string.
		LoadKeySettings();
		SetVSync(vSyncValue);
		sensibility = PlayerPrefs.GetFloat("sensibility", 0.5f);
		GameConfig.Instance.SfxVolume = PlayerPrefs.GetFloat("sfx", 0.5f);
		GameConfig.Instance.SetMusic(PlayerPrefs.GetFloat("music", 0.5f));
		GameConfig.Instance.VoiceVolume = PlayerPrefs.GetFloat("voices", 0.5f);
	}

	public bool AnySave()
	{
		foreach (bool saved in anySave)
		{
			if (saved)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// slot is 1-based; values outside 1-5 throw.
	/// </summary>
	public bool SlotSaved(int slot)
	{
		return anySave[slot - 1];
	}

	public bool Cheats
	{
		get
		{
			// Playing with no slot loaded counts as cheats being on.
			return currentSlot == -1 || cheatsActive;
		}
	}

	public void SetCheckPoint(string levelName, string spawnPoint, bool resetCompletedWaves, bool fullyRecovered, bool saveGame)
	{
		// Waves are forgotten only when entering another level or when asked; the copy into
		// savedCompletedWaves is the state OnDeathReset restores after a death.
		if (currLevel != levelName || resetCompletedWaves)
		{
			completedWaves = new string[0];
		}
		savedCompletedWaves = new string[completedWaves.Length];
		for (int i = 0; i < completedWaves.Length; i++)
		{
			savedCompletedWaves[i] = completedWaves[i];
		}
		if (saveGame)
		{
			// Health, Ki and Zeon are captured before currLevel changes; with fullyRecovered the
			// maxima are stored instead of the current values.
			SavePlayerAttributes(GetPlayerAttr, fullyRecovered);
		}
		currLevel = levelName;
		entryPoint = spawnPoint;
		// SaveGame runs after currLevel and entryPoint are updated, so the slot's currentPlace
		// points at this checkpoint.
		if (saveGame)
		{
			SaveGame();
		}
	}

	public void ResetSwitchs()
	{
		// Achievements survive the reset: they are read from the old switches and written into the
		// new ones before the switches numbered 400 to 403 are activated.
		string achievements = ((Switchs != null) ? Switchs.AchievementsForSave() : string.Empty);
		Switchs = new PersistentSwitchs();
		Switchs.SetAchievements(achievements);
		for (int i = 400; i <= 403; i++)
		{
			Switchs.Active((E_PSwitchs)i);
		}
	}

	public void ReloadSwitchs()
	{
		// Does nothing without a loaded slot; otherwise reloads the switches saved for it.
		if (currentSlot != -1)
		{
			Switchs.LoadData(PlayerPrefs.GetString("switchs" + Slot));
		}
	}

	public void OnDeathReset(bool reloadSlot)
	{
		// Reloads the slot from PlayerPrefs, reloadSlot deciding whether the saved level and entry
		// point replace the current ones, then restores the checkpoint's cleared waves and drops
		// every buff and potion effect.
		if (Slot != -1)
		{
			LoadGame(Slot, reloadSlot);
		}
		// LoadGame leaves completedWaves alone, so the checkpoint snapshot is copied back here.
		completedWaves = new string[savedCompletedWaves.Length];
		for (int i = 0; i < savedCompletedWaves.Length; i++)
		{
			completedWaves[i] = savedCompletedWaves[i];
		}
		ResetBuffs();
	}

	public bool StartsCleared(string waveCode)
	{
		foreach (string wave in completedWaves)
		{
			if (wave == waveCode)
			{
				return true;
			}
		}
		return false;
	}

	public void ClearedWave(string waveCode)
	{
		// Appends without a duplicate check; StartsCleared only asks whether a code appears at
		// all.
		Array.Resize(ref completedWaves, completedWaves.Length + 1);
		completedWaves[completedWaves.Length - 1] = waveCode;
	}

	private void DebugWaves()
	{
		foreach (string wave in completedWaves)
		{
			Debug.Log("Completed Wave: " + wave);
		}
		foreach (string wave in savedCompletedWaves)
		{
			Debug.Log("Saved CompletedWave: " + wave);
		}
	}

	public bool Exp(float exp)
	{
		// Experience is granted only once the ENTER_THE_ARCANE switch is set, in New Game Plus, or
		// with no slot loaded; otherwise Exp returns false and totalExp is unchanged.
		return Exp(exp, pData.Switchs.IsActive(E_PSwitchs.ENTER_THE_ARCANE) || IsNewGamePlus || pData.Slot == -1);
	}

	public bool Exp(float exp, bool canGainExp)
	{
		// Returns true when at least one level was gained. Each gained level gives two sphere
		// points to each character: going from level 1 to 3 adds 4 to spherePoints and 4 to
		// spherePointsErgo.
		if (!canGainExp)
		{
			return false;
		}
		totalExp += exp;
		int newLevel = checkLvl();
		if (newLevel > playerLvl)
		{
			spherePoints += (newLevel - playerLvl) * 2;
			spherePointsErgo += (newLevel - playerLvl) * 2;
			playerLvl = newLevel;
			// Raises the max-level achievement's progress to the new level, capped at maxLevel.
			if (Switchs.AchievementEarned(Achievements.MAX_LEVEL, SwitchValue.LesserOrEqual, newLevel, maxLevel))
			{
				Switchs.SetAchievement(Achievements.MAX_LEVEL, SwitchTriggerType.IncreaseUpTo, newLevel, maxLevel);
			}
			return true;
		}
		return false;
	}

	public int GetPlayerLevel()
	{
		return playerLvl;
	}

	private int checkLvl()
	{
		return checkLvl(totalExp);
	}

	public bool MaxLevelReached()
	{
		// checkLvl never goes above maxLevel, so an equality test is enough.
		return GetPlayerLevel() == maxLevel;
	}

	public int checkLvl(float currExp)
	{
		// Adds each level's requirement until the running total exceeds currExp: 2300 passes 1000
		// (level 2) and 2250 (level 3) but not 3750, giving level 3. The loop stops at maxLevel
		// however much experience is left.
		int level = 1;
		float nextLevelExp = ThisLevelExpReq(level);
		while (currExp >= nextLevelExp)
		{
			if (level == maxLevel)
			{
				break;
			}
			level++;
			nextLevelExp += ThisLevelExpReq(level);
		}
		return level;
	}

	public float ThisLevelExpReq(int level)
	{
		// Experience needed to go from level to level + 1: 1000 at level 1, 1250 at level 2, 250
		// more per further level.
		int baseExp = 1000;
		int expPerLevel = 250;
		return baseExp + expPerLevel * (level - 1);
	}

	public float TotalLevelExpReq(int level)
	{
		// Total experience at which level is reached: TotalLevelExpReq(3) = 1000 + 1250 = 2250,
		// and level 1 needs 0.
		float total = 0f;
		for (int i = 1; i < level; i++)
		{
			total += ThisLevelExpReq(i);
		}
		return total;
	}

	public int getCurrentGear(int slot)
	{
		// Slots past the end return -1, the empty-slot value.
		if (gear != null && slot < gear.Length)
		{
			return gear[slot];
		}
		return -1;
	}

	public Gear getGear(int id)
	{
		// Searches by the id field and returns null when no gear has it; the damage and armor
		// methods instead index allGear with the code directly.
		foreach (Gear gear in allGear)
		{
			if (gear.id == id)
			{
				return gear;
			}
		}
		return null;
	}

	public float getGearsMult(MultType type, bool isTheBearer)
	{
		return getMult(type, GetGear(isTheBearer));
	}

	public float getMult(MultType type, int[] gearsUsed)
	{
		// Adds each equipped gear's bonus above 1 to a base of 1: gears at 1.1 and 1.2 give 1.3,
		// and empty slots add nothing.
		float mult = 1f;
		for (int i = 0; i < gearsUsed.Length; i++)
		{
			if (gearsUsed[i] != -1)
			{
				mult += allGear[gearsUsed[i]].getMult(type) - 1f;
			}
		}
		return mult;
	}

	public float GetHealth(bool isTheBearer)
	{
		// Max health is 20000 plus 500 per health link of that character, so two links give 21000.
		return 20000 + 500 * ((!isTheBearer) ? ergoExtraHealth : bearerExtraHealth);
	}

	public float GetCurrHealth(bool isTheBearer)
	{
		return (!isTheBearer) ? ergoHealth : bearerHealth;
	}

	public float GetKi(bool isTheBearer)
	{
		// The argument is not read: extraKi is shared, and each Ki link adds 1000 to the 10000
		// base. GetZeon works the same way with extraZeon.
		return 10000 + 1000 * extraKi;
	}

	public float GetCurrKi()
	{
		return currKi;
	}

	public float GetZeon(bool isTheBearer)
	{
		return 10000 + 1000 * extraZeon;
	}

	public float GetCurrZeon()
	{
		return currZeon;
	}

	public void setSkill(string newSkill, int slot, bool isBearer)
	{
		// slot indexes the twelve-entry bar layout described at skillsBearer; an index past the
		// end throws.
		if (isBearer)
		{
			skillsBearer[slot] = newSkill;
		}
		else
		{
			skillsErgo[slot] = newSkill;
		}
	}

	public string getSkill(int slot, bool isBearer)
	{
		if (isBearer)
		{
			return skillsBearer[slot];
		}
		return skillsErgo[slot];
	}

	public bool usingGear(int gearID)
	{
		// Checks only the gear of the character in play.
		for (int i = 0; i < gear.Length; i++)
		{
			if (gear[i] == gearID)
			{
				return true;
			}
		}
		return false;
	}

	public void setGear(int newGear, int slot)
	{
		// Equips on the character in play; the three-argument overload picks the character
		// explicitly.
		setGear(newGear, slot, GetPlayerAttr.isTheBearer);
	}

	public void setGear(int newGear, int slot, bool isBearer)
	{
		if (isBearer)
		{
			gearBearer[slot] = newGear;
		}
		else
		{
			gearErgo[slot] = newGear;
		}
	}

	public bool AddToInventory(int itemCode)
	{
		// Repeats are tracked through Gear.amount rather than extra array entries: getting code 5
		// twice leaves one entry with amount 2. When CanHaveMore refuses, the pickup becomes coins
		// worth the gear's coste and false is returned.
		foreach (int ownedItem in inventory)
		{
			if (ownedItem == itemCode)
			{
				Gear gear = allGear[ownedItem];
				if (gear.CanHaveMore())
				{
					gear.amount++;
					LevelEnemies.GetLevelEnemies().LastItem = itemCode;
					return true;
				}
				TextManager textManager = TextManager.FindTextManager();
				if (textManager != null)
				{
					textManager.PickUpSouls();
				}
				coins += gear.coste;
				return false;
			}
		}
		Array.Resize(ref inventory, inventory.Length + 1);
		inventory[inventory.Length - 1] = itemCode;
		allGear[itemCode].amount++;
		LevelEnemies.GetLevelEnemies().LastItem = itemCode;
		return true;
	}

	public Vector3 GetPotion(float deltaTime)
	{
		// Spreads each potion over potDuration: a 900 HP potion over 9 seconds hands out 50 per
		// call at deltaTime 0.5, and the last call hands out only what remains.
		float hp = Mathf.Min(remainingHpPot, totalHpPot * (deltaTime / potDuration));
		remainingHpPot -= hp;
		float ki = Mathf.Min(remainingKiPot, totalKiPot * (deltaTime / potDuration));
		remainingKiPot -= ki;
		float zeon = Mathf.Min(remainingZeonPot, totalZeonPot * (deltaTime / potDuration));
		remainingZeonPot -= zeon;
		// Clamping the last share to what remains brings each remainder to exactly 0, so the icon
		// is hidden once all three are spent.
		if (remainingHpPot == 0f && remainingKiPot == 0f && remainingZeonPot == 0f)
		{
			BarManager.FindBarManager().ShowIcon(BarManager.IconTypes.Potion, false, false);
		}
		return new Vector3(hp, ki, zeon);
	}

	private float GetAlchemistMult
	{
		get
		{
			// Always reads the Bearer alchemist sphere, whatever character is in play: level 2
			// gives 1 + 2 * 0.5 = 2.
			return 1f + (float)FindSphere(ImproveSkill.BAlchemist).nivel * 0.5f;
		}
	}

	public bool HealEffect(float duration, float healAmount)
	{
		// A new heal replaces the running one only if it is larger than what remains, restarting
		// it with the new total and duration. potDuration is shared, so the Ki and Zeon shares are
		// also spread over this duration.
		if (healAmount > remainingHpPot)
		{
			BarManager barManager = BarManager.FindBarManager();
			barManager.ShowIcon(BarManager.IconTypes.Potion, false, true);
			barManager.SetIconTimer(BarManager.IconTypes.Potion, duration);
			remainingHpPot = (totalHpPot = healAmount);
			potDuration = duration;
			return true;
		}
		return false;
	}

	public void UseConsumable(Gear consumable)
	{
		if (consumable != null && consumable.id != -1 && consumable.amount > 0)
		{
			float alchemistMult = GetAlchemistMult;
			LevelEnemies levelEnemies = LevelEnemies.GetLevelEnemies();
			if (levelEnemies != null)
			{
				levelEnemies.PlayItemUsedSound();
			}
			// Duration and amounts are both scaled: with multiplier 2 a 300 HP potion heals 600
			// over 18 seconds.
			HealEffect(9f * alchemistMult, consumable.onConsumeHP * alchemistMult);
			// Ki and Zeon follow the same larger-replaces rule but keep the duration set by
			// HealEffect.
			if (consumable.onConsumeKi * alchemistMult > remainingKiPot)
			{
				remainingKiPot = (totalKiPot = consumable.onConsumeKi * alchemistMult);
			}
			if (consumable.onConsumeZeon * alchemistMult > remainingZeonPot)
			{
				remainingZeonPot = (totalZeonPot = consumable.onConsumeZeon * alchemistMult);
			}
			if (consumable.onConsumeExp > 0f)
			{
				if (Exp(consumable.onConsumeExp))
				{
					levelEnemies.LevelUp();
				}
				levelEnemies.ShowExp(consumable.onConsumeExp);
			}
			if (consumable.onConsumeSouls > 0)
			{
				TextManager.FindTextManager().PickUpSouls();
				coins += consumable.onConsumeSouls;
			}
			foreach (Buffs buff in consumable.buffs)
			{
				UseBuff(buff, alchemistMult);
			}
			if (consumable.resetSkills)
			{
				// Refunds level * 2 points to each character (10 each at level 5), clears every
				// skill bar, resets sphere levels and link bonuses, then reloads both characters'
				// skill bars.
				spherePoints = (spherePointsErgo = GetPlayerLevel() * 2);
				UnassignAllSkills();
				ResetSphereTable();
				levelEnemies.GetBearer().GetComponent<PlayerAnimationController>().LoadSkills();
				levelEnemies.GetErgo().GetComponent<PlayerAnimationController>().LoadSkills();
			}
			if (consumable.consumeSpecial == 0)
			{
				// A consumeSpecial of 0 triggers the search orb in the scene, or a tutorial text
				// when none exists.
				SearchOrb searchOrb = UnityEngine.Object.FindObjectOfType<SearchOrb>();
				if (searchOrb != null)
				{
					searchOrb.Search();
				}
				else
				{
					TextManager.FindTextManager().ShowTutorialText("searchorb0", 6f);
				}
			}
			if (consumable.destroyedOnConsume)
			{
				// Consumables flagged this way lose one unit, and their entry leaves the inventory
				// when the amount reaches 0.
				DecreaseFromInventory(consumable.id);
			}
		}
	}

	/// <summary>
	/// Decrements the first matching entry. Only when its amount reaches 0 does matchState drop to
	/// -1, and from then on each later entry is shifted left and the array shrinks by one.
	/// </summary>
	public void DecreaseFromInventory(int itemCode)
	{
		Gear item = getGear(itemCode);
		int matchState = 1;
		for (int i = 0; i < inventory.Length; i++)
		{
			Gear entry = allGear[inventory[i]];
			if (matchState == 1 && entry.CompareTo(item))
			{
				entry.amount--;
				matchState--;
				if (entry.amount <= 0)
				{
					matchState--;
				}
			}
			// Example: inventory [3, 7, 9], removing 7 with amount 1: at i = 1 the amount hits 0,
			// matchState becomes -1 and 9 moves to index 1; at i = 2 the array shrinks to [3, 9].
			if (matchState < 0)
			{
				if (i + 1 < inventory.Length)
				{
					inventory[i] = inventory[i + 1];
				}
				else
				{
					Array.Resize(ref inventory, inventory.Length - 1);
				}
			}
		}
	}

	public int[] CheckInventory()
	{
		// Callers get the live array, not a copy.
		return inventory;
	}

	public float PDamage(bool isTheBearer)
	{
		return PDamage(isTheBearer, GetGear(isTheBearer));
	}

	public float PDamage(bool isTheBearer, int[] gearUsed)
	{
		// Gear multiplier, plus 0.05 per damage link and mastery level, plus the damage buff minus
		// 1: gear 1.2 with 2 links and mastery 1 gives 1.2 + 0.15 + 1 - 1 = 1.35, and a 1.3 buff
		// raises it to 1.65. MDamage follows the same formula for magic.
		return CalculatePDamage(gearUsed) + (float)((!isTheBearer) ? (ergoExtraPhDmg + FindSphere(ImproveSkill.EPhysMastery).nivel) : (bearerExtraPhDmg + FindSphere(ImproveSkill.BPhysMastery).nivel)) * 0.05f + GetFDamageBuff - 1f;
	}

	public float CalculatePDamage(int[] gearsUsed)
	{
		float mult = 1f;
		for (int i = 0; i < gearsUsed.Length; i++)
		{
			if (gearsUsed[i] != -1)
			{
				mult += allGear[gearsUsed[i]].getMult(MultType.PhysicalDamage) - 1f;
			}
		}
		return mult;
	}

	public float MDamage(bool isTheBearer)
	{
		return MDamage(isTheBearer, GetGear(isTheBearer));
	}

	public float MDamage(bool isTheBearer, int[] gearUsed)
	{
		return CalculateMDamage(gearUsed) + (float)((!isTheBearer) ? (ergoExtraMagDmg + FindSphere(ImproveSkill.EMagMastery).nivel) : (bearerExtraMagDmg + FindSphere(ImproveSkill.BMagMastery).nivel)) * 0.05f + GetMDamageBuff - 1f;
	}

	public float CalculateMDamage(int[] gearsUsed)
	{
		float mult = 1f;
		for (int i = 0; i < gearsUsed.Length; i++)
		{
			if (gearsUsed[i] != -1)
			{
				mult += allGear[gearsUsed[i]].getMult(MultType.MagicalDamage) - 1f;
			}
		}
		return mult;
	}

	public float CriticalChance(bool isTheBearer)
	{
		return CriticalChance(isTheBearer, GetGear(isTheBearer));
	}

	public float CriticalDamage(bool isTheBearer)
	{
		return CriticalDamage(isTheBearer, GetGear(isTheBearer));
	}

	public float CriticalChance(bool isTheBearer, int[] gearUsed)
	{
		// Each critical link adds 0.01 to chance and 0.1 to damage: gear chance 1.05 with 3 links
		// gives 0.05 + 0.03 = 0.08 plus any buff.
		return getMult(MultType.Critical, gearUsed) - 1f + GetCritChanceBuff + (float)((!isTheBearer) ? ergoCrit : bearerCrit) * 0.01f;
	}

	public float CriticalDamage(bool isTheBearer, int[] gearUsed)
	{
		return getMult(MultType.CriticalDamage, gearUsed) - 1f + GetCritDmgBuff + (float)((!isTheBearer) ? ergoCrit : bearerCrit) * 0.1f;
	}

	public float FArmor(bool isTheBearer)
	{
		// Returns only the additive armor from gear, starting at 0: gear at 1.1 and 1.25 gives
		// 0.35. FArmorBuff is not part of this sum; MArmor does the same for magic armor.
		float armor = 0f;
		int[] gearUsed = GetGear(isTheBearer);
		for (int i = 0; i < gearUsed.Length; i++)
		{
			if (gearUsed[i] != -1)
			{
				armor += allGear[gearUsed[i]].getMult(MultType.PhysicalArmor) - 1f;
			}
		}
		return armor;
	}

	public float MArmor(bool isTheBearer)
	{
		float armor = 0f;
		int[] gearUsed = GetGear(isTheBearer);
		for (int i = 0; i < gearUsed.Length; i++)
		{
			if (gearUsed[i] != -1)
			{
				armor += allGear[gearUsed[i]].getMult(MultType.MagicalArmor) - 1f;
			}
		}
		return armor;
	}

	public void UseBuff(Buffs buff, float alchemistMult)
	{
		// Only the duration is scaled by the alchemist multiplier; multValue passes through
		// unchanged. Buff types not listed are ignored.
		switch (buff.buffType)
		{
		case BuffType.PhysicalArmor:
			PhysicalArmorBuff(buff.multValue, buff.duration * alchemistMult, buff.isPlus);
			break;
		case BuffType.MagicalArmor:
			MagicalArmorBuff(buff.multValue, buff.duration * alchemistMult, buff.isPlus);
			break;
		case BuffType.PhysicalDamage:
			PhysicalDamageBuff(buff.multValue, buff.duration * alchemistMult, buff.isPlus);
			break;
		case BuffType.MagicalDamage:
			MagicalDamageBuff(buff.multValue, buff.duration * alchemistMult, buff.isPlus);
			break;
		case BuffType.CriticalChance:
			CriticalChanceBuff(buff.multValue, buff.duration * alchemistMult, buff.isPlus);
			break;
		case BuffType.CriticalDamage:
			CriticalDamageBuff(buff.multValue, buff.duration * alchemistMult, buff.isPlus);
			break;
		case BuffType.HealthRegeneration:
			HealthRegenerationBuff(buff.multValue, buff.duration * alchemistMult, buff.isPlus);
			break;
		case BuffType.KiRegeneration:
			KiRegenerationBuff(buff.multValue, buff.duration * alchemistMult, buff.isPlus);
			break;
		case BuffType.ZeonRegeneration:
			ZeonRegenerationBuff(buff.multValue, buff.duration * alchemistMult, buff.isPlus);
			break;
		case BuffType.LifeSteal:
			LifeStealBuff(buff.multValue, buff.duration * alchemistMult, buff.isPlus);
			break;
		}
	}

	public void PhysicalArmorBuff(float multValue, float duration, bool showPlusIcon)
	{
		// Every buff method follows this pattern: the icon timer is reset only when the new buff
		// would end after the one shown, and the stored value is the larger of old and new, so a
		// weaker buff taken during a stronger one neither shortens nor weakens it.
		BarManager barManager = BarManager.FindBarManager();
		if (Time.time + duration > barManager.GetIconTimer(BarManager.IconTypes.PDef))
		{
			barManager.SetIconTimer(BarManager.IconTypes.PDef, duration);
		}
		barManager.ShowIcon(BarManager.IconTypes.PDef, showPlusIcon, true);
		FArmorBuff = Mathf.Max(multValue, FArmorBuff);
	}

	public void MagicalArmorBuff(float multValue, float duration, bool showPlusIcon)
	{
		BarManager barManager = BarManager.FindBarManager();
		if (Time.time + duration > barManager.GetIconTimer(BarManager.IconTypes.MDef))
		{
			barManager.SetIconTimer(BarManager.IconTypes.MDef, duration);
		}
		barManager.ShowIcon(BarManager.IconTypes.MDef, showPlusIcon, true);
		MArmorBuff = Mathf.Max(multValue, MArmorBuff);
	}

	public void PhysicalDamageBuff(float multValue, float duration, bool showPlusIcon)
	{
		BarManager barManager = BarManager.FindBarManager();
		if (Time.time + duration > barManager.GetIconTimer(BarManager.IconTypes.PDmg))
		{
			barManager.SetIconTimer(BarManager.IconTypes.PDmg, duration);
		}
		barManager.ShowIcon(BarManager.IconTypes.PDmg, showPlusIcon, true);
		FDamageBuff = Mathf.Max(multValue, FDamageBuff);
	}

	public void MagicalDamageBuff(float multValue, float duration, bool showPlusIcon)
	{
		BarManager barManager = BarManager.FindBarManager();
		if (Time.time + duration > barManager.GetIconTimer(BarManager.IconTypes.MDmg))
		{
			barManager.SetIconTimer(BarManager.IconTypes.MDmg, duration);
		}
		barManager.ShowIcon(BarManager.IconTypes.MDmg, showPlusIcon, true);
		MDamageBuff = Mathf.Max(multValue, MDamageBuff);
	}

	public void CriticalDamageBuff(float multValue, float duration, bool showPlusIcon)
	{
		BarManager barManager = BarManager.FindBarManager();
		if (Time.time + duration > barManager.GetIconTimer(BarManager.IconTypes.CritDmg))
		{
			barManager.SetIconTimer(BarManager.IconTypes.CritDmg, duration);
		}
		barManager.ShowIcon(BarManager.IconTypes.CritDmg, showPlusIcon, true);
		critDmgBuff = Mathf.Max(multValue, critDmgBuff);
	}

	public void CriticalChanceBuff(float multValue, float duration, bool showPlusIcon)
	{
		BarManager barManager = BarManager.FindBarManager();
		if (Time.time + duration > barManager.GetIconTimer(BarManager.IconTypes.CritChance))
		{
			barManager.SetIconTimer(BarManager.IconTypes.CritChance, duration);
		}
		barManager.ShowIcon(BarManager.IconTypes.CritChance, showPlusIcon, true);
		critChanceBuff = Mathf.Max(multValue, critChanceBuff);
	}

	public void HealthRegenerationBuff(float multValue, float duration, bool showPlusIcon)
	{
		BarManager barManager = BarManager.FindBarManager();
		if (Time.time + duration > barManager.GetIconTimer(BarManager.IconTypes.LifeRegen))
		{
			barManager.SetIconTimer(BarManager.IconTypes.LifeRegen, duration);
		}
		barManager.ShowIcon(BarManager.IconTypes.LifeRegen, showPlusIcon, true);
		healthRegenBuff = Mathf.Max(healthRegenBuff, multValue);
	}

	public void KiRegenerationBuff(float multValue, float duration, bool showPlusIcon)
	{
		BarManager barManager = BarManager.FindBarManager();
		if (Time.time + duration > barManager.GetIconTimer(BarManager.IconTypes.KiRegen))
		{
			barManager.SetIconTimer(BarManager.IconTypes.KiRegen, duration);
		}
		barManager.ShowIcon(BarManager.IconTypes.KiRegen, showPlusIcon, true);
		kiRegenBuff = Mathf.Max(kiRegenBuff, multValue);
	}

	public void ZeonRegenerationBuff(float multValue, float duration, bool showPlusIcon)
	{
		BarManager barManager = BarManager.FindBarManager();
		if (Time.time + duration > barManager.GetIconTimer(BarManager.IconTypes.ZeonRegen))
		{
			barManager.SetIconTimer(BarManager.IconTypes.ZeonRegen, duration);
		}
		barManager.ShowIcon(BarManager.IconTypes.ZeonRegen, showPlusIcon, true);
		zeonRegenBuff = Mathf.Max(zeonRegenBuff, multValue);
	}

	public void LifeStealBuff(float multValue, float duration, bool showPlusIcon)
	{
		BarManager barManager = BarManager.FindBarManager();
		if (Time.time + duration > barManager.GetIconTimer(BarManager.IconTypes.LifeSteal))
		{
			barManager.SetIconTimer(BarManager.IconTypes.LifeSteal, duration);
		}
		barManager.ShowIcon(BarManager.IconTypes.LifeSteal, showPlusIcon, true);
		lifeStealBuff = Mathf.Max(lifeStealBuff, multValue);
	}

	public void ResetBuffs()
	{
		// Potion remainders are cleared and each buff setter writes its neutral value whatever is
		// assigned.
		remainingHpPot = 0f;
		remainingKiPot = 0f;
		remainingZeonPot = 0f;
		GetFArmorBuff = 1f;
		GetMArmorBuff = 1f;
		GetFDamageBuff = 1f;
		GetMDamageBuff = 1f;
		GetCritDmgBuff = 0f;
		GetCritChanceBuff = 0f;
		GetHealthRegenBuff = 0f;
		GetKiRegenBuff = 0f;
		GetZeonRegenBuff = 0f;
		GetLifeStealBuff = 0f;
	}

	public void ResetAllData()
	{
		// Starts a fresh game: new switches keeping achievements, level 1, no waves, spheres
		// reset, empty gear and consumable slots, default skill bars, no experience, inventory,
		// coins, buffs or dead messengers, and the play timer restarted.
		ResetSwitchs();
		playerLvl = 1;
		completedWaves = new string[0];
		usingBearer = true;
		ResetSphereTable();
		spherePoints = (spherePointsErgo = 0);
		gearBearer = new int[4];
		gearErgo = new int[4];
		for (int i = 0; i < gearBearer.Length; i++)
		{
			gearBearer[i] = -1;
			gearErgo[i] = -1;
		}
		assignedConsumable = new int[3];
		for (int j = 0; j < assignedConsumable.Length; j++)
		{
			assignedConsumable[j] = -1;
		}
		skillsBearer = new string[12]
		{
			"launcher", "beam3", "assaultbegin", "strongattack", "launcher", "beam3", "assaultbegin", "strongattack", "diveattackbegin", "airbeam",
			"airmulticombo", string.Empty
		};
		skillsErgo = new string[12]
		{
			"launcher", "beam", "assaultbegin", "chargeup", "launcher", "beam", "assaultbegin", "chargeup", "diveattackbegin", "airbeam",
			"relauncher", string.Empty
		};
		// Runs after ResetSphereTable, so the link counters are already 0 and the pools refill to
		// 10000 Ki and Zeon and 20000 health.
		currKi = GetKi(true);
		ergoHealth = GetHealth(false);
		bearerHealth = GetHealth(true);
		currZeon = GetZeon(true);
		totalExp = 0f;
		inventory = new int[0];
		coins = 0;
		foreach (Gear gear in allGear)
		{
			gear.amount = 0;
		}
		ResetBuffs();
		deadMessengers = 0;
		newGamePlus = 0;
		lastSavedTime = Time.realtimeSinceStartup;
		playedTime = 0;
	}

	private void UnlockSkill(LvlImprove sphere)
	{
		// Appends the sphere's skill with no duplicate check, unlike ActiveImprove, and regardless
		// of the sphere's level; spheres of any other player are ignored.
		if (sphere.player == PlayerNames.Bearer)
		{
			if (!string.IsNullOrEmpty(sphere.unlockedSkill))
			{
				Array.Resize(ref bearerUnlockedSkills, bearerUnlockedSkills.Length + 1);
				bearerUnlockedSkills[bearerUnlockedSkills.Length - 1] = sphere.unlockedSkill;
			}
		}
		else if (sphere.player == PlayerNames.Ergo && !string.IsNullOrEmpty(sphere.unlockedSkill))
		{
			Array.Resize(ref ergoUnlockedSkills, ergoUnlockedSkills.Length + 1);
			ergoUnlockedSkills[ergoUnlockedSkills.Length - 1] = sphere.unlockedSkill;
		}
	}

	public void PresetSkills()
	{
		// Unlocks the skills of seven fixed spheres for each character whatever their levels; runs
		// when no slot is loaded and when a loaded slot is still at level 1.
		LvlImprove li = FindSphere(ImproveSkill.BAirBeam);
		UnlockSkill(li);
		li = FindSphere(ImproveSkill.BAssault);
		UnlockSkill(li);
		li = FindSphere(ImproveSkill.BCrescentMoon);
		UnlockSkill(li);
		li = FindSphere(ImproveSkill.BDiveAttack);
		UnlockSkill(li);
		li = FindSphere(ImproveSkill.BEnergyCutter);
		UnlockSkill(li);
		li = FindSphere(ImproveSkill.BHeavensWrath);
		UnlockSkill(li);
		li = FindSphere(ImproveSkill.BMagicBeam);
		UnlockSkill(li);
		li = FindSphere(ImproveSkill.EAirBeam);
		UnlockSkill(li);
		li = FindSphere(ImproveSkill.EAssault);
		UnlockSkill(li);
		li = FindSphere(ImproveSkill.ELauncher);
		UnlockSkill(li);
		li = FindSphere(ImproveSkill.EDiveAttack);
		UnlockSkill(li);
		li = FindSphere(ImproveSkill.EDarkDome);
		UnlockSkill(li);
		li = FindSphere(ImproveSkill.ERelauncher);
		UnlockSkill(li);
		li = FindSphere(ImproveSkill.EMagicBeam);
		UnlockSkill(li);
	}

	public IANode GetIA(int iaNum)
	{
		// Out-of-range or negative indexes return null.
		if (ias != null && iaNum < ias.Length && iaNum >= 0)
		{
			return ias[iaNum];
		}
		return null;
	}

	public int SetIA(IANode bTree)
	{
		// Returns the index of an equal tree already cached, per CompareTo, or appends bTree and
		// returns its new index, so equal trees share one index.
		if (ias == null)
		{
			ias = new IANode[0];
		}
		for (int i = 0; i < ias.Length; i++)
		{
			if (ias[i].CompareTo(bTree))
			{
				return i;
			}
		}
		Array.Resize(ref ias, ias.Length + 1);
		int index = ias.Length - 1;
		ias[index] = bTree;
		return index;
	}

	public static void setInitialGameTime()
	{
		initialGameTime = Time.realtimeSinceStartup;
	}

	public static void setGameTime(int time)
	{
		gameTime = time;
	}

	public void setDificultyLevel(E_DLevel level)
	{
		dificultyLevel = level;
		// The New Game Plus flag is set only for NEWGAMEPLUS and cleared by any other level.
		newGamePlus = ((level != E_DLevel.NEWGAMEPLUS) ? 0 : 1);
	}

	public E_DLevel getDificultyLevel()
	{
		return dificultyLevel;
	}

	public void ResetSphereTable()
	{
		// Unlocked skills and all link counters are cleared before each sphere resets, so
		// replaying spheres through ActiveImprove afterwards starts from zero instead of adding to
		// old bonuses.
		bearerUnlockedSkills = new string[0];
		ergoUnlockedSkills = new string[0];
		bearerExtraHealth = 0;
		ergoExtraHealth = 0;
		extraKi = 0;
		extraZeon = 0;
		bearerExtraPhDmg = 0;
		ergoExtraPhDmg = 0;
		bearerExtraMagDmg = 0;
		ergoExtraMagDmg = 0;
		bearerCrit = 0;
		ergoCrit = 0;
		foreach (LvlImprove sphere in SphereTable)
		{
			sphere.Reset();
		}
	}

	public void ResetExp()
	{
		totalExp = 0f;
	}

	public void UnassignAllSkills()
	{
		skillsBearer = new string[12]
		{
			string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
			string.Empty, string.Empty
		};
		skillsErgo = new string[12]
		{
			string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
			string.Empty, string.Empty
		};
	}

	public int Slot
	{
		get
		{
			return currentSlot;
		}
		set
		{
			currentSlot = value;
		}
	}

	public LvlImprove FindSphere(ImproveSkill skill)
	{
		// Linear search; a missing entry is logged and null returned, and callers such as the
		// regen getters read nivel straight away, so every skill they ask for must exist in
		// SphereTable.
		for (int i = 0; i < SphereTable.Length; i++)
		{
			if (SphereTable[i].skill == skill)
			{
				return SphereTable[i];
			}
		}
		Debug.Log("Error: Esfera no encontrado en pData.SphereTable[] (" + skill + ")");
		return null;
	}

	public LvlImprove FindSphere(string skill)
	{
		for (int i = 0; i < SphereTable.Length; i++)
		{
			// Matches against the enum value's name, produced by concatenating it with an empty
			// string.
			if (string.Empty + SphereTable[i].skill == skill)
			{
				return SphereTable[i];
			}
		}
		Debug.Log("Error: Esfera no encontrado en pData.SphereTable[] (" + skill + ")");
		return null;
	}

	public bool AnyLinkActive(LvlImprove sphere)
	{
		// True when any sphere this one depends on is active.
		for (int i = 0; i < sphere.dependeDe.Length; i++)
		{
			if (FindSphere(sphere.dependeDe[i]).IsActive())
			{
				return true;
			}
		}
		return false;
	}

	public void SavePlayerAttributes(PlayerAttributes playerAttributes)
	{
		SavePlayerAttributes(playerAttributes, false);
	}

	public void SavePlayerAttributes(PlayerAttributes playerAttributes, bool saveFullValues)
	{
		// A null player saves nothing. Ki and Zeon come from the given player alone, since both
		// pools are shared, while health is saved for the player and then for the partner found
		// through LevelEnemies.
		if (playerAttributes != null)
		{
			currKi = ((!saveFullValues) ? playerAttributes.KiPower : playerAttributes.MaxKi);
			if (playerAttributes.isTheBearer)
			{
				bearerHealth = ((!saveFullValues) ? playerAttributes.Health : playerAttributes.FullHealth);
			}
			else
			{
				ergoHealth = ((!saveFullValues) ? playerAttributes.Health : playerAttributes.FullHealth);
			}
			currZeon = ((!saveFullValues) ? playerAttributes.Zeon : playerAttributes.MaxZeon);
			LevelEnemies levelEnemies = LevelEnemies.GetLevelEnemies();
			if (levelEnemies != null)
			{
				PlayerAttributes partnerAttributes = ((!playerAttributes.isTheBearer) ? levelEnemies.GetBearer().GetComponent<PlayerAttributes>() : levelEnemies.GetErgo().GetComponent<PlayerAttributes>());
				if (partnerAttributes.isTheBearer)
				{
					bearerHealth = ((!saveFullValues) ? partnerAttributes.Health : partnerAttributes.FullHealth);
				}
				else
				{
					ergoHealth = ((!saveFullValues) ? partnerAttributes.Health : partnerAttributes.FullHealth);
				}
			}
		}
	}

	public void SaveKeySettings()
	{
		string keys = string.Empty;
		for (int i = 0; i < keysInfo.Length; i++)
		{
			// Two comma-terminated fields per command, primary key code then pad key, in keysInfo
			// order: "k0,p0,k1,p1,". The trailing comma leaves one empty field after splitting,
			// which LoadKeySettings never reads.
			keys = keys + string.Empty + (int)keysInfo[i].primaryKey + "," + keysInfo[i].padKey + ",";
		}
		PlayerPrefs.SetString("Keys", keys);
		PlayerPrefs.Save();
		SteamSave();
		savedKeys = true;
	}

	public void LoadKeySettings()
	{
		string keys = PlayerPrefs.GetString("Keys", null);
		UIIntergate intergate = UIIntergate.GetIntergate();
		// Command i reads fields 2i and 2i + 1. Commands with no stored pair get their default
		// back and clear savedKeys; with no stored string at all, every key is reset.
		if (!string.IsNullOrEmpty(keys))
		{
			savedKeys = true;
			string[] keyFields = keys.Split(',');
			for (int i = 0; i < keysInfo.Length; i++)
			{
				if (keyFields.Length > i * 2 + 1)
				{
					keysInfo[i].primaryKey = (KeyCode)int.Parse(keyFields[i * 2]);
					keysInfo[i].padKey = keyFields[i * 2 + 1];
				}
				else if (intergate != null)
				{
					intergate.RestoreKey(i);
					savedKeys = false;
				}
			}
		}
		else if (intergate != null)
		{
			intergate.ResetKeys();
			savedKeys = true;
		}
	}

	public IEnumerator loadFileSettings()
	{
		yield return null;
	}

	private byte[] GetSaveBytes()
	{
		// Header "lastSlot+version+config", then for slots 1 to 5 a '$' and eleven '+'-separated
		// fields: difficulty (2 when missing), date, gear, skills, playerAttr, coins,
		// currentPlace, level, sphereTable, inventory and switchs. After splitting on '$', element
		// i therefore holds slot i.
		string saveText = PlayerPrefs.GetInt("lastSlot", 0) + "+" + PlayerPrefs.GetFloat("version", currentVersion) + "+" + PlayerPrefs.GetString("config");
		for (int i = 1; i <= 5; i++)
		{
			saveText = saveText + "$" + PlayerPrefs.GetInt("dificultyLevel" + i, 2) + "+" + PlayerPrefs.GetString("dateString" + i, string.Empty) + "+" + PlayerPrefs.GetString("gear" + i, string.Empty) + "+" + PlayerPrefs.GetString("skills" + i, string.Empty) + "+" + PlayerPrefs.GetString("playerAttr" + i, string.Empty) + "+" + PlayerPrefs.GetInt("coins" + i, 0) + "+" + PlayerPrefs.GetString("currentPlace" + i, string.Empty) + "+" + PlayerPrefs.GetString("level" + i, string.Empty) + "+" + PlayerPrefs.GetString("sphereTable" + i, string.Empty) + "+" + PlayerPrefs.GetString("inventory" + i, string.Empty) + "+" + PlayerPrefs.GetString("switchs" + i, string.Empty);
		}
		return StringToByte(saveText);
	}

	private void SteamSave()
	{
		if (!steamInitialized)
		{
			return;
		}
		byte[] saveBytes = GetSaveBytes();
		// The bundle is written as one remote file that replaces the previous cloud copy.
		if (saveBytes != null && saveBytes.Length > 0)
		{
			int pnTotalBytes = 0;
			int pnAvailableBytes = 0;
			SteamRemoteStorage.GetQuota(out pnTotalBytes, out pnAvailableBytes);
			SteamRemoteStorage.FileWrite("gomsave.dat", saveBytes, saveBytes.Length);
		}
	}

	private void SteamLoad()
	{
		if (!steamInitialized || !SteamRemoteStorage.FileExists("gomsave.dat"))
		{
			return;
		}
		byte[] fileBytes = new byte[SteamRemoteStorage.GetFileSize("gomsave.dat")];
		SteamRemoteStorage.FileRead("gomsave.dat", fileBytes, fileBytes.Length);
		// A read that fails to decode yields the empty default, which ends the load below.
		string saveText = ByteToString(fileBytes, string.Empty);
		if (string.IsNullOrEmpty(saveText))
		{
			return;
		}
		string[] records = saveText.Split('$');
		if (records.Length <= 0)
		{
			return;
		}
		string[] fields = records[0].Split('+');
		bool useCloud = true;
		// The cloud header's first field is its lastSlot, which picks the record whose field 1
		// holds that slot's date.
		fields = records[int.Parse(fields[0])].Split('+');
		string localDate = PlayerPrefs.GetString("dateString" + PlayerPrefs.GetInt("lastSlot", 0), string.Empty);
		// Dates are the strings built in SaveGame, hour:minute, two spaces, day/month/year, so the
		// year sits at offset 13, month at 10, day at 7, hour at 0 and minute at 3. The cloud copy
		// wins when no local date exists, when both dates match, or when its date is later,
		// compared from year down to minute; an equal minute with different strings keeps the
		// local data.
		if (!string.IsNullOrEmpty(localDate) && localDate != fields[1])
		{
			useCloud = false;
			if (int.Parse(fields[1].Substring(13, 4)) > int.Parse(localDate.Substring(13, 4)))
			{
				useCloud = true;
			}
			else if (int.Parse(fields[1].Substring(13, 4)) == int.Parse(localDate.Substring(13, 4)))
			{
				if (int.Parse(fields[1].Substring(10, 2)) > int.Parse(localDate.Substring(10, 2)))
				{
					useCloud = true;
				}
				else if (int.Parse(fields[1].Substring(10, 2)) == int.Parse(localDate.Substring(10, 2)))
				{
					if (int.Parse(fields[1].Substring(7, 2)) > int.Parse(localDate.Substring(7, 2)))
					{
						useCloud = true;
					}
					else if (int.Parse(fields[1].Substring(7, 2)) == int.Parse(localDate.Substring(7, 2)))
					{
						if (int.Parse(fields[1].Substring(0, 2)) > int.Parse(localDate.Substring(0, 2)))
						{
							useCloud = true;
						}
						else if (int.Parse(fields[1].Substring(0, 2)) == int.Parse(localDate.Substring(0, 2)) && int.Parse(fields[1].Substring(3, 2)) > int.Parse(localDate.Substring(3, 2)))
						{
							useCloud = true;
						}
					}
				}
			}
		}
		if (!useCloud)
		{
			return;
		}
		// Copies the header and then each slot record into PlayerPrefs; record i belongs to slot i
		// and its field order mirrors GetSaveBytes.
		fields = records[0].Split('+');
		if (fields.Length > 0)
		{
			PlayerPrefs.SetInt("lastSlot", int.Parse(fields[0]));
		}
		if (fields.Length > 1)
		{
			PlayerPrefs.SetFloat("version", float.Parse(fields[1]));
		}
		if (fields.Length > 2)
		{
			PlayerPrefs.SetString("config", fields[2]);
		}
		for (int i = 1; i < records.Length; i++)
		{
			fields = records[i].Split('+');
			if (fields.Length > 0)
			{
				PlayerPrefs.SetInt("dificultyLevel" + i, int.Parse(fields[0]));
			}
			if (fields.Length > 1)
			{
				PlayerPrefs.SetString("dateString" + i, fields[1]);
			}
			if (fields.Length > 2)
			{
				PlayerPrefs.SetString("gear" + i, fields[2]);
			}
			if (fields.Length > 3)
			{
				PlayerPrefs.SetString("skills" + i, fields[3]);
			}
			if (fields.Length > 4)
			{
				PlayerPrefs.SetString("playerAttr" + i, fields[4]);
			}
			if (fields.Length > 5)
			{
				PlayerPrefs.SetInt("coins" + i, int.Parse(fields[5]));
			}
			if (fields.Length > 6)
			{
				PlayerPrefs.SetString("currentPlace" + i, fields[6]);
			}
			if (fields.Length > 7)
			{
				PlayerPrefs.SetString("level" + i, fields[7]);
			}
			if (fields.Length > 8)
			{
				PlayerPrefs.SetString("sphereTable" + i, fields[8]);
			}
			if (fields.Length > 9)
			{
				PlayerPrefs.SetString("inventory" + i, fields[9]);
			}
			if (fields.Length > 10)
			{
				PlayerPrefs.SetString("switchs" + i, fields[10]);
			}
		}
	}

	public void SaveGame()
	{
		// Without a loaded slot nothing is saved.
		if (currentSlot != -1)
		{
			SaveGame(currentSlot);
		}
	}

	public void SaveConfigAsap()
	{
		// Debounce: each call pushes the deadline one second ahead, and a save coroutine starts
		// only when the previous deadline has passed. Calls at 10, 10.3 and 10.6 seconds start one
		// coroutine that saves once at 11.6.
		if (Time.realtimeSinceStartup < saveConfigAt)
		{
			saveConfigAt = Time.realtimeSinceStartup + 1f;
			return;
		}
		saveConfigAt = Time.realtimeSinceStartup + 1f;
		StartCoroutine(SaveConfigSoon());
	}

	private IEnumerator SaveConfigSoon()
	{
		// Waits on real time until the deadline stops moving, then flushes PlayerPrefs and updates
		// the cloud copy.
		while (Time.realtimeSinceStartup < saveConfigAt)
		{
			yield return 0;
		}
		PlayerPrefs.Save();
		SteamSave();
	}

	public void SetSFX(float newVolume)
	{
		PlayerPrefs.SetFloat("sfx", newVolume);
		SaveConfigAsap();
	}

	public float GetSFX()
	{
		return PlayerPrefs.GetFloat("sfx", 0.5f);
	}

	public void SetMusic(float newVolume)
	{
		PlayerPrefs.SetFloat("music", newVolume);
		SaveConfigAsap();
	}

	public float GetMusic()
	{
		return PlayerPrefs.GetFloat("music", 0.25f);
	}

	public void SetVoices(float newVolume)
	{
		PlayerPrefs.SetFloat("voices", newVolume);
		SaveConfigAsap();
	}

	public float GetVoices()
	{
		return PlayerPrefs.GetFloat("voices", 0.5f);
	}

	public void ReduceAmbientSounds(bool state, float musicVolume, float sfxVolume)
	{
		// Acts only on a change of state; each fade coroutine exits as soon as
		// reducedAmbientSounds no longer matches it, so the newer fade takes over.
		if (state != reducedAmbientSounds)
		{
			reducedAmbientSounds = state;
			if (state)
			{
				StartCoroutine(FadeOutSound(musicVolume, sfxVolume));
			}
			else
			{
				StartCoroutine(FadeInSound(musicVolume, sfxVolume));
			}
		}
	}

	private IEnumerator FadeOutSound(float musicVolume, float sfxVolume)
	{
		bool state = true;
		GameConfig config = GameConfig.Instance;
		float startVolume = config.SfxMusicVolumes;
		// Lerps the combined volume to sfxVolume over 0.5 real-time seconds.
		float sfxEndVolume = ((!state) ? 1f : sfxVolume);
		float musicEndVolume = ((!state) ? 1f : musicVolume);
		float startTime = Time.realtimeSinceStartup;
		float lerp = 0f;
		while (state == reducedAmbientSounds && lerp < 1f)
		{
			lerp = (Time.realtimeSinceStartup - startTime) / 0.5f;
			config.SfxMusicVolumes = Mathf.Lerp(startVolume, sfxEndVolume, lerp);
			if (MusicHandler.GetMusicHandler() != null)
			{
				MusicHandler.GetMusicHandler().UpdateVolume();
			}
			yield return 0;
		}
	}

	private IEnumerator FadeInSound(float musicVolume, float sfxVolume)
	{
		bool state = false;
		GameConfig config = GameConfig.Instance;
		float startVolume = config.SfxMusicVolumes;
		// Fades back to 1 over 0.5 seconds; Mathf.Lerp clamps its factor, so the volume lands
		// exactly on 1 and the loop ends.
		float endVolume = ((!state) ? 1f : 0.5f);
		float startTime = Time.realtimeSinceStartup;
		float lerp = 0f;
		while (state == reducedAmbientSounds && config.SfxMusicVolumes != endVolume)
		{
			lerp = (Time.realtimeSinceStartup - startTime) / 0.5f;
			config.SfxMusicVolumes = Mathf.Lerp(startVolume, endVolume, lerp);
			if (MusicHandler.GetMusicHandler() != null)
			{
				MusicHandler.GetMusicHandler().UpdateVolume();
			}
			yield return 0;
		}
	}

	public void SetSensibility(float newValue)
	{
		sensibility = newValue;
		PlayerPrefs.SetFloat("sensibility", newValue);
		SaveConfigAsap();
	}

	public float GetSensibility()
	{
		return sensibility;
	}

	public void SetVSync(int newValue)
	{
		// Any positive value is treated as 1; 0 turns vsync off.
		if (newValue > 0)
		{
			newValue = 1;
		}
		switch (newValue)
		{
		case 0:
			if (QualitySettings.vSyncCount != 0)
			{
				QualitySettings.vSyncCount = 0;
			}
			break;
		case 1:
			if (QualitySettings.vSyncCount != 1)
			{
				QualitySettings.vSyncCount = 1;
			}
			break;
		case 2:
			if (QualitySettings.vSyncCount != 2)
			{
				QualitySettings.vSyncCount = 2;
			}
			break;
		}
		vSyncValue = newValue;
	}

	public int GetVSync()
	{
		return vSyncValue;
	}

	public void SetFrameRate(int newValue)
	{
		// Any positive request becomes 60; 0 and negative values pass through, -1 being Unity's
		// platform default.
		if (newValue > 0)
		{
			newValue = 60;
		}
		frameRateValue = (Application.targetFrameRate = newValue);
	}

	public int GetFrameRate()
	{
		return frameRateValue;
	}

	public void SetCurrAntialiasing()
	{
		SetAntialiasing(antialiasingValue);
	}

	public void SetAntialiasing(string newValue)
	{
		// Consoles always run the console FXAA mode; elsewhere "None" disables the effect, "Low"
		// picks FXAA2 and any other value FXAA1PresetA. The value is recorded only when a main
		// camera exists.
		if (Camera.main != null)
		{
			AntialiasingAsPostEffect antialiasing = Camera.main.GetComponent<AntialiasingAsPostEffect>();
			if (antialiasing != null)
			{
				antialiasing.enabled = console > 0 || newValue != "None";
				antialiasing.mode = ((console <= 0) ? ((!(newValue == "Low")) ? AAMode.FXAA1PresetA : AAMode.FXAA2) : AAMode.FXAA3Console);
			}
			antialiasingValue = newValue;
		}
	}

	public string GetAntialiasing()
	{
		return antialiasingValue;
	}

	public void SetCurrMotionBlur()
	{
		SetMotionBlur(blurValue);
	}

	public int GetBlur()
	{
		return blurValue;
	}

	public void SetMotionBlur(int newValue)
	{
		// Off on consoles or at 0; 1 uses the light settings (1 step, scale 1, max velocity 10), 2
		// and above the heavy ones (3, 5, 20). The value is recorded only when a main camera
		// exists.
		if (Camera.main != null)
		{
			AmplifyMotionEffect motionBlur = Camera.main.GetComponent<AmplifyMotionEffect>();
			if (motionBlur != null)
			{
				motionBlur.enabled = console == 0 && newValue > 0;
				motionBlur.QualitySteps = ((newValue <= 1) ? 1 : 3);
				motionBlur.MotionScale = ((newValue <= 1) ? 1 : 5);
				motionBlur.MaxVelocity = ((newValue <= 1) ? 10 : 20);
			}
			blurValue = newValue;
		}
	}

	public void SaveGame(object numSlot)
	{
		// numSlot must box an int from 1 to 5; it is cast for indexing and concatenated as-is into
		// each key.
		anySave[((int)numSlot) - 1] = true;
		PlayerPrefs.SetInt("lastSlot", (int)numSlot);
		lastSlot = (int)numSlot;
		lastWasPlus = getDificultyLevel() == E_DLevel.NEWGAMEPLUS;
		PlayerPrefs.SetInt("dificultyLevel" + numSlot, (int)getDificultyLevel());
		// Zero-padded hour:minute, two spaces, then day/month/year; SteamLoad reads these parts
		// back by fixed character offsets, so the layout must not change.
		string[] dateParts = new string[9]
		{
			System.DateTime.Now.Hour.ToString("D2"),
			":",
			DateTime.Now.Minute.ToString("D2"),
			"  ",
			DateTime.Now.Date.Day.ToString("D2"),
			"/",
			DateTime.Now.Date.Month.ToString("D2"),
			"/",
			null
		};
		DateTime date = DateTime.Now.Date;
		dateParts[8] = date.Year.ToString("D4");
		string dateString = string.Concat(dateParts);
		PlayerPrefs.SetString("dateString" + numSlot, dateString);
		// Ergo's gear first, then the Bearer's, in one comma list: "e0,e1,e2,e3,b0,b1,b2,b3";
		// LoadGame splits it back in halves.
		string data = string.Empty;
		for (int i = 0; i < gearErgo.Length; i++)
		{
			if (i != 0)
			{
				data += ",";
			}
			data += gearErgo[i];
		}
		data += ",";
		for (int j = 0; j < gearBearer.Length; j++)
		{
			if (j != 0)
			{
				data += ",";
			}
			data += gearBearer[j];
		}
		PlayerPrefs.SetString("gear" + numSlot, data);
		data = string.Empty;
		// Bearer bar, ':' and then Ergo bar, each comma-separated; empty skill entries stay as
		// empty fields between commas.
		for (int k = 0; k < skillsBearer.Length; k++)
		{
			if (k != 0)
			{
				data += ",";
			}
			data += skillsBearer[k];
		}
		data += ":";
		for (int l = 0; l < skillsErgo.Length; l++)
		{
			if (l != 0)
			{
				data += ",";
			}
			data += skillsErgo[l];
		}
		PlayerPrefs.SetString("skills" + numSlot, data);
		// Eight fields: Bearer health, Ki, Zeon, consumable 0, Ergo health, New Game Plus flag,
		// consumables 1 and 2; LoadGame reads them by these positions.
		PlayerPrefs.SetString("playerAttr" + numSlot, bearerHealth + ";" + currKi + ";" + currZeon + ";" + assignedConsumable[0] + ";" + ergoHealth + ";" + newGamePlus + ";" + assignedConsumable[1] + ";" + assignedConsumable[2]);
		PlayerPrefs.SetInt("coins" + numSlot, coins);
		// Adds the time since the last save or load to playedTime before it is stored.
		UpdatePlayedTime();
		PlayerPrefs.SetString("currentPlace" + numSlot, currLevel + ";" + entryPoint + ";" + playedTime);
		// Experience is truncated to an int, so fractional experience is lost on save.
		PlayerPrefs.SetString("level" + numSlot, (int)totalExp + ";" + spherePoints + ";" + spherePointsErgo);
		// SaveGameConfig also calls SteamSave, but at that point this slot's spheres, switches and
		// inventory are not yet stored; the SteamSave at the end uploads the complete set.
		SaveGameConfig();
		data = string.Empty;
		// Sphere levels are concatenated without separators and LoadGame reads one character per
		// sphere, so this relies on every level being a single digit from 0 to 9.
		for (int m = 0; m < SphereTable.Length; m++)
		{
			data = data + string.Empty + SphereTable[m].nivel;
		}
		PlayerPrefs.SetString("sphereTable" + numSlot, data);
		Switchs.StoreData((int)numSlot);
		data = string.Empty;
		for (int n = 0; n < inventory.Length; n++)
		{
			// "id#amount" entries joined by ';'.
			data += ((n != 0) ? ";" : string.Empty) + inventory[n] + "#" + allGear[inventory[n]].amount;
		}
		PlayerPrefs.SetString("inventory" + numSlot, data);
		PlayerPrefs.SetFloat("version", currentVersion);
		PlayerPrefs.Save();
		SteamSave();
	}

	public void LoadGame(int numSlot, bool loadLevel)
	{
		Slot = numSlot;
		// Assigned directly rather than through setDificultyLevel; newGamePlus comes from
		// playerAttr field 5 below.
		dificultyLevel = (E_DLevel)PlayerPrefs.GetInt("dificultyLevel" + numSlot);
		string data = PlayerPrefs.GetString("gear" + numSlot);
		string[] fields = data.Split(',');
		// Eight fields split into 4 for Ergo (first half) and 4 for the Bearer (second half),
		// matching SaveGame's order; an empty string keeps the current gear.
		if (!string.IsNullOrEmpty(data))
		{
			gearBearer = new int[fields.Length / 2];
			gearErgo = new int[fields.Length / 2];
			for (int i = 0; i < fields.Length; i++)
			{
				if (i >= fields.Length / 2)
				{
					gearBearer[i - fields.Length / 2] = int.Parse(fields[i]);
				}
				else
				{
					gearErgo[i] = int.Parse(fields[i]);
				}
			}
		}
		data = PlayerPrefs.GetString("currentPlace" + numSlot);
		fields = data.Split(';');
		// With loadLevel false, as after a death without a slot reload, the current level and
		// entry point are kept.
		if (loadLevel)
		{
			currLevel = ((fields.Length >= 2) ? fields[0] : string.Empty);
			entryPoint = ((fields.Length >= 2) ? fields[1] : string.Empty);
		}
		playedTime = ((fields.Length > 2) ? int.Parse(fields[2]) : 0);
		// Restarting the timer here makes UpdatePlayedTime count only the time since this load.
		lastSavedTime = Time.realtimeSinceStartup;
		coins = PlayerPrefs.GetInt("coins" + numSlot);
		data = PlayerPrefs.GetString("level" + numSlot, string.Empty);
		fields = data.Split(';');
		totalExp = ((fields.Length > 0 && !string.IsNullOrEmpty(fields[0])) ? ((float)int.Parse(fields[0])) : 0f);
		spherePoints = ((fields.Length > 1) ? int.Parse(fields[1]) : 0);
		spherePointsErgo = ((fields.Length > 2) ? int.Parse(fields[2]) : 0);
		// The level is derived again from experience rather than stored.
		playerLvl = checkLvl();
		// Sphere bonuses are rebuilt rather than stored: counters are cleared, then each sphere
		// gets its saved digit (0 when the string is shorter) and is replayed through
		// ActiveImprove.
		ResetSphereTable();
		data = PlayerPrefs.GetString("sphereTable" + numSlot);
		for (int j = 0; j < SphereTable.Length; j++)
		{
			int sphereLevel = 0;
			if (j < data.Length)
			{
				sphereLevel = int.Parse(data.Substring(j, 1));
			}
			SphereTable[j].SetState(sphereLevel);
			ActiveImprove(SphereTable[j]);
		}
		// Same field positions as LoadGameConfig, except that the skin indexes 12 and 13 are not
		// applied here.
		data = PlayerPrefs.GetString("config");
		if (!string.IsNullOrEmpty(data))
		{
			fields = data.Split(';');
			if (fields.Length > 0)
			{
				SetAntialiasing(fields[0]);
			}
			if (fields.Length > 1)
			{
				SetVSync(int.Parse(fields[1]));
			}
			if (fields.Length > 2)
			{
				SetFrameRate(int.Parse(fields[2]));
			}
			if (fields.Length > 3)
			{
				GameConfig.Instance.showEnemyDamages = fields[3] == "1";
			}
			if (fields.Length > 4)
			{
				GameConfig.Instance.showPlayerDamages = fields[4] == "1";
			}
			if (fields.Length > 5)
			{
				GameConfig.Instance.autoRotateCam = fields[5] == "1";
			}
			if (fields.Length > 6)
			{
				GameConfig.Instance.showMinimap = fields[6] == "1";
			}
			if (fields.Length > 7)
			{
				InvertY = ((!(fields[7] == "1")) ? 1f : (-1f));
			}
			if (fields.Length > 8)
			{
				GameConfig.Instance.showEnemyLifebars = fields[8] == "1";
			}
			if (fields.Length > 9)
			{
				GameConfig.Instance.smoothCamMov = fields[9] == "1";
			}
			if (fields.Length > 10)
			{
				language = fields[10];
			}
			if (fields.Length > 11)
			{
				gameCompleted = Mathf.Max(gameCompleted, int.Parse(fields[11]));
			}
			if (fields.Length > 14)
			{
				logoState = int.Parse(fields[14]);
			}
			if (fields.Length > 15)
			{
				Switchs.SetAchievements(fields[15]);
			}
			if (fields.Length > 16)
			{
				SetMotionBlur(int.Parse(fields[16]));
			}
		}
		data = PlayerPrefs.GetString("playerAttr" + numSlot);
		fields = data.Split(';');
		// Fields 0 to 2 are read without a length check, so the slot must already have been saved.
		bearerHealth = float.Parse(fields[0]);
		currKi = float.Parse(fields[1]);
		currZeon = float.Parse(fields[2]);
		assignedConsumable = new int[3];
		for (int k = 0; k < assignedConsumable.Length; k++)
		{
			assignedConsumable[k] = -1;
		}
		if (fields.Length > 3)
		{
			assignedConsumable[0] = int.Parse(fields[3]);
		}
		if (fields.Length > 4)
		{
			ergoHealth = float.Parse(fields[4]);
		}
		if (fields.Length > 5)
		{
			newGamePlus = int.Parse(fields[5]);
		}
		if (fields.Length > 6)
		{
			assignedConsumable[1] = int.Parse(fields[6]);
		}
		if (fields.Length > 7)
		{
			assignedConsumable[2] = int.Parse(fields[7]);
		}
		// Amounts are zeroed and each "id#amount" entry is replayed through AddToInventory amount
		// times, so CanHaveMore limits apply again.
		inventory = new int[0];
		foreach (Gear gear in allGear)
		{
			gear.amount = 0;
		}
		data = PlayerPrefs.GetString("inventory" + numSlot);
		if (!string.IsNullOrEmpty(data))
		{
			fields = data.Split(';');
			foreach (string entry in fields)
			{
				string[] itemAndAmount = entry.Split('#');
				for (int m = 0; m < int.Parse(itemAndAmount[1]); m++)
				{
					AddToInventory(int.Parse(itemAndAmount[0]));
				}
			}
		}
		// Read after the spheres, so the saved bars replace any slots ActiveImprove filled while
		// replaying.
		data = PlayerPrefs.GetString("skills" + numSlot);
		string[] skillBars = data.Split(':');
		skillsBearer = skillBars[0].Split(',');
		skillsErgo = skillBars[1].Split(',');
		if (playerLvl == 1)
		{
			PresetSkills();
		}
		Switchs.LoadData(PlayerPrefs.GetString("switchs" + numSlot));
	}

	private void UpdatePlayedTime()
	{
		// Rounds to whole seconds: 125.6 seconds since the last save adds 126.
		playedTime += Mathf.RoundToInt(Time.realtimeSinceStartup - lastSavedTime);
		lastSavedTime = Time.realtimeSinceStartup;
	}

	public string[] GetUnlockedSkills(bool isTheBearer)
	{
		return (!isTheBearer) ? ergoUnlockedSkills : bearerUnlockedSkills;
	}

	private bool NameInList(string[] allStrings, string str)
	{
		foreach (string entry in allStrings)
		{
			if (entry == str)
			{
				return true;
			}
		}
		return false;
	}

	public void ActiveImprove(LvlImprove li)
	{
		// Spheres at level 0 change nothing. Otherwise the sphere's skill is unlocked once per
		// character and placed in a free bar slot, then each newly active link adds its bonus
		// counter.
		if (li.nivel <= 0)
		{
			return;
		}
		if (!string.IsNullOrEmpty(li.unlockedSkill))
		{
			// Nameless spheres unlock their skill for the Bearer, though their link bonuses below
			// go to Ergo's counters.
			if ((li.player == PlayerNames.Bearer || li.player == PlayerNames.Nameless) && !NameInList(bearerUnlockedSkills, li.unlockedSkill))
			{
				Array.Resize(ref bearerUnlockedSkills, bearerUnlockedSkills.Length + 1);
				bearerUnlockedSkills[bearerUnlockedSkills.Length - 1] = li.unlockedSkill;
				// A preferred slot is used when it is free: an air skill with preferedSlot 1 goes
				// to index 9, and a ground skill with preferedSlot 2 goes to 2 and also to 6 if 6
				// is empty. The character's skill bar is reloaded when it exists in the level.
				if (li.preferedSlot >= 0 && string.IsNullOrEmpty(skillsBearer[(!li.isAir) ? li.preferedSlot : (li.preferedSlot + 8)]))
				{
					if (li.isAir)
					{
						skillsBearer[li.preferedSlot + 8] = li.unlockedSkill;
						LevelEnemies airLevelEnemies = LevelEnemies.GetLevelEnemies();
						if (airLevelEnemies != null && airLevelEnemies.GetBearer() != null)
						{
							airLevelEnemies.GetBearer().GetComponent<PlayerAnimationController>().LoadSkills();
						}
					}
					else
					{
						skillsBearer[li.preferedSlot] = li.unlockedSkill;
						if (string.IsNullOrEmpty(skillsBearer[li.preferedSlot + 4]))
						{
							skillsBearer[li.preferedSlot + 4] = li.unlockedSkill;
						}
						LevelEnemies groundLevelEnemies = LevelEnemies.GetLevelEnemies();
						if (groundLevelEnemies != null && groundLevelEnemies.GetBearer() != null)
						{
							groundLevelEnemies.GetBearer().GetComponent<PlayerAnimationController>().LoadSkills();
						}
					}
				}
				else
				{
					// Fallback: the first empty slot among the four of the matching bar; if all
					// four are taken the skill stays unlocked but unassigned.
					for (int i = 0; i < 4; i++)
					{
						if (!string.IsNullOrEmpty(skillsBearer[(!li.isAir) ? i : (i + 8)]))
						{
							continue;
						}
						if (li.isAir)
						{
							skillsBearer[i + 8] = li.unlockedSkill;
							LevelEnemies airLevelEnemies = LevelEnemies.GetLevelEnemies();
							if (airLevelEnemies != null && airLevelEnemies.GetBearer() != null)
							{
								airLevelEnemies.GetBearer().GetComponent<PlayerAnimationController>().LoadSkills();
							}
							break;
						}
						skillsBearer[i] = li.unlockedSkill;
						if (string.IsNullOrEmpty(skillsBearer[i + 4]))
						{
							skillsBearer[i + 4] = li.unlockedSkill;
						}
						LevelEnemies groundLevelEnemies = LevelEnemies.GetLevelEnemies();
						if (groundLevelEnemies != null && groundLevelEnemies.GetBearer() != null)
						{
							groundLevelEnemies.GetBearer().GetComponent<PlayerAnimationController>().LoadSkills();
						}
						break;
					}
				}
			}
			else if (li.player == PlayerNames.Ergo && !NameInList(ergoUnlockedSkills, li.unlockedSkill))
			{
				Array.Resize(ref ergoUnlockedSkills, ergoUnlockedSkills.Length + 1);
				ergoUnlockedSkills[ergoUnlockedSkills.Length - 1] = li.unlockedSkill;
				if (li.preferedSlot >= 0 && string.IsNullOrEmpty(skillsErgo[(!li.isAir) ? li.preferedSlot : (li.preferedSlot + 8)]))
				{
					if (li.isAir)
					{
						skillsErgo[li.preferedSlot + 8] = li.unlockedSkill;
						LevelEnemies airLevelEnemies = LevelEnemies.GetLevelEnemies();
						if (airLevelEnemies != null && airLevelEnemies.GetErgo() != null)
						{
							airLevelEnemies.GetErgo().GetComponent<PlayerAnimationController>().LoadSkills();
						}
					}
					else
					{
						skillsErgo[li.preferedSlot] = li.unlockedSkill;
						if (string.IsNullOrEmpty(skillsErgo[li.preferedSlot + 4]))
						{
							skillsErgo[li.preferedSlot + 4] = li.unlockedSkill;
						}
						LevelEnemies groundLevelEnemies = LevelEnemies.GetLevelEnemies();
						if (groundLevelEnemies != null && groundLevelEnemies.GetErgo() != null)
						{
							groundLevelEnemies.GetErgo().GetComponent<PlayerAnimationController>().LoadSkills();
						}
					}
				}
				else
				{
					// Same placement rules as the Bearer branch, applied to Ergo's bar.
					for (int j = 0; j < 4; j++)
					{
						if (!string.IsNullOrEmpty(skillsErgo[(!li.isAir) ? j : (j + 8)]))
						{
							continue;
						}
						if (li.isAir)
						{
							skillsErgo[j + 8] = li.unlockedSkill;
							LevelEnemies airLevelEnemies = LevelEnemies.GetLevelEnemies();
							if (airLevelEnemies != null && airLevelEnemies.GetErgo() != null)
							{
								airLevelEnemies.GetErgo().GetComponent<PlayerAnimationController>().LoadSkills();
							}
							break;
						}
						skillsErgo[j] = li.unlockedSkill;
						if (string.IsNullOrEmpty(skillsErgo[j + 4]))
						{
							skillsErgo[j + 4] = li.unlockedSkill;
						}
						LevelEnemies groundLevelEnemies = LevelEnemies.GetLevelEnemies();
						if (groundLevelEnemies != null && groundLevelEnemies.GetErgo() != null)
						{
							groundLevelEnemies.GetErgo().GetComponent<PlayerAnimationController>().LoadSkills();
						}
						break;
					}
				}
			}
		}
		// A link counts when this sphere has not marked it yet and the sphere it depends on is
		// active; it is then marked on both spheres and adds one to the counter named by
		// linkDependencia.
		for (int k = 0; k < li.dependeDe.Length; k++)
		{
			LvlImprove linkedSphere = FindSphere(li.dependeDe[k]);
			if (!li.ActiveLink(k) && linkedSphere.IsActive())
			{
				li.ActivateLink(k);
				linkedSphere.ActivateLink(li.skill);
				// Effects of one link: a health link adds 500 max health, Ki and Zeon links add
				// 1000 to the shared pools, a critical link adds 0.01 chance and 0.1 damage, and
				// each damage link adds 0.05 to its multiplier. Any player other than the Bearer
				// raises Ergo's counters.
				switch (li.linkDependencia[k])
				{
				case ImproveLink.VIDA:
					if (li.player == PlayerNames.Bearer)
					{
						bearerExtraHealth++;
					}
					else
					{
						ergoExtraHealth++;
					}
					break;
				case ImproveLink.KI:
					extraKi++;
					break;
				case ImproveLink.ZEON:
					extraZeon++;
					break;
				case ImproveLink.CRITICAL:
					if (li.player == PlayerNames.Bearer)
					{
						bearerCrit++;
					}
					else
					{
						ergoCrit++;
					}
					break;
				case ImproveLink.PHYSIC_DMG:
					if (li.player == PlayerNames.Bearer)
					{
						bearerExtraPhDmg++;
					}
					else
					{
						ergoExtraPhDmg++;
					}
					break;
				case ImproveLink.MAGIC_DMG:
					if (li.player == PlayerNames.Bearer)
					{
						bearerExtraMagDmg++;
					}
					else
					{
						ergoExtraMagDmg++;
					}
					break;
				}
			}
		}
	}

	private uint roundLength(uint length)
	{
		return (length - 1 | 0x1F) + 1;
	}

	public IEnumerator getSlotInfo(int numSlot)
	{
		yield return null;
	}

	public bool GetKey(string name, PressStyle pressStyle)
	{
		// Linear search by name; the first command with that name answers and an unknown name
		// reads as not pressed. The other lookups below follow the same rule.
		foreach (KeyCommand keyCommand in keysInfo)
		{
			if (keyCommand.name == name)
			{
				return keyCommand.GetKey(pressStyle);
			}
		}
		return false;
	}

	public float PadAxis(string keyName)
	{
		foreach (KeyCommand keyCommand in keysInfo)
		{
			if (keyCommand.name == keyName)
			{
				return keyCommand.PadAxis(keyCommand.padKey);
			}
		}
		return 0f;
	}

	public bool GetKeyWithoutPad(string name, PressStyle pressStyle)
	{
		foreach (KeyCommand keyCommand in keysInfo)
		{
			if (keyCommand.name == name)
			{
				return keyCommand.GetKeyWithoutPad(pressStyle);
			}
		}
		return false;
	}

	public bool GetPadKey(string name, PressStyle pressStyle)
	{
		foreach (KeyCommand keyCommand in keysInfo)
		{
			if (keyCommand.name == name)
			{
				return keyCommand.GetPadKey(pressStyle);
			}
		}
		return false;
	}

	public bool GetKeyIgnoringMouseAndPad(string name, PressStyle pressStyle)
	{
		foreach (KeyCommand keyCommand in keysInfo)
		{
			if (keyCommand.name == name)
			{
				// Commands bound to the left mouse button always read as not pressed here.
				return keyCommand.primaryKey != KeyCode.Mouse0 && keyCommand.GetKeyWithoutPad(pressStyle);
			}
		}
		return false;
	}

	public bool GetKey(string name)
	{
		return GetKey(name, PressStyle.ANY);
	}

	public KeyCommand GetKeyInfo(string name)
	{
		foreach (KeyCommand keyCommand in keysInfo)
		{
			if (keyCommand.name == name)
			{
				return keyCommand;
			}
		}
		return null;
	}

	public GameObject GetBasePrefab(bool isBearer)
	{
		// Loads the first skin in each list, the base prefab, from Resources.
		return (GameObject)Resources.Load("PrefabPlayers/" + ((!isBearer) ? skinsErgo[0] : skinsBearer[0]));
	}

	public void UseSkin(int newSkin, bool isTheBearer, Transform skinPrefab)
	{
		// A skin change is stored only when the index differs and a prefab is given; the prefab
		// goes into the static field on LevelEnemies.
		if (isTheBearer)
		{
			if (currBearerSkin != newSkin && skinPrefab != null)
			{
				currBearerSkin = newSkin;
				LevelEnemies.bearerPrefab = skinPrefab;
			}
		}
		else if (currErgoSkin != newSkin && skinPrefab != null)
		{
			currErgoSkin = newSkin;
			LevelEnemies.ergoPrefab = skinPrefab;
		}
	}

	public int GetBearerIndexSkin
	{
		get
		{
			return currBearerSkin;
		}
	}

	public int GetErgoIndexSkin
	{
		get
		{
			return currErgoSkin;
		}
	}

	public int DeadMessengers()
	{
		return deadMessengers;
	}

	public int CountMemories()
	{
		// Counts how many of 25 messenger switches are set, five for each of five names.
		return Switchs.Count(new E_PSwitchs[25]
		{
			E_PSwitchs.MESSENGER_NASCAL1, E_PSwitchs.MESSENGER_NASCAL2, E_PSwitchs.MESSENGER_NASCAL3, E_PSwitchs.MESSENGER_NASCAL4, E_PSwitchs.MESSENGER_NASCAL5, E_PSwitchs.MESSENGER_ERIOL1, E_PSwitchs.MESSENGER_ERIOL2, E_PSwitchs.MESSENGER_ERIOL3, E_PSwitchs.MESSENGER_ERIOL4, E_PSwitchs.MESSENGER_ERIOL5, E_PSwitchs.MESSENGER_JONATHAN1, E_PSwitchs.MESSENGER_JONATHAN2, E_PSwitchs.MESSENGER_JONATHAN3, E_PSwitchs.MESSENGER_JONATHAN4, E_PSwitchs.MESSENGER_JONATHAN5, E_PSwitchs.MESSENGER_NAMELESS1, E_PSwitchs.MESSENGER_NAMELESS2, E_PSwitchs.MESSENGER_NAMELESS3, E_PSwitchs.MESSENGER_NAMELESS4, E_PSwitchs.MESSENGER_NAMELESS5,
			E_PSwitchs.MESSENGER_MALEKITH1, E_PSwitchs.MESSENGER_MALEKITH2, E_PSwitchs.MESSENGER_MALEKITH3, E_PSwitchs.MESSENGER_MALEKITH4, E_PSwitchs.MESSENGER_MALEKITH5
		});
	}

	public int CountMessengers()
	{
		// One point for each listed switch that is set, plus one for each of the two staged
		// switches past its threshold.
		return Switchs.Count(new E_PSwitchs[8] { E_PSwitchs.MEHIRIM_DEFEATED, E_PSwitchs.JONATHAN_DEFEATED, E_PSwitchs.ERIOL_DEFEATED, E_PSwitchs.MALEKITH_DEFEATED, E_PSwitchs.NAMELESS_DEFEATED, E_PSwitchs.ENDING_TRUE, E_PSwitchs.ENDING_FUNNY, E_PSwitchs.ENDING_FUNNY }) + ((!Switchs.GreaterThan(E_PSwitchs.NAMELESS_FINALFIGHT, 3)) ? 0 : 1) + ((!Switchs.GreaterThan(E_PSwitchs.PRISONERMONSTER, 6)) ? 0 : 1);
	}

	public int CountWanderers()
	{
		return Switchs.Count(new E_PSwitchs[8] { E_PSwitchs.PRISONERBIRD, E_PSwitchs.PRISONERCAT, E_PSwitchs.PRISONERDEMON, E_PSwitchs.PRISONERGHOST, E_PSwitchs.PRISONERHELM, E_PSwitchs.PRISONERMONSTER, E_PSwitchs.PRISONERSTRANGE, E_PSwitchs.PRISONERTRIBAL });
	}

	public void ReloadDeadMessengers()
	{
		E_PSwitchs[] switches = new E_PSwitchs[5]
		{
			E_PSwitchs.ERIOL_DEFEATED,
			E_PSwitchs.JONATHAN_DEFEATED,
			E_PSwitchs.MEHIRIM_DEFEATED,
			E_PSwitchs.MALEKITH_DEFEATED,
			E_PSwitchs.NAMELESS_DEFEATED
		};
		// Recounts the five defeated switches into deadMessengers.
		deadMessengers = pData.Switchs.Count(switches);
	}

	public void SetCursorVisibility(bool visible)
	{
		// Does nothing on consoles or when visibility already matches; hiding swaps in the
		// invisible texture and locks the cursor, showing restores the visible one and unlocks it.
		if (visible != Cursor.visible && console == 0)
		{
			Cursor.SetCursor((!visible) ? invisibleCursor : visibleCursor, Vector2.zero, (!visible) ? CursorMode.ForceSoftware : CursorMode.Auto);
			Cursor.visible = visible;
			Cursor.lockState = ((!visible) ? CursorLockMode.Locked : CursorLockMode.None);
		}
	}

	public bool Loading
	{
		get
		{
			return loading > 0;
		}
	}

	public bool Saving
	{
		get
		{
			return saving > 0;
		}
	}

	private byte[] StringToByte(string value)
	{
		// Encodes with StreamWriter's default UTF-8; ToArray returns the whole buffer.
		System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
		System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(memoryStream);
		streamWriter.Write(value);
		streamWriter.Flush();
		memoryStream.Position = 0L;
		return memoryStream.ToArray();
	}

	private string ByteToString(byte[] value, string defaultValue)
	{
		string result = string.Empty;
		try
		{
			// Any decoding exception returns defaultValue instead of throwing.
			System.IO.StreamReader streamReader = new System.IO.StreamReader(new System.IO.MemoryStream(value));
			result = streamReader.ReadToEnd();
		}
		catch (Exception)
		{
			return defaultValue;
		}
		return result;
	}
}
