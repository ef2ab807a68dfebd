/*
 * Handles a player falling into this trigger. ForceEnter takes control away, decides whether the
 * fall is fatal and starts SendToCheckpoint. That coroutine applies damage, plays an optional page
 * explosion and fade, then reloads the checkpoint, kills the player or respawns them. The static
 * fallTriggered flag stops every FallTrigger from reacting to the player again until a non-fatal,
 * non-reloading fall completes, and it also ends WatchThePlayer. Enemies that enter get an
 * EnvironmentDeath message instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FallTrigger : MonoBehaviour {
	
	public int			fallDamage;
	public bool			explotaEnPaginas	=	false;
	public Transform[]	respawnPoints;
	public Transform	respawnPoint;
	
	public bool			deadExplotaEnPaginas = false;
	
	public bool 		takesCamControl = true;
	public bool			miraAlJugador	= true;
	public bool			reloadsLevel = true;
	public bool			reloadResetsSwitchs = true;
	public bool			usesFade = true;
	public bool			deadMiraAlJugador	= true;
	public bool 		deadUsesFade = true;
	
	public string[]		msgOnFall;
	public GameObject[]	targetMsg;
	
	protected MouseCamera	cam;
	
	protected	LevelEnemies	lvlEnemies;
	
	/// <summary>
	/// Shared by all instances; each instance's Start sets it back to false.
	/// </summary>
	public	static	bool	fallTriggered;
	
	protected CharacterAttributes playerAttr
	{
		get{ return lvlEnemies.PlayerGObj.GetComponent<CharacterAttributes>(); }
	}
	protected PlayerBehaviour pBehaviour
	{
		get{ return lvlEnemies.PlayerGObj.GetComponent<PlayerBehaviour>(); }
	}
	public void ForceEnter()
	{
		lvlEnemies.DisablePause();
		fallTriggered	= true;
		pBehaviour.CanControl	= false;
		// A negative fallDamage always kills. Otherwise the fall is fatal when damage is at least
		// current health, e.g. 30 damage against 30 health.
		bool playerDies	= (fallDamage < 0 || fallDamage >= playerAttr.iHealth);
		
		if(takesCamControl)
		{
			cam.GetCameraControl();
			
			if((playerDies)?deadMiraAlJugador:miraAlJugador) StartCoroutine("WatchThePlayer");
		}
		
		StartCoroutine(SendToCheckpoint(playerDies));
	}
	
	IEnumerator SendToCheckpoint(bool dies)
	{
		if(fallDamage > 0)
		{
			playerAttr.iHealth	-=	fallDamage;
		}
		playerAttr.temporalInvulnerability = true;
		
		if(((dies)?deadExplotaEnPaginas:explotaEnPaginas))
			yield return StartCoroutine(pBehaviour.PagesExplosion(((dies)?deadUsesFade:usesFade) && !reloadsLevel, (((dies)?deadUsesFade:usesFade))?2.5f:1.2f));
		
		// On a fatal fall the black fade is skipped if the page explosion already ran.
		if((dies ? ((!deadExplotaEnPaginas) && (deadUsesFade)) : (usesFade)) && !reloadsLevel)
			yield return StartCoroutine(lvlEnemies.Fade(1f,0f,Color.black));
		
		StopCoroutine("WatchThePlayer");
		
		// Returns straight after LoadCheckpointState, so the steps below, including clearing
		// fallTriggered, do not run on this path.
		if(reloadsLevel)
		{
			lvlEnemies.LoadCheckpointState(reloadResetsSwitchs);
			yield break;
		}
		
		if(!dies && takesCamControl)
			cam.RestoreCameraControl();
		
		if(!dies)
		{
			// Respawn priority: the closest of respawnPoints, then respawnPoint, then the level
			// checkpoint.
			if(respawnPoints != null && respawnPoints.Length>0) {
				lvlEnemies.RestartAtPoint(GetClosestSpawnPoint());
			}
			else if(respawnPoint != null) {
				lvlEnemies.RestartAtPoint(respawnPoint);
			}
			else {
				lvlEnemies.RestartAtCheckPoint();
			}
		} else 
		{
			lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().EnvironmentKill();
			lvlEnemies.DeathSlow( (deadUsesFade) ? -1 : 0 );
		}
		pBehaviour.TransformationSmoke(false);
		
		if(!dies)
		{
			SendFallMessages();
			// dies is false here, so this reduces to usesFade && !reloadsLevel.
			if((dies ? (deadUsesFade) : (usesFade))  && !reloadsLevel) {
				yield return StartCoroutine(lvlEnemies.Fade(-1f,0f,Color.black));
			}
			
			pBehaviour.CanControl	=	true;
			playerAttr.temporalInvulnerability	= false;
			lvlEnemies.EnablePause();
			fallTriggered	= false;
		}
	}
	
	// Use this for initialization
	void Start () {
		lvlEnemies	= LevelEnemies.GetLevelEnemies();
		cam			= Camera.main.GetComponent<MouseCamera>();
		fallTriggered = false;
	}
	
	bool IsTagged(GameObject son, string tagWanted)
	{
		if(son.tag == tagWanted) {
			return true;
		}
		
		return false;
	}
	
	IEnumerator WatchThePlayer() {
		while(fallTriggered)
		{
			cam.transform.LookAt(lvlEnemies.PlayerGObj.transform);
			yield return 0;
		}
	}
	
	void SendFallMessages()
	{
		// msgOnFall[i] is sent to targetMsg[i], so targetMsg needs at least as many entries as
		// msgOnFall.
		for(int i=0;i<msgOnFall.Length;i++)
		{
			targetMsg[i].SendMessage(msgOnFall[i]);
		}
	}
	
	void OnTriggerEnter(Collider other) {
		if(!fallTriggered && IsTagged(other.gameObject, "Player")) {
			ForceEnter();
		} else if(IsTagged(other.gameObject,"Enemy") || IsTagged (other.gameObject, "Both")) {
			other.SendMessage("EnvironmentDeath", SendMessageOptions.DontRequireReceiver);
		}
    }
	
	
	/// <summary>
	/// Returns the respawn point nearest the player; on equal distances the earlier entry wins
	/// because the comparison is strict.
	/// </summary>
	Transform GetClosestSpawnPoint()
	{
		Vector3		playerPosition	= lvlEnemies.PlayerGObj.transform.position;
		Transform	closest			= null;
		float	closestDist			= Mathf.Infinity;
		foreach(Transform t in respawnPoints)
		{
			if(closest == null) {
				closest				= t;
				closestDist			= Vector3.Distance(playerPosition,t.position);
			} else {
				float	dist		= Vector3.Distance(playerPosition,t.position);
				if(dist < closestDist)
				{
					closest			= t;
					closestDist		= dist;
				}
			}
		}
		
		return closest;
	}
	
}
