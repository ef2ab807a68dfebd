/*
 * A third-person follow camera that trails the soldier and can lock onto a secondary target. Each
 * LateUpdate, unless paused, GetInput turns stick or mouse input into yaw x and pitch y.
 * CameraMovement then builds a pivot above the soldier, shortens the camera distance where
 * raycasts hit geometry, smooths height and distance, and places the target transform.
 * SetCameraMovement hands the resulting position and the look target to iTween, unless other
 * scripts hold control through the GetCameraControl/RestoreCameraControl counter. Priority-based
 * coroutines temporarily change normalDistance and normalHeight, and CameraMovement reads them
 * every frame.
 */
using UnityEngine;
using System.Collections;

public class MouseCamera : MonoBehaviour
{
	public RenderTexture xboxCamText;
	public GameObject backCameraXbox;
	/// <summary>
	/// target is the pivot the camera looks at, and its rotation carries yaw and pitch. Start
	/// creates it, with an AudioListener, when none is assigned.
	/// </summary>
	public Transform target, soldier, secondaryTarget;
	/// <summary>
	/// Compared against secondaryTarget each frame, so a change of lock target restarts the
	/// LookingNewTarget window.
	/// </summary>
	protected Transform lastSecondaryTarget;
	/// <summary>
	/// Time at which HighCameraPoint was last false. It is the start point for easing the minimum
	/// pitch.
	/// </summary>
	protected float highTriggered;
	/// <summary>
	/// forcedBackAngle is the yaw used when snapping behind the player, and 0 means use the
	/// soldier's own yaw.
	/// </summary>
	public float xzSpeed = 10f, ySpeed = 10f, forcedBackAngle, camDirSlerpSpeed = 7f;																																						// Estas variables son las velocidades de movimiento
	protected float forcedYBackAngle;
	/// <summary>
	/// Starts far in the past, so LookingNewTarget is false at level start.
	/// </summary>
	protected float lookingNewTargetAt = -100f;
	public float lookNewTargetDuration = 1f;
	protected float lastInputAt;
	protected bool autoRotatingCam;
	[HideInInspector] public Vector3 desiredPos;
	[HideInInspector] public bool forceBackPos;
	public Vector2 speed = new Vector2(135f, 135f);								// Estas variables contienen la velocidad para el eje 'x' e 'y'
	private float x = 0.0f;														// Eje 'x' donde se almacenaran los valores calculados con las entradas
	private float y = 0.0f;														// Eje 'y' donde se almacenaran los valores calculados con las entradas
	public Vector2 maxSpeed = new Vector2(100f, 100f);
	/// <summary>
	/// Yaw offset applied on top of the lock direction, clamped to yLockedMin..yLockedMax. It is
	/// reset to 0 when there is no secondary target.
	/// </summary>
	private float xRange;
	public int yMinLimit = -90;													// Limite minimo y maximo que le permitimos el eje 'x'
	public int yMaxLimit = 90;													// Asi como el eje 'y'
	/// <summary>
	/// While HighCameraPoint holds, the minimum pitch eases from yMinLimit up to this value over
	/// waterTime seconds.
	/// </summary>
	protected int yWaterLimit = 5;
	protected float waterTime = .5f;
	public int yLockedMin = -30;												// Limite minimo y maximo que le permitimos el eje 'x' cuando se asegura
	public int yLockedMax = 30;
	public int normalFOV = 60;													// El field of view normal de la camara
	public float lerpSpeed = 8f;												// La cantidad por la que queremos lerpear al inicio
	/// <summary>
	/// backOnceCamPos is a one-shot snap behind the player, used up in GetInput. updateStopped lets
	/// GetInput keep reading input while another script moves the camera.
	/// </summary>
	private bool backOnceCamPos, hardLock, updateStopped;
    /// <summary>
    /// Time until which the close-range free yaw of the lock stays active after the soldier moves
    /// away.
    /// </summary>
    private float secRecoveryTime;
	private LevelEnemies lvlEnem;
	private PersistentData pData;
	private CommandController cmdCtrl;
	private AudioListener audioListener;
	private PlayerAnimationController animCtrl;
	private PlayerBehaviour pBehaviour;
	protected bool invertedCamera = false;
	private float onJumpHeight;
	public GameObject prefabSeq;
	/// <summary>
	/// Durations in seconds passed to iTween, so smaller is faster. cameraPosSpeed and
	/// cameraRotSpeed hold the values in use this frame.
	/// </summary>
	protected float
        iTweenSpeed = 0.05f,
        iTweenLowSpeed = 0.05f, 
        iTweenChargeSpeed = 0.5f,
		iTweenRotSpeed = .05f,
		iTweenRotLowSpeed = 5f,
		cameraPosSpeed = .05f,
		cameraRotSpeed = .05f;
	public float maxDistance = 12f;
	private float secTargetChangeSpeed = 4f;
	protected bool restoringCam = false, restoringCamRot = false;
	/// <summary>
	/// Generation counter for LerpDistance. Each new run increments it, and any older run stops
	/// once the value no longer matches its own.
	/// </summary>
	private int currLerp;
	/// <summary>
	/// Priority of the distance change in progress, or -1 when none is active.
	/// </summary>
	protected int alteringCam = -1;

