/*
 * Runs a save-slot menu. Enabling it pauses play, turns the slot buttons back on and fills each
 * slot label from PlayerPrefs entries keyed by slot number, marking the slot in use. Clicking a
 * label maps it to its slot, turns the buttons off and can reset progress for new game plus before
 * saving through PersistentData and changing scene. Disabling it restores cursor and time scale
 * and starts the cutscene when a save dialogue is attached.
 */
using System;
using UnityEngine;

public class SaveGameMenu : MonoBehaviour {
  public MenuBack escBlocker;
  public InteractArea saveTalk;
  public ChangeScene afterSave;
  public Collider[] btColliders;
  public UILabel[] slotText;
  public UISlicedSprite[] slotUsedMark;
  public GameObject parentObj;

  public bool newGamePlus = false;
  
  PersistentData pData;
  TextManager txtMgr;
  LevelEnemies lvlEnemies;

  void Awake () {
    pData = PersistentData.FindPersistenData();
    txtMgr = TextManager.FindTextManager();
    lvlEnemies = LevelEnemies.GetLevelEnemies();
  }

  void OnEnable () {
    if (lvlEnemies != null) {
      lvlEnemies.DisablePause();
    }
    foreach (Collider bt in btColliders) {
      bt.enabled = true;
      bt.gameObject.SetActive(true);
    }
    parentObj.SetActive(true);

    if (saveTalk != null && lvlEnemies != null) {
      lvlEnemies.ShowCursor(true);
      lvlEnemies.SetTimeScale(0);
    }
    
    // Slots are 1-based for PersistentData and the PlayerPrefs keys, while arrays are 0-based.
    // Slot 2 fills slotText[1]. slotUsedMark needs at least as many entries as slotText.
    for (int slot = 1; slot <= slotText.Length; slot++) {
      int i = slot - 1;
      if (pData.SlotSaved(slot)) {
        // Only the text before the first ';' names the place. It is lowercased and prefixed with
        // "save" to form the translation key.
        string place = PlayerPrefs.GetString("currentPlace"+slot).Split(';')[0];
        place = TextManager.Translate("save" + place.ToLower());
        int dificult = PlayerPrefs.GetInt("dificultyLevel" + slot);
        // A difficulty at or above NEWGAMEPLUS prefixes "+". The level shown is the first ';'
        // field of the stored level string, or "0;0;0" when it is absent.
        slotText[i].text = (dificult >= (int)E_DLevel.NEWGAMEPLUS ? "+" : string.Empty) + TextManager.Translate("Slot") + slot + " - " +
                           TextManager.Translate("Lv") + " " +  pData.checkLvl(int.Parse(PlayerPrefs.GetString("level"+slot, "0;0;0").Split(';')[0])) + "  " + place + "  " + PlayerPrefs.GetString("dateString"+slot);
      } else {
        slotText[i].text = "- " + TextManager.Translate("Empty") + " -";
      }
      slotUsedMark[i].enabled = (pData.Slot == slot);
    }
  }

  /// <summary>
  /// An object that is none of the slot labels saves nothing. Turning the colliders off blocks
  /// further clicks until OnEnable runs again.
  /// </summary>
  public void SaveGame (UnityEngine.Object slotSelected) {
    GameObject go = (GameObject)slotSelected;
    for (int i=0; i<slotText.Length; i++) {
      if (slotText[i].gameObject == go) {
        SaveGame(i + 1);
        foreach (Collider bt in btColliders) {
          bt.enabled = false;
        }
        break;
      }
    }
  }

  void SaveGame (int slot) {
    // Clears key-item counts and every story switch, reactivates the starting switches, raises
    // difficulty and points the save at the starting level before writing.
    if (newGamePlus) {
      // Reset the gear...
      foreach (Gear g in pData.allGear) {
        if (g.keyItem)
          g.amount = 0;
      }
      // Reset the switchs
      for (int i=0; i < (int)E_PSwitchs.PS_TOTAL; i++) {   // Reset the story switchs (bosses' *_DEFEATED too)
        pData.Switchs.SetValue((E_PSwitchs)i,0);
      }
      // Inclusive range from GAIA_ENTRY01 to GAIA_ENTRY04, the switches a new game starts with
      // active (as PersistentData.ResetSwitchs does).
      for (int i= (int)E_PSwitchs.GAIA_ENTRY01; i <= (int)E_PSwitchs.GAIA_ENTRY04; i++) {
        pData.Switchs.Active((E_PSwitchs)i);
      }
      pData.setDificultyLevel(E_DLevel.NEWGAMEPLUS);

      pData.currLevel = "ciudad inicial prueba";
      pData.entryPoint = "INICIO";
    }
    pData.SaveGame(slot);
    AfterSaveChangeScene();
    return;
  }

  void OpenWindow () {
    gameObject.SetActive(true);
  }

  public void CloseWindow () {
    gameObject.SetActive(false);
  }

  void OnDisable() {
    if (saveTalk != null) {
      if (lvlEnemies != null)
        lvlEnemies.ShowCursor(false);
      // Activar la escena
      saveTalk.ActivateCutscene();
      if (lvlEnemies != null)
        lvlEnemies.SetTimeScale(1);
    }
  }

  string Translate (string textId) {
    return TextManager.Translate(textId);
  }

  /// <summary>
  /// Pause is disabled again every frame while a save dialogue holds the menu open.
  /// </summary>
  void Update () {
    if (saveTalk != null && lvlEnemies != null) {
      lvlEnemies.DisablePause();
    }
  }

  /// <summary>
  /// slotNames needs at least as many entries as slotText. A null or empty name shows the Empty
  /// label.
  /// </summary>
  public void SetSlotTexts (string[] slotNames) {
    for (int slot = 1; slot <= slotText.Length; slot++) {
      int i = slot - 1;
      if (!string.IsNullOrEmpty(slotNames[slot-1])) {
        slotText[slot - 1].text = slotNames[slot-1];
      } else {
        slotText[slot-1].text = "- " + TextManager.Translate("Empty") + " -";
      }
      slotUsedMark[i].enabled = (pData.Slot == slot);
    }
  }

  public void AfterSaveChangeScene () {
    if (afterSave != null) {
      afterSave.ForceEnter();
    }
  }
}
