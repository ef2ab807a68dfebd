/*
 * Keeps the minimap centred on the player by moving the map texture opposite the player's XZ
 * position from its starting spot, and turns the arrow with the player's heading.
 */
using UnityEngine;

public class Minimap : MonoBehaviour {
	public Transform mapTexture;
	public Transform playerArrow;
	public Transform enemyMark;
	public bool update = true;
	LevelEnemies lvlEnemies;
	
	Vector3 zeroCoords = Vector3.zero;

	// Use this for initialization
	void Start () {
		zeroCoords = mapTexture.transform.position;
		lvlEnemies = LevelEnemies.GetLevelEnemies();
	}
	
	// Update is called once per frame
	void Update () {
		if (update) {
			Transform observerTransform = lvlEnemies.PlayerGObj.transform;
			Quaternion newRot = observerTransform.rotation;
			// Negating the yaw gives the arrow's Z rotation, so a yaw of 90 becomes 270.
			newRot.eulerAngles = new Vector3(0, 0, 360.0f - observerTransform.rotation.eulerAngles.y);
			playerArrow.localRotation = newRot;
			
			mapTexture.position = zeroCoords - new Vector3(observerTransform.position.x, 0.0f,  observerTransform.position.z); 
		}
	}
}