	/// <summary>
	/// Number of outstanding GetCameraControl calls. The camera moves itself only once this is back
	/// to zero.
	/// </summary>
	private int scriptsWithControl = 0;
	/// <summary>
	/// uppedCam marks an UpCamera change. lerpingToOrig latches the return to origHeight until
	/// RestoreDistance clears it.
	/// </summary>
	protected bool uppedCam;
	private bool lerpingToOrig;
	// The current poing vertical position
    private float lastY;

	#region Transforms and Vector3
	// Transform del target de la camara y del soldado
	private Transform camTransform;
	
	// Las rotaciones y posiciones actuales y deseadas para la camara
	private Quaternion rotation;
	private Vector3 position;
	#endregion
	
	#region Private Vars
	private float deltaTime;
	
	// True si la última vez ha habido input
	private bool usedInput;
	#endregion

	#region Mouse Cam
	public LayerMask hitLayer;
	private Vector3 cPos;
	public Vector3 normalDirection;
	public float positionLerp;																	// La distancia por la que queremos lerpear entre la posicion original y la nueva

	public float normalHeight;
	protected float origHeight;
	public float minHeight;
	public float maxHeight;
	public float normalDistance;
	protected float
		baseDistance,
		origDistance;
	/// <summary>
	/// Used as a Lerp factor, so it acts as 0..1. Values outside that range give the same result as
	/// the nearest end.
	/// </summary>
	private float sensibilityMult = 1f;
	public float minDistance;
	private float distancingDist = 6f, distancingDuration = 3f;
	
	/// <summary>
	/// The last* fields keep the previous frame's values so distance, direction and height can be
	/// smoothed.
	/// </summary>
	private float targetDistance, lastTargetDistance;
	private Vector3 camDir, lastCamDir;
	private float targetHeight, lastTargetHeight;

	public float minShakeSpeed;
	public float maxShakeSpeed;
	public float minShake;
	public float maxShake= 2f;
	private float shakeSpeed = 2f;
	public int minShakeTimes;
	public int maxShakeTimes;
	private int shakeTimes = 8;
	public float maxShakeDistance;
	private bool shake = false;
	/// <summary>
	/// Shake state: cShake oscillates between plus and minus values, cShakePos is the turn-around
	/// threshold, and cShakeTimes counts reversals.
	/// </summary>
	private float camShake = 0.0f;
	private float cShakePos = 0f;
	private float cShake, cShakeSpeed = 0f;
	private int cShakeTimes = 0;

	public Transform minimap;
	public Transform minimapCamera;

	public float invertTime = 10f;
	#endregion

	public Transform[] hitSpheres;
	public bool otherMovingCamera;

	/// <summary>
	/// Start/end pairs of the five obstruction rays, at indices 2i and 2i+1.
	/// </summary>
	private Vector3[] rayCoords = new Vector3[10];

	private bool isMouse;

	private bool forcePosNRot = false;

	 /// <summary>
	 /// Small offsets around the centre ray, so thin gaps don't let the camera pass through
	 /// geometry.
	 /// </summary>
	 private Vector3[] additionalRays = new Vector3[] {
		Vector3.zero,
		Vector3.up * .2f,
		-Vector3.up * .2f,
		Vector3.right * .2f,
		-Vector3.right * .2f
	};

	/// <summary>
	/// Cached instance, set in Awake or lazily by GetMouseCamera.
	/// </summary>
	private static MouseCamera cam;

	private Camera camera;
	private Hashtable tweenHashtablePos, tweenHashtableRot;
	#region Setting and getting
	/// <summary>
	/// Returns the cache if it is set. Otherwise it looks on Camera.main, or searches the scene
	/// when there is no main camera. If the lookup finds nothing, cam stays null and the next call
	/// searches again.
	/// </summary>
	public static MouseCamera GetMouseCamera() {
		if (cam != null)
			return cam;

		if (Camera.main != null)
			cam = Camera.main.GetComponent<MouseCamera>();
		else
			cam = FindObjectOfType<MouseCamera>();
		return cam;
	}
	/// <summary>
	/// The two hashtables are created once and reused by every MoveUpdate/LookUpdate call, which
	/// only changes their entries.
	/// </summary>
	private void Awake() {
		cam = this;
		camera = GetComponent<Camera>();
		audioListener = gameObject.GetComponent<AudioListener>();
		lvlEnem = LevelEnemies.GetLevelEnemies();
		pData = PersistentData.FindPersistenData();

		tweenHashtablePos = iTween.Hash("position", Vector3.zero, "time", 0f);
		tweenHashtableRot = iTween.Hash("looktarget", null, "time", 0f);
	}

