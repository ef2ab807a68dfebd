/*
 * Runs a level as one hub object. It spawns the two playable characters and keeps the registered
 * enemies and targetable objects, then answers lock-on, teleport-point and wave queries against
 * them. Awake builds the lists, spawns both characters, creates the menus and sets up the minimap.
 * Start shows the level title. Outside menu scenes, Update runs each frame: it drops out-of-range
 * targets, scrolls the minimap, applies regeneration and poison, fades the player lights and opens
 * menus from input. Pausing, bullet time and the slow-motion ramp all go through currTimeScale, so
 * a paused level keeps the scale it must return to. Other components reach the instance through
 * the static Instance field or GetLevelEnemies.
 */
using UnityEngine;

public class LevelEnemies : MonoBehaviour {

    /// <summary>
    /// Awake assigns this field. GetLevelEnemies fills it with a scene search only when it is still
    /// null.
    /// </summary>
    public static LevelEnemies Instance = null;

    /// <summary>
    /// Holds the enemies that AddEnemy accepted because their MarkAsEnemy flag was set. Its order
    /// matters: ShowMapItems pairs minimap marks with enemies by position, and GetNextEnemy cycles
    /// targets in this order.
    /// </summary>
    protected System.Collections.Generic.List<EnemyAttributes>  lstCommon = null;
    /// <summary>
    /// Holds non-enemy objects registered through AddItem. The targeting searches consider them
    /// only when one of their renderers is visible.
    /// </summary>
    protected System.Collections.Generic.List<GameObject>       targetableObj = null;
    private int enemyListShows = 0;
    
    protected GameObject  player;
    /// <summary>
    /// Reads the component again on each access and returns null while no character has been made
    /// the player.
    /// </summary>
    protected PlayerBehaviour pBehaviour {
        get { if (PlayerGObj == null) { return null; } return PlayerGObj.GetComponent<PlayerBehaviour>(); }
    }

    public bool playerHasControl {
        get { return playerCanControl; }
    }

    public bool bEnemiesPaused;

    /// <summary>
    /// Holds the scale the game returns to when unpausing. Pause writes 0 to Time.timeScale but
    /// leaves this value alone, and SetRampTimeScale updates only this value while paused.
    /// </summary>
    private float currTimeScale = 1; 
        
    public GameObject       PlayerGObj {
        get { return player; }
    }
    public PlayerAnimationController	playerInfo {
        get { return PlayerGObj.GetComponent<PlayerAnimationController>(); }
    }
    public float maxTargetRangedDistance = 50;
    public float maxTargetMeleeDistance = 8;
    public GameObject pauseMenu;
    public GameObject deathMenu;
    public GameObject cheatsMenu;
    public GameObject padMenuPrefab;
    public GameObject screenFader;
    public Transform baseCamera;
    public GameObject playerBar;
    public GameObject bossBar;
    public GameObject textGui;
    public GameObject inventory;

    public string[] loadingScreens;
    public E_PSwitchs[] loadingSwitchs;
    public int[] loadingSwitchValues;
    public SwitchValue[] loadingSwitchValueOperations;
    public Transform forcedSecondaryCamTarget;

    public PlayerNames playerPoisoned = PlayerNames.None;
    public float poisonDamage = 20;

    public float baseHPRegen = 20;
    public float baseKiRegen = 20;
    public float baseZeonRegen = 20;

    public Color enemiesTextColor = new Color(0.85f, 0.84f, 0.72f);

    public AudioClip[] endWaveSounds;

    public Transform spawnPos;

    public bool reloadFullHP = false;
    private bool bPaused = false;
    public bool isMenu = false;

    protected bool usingPad = false;

    public Material alternativeBearerTrail;

    public bool chargeHasMassiveGravity = false;

    public LayerMask enemiesLayer;
    public LayerMask enemiesWithoutAlwaysLayer;

    public bool updateMap = true;
    public Transform mapTexture;
    public Transform playerArrow;
    public GameObject enemyMark;
    /// <summary>
    /// Holds one instantiated mark for each listed enemy added while enemyMark was set. A mark is
    /// not tied to an enemy: RemoveFromList drops the last mark and ShowMapItems places the rest by
    /// list order.
    /// </summary>
    private GameObject[] enemiesMarks = null;
    /// <summary>
    /// Holds the world position of mapTexture's parent. Update refreshes it when the parent has
    /// moved more than one unit.
    /// </summary>
    private Vector3 zeroCoords = Vector3.zero;
    /// <summary>
    /// Holds mapTexture's starting offset from its parent. Adding it back when positioning keeps
    /// the texture's original layout while the player's x and z shift it.
    /// </summary>
    private Vector3 mapCoords = Vector3.zero;

    public AudioClip itemUsedSound;
    public AudioClip consumableOff;
    /// <summary>
    /// Holds the Time.time of the last consumable activation. The value -10 means idle, because the
    /// 0.75 second check in UseConsumable cannot pass for it at non-negative game times.
    /// </summary>
    public float usingItem = -10.0f;
    /// <summary>
    /// Remembers the slot being filled, so UseConsumable calls with a negative slot keep working on
    /// the same consumable.
    /// </summary>
    private int slotUsingItem = -1;

    /// <summary>
    /// The map key in Update is accepted only while this is 0. That branch sets it to 4 before
    /// opening the inventory.
    /// </summary>
    public int startMenuIn = 0;

    public Vector3 extraMapPos = Vector3.zero;
    public GameObject savingImage;
    public PlayerInsider[] floorColliders;
    public string[] floorNames;
    public GameObject[] floorMinimaps;

    public Animator levelTitle;
    public string zoneName = "Arcane";
    public string levelName;
    public UILabel titleLabel;
    public UILabel subtitleLabel;
    public E_PSwitchs showTitleSwitch = E_PSwitchs.PS_NULL;
    public int switchStateNeeded = 1;

    public ConversationModelsPool[] conversationModels;
    private bool conversationModelsHidden = false;

    private FadeManager fadeMgr = null;
    private BarManager barMgr = null;
    private TextManager txtMgr = null;
    private MouseCamera cam = null;

    private bool showMinimap = true;
    private bool playerCanControl = true;
    public bool loadedScreen = false;
    public GameObject specialBearerGob = null;
    public GameObject specialErgoGob = null;

    public float extraCritMult;
    public ChangeScene goMainMenu;

    private GameObject pauseMenuInstance;
    private GameObject inventoryInstance;
    private GameObject cheatsMenuInstance;
    private PersistentData pData;
    private DamageInfo poisonInfo;

    private int lastItemAdded = -1;
    /// <summary>
    /// The setter stops and restarts the named Shortcut2Item coroutine, so each new value gets a
    /// fresh 4 second window before it resets to -1. Stopping by name works only because the
    /// coroutine is also started by name.
    /// </summary>
    public int LastItem {
        get { return lastItemAdded; }
        set {
            StopCoroutine("Shortcut2Item");
            lastItemAdded = value;
            StartCoroutine("Shortcut2Item");
        }
    }

    public float levelShadowDistance = 320;
    /// <summary>
    /// Indexed by the current quality level in GetLevelShadowDistance, so it needs an entry for the
    /// highest quality level in use.
    /// </summary>
    public float[] shadowDistanceQualities = new float[] {-40, -20, 0, 20, 40};
    private bool CanPause = true;
    private float maxIntensity = 3.0f;
    private bool showingTitle = false;
    private bool deathMenuShown = false;
    /// <summary>
    /// Queue of priority cutscenes. Index 0 is the one GetCurrentCutscene reports. AddCutscene and
    /// RemoveCutscene keep it ordered.
    /// </summary>
    private InteractArea[] currentCuts = new InteractArea[0];

    private GameObject bearer = null;
    private GameObject ergo = null;

    /// <summary>
    /// These static fields survive scene loads. Awake fills each from persistent data only while it
    /// is null, so later levels reuse the first prefabs loaded.
    /// </summary>
    public static Transform bearerPrefab = null;
    public static Transform ergoPrefab = null;

    [HideInInspector]
    public EnemiesWave[] currentWaves;
    [HideInInspector]
    public EnemiesWave currentWave;
    [HideInInspector]
    public int tutorial = 0;

    public static LevelEnemies GetLevelEnemies() {
        if (Instance == null) {
            Instance = (LevelEnemies)FindObjectOfType(typeof(LevelEnemies));
        }
        return Instance;
    }

    private bool transformationAllowed = true;

    public bool PadConnected {
        get { return padConnected; }
    }

    private bool padConnected = true;

    /// <summary>
    /// Adds a quality-based offset to the level's shadow distance unless persistent data reports a
    /// console. With the defaults, quality level 0 gives 320 + (-40) = 280 and level 4 gives 360.
    /// pData is looked up lazily because Awake reads this before any other use.
    /// </summary>
    public float GetLevelShadowDistance {
        get { if (pData == null) { pData = PersistentData.FindPersistenData(); } return levelShadowDistance + (pData.console > 0 ? 0 : shadowDistanceQualities[QualitySettings.GetQualityLevel()]); }
    }

    /// <summary>
    /// The order here matters. The camera is fetched before the characters are spawned because
    /// SetErgo and SetBearer hand the active one to it. Both characters exist before
    /// RestartAtCheckPoint and the light lookup run.
    /// </summary>
    void Awake() {
        Instance = this;

        lstCommon = new System.Collections.Generic.List<EnemyAttributes>();
        targetableObj = new System.Collections.Generic.List<GameObject>();
        pData = PersistentData.FindPersistenData();
        UpdateZone();

        // Writes the shadow distance only when it differs from the computed one.
        if (QualitySettings.shadowDistance != GetLevelShadowDistance) {
            QualitySettings.shadowDistance = GetLevelShadowDistance;
        }
        barMgr = BarManager.FindBarManager();
        txtMgr = TextManager.FindTextManager();

        if (!isMenu) {
            cam = Camera.main.GetComponent<MouseCamera>();

            if (bearerPrefab == null) bearerPrefab = pData.GetBasePrefab(true).transform;
            if (ergoPrefab == null) ergoPrefab = pData.GetBasePrefab(false).transform;

            // The bearer is spawned first. Whichever of the two matches pData.usingBearer becomes
            // the player inside SetBearer or SetErgo, which pBehaviour needs before
            // RestartAtCheckPoint.
            SetBearer(SpawnPlayer(true));
            SetErgo(SpawnPlayer(false));
            pBehaviour.RestartAtCheckPoint();
            // Each character prefab needs a child named "ClosedZone Light" with a Light. The array
            // pairs them so Update and the TurnOn/TurnOff methods change both together, and
            // TurnOffPlayerLight(true) starts them dark.
            playerLights = new[] {bearer.transform.Find("ClosedZone Light").GetComponent<Light>(), ergo.transform.Find("ClosedZone Light").GetComponent<Light>()};

            TurnOffPlayerLight(true);
        }

        // Built once, so poisonDamage is read here and later changes to that field do not reach
        // the damage Update sends.
        poisonInfo = new DamageInfo(poisonDamage, AttackType.NONE, DamageType.TRUE, true);
        poisonInfo.showsDamage = false;
        pData.ReloadDeadMessengers();

        // The pause menu and the narration AudioSource are created only when a main camera exists.
        // Pause and the narration methods read narrationSource without a null check.
        if (Camera.main != null) {
            pauseMenuInstance = (GameObject)Instantiate(pauseMenu, Camera.main.transform.position, Camera.main.transform.rotation);
            GameObject newSource = new GameObject("Narration Source");
            newSource.transform.parent = Camera.main.transform;
            newSource.transform.localPosition = Vector3.zero;
            narrationSource = newSource.AddComponent<AudioSource>();
        }
        
        inventoryInstance = (GameObject)Instantiate(inventory);

        // Menu scenes start paused with pausing disabled, and Update returns at once for them.
        if (isMenu) {
            CanPause = false;
            bPaused = true;
        }
        else {
            bPaused = false;
        }

        // Records the parent position and the texture's offset, then applies the saved minimap
        // preference through BlockMinimap.
        if (mapTexture != null) {
            zeroCoords = mapTexture.transform.parent.position;
            mapCoords = mapTexture.transform.position - zeroCoords;
            BlockMinimap(!GameConfig.Instance.showMinimap);
        }
    }

    private AudioSource narrationSource;
    private AudioSource[] pausedAudios;

    private float artFadeIntensity = 0;
    private float artFadeThreshhold = 0;

    private bool minimapBlocked;

    void Start() {
        pData.SetCurrAntialiasing();
        pData.SetCurrMotionBlur();

        if (!isMenu) {
            // The title shows when no switch gates it, or when the gating switch passes
            // GreaterThan against switchStateNeeded. The subtitle key is "title" plus the
            // lowercased scene name.
            if (showTitleSwitch == E_PSwitchs.PS_NULL || pData.Switchs.GreaterThan(showTitleSwitch, this.switchStateNeeded)) {
                ShowLevelTitle(levelName, "title" + Application.loadedLevelName.ToLower());
            }
        }

        //Forzamos a la ventana de seleccion de habilidades si el jugador tiene puntos (esto evita problemas de si sale de los menus y entra otra vez)
        if (!isMenu && (pData.spherePoints > 0 || pData.spherePointsErgo > 0)) {
            txtMgr.unasignedPoints.SetActive(true);
        }

        // Schedules the floor minimap refresh that UpdateMinimapSoon performs half a second later.
        UpdateMinimap();
    }

    /// <summary>
    /// Always updates both labels with the translated text. The animation coroutine starts only
    /// when no title is already showing, so a second call during a showing title just replaces the
    /// text.
    /// </summary>
    public void ShowLevelTitle(string title, string subtitle) {
        titleLabel.text = TextManager.Translate(title);
        subtitleLabel.text = TextManager.Translate(subtitle);
        if (!showingTitle) {
            StartCoroutine(ShowLevelTitle());
        }
    }

    /// <summary>
    /// Waits until 0.25 seconds have passed while the player has control and pausing is allowed. It
    /// then enables the title animator and turns it off again once the animator leaves the "Level
    /// Name Animation" state.
    /// </summary>
    private System.Collections.IEnumerator ShowLevelTitle() {
        showingTitle = true;

        float totalTime = 0;
        do {
            yield return 0;
            // Time spent paused, in cutscenes or with control removed does not count toward the
            // 0.25 second delay.
            if (playerHasControl && CanPause) {
                totalTime += Time.deltaTime;
            }
        } while (totalTime < 0.25f);

        levelTitle.gameObject.SetActive(true);

        do {
            yield return 0;
        } while (AnimationController.isInState(levelTitle, "Base Layer.Level Name Animation"));

        levelTitle.gameObject.SetActive(false);

        showingTitle = false;
    }

