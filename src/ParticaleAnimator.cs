using UnityEngine;

public class ParticaleAnimator : MonoBehaviour {
	
	private double lastTime ;
	private ParticleSystem particle ;
	
	void Awake()
	{
		particle = GetComponent< ParticleSystem >() ;
	}

	// Use this for initialization
	void Start () {
		lastTime = Time.realtimeSinceStartup ;
	}
	
	// Update is called once per frame
	void Update () {
		// Real time is used so particles keep animating when time scale is zero.
		float timeRun = Time.realtimeSinceStartup - (float)lastTime ;
		
		particle.Simulate( timeRun, true, false ) ;
		lastTime = Time.realtimeSinceStartup ;
	}
}
