/*
 * Sets LevelEnemies' HighCameraPoint flag while a collider tagged Player is inside this trigger
 * and clears it on exit.
 */
using UnityEngine;

public class HighCameraPoint : MonoBehaviour {
	private LevelEnemies lvlEnemies;

	// Use this for initialization
	void Start () {
		lvlEnemies = LevelEnemies.GetLevelEnemies();
	}
	
	void OnTriggerEnter(Collider c){
		if (c.tag == "Player"){
			lvlEnemies.HighCameraPoint = true;
		}
	}

	void OnTriggerExit(Collider c){
		if (c.tag == "Player"){
			lvlEnemies.HighCameraPoint = false;
		}
	}
}
