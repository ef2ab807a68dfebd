/*
 * Toggles a group of MagicPlatform objects when hit by one of three named attack colliders. If any
 * platform is active it turns them all off, otherwise it activates them all. The optional
 * Animation on this object plays inicio and loop while the platforms run, and final once none is
 * active. stoppingPlatforms ignores new hits and repeat stop requests until the stop coroutine
 * sees every platform inactive.
 */
using System;
using System.Collections;
using UnityEngine;

public class MagicPlatformActivator : MonoBehaviour
{
	public MagicPlatform[] activablePlatforms;
	public GameObject onHitEffect;
	private bool stoppingPlatforms;

	// Use this for initialization
	private void Start ()
	{
		if (base.GetComponent<Animation>() != null){
			// loop is set to repeat so it keeps playing until final replaces it with StopAll.
			base.GetComponent<Animation> () ["loop"].wrapMode = WrapMode.Loop;
		}
	}
	
	private void ApplyDamage (DamageInfo dmgInfo)
	{
		if (dmgInfo.cubeHit.name == "AttackCone" || dmgInfo.cubeHit.name == "Box001" || dmgInfo.cubeHit.name == "Box002") {
			if (!this.stoppingPlatforms) {
				if (this.onHitEffect != null) {
					UnityEngine.Object.Instantiate (this.onHitEffect, base.transform.position, base.transform.rotation);
				}
				if (this.arePlatformsActive ()) {
					this.StopAllPlatforms ();
				} else {
					this.ActivateAllPlatforms ();
				}
			}
		}
	}
	
	public void ForceActive ()
	{
		if (!this.arePlatformsActive ()) {
			this.ActivateAllPlatforms ();
		}
	}
	
	private void ActivateAllPlatforms ()
	{
		base.StartCoroutine ("PlayPlats");
	}
	
	private IEnumerator PlayPlats ()
	{
		if (base.GetComponent<Animation>() != null){
			base.GetComponent<Animation>().Play ("inicio");
		}
		foreach (MagicPlatform magicPlatform in this.activablePlatforms) {
			magicPlatform.Activate ();
		}
		if (base.GetComponent<Animation>() != null){
			base.GetComponent<Animation>().Play ("loop");
		}
		// Polls each frame until no platform reports isActive, meaning each platform's loop or
		// TurnOff has ended.
		while (this.arePlatformsActive()) {
			yield return 0;
		}
		if (base.GetComponent<Animation>() != null){
			base.GetComponent<Animation>().Play ("final", PlayMode.StopAll);
		}
		yield break;
	}
	
	private void StopAllPlatforms ()
	{
		if (!this.stoppingPlatforms) {
			this.stoppingPlatforms = true;
			base.StartCoroutine (this.StopPlats ());
		}
	}
	
	private IEnumerator StopPlats ()
	{
		if (this.arePlatformsActive ()) {
			if(base.GetComponent<Animation>() != null && !base.GetComponent<Animation> ().IsPlaying ("loop")){
				base.GetComponent<Animation>().Play ("loop");
			}
			foreach (MagicPlatform magicPlatform in this.activablePlatforms) {
				// Every platform's TurnOff coroutine runs on this component, and they all run side
				// by side.
				base.StartCoroutine (magicPlatform.TurnOff ());
			}
			while (this.arePlatformsActive()) {
				yield return 0;
			}
		}
		if (base.GetComponent<Animation>() != null){
			base.GetComponent<Animation>().Play ("final", PlayMode.StopAll);
		}
		this.stoppingPlatforms = false;
		yield break;
	}
	
	private bool arePlatformsActive ()
	{
		foreach (MagicPlatform magicPlatform in this.activablePlatforms) {
			if (magicPlatform.isActive) {
				return true;
			}
		}
		return false;
	}

	public void ForceStopPlats ()
	{
		if (this.arePlatformsActive ()) {
			this.StopAllPlatforms ();
		}
	}
}
