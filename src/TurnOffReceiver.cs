/*
 * Deactivates target on TurnOff, defaulting to this object when unset.
 */
using UnityEngine;
 
public class TurnOffReceiver : MonoBehaviour {

	public GameObject target;
	
	void Start () {
		if(target == null){
			target = gameObject;
		}
	}

	public void TurnOff(){
		target.SetActive(false);
	}
}
