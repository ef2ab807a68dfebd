/*
 * Moves a pushable block in steps along its allowed local axes when the player pushes it away or
 * pulls it back. Push and UnPush pick the allowed world direction closest to the player-to-block
 * direction. They then start a coroutine that slides the block one step over pushDuration,
 * dragging the player along when the player is registered as moving this object. Further Push or
 * UnPush calls during a slide chain another step. A step is refused by a scenario raycast, a
 * PushMap path check or a disallowed direction. A looping sound plays while moving and fades out
 * afterwards. Ending a step near initPosWithSwitch raises a persistent switch, and that switch's
 * state also picks the start position.
 */
using UnityEngine;
using System.Collections;
using System;

public class PushObject : MonoBehaviour {

	public PushMap movementMap;
	public AudioClip movementSound;
	public float pushDuration = 1.5f;
	/// <summary>
	/// Step length used only when movementMap is unset; otherwise the map's distanceMove applies.
	/// </summary>
	public float distanceMoveWithoutMap = 2.0f;
	public bool blockedByScenario = true;
	public LayerMask raycastLayer;
	public bool canPushForward = true;
	public bool canPushRight = true;
	public bool canPushLeft = true;
	public bool canPushBack = true;
	/// <summary>
	/// Local axes that getDirections turns into world space; each axis and its negative, when
	/// enabled, gives one of up to four push directions.
	/// </summary>
	public Vector3 forward = Vector3.forward;
	public Vector3 right = Vector3.right;
    public GameObject[] sendMessageOnPush;

    /// <summary>
    /// Start picks one of these positions from the switch state; initPosWithSwitch is also the spot
    /// that triggers ActivateSwitch when a step ends near it.
    /// </summary>
    public Vector3 initPosWithoutSwitch;
    public Vector3 initPosWithSwitch;

	public E_PSwitchs pushSwitch = E_PSwitchs.PS_NULL;
	public int		pushSwitchValue = 1;
	public bool     activateSwitchByProximity = true;
	 
	/// <summary>
	/// Set by Push or UnPush and cleared when the move coroutine finishes, so only one move
	/// coroutine runs at a time.
	/// </summary>
	bool moving = false;
	bool fadingOutSound = false;

	public bool IsMoving {
		get {
			return moving;
		}	
	}

	/// <summary>
	/// World-scaled bounds size computed in Start; while it stays zero, the move coroutines skip
	/// their raycast and path checks.
	/// </summary>
	Vector3 size = Vector3.zero;
	/// <summary>
	/// Set by GetPlayerMovePosition and used as the ray length in getPushDirection and UnPushMe.
	/// </summary>
	float playerDistance = 0.0f;
	/// <summary>
	/// Raised by each Push or UnPush call and cleared inside the slide, so a step chains only if a
	/// call arrives during it.
	/// </summary>
	bool keepPushing = false;
	bool keepUnpushing = false;

	LevelEnemies lvlEnemies;
	PersistentData pData;

	void Start () {
		lvlEnemies  = LevelEnemies.GetLevelEnemies();
		pData = PersistentData.FindPersistenData();
		// start the sound
		this.GetComponent<AudioSource>().clip = movementSound;
		this.GetComponent<AudioSource>().loop = true;

		// initial setup to suit persistent Switch
		MeshFilter mf = this.GetComponent(typeof(MeshFilter)) as MeshFilter;
		Mesh mesh = mf != null ? mf.sharedMesh : null;
		if (mesh != null) {
            Vector3 lsize = mesh.bounds.size;
            // Mesh bounds are in local units, so they are scaled; a 1x1x1 mesh at scale (2,1,3)
            // gives size (2,1,3).
            size = new Vector3(lsize.x * transform.localScale.x, lsize.y * transform.localScale.y, lsize.z * transform.localScale.z);
		} else {
            Collider collider = GetComponent<Collider>();
            if (collider != null)
            {
                Vector3 lsize = collider.bounds.size;
                size = new Vector3(lsize.x * transform.localScale.x, lsize.y * transform.localScale.y, lsize.z * transform.localScale.z);
            }
            else
            {
                // With neither mesh nor collider, Start ends here, so the switch start position
                // and map rotation below are not applied.
                return;
            }
		}

        if (pushSwitch != E_PSwitchs.PS_NULL) {
            if (pData.Switchs.GreaterThan(pushSwitch, pushSwitchValue)) {
                transform.position = initPosWithSwitch;
            } else {
                transform.position = initPosWithoutSwitch;
            }
        }

        // If the start position lies off every map path, the block takes the rotation of the path
        // found by GetAllowedRotation.
        if (movementMap && ! movementMap.IsInPath (transform.position)) {
            // we have to rotate the object
            this.transform.rotation = movementMap.GetAllowedRotation(this.transform);
        }
        
	}

