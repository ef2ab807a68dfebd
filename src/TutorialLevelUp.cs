/*
 * Forces the profile pickup and, outside New Game Plus, runs the inventory tutorial. After one
 * second it sets lvlEnemies.tutorial to 3 and shows the text, then waits each frame for the
 * inventory key before hiding it and returning control.
 */
using UnityEngine;
using System.Collections;

public class TutorialLevelUp : MonoBehaviour {
    public TutorialText tutorialText;
    public DropPickup namelessProfile;
    PersistentData pData;
    LevelEnemies lvlEnemies;

    void Awake() {
        pData = PersistentData.FindPersistenData();
        lvlEnemies = LevelEnemies.GetLevelEnemies();
    }

    void LevelUpTutorial() {
        namelessProfile.ForceEnter();
		// In New Game Plus the inventory tutorial is skipped and control is returned at once.
		if(!pData.IsNewGamePlus)
        	StartCoroutine(WaitForInventory());
		else
			lvlEnemies.RestoreControl ();
    }

    IEnumerator WaitForInventory() {
        yield return new WaitForSeconds(1f);
        lvlEnemies.tutorial = 3;
        tutorialText.ForceEnter();

        while (!pData.GetKey("inventory", PressStyle.DOWN)) {
            yield return 0;
        }
        tutorialText.HideTutorialText();
        lvlEnemies.RestoreControl();
    }
}
