/*
 * Fires a projectile that can pick a target, turn toward it and move by a fixed per-second
 * translation. Start chooses the target (the level's current target, the player's last faced
 * enemy, the enemy under the camera's aim, or the player), picks a secondary object to face, can
 * move the projectile to a target's position, and sets the seek and move start times. LateUpdate
 * then re-aims at the target, moves or sticks to it, and reports sticky state to LevelEnemies.
 * TargetHit and BlockMovementAndRotation are the outside hooks that drop the target or freeze the
 * projectile.
 */
using UnityEngine;

public class Kame : MonoBehaviour {
	/// <summary>
	/// Chooses what Start turns toward when no primary target is found; once a target exists, only
	/// Player is still used.
	/// </summary>
	public enum StartFaceTarget {None, Player, ClosestEnemy, PointedEnemy, OrigenTarget}

	public float translationSpeedX, translationSpeedY = 1, translationSpeedZ;
	public bool blockY, local = true, seeksForClosestEnemy, seeksForEnemy, seeksForPlayer, stickSeekMode, stopsFollowOnHardHurt,
		startsAtTargetPos;
	public Vector3 startAtPosModifier, startAtPosRandom;
	public bool startsAtPosGrounded;
	public LayerMask groundLayer;
	public StartFaceTarget startsFacingAt;
	public float minDistance2Face;
	public float detectDistance = 100, detectRadius = 1;
	/// <summary>
	/// The wait values are seconds after Start. A timeToStopMove above zero makes movement run and
	/// pause in cycles: with waitBeforeMove 0, timeToStopMove 1 and timeToRestoreMove 0.5, it moves
	/// from 0 to 1 s, pauses until 1.5 s, then moves until 2.5 s.
	/// </summary>
	public float waitBeforeSeek = 0.5f, waitBeforeMove, distanceToStopSeek, timeToRestoreSeek = 0.5f, timeToStopMove, timeToRestoreMove = 0.5f;
	public Vector3 extraHeight = new Vector3(0, 1.5f, 0);

	/// <summary>
	/// Infinity until Start runs, so LateUpdate neither seeks nor moves before then.
	/// </summary>
	protected float timeToSeek = Mathf.Infinity, timeToMove = Mathf.Infinity;
	[HideInInspector] public GameObject target, secondaryTarget;
	public LayerMask hitLayer; 
	/// <summary>
	/// Set once seeking or secondary facing has turned the object, so LateUpdate faces the
	/// secondary target at most once.
	/// </summary>
	protected bool rotated;
	private GameObject origen;
	private LevelEnemies lvlEnemies;

	void Start () {
		lvlEnemies = LevelEnemies.GetLevelEnemies();
		if (seeksForClosestEnemy) {
			// The level's current target comes first; the fallback is used only when there is
			// none.
			target = GetCurrTarget();
			if (target == null)
				target = GetClosestEnemy();
		}
		else if (seeksForEnemy) {
			target = GetCurrTarget();
			if (target == null)
				target = GetPointedEnemy();
		}
		else if (seeksForPlayer)
			target = GetPlayer();

		if (target == null) {
			switch (startsFacingAt) {
			case StartFaceTarget.Player:
				if (!stopsFollowOnHardHurt || !PlayerInHardHurt())
					secondaryTarget = GetPlayer();
				break;
			case StartFaceTarget.ClosestEnemy:
				secondaryTarget = GetClosestEnemy();
				break;
			case StartFaceTarget.PointedEnemy:
				secondaryTarget = GetPointedEnemy();
				break;
			case StartFaceTarget.OrigenTarget:
				secondaryTarget = GetOrigenTarget();
				break;
			}
		}
		else if (startsFacingAt == StartFaceTarget.Player)
			secondaryTarget = GetPlayer();
		
		if (secondaryTarget != null) {
			// The collider's bounds center is used when present, so the object aims at the body's
			// middle rather than its pivot.
			Vector3 secondaryTargetPos = secondaryTarget.GetComponent<Collider>() != null?
				secondaryTarget.GetComponent<Collider>().bounds.center : secondaryTarget.transform.position;
			if (blockY)
				secondaryTargetPos.y = transform.position.y;
			// Skips LookAt when closer than minDistance2Face, which keeps a near target from
			// snapping the facing around.
			if (Vector3.Distance(secondaryTargetPos, transform.position) > minDistance2Face)
				transform.LookAt(secondaryTargetPos);
		}
		
		if (startsAtTargetPos){
			if (target != null || secondaryTarget != null) {
				Vector3 pos = target != null? target.transform.position : secondaryTarget.transform.position;
				// Each axis gets a random offset between -startAtPosRandom and +startAtPosRandom
				// on top of startAtPosModifier.
				pos += startAtPosModifier + new Vector3(Random.Range(startAtPosRandom.x, -startAtPosRandom.x), 
					Random.Range(startAtPosRandom.y, -startAtPosRandom.y), Random.Range(startAtPosRandom.z, -startAtPosRandom.z));
				if (blockY)
					pos.y = transform.position.y;
				if (startsAtPosGrounded) {
					RaycastHit hit = new RaycastHit();
					// Casts up to 50 units down on groundLayer and puts the object on the hit
					// point plus the modifier's height; with no hit the height stays as it is.
					if (Physics.Raycast(pos, -Vector3.up, out hit, 50f, groundLayer))
						pos.y = hit.point.y + startAtPosModifier.y;
				}
				transform.position = pos;
			}
		}
		// Both timers count from this moment, so the seek and move delays start when the
		// projectile appears.
		timeToSeek = Time.time + waitBeforeSeek;
		timeToMove = Time.time + waitBeforeMove;
	}

