/*
 * Swaps the main AutoCamera for a separate camera while the player is inside this object's box and
 * between two end points, sliding that camera along the line between the ends. Start builds the
 * extra camera from the prefab and leaves it inactive. LateUpdate switches cameras once per
 * crossing, tracked by movedCamera, and each frame places and aims the extra one. startPos and
 * finalPos are offsets from this object's position, except in the spawn position and the
 * end-to-end length, which use them directly.
 */
using UnityEngine;

public class LineCamera : MonoBehaviour {
	public Vector3 startPos;
	public Vector3 finalPos;
	public GameObject cameraPrefab;
	public float alturaJugador = 1.5f;

	private GameObject camera;
	private AutoCamera cam;
	private LevelEnemies lvlEnemies;

	private bool movedCamera;

	// Use this for initialization
	void Start () {
		cam = Camera.main.GetComponent<AutoCamera>();
		lvlEnemies = LevelEnemies.GetLevelEnemies();

		camera = Instantiate(cameraPrefab);
		camera.transform.position = startPos;
		camera.AddComponent<Camera>();
		camera.SetActive(false);
	}
	
	void LateUpdate () {
		if (playerIsInCoords()){
			if (!movedCamera){
				movedCamera = true;
				cam.RestorePosition();
				cam.gameObject.SetActive(false);
				camera.SetActive(true);
			}
			// The blend factor is the player's distance from the start end over the end-to-end
			// length: 5 units out on a 20-unit line gives 0.25.
			camera.transform.position = Vector3.Lerp(startPos + transform.position, 
				finalPos + transform.position, Vector3.Distance(startPos + transform.position, lvlEnemies.PlayerGObj.transform.position) / Vector3.Distance(startPos, finalPos));
			camera.transform.LookAt(lvlEnemies.PlayerGObj.transform.position + new Vector3(0, alturaJugador, 0));

		}else{
			if (movedCamera){
				movedCamera = false;
				cam.gameObject.SetActive(true);
				cam.RestorePosition();
				camera.SetActive(false);
			}
		}
	}

	/// <summary>
	/// localScale serves as half-extents of the box around this object. The end test puts the
	/// player at the mean world height of the two ends and requires it to be nearer each end than
	/// the ends are to each other.
	/// </summary>
	private bool playerIsInCoords(){
		Vector3 playerFakePos = new Vector3(lvlEnemies.PlayerGObj.transform.position.x, (startPos.y + finalPos.y + transform.position.y*2) / 2, lvlEnemies.PlayerGObj.transform.position.z);
		float currToStart = Vector3.Distance(playerFakePos, startPos + transform.position);
		float currToFinal = Vector3.Distance(playerFakePos, finalPos + transform.position);
		float startToFinal = Vector3.Distance(finalPos, startPos);
		return (lvlEnemies.PlayerGObj.transform.position.x < transform.position.x + transform.localScale.x && 
						lvlEnemies.PlayerGObj.transform.position.x > transform.position.x - transform.localScale.x && 
						lvlEnemies.PlayerGObj.transform.position.y < transform.position.y + transform.localScale.y &&
						lvlEnemies.PlayerGObj.transform.position.y > transform.position.y - transform.localScale.y &&
						lvlEnemies.PlayerGObj.transform.position.z < transform.position.z + transform.localScale.z &&
						lvlEnemies.PlayerGObj.transform.position.z > transform.position.z - transform.localScale.z &&
						 currToStart < startToFinal && currToFinal < startToFinal);
	}

	void OnDrawGizmos(){
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(startPos + transform.position, 1);

		Gizmos.color = Color.red;
		Gizmos.DrawSphere(finalPos + transform.position, 1);
	}
}