    /// <summary>
    /// Registers a spawned enemy. The subwave, when given, ties it to a wave for the wave-filtered
    /// queries. Enemies whose MarkAsEnemy is false still get their health set but are not added to
    /// the list, the minimap or targeting.
    /// </summary>
    public void AddEnemy(GameObject newEnemy, SpawnPointSubWave subwave = null) {
        EnemyAttributes newEA = (EnemyAttributes)newEnemy.GetComponent(typeof(EnemyAttributes));
        if (subwave != null) {
            newEA.SubWave = subwave;
        }

        // Truncates full health to a whole number and copies it to current health, so 120.7
        // becomes 120 for both.
        newEA.FullHealth = newEA.Health = (int)newEA.FullHealth;

        if (newEA.MarkAsEnemy) {
            lstCommon.Add(newEA);
            if (enemyMark != null) {
                if (enemiesMarks == null) {
                    enemiesMarks = new GameObject[0];
                }
                // Grows the mark array by one and builds the new mark from the template's rotation
                // and scale under the player arrow's parent, so it moves with the minimap.
                System.Array.Resize(ref enemiesMarks, enemiesMarks.Length + 1);
                enemiesMarks[enemiesMarks.Length - 1] = Instantiate(enemyMark);
                enemiesMarks[enemiesMarks.Length - 1].transform.parent = playerArrow.transform.parent;
                enemiesMarks[enemiesMarks.Length - 1].SetActive(true);
                enemiesMarks[enemiesMarks.Length - 1].transform.rotation = enemyMark.transform.rotation;
                enemiesMarks[enemiesMarks.Length - 1].transform.localScale = enemyMark.transform.localScale;
                SetMapItem(enemiesMarks[enemiesMarks.Length - 1], newEA.transform);

            }
            if (newEA.targetOnSpawn) {
                this.SetTarget(newEA.transform);
            }
            // Re-applies the enemy pause to the whole list, so an enemy that appears while enemies
            // are paused also stops.
            if (bEnemiesPaused) {
                PauseEnemies();
            }
        }
    }

    /// <summary>
    /// Uses the same formula Update uses for mapTexture: the base plus offset, minus the player's
    /// world x and z. For a player at (10, 5, -4), the result is zeroCoords + mapCoords + (-10, 0,
    /// 4).
    /// </summary>
    public Vector3 GetPlayerMapPos() {
        return zeroCoords + mapCoords - new Vector3(PlayerGObj.transform.position.x, 0, PlayerGObj.transform.position.z);
    }

    public void ChangeLanguage() {
        foreach (EnemyAttributes ea in lstCommon) {
            ea.ChangeLanguage();
        }
    }

    public void RemoveEnemy(GameObject enemy) {
        RemoveFromList(enemy);
        Destroy(enemy);
    }

    /// <summary>
    /// Removes the enemy from the list and destroys its minibar. It then drops the last map mark
    /// rather than the enemy's own, and ShowMapItems re-places the remaining marks by list order so
    /// the count still matches.
    /// </summary>
    public void RemoveFromList(GameObject enemy) {
        EnemyAttributes ea = enemy.GetComponent<EnemyAttributes>();
        lstCommon.Remove(ea);
        if (ea.minibarRef != null) {
            Destroy(ea.minibarRef.gameObject);
        }
        if (enemiesMarks != null && enemiesMarks.Length > 0) {
            Destroy(enemiesMarks[enemiesMarks.Length - 1].gameObject);
            System.Array.Resize(ref enemiesMarks, enemiesMarks.Length - 1);
            ShowMapItems();
        }
    }

    public void AddItem(GameObject targetableItem) {
        targetableObj.Add(targetableItem);
    }

    public void RemoveItem(GameObject targetableItem) {
        targetableObj.Remove(targetableItem);
        Destroy(targetableItem);
    }

    /// <summary>
    /// Picks a random teleport point under the given wave, or under currentWave when null. A
    /// requiredValue of -1 accepts any point. Returns Vector3.zero when there is no wave or no
    /// matching point.
    /// </summary>
    public Vector3 RandomTpPoint(EnemiesWave wave, int requiredValue) {
        TeleportPoint tpPoint = null;
        if (wave == null) {
            wave = currentWave;
        }
        if (wave != null) {
            TeleportPoint[] tpPoints = wave.GetComponentsInChildren<TeleportPoint>();
            if (tpPoints != null) {
                int idx = 0;
                // The loop keeps drawing until it finds a point with the required value. It only
                // runs when at least one point has that value.
                if (tpPoints.Length > 0 && (requiredValue == -1 || System.Array.Exists(tpPoints, p => p.specialValue == requiredValue))) {
                do {
                    idx = Random.Range(0, tpPoints.Length);
                } while (requiredValue != -1 && tpPoints[idx].specialValue != requiredValue);
                tpPoint = tpPoints[idx];
                }
            }
        }
        return getRandomTpPos(tpPoint);
    }

    /// <summary>
    /// Compares straight-line distances from fromHere. Returns Vector3.zero when no matching point
    /// lies farther than minDist or no wave is available.
    /// </summary>
    public Vector3 NearestTpPoint(Transform fromHere, EnemiesWave wave, int requiredValue, float minDist) {
        TeleportPoint tpPoint = null;
        if (wave == null) {
            wave = currentWave;
        }
        if (wave != null) {
            TeleportPoint[] tpPoints = wave.GetComponentsInChildren<TeleportPoint>();
            float distance = 0;
            foreach (TeleportPoint tpPointTmp in tpPoints) {
                if (requiredValue == -1 || tpPointTmp.specialValue == requiredValue) {
                    float tpPointDistance = Vector3.Distance(fromHere.position, tpPointTmp.transform.position);
                    // Only points beyond minDist count; the nearest of them is kept.
                    if ((tpPoint == null || tpPointDistance < distance) && tpPointDistance > minDist) {
                        tpPoint = tpPointTmp;
                        distance = tpPointDistance;
                    }
                }
            }
        }
        return getRandomTpPos(tpPoint);
    }

    /// <summary>
    /// Returns an index into the wave's TeleportPoint children, not a position; GetAnotherPointPos
    /// turns it into one. When there is no wave or no other matching point, the last index comes
    /// back unchanged.
    /// </summary>
    public int AnotherTpPoint(int lastTpPoint, EnemiesWave wave, int requiredValue) {
        int newPos = lastTpPoint;

        if (wave == null) {
            wave = currentWave;
        }
        if (wave != null) {
            TeleportPoint[] newTpPoints = wave.GetComponentsInChildren<TeleportPoint>();
            if (newTpPoints.Length > 1 && System.Array.Exists(newTpPoints, p => System.Array.IndexOf(newTpPoints, p) != lastTpPoint && (requiredValue == -1 || p.specialValue == requiredValue))) {
                // With another point that matches, the loop retries until it finds an index
                // different from the last one that also matches the required value.
                while (newPos == lastTpPoint || requiredValue != -1 && newTpPoints[newPos].specialValue != requiredValue) {
                    newPos = Random.Range(0, newTpPoints.Length);
                }
            }
        }

        return newPos;
    }

