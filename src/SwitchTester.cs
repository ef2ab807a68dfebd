using UnityEngine;

public class SwitchTester : MonoBehaviour {
	
	public E_PSwitchs switchName = E_PSwitchs.PS_NULL;
	public int switchState = 0;
	public bool updateIt = false;
	private PersistentSwitchs switchs = null;
	
	// Use this for initialization
	void Awake () {
		switchs = PersistentData.FindPersistenData().Switchs;
	}
	
	// Update is called once per frame
	void Update(){
		// Inspector toggle: writes switchState once, then clears itself.
		if(updateIt){
			updateIt=false;
			switchs.SetValue(switchName, switchState);
		}
	}
}
