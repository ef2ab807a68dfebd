/*
 * Clamps the player's z position each frame into the range given by the z and w components of
 * bounds, leaving x and y untouched.
 */
using UnityEngine;

public class LevelBounds : MonoBehaviour
{
	public Vector4 bounds;
	private LevelEnemies lvlEnemies;

	// Use this for initialization
	private void Start ()
	{
		this.lvlEnemies = LevelEnemies.GetLevelEnemies ();
	}

	// Update is called once per frame
	private void Update ()
	{
		Transform transform = this.lvlEnemies.PlayerGObj.transform;
		// Example: with bounds.z 0 and bounds.w 50, a player at z -3 snaps to 0 and one at z 52
		// snaps to 50.
		if (transform.position.z < this.bounds.z) {
			transform.position = new Vector3 (transform.position.x, transform.position.y, this.bounds.z);
		} else if (transform.position.z > this.bounds.w) {
			transform.position = new Vector3 (transform.position.x, transform.position.y, this.bounds.w);
		}
	}
}
