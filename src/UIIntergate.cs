/*
 * Drives an NGUI options and main menu. It loads audio, graphics, language, difficulty,
 * key-binding and skin settings into widgets, and writes user changes back to GameConfig.Instance
 * and a PersistentData object. Awake finds PersistentData once and fills every widget, and
 * GetCurrValues repeats that refresh later. The Set/Store callbacks push a single widget's value
 * into config, apply it at once where possible, and save through PersistentData. The rest handles
 * the login list, save-slot selection, the one-way switch to the easy difficulty, and browsing the
 * two skin lists. One instance is kept in a static field for lookups.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIIntergate : MonoBehaviour {
	/// <summary>
	/// Each slider is paired with the label that shows its value as a whole percentage.
	/// </summary>
	public UIScrollBar musicScroll;	public UILabel musicPercent;
	public UIScrollBar sfxScroll;	public UILabel sfxPercent;
	public UIScrollBar voicesScroll;	public UILabel voicesPercent;
	public UIScrollBar mouseScroll;	public UILabel mousePercent;
	
	public UIPopupList resList;
	public UIPopupList qualityList;
	public UIPopupList framerate;
	public UIPopupList vSync;
	public UIPopupList blur;
	public UIToggle invertY;
	public UIPopupList antialiasing;
	public UIPopupList dificulty;
	public UIPopupList language;
	public UIButtonColor dificultColor;
	
	/// <summary>
	/// Dialog opened when the player picks the first difficulty item. Index 0 of each of the two
	/// arrays below is its confirm widget and index 1 its cancel widget.
	/// </summary>
	public GameObject confirmationDificulty;
	public UISprite[] dificultyConfirmButtons;
	public UILabel[] dificultyConfirmLabels;

	/// <summary>
	/// Set by the login and new/load entry points. SetSlot reads it to choose between the continue
	/// fade and the new-game fade.
	/// </summary>
	private bool isLoadedGame;
	public UIToggle showEnemyDmg;
	public UIToggle showPlayerDmg;
	public UIToggle autoRotateCam;
	public UIToggle showMinimap;
	public UIToggle showEnemyLifebars;
	public UIToggle smoothCamera;

	public GameObject mainMenu;
	public GameObject login;
	public UIInput username;
	public UIFade newFade;
	public UIFade continueFade;
	public UILabel continueText;
	public GameObject selectMenu;
	public AudioClip successLogin;
	public AudioClip failLogin;
	public UILabel[] slotText;
	/// <summary>
	/// Slot numbers start at 1, matching the PlayerPrefs key suffixes in SetSlotNames and the
	/// SetSlot1..SetSlot5 callbacks.
	/// </summary>
	public int selectedSlot=1;
	public UIButtonKeys[] menuBts;
	/// <summary>
	/// Counts failed TryLogin calls; reaching 10 quits the application.
	/// </summary>
	private int connectAttempts = 0;

	public UIButtonKeys bearerButton;
	public UILabel bearerSkinName;

	public UIButtonKeys ergoButton;
	public UILabel ergoSkinName;

	/// <summary>
	/// keyNames, origKeys and padWin are parallel arrays: RestoreKey uses one index to pick a
	/// binding name, its default keyboard key and its default pad input.
	/// </summary>
	public GameObject[] keys;
	public GameObject[] padKeys;
	public string[] keyNames;
	public KeyCode[] origKeys;
	public string[] padWin;
	public string[] padOSX;
	public string[] padLinux;
	public string[] padPS4;
	public UILabel blackBarText;

	//Variable to ensure that only one Intergate is available for OnPress callbacks;
	public bool forceInstance;
	
	public UICamera disableInputOnSelect;
	
	/// <summary>
	/// Shared instance returned by GetIntergate. Awake claims it when it is empty or when
	/// forceInstance is set, so a forced object replaces an earlier one.
	/// </summary>
	private static UIIntergate instance;
	private PersistentData pData;
	private string[] backupNames;

	/// <summary>
	/// Lazily falls back to searching the scene when no Awake has registered an instance yet. It
	/// returns null if the scene holds no UIIntergate.
	/// </summary>
	public static UIIntergate GetIntergate () {
		if (instance == null) {
			instance = (UIIntergate)GameObject.FindObjectOfType(typeof(UIIntergate));
		}
		return instance;
	}

	public string[] bearerSkins;
	public Transform[] bearerPrefabs;
	public GameObject[] bearerImgs;
	public int[] bearerReq;

	public string[] ergoSkins;
	public Transform[] ergoPrefabs;
	public GameObject[] ergoImgs;
	public int[] ergoReq;
	
	private int ergoIndex;
	private int bearerIndex;

	/// <summary>
	/// Two fixed lists of animation state names. The getters return these same arrays, not copies.
	/// </summary>
	private string[] combinedA = new string[]{"idle","run"};
	private string[] combinedB = new string[]{"njumpbegin","njumpends","falling"};

	public string[] GetCombA {
		get { return combinedA; }
	}

	public string[] GetCombB {
		get { return combinedB; }
	}

	/// <summary>
	/// Awake must run before any callback that reads pData without the null check, since only Awake
	/// and the lazy checks assign it. The order matters in places: langs may be narrowed before the
	/// language lookup, and menu buttons must exist before ContinueAvailable.
	/// </summary>
	void Awake () {
		//If there is no instance or the force is ON, allow the gameObject.
		if (instance == null || forceInstance) {
			instance = this;
		}
		
		pData = PersistentData.FindPersistenData ();
		musicScroll.value = GetMusic ();
		// The cast truncates, so a stored volume of 0.756 shows as "75%".
		musicPercent.text = (int)(musicScroll.value*100) + "%";
		sfxScroll.value = GetSFX ();
		sfxPercent.text = (int)(sfxScroll.value*100) + "%";
		if(voicesScroll != null) voicesScroll.value = GetVoices ();
		if(voicesPercent != null) voicesPercent.text = (int)(voicesScroll.value*100) + "%";
		mouseScroll.value = GetSensibility ();
		// The slider spans -50% to +50%, centred on 0.5: a value of 0.5 shows 0%, 0 shows -50% and
		// 1 shows 50%.
		mousePercent.text = ((int)(mouseScroll.value*100) - 50) + "%";
		resList.items = new List<string>();
		antialiasing.value = pData.GetAntialiasing ();
		int selectedLang = 0;
		// Replaces the instance language table for the rest of this object's life. SetLanguage and
		// ReloadLanguage then also see only "KOR" at index 0.
		if(pData.koreanOnly) langs = new string[]{"KOR"};
		// If the stored language is not in langs, selectedLang stays 0 and the first popup item is
		// shown.
		for(int i = 0; i < langs.Length; i++) if(langs[i] == PersistentData.language){
			selectedLang = i;
			break;
		}
		language.value = language.items [selectedLang];
		// The popup stays usable only while the stored level is MEDIUM and no select menu is
		// assigned. After DifConfirm sets EASY, it comes back greyed and disabled.
		bool normalDificulty = pData.getDificultyLevel() == E_DLevel.MEDIUM && selectMenu == null; 
		dificultColor.defaultColor = normalDificulty?Color.black:Color.grey;
		dificultColor.UpdateColor(true);
		dificulty.GetComponent<Collider>().enabled = normalDificulty;
		// The enum value minus one indexes the popup items, so a level with value 1 shows
		// items[0]. New Game+ saves show "Locked" instead.
		dificulty.value = pData.IsNewGamePlus?"Locked":dificulty.items [(int)pData.getDificultyLevel() - 1];
		dificulty.enabled = normalDificulty;
		// PersistentData stores the vSync and blur choices as popup item indices, as SetVSync and
		// SetBlur write them.
		vSync.value = vSync.items [pData.GetVSync ()];
		if(blur != null) blur.value = blur.items [pData.GetBlur ()];
		// A negative stored frame rate means no cap and maps to the first item. Any other value
		// maps to the second item.
		framerate.value = pData.GetFrameRate()<0?framerate.items[0]:framerate.items[1];
		// The list is rebuilt from the display's modes as "WIDTHxHEIGHT" strings. The item
		// matching the current screen size becomes the selection; if none matches, the value is
		// left unchanged.
		foreach (Resolution r in Screen.resolutions) {
			string data = r.width + "x" + r.height;
			resList.items.Add (data);
			if(r.width == Screen.width && r.height == Screen.height) resList.value = data;
		}
		qualityList.items = new List<string>(QualitySettings.names);
		qualityList.value = QualitySettings.names [QualitySettings.GetQualityLevel ()];
		// InvertY is stored as -1 for inverted and 1 for normal, as StorePadUse writes it.
		invertY.value = pData.InvertY == -1;

		if(showEnemyDmg != null) showEnemyDmg.value = GameConfig.Instance.showEnemyDamages;
		if(showPlayerDmg != null) showPlayerDmg.value = GameConfig.Instance.showPlayerDamages;
		if(autoRotateCam != null) autoRotateCam.value = GameConfig.Instance.autoRotateCam;
		if(showMinimap != null) showMinimap.value = GameConfig.Instance.showMinimap;
		if(showEnemyLifebars != null) showEnemyLifebars.value = GameConfig.Instance.showEnemyLifebars;
		if(smoothCamera != null) smoothCamera.value = GameConfig.Instance.smoothCamMov;
		

		ergoIndex = pData.GetErgoIndexSkin;
		bearerIndex = pData.GetBearerIndexSkin;

		if(mainMenu != null) {
			mainMenu.SetActive(true);
			ShowSkinNames();
		}

		// Static prefabs on LevelEnemies are only given defaults from the stored skin indices when
		// nothing has set them yet.
		if(bearerPrefabs != null && bearerPrefabs.Length > 0) {
			if(LevelEnemies.bearerPrefab == null) 
				LevelEnemies.bearerPrefab = bearerPrefabs[bearerIndex];
			if(LevelEnemies.ergoPrefab == null)
				LevelEnemies.ergoPrefab = ergoPrefabs[ergoIndex];
		}

		ContinueAvailable();

		if(continueText != null) 
			continueText.text = TextManager.Translate("Continue") + (pData.LastSaveGamePlus?"+":string.Empty);


		// An empty "Keys" preference triggers a full reset and save of the listed keys. Otherwise,
		// only bindings whose pad entry is empty are restored, and they are not saved here.
		if (string.IsNullOrEmpty (PlayerPrefs.GetString("Keys"))) {
			this.ResetKeys ();
		} else {
			for (int i = 0; i < pData.keysInfo.Length; i++) {
				//La diferenciacion se hace por el contenido de la configuracion, vacio indica primera ejecucion
				if (string.IsNullOrEmpty (pData.keysInfo [i].padKey)) {
					this.RestoreKeyByName (pData.keysInfo [i].name);
				}
			}
		}
	}




	/// <summary>
	/// Re-reads the same settings as Awake so the widgets match current config. It also pushes the
	/// SFX volume into NGUI and every PlaySound, and refreshes the music handler so sound follows
	/// the reloaded values.
	/// </summary>
	public void GetCurrValues(){
		musicScroll.value = GetMusic ();
		musicPercent.text = (int)(musicScroll.value*100) + "%";
		sfxScroll.value = GetSFX ();
		sfxPercent.text = (int)(sfxScroll.value*100) + "%";
		if(voicesScroll != null) voicesScroll.value = GetVoices ();
		if(voicesPercent != null) voicesPercent.text = (int)(voicesScroll.value*100) + "%";
		mouseScroll.value = GetSensibility ();
		mousePercent.text = ((int)(mouseScroll.value*100) - 50) + "%";
		antialiasing.value = pData.GetAntialiasing ();
		int selectedLang = 0;
		for(int i = 0; i < langs.Length; i++) if(langs[i] == PersistentData.language){
			selectedLang = i;
			break;
		}
		language.value = language.items [selectedLang];
		bool normalDificulty = pData.getDificultyLevel() == E_DLevel.MEDIUM && selectMenu == null; 
		dificultColor.defaultColor = normalDificulty?Color.black:Color.grey;
		dificultColor.UpdateColor(true);
		dificulty.GetComponent<Collider>().enabled = normalDificulty;
		dificulty.value = pData.IsNewGamePlus?"Locked":dificulty.items [(int)pData.getDificultyLevel() - 1];
		dificulty.enabled = normalDificulty;
		vSync.value = vSync.items [pData.GetVSync ()];
		framerate.value = pData.GetFrameRate()<0?framerate.items[0]:framerate.items[1];
		resList.items = new List<string>();
		foreach (Resolution r in Screen.resolutions) {
			string data = r.width + "x" + r.height;
			resList.items.Add (data);
			if(r.width == Screen.width && r.height == Screen.height) resList.value = data;
		}
		qualityList.items = new List<string>(QualitySettings.names);
		qualityList.value = QualitySettings.names [QualitySettings.GetQualityLevel ()];
		invertY.value = pData.InvertY == -1;
		
		if(showEnemyDmg != null) showEnemyDmg.value = GameConfig.Instance.showEnemyDamages;
		if(showPlayerDmg != null) showPlayerDmg.value = GameConfig.Instance.showPlayerDamages;
		if(autoRotateCam != null) autoRotateCam.value = GameConfig.Instance.autoRotateCam;
		if(showMinimap != null) showMinimap.value = GameConfig.Instance.showMinimap;
		if(showEnemyLifebars != null) showEnemyLifebars.value = GameConfig.Instance.showEnemyLifebars;
		if(smoothCamera != null) smoothCamera.value = GameConfig.Instance.smoothCamMov;

		ergoIndex = pData.GetErgoIndexSkin;
		bearerIndex = pData.GetBearerIndexSkin;
		
		if(mainMenu != null) {
			mainMenu.SetActive(true);
			ShowSkinNames();
		}

		if(bearerPrefabs != null && bearerPrefabs.Length > 0) {
			if(LevelEnemies.bearerPrefab == null) 
				LevelEnemies.bearerPrefab = bearerPrefabs[bearerIndex];
			if(LevelEnemies.ergoPrefab == null)
				LevelEnemies.ergoPrefab = ergoPrefabs[ergoIndex];
		}

		NGUITools.soundVolume = GetSFX ();
		foreach (PlaySound audio in GameObject.FindObjectsOfType<PlaySound>()) {
			audio.UpdateVolume ();
		}
		MusicHandler.GetMusicHandler ().UpdateVolume ();
	}

	private bool userLoaded;
	
	public void UserLoaded(bool value){
		userLoaded = value;
	}
	
	/// <summary>
	/// Always returns true, so every save guarded by it runs.
	/// </summary>
	bool CanSaveConfig{
		get{
			return true;
		}
	}
	
	/// <summary>
	/// Applies a new SFX volume everywhere it is used: the percent label, GameConfig, persistent
	/// storage, NGUI's global sound volume and each PlaySound in the scene.
	/// </summary>
	public void SetSFX (float newValue) {	
		sfxPercent.text = (int)(newValue*100) + "%";

		GameConfig.Instance.SfxVolume = newValue;

		// pData is fetched here if still null, so the callback works even when invoked before
		// Awake has assigned it.
		if (pData == null) pData = PersistentData.FindPersistenData ();
		if(CanSaveConfig) pData.SetSFX (newValue);
		NGUITools.soundVolume = newValue;
		foreach (PlaySound audio in GameObject.FindObjectsOfType<PlaySound>()) {
			audio.UpdateVolume ();
		}
	}

	public void SetContinuePlus(){
		if(continueText != null) {
			if (pData == null) pData = PersistentData.FindPersistenData ();
			continueText.text = TextManager.Translate("Continue") + (pData.LastSaveGamePlus?"+":string.Empty);
		}
	}

	public void StoreSfx () {
		SetSFX(sfxScroll.value);
	}
	
	/// <summary>
	/// Updates the label, GameConfig and storage only. Voice playback volume is not pushed to any
	/// component here.
	/// </summary>
	public void SetVoices (float newValue) {
		voicesPercent.text = (int)(newValue*100) + "%";

		GameConfig.Instance.VoiceVolume = newValue;	

		if (pData == null) pData = PersistentData.FindPersistenData ();
		if(CanSaveConfig)
			pData.SetVoices (newValue);
	}
	
	public void StoreVoices () {
		SetVoices(voicesScroll.value);
	}
	
	//Called when Music sound changes
	public void SetMusic (float newValue) {
		musicPercent.text = (int)(newValue*100) + "%";

		// The music handler is refreshed right after GameConfig changes so the new volume is heard
		// immediately.
		GameConfig.Instance.SetMusic(newValue);
	 	MusicHandler.GetMusicHandler().UpdateVolume ();
		if (pData == null) pData = PersistentData.FindPersistenData ();
		if(CanSaveConfig) pData.SetMusic (newValue);
	}

	/// <summary>
	/// Reads the slider directly rather than taking a parameter. The same 0..1 value is stored and
	/// passed to the main camera's MouseCamera, if both exist.
	/// </summary>
	public void SetSensibility () {
		float newValue = mouseScroll.value;
		mousePercent.text = ((int)(mouseScroll.value*100) - 50) + "%";
		if (pData == null) pData = PersistentData.FindPersistenData ();
		if(CanSaveConfig) pData.SetSensibility (newValue);
		if (Camera.main != null) {
			MouseCamera mc = Camera.main.GetComponent<MouseCamera>();
			if(mc != null) mc.SetSensibility(newValue);
		}
	}

	
	float GetSensibility () {
		return pData.GetSensibility ();
	}
	
	/// <summary>
	/// The Increase/Decrease helpers step a slider by 0.01 and clamp it to the range 0..1.
	/// </summary>
	void DecreaseSensibility () {
		mouseScroll.value -= 0.01f;
		if (mouseScroll.value < 0) mouseScroll.value = 0;
	}
	
	void IncreaseSensibility () {
		mouseScroll.value += 0.01f;
		if (mouseScroll.value > 1) mouseScroll.value = 1;
	}
	
	
	public void StoreMusic () {
		SetMusic (musicScroll.value);
	}

	void DecreaseMusic () {
		musicScroll.value -= 0.01f;
		if (musicScroll.value < 0) musicScroll.value = 0;
	}
	
	void IncreaseMusic () {
		musicScroll.value += 0.01f;
		if (musicScroll.value > 1) musicScroll.value = 1;
	}
	
	public float GetSFX () {
		return GameConfig.Instance.SfxVolume;
	}
	
	void DecreaseSFX () {
		sfxScroll.value -= 0.01f;
		if (sfxScroll.value < 0) sfxScroll.value = 0;
	}
	
	void IncreaseSFX () {
		sfxScroll.value += 0.01f;
		if (sfxScroll.value > 1) sfxScroll.value = 1;
	}

	public float GetVoices () {
		return GameConfig.Instance.VoiceVolume;
	}
	
	void DecreaseVoices () {
		voicesScroll.value -= 0.01f;
		if (voicesScroll.value < 0) voicesScroll.value = 0;
	}
	
	void IncreaseVoices () {
		voicesScroll.value += 0.01f;
		if (voicesScroll.value > 1) voicesScroll.value = 1;
	}

	public float GetMusic () {
		return GameConfig.Instance.MusicVolume;
	}

	/// <summary>
	/// Parses a "WIDTHxHEIGHT" entry such as "1920x1080" into 1920 and 1080, and switches to
	/// fullscreen at that size only if it differs from the current one. Text without an 'x' or with
	/// non-numeric parts makes int.Parse or the array index throw.
	/// </summary>
	public void SetResolutionValue (string newRes) {
		string[] data = newRes.Split('x');
		int w = int.Parse (data [0]);
		int h = int.Parse (data [1]);
		if (Screen.width != w || Screen.height != h) {
			Screen.SetResolution (w, h, true);
		}		
	}

	public void SetResolution () {
		SetResolutionValue (resList.value);		
	}
	
	/// <summary>
	/// vSync and antialiasing are re-read from storage after the quality change so their popups
	/// show the stored choices again.
	/// </summary>
	public void SetQuality () {
		SetQualitySetting (this.qualityList.value);
		vSync.value = vSync.items [pData.GetVSync ()];
		antialiasing.value = pData.GetAntialiasing ();
	}

	private LevelEnemies lvlEnemies;

	/// <summary>
	/// Selects the quality level whose name matches, skipping the call when it is already active.
	/// Afterwards it overwrites shadowDistance with the current level's value, so the level's
	/// distance wins over the preset's own.
	/// </summary>
	public void SetQualitySetting (string newQuality) {
		for (int i = 0; i<QualitySettings.names.Length; i++) {
			if (newQuality == QualitySettings.names [i] && QualitySettings.GetQualityLevel() != i) {
				QualitySettings.SetQualityLevel (i, true);
			}
		}
		if(lvlEnemies == null)
			lvlEnemies = LevelEnemies.GetLevelEnemies();
		if(lvlEnemies != null) {
			QualitySettings.shadowDistance = lvlEnemies.GetLevelShadowDistance;
		}
	}

	/// <summary>
	/// Language codes in the same order as the language popup items; SetLanguage and ReloadLanguage
	/// map between them by index.
	/// </summary>
	private string[] langs = new string[]{"ENG","ESP","FRE","KOR"};
	
	/// <summary>
	/// Finds the index of the chosen popup item (0 if none matches) and reloads only when that
	/// language differs from the active one. The config is saved either way.
	/// </summary>
	public void SetLanguage () {
		int newLang = 0;
		for (int i = 0; i < language.items.Count; i++) {
			if(language.value == language.items[i]){
				newLang = i;
				break;
			}
		}
		if(PersistentData.language != langs[newLang]) ReloadLanguage(langs[newLang]);
		//Only save if CanSave;
		if(CanSaveConfig) pData.SaveGameConfig();
	}

	/// <summary>
	/// Sets the global language, re-selects its popup item, re-translates every UITranslate, and
	/// rebuilds the difficulty text in the new language. It then has TextManager switch languages
	/// and refreshes the Continue label.
	/// </summary>
	public void ReloadLanguage(string newLang){
		PersistentData.language = newLang;
		int selectedLang = 0;
		for(int i = 0; i < langs.Length; i++) if(langs[i] == PersistentData.language){
			selectedLang = i;
			break;
		}
		language.value = language.items [selectedLang];
		foreach(UITranslate trans in GameObject.FindObjectsOfType<UITranslate>()) trans.Translate();
		dificulty.value = pData.IsNewGamePlus?"Locked":dificulty.items [(int)pData.getDificultyLevel() - 1];
		TextManager.FindTextManager().ChangeLanguage();
		SetContinuePlus();

	}
	
	/// <summary>
	/// Shows stored bindings in the key rows: keyboard keys through GetKeyName and pad inputs
	/// through GetPadName. Rows with no stored command keep their text.
	/// </summary>
	public void SetKeysWithPData () {
		for (int i = 0; i < keys.Length; i++) {
			KeyCommand keyData = pData.GetKeyInfo(keys[i].GetComponent<UISetKey>().keyName);
			if(keyData != null) GetUILabel(keys[i],false).text = GetKeyName(keyData.primaryKey.ToString());
		}
		for (int i = 0; i < padKeys.Length; i++) {
			KeyCommand keyData = pData.GetKeyInfo(padKeys[i].GetComponent<UISetKey>().keyName);
			if(keyData != null) GetUILabel(padKeys[i],false).text = GetPadName(keyData.padKey);
		}
	}

	/// <summary>
	/// Inverse of SetKeysWithPData: it converts each row's label text back to the stored form and
	/// saves. Enum.Parse throws if the converted text is not a KeyCode member name.
	/// </summary>
	public void StoreKeys () {
		foreach (GameObject key in keys) {
			KeyCommand keyData = pData.GetKeyInfo(key.GetComponent<UISetKey>().keyName);
			keyData.primaryKey = (KeyCode)Enum.Parse(typeof(KeyCode),convertToUnityKey(GetUILabel(key,false).text));
		}

		foreach (GameObject key in padKeys) {
			KeyCommand keyData = pData.GetKeyInfo(key.GetComponent<UISetKey>().keyName);
			keyData.padKey = convertToUnityPad(GetUILabel(key,false).text);
		}

		//Only save if CanSave;
		if(CanSaveConfig) pData.SaveKeySettings();
	}
	
	/// <summary>
	/// Each key row is expected to have children named "KeyName" and "KeyCode" carrying UILabels.
	/// </summary>
	public UILabel GetUILabel (GameObject key, bool isName) {
		return key.transform.Find(isName?"KeyName":"KeyCode").GetComponent<UILabel>();
	}
	
	/// <summary>
	/// Turns a KeyCode name into display text. Arrows and mouse buttons have fixed names, and None
	/// becomes empty. Otherwise "Left"/"Right" shorten to "L."/"R.", so "LeftShift" shows as
	/// "L.Shift".
	/// </summary>
	public static string GetKeyName (string origName) {
		switch (origName) {
		case "LeftArrow":
			return "Left";
		case "RightArrow":
			return "Right";
		case "UpArrow":
			return "Up";
		case "DownArrow":
			return "Down";
		case "Mouse0":
			return "L.Click";
		case "Mouse1":
			return "R.Click";
		case "None":
			return string.Empty;
		default:
			origName = origName.Replace("Left","L.");
			origName = origName.Replace("Right","R.");
			return origName;
		}
	}
	
	/// <summary>
	/// Reverses GetKeyName: "L.Shift" becomes "LeftShift" and empty text becomes "None", so a round
	/// trip yields the original KeyCode name.
	/// </summary>
	public static string convertToUnityKey (string showedName) {
		switch (showedName) {
		case "Left":
			return "LeftArrow";
		case "Right":
			return "RightArrow";
		case "Up":
			return "UpArrow";
		case "Down":
			return "DownArrow";
		case "L.Click":
			return "Mouse0";
		case "R.Click":
			return "Mouse1";
		case "":
			return "None";
		default:
			showedName = showedName.Replace("L.","Left");
			showedName = showedName.Replace("R.","Right");
			return showedName;
		}
	}

	/// <summary>
	/// Turns a stored pad input into a display string. Button numbers and the listed axes map to
	/// fixed identifiers; other numbers become "Button N", so "12" becomes "Button 12".
	/// </summary>
	public static string GetPadName (string origName) {
		string newName = origName;
		switch (origName) {
		case "0": newName = "pad_abutton"; break;		//AButton
		case "1": newName = "pad_bbutton"; break;		//BButton;
		case "2": newName = "pad_xbutton"; break;		//XButton;
		case "3": newName = "pad_ybutton"; break;		//YButton;
		case "4": newName = "pad_lbump"; break;		//LButton;
		case "5": newName = "pad_rbump"; break;		//RButton;
		case "6": newName = "pad_select"; break;		//Select/Back;
		case "7": newName = "pad_start"; break;		//Start/Menu;
		case "8": newName = "pad_lstick"; break;		//LStick;
		case "9": newName = "pad_rstick"; break;		//RStick;
		case "+Axis3": newName = "pad_ltrigger"; break;//LTrigger;
		case "-Axis3": newName = "pad_rtrigger"; break;//RTrigger;
		case "+Axis6": newName = "pad_right"; break;		//DPad if fails to recognition
		case "-Axis6": newName = "pad_left"; break;		//DPad if fails to recognition
		case "+Axis7": newName = "pad_up"; break;		//DPad if fails to recognition
		case "-Axis7": newName = "pad_down"; break;		//DPad if fails to recognition
		default: 
			// Other axes are spelled out: "+Axis4" becomes "Positive Axis 4", while "=Axis2" loses
			// its "=" and becomes "Axis 2".
			if(!newName.Contains("Axis")) newName = "Button " + newName;
			else {
				newName = newName.Replace("+","Positive ");
				newName = newName.Replace("-","Negative ");
				newName = newName.Replace("=",string.Empty);
				newName = newName.Replace("Axis","Axis ");
			}
			break;
		}
		return newName;
	}

	/// <summary>
	/// Reverses GetPadName: "Button 12" becomes "12", and "Positive Axis 4" becomes "+Axis4".
	/// </summary>
	public static string convertToUnityPad (string showedName) {
		string newName = showedName;
		switch (showedName) {
		case "pad_abutton": newName = "0"; break;
		case "pad_bbutton": newName = "1"; break;
		case "pad_xbutton": newName = "2"; break;
		case "pad_ybutton": newName = "3"; break;
		case "pad_lbump": 	newName = "4"; break;
		case "pad_rbump": 	newName = "5"; break;
		case "pad_select": 	newName = "6"; break;
		case "pad_start": 	newName = "7"; break;
		case "pad_lstick": 	newName = "8"; break;
		case "pad_rstick": 	newName = "9"; break;
		case "pad_ltrigger":newName = "+Axis3"; break;//LTrigger;
		case "pad_rtrigger":newName = "-Axis3"; break;//RTrigger;
		case "pad_right": 	newName = "+Axis6"; break;
		case "pad_left": 	newName = "-Axis6"; break;
		case "pad_up": 		newName = "+Axis7"; break;
		case "pad_down": 	newName = "-Axis7"; break;
		default: 
			if(!newName.Contains("Axis")) newName = newName.Replace("Button ",string.Empty);
			else {
				newName = newName.Replace("Positive ","+");
				newName = newName.Replace("Negative ","-");
				newName = newName.Replace("Axis ","Axis");
				// An axis with no sign gets the "=" prefix back, so "Axis 2" returns to "=Axis2".
				if(!newName.StartsWith("+") && !newName.StartsWith ("-")) newName = "=" + newName;
			}
			break;
		}
		return newName;
	}

	//Just some save methods
	public void SetAntialiasing () {
		pData.SetAntialiasing(antialiasing.value);
		//Only save if CanSave;
		if(CanSaveConfig) pData.SaveGameConfig();
	}

	/// <summary>
	/// Returns currSkill, which FindSkillWindow also reads.
	/// </summary>
	public AnimInfo GetSkill () { return currSkill; }

	AnimInfo currSkill;
	/// <summary>
	/// Returns the frame range of the first non-null window, or null for an empty or all-null
	/// array.
	/// </summary>
	FrameRange GetFrameRange(SkillWindow[] allWnds){
		foreach(SkillWindow wnd in allWnds) {
			if(wnd != null) return wnd.frameRange;
		}
		return null;
	}

	/// <summary>
	/// Returns the first allowed window of currSkill whose condition equals the name, or null.
	/// currSkill must be set first.
	/// </summary>
	SkillWindow FindSkillWindow(string skillName){
		foreach(SkillWindow s in currSkill.allowedSkills) 
			if(s.condition == skillName) return s;
		return null;
	}

	/// <summary>
	/// Maps the chosen item's position in the first three items to a cap: index 0 stores -1 (no
	/// cap), and indices 1 and 2 store 60. The popup needs three items unless an earlier one
	/// matches.
	/// </summary>
	public void SetFramerate () {
		for(int i = 0; i < 3; i++)
		if (framerate.value == framerate.items[i]) { 
			switch(i){
			case 0: pData.SetFrameRate(-1); break; //No max fps
			case 1: pData.SetFrameRate(60); break; //60 max fps
			case 2: pData.SetFrameRate(60); break;
			}
			break;
		}
		//Only save if CanSave;
		if(CanSaveConfig) pData.SaveGameConfig();
	}
	
	/// <summary>
	/// Stores the index of the matching item among the first three, which Awake later uses to pick
	/// the item again.
	/// </summary>
	public void SetVSync () {
		for(int i = 0; i < 3; i++) {
			if (vSync.value == vSync.items[i]) { 
				pData.SetVSync(i); 
				break; 
			}
		}

		//Only save if CanSave;
		if(CanSaveConfig) pData.SaveGameConfig();
	}

	/// <summary>
	/// Stores the blur choice by item index as SetVSync does. With no blur popup, it only saves the
	/// config.
	/// </summary>
	public void SetBlur () {
		if(blur != null) {
			for(int i = 0; i < 3; i++)
			if (blur.value == blur.items[i]) { 
				pData.SetMotionBlur(i); 
				break; 
			}
		}
		
		//Only save if CanSave;
		if(CanSaveConfig) pData.SaveGameConfig();
	}
	
	/// <summary>
	/// Calls the PersistentData quit hook after requesting the application quit, when storage was
	/// found.
	/// </summary>
	void QuitGame () {
		Application.Quit ();
		if(pData != null) pData.SteamQuit();
	}

	/// <summary>
	/// Prompt shown on the black bar while a key row waits for a new binding. HideText clears it.
	/// </summary>
	public void ShowNewKeyText() {
		blackBarText.text = "Press the new button to assign, or Esc to cancel.";
	}
	public void HideText() {
		blackBarText.text = string.Empty;
	}

	/// <summary>
	/// A checked toggle is stored as -1 and an unchecked one as 1.
	/// </summary>
	public void StorePadUse(){
		pData.InvertY = invertY.value?-1:1;
		if(CanSaveConfig) pData.SaveGameConfig();
	}

	/// <summary>
	/// Each toggle callback below copies one checkbox into GameConfig.Instance and saves the
	/// config.
	/// </summary>
	public void ShowEnemyDamage(){
		GameConfig.Instance.showEnemyDamages = showEnemyDmg.value;
		if(CanSaveConfig) pData.SaveGameConfig();
	}
	public void ShowPlayerDamage(){
		GameConfig.Instance.showPlayerDamages = showPlayerDmg.value;
		if(CanSaveConfig) pData.SaveGameConfig();

	}
	public void AutoRotateCamera(){
		GameConfig.Instance.autoRotateCam = autoRotateCam.value;
		if(CanSaveConfig) pData.SaveGameConfig();
	}
	public void ShowEnemyLifebars(){
		GameConfig.Instance.showEnemyLifebars = showEnemyLifebars.value;
		if(CanSaveConfig) pData.SaveGameConfig();
	}
	
	public void SmoothCamera(){
		GameConfig.Instance.smoothCamMov = smoothCamera.value;
		pData.SaveGameConfig();
	}

	/// <summary>
	/// Also applies the change to the running level: a hidden minimap blocks it there right away.
	/// </summary>
	public void ShowMinimap(){
		GameConfig.Instance.showMinimap = showMinimap.value;
		if(LevelEnemies.GetLevelEnemies() != null) LevelEnemies.GetLevelEnemies().BlockMinimap(!showMinimap.value);
		if(CanSaveConfig) pData.SaveGameConfig();
	}

	/// <summary>
	/// Restores defaults only for bindings listed in keys, then saves the key settings.
	/// </summary>
	public void ResetKeys(){
		foreach (GameObject key in keys) {
			this.RestoreKeyByName (key.GetComponent<UISetKey> ().keyName);
		}

		//Only save if CanSave;
		if(CanSaveConfig) pData.SaveKeySettings();
	}

	/// <summary>
	/// Matches the stored command's name against keyNames and restores each matching index.
	/// </summary>
	private void RestoreKeyByName (string keyName) {
		KeyCommand keyData = pData.GetKeyInfo(keyName);
		for (int i = 0; i < this.keyNames.Length; i++) {
			if (keyData.name == this.keyNames [i]) {
				RestoreKey (i);
			}
		}
	}

	/// <summary>
	/// Resets one binding to its keyboard default in origKeys and its pad default in padWin.
	/// Unknown names are logged and left unchanged.
	/// </summary>
	public void RestoreKey (int index) {
		if(pData == null) pData = PersistentData.FindPersistenData();
		KeyCommand keyData = pData.GetKeyInfo(keyNames[index]);
		if(keyData != null) {
			keyData.primaryKey = origKeys[index];
			keyData.padKey = padWin[index];	
		} else {
			Debug.LogError("KeyNotFound: " + keyNames[index]);
		}
	}

	void DisableButtonsOnSelect(){
		disableInputOnSelect.allowedInput = false;
	}

	/// <summary>
	/// Both login entry points record whether a save is being loaded, then swap the slot-select
	/// menu for the login panel.
	/// </summary>
	public void NewGameLogin(){
		isLoadedGame = false;
		login.SetActive(true);
		selectMenu.SetActive(false);
	}

	public void ContinueLogin(){
		isLoadedGame = true;
		login.SetActive(true);
		selectMenu.SetActive(false);
	}

	/// <summary>
	/// Only records the mode and relabels the slots. The run starts when a slot is picked through
	/// SetSlot.
	/// </summary>
	public void NewGame(){
		isLoadedGame = false;
		SetSlotNames();
	}

	public void LoadGame(){
		isLoadedGame = true;
		SetSlotNames();
	}

	/// <summary>
	/// Loads the last used slot when one is recorded (lastSlot above 0); otherwise it falls back to
	/// new-game slot labelling.
	/// </summary>
	public void ContinueGame(){
		if(pData.lastSlot > 0){
			isLoadedGame = true;
			SetSlot(pData.lastSlot);
		} else {
			NewGame();
		}
	}

	/// <summary>
	/// Builds each slot label from PlayerPrefs keys suffixed with the slot number. A non-empty
	/// "dateString"+i marks a used slot; any other slot shows the translated "Empty".
	/// </summary>
	void SetSlotNames(){
		for (int i=1; i<=slotText.Length; i++) {
			if(!string.IsNullOrEmpty(PlayerPrefs.GetString("dateString" + i, null))){
				string location = TextManager.Translate("save" + PlayerPrefs.GetString("currentPlace" + i).Split(';')[0].ToLower());
				int	hardCoreLvl = PlayerPrefs.GetInt("dificultyLevel" + i);
				// Takes the first ';' field of the place and of the level (default "0;0;0"). A
				// stored difficulty of 3 or more adds a leading "+". Slot 2 reads "Slot2 - Lv
				// <level>  <place>  <date>".
				slotText[i - 1].text = (hardCoreLvl >= 3?"+":string.Empty) + TextManager.Translate("Slot") + i + " - " + TextManager.Translate("Lv") + " " + pData.checkLvl(int.Parse(PlayerPrefs.GetString("level" + i,"0;0;0").Split(';')[0])) + "  " + location + "  " + PlayerPrefs.GetString("dateString" + i);
			} else {
				slotText[i - 1].text = "- " + TextManager.Translate("Empty") + " -";
			}
		}
	}
	
	/// <summary>
	/// slotNames must hold at least as many entries as slotText. Empty entries get the "Empty"
	/// label.
	/// </summary>
	public void SetSlotNamesManually(string[] slotNames){
		for (int i=1; i<=slotText.Length; i++) {
			if(!string.IsNullOrEmpty(slotNames[i - 1])){
				slotText[i - 1].text = slotNames[i - 1];
			} else {
				slotText[i - 1].text = "- " + TextManager.Translate("Empty") + " -";
			}
		}
	}
	
	/// <summary>
	/// Fixed-argument wrappers so each slot button can call SetSlot with its own number.
	/// </summary>
	public void SetSlot1 () {
		SetSlot(1);
	}

	public void SetSlot2 () {
		SetSlot(2);
	}

	public void SetSlot3 () {
		SetSlot(3);
	}

	public void SetSlot4 () {
		SetSlot(4);
	}

	public void SetSlot5 () {
		SetSlot(5);
	}

	/// <summary>
	/// Loading a slot that has a save starts the continue fade. A new game, or loading an empty
	/// slot, starts the new-game fade.
	/// </summary>
	private void SetSlot(int slot){
		selectedSlot = slot;
		if(isLoadedGame && pData.SlotSaved(selectedSlot)) continueFade.SendFinishMessage();
		else newFade.SendFinishMessage();
	}

	/// <summary>
	/// Compares the typed name, ignoring case, against the built-in list. A match swaps to the slot
	/// menu and plays the success sound; a miss plays the fail sound and counts the attempt.
	/// lastInputAt is stamped first so NGUI treats this as fresh input.
	/// </summary>
	void TryLogin () {
		
		UICamera.lastInputAt = Time.realtimeSinceStartup;

		string[] participants = new string[]{
			"Tester001","Tester002","Tester003","Tester004","Tester005","Tester006","Tester007","Tester008","Tester009","Tester010"	//10
			,"Tester011","Tester012","Tester013","Tester014","Tester015","Tester016","Tester017","Tester018","Tester019","Tester020"	//20
			,"Tester021","Tester022","Tester023","Tester024","Tester025","Tester026","Tester027","Tester028","Tester029","Tester030"	//30
			,"Tester031","Tester032","Tester033","Tester034","Tester035","Tester036","Tester037","Tester038","Tester039","Tester040"	//40
			,"Tester041","Tester042","Tester043","Tester044","Tester045","Tester046","Tester047","Tester048","Tester049","Tester050"	//50
			,"Tester051","Tester052","Tester053","Tester054","Tester055","Tester056","Tester057","Tester058","Tester059","Tester060"	//60
			,"Tester061","Tester062","Tester063","Tester064","Tester065","Tester066","Tester067","Tester068","Tester069","Tester070"	//70
			,"Tester071","Tester072","Tester073","Tester074","Tester075","Tester076","Tester077","Tester078","Tester079","Tester080"	//80
			,"Tester081","Tester082","Tester083","Tester084","Tester085","Tester086","Tester087","Tester088","Tester089","Tester090"	//90
			,"Tester091","Tester092","Tester093","Tester094","Tester095","Tester096","Tester097","Tester098","Tester099","Tester100"	//100
			,"Tester101","Tester102","Tester103","Tester104","Tester105","Tester106","Tester107","Tester108","Tester109","Tester110"	//110
			,"Tester111","Tester112","Tester113","Tester114","Tester115","Tester116","Tester117","Tester118","Tester119","Tester120"	//120
			,"Tester121","Tester122","Tester123","Tester124","Tester125","Tester126","Tester127","Tester128","Tester129","Tester130"	//130
			,"Tester131","Tester132","Tester133","Tester134","Tester135","Tester136","Tester137","Tester138","Tester139","Tester140"	//140
			,"Tester141","Tester142","Tester143","Tester144"	//144
			,"Tester145","Tester146","Tester147","Tester148","Tester149","Tester150","Tester151"
		};

		bool success = false;
		foreach (string name in participants) {
			if(name.ToLower() == username.value.ToLower()){
				success = true;
				LoginSuccesful();
				break;
			}
		}

		if(!success) {
			NGUITools.PlaySound(failLogin);
			connectAttempts++;
			if(connectAttempts >= 10) Application.Quit();
		} else {
			NGUITools.PlaySound(successLogin);
		}
	}

	void LoginSuccesful(){
		login.SetActive(false);
		selectMenu.SetActive(true);
	}

	/// <summary>
	/// Clears startsSelected on every menu button and selects the first button whose collider is
	/// enabled, making it both the controller's current object and the hovered object. If none is
	/// enabled, nothing is selected.
	/// </summary>
	public void SelectFirstMenuButton(){
		bool selected = false;
		for(int i = 0; i < menuBts.Length; i++) {
			menuBts[i].startsSelected = false;
			if(!selected && menuBts[i].GetComponent<Collider>().enabled) {
				menuBts[i].startsSelected = true;
				menuBts[i].SelectNow();
				UICamera.controller.current = UICamera.hoveredObject = menuBts[i].gameObject;
				selected = true;
			}
		}
	}

	/// <summary>
	/// Buttons 0 and 2 are clickable only when any save exists; this step is skipped when there are
	/// fewer than three buttons. Each StartGame then updates its colours.
	/// </summary>
	public void ContinueAvailable(){
		if(menuBts.Length > 2 ){
			menuBts[0].GetComponent<Collider>().enabled = pData.AnySave();
			menuBts[2].GetComponent<Collider>().enabled = pData.AnySave();
		}

		foreach(StartGame start in GameObject.FindObjectsOfType<StartGame>()) start.UpdateColors();

	}

	//UI Callbacks:
	public void SelectDificult () {
		// Only moving to the first item from a level other than EASY opens the dialog. Every
		// BoxCollider under the dialog's parent is turned into a trigger until the dialog closes.
		if(dificulty.value == dificulty.items [0] && pData.getDificultyLevel() != E_DLevel.EASY) {

			foreach(BoxCollider collider in confirmationDificulty.transform.parent.GetComponentsInChildren<BoxCollider>()){
				collider.isTrigger = true;
			}

			confirmationDificulty.SetActive(true);
		}
	}
	
	/// <summary>
	/// Commits EASY and locks the popup. Because Awake only enables it while the level is MEDIUM,
	/// the popup stays locked in later sessions. The dialog closes, colliders go back to solid, and
	/// hover and selection return to the popup.
	/// </summary>
	void DifConfirm () {
		pData.setDificultyLevel(E_DLevel.EASY);
		dificultColor.defaultColor = Color.grey;
		dificultColor.UpdateColor(true);
		dificulty.GetComponent<Collider>().enabled = false;
		dificulty.enabled = false;
		confirmationDificulty.SetActive(false);

		foreach(BoxCollider collider in confirmationDificulty.transform.parent.GetComponentsInChildren<BoxCollider>()){
			collider.isTrigger = false;
		}

		UICamera.Notify(dificulty.gameObject, "OnHover", true);
		UICamera.Notify(dificulty.gameObject, "SelectNow", null);
	}

	/// <summary>
	/// Highlights the confirm widgets (index 0) and dims cancel. DifCancelHover does the reverse.
	/// </summary>
	void DifConfirmHover () {
		dificultyConfirmButtons [0].color = Color.white;
		dificultyConfirmButtons [1].color = Color.black;
		dificultyConfirmLabels [0].color = Color.white;
		dificultyConfirmLabels [1].color = Color.grey;
	}

	/// <summary>
	/// Puts the popup back on the stored level's item, closes the dialog and restores the colliders
	/// and focus as DifConfirm does.
	/// </summary>
	void DifCancel () {
		dificulty.value = dificulty.items [(int)pData.getDificultyLevel() - 1];
		confirmationDificulty.SetActive(false);
		foreach(BoxCollider collider in confirmationDificulty.transform.parent.GetComponentsInChildren<BoxCollider>()){
			collider.isTrigger = false;
		}
		UICamera.Notify(dificulty.gameObject, "OnHover", true);
		UICamera.Notify(dificulty.gameObject, "SelectNow", null);
	}
	
	void DifCancelHover () {
		dificultyConfirmButtons [1].color = Color.white;
		dificultyConfirmButtons [0].color = Color.black;
		dificultyConfirmLabels [1].color = Color.white;
		dificultyConfirmLabels [0].color = Color.grey;
	}
	
	void Easy () {
		pData.setDificultyLevel(E_DLevel.EASY);
	}

	void Medium () {
		pData.setDificultyLevel(E_DLevel.MEDIUM);
	}
	
	/// <summary>
	/// GetSkin returns null when the index is outside the prefab array, and that null is passed on
	/// to UseSkin.
	/// </summary>
	public void SetSkin (bool isBearer, int skinIndex) {
		if(pData == null)
			pData = PersistentData.FindPersistenData();
		pData.UseSkin(skinIndex, isBearer, GetSkin(isBearer,skinIndex));
	}
	
	Transform GetSkin(bool isBearer, int index){
		Transform[] prefabs = isBearer?bearerPrefabs:ergoPrefabs;
		if(prefabs != null && prefabs.Length > index) return prefabs[index];
		else return null;
	}

	#region Skins
	/// <summary>
	/// Requirement codes: 0 means always available, 1 needs a completed game, and 2 or more is a
	/// pack handed to BuySkinPack when not unlocked. An equipped skin is saved and the names are
	/// refreshed.
	/// </summary>
	void SelectBearerSkin(){
		if(bearerReq[bearerIndex] == 0
		   || (bearerReq[bearerIndex] == 1 && pData.GameCompleted)
		   || (bearerReq[bearerIndex] >= 2 && SkinUnlocked(bearerReq[bearerIndex]))){
			pData.UseSkin(bearerIndex,true,bearerPrefabs[bearerIndex]);
			//Only save if CanSave;
			if(CanSaveConfig) pData.SaveGameConfig();
			ShowSkinNames();
		} else if(bearerReq[bearerIndex] > 1) {
			BuySkinPack(bearerReq[bearerIndex]);
		}
	}
	
	/// <summary>
	/// Next/Previous only move the browsed index within the list bounds and keep the skin button
	/// selected. Nothing is equipped until the matching Select call.
	/// </summary>
	void NextBearerSkin(){
		if(bearerIndex < bearerSkins.Length - 1){
			bearerIndex++;
			ShowSkinNames();
			if(bearerButton != null) UICamera.selectedObject = bearerButton.gameObject;
		}
	}
	
	void PreviousBearerSkin(){
		if(bearerIndex > 0) {
			bearerIndex--;
			ShowSkinNames();
			if(bearerButton != null) UICamera.selectedObject = bearerButton.gameObject;
		}
	}
	
	void SelectErgoSkin(){
		
		if(SkinUnlocked (ergoReq[ergoIndex])){
			pData.UseSkin(ergoIndex,false, ergoPrefabs[ergoIndex]);
			//Only save if CanSave;
			if(CanSaveConfig) pData.SaveGameConfig();
			ShowSkinNames();
		} else if (ergoReq[ergoIndex] > 1) {
			BuySkinPack(ergoReq[ergoIndex]);
		}
	}
	
	/// <summary>
	/// Code 0 is unlocked, code 1 follows GameCompleted, and any other code returns false.
	/// </summary>
	bool SkinUnlocked (int skinPack) {
		if(skinPack == 0) return true;
		else if(skinPack == 1) return pData.GameCompleted;
		return false;
	}
	
	void BuySkinPack(int skinPack){
	}
	
	void NextErgoSkin(){
		if(ergoIndex < ergoSkins.Length - 1){
			ergoIndex++;
			ShowSkinNames();
			if(ergoButton != null) UICamera.selectedObject = ergoButton.gameObject;
		}
	}
	
	void PreviousErgoSkin(){
		if(ergoIndex > 0) {
			ergoIndex--;
			ShowSkinNames();
			if(ergoButton != null) UICamera.selectedObject = ergoButton.gameObject;
		}
	}
	
	/// <summary>
	/// Refreshes both skin name labels and images for the browsed indices. Only one preview image
	/// is visible: the bearer's while hovered is true, otherwise the ergo one.
	/// </summary>
	void ShowSkinNames () {
		bearerSkinName.text = TextManager.Translate(bearerSkins[bearerIndex]);
		// The equipped skin's name is orange (1, 0.415, 0.2), other unlocked skins are white and
		// locked ones grey. Locked images are tinted black.
		bearerSkinName.color = pData.GetBearerIndexSkin == bearerIndex?new Color(1,0.415f,0.2f):SkinUnlocked(bearerReq[bearerIndex])?Color.white:Color.grey;
		ergoSkinName.text = TextManager.Translate(ergoSkins[ergoIndex]);
		ergoSkinName.color = pData.GetErgoIndexSkin == ergoIndex?new Color(1,0.415f,0.2f):SkinUnlocked(ergoReq[ergoIndex])?Color.white:Color.grey;
		bearerImgs [bearerIndex].GetComponent<UITexture> ().color = SkinUnlocked(bearerReq[bearerIndex])?Color.white:Color.black;
		ergoImgs [ergoIndex].GetComponent<UITexture> ().color = SkinUnlocked(ergoReq[ergoIndex])?Color.white:Color.black;
		for(int i = 0; i < bearerImgs.Length; i++){
			// A "Label" child on each image is shown only while that skin is locked.
			bearerImgs[i].SetActive(hovered && i == bearerIndex);
			Transform toBuy = bearerImgs[i].transform.FindChild("Label");
			if(toBuy != null) toBuy.gameObject.SetActive(!SkinUnlocked(bearerReq[i]));
		}
		for(int i = 0; i < ergoImgs.Length; i++){
			ergoImgs[i].SetActive(!hovered && i == ergoIndex);
			Transform toBuy = ergoImgs[i].transform.FindChild("Label");
			if(toBuy != null) toBuy.gameObject.SetActive(!SkinUnlocked(ergoReq[i]));
		}
	}

	/// <summary>
	/// True while the bearer side is hovered. The two hover callbacks redraw only when the side
	/// actually changes.
	/// </summary>
	bool hovered = true;
	void BearerHovered(){
		if(!hovered) {
			hovered = true;
			ShowSkinNames();
		}
	}
	void ErgoHovered(){
		if(hovered) {
			hovered = false;
			ShowSkinNames();
		}
	}

	#endregion
}
