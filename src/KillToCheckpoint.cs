/*
 * Sends the player back to the last checkpoint when an object tagged Player, or any descendant of
 * one, stays inside this trigger. The first contact sets alreadyKilled, so the coroutine runs only
 * once per instance. The coroutine stops player control, hides the bars and asks the shared level
 * object to load the checkpoint state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KillToCheckpoint : MonoBehaviour
{
	public AnimationPlayer[] allResetedAnimations;
	private LevelEnemies lvlEnemies;
	private bool alreadyKilled;
	public bool selfDestroyOnKill;
	public bool killsOnTouch = true;

	// Use this for initialization
	private void Start ()
	{
		this.lvlEnemies = LevelEnemies.GetLevelEnemies ();
	}

	private void OnTriggerStay (Collider other)
	{
		if (killsOnTouch && this.PlayerTag (other.gameObject) && !this.alreadyKilled) {
			this.alreadyKilled = true;
			base.StartCoroutine (this.GoToCheckpoint ());
		}
	}

	private IEnumerator GoToCheckpoint ()
	{
		this.lvlEnemies.StopControl ();
		this.lvlEnemies.ShowBars (false, true);
		this.lvlEnemies.LoadCheckpointState (true);
		yield return 0;
	}

	private void RestoreAnim ()
	{
		for (int i = 0; i < this.allResetedAnimations.Length; i++) {
			this.allResetedAnimations [i].RestoreAnim ();
		}
	}

	private void StopAnim ()
	{
		for (int i = 0; i < this.allResetedAnimations.Length; i++) {
			this.allResetedAnimations [i].StopAnim ();
		}
	}

	/// <summary>
	/// Walks up the parent chain, so a collider on a child of the player still counts. It returns
	/// false once the root is reached without a match.
	/// </summary>
	private bool PlayerTag (GameObject son)
	{
		if (son.tag == "Player") {
			return true;
		} else if (son.transform.parent != null) {		
			return this.PlayerTag (son.transform.parent.gameObject);
		} else {
			return false;
		}
	}
}
