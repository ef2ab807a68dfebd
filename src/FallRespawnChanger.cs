/*
 * When a collider tagged Player enters, points every non-null FallTrigger in affectedTriggers at
 * newRespawnPoint.
 */
using UnityEngine;

public class FallRespawnChanger : MonoBehaviour {
	
	public Transform			newRespawnPoint;
	public FallTrigger[]		affectedTriggers;
	
	void OnTriggerEnter(Collider c)
	{
		if(c.tag == "Player")
		{
			foreach(FallTrigger f in affectedTriggers)
				if(f!=null)
					f.respawnPoint = newRespawnPoint;
		}
	}
}
