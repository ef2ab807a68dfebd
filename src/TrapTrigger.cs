/*
 * Damages objects tagged sTag that enter this trigger by sending them ApplyDamage with one
 * DamageInfo built at Start. When frame counts are set, the collider is live only for a window
 * measured in animation frames. A sound plays waitSound seconds after Start.
 */
using UnityEngine;
using System.Collections;

public class TrapTrigger : MonoBehaviour {

	public AttackType attackType;
	
	public int iDamage= 10;	
	public string sTag;
	
	public int iCollideFrames = -1;
	public int iFramesPerSecond = -1;
	
	public int frameStartCollider = -1;
	
	private DamageInfo _damageInfo;
	
	public AudioClip soundExplosion;
	public float waitSound;
	
	public bool cantDodge;
	
	void Start(){
		
		_damageInfo = new DamageInfo((float)iDamage,attackType);
		_damageInfo.gobjSender = gameObject;
		// cantDodge travels in bApplyAlways for the receiver to read.
		_damageInfo.bApplyAlways = cantDodge;
		
		if(iCollideFrames > 0 && iFramesPerSecond > 0){
			// Both timers count from Start. Example: iCollideFrames 12 at 24 frames per second
			// disables the collider after 0.5 s, and frameStartCollider 6 keeps it off until 0.25
			// s.
			float seconds = (float)iCollideFrames/(float)iFramesPerSecond;
			if(frameStartCollider > 0){
				startCollider();
			}
			StartCoroutine(DeactiveColliderInTime(seconds));
			
		}
		StartCoroutine(playSound());
		
	}
	
	void OnTriggerEnter(Collider other) {
		
		if(other.CompareTag(sTag)){
			other.gameObject.SendMessage("ApplyDamage",_damageInfo);
		}
					
	}
	IEnumerator DeactiveColliderInTime(float fTime){
		yield return new WaitForSeconds(fTime);
		GetComponent<Collider>().enabled = false;
		
	}
	IEnumerator ActiveColliderInTime(float fTime){
		yield return new WaitForSeconds(fTime);
		GetComponent<Collider>().enabled = true;
		
	}
	IEnumerator playSound(){
		yield return new WaitForSeconds(waitSound);
		GetComponent<AudioSource>().PlayOneShot(soundExplosion);
		
	}
	
	/// <summary>
	/// Public as well; it divides by iFramesPerSecond, which is positive when Start calls it.
	/// </summary>
	public void startCollider(){
		GetComponent<Collider>().enabled = false;
		StartCoroutine(ActiveColliderInTime((float)frameStartCollider/(float)iFramesPerSecond));
	}
}
