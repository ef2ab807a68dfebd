using UnityEngine;
using System.Collections;

/// <summary>
/// Switch triggered by physical attack colliders. It fires the onDestroyTrigger switches, messages
/// its listeners, then plays "inicio", "loop" and, optionally, "final".
/// </summary>
public class ActivateSwitchOnHit : SwitchTrigger {
	public Switch[] onDestroyTrigger;
	public GameObject[] sendTriggerInfoOnChange;
	public GameObject onHitEffect;
	public bool destroyIfAnyActive = false;
	public bool destroyIfAllActive = false;
	public bool destroyOnlyCollider = false;
	public bool waitOnHit = false;

	public string onChangeMsg = "CheckSwitchs";
	public bool destroyOnTrigger = true;
	public bool waits4Anim2Start = true;
	
	protected bool isPlayingAnim = false;

	void Start (){
		base.Start();
		// When the saved switches are already satisfied, the hit is skipped: the object loops and
		// is removed at once.
		if(WantsToBeDestroyed()) {
			KeepActive();
		}
    }
	
	public IEnumerator OnDeath (){
		// Set before the optional wait so hits arriving during it are ignored.
		isPlayingAnim = true;
		if(waitOnHit) { //SE VC QUIZER ESPERAR UM PEQUENO TEMPO ANTES DE ACONTECER O EVENTO TRIGGER (ELE ESPERA POR 0.5SEGUNDOS)
			yield return new WaitForSeconds(0.5f);
		}
		foreach(Switch trigger in onDestroyTrigger) {
			OnTriggerSwitch(trigger);
		}
		foreach(GameObject gob in sendTriggerInfoOnChange) {
			gob.SendMessage(onChangeMsg, SendMessageOptions.DontRequireReceiver);
		}
		
		CheckSwitchs();
		StartCoroutine(waitForAllAnims());
		yield return null;
	}
	
	/// <summary>
	/// The first loop waits until every listener animation has started, the second until all have
	/// stopped; both stop early when waits4Anim2Start is false. A null listener keeps the first
	/// wait from passing.
	/// </summary>
	private IEnumerator waitForAllAnims() {
		if(GetComponent<Animation>() != null) {
			bool allAnimsDone = false;
			GetComponent<Animation>().Play("inicio");
			do {
				yield return 0;
				allAnimsDone = true;
				foreach(GameObject animGob in sendTriggerInfoOnChange) {
					if(animGob == null || animGob.GetComponent<Animation>() == null || !animGob.GetComponent<Animation>().isPlaying) {
						allAnimsDone = false;
						break;
					}
				}
			} while(!allAnimsDone && waits4Anim2Start);
			/* an animation can be set to wait for another animation to start, so we need to wait those animations to start before running "loop" */ 
			// if one does not want to keep it and prefer to wrap it up, flag destroyOnTrigger must be false
			GetComponent<Animation>()["loop"].wrapMode = WrapMode.Loop;
			GetComponent<Animation>().Play("loop");
			do {
				yield return 0;
				allAnimsDone = true;
				foreach(GameObject animGob in sendTriggerInfoOnChange) {
					if(animGob != null) {
						if(animGob.GetComponent<Animation>() != null) { //tochas nao tem animaun
							if(animGob.GetComponent<Animation>().isPlaying) {
								allAnimsDone = false;
								break;
							}
						}
					}
				}
			} while(!allAnimsDone && waits4Anim2Start);
			if(!destroyOnTrigger && !WantsToBeDestroyed()) { // this is done automatically if the object is supposed to be destroyed
				GetComponent<Animation>().Play("final", PlayMode.StopAll);
				while(GetComponent<Animation>().isPlaying) {
					yield return 0;
				}
			}
		}
		isPlayingAnim = false;
	}
	
	private void ApplyDamage(DamageInfo dmgInfo){
		if(!isPlayingAnim) {
			// Only hits from these collider names count, and confusing hits are ignored.
			if(dmgInfo.cubeHit.name == "AttackCone" || dmgInfo.cubeHit.name == "Box001" || dmgInfo.cubeHit.name == "Box002") { //ataque fisico da kame
				if(!dmgInfo.confuses) {
					if(onHitEffect != null) {                   
						Instantiate(onHitEffect, transform.position, transform.rotation);
					}
					StartCoroutine(OnDeath());
				}
			}
		}
	}

	public void KeepActive (){
		GetComponent<Animation>()["loop"].wrapMode = WrapMode.Loop;
		GetComponent<Animation>().Play("loop");
		DestroyThis();
	}
	
	void CheckSwitchs (){
		if(destroyOnTrigger || WantsToBeDestroyed()) {
			DestroyThis();
		}
	}
	
	/// <summary>
	/// With destroyIfAnyActive, one switch above its value is enough. With destroyIfAllActive,
	/// false is returned at the first switch below its value. An empty list returns
	/// destroyIfAllActive.
	/// </summary>
	bool WantsToBeDestroyed (){
		foreach(Switch trigger in onDestroyTrigger) {
			if(pData.Switchs.GreaterThan(trigger.switchCode, trigger.triggerValue)) {
				if(destroyIfAnyActive) {
					return true;
				}
			} else {
				if(destroyIfAllActive) {
					return false;
				}
			}
		}
		return destroyIfAllActive;
	}
	
	void DestroyThis (){
		// Removing only the collider keeps the visuals and animation but stops further hits.
		if(destroyOnlyCollider) {
			Destroy(gameObject.GetComponent<Collider>());
		} else {
			Destroy(gameObject);
		}
	}
}
