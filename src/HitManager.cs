/*
 * Shows a rising critical-hit marker at a given point. One shared instance is kept, set in Awake
 * or found in the scene by GetHitManager. Each CriticalHit call spawns the prefab loaded in Start,
 * then a coroutine lifts it and destroys it.
 */
using UnityEngine;
using System.Collections;

public class HitManager : MonoBehaviour {
	public static HitManager Instance = null ;
	
	protected GameObject critPrefab ;
	private float showTime = 0.4f ;
	
	void Awake () 
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		critPrefab = Resources.Load( "PrefabMisc/Critical" ) as GameObject ;
	}
	
	public static HitManager GetHitManager()
	{
		if (Instance == null)
		{
			Instance = FindObjectOfType( typeof( HitManager ) ) as HitManager;
		}
		
		return Instance ;
	}

	public void CriticalHit( Vector3 location )
	{
		StartCoroutine( showCritical( location ) );
	}

	private IEnumerator showCritical( Vector3 location )
	{
		// Relies on Start having already loaded critPrefab.
		GameObject critObj = Instantiate( critPrefab, location, critPrefab.transform.rotation ) as GameObject ;

		float moved = 0 ;

		Vector3 finalPosition = location + new Vector3( 0 , 1 , 0 );
		
		float waitTime = 0.01f ;
		
		// With 0.01 s steps and showTime 0.4, about 40 steps lift the marker one unit.
		while( moved < showTime )
		{	
			moved += waitTime ;
			
			critObj.transform.position = Vector3.Lerp( location, finalPosition, moved / showTime );
			
			yield return new WaitForSeconds( waitTime );
		}	

		Destroy( critObj );
	}
}
