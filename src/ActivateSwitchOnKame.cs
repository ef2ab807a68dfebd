/*
 * Toggles a switch object on and off when it is hit by an object that is tagged "missile" or has
 * such an ancestor. Start registers parent with LevelEnemies, works out the starting on/off state
 * from switchRef and the persistent switches, and may already remove the object there. ApplyDamage
 * starts the OnDeath coroutine, which fires TriggerIt, waits for the Animator to reach the new
 * "on" or "off" state and for the linked platforms to go inactive, then can reverse itself after
 * deactivateInTime. isPlayingAnim stays true for the whole sequence and blocks further hits.
 */
using UnityEngine;
using System.Collections;

public class ActivateSwitchOnKame : SwitchTrigger {
	public Switch[] onDestroyTrigger;
	public MagicPlatform[] activablePlatforms;
	public SwitchState switchRef;
	public GameObject[] sendTriggerInfoOnChange;
	public GameObject onHitEffect, invalidHitEffect;
	public bool destroyIfAnyActive = false;
	public bool destroyIfAllActive = false;
	public bool destroyOnlyCollider = false, deactivateWithMessageOnly = false;
	public Animator animator;
	public GameObject parent;
	public float deactivateInTime = 0f;
	
	public string checkMsg = "CheckSwitchs";
	public bool destroyOnTrigger = true;
	
	protected bool isPlayingAnim = false;
	private bool activated = false;
	private LevelEnemies lvlEnemies;
	/// <summary>
	/// Set in Start through CheckIfKameIsAvailable; while it is false, a valid hit only spawns
	/// invalidHitEffect.
	/// </summary>
	private bool kameAvailable = false;

	void Start (){
		base.Start();
		lvlEnemies = LevelEnemies.GetLevelEnemies();
		if(parent == null) {
			parent = gameObject;
		}
		AddItemToEnemiesList();
		
		// Begins as true, becomes switchRef.AllActive() when a reference is set, and is cleared by
		// any onDestroyTrigger switch that is inactive. For example, with two triggers where one
		// is inactive, startOn ends false and the Animator "on" bool starts false.
		bool startOn = true;
		if(switchRef != null) {
			startOn = switchRef.AllActive();
		}
		foreach(Switch trigger in onDestroyTrigger) {
			if(pData.Switchs.IsActive(trigger.switchCode)) {
				if(destroyIfAnyActive) {
					DestroyThis();
				}
			} else {
				startOn = false;
			}
		}
		if(startOn && destroyIfAllActive) {
			DestroyThis();
		}
		SetActiveState(startOn);
    }
	
	public IEnumerator OnDeath (){
		isPlayingAnim = true;
		TriggerIt(); // just this is necessary to trigger the events 4 next switch state
		
		// TriggerIt has already flipped activated, so this waits for the Animator to actually
		// enter the new state before its length is read.
		while(!isInState("Base Layer."+(activated ? "on" : "off"))) {
			yield return 0;
		}
		yield return new WaitForSeconds(GetStateDuration());
		// Holds the coroutine until every activable platform reports isActive false.
		while(arePlatformsActive()) {
			yield return 0;
		}
		if(deactivateInTime > 0) { //SE O DEACTIVATE TIME FOR > 0, ESPERAR PARA CHAMAR A FUNCAO TRIGGERIT()
			yield return new WaitForSeconds(deactivateInTime); 
			// The second TriggerIt fires the switches again and flips activated back, so the
			// switch returns to its earlier state.
			TriggerIt(); // call it again to reverse trigger if needed
			while(!isInState("Base Layer."+(activated ? "on" : "off"))) {
				yield return 0;
			}
			yield return new WaitForSeconds(GetStateDuration());
		}
		
		isPlayingAnim = false;
	}
	
	void TriggerIt (){
		foreach(Switch trigger in onDestroyTrigger) {
			OnTriggerSwitch(trigger);
		}
		if(switchRef != null) {
			switchRef.ActivateTriggers();
		}
		foreach(GameObject gob in sendTriggerInfoOnChange) {
			gob.SendMessage(checkMsg, SendMessageOptions.DontRequireReceiver);
		}
		foreach(MagicPlatform platform in activablePlatforms) {
			platform.Activate();
		}
		CheckSwitchs();
		// Toggles the state, so each call alternates between "on" and "off".
		SetActiveState(!activated);
	}
	
