using UnityEngine;

public class MovilPlatformManager : MonoBehaviour {

	public LayerMask hitLayer;
	private LevelEnemies lvlEnemies;
	public float distanceToDetect = 5f;

	void Start () {
		lvlEnemies = LevelEnemies.GetLevelEnemies ();
	}

	void OnTriggerStay(Collider c) {
		if (c.tag == "Player") {
			RaycastHit hit = new RaycastHit();
			//Verifica que esté sobre una plataforma y si es así lo pone de padre
			if (Physics.Raycast (lvlEnemies.PlayerGObj.transform.position + new Vector3(0, 4.5f), -lvlEnemies.PlayerGObj.transform.up, out hit, distanceToDetect, hitLayer)) {
				// Parenting happens only once, while the player has no parent.
				if (lvlEnemies.PlayerGObj.transform.parent == null) {
					Transform grandpa = lvlEnemies.GetBearer ().transform;
					Transform platform = hit.transform;
					lvlEnemies.GetErgo ().transform.parent = platform;
					grandpa.parent = platform;
				}
			} else {
				//Cuando baja de la plataforma la vuelve nula
				Transform grandpa = lvlEnemies.GetBearer ().transform;
				Transform platform = null;
				// Clears the parent on every frame the player is in the trigger but not above a
				// platform.
				lvlEnemies.GetErgo ().transform.parent = platform;
				grandpa.parent = platform;
			}
		}
	}
}
