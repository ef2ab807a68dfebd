/*
 * While a Player-tagged object or any of its children is inside this trigger, each listed
 * KillToCheckpoint stops killing on touch. Leaving the trigger, or disabling the zone through
 * SetState, turns the kill effect back on.
 */
using UnityEngine;

public class SafeZone : MonoBehaviour 
{
	public KillToCheckpoint[] allTheThingsThatKILL;
	Collider coll;
	bool isInside = false;

	void Awake()
	{
		coll = GetComponent<Collider>();
	}

	void OnTriggerEnter(Collider other)
	{
		if (PlayerTag(other.transform))
		{
			//Deactivate effect
			foreach(KillToCheckpoint k in allTheThingsThatKILL)
			{
				if(k != null)
					k.killsOnTouch = false;
			}

			isInside = true;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (isInside && PlayerTag(other.transform))
		{
			ForceExit();
		}
	}

	void ForceExit()
	{
		//Reactivate effect
		foreach(KillToCheckpoint k in allTheThingsThatKILL)
		{
			if(k != null)
				k.killsOnTouch = true;
		}
		isInside = false;
	}

	/// <summary>
	/// Walks up the parents, so a collider on any child of the player counts.
	/// </summary>
	bool PlayerTag(Transform son)
	{
		if (son.CompareTag("Player"))
			return true;
		else
		{
			if (son.parent != null)
				return PlayerTag(son.parent);
			else
				return false;
		}
	}

	/**
	 * Permite al nivel desactivar la SafeZone manualmente
	 */
	public void SetState(bool state)
	{
		coll.enabled = state;
		// ForceExit is called here directly so the kill flags are restored when the zone is turned
		// off with the player inside.
		if (isInside && state == false)
		{
			ForceExit();
		}
	}
}