	private IEnumerator waitForAllAnims() {
		bool allAnimsStarted = false;
		do {
			yield return 0;
			allAnimsStarted = true;
			foreach(GameObject animGob in sendTriggerInfoOnChange) {
				if(animGob.GetComponent<Animation>() == null || !animGob.GetComponent<Animation>().isPlaying) {
					allAnimsStarted = false;
					break;
				}
			}
		} while(!allAnimsStarted);
		do {
			yield return 0;
			bool allAnimsFinished = true;
			foreach(GameObject animGob in sendTriggerInfoOnChange) {
				if(animGob != null) {
					if(animGob.GetComponent<Animation>().isPlaying) {
						allAnimsFinished = false;
						break;
					}
				}
			}
			if(allAnimsFinished) {
				isPlayingAnim = false;
			}
		} while(isPlayingAnim);
	}
	
	private void ApplyDamage(DamageInfo dmgInfo){
		// A hit is refused while the sequence is running, or once the switch is on when
		// deactivateWithMessageOnly is set; refused hits show only invalidHitEffect.
		if(!isPlayingAnim && (!deactivateWithMessageOnly || !activated)) {
			if(IsKame(dmgInfo.cubeHit) && kameAvailable) {
				if(onHitEffect != null) {
					Instantiate(onHitEffect, GetComponent<Collider>().bounds.center, transform.rotation);
				}
				StartCoroutine(OnDeath());
			} else {
				if(invalidHitEffect != null) {
					Instantiate(invalidHitEffect, GetComponent<Collider>().bounds.center, transform.rotation);
				}
			}
		} else {
			if(invalidHitEffect != null) {
				Instantiate(invalidHitEffect, GetComponent<Collider>().bounds.center, transform.rotation);
			}
		}
	}

	void CheckSwitchs (){
		// The switch checks below still run after this, so DestroyThis can be called more than
		// once in one pass.
		if(destroyOnTrigger) {
			DestroyThis();
		}
		bool allActive = true;
		foreach(Switch trigger in onDestroyTrigger) {
			if(pData.Switchs.IsActive(trigger.switchCode)) {
				if(destroyIfAnyActive) {
					DestroyThis();
				}
			} else {
				allActive = false;
			}
		}
		if(allActive && destroyIfAllActive) {
			DestroyThis();
		}
	}
	
	void DestroyThis (){
		if(destroyOnlyCollider) {
			Destroy(gameObject.GetComponent<Collider>());
		} else {
			// In this branch the game object itself is kept, and only parent is removed from the
			// LevelEnemies list.
			lvlEnemies.RemoveItem(parent); // to stop control over killed enemy
		}
	}
	
	void SetActiveState (bool newState){
		activated = newState;
		animator.SetBool("on", newState);
	}
	
	public bool isInState (string stateName){
		return animator.GetCurrentAnimatorStateInfo(0).IsName(stateName);
	}
	
	public float GetStateDuration (){
		return animator.GetCurrentAnimatorStateInfo(0).length;
	}
	
	/// <summary>
	/// Walks up the transform hierarchy and returns true at the first object tagged "missile", or
	/// false at the root.
	/// </summary>
	private bool IsKame (GameObject kameGob){
		if(kameGob.tag == "missile") {
			return true;
		} else {
			if(kameGob.transform.parent != null) {
				return IsKame(kameGob.transform.parent.gameObject);
			}
		}
		return false;
	}
	
	private bool arePlatformsActive (){
		foreach(MagicPlatform platform in activablePlatforms) {
			if(platform.isActive) {
				return true;
			}
		}
		return false;
	}
	
	public bool CheckIfKameIsAvailable() {
		PersistentData pData = PersistentData.FindPersistenData();
		// A Slot value of -1 also makes the hit valid, whatever the switch state is.
		kameAvailable = (pData.Switchs.IsActive(E_PSwitchs.KAME_SWITCHER) || pData.Slot == -1);
		return kameAvailable;
	}
	
	public void AddItemToEnemiesList() {
		if(CheckIfKameIsAvailable()) {
			lvlEnemies.AddItem(parent);
		}
	}
}