    /// <summary>
    /// Expects newTpPoint to be an index from AnotherTpPoint for the same wave, because it indexes
    /// the child array directly. It returns Vector3.zero only when no wave is available.
    /// </summary>
    public Vector3 GetAnotherPointPos(int newTpPoint, EnemiesWave wave) {
        if (wave == null) {
            wave = currentWave;
        }
        if (wave != null) {
            TeleportPoint[] newTpPoints = wave.GetComponentsInChildren<TeleportPoint>();
            return getRandomTpPos(newTpPoints[newTpPoint]);
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Keeps the matching point with the greatest distance from fromHere. The first match seeds the
    /// search, so a single matching point is returned however close it is.
    /// </summary>
    public Vector3 FarestTpPoint(Transform fromHere, EnemiesWave wave, int requiredValue) {
        TeleportPoint tpPoint = null;
        if (wave == null) {
            wave = currentWave;
        }
        if (wave != null) {
            TeleportPoint[] tpPoints = wave.GetComponentsInChildren<TeleportPoint>();
            float distance = 0;
            foreach (TeleportPoint tpPointTmp in tpPoints) {
                if (requiredValue == -1 || tpPointTmp.specialValue == requiredValue) {
                    float tpPointDistance = Vector3.Distance(fromHere.position, tpPointTmp.transform.position);
                    if (tpPoint == null || tpPointDistance > distance) {
                        tpPoint = tpPointTmp;
                        distance = tpPointDistance;
                    }
                }
            }
        }
        return getRandomTpPos(tpPoint);
    }

    /// <summary>
    /// Offsets x and z each by a random amount between 0 and allowedDistance, so results fall in a
    /// square on the positive side of the point. With allowedDistance 2 at (10, 0, 5), x lands in
    /// 10..12, y stays 0 and z in 5..7.
    /// </summary>
    private Vector3 getRandomTpPos(TeleportPoint tpPoint) {
        if (tpPoint == null) {
            return Vector3.zero;
        }
        return new Vector3(tpPoint.transform.position.x + Random.Range(0, tpPoint.allowedDistance), tpPoint.transform.position.y, tpPoint.transform.position.z + Random.Range(0, tpPoint.allowedDistance));
    }

    public void DestroyAllEnemies() {
        DestroyAllEnemies((EnemiesWave)null);
    }

    public void DestroyAllEnemies(EnemiesWave wave) {
        DestroyAllEnemies(EnemyListType.CommonList, wave);
        DestroyAllEnemies(EnemyListType.EyesList, wave);
        DestroyAllEnemies(EnemyListType.SwordList, wave);
    }

    public void KillAllEnemies() {
        KillAllEnemies((EnemiesWave)null);
    }

    public void KillAllEnemies(EnemiesWave wave) {
        KillAllEnemies(EnemyListType.CommonList, wave);
        KillAllEnemies(EnemyListType.EyesList, wave);
        KillAllEnemies(EnemyListType.SwordList, wave);
    }

    /// <summary>
    /// A null wave matches every living enemy. With a wave given, enemies without a SubWave are
    /// skipped. Matches get the InstantDespawn message.
    /// </summary>
    public void DestroyAllEnemies(EnemyListType listType, EnemiesWave wave) {
        foreach (EnemyAttributes enemy in lstCommon) {
            if (!enemy.IsDead) {
                if (wave == null || (enemy.SubWave != null && enemy.SubWave.GetWave == wave)) {
                    enemy.gameObject.SendMessage("InstantDespawn");
                }
            }
        }
    }

    /// <summary>
    /// Uses the same wave filter as DestroyAllEnemies, but sends Kamikaze to each matching living
    /// enemy.
    /// </summary>
    public void KillAllEnemies(EnemyListType listType, EnemiesWave wave) {
        foreach (EnemyAttributes enemy in lstCommon) {
            if (!enemy.IsDead) {
                if (wave == null || (enemy.SubWave != null && enemy.SubWave.GetWave == wave)) {
                    enemy.gameObject.SendMessage("Kamikaze");
                }
            }
        }
        lstCommon.Clear();
    }

    public bool AliveEnemies(EnemiesWave wave) {
        foreach (EnemyAttributes enemy in lstCommon) {
            // Alive enemies with no SubWave are skipped.
            if (enemy != null && !enemy.IsDead && enemy.SubWave != null && enemy.SubWave.GetWave == wave) {
                return true;
            }
        }
        return false;
    }

    public int CountEnemies() {
        return lstCommon.Count;
    }

    /// <summary>
    /// Counts listed enemies that carry a component of the given type. Dead enemies still in the
    /// list are included.
    /// </summary>
    public int CountEnemies(System.Type enemyType) {
        int suma = 0;
        foreach (EnemyAttributes enemy in lstCommon) {
            if (enemy.GetComponent(enemyType)) {
                suma++;
            }
        }
        return suma;
    }

    ///<summary> Ignora la colisión entre los cuerpos de los enemigos.  </summary>
    public void IgnoreCollisionBetweenEnemies(GameObject srcGObj, bool bIgnore) {
        Collider srcCol = srcGObj.GetComponent<Collider>();
        foreach (EnemyAttributes enemy in lstCommon) {
            // Skips the source's own collider, because a collider cannot ignore itself.
            if (enemy.GetComponent<Collider>() != srcCol) {
                Physics.IgnoreCollision(enemy.GetComponent<Collider>(), srcCol, bIgnore);
            }
        }
    }

    /// <summary>
    /// Returns true when another listed enemy is at least as close to the player as searchEnemy and
    /// within searchEnemy's player distance of it. Example: searchEnemy at distance 6, another
    /// enemy at 4 from the player and 5 from searchEnemy gives true.
    /// </summary>
    public bool CheckOtherClose(GameObject searchEnemy) {
        Vector3 posPlayer = this.PlayerGObj.transform.position;

        float myDist = Vector3.Distance(searchEnemy.transform.position, posPlayer);
        foreach (EnemyAttributes enemy in lstCommon) {
            GameObject gobEnemy = enemy.gameObject;
            if (gobEnemy == searchEnemy) continue;

            float theirDist = Vector3.Distance(gobEnemy.transform.position, posPlayer);
            float enemyEnemy = Vector3.Distance(gobEnemy.transform.position, searchEnemy.transform.position);

            if ((myDist >= theirDist) && (enemyEnemy <= myDist)) {
                return true;
            }
        }
        return false;
    }

    public bool UsingPad {
        get { return usingPad; }
    }
    public void UsePad() { usingPad = true; }
    public void UseMouse() { usingPad = false; }

    public void TogglePause() {
        Pause(! bPaused);
    }

    public bool IsPaused {
        get { return bPaused; }
    }

    public void ForcePause() {
        bPaused = true;
    }

    /// <summary>
    /// Does nothing when the state already matches, so repeated calls do not pause sounds twice.
    /// Pausing sets the time scale to 0 and pauses sounds. Unpausing restores currTimeScale and the
    /// sounds. Either way, the whole bar GUI is shown or hidden.
    /// </summary>
    public void Pause(bool b) {
        if (this.bPaused != b) {
            this.bPaused = b;
            Time.timeScale = b ? 0.0f : currTimeScale;

            if (b) {
                // A narration that has finished playing drops its clip now.
                if (!narrationSource.isPlaying) {
                    RemoveNarrationClip();
                }
                // Started by name so RestoreSounds can stop it by name if unpausing happens first.
                StartCoroutine("FadeOutSounds");
            }
            else {
                RestoreSounds();
            }
            ShowBars(!b, true);
        }
    }

    /// <summary>
    /// With shutdownCameraGui, the parent of the player bar is toggled, hiding everything under it.
    /// Otherwise the two bars are set separately, and the boss bar turns on only while the bar
    /// manager reports an active boss.
    /// </summary>
    public void ShowBars(bool newState, bool shutdownCameraGui) {
        if (shutdownCameraGui) {
            playerBar.transform.parent.gameObject.SetActive(newState);
        }
        else {
            playerBar.SetActive(newState);
            bossBar.SetActive(newState && barMgr.IsBossActive());
        }
    }

    /// <summary>
    /// Deactivates each child of the base camera and then the camera object itself. LoadingScreen
    /// calls this after placing its screen.
    /// </summary>
    public void ShutdownGui() {
        for (int i = 0; i < baseCamera.childCount; i++) {
            baseCamera.GetChild(i).gameObject.SetActive(false);
        }
        baseCamera.gameObject.SetActive(false);
    }

    /// <summary>
    /// Pauses each playing, active and enabled AudioSource except the music handler's own, and
    /// appends it to pausedAudios for RestoreSounds. The music keeps playing through the pause.
    /// </summary>
    private System.Collections.IEnumerator FadeOutSounds() {
        AudioSource[] allAudios = (AudioSource[])GameObject.FindObjectsOfType(typeof(AudioSource));
        AudioSource musicSrc = MusicHandler.GetMusicHandler().GetComponent<AudioSource>();
        foreach (AudioSource audioSrc in allAudios) {
            if (audioSrc != musicSrc && audioSrc.isPlaying && audioSrc.gameObject.activeSelf && audioSrc.enabled) {
                audioSrc.Pause();

                if (pausedAudios == null) {
                    pausedAudios = new AudioSource[0];
                }
                System.Array.Resize<AudioSource>(ref pausedAudios, pausedAudios.Length+1);
                pausedAudios[pausedAudios.Length-1] = audioSrc;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Resumes the sources recorded by FadeOutSounds, skipping any destroyed since, and then
    /// empties the record so a later pause starts fresh.
    /// </summary>
    private void RestoreSounds() {
        StopCoroutine("FadeOutSounds");

        if (pausedAudios != null) {
            foreach (AudioSource audioSrc in pausedAudios) {
                if (audioSrc != null) {
                    audioSrc.Play();
                }
            }
        }

        pausedAudios = new AudioSource[0];
    }


    /// <summary>
    /// Eases the time scale from 1 to timeScale over startLerp real seconds, holds it for duration,
    /// then eases back to 1 over endLerp. A non-positive ramp length jumps straight to its end
    /// value.
    /// </summary>
    public void BulletTime(float timeScale, float startLerp, float duration, float endLerp) {
        StartCoroutine(bulletTime(timeScale, startLerp, duration, endLerp));
    }

    private System.Collections.IEnumerator bulletTime(float timeScale, float startLerp, float duration, float endLerp) {
        float lerpScale = 1;
        float startedAt = Time.realtimeSinceStartup;

        if (startLerp > 0) {
            while (lerpScale != timeScale) {
                // Uses realtimeSinceStartup so the ramp still advances when the time scale is very
                // low. Example: timeScale 0.2 and startLerp 0.5 give 0.6 after 0.25 real seconds.
                // Lerp clamps past 1, which lands exactly on timeScale and ends the loop.
                lerpScale = Mathf.Lerp(1, timeScale, (Time.realtimeSinceStartup - startedAt) / startLerp);
                SetRampTimeScale(lerpScale);

                yield return 0;
            }
        }
        else {
            lerpScale = timeScale;
            SetTimeScale(timeScale);
        }

        // WaitForSeconds counts scaled time, so at a scale of 0.2 a duration of 1 lasts about 5
        // real seconds.
        yield return new WaitForSeconds(duration);

        startedAt = Time.realtimeSinceStartup;
        if (endLerp > 0) {
            while (lerpScale != 1) {
                lerpScale = Mathf.Lerp(timeScale, 1, (Time.realtimeSinceStartup - startedAt) / endLerp);
                SetRampTimeScale(lerpScale);

                yield return 0;
            }
        }
        else {
            SetTimeScale(1);
        }
    }

    /// <summary>
    /// Stores the scale as the value to return to after unpausing, and also applies it at once.
    /// </summary>
    public void SetTimeScale(float newScale) {
        currTimeScale = newScale;
        Time.timeScale = newScale;
    }

    public float GetTimeScale() {
        return currTimeScale;
    }

    /// <summary>
    /// While paused, only the stored scale changes, so a bullet-time or slow-down ramp running
    /// under the pause menu does not start the game moving. The new scale takes effect on unpause.
    /// </summary>
    private void SetRampTimeScale(float newScale) {
        if (bPaused && Time.timeScale == 0) {
            currTimeScale = newScale;
        }
        else {
            SetTimeScale(newScale);
        }
    }

    /// <summary>
    /// Creates the fader lazily on first use. A positive duration disables pausing, and only a
    /// later call with a negative duration re-enables it and hides the fader, so the two calls must
    /// come in pairs.
    /// </summary>
    public System.Collections.IEnumerator Fade(float duration, float previousWait, Color fadeColor) {
        if (fadeMgr == null) {
            GameObject fadeGob = (GameObject)Instantiate(screenFader);
            fadeMgr = fadeGob.GetComponentInChildren<FadeManager>();
        }

        fadeMgr.SetColor(fadeColor);
        if (!fadeMgr.transform.parent.gameObject.activeSelf) {
            fadeMgr.transform.parent.gameObject.SetActive(true);
        }

        if (duration > 0) {
            CanPause = false;
        }
        fadeMgr.Duration = duration;
        fadeMgr.previousWait = previousWait;
        yield return StartCoroutine(fadeMgr.Fade());

        if (duration < 0) {
            CanPause = true;
            fadeMgr.transform.parent.gameObject.SetActive(false);
        }
    }

    public void ArtisticFadeIn() {
        StartCoroutine(ArtisticFade(-1, 0, true));
    }

    public void ArtisticFadeInDontRestorePause() {
        StartCoroutine(ArtisticFade(-1, 0, false));
    }

    public void ArtisticFadeOut() {
        StartCoroutine(ArtisticFade(1, 0, true));
    }

    public void ArtisticFadeOutRomeo() {
        cam.SendMessage("ArtisticFade", 1.0f);
    }
    public void ArtisticFadeInRomeo() {
        cam.SendMessage("ArtisticFade", -1.0f);
    }


    /// <summary>
    /// Waits previousWait seconds, asks the camera to fade, then waits the absolute duration. With
    /// modifyPause set, a positive duration locks pausing and a negative one unlocks it after the
    /// wait.
    /// </summary>
    public System.Collections.IEnumerator ArtisticFade(float duration, float previousWait, bool modifyPause) {
        yield return new WaitForSeconds(previousWait);
        if (modifyPause && duration > 0) {
            CanPause = false;
        }
        cam.SendMessage("ArtisticFade", duration);

        yield return new WaitForSeconds(Mathf.Abs(duration));
        if (modifyPause && duration < 0) {
            CanPause = true;
        }
    }

    /// <summary>
    /// Works like ArtisticFade without the initial wait or the modifyPause switch. isTerrenal picks
    /// which of the two camera messages is sent.
    /// </summary>
    public System.Collections.IEnumerator MalachiArtisticFade(float duration, bool isTerrenal) {
        if (duration > 0) {
            CanPause = false;
        }
        if (isTerrenal) {
            cam.SendMessage("MalachiArtisticFadeTerrenal", duration);
        }
        else {
            cam.SendMessage("MalachiArtisticFadeSpiritual", duration);
        }

        yield return new WaitForSeconds(Mathf.Abs(duration));
        if (duration < 0) {
            CanPause = true;
        }
    }

    /// <summary>
    /// Runs its body only once per level instance, guarded by deathMenuShown. It blocks and forces
    /// the pause state, fades the level, hides the GUI and lock-on, and hands fadeWait to the new
    /// death menu.
    /// </summary>
    public void DeathSlow(float fadeWait) {
        if (!deathMenuShown) {
            deathMenuShown = true;
            CanPause = false;
            ForcePause();
            FadeOutLevel();
            ShowBars(false, true);
            HideLockOn();
            GameObject go = (GameObject)Instantiate(deathMenu);
            go.GetComponentInChildren<UIDeathIntergate>().fadeWait = fadeWait;
        }
    }

    /// <summary>
    /// Sets bEnemiesPaused so AddEnemy also stops enemies that spawn later.
    /// </summary>
    public void PauseEnemies() {
        bEnemiesPaused = true;
        PauseList(lstCommon, false);
    }

    /// <summary>
    /// Freezes enemies, fades the level music when a handler exists, and takes control away from
    /// the player.
    /// </summary>
    public void FadeOutLevel() {
        PauseEnemies();
        MusicHandler musicHdlr = MusicHandler.GetMusicHandler();
        if (musicHdlr) {
            musicHdlr.FadeOutLevel();
        }
        musicHdlr = null;	// force refreshing

        StopControl();
    }
    
    public void ReanimeEnemies() {
        bEnemiesPaused = false;
        PauseList(lstCommon, true);
    }

    /// <summary>
    /// Assigns bPause straight to each IA's CanControl. PauseEnemies passes false to freeze and
    /// ReanimeEnemies passes true to free. Each listed enemy must carry an IA component.
    /// </summary>
    protected void PauseList(System.Collections.Generic.List<EnemyAttributes> list, bool bPause) {
        foreach (EnemyAttributes ea in list) {
            if (ea != null) {
                IA script = ea.GetComponent<IA>();
                script.CanControl = bPause;
                script.StopMovement();
            }
        }
    }

    /// <summary>
    /// Also marks each enemy temporarily invulnerable while hidden. RestoreMeshEnemies clears the
    /// flag again.
    /// </summary>
    public void HideMeshEnemies() {
        foreach (EnemyAttributes ea in lstCommon) {
            ea.temporalInvulnerability = true;
            ea.GetComponent<IA>().HideMesh();
        }
    }

    public void RestoreMeshEnemies() {
        foreach (EnemyAttributes ea in lstCommon) {
            ea.temporalInvulnerability = false;
            ea.GetComponent<IA>().RestoreMesh();
        }
    }

    public bool playerHardHurt() {	return playerInfo.inHardHurt();	}

    /// <summary>
    /// Logs each listed enemy with a counter that rises per call, so separate dumps can be told
    /// apart in the log.
    /// </summary>
    private void listEnemies() {
        int numShow = enemyListShows;
        enemyListShows++;
        foreach (EnemyAttributes enemy in lstCommon) {
            Debug.Log("Enemigo en lista: " + enemy.name + "; Show: " + numShow + "; in Wave: " + (enemy.SubWave != null ? enemy.SubWave.GetWave.name : "null"));
        }
    }

    public Transform GetClosestEnemy(Transform fromHere) {
        return GetClosestEnemy(fromHere, true);
    }

    public Transform GetClosestVulnerableEnemy(Transform fromHere) {
        return GetClosestEnemy(fromHere, false);
    }

    public Transform GetClosestEnemy(Transform fromHere, bool alsoInvulnerable) {
        return GetClosestEnemy(fromHere, alsoInvulnerable, Mathf.Infinity);
    }

    public Transform GetClosestEnemy(Transform fromHere, bool alsoInvulnerable, float closestDistance) {
        return GetClosestEnemy(fromHere, alsoInvulnerable, closestDistance, false);
    }

    public Transform GetClosestEnemy(Transform fromHere, bool alsoInvulnerable, float closestDistance, bool onlyIfVisible) {
        return GetClosestEnemy(fromHere, alsoInvulnerable, closestDistance, onlyIfVisible, false);
    }

    public Transform GetClosestEnemy(Transform fromHere, bool alsoInvulnerable, float closestDistance, bool onlyIfVisible, bool onlyIfLockable) {
        // When the distance cap equals maxTargetMeleeDistance, the distance filter is requested
        // automatically.
        return GetClosestEnemy(fromHere, alsoInvulnerable, closestDistance, onlyIfVisible, onlyIfLockable, closestDistance == maxTargetMeleeDistance);
    }

    public Transform GetClosestEnemy(Transform fromHere, bool alsoInvulnerable, float closestDistance, bool onlyIfVisible, bool onlyIfLockable, bool onlyIfInDistance) {
        return GetClosestEnemy(fromHere, alsoInvulnerable, closestDistance, onlyIfVisible, onlyIfLockable, onlyIfInDistance, false);
    }

    /// <summary>
    /// Compares one candidate against the best so far and returns the winner. closestDistance is
    /// passed by reference, so it caps the search and also records the best distance found. Enemies
    /// with weak spots are measured to each usable weak spot rather than to their body.
    /// </summary>
    private EnemyAttributes GetClosest(EnemyAttributes closestEnemy, EnemyAttributes enemy, Transform fromHere, bool alsoInvulnerable, ref float closestDistance, bool onlyIfVisible, bool onlyIfLockable, bool onlyIfInDistance) {
        onlyIfInDistance = true;    // esto fuerza el mostrar mejor la habilidad de blindar

        if (enemy != null) {
            bool visible = !onlyIfVisible || enemy.isVisible;
            // Dead enemies are rejected. Invulnerable ones are rejected unless alsoInvulnerable.
            // With onlyIfVisible an enemy must be visible, and with onlyIfLockable it must report
            // Lockable.
            if (!enemy.IsDead && (!enemy.bIsInvulnerable || alsoInvulnerable) && visible && (!onlyIfLockable || enemy.Lockable())) {
                WeakSpot[] weakSpots = enemy.GetIA.weakSpots;

                if (weakSpots.Length > 0) {
                    foreach (WeakSpot weakSpot in weakSpots) {
                        if (weakSpot != null) {
                            if ((!onlyIfLockable || !weakSpot.blockedSpot)) {
                                if (closestEnemy == null) {
                                    // With onlyIfInDistance forced true above, the first candidate
                                    // is accepted only when it is nearer than the current cap.
                                    if (!onlyIfInDistance || Vector3.Distance(weakSpot.transform.position, fromHere.position) < closestDistance) {
                                        closestEnemy = enemy;
                                        closestDistance = Vector3.Distance(weakSpot.transform.position, fromHere.position);
                                    }
                                }
                                // A nearer candidate wins only against a pick with the same
                                // visibility, while a visible candidate replaces an invisible pick
                                // regardless of distance. An invisible enemy at 3 therefore loses
                                // to a visible one at 9.
                                if (Vector3.Distance(weakSpot.transform.position, fromHere.position) < closestDistance && (closestEnemy == null || closestEnemy.isVisible == enemy.isVisible) || closestEnemy != null && !closestEnemy.isVisible && enemy.isVisible) {
                                    closestEnemy = enemy;
                                    closestDistance = Vector3.Distance(weakSpot.transform.position, fromHere.position);
                                }
                            }
                        }
                    }
                }
                else {
                    if (closestEnemy == null) {
                        if (!onlyIfInDistance || Vector3.Distance(enemy.transform.position, fromHere.position) < closestDistance) {
                            closestEnemy = enemy;
                            closestDistance = Vector3.Distance(enemy.transform.position, fromHere.position);
                        }
                    }
                    if (Vector3.Distance(enemy.transform.position, fromHere.position) < closestDistance && (closestEnemy == null || closestEnemy.isVisible == enemy.isVisible) || closestEnemy != null && !closestEnemy.isVisible && enemy.isVisible) {
                        closestEnemy = enemy;
                        closestDistance = Vector3.Distance(enemy.transform.position, fromHere.position);
                    }
                }
            }
        }
        return closestEnemy;
    }

    /// <summary>
    /// Searches in tiers. With batmanPreference, the enemies in the player's first cube are tried,
    /// then the second, then the third. The full enemy list is used only if no tier produced a
    /// pick. The first tier with a result ends the search.
    /// </summary>
    public Transform GetClosestEnemy(Transform fromHere, bool alsoInvulnerable, float closestDistance, bool onlyIfVisible, bool onlyIfLockable, bool onlyIfInDistance, bool batmanPreference) {
        float initialClosestDistance = closestDistance;
        EnemyAttributes closestEnemy = null;
        if (batmanPreference && closestEnemy == null) {
            foreach (EnemyAttributes enemy in playerInfo.EnemiesInCube1()) {
                closestEnemy = GetClosest(closestEnemy, enemy, fromHere, alsoInvulnerable, ref closestDistance, onlyIfVisible, onlyIfLockable, onlyIfInDistance);
            }
            if (closestEnemy == null) {
                foreach (EnemyAttributes enemy in playerInfo.EnemiesInCube2()) {
                    closestEnemy = GetClosest(closestEnemy, enemy, fromHere, alsoInvulnerable, ref closestDistance, onlyIfVisible, onlyIfLockable, onlyIfInDistance);
                }
                if (closestEnemy == null) {
                    foreach (EnemyAttributes enemy in playerInfo.EnemiesInCube3()) {
                        closestEnemy = GetClosest(closestEnemy, enemy, fromHere, alsoInvulnerable, ref closestDistance, onlyIfVisible, onlyIfLockable, onlyIfInDistance);
                    }
                }
            }
        }
        if (closestEnemy == null) {
            foreach (EnemyAttributes enemy in lstCommon) {
                closestEnemy = GetClosest(closestEnemy, enemy, fromHere, alsoInvulnerable, ref closestDistance, onlyIfVisible, onlyIfLockable, onlyIfInDistance);
            }
        }

        // For an enemy with weak spots, the returned transform is its best weak spot. That spot is
        // chosen against the original distance cap, because closestDistance has already been
        // lowered by the search.
        if (closestEnemy != null) {
            IA closestIA = closestEnemy.GetIA;
            if (closestIA.weakSpots.Length > 0) {
                return GetClosestWeakSpot(fromHere, closestIA.weakSpots, initialClosestDistance, onlyIfLockable);
            }
            else {
                return closestEnemy.transform;
            }
        }

        // Reached only when no enemy qualified. Visible targetable objects nearer than the cap are
        // then considered, and the nearest is returned, or null.
        Transform closestObj = null;
        foreach (GameObject obj in targetableObj) {
            if (IsVisible(obj) && Vector3.Distance(obj.transform.position, fromHere.position) < closestDistance) {
                closestObj = obj.transform;
                closestDistance = Vector3.Distance(obj.transform.position, fromHere.position);
            }
        }
        return closestObj;
    }

    /// <summary>
    /// A spot replaces the current best when it has higher priority and lies within maxDistance, or
    /// at least equal priority and is nearer, or is nearer while the best lies outside maxDistance.
    /// Example: A (priority 1, distance 5) and B (priority 2, distance 7) with maxDistance 10 picks
    /// B; with maxDistance 6 it keeps A.
    /// </summary>
    private Transform GetClosestWeakSpot(Transform fromHere, WeakSpot[] weakSpots, float maxDistance, bool onlyIfLockable) {
        WeakSpot closestWeakSpot = null;
        float closestWeakDistance = 0;
        foreach (WeakSpot weakSpot in weakSpots) {
            if (weakSpot != null) {
                if (!onlyIfLockable || !weakSpot.blockedSpot) {
                    float newWeakDistance = Vector3.Distance(weakSpot.transform.position, fromHere.position);
                    if (closestWeakSpot == null) {
                        closestWeakSpot = weakSpot;
                        closestWeakDistance = newWeakDistance;
                    }
                    if ((weakSpot.priority > closestWeakSpot.priority && newWeakDistance < maxDistance) || (weakSpot.priority >= closestWeakSpot.priority && newWeakDistance < closestWeakDistance) || (newWeakDistance < closestWeakDistance && closestWeakDistance >= maxDistance)) {
                        closestWeakSpot = weakSpot;
                        closestWeakDistance = newWeakDistance;
                    }
                }
            }
        }
        return closestWeakSpot.transform;
    }

    public Transform GetNextEnemy(Transform currTarget) {
        return GetNextEnemy(currTarget, null, Mathf.Infinity);
    }

    public Transform GetNextEnemy(Transform currTarget, Transform fromHereDistance, float maxDistance) {
        return GetNextEnemy(currTarget, fromHereDistance, maxDistance, false);
    }

    /// <summary>
    /// Moves the lock to the next target in a fixed cycle. It goes first through the remaining weak
    /// spots of the current body, then through later enemies in list order, then through visible
    /// targetable objects. It wraps to the first eligible enemy at the end. fromHereDistance and
    /// maxDistance limit candidates when given.
    /// </summary>
    public Transform GetNextEnemy(Transform currTarget, Transform fromHereDistance, float maxDistance, bool onlyIfLockable) {
        GameObject checkFirst = currTarget.gameObject;
        bool found = false;
        bool foundVisible = false;
        WeakSpot refWeakSpot = currTarget.GetComponent<WeakSpot>();

        // When the current target is a weak spot, the next non-blocked weak spot of the same body
        // in array order is returned. The body object becomes the reference for the enemy list.
        if (refWeakSpot != null) {
            checkFirst = refWeakSpot.bodyGob;
            IA enemyIA = refWeakSpot.bodyGob.GetComponent<IA>();
            if (!onlyIfLockable || enemyIA.enemyAttributes.Lockable()) {
                foreach (WeakSpot newWeakSpot in enemyIA.weakSpots) {
                    if (newWeakSpot != null) {
                        if (found) {
                            if (!onlyIfLockable || !newWeakSpot.blockedSpot) {
                                return newWeakSpot.transform;
                            }
                        }
                        if (newWeakSpot == refWeakSpot) {
                            found = true;
                        }
                    }
                }
            }
        }

        // found is set when the current body is reached, so the next eligible enemy after it is
        // returned. If the body is last, found stays true into the targetable loop, and the first
        // visible object there is chosen.
        Transform nextTarget = currTarget;
        found = false;
        foreach (EnemyAttributes ea in lstCommon) {
            if (found) {        // Solo la primera que lo cumpla
                if (!onlyIfLockable || ea.Lockable()) {
                    if (fromHereDistance == null || Vector3.Distance(fromHereDistance.position, ea.transform.position) <= maxDistance) {
                        nextTarget = GetTargetTransform(ea);
                        found = false;
                        foundVisible = true;
                        break;
                    }
                }
            }
            if (ea.gameObject == checkFirst) {
                found = true;
            }
        }
        // Only runs when no enemy was chosen. A current target that is itself a targetable object
        // also sets found here.
        if (!foundVisible) {
            foreach (GameObject targetObj in targetableObj) {   // Solo las visibles
                if (found && IsVisible(targetObj)) {
                    if (fromHereDistance == null || Vector3.Distance(fromHereDistance.position, targetObj.transform.position) <= maxDistance) {
                        nextTarget = targetObj.transform;
                        found = false;
                        foundVisible = true;
                        break;
                    }
                }
                if (targetObj == checkFirst) {
                    found = true;
                }
            }
        }
        // found still being true means the current target was seen but nothing came after it, so
        // the cycle wraps to the first eligible enemy. If the current target was in neither list,
        // currTarget is returned unchanged.
        if (found && !foundVisible) {
            foreach (EnemyAttributes ea in lstCommon) {     // Ya ñe es visible, pero hay que quitar al actual, así que le cogemos el primero que haya, en el peor de los casos, el mismo
                if (!onlyIfLockable || ea.Lockable()) {
                    if (fromHereDistance == null || Vector3.Distance(fromHereDistance.position, ea.transform.position) <= maxDistance) {
                        nextTarget = GetTargetTransform(ea);
                        break;
                    }
                }
            }
        }
        return nextTarget;
    }

    /// <summary>
    /// Chooses the next lock-on target from stick input in viewport space. Candidates are kept in a
    /// list sorted by score, with the current target at score 0 as the pivot. The item right after
    /// the current target is returned, wrapping to the start of the list.
    /// </summary>
    public Transform PadNextEnemy(Transform currTarget, Transform fromHereDistance, float xInput, float yInput) {
        WeakSpot refWeakSpot = currTarget.GetComponent<WeakSpot>();
        UnityEngine.Camera cam1 = cam.GetComponent<UnityEngine.Camera>();

        System.Collections.Generic.List<Transform> bestEnemies = new System.Collections.Generic.List<Transform>();
        System.Collections.Generic.List<float> bestDistances = new System.Collections.Generic.List<float>();

        float checkDistance = Mathf.Infinity;

        EnemyAttributes currEnemy = currTarget.GetComponent<EnemyAttributes>();
        // The current target's screen reference is, in order of preference: its weak spot's
        // targetPos, the weak spot itself, or its position plus the enemy centre, or one unit up
        // for non-enemies.
        Vector3 currPointViewport = cam1.WorldToViewportPoint(refWeakSpot != null ? refWeakSpot.targetPos != null ? refWeakSpot.targetPos.position : refWeakSpot.transform.position : currTarget.position + (currEnemy != null ? currEnemy.GetCenter() : Vector3.up));

        bestEnemies.Add(currTarget);
        bestDistances.Add(0);

        foreach (EnemyAttributes ea in lstCommon) {
            if (ea != null && ea.transform != currTarget && ea.Lockable()) {
                if (ea.weakSpots.Length > 0) {
                    foreach (WeakSpot currWS in ea.weakSpots) {
                        Vector3 checkPoint = currWS.targetPos != null ? currWS.targetPos.position : currWS.transform.position;
                        Vector3 checkPointViewport = cam1.WorldToViewportPoint(checkPoint);
                        float checkDistanceFromHere = Vector3.Distance(fromHereDistance.position, checkPoint);

                        if (currWS.transform != currTarget && !currWS.blockedSpot && checkDistanceFromHere <= maxTargetRangedDistance) {
                            // A candidate passes when it is on screen along each axis that has
                            // input and in front of the camera. Because && binds before ||, a
                            // candidate within melee distance passes even off screen or behind the
                            // camera.
                            if ((xInput != 0 && checkPointViewport.x > 0 && checkPointViewport.x < 1 || xInput == 0) && (yInput != 0 && checkPointViewport.y > 0 && checkPointViewport.y < 1 || yInput == 0) && checkPointViewport.z >= 0 || checkDistanceFromHere <= maxTargetMeleeDistance) {
                                float posX = xInput != 0 ? checkPointViewport.x - currPointViewport.x : 0;
                                float posY = yInput != 0 ? checkPointViewport.y - currPointViewport.y : 0;
                                float myDistanceFromTarget = 0;
                                bool sameDir = true;
                                // Scoring: a candidate against the stick on every axis with input
                                // gets a negative score and sorts before the pivot. One along the
                                // stick on every such axis scores the gap between |dx| and |dy|
                                // and sorts after it. Mixed cases score |dx|+|dy| after it.
                                // Mathf.Sign(0) is 1, so an axis without input is covered by its
                                // explicit zero check.
                                if ((Mathf.Sign(posX) != Mathf.Sign(xInput) || xInput == 0) && (Mathf.Sign(posY) != Mathf.Sign(yInput) || yInput == 0)) {
                                    myDistanceFromTarget = (Mathf.Abs(posX) + Mathf.Abs(posY)) * -1;
                                    sameDir = false;
                                }
                                else if ((Mathf.Sign(posX) == Mathf.Sign(xInput) || xInput == 0) && (Mathf.Sign(posY) == Mathf.Sign(yInput) || yInput == 0)) {
                                    myDistanceFromTarget = Mathf.Abs(posX) >= Mathf.Abs(posY) ? Mathf.Abs(posX) - Mathf.Abs(posY) : Mathf.Abs(posY) - Mathf.Abs(posX);
                                }
                                else {
                                    myDistanceFromTarget = Mathf.Abs(posX) + Mathf.Abs(posY);
                                }

                                bool inserted = false;
                                // Insertion sort restricted to one side of the pivot.
                                // Same-direction scores go between the pivot and the end in
                                // ascending order. Opposite scores go from the start up to the
                                // pivot, so the most negative, the farthest opposite, ends up
                                // first.
                                for (int i = sameDir ? bestEnemies.IndexOf(currTarget) : 0; i < (sameDir ? bestEnemies.Count : bestEnemies.IndexOf(currTarget)+1); i++) {
                                    if (myDistanceFromTarget < bestDistances[i]) {
                                        bestEnemies.Insert(i, currWS.transform);
                                        bestDistances.Insert(i, myDistanceFromTarget);
                                        inserted = true;
                                        break;
                                    }
                                    else if (i == (sameDir ? bestEnemies.Count - 1 : bestEnemies.IndexOf(currTarget))) {
                                        bestEnemies.Insert(i+1, currWS.transform);
                                        bestDistances.Insert(i+1, myDistanceFromTarget);
                                        inserted = true;
                                        break;
                                    }
                                }
                                if (!inserted) {
                                    bestEnemies.Add(ea.transform);
                                    bestDistances.Add(myDistanceFromTarget);
                                }
                            }
                        }
                    }
                }
                else {
                    Vector3 checkPoint = ea.transform.position + ea.GetCenter();
                    Vector3 checkPointViewport = cam1.WorldToViewportPoint(checkPoint);
                    float checkDistanceFromHere = Vector3.Distance(fromHereDistance.position, checkPoint);

                    if (checkDistanceFromHere <= maxTargetRangedDistance) {
                        if ((xInput != 0 && checkPointViewport.x > 0 && checkPointViewport.x < 1 || xInput == 0) && (yInput != 0 && checkPointViewport.y > 0 && checkPointViewport.y < 1 || yInput == 0) && checkPointViewport.z >= 0 || checkDistanceFromHere <= maxTargetMeleeDistance) {
                            float posX = xInput != 0 ? checkPointViewport.x - currPointViewport.x : 0;
                            float posY = yInput != 0 ? checkPointViewport.y - currPointViewport.y : 0;
                            float myDistanceFromTarget = 0;
                            bool sameDir = true;
                            // For plain enemies, a point behind the camera is also scored as
                            // opposite, and a same-direction point exactly on the camera plane (z
                            // = 0) scores |dx|+|dy|.
                            if ((Mathf.Sign(posX) != Mathf.Sign(xInput) || xInput == 0) && (Mathf.Sign(posY) != Mathf.Sign(yInput) || yInput == 0) || checkPointViewport.z < 0) {
                                myDistanceFromTarget = (Mathf.Abs(posX) + Mathf.Abs(posY)) * -1;
                                sameDir = false;
                            }
                            else if ((Mathf.Sign(posX) == Mathf.Sign(xInput) || xInput == 0) && (Mathf.Sign(posY) == Mathf.Sign(yInput) || yInput == 0)) {
                                if (checkPointViewport.z > 0) {
                                    myDistanceFromTarget = Mathf.Abs(posX) >= Mathf.Abs(posY) ? Mathf.Abs(posX) - Mathf.Abs(posY) : Mathf.Abs(posY) - Mathf.Abs(posX);
                                }
                                else {
                                    myDistanceFromTarget = Mathf.Abs(posX) + Mathf.Abs(posY);
                                }
                            }
                            else {
                                myDistanceFromTarget = Mathf.Abs(posX) + Mathf.Abs(posY);
                            }

                            bool inserted = false;
                            for (int i = sameDir ? bestEnemies.IndexOf(currTarget) : 0; i < (sameDir ? bestEnemies.Count : bestEnemies.IndexOf(currTarget) + 1); i++) {
                                if (myDistanceFromTarget < bestDistances[i]) {
                                    bestEnemies.Insert(i, ea.transform);
                                    bestDistances.Insert(i, myDistanceFromTarget);
                                    inserted = true;
                                    break;
                                }
                                else if (i == (sameDir ? bestEnemies.Count - 1 : bestEnemies.IndexOf(currTarget))) {
                                    bestEnemies.Insert(i + 1, ea.transform);
                                    bestDistances.Insert(i + 1, myDistanceFromTarget);
                                    inserted = true;
                                    break;
                                }
                            }
                            if (!inserted) {
                                bestEnemies.Add(ea.transform);
                                bestDistances.Add(myDistanceFromTarget);
                            }
                        }
                    }
                }
            }
        }

        // Example with xInput 1 and the current target at viewport x 0.5: A at 0.7 scores 0.2, B
        // at 0.9 scores 0.4 and C at 0.2 scores -0.3. The list becomes [C, current, A, B] and A is
        // returned. With only C, the list is [C, current], the index 2 wraps, and C is returned.
        int newPos = bestEnemies.IndexOf(currTarget) + 1;
        if (newPos > bestEnemies.Count) {
            newPos -= bestEnemies.Count;
        }
            

        return bestEnemies[newPos >= bestEnemies.Count ? 0 : newPos];
    }

    /// <summary>
    /// Lock-on for an enemy with weak spots goes to its first weak spot, not to the body.
    /// </summary>
    private Transform GetTargetTransform(EnemyAttributes ea) {
        if (ea.weakSpots != null && ea.weakSpots.Length > 0) {
            return ea.weakSpots[0].transform;
        }
        return ea.transform;
    }

    /// <summary>
    /// Builds an ascending-distance list of lockable targets measured from the player. Multi-hit
    /// enemies contribute each non-blocked weak spot separately. Other weak-spot enemies contribute
    /// one spot, chosen by higher priority and then by nearer distance. Enemies without weak spots
    /// contribute their body.
    /// </summary>
    private GameObject[] GetEnemiesOrderedByDistance(bool targetedFirst) {
        System.Collections.Generic.List<GameObject> enemies = new System.Collections.Generic.List<GameObject>();
        System.Collections.Generic.List<float> distances = new System.Collections.Generic.List<float>();
        foreach (EnemyAttributes ea in lstCommon) {
            if (ea != null && ea.Lockable()) {
                if (ea.weakSpots.Length > 0) {
                    // Todas las debilidades que toquen, son a distintos enemigos:
                    if (ea.GetIA.weakSpotsMultiHit) {
                        foreach (WeakSpot currWS in ea.weakSpots) {
                            if (!currWS.blockedSpot) {
                                float distance = Vector3.Distance(PlayerGObj.transform.position, currWS.transform.position);
                                int index = GetIndex(distances, distance);
                                distances.Insert(index, distance);
                                enemies.Insert(index, currWS.gameObject);
                            }
                        }
                    }
                    else {
                        WeakSpot closestWeakSpot = null;
                        float closestWeakDistance = 0;
                        for (int i = 0; i < ea.weakSpots.Length; i++) {
                            if (closestWeakSpot == null) {
                                closestWeakSpot = ea.weakSpots[i];
                                closestWeakDistance = Vector3.Distance(closestWeakSpot.transform.position, PlayerGObj.transform.position);
                            }
                            else {
                                float newWeakDistance = Vector3.Distance(ea.weakSpots[i].transform.position, PlayerGObj.transform.position);
                                if (ea.weakSpots[i].priority > closestWeakSpot.priority || (ea.weakSpots[i].priority == closestWeakSpot.priority && newWeakDistance < closestWeakDistance)) {
                                    closestWeakSpot = ea.weakSpots[i];
                                    closestWeakDistance = newWeakDistance;
                                }
                            }
                        }
                        if (closestWeakSpot != null) {
                            int index = GetIndex(distances, closestWeakDistance);
                            distances.Insert(index, closestWeakDistance);
                            enemies.Insert(index, closestWeakSpot.gameObject);
                        }
                    }
                }
                else {
                    float distance = Vector3.Distance(PlayerGObj.transform.position, ea.transform.position);
                    int index = GetIndex(distances, distance);
                    distances.Insert(index, distance);
                    enemies.Insert(index, ea.gameObject);
                }
            }
        }

        // Moves the locked target to the front. It is inserted even when it was not in the list,
        // as with a targetable object.
        if (targetedFirst && GetTarget() != null) {
            enemies.Remove(GetTarget().gameObject);
            enemies.Insert(0, GetTarget().gameObject);
        }

        return enemies.ToArray();
    }

    /// <summary>
    /// Returns the first index whose distance is greater, so equal distances keep insertion order.
    /// Example: inserting 5 into [2, 5, 8] gives index 2, after the existing 5.
    /// </summary>
    private int GetIndex(System.Collections.Generic.List<float> distances, float newDistance) {
        for (int i = 0; i < distances.Count; i++) {
            if (distances[i] > newDistance) {
                return i;
            }
        }
        return distances.Count;
    }

    /// <summary>
    /// Returns up to amount entries in the order of GetEnemiesOrderedByDistance. The count is
    /// checked only after an item is added, so an amount of 0 or less returns the whole list.
    /// </summary>
    public GameObject[] GetEnemies(int amount, bool targetedFirst) {
        GameObject[] enemies = new GameObject[0];

        int i = 0;
        foreach (GameObject go in GetEnemiesOrderedByDistance(targetedFirst)) {
            System.Array.Resize(ref enemies, enemies.Length+1);
            enemies[i] = go;
            i++;
            if (i == amount) {
                return enemies;
            }
        }
        return enemies;
    }

    /// <summary>
    /// Ignores dead enemies and baseEnemy itself. The distance check is inclusive.
    /// </summary>
    public bool EnemyInDistance(GameObject baseEnemy, float distance) {
        foreach (EnemyAttributes ea in lstCommon) {
            if (ea != null && !ea.IsDead && ea.gameObject != baseEnemy && Vector3.Distance(ea.transform.position, baseEnemy.transform.position) <= distance) {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Places a mark at the arrow's position plus the enemy's world offset from the player, which
    /// implies a 1:1 scale between world units and minimap units.
    /// </summary>
    private void SetMapItem(GameObject item, Transform pos) {
        item.transform.position = playerArrow.transform.position + (pos.position - PlayerGObj.transform.position);
    }

    /// <summary>
    /// Pairs marks with non-null enemies by list order and stops when marks run out. A mark is
    /// shown only while its enemy's canBeLocked is set.
    /// </summary>
    private void ShowMapItems() {
        int idx = 0;
        foreach (EnemyAttributes enemy in lstCommon) {
            if (enemiesMarks.Length > idx && enemy != null) {
                enemiesMarks[idx].SetActive(enemy.canBeLocked);
                SetMapItem(enemiesMarks[idx], enemy.transform);
                idx++;
            }
        }
    }

    public void ShowMinimap(bool active) {
        showMinimap = active;
        SetMinimapVisibility();
    }

    public void BlockMinimap(bool state) {
        minimapBlocked = state;
        SetMinimapVisibility();
    }

    /// <summary>
    /// Acts only when the desired visibility differs from the current one. Showing schedules a
    /// floor refresh, and hiding deactivates each floor minimap.
    /// </summary>
    private void SetMinimapVisibility() {
        if (mapTexture != null) {
            if (mapTexture.parent.gameObject.activeSelf != (!minimapBlocked && showMinimap)) {
                mapTexture.parent.gameObject.SetActive(!minimapBlocked && showMinimap);
                if (!minimapBlocked && showMinimap) {
                    UpdateMinimap();
                }
                else {
                    foreach (GameObject go in floorMinimaps)
                    {
                        go.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Passes Mathf.Infinity to refill both characters' health and the active character's ki and
    /// zeon.
    /// </summary>
    public void Rest() {
        ergo.GetComponent<PlayerAttributes>().AddHealth(Mathf.Infinity);
        bearer.GetComponent<PlayerAttributes>().AddHealth(Mathf.Infinity);
        PlayerAttributes playerAttributes = PlayerGObj.GetComponent<PlayerAttributes>();
        playerAttributes.AddKi(Mathf.Infinity);
        playerAttributes.AddZeon(Mathf.Infinity);
    }

    void Update() {
        if (isMenu) return;

        // Runs once, on the first non-menu Update. It deactivates every model that each
        // conversation pool has instanced by then.
        if (!conversationModelsHidden) {
            conversationModelsHidden = true;
            foreach (ConversationModelsPool models in conversationModels) {
                GameObject[] instancedModels = models.GetInstancedModels();
                foreach (GameObject model in instancedModels) {
                    model.SetActive(false);
                }
            }
        }

        // Drops the lock once the target is farther than maxTargetRangedDistance from the player,
        // which also destroys the lock-on marker.
        if (GetTarget() != null && Vector3.Distance(PlayerGObj.transform.position, GetTarget().position) > maxTargetRangedDistance) {
            SetTarget(null);
        }

        // Updated each frame so the camera follows the current secondary target choice.
        cam.secondaryTarget = GetSecondaryTarget();

        if (showMinimap && !minimapBlocked) {
            if (updateMap && mapTexture != null) {
                Quaternion lookPlayerDir = PlayerGObj.transform.rotation;
                // Computes the player's yaw relative to the great-grandparent of the arrow, that
                // is the map frame, and turns it into the arrow's local z rotation as 360 minus
                // that angle. Example: player yaw 90 with map yaw 0 gives z = 270.
                float playerDegreesInMap = lookPlayerDir.eulerAngles.y - playerArrow.transform.parent.parent.parent.rotation.eulerAngles.y;
                if (playerDegreesInMap < -360) {
                    playerDegreesInMap += 360;
                }
                lookPlayerDir.eulerAngles = Vector3.forward * (360 - playerDegreesInMap);
                playerArrow.localRotation = lookPlayerDir;

                // mapItems parent is not mapTexture, so it needs to be updated before moving mapTexture
                if (Vector3.Distance(zeroCoords, mapTexture.transform.parent.position)>1) {
                    zeroCoords = mapTexture.transform.parent.position;                    
                }
                mapTexture.position = zeroCoords + mapCoords - new Vector3(PlayerGObj.transform.position.x, 0, PlayerGObj.transform.position.z);
                ShowMapItems();
            }
            else if (!updateMap) {
                // Debug helper for levels with map updates off: builds a temporary child to log
                // the local position mapTexture would need to match the player, then destroys it.
                GameObject go = new GameObject();
                go.transform.parent = mapTexture.transform.parent;
                go.transform.position = mapTexture.transform.position + new Vector3(PlayerGObj.transform.position.x, 0, PlayerGObj.transform.position.z);
                Debug.Log("To match current location, mTexture should be placed in " + go.transform.localPosition);
                Destroy(go);
            }
        }
        float dt = Time.deltaTime;
        PlayerAttributes pAttr = PlayerGObj.GetComponent<PlayerAttributes>();
        Vector3 potionEffect = pData.GetPotion(dt);
        // Health regen is scaled by the gear multiplier plus buff minus 1, so no gear bonus means
        // no regen. Example: base 20, multiplier 1.5, no buff gives 20 * 0.5 = 10 per second
        // before potion effects.
        float newHP =   baseHPRegen * (pData.getGearsMult(MultType.HealthRegen, pAttr.isTheBearer) + pData.GetHealthRegenBuff - 1) * dt + potionEffect.x;
        // Ki and zeon subtract the poison term instead of 1. With a multiplier of 1 and no buff,
        // ki gains 20 per second, but with kiPoison at 3 it changes by 20 * (1 - 3) = -40 per
        // second.
        float newKi =   baseKiRegen * (pData.getGearsMult(MultType.KiRegen, pAttr.isTheBearer) + pData.GetKiRegenBuff - kiPoison) * dt + potionEffect.y;
        float newZeon = baseZeonRegen * (pData.getGearsMult(MultType.ZeonRegen, pAttr.isTheBearer) + pData.GetZeonRegenBuff - zeonPoison) * dt + potionEffect.z;

        pAttr.AddHealth(newHP);
        pAttr.AddKi(newKi);
        pAttr.AddZeon(newZeon);

        // The character not in use heals 25 per second. For the ergo this is raised by the
        // ERegenOut sphere level, so level 2 gives 75. Poison damage is sent once per frame only
        // to the active character, and only when playerPoisoned names that character.
        if (pData.usingBearer) {
            GetErgo().GetComponent<PlayerAttributes>().AddHealth(25f * Time.deltaTime * (1 + pData.FindSphere(ImproveSkill.ERegenOut).nivel), false);
            if (playerPoisoned == PlayerNames.Bearer)
                PlayerGObj.SendMessage("ApplyDamage", poisonInfo);
        }
        else {
            GetBearer().GetComponent<PlayerAttributes>().AddHealth(25f * Time.deltaTime, false);
            if (playerPoisoned == PlayerNames.Ergo)
                PlayerGObj.SendMessage("ApplyDamage", poisonInfo);
        }

        // Moves the light intensity part of the way toward the target each frame. A light is
        // deactivated once its intensity reaches zero or below.
        if (currIntensity != desiredIntensity) {
            currIntensity = Mathf.Lerp(currIntensity, desiredIntensity, Time.deltaTime * 3);
            foreach (Light light in playerLights) {
                light.intensity = currIntensity;
                if (light.intensity <= 0) {
                    light.gameObject.SetActive(false);
                }
            }
        }

        // The else-if chain lets at most one menu open per frame, in this priority: pause menu,
        // inventory, map view of the inventory, cheats menu. Each needs pausing allowed and the
        // game not already paused.
        if (padConnected && CanPause && !IsPaused && (Input.GetKeyDown(KeyCode.Escape) || InputManager.PadStartPressed())) {
            OpenMenu();
        }
        else if (padConnected && CanPause && !IsPaused && pData.GetKey("inventory", PressStyle.DOWN)) {
            Pause(true);
            UICamera.selectedObject = null;
            UICamera.autoSelectNext = true;
            txtMgr.DisableAllModels();
            inventoryInstance.SetActive(true);
        // Siempre evita que se muestre el status cuando estamos en el tutorial 
        // o si se está cargando uno de los menús de las habilidades.
        }else if (padConnected && CanPause && !IsPaused && tutorial == 0 && startMenuIn==0 && pData.GetKey("map", PressStyle.DOWN)) {
            Pause(true);
            UICamera.selectedObject = null;
            UICamera.autoSelectNext = false;
            txtMgr.DisableAllModels();
            // Set before the inventory activates, so the inventory sees the map request when it
            // opens. The map key stays ignored while this value is non-zero.
            startMenuIn = 4;
            inventoryInstance.SetActive(true);

        }else if (CanPause && !IsPaused && Input.GetKeyDown(KeyCode.Delete) && pData.Cheats) {
            Pause(true);
            UICamera.selectedObject = null;
            UICamera.autoSelectNext = false;
            txtMgr.DisableAllModels();
            if (cheatsMenuInstance == null) {
                cheatsMenuInstance = (GameObject)Instantiate(cheatsMenu);
            }
            cheatsMenuInstance.SetActive(true);
        }
        barMgr.UpdateComboBars(Time.time, Time.deltaTime);

        // The cursor shows while paused with mouse input, or whenever ShowCursor forced it on.
        pData.SetCursorVisibility(IsPaused && !usingPad || forceCursor);
    }

    /// <summary>
    /// Reports whether a pause could be opened right now: not a menu scene, pausing allowed, and
    /// not already paused.
    /// </summary>
    public bool PauseAvailable {
        get { return !isMenu && CanPause && !IsPaused; }
    }

    public void ShowCursor(bool newState) {
        forceCursor = newState;
    }

    protected bool forceCursor = false;

    /// <summary>
    /// Pauses first so the menu opens over a stopped game and paused sounds, and clears the UI
    /// selection and conversation models.
    /// </summary>
    public void OpenMenu() {
        Pause(true);
        UICamera.selectedObject = null;
        UICamera.autoSelectNext = false;
        txtMgr.DisableAllModels();
        pauseMenuInstance.SetActive(true);
    }

    /// <summary>
    /// A null wave falls back to currentWave, and with neither available the waves count as
    /// finished.
    /// </summary>
    public bool CheckFinishedWaves(EnemiesWave wave) {
        if (wave == null) {
            wave = currentWave;
        }
        if (wave == null) {
            return true;
        }
        return wave.CheckFinished();
    }

    public bool SlowAtWaveEnd(EnemiesWave wave) {
        if (wave == null) {
            wave = currentWave;
        }
        if (wave == null) {
            return false;
        }
        return wave.slowAlFinal;
    }

    public bool PlayWaveSound(EnemiesWave wave) {
        if (wave == null) {
            wave = currentWave;
        }
        if (wave == null) {
            return false;
        }
        return wave.fraseAlFinal;
    }

    /// <summary>
    /// Grows the array by one, and the newest wave becomes currentWave.
    /// </summary>
    public void AddWave(EnemiesWave newWave) {
        System.Array.Resize(ref currentWaves, currentWaves.Length + 1);
        currentWaves[currentWaves.Length - 1] = newWave;
        currentWave = newWave;
    }

    /// <summary>
    /// Removes by moving the last wave into the freed slot, so wave order is not kept. It clears
    /// the static pausingWave if it was this wave. When the removed wave was current, currentWave
    /// becomes null rather than another wave.
    /// </summary>
    public void RemoveWave(EnemiesWave toRemoveWave) {
        if (toRemoveWave == EnemiesWave.pausingWave) {
            EnemiesWave.pausingWave = null;
        }
        for (int i = 0; i < currentWaves.Length; i++) {
            if (currentWaves[i] == toRemoveWave) {
                currentWaves[i] = currentWaves[currentWaves.Length - 1];
                System.Array.Resize(ref currentWaves, currentWaves.Length - 1);
                if (currentWave == toRemoveWave) {
                    currentWave = null;
                }
                break;
            }
        }
    }

    public void PauseWaves() {
        foreach (EnemiesWave wave in currentWaves) {
            wave.PauseWave();
        }
    }

    public void RestoreWaves() {
        foreach (EnemiesWave wave in currentWaves) {
            wave.RestoreWave();
        }
    }

    /// <summary>
    /// Skipped while pausing is disabled, which also keeps a second run from starting while one is
    /// under way.
    /// </summary>
    public void PauseAndRestore() {
        if (CanPause) {
            StartCoroutine(PauseAndRestoreTime());
        }
    }

    /// <summary>
    /// Prefers the forced or nearest flagged secondary target and falls back to the player's own
    /// target.
    /// </summary>
    public Transform GetSecondaryTarget() {
        Transform retVal = null;

        retVal = GetClosestSecondaryTarget();
        if (retVal != null) {
            return retVal;
        }

        return playerInfo.GetTarget();
    }

    /// <summary>
    /// A forcedSecondaryCamTarget overrides everything. Otherwise the enemy flagged
    /// secondaryCameraTarget that is nearest to the player is returned, or null.
    /// </summary>
    public Transform GetClosestSecondaryTarget() {
        Transform retVal = forcedSecondaryCamTarget;
        if (retVal == null) {
            foreach (EnemyAttributes enemy in lstCommon) {
                if (enemy.secondaryCameraTarget) {
                    if (retVal == null) {
                        retVal = enemy.transform;
                    }
                    else if (Vector3.Distance(retVal.position, PlayerGObj.transform.position) > Vector3.Distance(enemy.transform.position, PlayerGObj.transform.position)) {
                        retVal = enemy.transform;
                    }
                }
            }
        }

        return retVal;
    }

    /// <summary>
    /// Blocks pausing, then drops the stored scale to a quarter and eases it to 0.1 over 2.5 real
    /// seconds, then back up over 0.5 seconds. Example: from 1 the scale starts at 0.25. If a
    /// quarter is already 0.1 or less, as from 0.4, the first phase ends after one frame.
    /// </summary>
    private System.Collections.IEnumerator PauseAndRestoreTime() {
        CanPause = false;
        float previousTimeScale = currTimeScale;

        float startTime = Time.realtimeSinceStartup;
        float duration = 2.5f;
        do {
            float newTimeScale = Mathf.Lerp(previousTimeScale / 4, 0.1f, (Time.realtimeSinceStartup - startTime) / duration);
            SetTimeScale(newTimeScale);

            yield return 0;
        } while (currTimeScale > 0.1f);

        duration = 0.5f;
        startTime = Time.realtimeSinceStartup;
        do {
            float newTimeScale = Mathf.Lerp(0.1f, previousTimeScale, (Time.realtimeSinceStartup - startTime) / duration);
            SetTimeScale(newTimeScale);

            yield return 0;
        } while (currTimeScale < previousTimeScale);

        CanPause = true;
    }

    protected Light[] playerLights;
    protected float currIntensity;
    protected float desiredIntensity;

    /// <summary>
    /// The non-instant variants let Update fade the intensity instead of jumping.
    /// </summary>
    public void TurnLight(bool turnItOn) {
        if (turnItOn) {
            TurnOnPlayerLight(false);
        }
        else {
            TurnOffPlayerLight(false);
        }
    }

    public void TurnOnPlayerLight() {
        TurnOnPlayerLight(true);
    }
    public void TurnOffPlayerLight() {
        TurnOffPlayerLight(true);
    }

    /// <summary>
    /// Instant mode sets the intensity at once. Fade mode activates dark lights at intensity 0 so
    /// Update can raise them toward maxIntensity.
    /// </summary>
    private void TurnOnPlayerLight(bool instant) {
        desiredIntensity = maxIntensity;
        if (!instant) {
            foreach (Light dLight in playerLights) {
                if (!dLight.gameObject.activeSelf) {
                    dLight.intensity = 0;
                    dLight.gameObject.SetActive(true);
                }
            }
        }
        else {
            currIntensity = desiredIntensity;
            foreach (Light dLight in playerLights) {
                dLight.intensity = currIntensity;
                if (!dLight.gameObject.activeSelf) { 
                    dLight.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Non-instant mode only sets the target, and Update fades the lights and deactivates them at
    /// zero.
    /// </summary>
    public void TurnOffPlayerLight(bool instant) {
        desiredIntensity = 0;
        if (instant) {
            currIntensity = desiredIntensity;
            foreach (Light light in playerLights) {
                light.intensity = currIntensity;
                if (light.gameObject.activeSelf) {
                    light.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Sets invulnerability before removing control, and RestoreControl reverses the two steps.
    /// Both work without a player object and then only update the flag.
    /// </summary>
    public void StopControl() {
        playerCanControl = false;
        if (PlayerGObj != null) {
            pBehaviour.SetInvulnerable(true);
            pBehaviour.CanControl = false;
        }
    }

    public void RestoreControl() {
        playerCanControl = true;
        if (PlayerGObj != null) {
            pBehaviour.CanControl = true;
            pBehaviour.SetInvulnerable(false);
        }
    }

    /// <summary>
    /// Returns a random clip, or null when none are set.
    /// </summary>
    public AudioClip GetEndWaveSound() {
        if (endWaveSounds == null || endWaveSounds.Length < 1) {
            return null;
        }

        return endWaveSounds[Random.Range(0, endWaveSounds.Length)];
    }

    public void EnablePause() {
        CanPause = true;
    }

    public void DisablePause() {
        CanPause = false;
    }

    public void TurnOffMenus() {
        if (inventoryInstance != null) {
            inventoryInstance.SetActive(false);
        }
        if (pauseMenuInstance != null) {
            pauseMenuInstance.SetActive(false);
        }
    }

    private GameObject forcedCamPosOrigen = null;
    /// <summary>
    /// Ignored while the player lacks control or while the same refGob is already forcing the
    /// camera.
    /// </summary>
    public void ForceCurrCamPos(float duration, GameObject refGob) {
        if (pBehaviour != null && pBehaviour.CanControl && refGob != forcedCamPosOrigen) {
            StartCoroutine(ForcePosCoro(cam.transform.position, cam.transform.rotation, duration, refGob));
        }
    }

    /// <summary>
    /// Freezes the camera pose into a temporary object used by both characters as their input
    /// reference. This holds for duration, or until movement input changes.
    /// </summary>
    private System.Collections.IEnumerator ForcePosCoro(Vector3 forcedPos, Quaternion forcedRot, float duration, GameObject refGob) {
        forcedCamPosOrigen = refGob;
        GameObject newForcedCamPos = new GameObject("ForcedCamPos");
        newForcedCamPos.transform.position = forcedPos;
        newForcedCamPos.transform.rotation = forcedRot;

        bearer.GetComponent<PlayerAnimationController>().SetInputCamPos(newForcedCamPos);
        ergo.GetComponent<PlayerAnimationController>().SetInputCamPos(newForcedCamPos);

        float timeStart = Time.time;

        float origHor = InputManager.GetAxisRaw("Horizontal");
        float origVer = InputManager.GetAxisRaw("Vertical");
        // Pad mode is inferred from a stick already off-centre at the start. Keyboard mode ends on
        // any direction key press or release. Pad mode ends when an axis moves more than 0.2 from
        // its start, as from 0.8 to 0.5.
        bool usingPad = origHor != 0 || origVer != 0;

        while (Time.time < timeStart + duration) {
            if (!usingPad && (GetKey("up", PressStyle.DOWN) || GetKey("up", PressStyle.UP) || GetKey("down", PressStyle.DOWN) || GetKey("down", PressStyle.UP) || GetKey("right", PressStyle.DOWN) || GetKey("right", PressStyle.UP) || GetKey("left", PressStyle.DOWN) || GetKey("left", PressStyle.UP)) ||
                usingPad && (Mathf.Abs(InputManager.GetAxisRaw("Horizontal") - origHor) > 0.2f || Mathf.Abs(InputManager.GetAxisRaw("Vertical") - origVer) > 0.2f)) {
                break;
            }
            yield return 0;
        }
        Destroy(newForcedCamPos);

        // Clears the origin only if no later call replaced it, so an overlapping force keeps its
        // own guard.
        if (refGob == forcedCamPosOrigen) {
            forcedCamPosOrigen = null;
        }
    }

    public bool IsKey(string keyName) {
        return PlayerGObj.GetComponent<CommandController>().IsKey(keyName);
    }

    /// <summary>
    /// Forwards to the active character's CommandController.
    /// </summary>
    public bool GetKey(string keyName, PressStyle pressType = PressStyle.ANY) {
        return GetKey(keyName, pressType, false);
    }

    public bool GetKey(string keyName, PressStyle pressType, bool ignoreIfControlable) {
        return PlayerGObj.GetComponent<CommandController>().GetKey(keyName, pressType, ignoreIfControlable);
    }

    public GameObject GetErgo() {
        return ergo;
    }

    public GameObject GetBearer() {
        return bearer;
    }

    /// <summary>
    /// When the bearer is the active character, the ergo is only stored and untagged. Otherwise it
    /// becomes the player, gets its animation controller activated and is followed by the camera.
    /// The camera must already be set here.
    /// </summary>
    public void SetErgo(GameObject ergoGob) {
        ergo = ergoGob;
        if (pData.usingBearer) {
            ergo.tag = "Untagged";
        } else {
            player = ergo;
            playerInfo.SetActive(true);
            cam.SetCharacter(ergo.transform);
            ergo.SendMessage("SetFace");
        }
    }

    /// <summary>
    /// Mirrors SetErgo, except the camera is handed over only when one exists.
    /// </summary>
    public void SetBearer(GameObject bearerGob) {
        bearer = bearerGob;
        if (!pData.usingBearer) {
            bearer.tag = "Untagged";
        } else {
            player = bearer;
            playerInfo.SetActive(true);
            if (cam != null) {
                cam.SetCharacter(bearer.transform);
            }
            bearer.SendMessage("SetFace");
        }
    }


    protected GameObject lockonInstance = null;
    public GameObject lockonPrefab;
    /// <summary>
    /// Current lock-on target. It may be an enemy body, one of its weak spots or a targetable
    /// object.
    /// </summary>
    private Transform lockedTarget = null;

    public GameObject minibarPrefab;
    public BarInfo minibarInstance;

    public void HideLockOn() {
        if (lockonInstance != null) {
            lockonInstance.GetComponent<Renderer>().enabled = false;
        }
    }

    public void RestoreLockOn() {
        if (lockonInstance != null) {
            lockonInstance.GetComponent<Renderer>().enabled = true;
        }
    }

    /// <summary>
    /// Nothing happens when the target is unchanged. Otherwise the old enemy's minibar is forced
    /// off, resolving a weak spot to its body first. A null target destroys the marker. A new
    /// target creates the marker on demand and shows the right health bar.
    /// </summary>
    public void SetTarget(Transform newTarget) {
        if (newTarget != lockedTarget) {
            if (lockedTarget != null) {
                EnemyAttributes prevEa = lockedTarget.GetComponent<EnemyAttributes>();
                WeakSpot prevWs = lockedTarget.GetComponent<WeakSpot>();
                lockedTarget = newTarget;
                if (prevEa == null && prevWs != null) {
                    prevEa = prevWs.bodyGob.GetComponent<EnemyAttributes>();
                }
                if (prevEa != null && prevEa.minibarRef != null) {
                    prevEa.minibarRef.ForceOff();
                }
            }
            lockedTarget = newTarget;

            if (newTarget == null) {
                Destroy(lockonInstance);
                return;
            }
            
            WeakSpot weakSpot = newTarget.GetComponent<WeakSpot>();
            EnemyAttributes ea = newTarget.GetComponent<EnemyAttributes>();
            if (lockonInstance == null) {
                lockonInstance = (GameObject)Instantiate(lockonPrefab);
            }

            if (ea == null && weakSpot != null) {
                ea = weakSpot.bodyGob.GetComponent<EnemyAttributes>();
            }

            // Non-boss enemies show their locked minibar only when enemy lifebars are enabled in
            // the game settings. Bosses refresh their bar instead.
            if (GameConfig.Instance.showEnemyLifebars && ea != null && !ea.isBoss && ea.minibarRef != null) {
                ea.minibarRef.SetLocked();

                if (!ea.minibarRef.gameObject.activeSelf) {
                    ea.minibarRef.gameObject.SetActive(true);
                }
            }
            else if (ea != null && ea.isBoss) {
                ea.UpdateBarValue();
            }

            // The marker attaches to the weak spot's targetPos, else the enemy's targetPos.
            // Otherwise it sits on the target itself, at its collider's bounds centre when it has
            // a collider.
            if (weakSpot != null && weakSpot.targetPos != null) {
                lockonInstance.transform.parent = weakSpot.targetPos;
                lockonInstance.transform.localPosition = Vector3.zero;
            }
            else if (ea != null && ea.targetPos != null) {
                lockonInstance.transform.parent = ea.targetPos;
                lockonInstance.transform.localPosition = Vector3.zero;
            }
            else {
                lockonInstance.transform.parent = newTarget;
                if (newTarget.GetComponent<Collider>() != null) {
                    lockonInstance.transform.position = newTarget.GetComponent<Collider>().bounds.center;
                }
                else {
                    lockonInstance.transform.localPosition = Vector3.zero;
                }
            }
            lockonInstance.transform.localScale = Vector3.one;
            RestoreLockOn();
        }
    }

    public Transform GetTarget() {
        return lockedTarget;
    }

    /// <summary>
    /// Matches when the destroyed transform is the target or one of its ancestors, so losing an
    /// enemy also releases a lock on its weak spot. A new lock goes to the nearest lockable enemy
    /// in range, including invulnerable ones.
    /// </summary>
    public void Untarget(Transform destroyedEnemy) {
        if (lockedTarget != null && IsParent(destroyedEnemy, lockedTarget)) {
            this.SetTarget(GetClosestEnemy(PlayerGObj.transform, true, maxTargetRangedDistance, false, true));
        }
    }

    /// <summary>
    /// Walks up from son through its parents until it meets parent or runs out of them.
    /// </summary>
    private bool IsParent(Transform parent, Transform son) {
        if (parent == son) return true;
        if (son==null) return false;

        if (son.parent != null) {
            return IsParent(parent, son.parent);
        }
        return false;
    }

    /// <summary>
    /// Applies the potion's health and ki every 0.5 seconds, numVeces times, with the first tick at
    /// once. Example: numVeces 4 gives ticks at 0, 0.5, 1.0 and 1.5 seconds.
    /// </summary>
    private System.Collections.IEnumerator PotionCoroutine(Potion p) {
        int hots = 0;
        while (hots < p.numVeces) {
            PlayerAttributes pAttr = PlayerGObj.GetComponent<PlayerAttributes>();
            pAttr.AddHealth(p.vida);
            pAttr.AddKi(p.ki);
            hots++;
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Confusion lasts 10 scaled seconds, with the icon timer set to match.
    /// </summary>
    private System.Collections.IEnumerator ConfusionCoroutine() {
        PlayerGObj.GetComponent<PlayerAttributes>().Confused = true;
        barMgr.SetIconTimer(BarManager.IconTypes.Confusion, 10);
        barMgr.ShowIcon(BarManager.IconTypes.Confusion, false, true);
        yield return new WaitForSeconds(10);
        barMgr.ShowIcon(BarManager.IconTypes.Confusion, false, false);
        PlayerGObj.GetComponent<PlayerAttributes>().Confused = false;
    }

    private System.Collections.IEnumerator SealedCoroutine() {
        PlayerGObj.GetComponent<PlayerAttributes>().Sealed = true;
        barMgr.SetIconTimer(BarManager.IconTypes.Seal, 10);
        barMgr.ShowIcon(BarManager.IconTypes.Seal, false, true);
        yield return new WaitForSeconds(10);
        barMgr.ShowIcon(BarManager.IconTypes.Seal, false, false);
        PlayerGObj.GetComponent<PlayerAttributes>().Sealed = false;
    }

    float kiPoison = 0f;
    float zeonPoison = 0f;
    /// <summary>
    /// The icon timer is infinite because this poison lasts until HpPoison(false). The drain
    /// coroutine is started and stopped by name so the pair match.
    /// </summary>
    public void HpPoison(bool state) {
        barMgr.SetIconTimer(BarManager.IconTypes.Poison, Mathf.Infinity);
        barMgr.ShowIcon(BarManager.IconTypes.Poison, false, state);
        if (state) {
            StartCoroutine("PoisonCoro");
        }
        else {
            StopCoroutine("PoisonCoro");
        }
    }

    private System.Collections.IEnumerator PoisonCoro() {
        float hpPause = 0.25f;
        float percentLostOnIteration = 0.0025f;

        while (true) {
            PlayerAttributes pAttr = PlayerGObj.GetComponent<PlayerAttributes>();
            // Each 0.25 second tick removes 0.25% of full health, truncated. With 1000 full health
            // that is 2 per tick, 8 per second. Below 400 full health a tick truncates to 0.
            pAttr.DamageOverTime((int)( pAttr.FullHealth * percentLostOnIteration), DamageType.TRUE);

            yield return new WaitForSeconds(hpPause);
        }
    }

    public void HpPoisonOn() {
        HpPoison(true);
    }

    public void HpPoisonOff() {
        HpPoison(false);
    }

    /// <summary>
    /// Timed variant: 60 ticks of 0.25 seconds make 15 seconds, matching the icon timer, with the
    /// same per-tick loss as PoisonCoro.
    /// </summary>
    private System.Collections.IEnumerator HPPoisonCoro() {
        PlayerGObj.GetComponent<PlayerAttributes>().Poisoned = true;
        int totalIterations = 60;
        float hpPause = 0.25f;
        barMgr.SetIconTimer(BarManager.IconTypes.Poison, totalIterations * hpPause);
        barMgr.ShowIcon(BarManager.IconTypes.Poison, false, true);
        float percentLostOnIteration = 0.0025f;
        for (int i = 0; i < totalIterations; i++) {
            PlayerAttributes pAttr = PlayerGObj.GetComponent<PlayerAttributes>();
            pAttr.DamageOverTime((int)(pAttr.FullHealth * percentLostOnIteration), DamageType.TRUE);

            yield return new WaitForSeconds(hpPause);
        }
        barMgr.ShowIcon(BarManager.IconTypes.Poison, false, false);
        PlayerGObj.GetComponent<PlayerAttributes>().Poisoned = false;
    }

    /// <summary>
    /// The value 3 is subtracted from the ki multiplier in Update, which turns normal regeneration
    /// into a drain.
    /// </summary>
    public void KiPoison(bool state) {
        kiPoison = state ? 3f : 0f;
        barMgr.SetIconTimer(BarManager.IconTypes.PoisonKi, Mathf.Infinity);
        barMgr.ShowIcon(BarManager.IconTypes.PoisonKi, false, state);
    }

    public void KiPoisonOn() {
        KiPoison(true);
    }

    public void KiPoisonOff() {
        KiPoison(false);
    }

    public int kiIterations = 160;
    public float kiWaitCoro = 0.1f;
    public float kiLostOnIteration = 0.01f;
    /// <summary>
    /// Applies the same ki drain for kiIterations * kiWaitCoro seconds, 160 * 0.1 = 16 with the
    /// defaults, and then clears it.
    /// </summary>
    private System.Collections.IEnumerator KiPoisonCoro() {
        PlayerGObj.GetComponent<PlayerAttributes>().KiDrain = true;
        int totalIterations = kiIterations;
        barMgr.SetIconTimer(BarManager.IconTypes.PoisonKi, totalIterations * kiWaitCoro);
        barMgr.ShowIcon(BarManager.IconTypes.PoisonKi, false, true);
        float percentLostOnIteration = kiLostOnIteration;
        kiPoison = 3f;
        yield return new WaitForSeconds(kiWaitCoro * totalIterations);
        kiPoison = 0f;
        barMgr.ShowIcon(BarManager.IconTypes.PoisonKi, false, false);
        PlayerGObj.GetComponent<PlayerAttributes>().KiDrain = false;
    }

    public void ZeonPoison(bool state) {
        zeonPoison = state ? 3f : 0f;
        barMgr.SetIconTimer(BarManager.IconTypes.PoisonZeon, Mathf.Infinity);
        barMgr.ShowIcon(BarManager.IconTypes.PoisonZeon, false, state);
    }

    public void ZeonPoisonOn() {
        ZeonPoison(true);
    }

    public void ZeonPoisonOff() {
        ZeonPoison(false);
    }

    public int zeonIterations = 160;
    public float zeonWaitCoro = 0.1f;
    public float zeonLostOnIteration = 0.01f;
    private System.Collections.IEnumerator ZeonPoisonCoro() {
        PlayerGObj.GetComponent<PlayerAttributes>().ZeonDrain = true;
        int totalIterations = zeonIterations;
        barMgr.SetIconTimer(BarManager.IconTypes.PoisonZeon, totalIterations * zeonWaitCoro);
        barMgr.ShowIcon(BarManager.IconTypes.PoisonZeon, false, true);
        float percentLostOnIteration = zeonLostOnIteration;
        zeonPoison = 3f;
        yield return new WaitForSeconds(zeonWaitCoro * totalIterations);
        zeonPoison = 0f;
        barMgr.ShowIcon(BarManager.IconTypes.PoisonZeon, false, false);
        PlayerGObj.GetComponent<PlayerAttributes>().ZeonDrain = false;
    }

    public void usePotion(Potion p) {
        StartCoroutine(PotionCoroutine(p));
    }

    /// <summary>
    /// Swaps the active character. The old player transform's parent goes to the new one, and the
    /// old one becomes its child, so the hidden character follows the active one. Only the active
    /// one is active and tagged "Player".
    /// </summary>
    public void UseCharacter(bool isBearer) {
        Transform posRot = player.transform;

        playerInfo.SetActive(false);

        pData.usingBearer = isBearer;
        player = isBearer ? bearer : ergo;

        playerInfo.updateLayer = true;
        bearer.SetActive(isBearer);
        bearer.tag = isBearer ? "Player" : "Untagged";

        ergo.SetActive(!isBearer);
        ergo.tag = isBearer ? "Untagged" : "Player";

        player.transform.parent = posRot.parent;
        posRot.parent = player.transform;

        playerInfo.SetActive(true);
    }

    /// <summary>
    /// Makes the chosen character the player at the previous player's position and rotation, then
    /// activates both. The new player stays untagged until UseCharacter sets the tags.
    /// </summary>
    public void PreEnableChars(bool isBearer) {
        Transform posRot = player.transform;

        pData.usingBearer = isBearer;
        player = isBearer ? bearer : ergo;
        player.tag = "Untagged";

        playerInfo.updateLayer = false;

        player.transform.position = posRot.position;
        player.transform.rotation = posRot.rotation;
        
        bearer.SetActive(true);
        ergo.SetActive(true);
    }

    /// <summary>
    /// A scene-provided special object replaces instantiation for that character. Otherwise the
    /// prefab spawns at spawnPos, or at the origin with no rotation when spawnPos is unset.
    /// </summary>
    private GameObject SpawnPlayer(bool spawnBearer) {
        GameObject gob = spawnBearer ? specialBearerGob : specialErgoGob;
        if (gob == null) {
            gob = Instantiate((spawnBearer ? bearerPrefab : ergoPrefab).gameObject, spawnPos != null ? spawnPos.position : Vector3.zero, spawnPos != null ? spawnPos.rotation : Quaternion.identity) as GameObject;
        }
        if (spawnBearer && alternativeBearerTrail != null) {
            gob.GetComponentInChildren<Xft.XWeaponTrail>().SetMaterial(alternativeBearerTrail);
        }
        return gob;
    }

    /// <summary>
    /// Resets persistent data for the death, then reloads through goMainMenu once loading and
    /// saving finish.
    /// </summary>
    public void LoadCheckpointState(bool reloadSlot) {
        pData.OnDeathReset(reloadSlot);
        StartCoroutine(ReloadLevelAfterLoading(reloadSlot));
    }

    /// <summary>
    /// WaitForMe comes before ForceEnter, and WaitDone only after the checkpoint and level are set,
    /// so those fields are filled between the two calls. The level falls back to the current scene
    /// when persistent data names none.
    /// </summary>
    private System.Collections.IEnumerator ReloadLevelAfterLoading(bool doFade) {
        goMainMenu.SetFade(doFade);
        goMainMenu.WaitForMe();
        goMainMenu.ForceEnter();

        do {
            yield return 0;
        } while (pData.Loading || pData.Saving);

        goMainMenu.checkPoint = pData.entryPoint;
        goMainMenu.nextLevel = string.IsNullOrEmpty(pData.currLevel) ? Application.loadedLevelName : pData.currLevel;
        goMainMenu.WaitDone();
    }

    public bool StartsCleared(string waveCode) {
        return pData.StartsCleared(waveCode);
    }

    public void ClearedWave(string waveCode) {
        pData.ClearedWave(waveCode);
    }

    public void HidePlayerMesh() {
        pBehaviour.HideMesh();
    }

    public void RestorePlayerMesh() {
        pBehaviour.RestoreMesh();
    }
    
    public void AllowTransformation() {
        playerInfo.CanTransform();
    }

    public void ResetTrails() {
        pBehaviour.ResetTrails();
    }

    public void ForceErgo() {
        if (PlayerGObj != ergo) {
            playerInfo.Transformation("IdleRun", 0, 0);
        }
    }

    public void ForceBearer() {
        if (PlayerGObj != bearer) {
            playerInfo.Transformation("IdleRun", 0, 0);
        }
    }

    public void RestartAtCheckPoint() {
        pBehaviour.RestartAtCheckPoint();
    }

    public void RestartAtPoint(Transform point) {
        pBehaviour.RestartAtPoint(point);
    }

    /// <summary>
    /// Counts as visible when any renderer on the object or its children is visible.
    /// </summary>
    private bool IsVisible(GameObject visibleObj) {
        Renderer[] renderers = visibleObj.GetComponentsInChildren<Renderer>();
        foreach (Renderer rend in renderers) {
            if (rend.isVisible) {
                return true;
            }
        }
        return false;
    }

    // Setea el estado de habilidad de defensa
    // y envía un mensaje al jugador que se
    // debe deshabilitar todas las posibles físicas
    // de colisión del jugador, esto para forzar
    // una posición.
    public void Skill0State(bool turnOn) {
        if (bearer != null) {
            bearer.GetComponent<PlayerAnimationController>().Skill0State(turnOn);
        }
        if (ergo != null) {
            ergo.GetComponent<PlayerAnimationController>().Skill0State(turnOn);
        }
    }

    private bool highCameraPoint = false;

    public bool HighCameraPoint {
        get { return highCameraPoint; }
        set { highCameraPoint = value; }
    }

    public void DeleteTalkModels(bool left, string[] excluded) {
        this.GetComponent<TextManager>().DeleteTalkModels(left, excluded);
    }

    public void LoadPrefabModels() {
        this.GetComponent<TextManager>().RestorePrefabModels();
    }



    /// <summary>
    /// Each call adds another DodgeAlerter component to this object.
    /// </summary>
    public void DodgeAlert() {
        DodgeAlerter currDG = this.gameObject.AddComponent<DodgeAlerter>();
        currDG.ShowDodge();
    }

    public void TransformationAlert() {
        DodgeAlerter currDG = this.gameObject.AddComponent<DodgeAlerter>();
        currDG.ShowTransformation();
    }

    public void PlaySound(AudioClip sound) {
        playerInfo.PlaySound(sound, GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes, 1);
    }

    /// <summary>
    /// Empty names are ignored. Otherwise any narration playing is stopped, the volume is taken
    /// from the voice setting, and the clip is loaded by name from the MessengerTales sounds in
    /// Resources.
    /// </summary>
    public void PlayNarration(string clipName) {
        if (!string.IsNullOrEmpty(clipName)) {
            StopNarration();
            narrationSource.volume = GameConfig.Instance.VoiceVolume;
            narrationSource.clip = (AudioClip)Resources.Load("Sounds/MessengerTales/" + clipName);
            narrationSource.Play();
        }
    }

    public void StopNarration() {
        if (narrationSource.isPlaying) {
            StopCoroutine("FadeNarration");
            narrationSource.Stop();
            RemoveNarrationClip();
        }
    }

    public void FadeOutNarration() {
        StartCoroutine("FadeNarration");
    }

    /// <summary>
    /// Fades the narration volume linearly to zero over 0.5 real seconds, so it also works while
    /// paused, then stops it and clears the clip.
    /// </summary>
    private System.Collections.IEnumerator FadeNarration() {
        float initVolume = narrationSource.volume;
        float initTime = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup < initTime + 0.5f) {
            yield return 0;
            narrationSource.volume = Mathf.Lerp(initVolume, 0, (Time.realtimeSinceStartup - initTime) / 0.5f);
        }

        StopNarration();
    }

    public void RemoveNarrationClip() {
        narrationSource.clip = null;
    }

    /// <summary>
    /// Plays the clip from a temporary child of the camera, destroyed after the clip length in
    /// scaled time. The volume is multiplied by both sound settings and capped at 1. Example: 1 *
    /// 0.8 * 0.5 gives 0.4.
    /// </summary>
    public void PlaySound(AudioClip sound, float volume, float pitch) {
        GameObject soundBase = new GameObject("Snd:" + sound.name);
        soundBase.transform.parent = cam.transform;
        soundBase.transform.localPosition = Vector3.zero;
        soundBase.AddComponent<AudioSource>();
        soundBase.GetComponent<AudioSource>().pitch = pitch;
        soundBase.GetComponent<AudioSource>().rolloffMode = AudioRolloffMode.Linear;
        soundBase.GetComponent<AudioSource>().PlayOneShot(sound, Mathf.Min(volume * GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes, 1));
        StartCoroutine(DestroyIn(soundBase, sound.length));
    }

    private System.Collections.IEnumerator DestroyIn(GameObject toDestroy, float waitTime) {
        yield return new WaitForSeconds(waitTime);
        Destroy(toDestroy);
    }

    /// <summary>
    /// Filling a consumable slot needs the key to keep reporting activation. A negative slot reuses
    /// the slot from the last call.
    /// </summary>
    public void UseConsumable(bool activateIt, int slot, bool canFill, bool downKey) {
        if (slot < 0) {
            slot = slotUsingItem;
        }
        usingItem = activateIt ? Time.time : usingItem;
        // The press counts as held while the last activation is under 0.75 seconds old. Past that,
        // the timestamp resets to -10 after the bar update.
        bool pressActive = Time.time - 0.75f < usingItem;
        //just to make a reference to this conumable
        slotUsingItem = slot;
        if (!canFill && downKey) {
            PlaySound(consumableOff);
        }
        barMgr.FillConsumable(activateIt && canFill, pressActive, slot);
        if (!pressActive) {
            usingItem = -10;
        }

        // A completely full filler consumes the assigned item, empties the bar and returns to
        // idle.
        if (barMgr.consumableFiller[slot].fillAmount == 1) {
            barMgr.consumableFiller[slot].fillAmount = 0;
            barMgr.FillConsumable(false, false, slot);
            pData.UseConsumable(pData.getGear(pData.assignedConsumable[slot]));
            usingItem = -10;
            slotUsingItem = -1;
        }
    }

    public void RepositionIconGrid() {
        barMgr.RepositionIconGrid();
    }

    public LevelEnemies() {
    }

    public void PlayItemUsedSound() {
        PlaySound(itemUsedSound);
    }

    protected CheckPoint[] currentCheckpoints = null;
    /// <summary>
    /// Searches the scene for checkpoints on the first call and reuses that result afterwards.
    /// </summary>
    public CheckPoint[] GetCheckpoints() {
        if (currentCheckpoints == null) {
            currentCheckpoints = (CheckPoint[])FindObjectsOfType(typeof(CheckPoint));
        }
        return currentCheckpoints;
    }

    /// <summary>
    /// Only priority cutscenes are queued, and one already queued is ignored. A cutscene with
    /// priority at or below the head's is appended. A higher one force-stops each queued cutscene
    /// and becomes the only entry. Example: head 2, new 1 appends; new 3 replaces the queue.
    /// </summary>
    public void AddCutscene(InteractArea newCut) {
        if (!newCut.cutscene.usesPriority) {
            return;
        }
        bool alreadyQueued = false;
        foreach (InteractArea cut in currentCuts) {
            if (cut == newCut) {
                alreadyQueued = true; break;
            }
        }
        if (!alreadyQueued) {
            if (currentCuts.Length > 0 && newCut.GetPriority() <= currentCuts[0].GetPriority() || currentCuts.Length == 0) {
                System.Array.Resize(ref currentCuts, currentCuts.Length + 1);
                currentCuts[currentCuts.Length - 1] = newCut;
            }
            else {
                foreach (InteractArea cut in currentCuts) {
                    cut.ForceStop();
                }
                System.Array.Resize(ref currentCuts, 1);
                currentCuts[0] = newCut;
            }
        }
    }

    /// <summary>
    /// Shifts later entries down, so the remaining queue keeps its order and the next cutscene
    /// becomes the head when the first is removed.
    /// </summary>
    public void RemoveCutscene(InteractArea rmvCut) {
        for (int i = 0; i < currentCuts.Length; i++) {
            if (currentCuts[i] == rmvCut) {
                for (int j = i; j < currentCuts.Length - 1; j++) {
                    currentCuts[j] = currentCuts[j + 1];
                }
                System.Array.Resize(ref currentCuts, currentCuts.Length-1);
                break;
            }
        }
    }

    public InteractArea GetCurrentCutscene() {
        if (currentCuts.Length > 0) {
            return currentCuts[0];
        }

        return null;
    }

    /// <summary>
    /// Clears the last-added item 4 scaled seconds after LastItem was set.
    /// </summary>
    private System.Collections.IEnumerator Shortcut2Item() {
        yield return new WaitForSeconds(4f);

        lastItemAdded = -1;
    }

    public void ShowSaveImage() {
        if (savingImage != null) {
            StartCoroutine(ShowSaveCoro());
        }
        else {
            Debug.LogWarning("El icono de guardado no esta en el levelattributes de este nivel");
        }
    }

    /// <summary>
    /// Shows the saving icon for 2 scaled seconds.
    /// </summary>
    private System.Collections.IEnumerator ShowSaveCoro() {
        savingImage.SetActive(true);
        yield return new WaitForSeconds(2f);
        savingImage.SetActive(false);
    }

    /// <summary>
    /// Searches from the last collider down, so a later collider takes precedence where they
    /// overlap. floorNames must be aligned with floorColliders by index.
    /// </summary>
    public string GetMapFloorName() {
        for (int i = floorColliders.Length - 1; i >= 0; i--) {
            if (floorColliders[i].IsInside()) {
                return floorNames[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Restarting the named coroutine debounces repeated calls into one refresh, half a second
    /// after the last call.
    /// </summary>
    public void UpdateMinimap() {
        StopCoroutine("UpdateMinimapSoon");
        StartCoroutine("UpdateMinimapSoon");
    }

    private System.Collections.IEnumerator UpdateMinimapSoon() {
        yield return new WaitForSeconds(0.5f);

        if (floorMinimaps.Length > 0) {
            bool anyActive = false;
            // Floor minimaps are offset by one: floorColliders[i] shows floorMinimaps[i + 1], and
            // floorMinimaps[0] is used when the player is inside no collider.
            for (int i = floorColliders.Length - 1; i >= 0; i--) {
                if (floorColliders[i].IsInside() && !anyActive) {
                    anyActive = true;
                    floorMinimaps[i+1].SetActive(true);
                    break;
                }
            }
            if (!anyActive) {
                floorMinimaps[0].SetActive(true);
            }
        }
    }

    public void LoadRandomScreen() {
        LoadScreenFromList(GetAvailableScreens());
    }

    /// <summary>
    /// Picks a random available screen, and falls back to the "black" resource when none is
    /// available.
    /// </summary>
    public void LoadScreenFromList(System.Collections.Generic.List<string> availableScreens) {
        string screenName = availableScreens.Count > 0 ? availableScreens[Random.Range(0, availableScreens.Count)] : string.Empty;

        LoadingScreen(string.IsNullOrEmpty(screenName) ? "black" : screenName);
    }

    /// <summary>
    /// Keeps the screens whose switch condition holds, with loadingScreens and the switch arrays
    /// aligned by index.
    /// </summary>
    public System.Collections.Generic.List<string> GetAvailableScreens() {
        System.Collections.Generic.List<string> availableScreens = new System.Collections.Generic.List<string>();

        for (int i = 0; i < loadingScreens.Length; i++) {
            if (isLoadingSwitch(i)) {
                availableScreens.Add(loadingScreens[i]);
            }
        }
        return availableScreens;
    }

    /// <summary>
    /// Loads the screen prefab by name from the LoadingScreens resources, places it beside the base
    /// camera and then shuts the GUI down.
    /// </summary>
    public void LoadingScreen(string screenName) {
        GameObject go = (GameObject)Instantiate(Resources.Load("LoadingScreens/" + screenName));
        go.transform.parent = baseCamera.parent;
        go.transform.localPosition = Vector3.zero;
        go.SetActive(true);
        ShutdownGui();
        loadedScreen = true;
    }

    /// <summary>
    /// A screen with no switch entry, or with PS_NULL, is always available. Otherwise its operation
    /// picks the comparison against loadingSwitchValues, and any other operation means the value
    /// must differ.
    /// </summary>
    private bool isLoadingSwitch(int index) {
        if (loadingSwitchs.Length <= index || loadingSwitchs[index] == E_PSwitchs.PS_NULL) {
            return true;
        }
        if (loadingSwitchValueOperations[index] == SwitchValue.GreaterOrEqual) {
            return pData.Switchs.GreaterThan(loadingSwitchs[index], loadingSwitchValues[index]);
        }
        else if (loadingSwitchValueOperations[index] == SwitchValue.LesserOrEqual) {
            return pData.Switchs.LesserThan(loadingSwitchs[index], loadingSwitchValues[index]);
        }
        else if (loadingSwitchValueOperations[index] == SwitchValue.Equal) {
            return pData.Switchs.EqualValue(loadingSwitchs[index], loadingSwitchValues[index]);
        }
        return !pData.Switchs.EqualValue(loadingSwitchs[index], loadingSwitchValues[index]);
    }

    private Kame currSticky = null;
    /// <summary>
    /// Adding replaces the current sticky object. Removing clears it only when the given object is
    /// the current one, so removing a stale one leaves a newer sticky in place.
    /// </summary>
    public void SetSticky(Kame newSticky, bool add) {
        if (add && newSticky != currSticky) {
            currSticky = newSticky;
        }
        else if (!add && currSticky != null && newSticky == currSticky) {
            currSticky = null;
        }
    }

    public Kame GetSticky() {
        return currSticky;
    }

    public bool InvertedCam {
        get { return cam.InvertedCamera; }
    }

    public void ShowExp(float exp) {
        txtMgr.GetExperience(exp);
    }

    public void UpdateZone() {
    }

    public void LevelUp() {
        //Forzamos a la ventana de seleccion de habilidades si el jugador tiene puntos (esto evita problemas de si sale de los menus y entra otra vez)
        txtMgr.unasignedPoints.SetActive(true);
        txtMgr.levelUp.SetActive(true);
        StartCoroutine(TurnOffLvlUp());
    }
    /// <summary>
    /// Hides the level-up banner after 3 scaled seconds.
    /// </summary>
    System.Collections.IEnumerator TurnOffLvlUp() {
        yield return new WaitForSeconds(3);
        txtMgr.levelUp.SetActive(false);
    }

    /// <summary>
    /// Sets the flag first, because each character is told to re-check transformation and may read
    /// CanTransform, which returns this flag.
    /// </summary>
    public void BlockTransformation() {
        transformationAllowed = false;
        GetErgo().SendMessage("CanTransform", SendMessageOptions.DontRequireReceiver);
        GetBearer().SendMessage("CanTransform", SendMessageOptions.DontRequireReceiver);
    }

    public void RestoreTransformation() {
        transformationAllowed = true;
        GetErgo().SendMessage("CanTransform", SendMessageOptions.DontRequireReceiver);
        GetBearer().SendMessage("CanTransform", SendMessageOptions.DontRequireReceiver);
    }

    public bool CanTransform() {
        return transformationAllowed;
    }

    public void GoToMainMenu() {
        goMainMenu.ForceEnter();
    }

    public float GetComboMult() {
        return barMgr.GetComboMult();
    }
    
    /// <summary>
    /// Logs the viewport position of each listed enemy's centre for debugging screen-space
    /// targeting.
    /// </summary>
    public void GetEnemyPos() {
        foreach (EnemyAttributes enemy in lstCommon) {
            Debug.Log(enemy.gameObject + " in " + cam.GetComponent<Camera>().WorldToViewportPoint(enemy.transform.position + enemy.GetCenter()));
        }
    }
}
