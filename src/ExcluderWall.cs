/*
 * Shows or hides a blocking wall object while the player stands in this trigger, based on the
 * player's animator state. Start runs once: from hardHurtCanPass it chooses the enemies wall's
 * layer and fills allowedStates. After that, OnTriggerStay runs on every physics step while a
 * collider tagged Player is inside. It switches the wall off when the player is in any allowed
 * state, and optionally also whenever the player is not grounded.
 */
using UnityEngine;

public class ExcluderWall : MonoBehaviour {
	
	public	GameObject		wall;
	private LevelEnemies	lvlEnemies;
	
	public GameObject enemiesWall;
	
	/// <summary>
	/// When true the allowed list also contains the hardhurt state and the enemies wall goes on the
	/// TangibleEnemiesWall layer instead of AllEnemiesWall.
	/// </summary>
	public		bool		hardHurtCanPass = false;
	/// <summary>
	/// When true the wall can only be on while the jump state is Grounded; in the air OnTriggerStay
	/// switches it off.
	/// </summary>
	public		bool		activateOnlyGrounded = false;
	/// <summary>
	/// Full animator state paths that let the player through. It is null until Start runs, and
	/// OnTriggerStay does nothing while it is null or empty.
	/// </summary>
	protected	string[]	allowedStates;
	
	/// <summary>
	/// Fetched from the player object on every access, so it follows whatever
	/// LevelEnemies.PlayerGObj is at that moment.
	/// </summary>
	protected PlayerAnimationController pCtrl
	{
		get {return lvlEnemies.PlayerGObj.GetComponent<PlayerAnimationController>(); }
	}
	
	// Use this for initialization
	void Start () {
		lvlEnemies	=	LevelEnemies.GetLevelEnemies();
		if(hardHurtCanPass)
		{
			if(enemiesWall != null)
				enemiesWall.layer = (int)CollisionLayers.TangibleEnemiesWall;
			
			// Same list as the else branch plus Base Layer.hardhurt.
			allowedStates	= new string[]{"Base Layer.IdleRun","Base Layer.fly","Base Layer.Subida","Base Layer.Caida","Base Layer.Bajada","Base Layer.Bajada2","Base Layer.Caida2","Base Layer.doublejump","Base Layer.subida","Base Layer.bajada","Base Layer.hardhurt","Base Layer.diveattackbegin","Base Layer.diveattackloop","Base Layer.diveattackend","Base Layer.diveattackland","Base Layer.healbegin","Base Layer.healloop","Base Layer.healloop 0","Base Layer.healend","Base Layer.beam3","Base Layer.beam3end","Base Layer.buffspellbegin","Base Layer.buffspellloop","Base Layer.buffspellloop 0","Base Layer.buffspellend","Base Layer.powerup","Base Layer.beam2","Base Layer.beam2loop","Base Layer.beam2end","Base Layer.groundattack","Base Layer.strongattack","Base Layer.beam","Base Layer.beamend","Base Layer.powerup2begin","Base Layer.powerup2loop","Base Layer.powerup2end","Base Layer.chargeup","Base Layer.void","Base Layer.ultimate","Base Layer.ultimateloop","Base Layer.ultimateend","Base Layer.ultimateendmirror","Base Layer.beamattack2"};
		}
		else
		{
			if(enemiesWall != null)
				enemiesWall.layer = (int)CollisionLayers.AllEnemiesWall;
			
			allowedStates	= new string[]{"Base Layer.IdleRun","Base Layer.fly","Base Layer.Subida","Base Layer.Caida","Base Layer.Bajada","Base Layer.Bajada2","Base Layer.Caida2","Base Layer.doublejump","Base Layer.subida","Base Layer.bajada","Base Layer.diveattackbegin","Base Layer.diveattackloop","Base Layer.diveattackend","Base Layer.diveattackland","Base Layer.healbegin","Base Layer.healloop","Base Layer.healloop 0","Base Layer.healend","Base Layer.beam3","Base Layer.beam3end","Base Layer.buffspellbegin","Base Layer.buffspellloop","Base Layer.buffspellloop 0","Base Layer.buffspellend","Base Layer.powerup","Base Layer.beam2","Base Layer.beam2loop","Base Layer.beam2end","Base Layer.groundattack","Base Layer.strongattack","Base Layer.beam","Base Layer.beamend","Base Layer.powerup2begin","Base Layer.powerup2loop","Base Layer.powerup2end","Base Layer.chargeup","Base Layer.void","Base Layer.ultimate","Base Layer.ultimateloop","Base Layer.ultimateend","Base Layer.ultimateendmirror","Base Layer.beamattack2"};
		}
	}

	void OnTriggerStay(Collider other)
	{
		if(other.tag	==	"Player" && allowedStates != null && allowedStates.Length>0)
		{
			// Worked case: activateOnlyGrounded false and the player in Base Layer.fly gives
			// SetActive(true && false), so the wall is off; in any state not listed it turns on.
			// Leaving the trigger does not touch the wall, so it keeps its last value.
			wall.SetActive((!activateOnlyGrounded || pCtrl.getJumpState() == JumpState.Grounded) && !pCtrl.isInState(allowedStates));
		}
	}
	
	void OnDrawGizmos()
	{
		// Editor-only marker drawn at the wall's position; it reads wall.transform.
		Gizmos.DrawIcon (wall.transform.position, "excluder.psd");
	}
}