	// this is useful for switchs
	public Vector3 GetPlayerMovePosition() {
		// Uses the larger horizontal extent plus 0.5 as the standoff; size (2,1,3) gives 3.5,
		// which is stored for later raycasts.
		float pSize = size.x > size.z ? size.x : size.z;
		pSize += 0.5f;
		playerDistance = pSize;
		// The point on the far side of the block from the push direction, where the player stands
		// to push.
		Vector3 gObjWithPlayerDir = -(getPushDirection (getNormalizedDirection ()));
		return transform.position + gObjWithPlayerDir * pSize;
	}

	Vector3 getNormalizedDirection () {
		Vector3 gObjWithPlayerDir = transform.position;
        if(lvlEnemies == null)
        {
            lvlEnemies = LevelEnemies.GetLevelEnemies();
        }
		// Copying the player's height makes the difference horizontal; y is zeroed again before
		// normalizing.
		gObjWithPlayerDir.y = lvlEnemies.PlayerGObj.transform.position.y;
		gObjWithPlayerDir -= lvlEnemies.PlayerGObj.transform.position;
        gObjWithPlayerDir.y = 0.0f;	// we have to null the y component
        gObjWithPlayerDir.Normalize();
		return gObjWithPlayerDir;
	
	}

	public void UnPush() {
		keepUnpushing = true;
		if (!moving) {
			moving = true;
			Vector3 gObjWithPlayerDir = getNormalizedDirection ();
			// A pull moves toward the player, so the push direction is negated.
			gObjWithPlayerDir = -(getPushDirection (gObjWithPlayerDir));
			StartCoroutine(UnPushMe(gObjWithPlayerDir));
		}
	}

	public void Push() {
		keepPushing = true;
		if (!moving) {
			moving = true;
			Vector3 gObjWithPlayerDir = getNormalizedDirection();
			gObjWithPlayerDir = getPushDirection(gObjWithPlayerDir);
			StartCoroutine(PushMe(gObjWithPlayerDir));
		}
	}

	/// <summary>
	/// Snaps an input vector to the nearest allowed world direction and returns 0 if it matches the
	/// current push direction, 1 if it is its opposite, and -1 otherwise.
	/// </summary>
	public int getPressedDirection(Vector3 pressedDirection) {
		Vector3 nearestDir = new Vector3();
		float nearestDist = Mathf.Infinity;
		Vector3[] directions = getDirections();
		for (int cnt=0;cnt<directions.Length;cnt++){
			float distance = Vector3.Distance(pressedDirection, directions[cnt]);
			if (distance < nearestDist){
				nearestDist = distance;
				nearestDir = directions[cnt];
			}
		}
		Vector3 pushDirection = getPushDirection (getNormalizedDirection ());
		int result = -1;
		if (nearestDir == pushDirection){
			result = 0;	// push
		}else{
			if (nearestDir == pushDirection*-1){
				result = 1; // unpush
			}
		}
		return result;
	}

	Vector3 getPushDirection(Vector3 playerDirection) {
		Vector3 pushDir = new Vector3();
		float nearestDist = Mathf.Infinity;
		Vector3[] directions = getDirections();
		foreach (Vector3 pushDirection in directions) {
			float distance = Vector3.Distance(playerDirection, pushDirection);
			if (distance < nearestDist) {
				RaycastHit hit;
				// A direction is kept only if nothing lies within playerDistance behind the block,
				// where the player would stand; if every direction is blocked, the zero vector is
				// returned.
				if (! blockedByScenario || ! Physics.Raycast(transform.position, -pushDirection, out hit, playerDistance, raycastLayer)) {
					nearestDist = distance;
					pushDir = pushDirection;
				}
			}
		}
		return pushDir;
	}