	private void SetOrigen (GameObject origenGob) {
		origen = origenGob;
	}

	private GameObject GetOrigenTarget () {
		if (origen != null)
			return origen.GetComponent<AnimationController>().currentTarget.gameObject;
		return null;
	}

	private GameObject GetClosestEnemy () {
		// Despite the name, this returns the player's last faced transform, not the nearest enemy
		// by distance.
		Transform target = lvlEnemies.playerInfo.GetLastFaced(); 
		EnemyAttributes attributes = null;
		WeakSpot weakSpot = null;
		if (target != null) {
			weakSpot = target.GetComponent<WeakSpot>();
			// A weak spot takes its lock rules from its body object; a target with no
			// EnemyAttributes counts as lockable.
			if (weakSpot) attributes = weakSpot.bodyGob.GetComponent<EnemyAttributes>();
			else attributes = target.GetComponent<EnemyAttributes>();
			if (attributes == null || attributes.Lockable())
				return target.gameObject;
			return null;
		}
		return null;
	}
	private GameObject GetPointedEnemy () {
		RaycastHit hit = new RaycastHit();
		// Sweeps a sphere of detectRadius along the main camera's forward axis; only hits tagged
		// Enemy or Both that can be locked are returned.
		if (Physics.SphereCast(Camera.main.transform.position, detectRadius, Camera.main.transform.forward, out hit, detectDistance, hitLayer)) {
			EnemyAttributes attributes = hit.collider.gameObject.GetComponent<EnemyAttributes>();
			if (hit.collider.tag == "Enemy" || hit.collider.tag == "Both")
				if (attributes == null || attributes.canBeLocked)
					return hit.collider.gameObject;
		}
		return null;
	}
	private GameObject GetPlayer () {
		return LevelEnemies.GetLevelEnemies().PlayerGObj;
	}
	private GameObject GetCurrTarget () {
		Transform target = lvlEnemies.GetTarget();
		return target != null? target.gameObject : null;
	}

	public void TargetHit (Collider hit) {
		// Dropping the target makes the projectile keep its current heading, unless seeksForPlayer
		// reassigns the player next frame.
		if (hit.gameObject == target)
			target = null;
	}

	private bool PlayerInHardHurt () {
		return LevelEnemies.GetLevelEnemies().playerInfo.isInState("Base Layer.hardhurt");
	}

	void LateUpdate () {
		// The player is reassigned every frame, and during the hard-hurt state it is cleared when
		// stopsFollowOnHardHurt is set.
		if (seeksForPlayer) {
			if (stopsFollowOnHardHurt)
				target = PlayerInHardHurt()? null : GetPlayer();
			else
				target = GetPlayer();
		}
		if (target != null && Time.time >= timeToSeek){
			rotated = true;
			Vector3 targetPos = target.GetComponent<Collider>() != null? target.GetComponent<Collider>().bounds.center : target.transform.position;
			if (blockY)
				targetPos.y = transform.position.y;
			// Inside distanceToStopSeek, aiming is suspended for timeToRestoreSeek seconds instead
			// of turning toward the target.
			if (Vector3.Distance(transform.position, targetPos) <= distanceToStopSeek)
				timeToSeek = Time.time + timeToRestoreSeek;
			else
				transform.LookAt(targetPos);
		}

		// When a move cycle of timeToStopMove has passed, timeToMove is pushed forward by
		// timeToRestoreMove to start the pause.
		if (timeToStopMove > 0 && Time.time >= (timeToMove + timeToStopMove)){
			timeToMove = Time.time + timeToRestoreMove;
			// A stuck projectile is released as sticky while movement is paused.
			if (stickSeekMode && Time.time < timeToMove)
				lvlEnemies.SetSticky(this, false);
		}

		if (Time.time >= timeToMove) {
			if (secondaryTarget != null && !rotated){
				rotated = true;
				if (startsFacingAt == StartFaceTarget.Player)
					secondaryTarget = GetPlayer();
				Vector3 secondaryTargetPos = secondaryTarget.GetComponent<Collider>() != null?
					secondaryTarget.GetComponent<Collider>().bounds.center : secondaryTarget.transform.position;
				if (blockY)
					secondaryTargetPos.y = transform.position.y;
				if (Vector3.Distance(secondaryTargetPos, transform.position) > minDistance2Face)
					transform.LookAt(secondaryTargetPos);
			}
			if (stickSeekMode) {
				// Stick mode needs a target with a Collider; a target without one makes this line
				// throw, and with no target the projectile is unregistered as sticky.
				if (target != null) {
					transform.position =  target.GetComponent<Collider>().bounds.center;
					lvlEnemies.SetSticky(this, true);
				}
				else
					lvlEnemies.SetSticky(this, false);
			}
			else {
				lvlEnemies.SetSticky(this, false);
				// local moves along the object's own axes, so the speed follows its facing;
				// otherwise it moves along the world axes.
				if (local)
					transform.Translate(new Vector3(translationSpeedX, translationSpeedY, translationSpeedZ) * Time.deltaTime);
				else
					transform.Translate(new Vector3(translationSpeedX, translationSpeedY, translationSpeedZ) * Time.deltaTime, Space.World);
			}
		}
	}

	public void BlockMovementAndRotation () {
		timeToMove = timeToSeek = Mathf.Infinity;
		// Fetched here because this may be called before Start has run.
		if (lvlEnemies == null)
			lvlEnemies = LevelEnemies.GetLevelEnemies();
		if (lvlEnemies != null)
			lvlEnemies.SetSticky(this, false);
	}
}
