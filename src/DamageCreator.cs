/*
 * Each press of onPressKey spawns a cubePrefab copy at the player's position and rotation.
 */
using UnityEngine;

public class DamageCreator : MonoBehaviour {

	public GameObject cubePrefab;
	public KeyCode onPressKey;

	private LevelEnemies lvlEnemies;

	void Start () {
		lvlEnemies = LevelEnemies.GetLevelEnemies();
	}

	void Update () {
		if (Input.GetKeyDown(onPressKey)) {
			Instantiate(cubePrefab, lvlEnemies.PlayerGObj.transform.position, lvlEnemies.PlayerGObj.transform.rotation);
		}
	}
}