	/// <summary>
	/// All four speed setters do nothing during the LookingNewTarget window, so a target switch
	/// keeps its own easing.
	/// </summary>
	public void DefaultFollowSpeed() {
		if (!LookingNewTarget())
			cameraPosSpeed = iTweenSpeed;
	}

	public void SlowFollowSpeed() {
		if (!LookingNewTarget()) {
			// Also opens a LookingNewTarget window, which makes SetCameraMovement ease the
			// rotation time from slow back to normal.
			lookingNewTargetAt = Time.time;
			cameraPosSpeed = lvlEnem.playerInfo.IsCharging() || lvlEnem.playerInfo.IsLaunching() ? iTweenChargeSpeed : iTweenLowSpeed;
		}
	}

	public void DefaultRotSpeed() {
		if (!LookingNewTarget())
			cameraRotSpeed = iTweenRotSpeed;
	}

	public void SlowRotSpeed() {
		if (!LookingNewTarget())
			cameraRotSpeed = iTweenRotLowSpeed;
	}

	// Use this for initialization
	void Start() {
		backOnceCamPos = true;
		DefaultFollowSpeed();
		cShakeTimes = 0;
		cShake = 0;
		cShakeSpeed = shakeSpeed;

		// The pivot carries its own AudioListener.
		if (target == null) {
			target = new GameObject("CameraTarget").transform;
			target.gameObject.AddComponent<AudioListener>();
		}
		if (soldier == null)
			soldier = lvlEnem.PlayerGObj.transform;

		lastY = soldier.transform.position.y;

		cmdCtrl = soldier.GetComponent<CommandController>();

		animCtrl = soldier.GetComponent<PlayerAnimationController>();

		pBehaviour = soldier.GetComponent<PlayerBehaviour>();

		// Detached so the pivot does not inherit the soldier's or camera's movement, since
		// CameraMovement positions it itself.
		target.parent = null;
		SetSensibility(PersistentData.FindPersistenData().GetSensibility());

		camTransform = transform;
		// Yaw and pitch are seeded from the camera's scene rotation so the first frame doesn't
		// jump.
		Vector3 angles = camTransform.eulerAngles;
		x = angles.y;
		y = angles.x;

		origDistance = baseDistance = normalDistance;
		origHeight = normalHeight;

		lastTargetDistance = targetDistance = normalDistance;
		lastTargetHeight = origHeight;

		cPos = soldier.position + new Vector3(0, normalHeight, 0);
	}

	public void SetCharacter(Transform character) {
		soldier = character;
		cmdCtrl = soldier.GetComponent<CommandController>();
		animCtrl = soldier.GetComponent<PlayerAnimationController>();
		pBehaviour = soldier.GetComponent<PlayerBehaviour>();
	}

    /// <summary>
    /// Maps sensibilityMult 0..1 onto 1..4. For example, 0.5 gives 2.5, and this scales the
    /// per-second rotation caps.
    /// </summary>
    private float sensibility
    {
        get{
            return Mathf.Lerp(1, 4, sensibilityMult);
        }
    }

    public void SetSensibility(float newValue)
    {
        sensibilityMult = newValue;
    }

	public void InverseCamera(bool b) {
		invertedCamera = b;
	}

	/// <summary>
	/// Has to be run with StartCoroutine. It inverts the camera for invertTime seconds and then
	/// turns inversion off again.
	/// </summary>
	public IEnumerator InvertCoro() {
		InverseCamera(true);
		yield return new WaitForSeconds(invertTime);
		InverseCamera(false);
	}

	void ReverseCamera() {
		invertedCamera = !invertedCamera;
	}
	#endregion

	// Update is called once per frame
	void LateUpdate() {
		// While paused, neither input nor camera position is updated.
		if (lvlEnem.IsPaused)
			return;
		deltaTime = Time.deltaTime;
		// Guarda el estado del último input
		usedInput = GetInput();

		SetCameraMovement();
	}

	#region Seq
	public void StartSequence(GameObject seqGob) {
		StartCoroutine(SequenceCoro(seqGob));
	}

	/// <summary>
	/// Makes the soldier invulnerable and takes camera control. It plays the sequence's "inception"
	/// clip 10000 times faster while setting the level time scale to 1/10000, then waits clip
	/// length / 10000 seconds. Afterwards it restores time scale, control and the camera, and
	/// destroys the sequence object.
	/// </summary>
	IEnumerator SequenceCoro(GameObject seqGob) {
		animCtrl.IsInvulnerable = true;
		GetCameraControl();
		GameObject gob = (GameObject)Instantiate(seqGob, soldier.transform.position, soldier.transform.rotation);
		GameObject inception = gob.transform.Find("inception").gameObject;

		float speedModifier = 10000;
		inception.GetComponent<Animation>()[inception.GetComponent<Animation>().clip.name].speed = speedModifier;
		inception.GetComponent<Animation>().Play(inception.GetComponent<Animation>().clip.name);

		pBehaviour.CanControl = false;

		lvlEnem.SetTimeScale(1f / speedModifier);
		yield return new WaitForSeconds(inception.GetComponent<Animation>().clip.length / speedModifier);

		lvlEnem.SetTimeScale(1f);
		pBehaviour.CanControl = true;
		animCtrl.IsInvulnerable = false;
		Destroy(gob);
		RestoreCameraControl();
	}
	#endregion