	/// <summary>
	/// Counts the enabled axes to size the array, then fills it in left, right, forward, back
	/// order. In the nearest-direction searches, only a strictly smaller distance replaces the
	/// pick, so on a tie the earlier entry wins.
	/// </summary>
	Vector3[] getDirections() {
		int size=0;
		if (canPushBack) 
			size++;
		if (canPushRight)
			size++;
		if (canPushLeft)
			size++;
		if (canPushForward)
			size++;

		Vector3[] dirs = new Vector3[size];
		int cnt = 0;
		if (canPushLeft){
			dirs[cnt++] = this.transform.TransformDirection (-this.right);
		}
		if (canPushRight){
			dirs[cnt++] = this.transform.TransformDirection (this.right);
		}
		if (canPushForward){
			dirs[cnt++] = this.transform.TransformDirection (this.forward);
		}
		if (canPushBack){
			dirs[cnt++] = this.transform.TransformDirection (-this.forward);
		}
				
		return dirs;			
	}

	/// <summary>
	/// The zero vector from a fully blocked getPushDirection matches no entry here, so that step is
	/// refused.
	/// </summary>
	bool AvailableDirection(Vector3 dir) {
		Vector3[] dirs = this.getDirections ();
		for (int cnt=0;cnt<dirs.Length;cnt++) {
			if (dirs[cnt] == dir) {
				return true;
			}
		}
		return false;
	}

	IEnumerator PushMe(Vector3 direction) {
		
		do {
			float distMove = movementMap ? movementMap.distanceMove: distanceMoveWithoutMap;
			Vector3 origPos = transform.position;
			Vector3 destiny = origPos + distMove * direction;
			// Backdating the start by 0.01 s makes the first frame already move slightly.
			float startTime = Time.time - 0.01f;
			bool canMoveThere = AvailableDirection(direction);
			if (canMoveThere && size != Vector3.zero) {
				RaycastHit hit;
				// The ray reaches past the step by half the X extent, covering the block's leading
				// half.
				if (blockedByScenario && Physics.Raycast(transform.position, direction, out hit, distMove+size.x/2, raycastLayer)) {
					canMoveThere = false;
				}
				if (movementMap && ! movementMap.IsInPath (transform.position+direction*distMove)) {
					canMoveThere = false;
				}
			}
            if (canMoveThere) {
                AudioSource audio = GetComponent<AudioSource>();
                // Restarts the loop sound if it is stopped or fading; stopping FadeOutSound keeps
                // it from silencing this move.
                if (! audio.isPlaying || fadingOutSound)
                {
                    StopCoroutine("FadeOutSound");
                    audio.volume = GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes;
                    audio.Play();
                }

                // The lerp fraction is clamped to 1 so the last frame lands exactly on destiny and
                // ends the loop; with pushDuration 1.5, 0.75 s in gives the halfway point.
                while (transform.position != destiny)
                {
                    float lerp = (Time.time - startTime) / pushDuration;
                    if (lerp > 1.0f)
                    {
                        lerp = 1.0f;
                    }
                    Vector3 newDest = Vector3.Lerp(origPos, destiny, lerp);

                    if (lvlEnemies.playerInfo.IsMovingObject(this)) {
						// Moves the player by the same per-frame delta so it stays attached to the
						// block.
						lvlEnemies.PlayerGObj.transform.position += newDest-transform.position;
					}

                    transform.position = newDest;

                    if (transform.position != destiny)
                    {
		                // keepPushing is cleared before each frame, so the loop goes on only if
		                // Push is called again while moving.
		                keepPushing = false;
		                yield return 0;
                    }
                }

                // Raises the switch when this step ends within one step length of
                // initPosWithSwitch.
                if (activateSwitchByProximity && Vector3.Distance(destiny, initPosWithSwitch) < distMove) {
					ActivateSwitch();
				}
            }
            else
            {
                // A refused step still waits pushDuration and stops chaining, which throttles
                // retries.
                yield return new WaitForSeconds(pushDuration);
                keepPushing = false;
            }

			// Sent after every step, whether the block moved or not.
			SendFinishMessage();
		} while (keepPushing);

		moving = false;

		// One frame passes before fading, so a Push or UnPush arriving in that frame sets moving
		// again and keeps the sound.
		yield return 0;
		if (!moving) {
			StartCoroutine("FadeOutSound");
		}
	}

