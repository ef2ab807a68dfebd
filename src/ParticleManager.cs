/*
 * Stops emission on the listed particle systems and legacy emitters stopEmitIn seconds after
 * Start, skipping null entries; a negative value never stops them, and particles already emitted
 * are left as they are.
 */
using UnityEngine;
using System.Collections;

public class ParticleManager : MonoBehaviour {
	public ParticleSystem[] particleSystems;
	public ParticleEmitter[] particleEmitters;
	public float stopEmitIn = -1;

	void Start () {
		if (stopEmitIn >= 0) 
			StartCoroutine(StopEmit());
	}

	private IEnumerator StopEmit () {
		yield return new WaitForSeconds(stopEmitIn);
		StopParticles();
	}

	private void StopParticles () {
		foreach (ParticleSystem system in particleSystems)
			if (system != null) system.enableEmission = false;
		foreach (ParticleEmitter emitter in particleEmitters)
			if (emitter != null) emitter.emit = false;
	}
}
