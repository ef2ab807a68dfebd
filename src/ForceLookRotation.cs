/*
 * While the level's player is inside the trigger, makes each listed enemy look at lookTarget; on
 * exit, if restoreLookOnExit is set, passes null to each enemy instead.
 */
using UnityEngine;

public class ForceLookRotation : MonoBehaviour {
	
	public EnemyAnimationController[]	enemies;
	public Transform					lookTarget;
	public bool							restoreLookOnExit;
	
	private LevelEnemies lvlEnemies;
	
	// Use this for initialization
	void Start () {
		lvlEnemies = LevelEnemies.GetLevelEnemies();
	}
	
	void OnTriggerEnter (Collider other) {
		if(other.gameObject == lvlEnemies.PlayerGObj)
		{
			foreach(EnemyAnimationController e in enemies)
			{
				if(e != null)
					e.ForceLookRotation(lookTarget);
			}
		}
	}
	void OnTriggerExit(Collider other) {
		if(restoreLookOnExit && other.gameObject == lvlEnemies.PlayerGObj)
		{
			foreach(EnemyAnimationController e in enemies)
			{
				if(e != null)
					e.ForceLookRotation(null);
			}
		}
	}
}
