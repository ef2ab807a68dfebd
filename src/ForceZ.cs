/*
 * Each LateUpdate pins the player's z position to forcedZ and keeps x and y, running after this
 * frame's Update movement.
 */
using UnityEngine;

public class ForceZ : MonoBehaviour {

	public float forcedZ = -108.6308f;

	private LevelEnemies lvlEnemies;

	void Start () {
		lvlEnemies = LevelEnemies.GetLevelEnemies();
	}

	void LateUpdate () {
		Transform pos = lvlEnemies.PlayerGObj.transform;
		pos.position = new Vector3(pos.position.x, pos.position.y, forcedZ);
	}
}
