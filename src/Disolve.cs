/*
 * Animates a two-sided dissolve by driving each renderer material's "_Amount" float, toggling a
 * trail through SendMessage("SetEmit"). ApareceLibro moves the front material from maxValue to 0
 * while the back rises, then hides the back object. DesapareceLibro raises the front to maxValue,
 * hides it, waits returnWait, then lowers the back to 0. Both entry points stop running coroutines
 * first, so only one transition runs at a time.
 */
using UnityEngine;
using System.Collections;

public class Disolve : MonoBehaviour
{
	public GameObject libro;
	public GameObject libroBack;
	public ParticleSystem particles;
	public GameObject trail;

	public float disolveTime = 0.1f;
	public float disolveReturn = 1.25f;
	public float returnWait = 1f;

	protected Material mat;
	protected Material matBack;
	protected float disolveState;
	protected float maxValue = 0.8f;
	
	void Awake(){
		mat = libro.GetComponent<Renderer>().material;
		matBack = libroBack.GetComponent<Renderer>().material;
		particles.Stop();
		if(trail != null) trail.SendMessage("SetEmit", false);
	}


	public void ApareceLibro(){
		StopAllCoroutines();
		libro.SetActive(true);
		if(trail != null) trail.SendMessage("SetEmit", true);
		StartCoroutine("DisolveCoro", maxValue);
	}

	IEnumerator EmitParticles()
	{
		particles.Play();
		yield return new WaitForSeconds(particles.duration*0.75f);
		particles.Stop();
	}

	public void StopParticles()
	{
		StopAllCoroutines();
		particles.Stop();
	}

	public void DesapareceLibro(){
		// Only runs when the back material is not at rest, so it does nothing right after
		// Restaurar.
		if(matBack.GetFloat("_Amount") != 0){
		StopAllCoroutines();
		libroBack.SetActive(true);
		StartCoroutine("DisolveCoro", 0f);
		StartCoroutine("HalfWay");
		}
	}

	public void Restaurar(){
		disolveState = 0;
		mat.SetFloat("_Amount", maxValue);
		matBack.SetFloat("_Amount", 0f);
		libro.SetActive(false);
		libroBack.SetActive(true);
	}

	IEnumerator HalfWay(){
		yield return new WaitForSeconds(disolveTime/2);
		if(trail != null) trail.SendMessage("SetEmit", false);
	}

	IEnumerator DisolveCoro(float start){
		// Starting from maxValue means appearing; the back material mirrors it as maxValue minus
		// the state, for example 0.8 minus 0.3 gives 0.5.
		float end = start == maxValue ? 0f : maxValue;
		disolveState = start;
		mat.SetFloat("_Amount", start);
		matBack.SetFloat("_Amount", end);

		float startTime = Time.time;
		while(disolveState != end){
			float lerp = (Time.time - startTime)/disolveTime;
			// Clamping lets Lerp land exactly on end, which is what ends the loop.
			if(lerp > 1f) lerp = 1f;
			disolveState = Mathf.Lerp(start, end, lerp);
			mat.SetFloat("_Amount", disolveState);
			if(start == maxValue) matBack.SetFloat("_Amount", maxValue-disolveState);
			yield return 0;
		}

		if(end == maxValue)//acabamos de desaparecer
		{
			libro.SetActive(false);
			yield return new WaitForSeconds(returnWait);
			start = maxValue;
			float altState = start;
			end = 0;
			startTime = Time.time;
			while(altState != end){
				float lerp = (Time.time - startTime)/disolveReturn;
				if(lerp > 1f) lerp = 1f;
				altState = Mathf.Lerp(start, end, lerp);
				matBack.SetFloat("_Amount", altState);
				yield return 0;
			}
		}
		else if(end == 0f)
			libroBack.SetActive(false);
	}	
}
