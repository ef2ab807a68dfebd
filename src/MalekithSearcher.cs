/*
 * Keeps the set of safe zones the player is currently inside. The first frame the MalekithIA is
 * searching while that set is empty, it kills the player, and this happens only once.
 */
using System.Collections.Generic;
using UnityEngine;

public class MalekithSearcher : MonoBehaviour {

	public MalekithIA malekith;

	private List<MalekithSearchSafeZone> safeZones;

	void Start () {
		this.safeZones = new List<MalekithSearchSafeZone>();
	}

	public void Enter(MalekithSearchSafeZone zoneEntered){
		bool add = true;
		// A zone is stored at most once, so a single Exit removes it.
		foreach(MalekithSearchSafeZone zone in this.safeZones){
			if(zone == zoneEntered) {
				add = false;
				break;
			}
		}
		if( add ){
			this.safeZones.Add(zoneEntered);
		}
	}

	public void Exit(MalekithSearchSafeZone zoneEntered){
		foreach (MalekithSearchSafeZone zone in this.safeZones){
			if (zone != null && zone == zoneEntered){
				this.safeZones.Remove(zoneEntered);
				break;
			}
		}
	}

	bool playerFound;
	void Update(){
		if (this.malekith.searching && this.safeZones.Count == 0 && !playerFound){
			playerFound = true;
			this.malekith.KillPlayer();
		}
	}
}
