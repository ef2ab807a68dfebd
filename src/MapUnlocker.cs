using UnityEngine;


// This script keep track of what part of each level has been visited
// in the persistenDta we have the map for the levels

public class MapUnlocker : MonoBehaviour {

// this switch indicaates if we are supposed to unlock the map or not
	PersistentSwitchs pSwitchs;
	LevelEnemies lvlEnemies;

	public TriggerMode triggerMode = TriggerMode.TriggerEnter;
	
	// the name of the switch is a e_switch field in persistentData
	public E_PSwitchs mapSwitch= E_PSwitchs.PS_NULL ;
	public int    mapState = 1;
	public bool   destroyGameObjectOnTrigger=true;
	public GameObject activateMinimapPart;
	// Use this for initialization

	void Awake () {

		PersistentData pData = PersistentData.FindPersistenData();
		pSwitchs  = pData.Switchs;
		lvlEnemies = LevelEnemies.GetLevelEnemies();
		if (mapSwitch!=E_PSwitchs.PS_NULL && pSwitchs.GreaterThan(mapSwitch,mapState)){
			// just kill this trigger
			if (destroyGameObjectOnTrigger){
				Destroy(this.gameObject);
			}else{
				Destroy(this);	
			}
		}
	}
	
	void Start(){
		if (triggerMode == TriggerMode.Start) {
			UnlockMap();
		}	
	}

	void UnlockMap(){

		// IncreaseUpTo is used so a switch already past mapState is not lowered.
		pSwitchs.IncreaseUpTo(mapSwitch,mapState);
		ActivateMinimap();
		// After unlocking, the trigger removes itself (or only this script), so it runs at most
		// once.
		if (destroyGameObjectOnTrigger)
				Destroy(this.gameObject);
		else 
			Destroy(this);
	}

	public void ActivateMinimap(){
		if (activateMinimapPart != null) {
			activateMinimapPart.SetActive(true);
		}

	}

	void OnTriggerEnter ( Collider other  ){

		if (triggerMode == TriggerMode.TriggerEnter) {
			// Only the two player characters unlock the map; any other collider is ignored.
			if (other.gameObject==lvlEnemies.GetErgo() || other.gameObject == lvlEnemies.GetBearer())
				UnlockMap();	
		}
	}
}