	IEnumerator UnPushMe(Vector3 direction) {
		
		do {
			float distMove = movementMap ? movementMap.distanceMove: distanceMoveWithoutMap;
			Vector3 origPos = transform.position;
			Vector3 destiny = origPos + distMove * direction;
			float startTime = Time.time - 0.01f;
			bool canMoveThere = AvailableDirection(direction);
			if (canMoveThere && size != Vector3.zero) {
				RaycastHit hit;
				// For a pull, the ray also covers playerDistance, the space the player occupies on
				// that side.
				if (blockedByScenario && Physics.Raycast(transform.position, direction, out hit, playerDistance + distMove, raycastLayer)) {
					canMoveThere = false;
				}
				if (movementMap && ! movementMap.IsInPath (transform.position+direction*distMove)) {
					canMoveThere = false;
				}
			}
			
			if (canMoveThere) {
                AudioSource audio = GetComponent<AudioSource>();
                if (! audio.isPlaying || fadingOutSound)
                {
                    StopCoroutine("FadeOutSound");
                    audio.volume = GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes;
                    audio.Play();
                }
                while (transform.position != destiny)
                {
					float lerp = (Time.time - startTime) / pushDuration;
					if (lerp > 1.0f) {
						lerp = 1.0f;
					}
					Vector3 newDest = Vector3.Lerp(origPos, destiny, lerp);

					if (lvlEnemies.playerInfo.IsMovingObject(this)) {
						lvlEnemies.PlayerGObj.transform.position += newDest-transform.position;
					}

					transform.position = newDest;
					if (transform.position != destiny) {
		                keepUnpushing = false;
		                yield return 0;
                    }
                }

				if (activateSwitchByProximity && Vector3.Distance(destiny, initPosWithSwitch) < distMove) {
					ActivateSwitch();
				}
            }
            else
            {
                yield return new WaitForSeconds(pushDuration);

                keepUnpushing = false;
            }

			SendFinishMessage();
		} while (keepUnpushing);

		moving = false;

		yield return 0;
		if (!moving) {
			StartCoroutine("FadeOutSound");
		}
	}

	void SendFinishMessage(){
		foreach (GameObject gobj in sendMessageOnPush) {
			// SendMessage requires a receiver by default, so each listed object needs a
			// PushFinishedMsg handler.
			gobj.SendMessage("PushFinishedMsg");
		}
	}

	void ActivateSwitch(){
		if (pushSwitch != E_PSwitchs.PS_NULL) {
			// Raises the switch up to pushSwitchValue, and only when it has not already passed
			// that value.
			if (! pData.Switchs.GreaterThan(pushSwitch, pushSwitchValue))
				pData.Switchs.IncreaseUpTo(pushSwitch, pushSwitchValue);
		}
	}

	IEnumerator FadeOutSound() {
		float startTime = Time.time;
		float fadeDuration = 0.5f;
		AudioSource audio = GetComponent<AudioSource>();
		do {
			// Fades from SfxVolume to zero over 0.5 s and ends early if moving resumes.
			audio.volume = Mathf.Lerp(GameConfig.Instance.SfxVolume, 0.0f, (Time.time - startTime) / fadeDuration);
			yield return 0;
		} while (Time.time<startTime+fadeDuration && !moving);
		// we have to be sure that we do not cutoff a sound while pushing
		if (!moving){
			// Stops the sound only if no move has started during the fade.
			audio.Stop();
		}
	}

	void OnDrawGizmos() {
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(transform.position, transform.position+transform.TransformDirection(forward));
		Gizmos.color = Color.red;
		Gizmos.DrawLine(transform.position, transform.position+transform.TransformDirection(right));
	}

    public bool ReachablePush()
    {
		if (lvlEnemies == null) {
			// Running Start sets up the references when this is called before Start has run.
			Start ();
		}
        Vector3 push = GetPlayerMovePosition();
        push.y = lvlEnemies.PlayerGObj.transform.position.y;
        Vector3 ergoPos = lvlEnemies.PlayerGObj.transform.position;
        // True when nothing in raycastLayer lies between a point one unit above the player and the
        // standing spot for a push, taken at the player's height.
        bool result = ! Physics.Raycast(ergoPos + Vector3.up, push - ergoPos, Vector3.Distance(ergoPos, push),
                              raycastLayer);
        return result;
    }




}
