/*
 * Sends the player to the main menu through LevelEnemies.
 */
using UnityEngine;

public class GoMainMenu : MonoBehaviour {

	void OnClick () {
		LevelEnemies.GetLevelEnemies().GoToMainMenu();
	}
}