	#region Get/Restore Control

	public void GetCameraControl() {
		GetCameraControl(true);
	}

	public void GetCameraControl(bool changeAudioSource) {
		// Calls nest, so each one needs a matching RestoreCameraControl.
		scriptsWithControl++;

		otherMovingCamera = true;
	}

	public void RestoreCameraControl() {
		if (scriptsWithControl > 0) {
			scriptsWithControl--;
		}

		// In a menu level otherMovingCamera stays true even when the count reaches zero.
		if (scriptsWithControl <= 0 && !lvlEnem.isMenu) {
			otherMovingCamera = false;
		}
	}

	public void ForceRestoreCamControl() {
		// Setting the count to 1 first makes the restore below bring it to zero, whatever its
		// previous value was.
		scriptsWithControl = 1;
		RestoreCameraControl();
	}
	#endregion

	private bool LookingNewTarget() {
		// True from lookingNewTargetAt up to and including lookNewTargetDuration seconds later.
		return lookingNewTargetAt + lookNewTargetDuration >= Time.time;
	}

	private void SetCameraMovement() {
        // The desired position is computed even while another script moves the camera, so the
        // smoothing state keeps advancing.
        desiredPos = CameraMovement();

        if (!otherMovingCamera) {
            tweenHashtablePos["position"] = desiredPos;
            tweenHashtableRot["looktarget"] = target;

            if (!forcePosNRot) {
                if (LookingNewTarget()) {
                    // Eases the rotation time from slow to fast across the window. For example,
                    // halfway through a 1 s window it is Lerp(5, 0.05, 0.5) = 2.525 s.
                    float lerp = (Time.time - lookingNewTargetAt) / lookNewTargetDuration;
                    cameraRotSpeed = Mathf.Lerp(iTweenRotLowSpeed, iTweenSpeed, lerp);
                } else if (cameraRotSpeed != iTweenRotLowSpeed) {
                    cameraRotSpeed = iTweenRotSpeed;
                    cameraPosSpeed = iTweenSpeed;
                }

                tweenHashtablePos["time"] = cameraPosSpeed;
                iTween.MoveUpdate(transform, tweenHashtablePos);
                tweenHashtableRot["time"] = invertedCamera ? .05f : cameraRotSpeed;
                iTween.LookUpdate(transform, tweenHashtableRot);
            } else {
				forcePosNRot = false;
                tweenHashtablePos["time"] = 0f;
                iTween.MoveUpdate(transform, tweenHashtablePos);
                tweenHashtableRot["time"] = 0f;
                iTween.LookUpdate(transform, tweenHashtableRot);
            }

            if (invertedCamera) {
                // The 180° roll is applied after LookUpdate has set the rotation for this frame.
                camTransform.rotation *= Quaternion.Euler(0, 0, 180f);
            }
		}
	}

	public bool InvertedCamera {
		get {
			return invertedCamera;
		}
	}

    public float OrigDistance
    {
        get
        {
            return origDistance;
        }
    }

	private Vector3 CameraMovement() {
		// The field of view eases back to normalFOV every frame, so any outside change fades out.
		camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, normalFOV, deltaTime * lerpSpeed);

		if (secondaryTarget != null) {
			if (secondaryTarget != lastSecondaryTarget) {
				lookingNewTargetAt = Time.time;
				lastSecondaryTarget = secondaryTarget;
			}

			Vector3 xOffset = Vector3.zero;


			xOffset.y = 0f;
			// camDir comes from target's rotation before it is updated below, so it follows last
			// frame's yaw and pitch.
			camDir = normalDirection.x * target.forward + normalDirection.z * target.right + xOffset;

			// While another script moves the camera during a lock, x and y are read back from the
			// real rotation so the camera doesn't jump when control returns.
			if (otherMovingCamera)
				SetCamRot(camTransform.rotation);
		} else {
			lastSecondaryTarget = null;
			camDir = normalDirection.x * target.forward + normalDirection.z * target.right;
			xRange = 0;
		}

		// Height given by the animation controller, taken off the pivot height.
		onJumpHeight = animCtrl.GetCameraHeight();

		if (uppedCam) {
			// After an UpCamera change, the first frame where the soldier's Y is unchanged
			// switches the height back to origHeight. lerpingToOrig keeps it there afterwards.
			if (lastY == soldier.transform.position.y || lerpingToOrig) {
				lerpingToOrig = true;
				normalHeight = origHeight;
			}
		}

		lastY = soldier.transform.position.y;

        targetHeight = normalHeight;
		targetDistance = normalDistance;

		// Direction is smoothed when locked, when using a stick, or when smoothCamMov is on. With
		// a mouse and no lock, it follows the input at once.
		camDir = secondaryTarget != null || !isMouse || GameConfig.Instance.smoothCamMov ? Vector3.Lerp(lastCamDir, camDir.normalized, deltaTime * camDirSlerpSpeed) : camDir.normalized;
		lastCamDir = camDir;

