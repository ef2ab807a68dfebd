/*
 * While active, spawns prefab as a child at this object's origin every fInterval seconds, with
 * spawn times aligned to game time offset by fPhase.
 */
using UnityEngine;
using System.Collections;

public class TrapLauncher : MonoBehaviour {
	
	public float fPhase;
	public float fInterval =1f;
	public GameObject prefab;
	
	/// <summary>
	/// The coroutine started in Start spawns only if this is already true; otherwise Activate has
	/// to start it.
	/// </summary>
	public bool bActive= false;
	

	void Start(){
		StartCoroutine(TrapCoroutine());
	}
	public void Activate(){
		bActive = true;
		StartCoroutine(TrapCoroutine());
	}
	
	public void Deactivate(){
		bActive = false;
		StopAllCoroutines();
	}
	
	IEnumerator TrapCoroutine(){
		
		if(bActive){
			
			float fTimer = Time.time;	
			// Waits for the next moment when Time.time modulo fInterval equals fPhase. Example:
			// interval 2, phase 0.5, time 7.3 give a remainder of 1.3, and 0.5 − 1.3 = −0.8 wraps
			// to a 1.2 wait, so the first spawn is at 8.5.
			float fMod = Mathf.Repeat(fTimer,fInterval);
			fTimer = fPhase-fMod;
			fTimer = fTimer < 0.0f? fTimer+fInterval: fTimer;
			yield return new WaitForSeconds(fTimer);
			
			while(true){
				GameObject gobj = Instantiate(prefab) as GameObject;			
				gobj.transform.parent = transform;
				gobj.transform.localPosition =Vector3.zero;
				
				yield return new WaitForSeconds(fInterval);
			}	
		}
	}
}
