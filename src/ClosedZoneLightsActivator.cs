/*
 * Turns the level light on through LevelEnemies while the player is inside this trigger, and off
 * again when the player leaves.
 */
using UnityEngine;

public class ClosedZoneLightsActivator : MonoBehaviour
{
	private LevelEnemies lvlEnemies;

	private void Start()
	{
		lvlEnemies = LevelEnemies.GetLevelEnemies();
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			lvlEnemies.TurnLight(true);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			lvlEnemies.TurnLight(false);
		}
	}
}