		camShake = HandleCameraShake();

        // First pivot, using the unadjusted height, as the start of the obstruction rays.
        cPos = soldier.position + new Vector3(0, targetHeight - onJumpHeight, 0) + GetCamShake();
		RaycastHit hit = new RaycastHit();

		// The 0.3 margin is removed again below, so the camera stays that far off the hit surface.
		float distance = targetDistance + .3f;
		float startDistance = distance;
		int countHit = 0;
		Vector3 soldierPos = cPos;

		// The offsets are rewritten each frame before use.
		additionalRays [0] = Vector3.zero;
		additionalRays [1] = Vector3.up * .2f;
		additionalRays [2] = -Vector3.up * .2f;
		additionalRays [3] = Vector3.right * .2f;
		additionalRays [4] = -Vector3.right * .2f;

		// Five rays go from the pivot toward the camera spot and its offsets. distance ends as the
		// nearest hit distance, or stays at startDistance when nothing is hit.
		for (int i = 0; i < additionalRays.Length; i++) {
			rayCoords [i * 2] = soldierPos;
			rayCoords [i * 2 + 1] = cPos + additionalRays [i] + camDir * startDistance;

			if (Physics.Raycast(soldierPos, soldierPos + additionalRays [i] + camDir * startDistance - soldierPos, out hit, startDistance, hitLayer.value)) {
				rayCoords [i * 2 + 1] = hit.point;
				if (countHit == 0) {
					distance = hit.distance;
				} else {
					distance = Mathf.Min(distance, hit.distance);
				}
				countHit++;
			}
		}

		float hitHeightMult = distance;

		hitHeightMult -= minDistance;
		// Normalises the free distance. For example, with targetDistance 6, minDistance 2 and a
		// hit at 4, the result is (4-2)/(6-2) = 0.5, so the height lands halfway between minHeight
		// and normalHeight.
		hitHeightMult /= targetDistance - minDistance;

		targetHeight = Mathf.Lerp(minHeight, targetHeight, Mathf.Clamp(hitHeightMult, 0, 1));
		// The height then moves toward that value at a rate of deltaTime*2 per frame.
		targetHeight = Mathf.Lerp(lastTargetHeight, targetHeight, deltaTime * 2);
		lastTargetHeight = targetHeight;

        // The pivot is rebuilt with the adjusted height. The code below uses this pivot.
        cPos = soldier.position + new Vector3(0, targetHeight - onJumpHeight, 0) + GetCamShake();

		// Offset for hit detection, so the camera is a bit far from the wall
		targetDistance = distance - .3f;

		if (targetDistance < minDistance)
			targetDistance = minDistance;

		// The minimap follows the pivot, and its camera looks straight down, turned to the current
		// yaw.
		if (minimap != null) {
			minimap.position = cPos;
			minimapCamera.rotation = Quaternion.Euler(90, x, 0);
		}
		
		target.position = cPos;
		target.rotation = Quaternion.Euler(y, x, 0);
		
		// Size of the distance change relative to the full ray length.
		float lerpRate = Mathf.Abs(lastTargetDistance - targetDistance) / startDistance;

		// Zooming out is slow. Zooming in is fast. For example, going from 6 to 4 with
		// startDistance 6.3 at dt 0.016 gives t ≈ 0.317*0.016*528 ≈ 2.7, which Lerp clamps to 1,
		// so it snaps to 4. Going from 4 to 6 gives t ≈ 0.025, so the distance only reaches about
		// 4.05.
		targetDistance = Mathf.Lerp(lastTargetDistance, targetDistance, lastTargetDistance < targetDistance ? lerpRate * deltaTime * 5 : Mathf.Max(lerpRate, .2f) * deltaTime * 528);
		lastTargetDistance = targetDistance;

