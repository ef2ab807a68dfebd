using UnityEngine;

/// <summary>
/// Places this object between origenPos and the player; with 0.9 it sits 90% of the way towards the
/// player.
/// </summary>
public class PositionInterpolator : MonoBehaviour
{
	public float lerpToPlayer = 0.9f;
	public Transform origenPos;
	private LevelEnemies lvlEnemies;

	// Use this for initialization
	private void Start ()
	{
		this.lvlEnemies = LevelEnemies.GetLevelEnemies ();
	}

	// Update is called once per frame
	private void Update ()
	{
		base.transform.position = Vector3.Lerp (this.origenPos.position, this.lvlEnemies.PlayerGObj.transform.position, this.lerpToPlayer);
	}
}
