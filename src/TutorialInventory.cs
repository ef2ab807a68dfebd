/*
 * On Awake it takes control from the player and sets startMenuIn to 2 when goToItems is set. It
 * then waits frame by frame for the key named keyName, then restores control, hides the tutorial
 * text and destroys its own object.
 */
using UnityEngine;
using System.Collections;

public class TutorialInventory : MonoBehaviour {
	LevelEnemies lvlEnemies;
	public string keyName = "inventory";
	public bool goToItems;


	void Awake() {
		lvlEnemies = LevelEnemies.GetLevelEnemies ();
		ShowTutorial();
	}
	void ShowTutorial() {

		StartCoroutine (waitForInput ());


	}
	IEnumerator waitForInput() {
		lvlEnemies.StopControl();
		
		if (goToItems)
			lvlEnemies.startMenuIn = 2;

		while(!lvlEnemies.GetKey(keyName, PressStyle.DOWN, true)){
			yield return 0;
		}
		lvlEnemies.RestoreControl();
		TextManager.FindTextManager ().HideTutorialText ();
		Destroy (gameObject);
	}
}
