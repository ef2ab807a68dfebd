/*
 * When the player enters the trigger, each listed enemy switches to the secondary behaviour whose
 * number sits at the same index in iaNum, and on exit each returns to its main one if
 * restoreIaOnExit is set.
 */
using UnityEngine;

public class SetSecondaryIA : MonoBehaviour 
{
	public IA[] enemies;
	public int[] iaNum;
	LevelEnemies lvlEnemies;
	public bool restoreIaOnExit = true;

	void Start()
	{
		lvlEnemies = LevelEnemies.GetLevelEnemies();
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject == lvlEnemies.PlayerGObj)
		{
			for (int i = 0; i < enemies.Length; i++)
			{
				IA enemy = enemies[i];
				if (enemy != null)
				{
					// iaNum must be at least as long as enemies, since both are read with the same
					// index.
					enemy.SetSecondaryIA(iaNum[i]);
				}
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (restoreIaOnExit && other.gameObject == lvlEnemies.PlayerGObj)
		{
			for (int i = 0; i < enemies.Length; i++)
			{
				IA enemy = enemies[i];
				if (enemy != null)
				{
					enemy.RestoreMainIA();
				}
			}
		}
	}
}
