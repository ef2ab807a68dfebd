/*
 * Tracks a shared sequence of trap tiles: when the player touches one, it must follow the last
 * tile pressed or the player is punished. A valid step becomes the static currStep, a tile
 * numbered 0 clears it, and any other step runs PagesNCheckPoint, which explodes the player,
 * restarts at the checkpoint, fades, then clears currStep.
 */
using UnityEngine;
using System.Collections;

public class BaldosasTrap : MonoBehaviour {

	/// <summary>
	/// Static, so all tiles share one last-pressed step.
	/// </summary>
	public static BaldosasTrap currStep = null;
	protected LevelEnemies lvlEnemies;
	protected MouseCamera cam;

	public int totalSequence = 3;
	public int pressNum = 1;

	protected PlayerBehaviour pBehaviour{ get{ return lvlEnemies.PlayerGObj.GetComponent<PlayerBehaviour>(); }}

	// Use this for initialization
	void Start () {
		lvlEnemies = LevelEnemies.GetLevelEnemies();
		cam = Camera.main.GetComponent<MouseCamera>();
	}

	public void OnTriggerEnter(Collider c){
		if(AcceptedTag(c.gameObject)){
			if(pressNum == 0)
				currStep = null;
			else if(ValueInRange())
				currStep = this;
			else
				StartCoroutine (PagesNCheckPoint());
		}
	}

	/// <summary>
	/// With no step yet, only tile 1 or the last tile starts the sequence; afterwards the same tile
	/// or a wrapping neighbour passes, e.g. totalSequence 3, current 1 accepts 3 or 2.
	/// </summary>
	bool ValueInRange(){
		if(currStep == null){
			if(pressNum == 1 || pressNum == totalSequence)
				return true;
		}
		if(currStep == null)
			return false;
		int value = currStep.pressNum;
		if(value == pressNum && currStep == this)
			return true;

		int neighbour = value;
		neighbour--;
		if(neighbour <= 0)
			neighbour = totalSequence;

		if(pressNum == neighbour)
			return true;

		neighbour = value + 1;
		if(neighbour > totalSequence)
			neighbour = 1;

		if(pressNum == neighbour)
			return true;

		return false;
	}

	IEnumerator PagesNCheckPoint(){
		yield return StartCoroutine (pBehaviour.PagesExplosion(true, 2.5f));
		pBehaviour.RestartAtCheckPoint();
		cam.RestoreCameraControl();
		pBehaviour.RestoreMesh();
		yield return StartCoroutine (lvlEnemies.Fade(-1, 0, Color.black));
		// Cleared only after the fade, so the sequence restarts from an end tile.
		currStep = null;
		pBehaviour.CanControl = true;
		lvlEnemies.EnablePause();
	}


	/// <summary>
	/// Climbs parent objects recursively, so a collider on any child of the Player-tagged object
	/// triggers the tile.
	/// </summary>
	bool AcceptedTag(GameObject son){
		if(son.tag == "Player")
			return true;
		if(son.transform.parent !=  null){
			GameObject father = son.transform.parent.gameObject;
			return AcceptedTag (father);
		}
		return false;
	}
}
