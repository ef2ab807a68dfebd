/*
 * Runs the dialogue and HUD text layer for a scene. It turns text codes into the current language
 * through parallel code and language string arrays, and it shows or hides the talk panel, speaker
 * titles and choice lists. It also fades conversation models in and out and drives the cutscene
 * bars, screen fade, tutorial hint, skip prompt, interaction prompt, floating damage numbers, and
 * the coin and experience counters. Awake caches the panel roots, persistent data, level enemies
 * and bar manager that most public methods rely on. Several effects run as coroutines started by
 * name, so a repeated call can stop and restart them. Fields such as picking, pickingExp,
 * showTutorialUntil and interactingGob carry state between those calls and the coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Mostrar los textos. Puede que también se encargue de los menús
//
public class TextManager : MonoBehaviour {
	public UILabel title;
	public UILabel titleRight;
	public UILabel text;
	public UILabel biggerText;
	public UITexture backgroundTexture;
    public Animation inferiorCutsceneBar;
    public Animation superiorCutsceneBar;
    public UITexture cutsceneFade;
	public UISprite talkBackground;
	public UILabel tutorialText;
	public UISprite nextText;
    public UILabel interactText;
	
    public MemoryReader memoryReader;

	/// <summary>
	/// Set by each Awake, so the last instance to wake wins. FindTextManager falls back to a scene
	/// search while it is still null.
	/// </summary>
	public static TextManager Instance = null;
	
	/// <summary>
	/// Each label's parent object is shown or hidden per option by SetOptions, so a list can hold
	/// up to as many options as it has labels.
	/// </summary>
	public UILabel[] questionLabels;
	public UILabel[] decisionLabels;
    public bool ControllingCam
    {
        get
        {
            return controllingCam;
        }
        set
        {
            controllingCam = value;
        }
    }
	/// <summary>
	/// Written by SelectQuestion. This class sets optPressed to true but never back to false.
	/// </summary>
	[HideInInspector] public int optionSelected;
	[HideInInspector] public bool optPressed = false;
	
    public bool isInCutscene
    {
        get
        {
            return inCutscene;
        }
        set
        {
            inCutscene = value;
        }
    }

    public GameObject skip;

    public AudioClip converSelectSound;
    public AudioClip converHighlightSound;

    public ConversationModelsPool leftModels;
    public ConversationModelsPool rightModels;

	public UILabel dmgNum;

	public UILabel souls;
	public UILabel exp;

	public GameObject unasignedPoints;
	public GameObject levelUp;
	
	/// <summary>
	/// Coin counter animation state: picking is true while PickingSouls is counting, pickingTime is
	/// the start of the current 0.5 s window, and startAmount is the value the count starts from.
	/// </summary>
	bool picking = false;
	float pickingTime;
	int startAmount;

	/// <summary>
	/// Experience popup state: expGained adds up every GetExperience call until PickingExp finishes
	/// and resets it.
	/// </summary>
	bool pickingExp = false;
	float pickingExpTime;
	float expGained;

    public Camera guiCam;

    private PersistentData pData;
    private LevelEnemies lvlEnemies;
    /// <summary>
    /// Keeps each pool entry's removed prefab, keyed by that entry, so RestorePrefabModels can put
    /// it back.
    /// </summary>
    private Dictionary<ConversationModel, GameObject> deletedModels = new Dictionary<ConversationModel, GameObject>();
    private BarManager barMgr;

    /// <summary>
    /// The object that currently owns the interaction prompt, or null when none does. It lets only
    /// the owner turn the prompt off.
    /// </summary>
    protected GameObject interactingGob = null;
    private GameObject parentGob;
	
	public GameObject optionParent;
    public MenuBack optionBack;
    public GameObject decisionParent;
    public MenuBack decisionBack;

    private static Dictionary<string, int> ta;

	private GameObject fondoParent;
	
	private Vector3 localPanelPos = Vector3.zero;

    private bool controllingCam;
    // Tutorial
    private float showTutorialUntil;

    private bool init;

    private bool inCutscene = false;
    

	void Awake() {
		Instance = this;

        pData = PersistentData.FindPersistenData();
        lvlEnemies = LevelEnemies.GetLevelEnemies();

		// The talk panel root is the grandparent of the title label, and the talk background root
		// is the grandparent of talkBackground. ShowingGui, ShowGui and HideGui toggle these.
		parentGob = title.transform.parent.parent.gameObject;
		fondoParent = talkBackground.transform.parent.parent.gameObject;

        barMgr = BarManager.FindBarManager();

        // PickUpSouls later parses this label as an int, so it must always hold a plain integer.
        startAmount = pData.coins;
        souls.text = startAmount + string.Empty;

        init = true;
	}

    /// <summary>
    /// True while either menu background is still animating.
    /// </summary>
    public bool PlayingOptionAnim
    {
        get
        {
            return optionBack.PlayingAnims() || decisionBack.PlayingAnims();
        }
    }
    public bool ShowingOptions
    {
        get
        {
            return optionParent.activeSelf || decisionParent.activeSelf;
        }
    }

    bool checkingBearer = true;

    /// <summary>
    /// Re-read on every enable, which for the first enable comes after Awake has set pData.
    /// GetGearInfo uses it to pick which equipped set to compare against.
    /// </summary>
    void OnEnable()
    {
        checkingBearer = pData.usingBearer;
    }
	
	/************ MANEJO DE GUI */

    public static TextManager FindTextManager()
    {
        // Lazy lookup for callers that run before Awake, or when no instance has registered.
        if (Instance == null)
            Instance = FindObjectOfType(typeof(TextManager)) as TextManager;

        return Instance;
    }
	
	// Encontrar el texto en el idioma actual a traves del codigo que tiene asignado
	public static string Translate(string code) {
        if (string.IsNullOrEmpty(code)) return string.Empty;

		// Buscarlo en la lista de codigos
		for (int i = 0; i < AllTexts.stringCode.Length; i++) {
			if (AllTexts.stringCode[i] == code) {
				return ReplaceDinamicText(GetCurrentLang[i]);
            }
		}
		
		return "Text with code " + code + " not found!";
	}

    /// <summary>
    /// "ESP" selects Spanish, "FRE" selects French, and any other value falls back to English.
    /// </summary>
    private static string[] GetCurrentLang
    {
        get
        {
            switch (PersistentData.language)
            {
                case "ESP":
                    return TextsEsp.esp;
                case "FRE":
                    return TextsFre.fre;
                default:
                    return TextsEng.eng;
            }
        }
    }

    /// <summary>
    /// Each pass replaces the first [ItemNum:n] token, or the first [MemoriesLeft:n] token only
    /// when no ItemNum token is left. The loop ends after a pass that finds neither. The offsets 9
    /// and 14 are the lengths of the two token prefixes. Example: "[ItemNum:3] left" with
    /// allGear[3].amount = 5 becomes "5 left". "[MemoriesLeft:10]" with 4 memories counted becomes
    /// "6".
    /// </summary>
    private static string ReplaceDinamicText(string text)
    {
        int startIndex = 0;
        int endIndex = 0;

        do
        {
            // Buscar reemplazos
            // Item num
            startIndex = text.IndexOf("[ItemNum:");

            if (startIndex > -1)
            {
                endIndex = text.IndexOf("]", startIndex);

                text = text.Substring(0, startIndex) + PersistentData.FindPersistenData().allGear[int.Parse(text.Substring(startIndex + 9, endIndex - startIndex - 9))].amount
                    + text.Substring(endIndex + 1);
            }
            // Memorias
            else
            {
                startIndex = text.IndexOf("[MemoriesLeft:");

                if (startIndex > -1)
                {
                    endIndex = text.IndexOf("]", startIndex);

                    text = text.Substring(0, startIndex) + (int.Parse(text.Substring(startIndex + 14, endIndex - startIndex - 14)) - PersistentData.FindPersistenData().CountMemories())
                        + text.Substring(endIndex + 1);
                }
            }
        }
        while (startIndex != -1);

        return text;
    }

    /// <summary>
    /// Fills the stat placeholders of a gear description. Each stat is computed three ways: for the
    /// currently checked pair, and for the inspected item paired with each checked id. The two
    /// differences are shown after the base value, with a "+" when positive and colored by
    /// InventoryManager.GetColor(current, new); GetColor(0, 0) closes each color. Placeholders
    /// missing from the text are left alone.
    /// </summary>
    public string GetGearInfo(Gear gearInfo)
    {
        string info = Translate(gearInfo.description);
        int[] gearChecked = pData.GetGear(checkingBearer);
        int[] checkingGear = new int[2] { gearInfo.id, gearChecked[0] };
        int[] checkingGear1 = new int[2] { gearInfo.id, gearChecked[1] };

        // Damage values are scaled by 100 and rounded before being compared. Example: a current
        // 1.23 and a candidate 1.30 give 123 and 130, shown as "+7".
        float check = Mathf.Round(pData.CalculatePDamage(checkingGear) * 100f);
        float check1 = Mathf.Round(pData.CalculatePDamage(checkingGear1) * 100f);
        float checked0 = Mathf.Round(pData.CalculatePDamage(gearChecked) * 100f);

        float step = Mathf.Round(check - checked0);
        float step1 = Mathf.Round(check1 - checked0);

        info = info.Replace("[Damage]", (gearInfo.physicDamage + 9) +
            InventoryManager.GetColor(checked0, check) + (step > 0 ? "+" : string.Empty) + (step) + InventoryManager.GetColor(0, 0) + '\t' +
            InventoryManager.GetColor(checked0, check1) + (step1 > 0 ? "+" : string.Empty) + (step1) + InventoryManager.GetColor(0, 0) + '\n');

        // Critical chance shows a multiplier as a percent above 1. Example: 1.15 gives 15, so a
        // candidate at 1.20 shows "+5%".
        check = Mathf.Round(pData.getMult(MultType.Critical, checkingGear) * 100f - 100);
        check1 = Mathf.Round(pData.getMult(MultType.Critical, checkingGear1) * 100f - 100);
        checked0 = Mathf.Round(pData.getMult(MultType.Critical, gearChecked) * 100f - 100);

        step = Mathf.Round(check - checked0);
        step1 = Mathf.Round(check1 - checked0);

        info = info.Replace("[Critical]", gearInfo.critical + "%" + '\t' +
            InventoryManager.GetColor(checked0, check) + (step > 0 ? "+" : string.Empty) + (step) + "%" + InventoryManager.GetColor(0, 0) + '\t' +
            InventoryManager.GetColor(checked0, check1) + (step1 > 0 ? "+" : string.Empty) + (step1) + "%" + InventoryManager.GetColor(0, 0) + '\n');

        // Critical damage keeps the raw multipliers and rounds the difference to two decimals.
        // Example: 2.0 against 2.25 shows "+0.25".
        check = pData.getMult(MultType.CriticalDamage, checkingGear);
        check1 = pData.getMult(MultType.CriticalDamage, checkingGear1);
        checked0 = pData.getMult(MultType.CriticalDamage, gearChecked);

        step = Mathf.Round((check - checked0) * 100) / 100;
        step1 = Mathf.Round((check1 - checked0) * 100) / 100;

        info = info.Replace("[CriticalDamage]", "x" + gearInfo.criticalDmg + '\t' +
            InventoryManager.GetColor(checked0, check) + (step > 0 ? "+" : string.Empty) + (step) + InventoryManager.GetColor(0, 0) + '\t' +
            InventoryManager.GetColor(checked0, check1) + (step1 > 0 ? "+" : string.Empty) + (step1) + InventoryManager.GetColor(0, 0) + '\n');

        check = Mathf.Round(pData.CalculateMDamage(checkingGear) * 100f);
        check1 = Mathf.Round(pData.CalculateMDamage(checkingGear1) * 100f);
        checked0 = Mathf.Round(pData.CalculateMDamage(gearChecked) * 100f);

        step = Mathf.Round(check - checked0);
        step1 = Mathf.Round(check1 - checked0);

        info = info.Replace("[Magic]", (gearInfo.magicDamage + 9) +
            InventoryManager.GetColor(checked0, check) + (step > 0 ? "+" : string.Empty) + (step) + InventoryManager.GetColor(0, 0) + '\t' +
            InventoryManager.GetColor(checked0, check1) + (step1 > 0 ? "+" : string.Empty) + (step1) + InventoryManager.GetColor(0, 0) + '\n');

        check = Mathf.Round(pData.getMult(MultType.PhysicalArmor, checkingGear) * 100f);
        check1 = Mathf.Round(pData.getMult(MultType.PhysicalArmor, checkingGear1) * 100f);
        checked0 = Mathf.Round(pData.getMult(MultType.PhysicalArmor, gearChecked) * 100f);

        step = Mathf.Round(check - checked0);
        step1 = Mathf.Round(check1 - checked0);

        info = info.Replace("[Armor]", (gearInfo.pArmor + 9) +
            InventoryManager.GetColor(checked0, check) + (step > 0 ? "+" : string.Empty) + (step) + InventoryManager.GetColor(0, 0) + '\t' +
            InventoryManager.GetColor(checked0, check1) + (step1 > 0 ? "+" : string.Empty) + (step1) + InventoryManager.GetColor(0, 0) + '\n');

        check = Mathf.Round(pData.getMult(MultType.MagicalArmor, checkingGear) * 100f);
        check1 = Mathf.Round(pData.getMult(MultType.MagicalArmor, checkingGear1) * 100f);
        checked0 = Mathf.Round(pData.getMult(MultType.MagicalArmor, gearChecked) * 100f);

        step = Mathf.Round(check - checked0);
        step1 = Mathf.Round(check1 - checked0);

        info = info.Replace("[MagicArmor]", (gearInfo.mArmor + 9) +
            InventoryManager.GetColor(checked0, check) + (step > 0 ? "+" : string.Empty) + (step) + InventoryManager.GetColor(0, 0) + '\t' +
            InventoryManager.GetColor(checked0, check1) + (step1 > 0 ? "+" : string.Empty) + (step1) + InventoryManager.GetColor(0, 0) + '\n');

        return info;
    }

    /// <summary>
    /// Reverse of Translate, and the first matching entry wins. It compares against raw language
    /// strings, so translated text whose [ItemNum:]/[MemoriesLeft:] tokens were already replaced
    /// will not match.
    /// </summary>
    public string Detranslate(string text)
    {
        string[] currentLang = GetCurrentLang;

        for (int i = 0; i < currentLang.Length; i++)
        {
            if (currentLang[i] == text)
                return AllTexts.stringCode[i];
        }

        return "Code of text '" + text + "' not found";
    }
	
	public bool ShowingGui {
		get {
			return parentGob.activeSelf;
		}
	}
	/// <summary>
	/// Hiding the background also zeroes the talk background alpha. The option list is closed, and
	/// the boss bar is reloaded to reflect the panel change.
	/// </summary>
	public void ShowGui(bool showBackground, bool showTalkBackground) {
        UICamera.mouseClickSelects = false;
		backgroundTexture.enabled = showBackground;

        if (!showBackground)
            talkBackground.alpha = 0f;

        fondoParent.SetActive(showTalkBackground);

		parentGob.SetActive(true); 
        optionParent.SetActive(false);

        barMgr.ReloadBossBar();
	}

	public void HideGui(bool hideAlsoBars, bool hideAlsoBGTexture) {
        // An empty title puts SetText into no-speaker mode, which blanks both text labels before
        // the panel is deactivated.
        SetText(string.Empty, string.Empty, false);
		
		parentGob.SetActive(false);
        optionParent.SetActive(false);

        UICamera.mouseClickSelects = false;
		fondoParent.SetActive(false);

        if (hideAlsoBGTexture)
            backgroundTexture.enabled = false;
			
		// The bars are played in reverse and turned off by TurnOffBar rather than deactivated at
		// once.
		if (hideAlsoBars) {
            SuperiorBar(false);
            InferiorBar(false);
		}

        barMgr.ReloadBossBar();
	}
	
	// Mostrar un texto en la pantalla
	public void SetText(string idCode, string idTitle, bool alignRight) {
        if (optionParent.activeSelf)
            optionParent.SetActive(false);

        bool hideAll = string.IsNullOrEmpty(idTitle);

        text.text = biggerText.text = Translate(idCode);
        
        if (!hideAll) SetTitle(idTitle);

        text.gameObject.SetActive(!hideAll);
		title.gameObject.SetActive(!hideAll && !alignRight);
		titleRight.gameObject.SetActive(!hideAll && alignRight);
        biggerText.gameObject.SetActive(hideAll);

    }
	
	// Mostrar opciones
    public void SetOptions(int[] availableOptions, TalkOption allOptions, bool isChoose)
    {
        if (parentGob.activeSelf)
            parentGob.SetActive(false);

        if (isChoose)
        {
            decisionParent.SetActive(true);
            // Actualizarlas
            for (int i = 0; i < decisionLabels.Length; i++)
            {
                decisionLabels[i].transform.parent.gameObject.SetActive(i < availableOptions.Length);

                if (i < availableOptions.Length)
                {
                    if (availableOptions[i] >= 0)
                        decisionLabels[i].text = "[-]" + Translate(allOptions.optionText[availableOptions[i]]);
                }
            }
        }
        else
        {
            optionParent.SetActive(true);
            // Actualizarlas
            for (int i = 0; i < questionLabels.Length; i++)
            {
                questionLabels[i].transform.parent.gameObject.SetActive(i < availableOptions.Length);

                if (i < availableOptions.Length)
                {
                    if (availableOptions[i] >= 0)
                        questionLabels[i].text = "[-]" + Translate(allOptions.optionText[availableOptions[i]]);
                }
            }
        }
	}

	// Actualizar una de las opciones
	public void SetOption(string text, int index) {
		questionLabels[index].text = "[-]" + Translate(text);
	}
	
	// Métodos del botón pulsado
	private void SelectQuestion(int i) {
		optionSelected = i;
		optPressed = true;
	}
	private void SelectQuestion0() {
		SelectQuestion(0);
	}
	private void SelectQuestion1() {
		SelectQuestion(1);
	}
	private void SelectQuestion2() {
		SelectQuestion(2);
	}
	private void SelectQuestion3() {
		SelectQuestion(3);
	}
	private void SelectQuestion4() {
		SelectQuestion(4);
	}
	private void SelectQuestion5() {
		SelectQuestion(5);
	}

	// Mostrar el título de un personaje en la pantalla
	public void SetTitle(string idCode) {
		titleRight.text = title.text = Translate(idCode);
	}
	
	// Cosas de pintado de modelos
	
	private Animator GetModel(string modelName, bool onLeftSide) {
		// Pues hay que buscar el modelo para saber si hay que cambiar la animación y, en caso de que aparezca, activarlo
		Transform model = onLeftSide ? leftModels.Find(modelName) : rightModels.Find(modelName);
		// An inactive model is activated and each of its TransparentFaders is faded in with 2. An
		// already active model is returned without fading again. An unknown name gives null.
		if (model != null) {
			if (!model.gameObject.activeSelf) {
                model.gameObject.SetActive(true);
                foreach(TransparentFader fader in model.GetComponentsInChildren<TransparentFader>())
                    fader.Fade(2f);
			}
			return model.GetComponent<Animator>();
		}
		
		return null;
	}
	public void EnableModel(string modelName, bool onLeftSide, string animState) {
		Animator anim = GetModel(modelName, onLeftSide);

        // Antialiasing is turned on even when the model is not found.
        SetModelsAntialiasing(true);
            
		if (anim != null && !string.IsNullOrEmpty(animState)) {
			anim.Play("Base Layer." + animState);
		}
	}

    /// <summary>
    /// Models with TransparentFaders fade out with -2 and stay active. Only models without any
    /// fader are deactivated at once.
    /// </summary>
    public void DisableModel(string modelName, bool onLeftSide)
    {
        Transform model = onLeftSide ? leftModels.Find(modelName) : rightModels.Find(modelName);
        if (model != null)
        {
            // Fade desde el transparent fader en vez de directamente
            bool dontDisable = false;
            foreach (TransparentFader fader in model.GetComponentsInChildren<TransparentFader>())
            {
                fader.Fade(-2f);
                dontDisable = true;
            }

            if (!dontDisable)
            {
                model.gameObject.SetActive(false);
            }
        }
    }
	
	// quitar los modelos
	public void DisableAllModels() {
		// Deactivates at once, without fades, then turns antialiasing off.
		foreach(GameObject model in leftModels.GetInstancedModels()) {
			if (model.activeSelf) {
				model.SetActive(false);
			}
		}

		foreach(GameObject model in rightModels.GetInstancedModels()) {
			if (model.activeSelf) {
				model.SetActive(false);
			}
		}

        SetModelsAntialiasing(false);
	}

    public void SetModelsAntialiasing(bool newValue)
    {
        // The post effect lives on the grandparent of the left model pool.
        AntialiasingAsPostEffect antialiasing = leftModels.transform.parent.parent.GetComponent<AntialiasingAsPostEffect>();

        // Console builds use FXAA3Console, a "Low" setting uses FXAA2, and anything else uses
        // FXAA1PresetA. The mode is set even when disabling, and the effect is enabled only when
        // requested and the setting is not "None".
        antialiasing.mode = pData.console > 0 ? AAMode.FXAA3Console : pData.GetAntialiasing() == "Low" ? AAMode.FXAA2 : AAMode.FXAA1PresetA;
        antialiasing.enabled = newValue && pData.GetAntialiasing() != "None";
    }
    public void InferiorBar(bool isVisible) {
        Bar(isVisible, inferiorCutsceneBar);
	}

    public void SuperiorBar(bool isVisible) {
        Bar(isVisible, superiorCutsceneBar);
	}

    /// <summary>
    /// Picks the forward or " reverse" clip of "barras cutscene inferior"/"superior" and restarts
    /// only when that clip differs from the current one, so repeated calls with the same visibility
    /// do nothing. Stopping by name halts any pending TurnOffBar on this component, including one
    /// started for the other bar.
    /// </summary>
    private void Bar(bool isVisible, Animation usedBar)
    {
        GameObject barGob = usedBar.transform.parent.parent.gameObject;

        if (!barGob.activeSelf && isVisible)
            barGob.SetActive(true);

        string animName = isVisible ? "barras cutscene " + (usedBar == inferiorCutsceneBar ? "inferior" : "superior") : "barras cutscene " + (usedBar == inferiorCutsceneBar ? "inferior" : "superior") + " reverse";

        if (usedBar.clip == null || animName != usedBar.clip.name)
        {
            StopCoroutine("TurnOffBar");
			
            usedBar.clip = usedBar[animName].clip;
			
            usedBar.Play();

            if (!isVisible)
                StartCoroutine("TurnOffBar", usedBar);
        }
    }

    /// <summary>
    /// Waits until the reverse clip stops or reaches its length. It then clears the clip so the
    /// next Bar call replays, and deactivates the bar root.
    /// </summary>
    private IEnumerator TurnOffBar(Animation usedBar)
    {
        while (usedBar.clip != null && (usedBar.isPlaying && barInAnim(usedBar)))
            yield return 0;

        usedBar.Stop();
        usedBar.clip = null;
        usedBar.transform.parent.parent.gameObject.SetActive(false);
    }
	
	/** Comprobar en qué momento de la animación estamos */
    private bool barInAnim(Animation usedBar) {
		return (usedBar[usedBar.clip.name].time < usedBar.clip.length);
	}
    // TUTORIAL
    public void ShowTutorialText(string idCode, float duration) {
        // The deadline is absolute. Example: a duration of 3 at time 10 keeps the hint until 13. A
        // call while the hint is shown only moves the deadline, which the running TutorialCoro
        // reads every frame.
        showTutorialUntil = duration + Time.time;

        tutorialText.text = Translate(idCode);

        GameObject tutoParent = tutorialText.transform.parent.parent.gameObject;

        if (!tutoParent.activeSelf)
            StartCoroutine(TutorialCoro(tutoParent));
    }

    public void HideTutorialText()
    {
        // A zero deadline makes TutorialCoro end on its next frame.
        showTutorialUntil = 0;
    }

    IEnumerator TutorialCoro(GameObject tutoParent) {
        tutoParent.SetActive(true);
        while (Time.time < showTutorialUntil)
            yield return 0;

        tutoParent.SetActive(false);
    }

    public void ShowPressText(bool showIt)
    {
        nextText.gameObject.SetActive(showIt);
    }

    /// <summary>
    /// Restarts the 4 s timer, so each call keeps the skip prompt visible for another 4 s.
    /// </summary>
    public void ShowSkip()
    {
        StopCoroutine("HideSkip");
        skip.SetActive(true);
        StartCoroutine("HideSkip");
    }

    public void ForceHideSkip()
    {
        StopCoroutine("HideSkip");
        skip.SetActive(false);
    }

    IEnumerator HideSkip()
    {
        yield return new WaitForSeconds(4f);
        skip.SetActive(false);
    }

    public bool InteractTextActive()
    {
        return interactingGob != null;
    }
	// Mostrar la frase de botón de acción
    public void InteractButton(GameObject newGob, string idText, bool turnOn)
    {
        // Turning the prompt off is accepted only from the object that owns it. An object leaving
        // its area therefore cannot hide the prompt of another. The panel also stays hidden while
        // HideInteractText(true) is in force.
        if (turnOn || interactingGob == newGob) // Solo permitir cambios si se activa, o si estamos cambiando de área
        {
            interactingGob = turnOn ? newGob : null;

            barMgr.ReloadBossBar();

            interactText.text = Translate(idText);
            if (interactText != null)
                interactText.transform.parent.parent.gameObject.SetActive(turnOn && !hidingInteractText);
        }
    }
	
	// Permitir/Prohibir la posesion del jugador
    public void TransformationAllowed(GameObject newGob, bool turnOn)
    {
        // Uses the same ownership check as InteractButton but does not take ownership. turnOn
        // passes false to Skill0State.
        if (turnOn || interactingGob == newGob) // Solo permitir cambios si se activa, o si estamos cambiando de área
        {
            lvlEnemies.Skill0State(!turnOn);
        }
    }

    public void RestorePlayerTransformation()
    {
        if (lvlEnemies != null)
        {
            lvlEnemies.Skill0State(true);
        }
    }

    private bool hidingInteractText;
    /// <summary>
    /// The flag persists, so InteractButton keeps the panel hidden until it is cleared. Unhiding
    /// reshows the panel only when some object owns the prompt.
    /// </summary>
    public void HideInteractText(bool hide)
    {
        hidingInteractText = hide;

        if (hide && interactText.transform.parent.parent.gameObject.activeSelf)
        {
            interactText.transform.parent.parent.gameObject.SetActive(false);
        }
        else if (!hide && interactingGob != null)
        {
            interactText.transform.parent.parent.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Only clears the flag and does not reshow the panel.
    /// </summary>
    public void RestoreInteractText()
    {
        hidingInteractText = false;
    }
    /// <summary>
    /// Applies the change only after the given InteractArea stops using its item.
    /// </summary>
    public void HideInteractText(bool hide, InteractArea cutscene)
    {
        StartCoroutine(InteractTextAfterCut(hide, cutscene));
    }
    private IEnumerator InteractTextAfterCut(bool hide, InteractArea cutscene)
    {
        while (cutscene.UsingItem)
            yield return 0;

        HideInteractText(hide);
    }

    /// <summary>
    /// The fade root is activated for positive values but never deactivated here. The fade texture
    /// object itself follows newValue &gt; 0, so Fade(0) hides the texture and leaves the root
    /// active.
    /// </summary>
    public void Fade(float newValue)
    {
        GameObject fadeParent = cutsceneFade.transform.parent.parent.gameObject;
        if (!fadeParent.activeSelf && newValue > 0)
        {
            fadeParent.SetActive(true);
        }

        cutsceneFade.alpha = newValue;
        if (cutsceneFade.gameObject.activeSelf != (newValue > 0))
            cutsceneFade.gameObject.SetActive(newValue > 0);
    }

	/// <summary>
	/// Clones the dmgNum template under the same parent and scale, with crits scaled by 1.4. All
	/// fields are set before the clone is activated. The new floating number replaces the
	/// character's currDmgNumber.
	/// </summary>
	public void SpawnDamage(Transform hitTarget, Vector3 hitOffset, int value, Color colorCode, CharacterAttributes charAttr, bool isCrit)
	{
		UILabel damageLabel = Instantiate(dmgNum.gameObject).GetComponent<UILabel>();
		damageLabel.transform.parent = dmgNum.transform.parent;
		damageLabel.transform.localScale = dmgNum.transform.localScale;

		if (isCrit)
		{
			damageLabel.transform.localScale *= 1.4f;
		}

		UIFloatingNumber floatingNumber = damageLabel.GetComponent<UIFloatingNumber>();
		floatingNumber.offset = hitOffset;
		floatingNumber.target = hitTarget;
		floatingNumber.affectedChar = charAttr;
		floatingNumber.isCrit = isCrit;

		damageLabel.text = "" + value;
		damageLabel.color = colorCode;

		charAttr.currDmgNumber = floatingNumber;
		
		damageLabel.gameObject.SetActive(true);
	}

    public void DeleteTalkModels(bool left, string[] excluded)
    {
        // Hay que borrar los modelos prefab antiguos
        ConversationModelsPool pool = left ? leftModels : rightModels;

        // Each pool entry whose model name is not in the excluded list has its prefab stored in
        // deletedModels and then cleared from the pool.
        for (int i = 0; i < pool.allModels.Length; i++)
        {
            if (!NameInList(pool.allModels[i].model.name, excluded))
            {
                deletedModels[pool.allModels[i]] = pool.allModels[i].model;
                pool.allModels[i].model = null;
            }
        }
    }

    /// <summary>
    /// Puts every stored prefab back into its entry and empties the store.
    /// </summary>
    public void RestorePrefabModels()
    {
        foreach (KeyValuePair<ConversationModel, GameObject> deleted in deletedModels)
            deleted.Key.model = deleted.Value;
        deletedModels.Clear();
    }

    /// <summary>
    /// Exact, case-sensitive comparison.
    /// </summary>
    private bool NameInList(string name, string[] excluded)
    {
        for (int i = 0; i < excluded.Length; i++)
        {
            if (name == excluded[i])
                return true;
        }

        return false;
    }

    // Recoger items
    public void PickupItem(int itemCode, GameObject pickGob, bool turnOn, float duration)
    {
        // Uses the same ownership rule as InteractButton and is ignored while this component is
        // disabled. Non-negative codes fill the "obtained" text with a colored icon and item name,
        // -1 uses "NewEntry", and any other negative code uses "NewReport". A positive duration
        // schedules the prompt to switch off.
        if (turnOn || interactingGob == pickGob)
        {
            if (this.enabled)
            {
            interactingGob = turnOn ? pickGob : null;

            barMgr.ReloadBossBar();

            // -1 es para poner el texto de enemigo nuevo
            if (itemCode >= 0)
            {
                interactText.text = Translate("obtained").Replace("[Item]", GetItemColor(pData.allGear[itemCode].gearType) + Gear.GetItemIcon(pData.allGear[itemCode].gearType) + Translate(pData.allGear[itemCode].name) + "[-]");
            }
            else
            {
                interactText.text = itemCode == -1 ? Translate("NewEntry") : Translate("NewReport");
            }

            if (interactText != null)
                interactText.transform.parent.parent.gameObject.SetActive(turnOn);

            if (turnOn && duration > 0)
            {
                StartCoroutine(InteractTextOffIn(pickGob, duration));
            }
            }
        }
    }

    /// <summary>
    /// Turns the prompt off only if pickGob still owns it. Item code 0 is passed just to satisfy
    /// the call.
    /// </summary>
    IEnumerator InteractTextOffIn(GameObject pickGob, float wait)
    {
        yield return new WaitForSeconds(wait);
        PickupItem(0, pickGob, false, -1);
    }

    // La narración antes de hacer el texto de "Has obtenido ..."
    public IEnumerator PickupNarrationItem(int itemCode, GameObject pickGob, bool turnOn, float duration)
    {
        // Waits for the narration panel to open, then for it to close, and only then shows the
        // pickup. Being an iterator, it does nothing unless started as a coroutine.
        GameObject narrationParent = memoryReader.transform.parent.gameObject;

        while (!narrationParent.activeSelf || !memoryReader.gameObject.activeSelf)
            yield return 0;

        while (narrationParent.activeSelf && memoryReader.gameObject.activeSelf)
            yield return 0;

        PickupItem(itemCode, pickGob, turnOn, duration);
    }

	// Momeda
	
	public void PickUpSouls() {
		// Each pickup restarts the 0.5 s window from the number shown right now, so a pickup
		// during a count continues from the displayed value. A counting coroutine that is already
		// running simply reads the new window.
		pickingTime = Time.time;
		startAmount = int.Parse(souls.text);
		
		if (!picking) {
			StopCoroutine("PickingSouls");
			StartCoroutine("PickingSouls");
		}
    }
		
    public static void AchievementUnlockedDebug(Achievements logro, int valor, int maximo)
    {
    }

	// Coroutine
	IEnumerator PickingSouls() {
		picking = true;
		
		souls.transform.parent.parent.gameObject.SetActive(true);
		// Linear count toward pData.coins. Example: starting at 100 with 150 coins, 0.25 s in
		// gives 100 + (int)(0.5 * 50) = 125.
		while (pickingTime + 0.5f > Time.time) {
			souls.text = "" + (startAmount + (int) (((Time.time - pickingTime) / 0.5f) * (pData.coins - startAmount)));
			yield return 0;
		}
		souls.text = "" + (pData.coins);
		
		picking = false;
		yield return new WaitForSeconds(2f);

        // A pickup during the 2 s wait sets picking again, which keeps the counter visible.
        if (!picking)
			souls.transform.parent.parent.gameObject.SetActive(false);
    }

    // EXP

    public void GetExperience(float amount) {
        // Each call adds to the total and restarts the 2.5 s window, which the running PickingExp
        // reads.
        pickingExpTime = Time.time;
        expGained += amount;

        if (!pickingExp) {
            StopCoroutine("PickingExp");
            StartCoroutine("PickingExp");
        }
    }

    /// <summary>
    /// The popup is fully opaque for 2 s and then fades over 0.5 s. Lerp clamps its factor, so
    /// early frames give alpha 1, and at 2.25 s the factor is 0.5, giving alpha 0.5. The total is
    /// reset once the window ends.
    /// </summary>
    IEnumerator PickingExp() {
        pickingExp = true;

        exp.transform.parent.gameObject.SetActive(true);
        while (pickingExpTime + 2.5f > Time.time) {
            exp.text = "+" + (int)expGained + " " + Translate("Exp");
            exp.alpha = Mathf.Lerp(1f, 0f, ((Time.time - (pickingExpTime + 2f)) / 0.5f));

            yield return 0;
        }

        pickingExp = false;
        expGained = 0;

		if (!pickingExp)
        	exp.transform.parent.gameObject.SetActive(false);
    }

	// Obtener el color del item en relación a su tipo
	private string GetItemColor(GearType type)
	{
		// Returns a hex color tag for the gear type, which PickupItem closes after the item name.
		switch (type) 
		{
		    default:// No entra aqui nunca
			    return "[-]";
		    case GearType.Weapon:
			    return "[DDD724]";
            case GearType.Artifact:
			    return "[0065CB]";
            case GearType.Consumable:
			    return "[D00000]";
            case GearType.Other:
                return "[007F11]";
		}
	}

    // Mostrar los textos de la narración
    public void ShowNarration(string titleCode, string textCode, string audioNarration)
    {
        // Starts the narration after a 0.6 s delay.
        StartCoroutine(Narration(titleCode, textCode, audioNarration, 0.6f));
    }

    IEnumerator Narration(string titleCode, string textCode, string audioNarration, float wait)
    {
        // Player control and pausing are stopped before the delay. The panel opened afterwards is
        // the one PickupNarrationItem waits on.
        lvlEnemies.StopControl();
        lvlEnemies.DisablePause();

        yield return new WaitForSeconds(wait);
        
        memoryReader.transform.parent.gameObject.SetActive(true);
        memoryReader.ShowText(Translate(titleCode), Translate(textCode), audioNarration);
    }

    /// <summary>
    /// Only forwards the change to the bar manager and level enemies when they exist. Labels this
    /// class has already filled keep their text.
    /// </summary>
    public void ChangeLanguage()
    {
        if (barMgr != null)
            barMgr.ChangeLanguage();

        if (lvlEnemies != null)
            lvlEnemies.ChangeLanguage();
    }
}