		return cPos + camDir * targetDistance;
	}

	public Vector3 GetCamShake() {
		// The same offset is applied along all three of the soldier's local axes.
		return soldier.TransformDirection(camShake, camShake, camShake);
	}

	private float HandleCameraShake() {
		// Returns 0 when not shaking. Otherwise cShake moves at cShakeSpeed, and past ±cShakePos
		// it reverses and is set to ±maxShake, until shakeTimes reversals have happened.
		float tempCamShake = 0;
		if (shake) {
			cShake += cShakeSpeed * deltaTime;

			if (Mathf.Abs(cShake) > cShakePos) {
				cShakeSpeed *= -1;
				cShakeTimes++;
				if (cShakeTimes >= shakeTimes)
					shake = false;
				if (cShake > 0)
					cShake = maxShake;
				else
					cShake = -maxShake;
			}
			tempCamShake += cShake;
		}
		return tempCamShake;
	}

	/// <summary>
	/// A closer source shakes harder. For example, with maxShakeDistance 10 and distance 2, the
	/// factor is 1 - 0.2 = 0.8, so speed, count and amplitude sit 80% of the way from min to max.
	/// </summary>
	private void StartShake(float distance) {
		float cShakeDistancePerc = distance / maxShakeDistance;
		if (cShakeDistancePerc > 1)
			cShakeDistancePerc = 1;
		cShakeDistancePerc = Mathf.Clamp(cShakeDistancePerc, 0, 1);
		cShakeDistancePerc = 1 - cShakeDistancePerc;
		cShakeSpeed = Mathf.Lerp(minShakeSpeed, maxShakeSpeed, cShakeDistancePerc);
		shakeTimes = (int)Mathf.Lerp(minShakeTimes, maxShakeTimes, cShakeDistancePerc);
		cShakeTimes = 0;

		cShakePos = Mathf.Lerp(minShake, maxShake, cShakeDistancePerc);
		shake = true;
	}

	#region Set/Distance handling
	/// <summary>
	/// Stops any DistancingIn run and sets both the working distance and the base distance.
	/// </summary>
	public void SetCameraDistance(float newDist) {
		if (gameObject.activeInHierarchy) {
			StopCoroutine("DistancingIn");
		}
		SetCamDist(newDist);
	}

	public float GetBaseDistance() {
		return baseDistance;
	}

	void SetCamDist(float newDist) {
		normalDistance = baseDistance = newDist;
	}

	/// <summary>
	/// Coroutine is started by name so StopCoroutine("DistancingIn") can stop it. Each call
	/// restarts it from the current baseDistance.
	/// </summary>
	public void DistanceCamIn(float newDist, float inTime) {
		StopCoroutine("DistancingIn");
		distancingDist = newDist;
		distancingDuration = inTime;
		StartCoroutine("DistancingIn");
	}

	/// <summary>
	/// Moves baseDistance and normalDistance from their starting value toward distancingDist over
	/// distancingDuration seconds, one step per frame.
	/// </summary>
	IEnumerator DistancingIn() {
		float startAt = Time.time;
		float baseDist = baseDistance;
		while (Time.time < startAt + distancingDuration) {
			SetCamDist(Mathf.Lerp(baseDist, distancingDist, (Time.time - startAt) / distancingDuration));
			yield return 0;
		}
	}
	#endregion

	/// <summary>
	/// Updates x and y and returns whether any look input came in this frame. Returns false when
	/// the snap branch runs.
	/// </summary>
	bool GetInput() {
		// With no alteration active, the lock's zoom-out from last frame is undone here. The lock
		// branch below works it out again.
		if (alteringCam == -1 && !restoringCam) {
			normalDistance = Mathf.Min(baseDistance, normalDistance);
		}

		// Without player control, input is ignored unless hardLock is set or a snap is pending.
		if (!lvlEnem.playerHasControl && !hardLock && !backOnceCamPos)
			return false;

		// The stick is read first and the mouse only when the stick reads 0. isMouse records which
		// source gave the input.
		float mouseX = InputManager.GetRStickXAxis();
		if (mouseX == 0) {
			// Input provisional hasta que los joysticks de ps4 pasen a ser axis y no button
			mouseX = Input.GetAxis("Mouse X");
			if (mouseX != 0)
				isMouse = true;
		} else {
			isMouse = false;
		}

		float mouseY = InputManager.GetRStickYAxis() * .7f;
		if (mouseY == 0) {
			// Input provisional hasta que los joysticks de ps4 pasen a ser axis y no button
			mouseY = Input.GetAxis("Mouse Y");
			if (mouseY != 0)
				isMouse = true;
		} else {
			isMouse = false;
		}

		float minYBackAngle = yMinLimit;

		if (lvlEnem.HighCameraPoint) {
			// For example, with yMinLimit -90, yWaterLimit 5 and waterTime 0.5, the minimum pitch
			// is -42.5 after 0.25 s.
			minYBackAngle = Mathf.Lerp(yMinLimit, yWaterLimit, (Time.time - highTriggered) / waterTime);
		} else {
			highTriggered = Time.time;
		}

		// For example, sensibilityMult 0.5 gives a multiplier of 1.675, which turns 135 into about
		// 226 per second before the caps.
		Vector2 scaledSpeed = speed * Mathf.Lerp(.25f, 3.1f, sensibilityMult);
		if (secondaryTarget != null && (!otherMovingCamera || updateStopped)) {
			// When the target is below the view or near the top, the camera pulls back. A viewport
			// y of -0.5 or 0.95 each give a distance halfway between baseDistance and maxDistance.
			Vector3 posScreen = camera.WorldToViewportPoint(secondaryTarget.position);

			if (alteringCam == -1 && !restoringCam) {
				if (posScreen.y < 0) {
					normalDistance = Mathf.Lerp(baseDistance, maxDistance, Mathf.Abs(posScreen.y) / 1f);
				} else if (posScreen.y > .7f) {
					normalDistance = Mathf.Lerp(baseDistance, maxDistance, Mathf.Abs(posScreen.y - .7f) / .5f);
				}
			}

			float distToTarget = DistanceWithoutY(soldier, secondaryTarget);

			// Within 1 unit horizontally, and for 0.5 s after, the lock stops aiming at the
			// target. xRange becomes a free yaw offset, and x - xRange + newXRange swaps the old offset
			// for the new one.
			if (distToTarget < 1 || secRecoveryTime >= Time.time) {
				// Input is capped at ±maxSpeed*sensibility degrees per second before being added
				// to the offset.
				float newXRange = xRange + Mathf.Clamp(mouseX * scaledSpeed.x, -maxSpeed.x * sensibility, maxSpeed.x * sensibility) * deltaTime;
				newXRange = ClampAngle(newXRange, yLockedMin, yLockedMax);
			
				x = x - xRange + newXRange;
				xRange = newXRange;

				if (distToTarget < 1) {
					// While the soldier stays close, the grace period keeps being pushed 0.5 s
					// ahead.
					secRecoveryTime = Time.time + .5f;
				}

				// Keeps the LookingNewTarget window open, so rotation stays on the slowed timing.
				lookingNewTargetAt = Time.time;
			} else {
				xRange += Mathf.Clamp(mouseX * scaledSpeed.x, -maxSpeed.x * sensibility, maxSpeed.x * sensibility) * deltaTime;
				xRange = ClampAngle(xRange, yLockedMin, yLockedMax);

				// Yaw toward a point shifted to the camera's left by Lerp(0, 1.3, dist/4). That
				// shift is 0.65 at 2 units and stays at 1.3 from 4 units away.
				x = Quaternion.LookRotation(secondaryTarget.position + transform.TransformDirection(-Vector3.right * Mathf.Lerp(0, 1.3f, DistanceWithoutY(soldier, secondaryTarget) / (4))) - soldier.position).eulerAngles.y;

				// Under hardLock the offset is ignored. The lock yaw becomes the back angle, with
				// a snap pending.
				if (!hardLock)
					x += xRange;
				else {
					backOnceCamPos = true;
					forcedBackAngle = x;
				}
			}

			if (hardLock) {
				// Euler angles come in as 0..360 and are mapped to -180..180, so 350 becomes -10.
				y = Quaternion.LookRotation(secondaryTarget.position - soldier.position).eulerAngles.x;
				forcedYBackAngle = y = y <= 180 ? y : y - 360;				
			} else {
				y -= Mathf.Clamp(mouseY * scaledSpeed.y, -maxSpeed.y * sensibility, maxSpeed.y * sensibility) * deltaTime * pData.InvertY;
				y = ClampAngle(y, yLockedMin, yLockedMax);
			}
		} else if ((!otherMovingCamera || updateStopped) && (cmdCtrl.IsKey("restorecamera") || forceBackPos || backOnceCamPos)) {
			backOnceCamPos = false;
			x = forcedBackAngle != 0f ? forcedBackAngle : soldier.eulerAngles.y;
			y = forcedYBackAngle;
			return false;
		} else if (!otherMovingCamera || updateStopped) {
			if (mouseX != 0 || mouseY != 0) {
				lastInputAt = Time.time;
				restoringCamRot = false;
			}

			// After 2 s without input while the player moves, auto-rotation eases the pitch toward
			// 0.
			if (GameConfig.Instance.autoRotateCam && Time.time > lastInputAt + 2 && lvlEnem.playerInfo.GetFloatState("Speed") != 0)
				restoringCamRot = true;

			// Yaw is left unclamped and can grow past 360.
			x += Mathf.Clamp(mouseX * scaledSpeed.x, -maxSpeed.x * sensibility, maxSpeed.x * sensibility) * deltaTime;
			y -= Mathf.Clamp(mouseY * scaledSpeed.y, -maxSpeed.y * sensibility, maxSpeed.y * sensibility) * deltaTime * pData.InvertY;
			y = ClampAngle(y, minYBackAngle, yMaxLimit);

			if (restoringCamRot)
				y = Mathf.Lerp(y, 0, deltaTime * .75f);
		}

		return mouseX != 0 || mouseY != 0;
	}

	void RotateSoldier() {
	}

	float DistanceWithoutY(Transform target1, Transform target2) {
		return Vector3.Distance(new Vector3(target1.position.x, 0f, target1.position.z), new Vector3(target2.position.x, 0f, target2.position.z));
	}

	/// <summary>
	/// Wraps the angle by at most one turn and then clamps it. For example, 370 becomes 10 and is
	/// then clamped to min..max.
	/// </summary>
	private static float ClampAngle(float angle, float min, float max) {
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp(angle, min, max);
	}

	/// <summary>
	/// Eases normalDistance and normalHeight to the new values and holds them for 4 s. If
	/// alteringCam still equals priority after the hold, it calls RestoreDistance. A newer
	/// LerpDistance aborts this one at any point.
	/// </summary>
	IEnumerator LerpDistance(int priority, float newDistance, float newHeight, float lerpDuration)
	{
        var lerpID = ++currLerp;

		float startLerpTime = Time.time;
		float initDist = normalDistance;
		float initHeight = normalHeight;

		while (Time.time < startLerpTime + lerpDuration && lerpID == currLerp) {
			float lerp = (Time.time - startLerpTime) / lerpDuration;
			normalDistance = Mathf.Lerp(initDist, newDistance, lerp);
			normalHeight = Mathf.Lerp(initHeight, newHeight, lerp);

			yield return 0;
		}

        if (lerpID == currLerp)
        {
            normalDistance = newDistance;
            normalHeight = newHeight;

            float timeToStop = Time.time + 4f;
            var alreadyRestored = false;

            while (Time.time < timeToStop && lerpID == currLerp)
            {
                yield return 0;

                if (alteringCam != priority)
                {
                    alreadyRestored = true;
                }
            }

            // The restore run sets alteringCam to -1 before starting, so it never triggers another
            // restore.
            if (alteringCam > -1 && !alreadyRestored && lerpID == currLerp)
                RestoreDistance(priority);
        }
	}

	private void AlterCoro(int priority, float newDistance, float newHeight, float lerpDuration) {
		// Only a strictly higher priority takes over. Equal or lower requests are dropped.
		if (alteringCam < priority) {
            alteringCam = priority;
            restoringCam = false;
            StartCoroutine(LerpDistance(priority, newDistance, newHeight, lerpDuration));
        }
	}

	IEnumerator RestoreCoro(int priority) {
		// Cleared first so any alteration with priority 0 or higher can interrupt the restore.
		alteringCam = -1;
		// This includes LerpDistance's 4 s hold, so restoringCam stays true until the hold ends.
		yield return StartCoroutine(LerpDistance(priority, baseDistance, origHeight, .4f));
		restoringCam = false;		
	}

	public void RestoreDistance(int withPriority) {
		uppedCam = false;
		lerpingToOrig = false;
		// Only restores when the caller's priority is at least the active one and no restore is
		// running.
		if (alteringCam <= withPriority && !restoringCam) {
			restoringCam = true;
			StartCoroutine(RestoreCoro(withPriority));
		}
	}

	public void FarCamera(int withPriority) {
		// For example, with baseDistance 6, the camera moves to 11 units away and 3 higher over
		// 0.4 s.
		AlterCoro(withPriority, baseDistance + 5f, origHeight + 3, .4f);
	}

	public void SummonCamera(int withPriority) {
		AlterCoro(withPriority, baseDistance + 5f, origHeight, .8f);
	}

	void UpCamera(int withPriority) {
		uppedCam = true;
		AlterCoro(withPriority, baseDistance + 1f, origHeight + 2, .4f);
	}

	public void TurnOnCam() {
		camTransform.GetComponent<Camera>().enabled = true;
	}

	public void TurnOffCam() {
		camTransform.GetComponent<Camera>().enabled = false;
	}

	public void BackCamOnce() {
		if (!otherMovingCamera)
			backOnceCamPos = true;
	}

	/// <summary>
	/// Turning the lock on forces a one-frame snap and sets updateStopped false. Turning it off
	/// sets updateStopped true.
	/// </summary>
	public void HardLock(bool b) {
		hardLock = b;
		if (b)
			forcePosNRot = true;
		KeepUpdating(!b);
	}

	/// <summary>
	/// Lines the camera up behind the soldier's facing at once. It uses the last targetHeight and
	/// targetDistance and zero-time tweens, and skips obstruction checks and smoothing.
	/// </summary>
	public void MoveInstant() {
		RemoveBackAngles();
		Vector3 angles = soldier.eulerAngles;
		x = angles.y;
		y = angles.x;

		cPos = soldier.position + new Vector3(0, targetHeight - onJumpHeight, 0) + GetCamShake();

		target.position = cPos;
		target.rotation = Quaternion.Euler(y, x, 0);

		// target's rotation was just updated, so unlike CameraMovement this direction uses the new
		// yaw and pitch.
		camDir = normalDirection.x * target.forward + normalDirection.z * target.right;
		
		desiredPos = cPos + camDir * targetDistance;

		tweenHashtablePos["position"] = desiredPos;
		tweenHashtablePos["time"] = 0f;
		tweenHashtableRot["looktarget"] = target;
		tweenHashtableRot["time"] = 0f;

		iTween.MoveUpdate(transform, tweenHashtablePos);
		iTween.LookUpdate(transform, tweenHashtableRot);
	}

	public void KeepUpdating(bool state) {
		// Sets updateStopped to the given value. While it is true, GetInput reads input even when
		// another script holds the camera.
		updateStopped = state;
	}

	public void RemoveBackAngles() {
		forcedBackAngle = 0;
		forcedYBackAngle = 0;
	}

	public void SetCamRot(Quaternion newRot) {
		camTransform.rotation = newRot;
		Vector3 angles = camTransform.eulerAngles;
		x = angles.y;
		// Pitch is mapped to -180..180 to match the ranges ClampAngle uses.
		y = angles.x <= 180 ? angles.x : angles.x - 360;
	}
}
