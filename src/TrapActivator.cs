/*
 * Starts every listed trap when the player enters and stops them all when the player leaves, by
 * sending StartTraps or StopTraps to each trap object.
 */
using UnityEngine;

public class TrapActivator : MonoBehaviour {
	public GameObject[] allTraps;

	/// <summary>
	/// Unity has no callback of this name, so entry depends on another component sending
	/// OnChildrenEnter here, while exit uses this object's own trigger.
	/// </summary>
	void OnChildrenEnter(Collider other) {
		
		if(other.tag == "Player"){
			foreach(GameObject trap in allTraps){
				trap.SendMessage("StartTraps");
			}
			
		}
		
	}
	
	void OnTriggerExit(Collider other) {
		
		if(other.tag == "Player"){
			foreach(GameObject trap in allTraps){
				trap.SendMessage("StopTraps");
			}
			
		}
		
	}
	
}
