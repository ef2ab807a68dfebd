/*
 * Runs the player character's per-frame movement, facing, targeting, pushing, charging and jumping
 * on top of AnimationController. Update turns stick and keyboard input (via GetAxis and GetDir)
 * into a camera-relative direction. It then collects enemies in three sweeps ahead, walks to and
 * drives push objects, steers charges, turns the player, and feeds Speed, Direction and fly to the
 * animator before handling target switching and consumables. ApplyGravity integrates vertical
 * speed, probes the ground for platforms, slides and fracture triggers, adds air steering and
 * slide push, clamps against boss colliders, and moves the CharacterController. FaceTarget and
 * LookAt only store forceRotation and alternativeRotation, which the next Update applies and then
 * clears, and slide push state lives only for one ApplyGravity call.
 */
using UnityEngine;
using System;

public class PlayerAnimationController : AnimationController
{
	/// <summary>
	/// Damp time passed to animator.SetFloat("Direction") in Update, so the Direction parameter
	/// eases toward the new stick value instead of jumping.
	/// </summary>
	public float DirectionDampTime = 0.25f;
    protected Camera cam;
	public float jumpMovementSpeed = 10f;
	public float jumpVerticalSpeed = 10f;
	/// <summary>
	/// Heights above startJumpHeight at which ApplyGravity ends the rise: with firstJump false, at
	/// maxJumpWithoutInput once jump is released and at maxJumpWithInput even if held; with
	/// firstJump true, at doubleJump.
	/// </summary>
	public float maxJumpWithoutInput = 8f;
	public float maxJumpWithInput = 11f;
	public float doubleJump = 4f;
	/// <summary>
	/// Per-second decay applied in ApplyGravity to the remembered air input (lastGravityH/V) once
	/// the stick is released mid-air.
	/// </summary>
	public float jumpSlowdown = 1f;
	public float slideSpeed = 0.2f;
	public AudioClip dodgeSound;
	public GameObject recuperationEffect;
	/// <summary>
	/// Last air input after decay, carried across frames so letting go of the stick in the air
	/// slows the player rather than stopping them; both are zeroed on landing.
	/// </summary>
	protected float lastGravityV = 0;
	protected float lastGravityH = 0;
	/// <summary>
	/// Push workflow state: StartPush stores the object and the spot to walk to, Update walks the
	/// player there, snaps within 0.3 units and sets inPositionToMove. A movingPos of Vector3.zero
	/// means no walk is pending.
	/// </summary>
	private PushObject movingObject = null;
	private Vector3 movingPos = Vector3.zero;
	private bool inPositionToMove = false;
	public float speedUpTime = 4.0f;
	public float acceleration = 2;
	/// <summary>
	/// Compared with the new speed each frame to decide whether the animator Speed should be eased
	/// or set directly.
	/// </summary>
	protected float lastSpeed = 0; //Velocidad de PlayerAnimationController
	public float fallDistance = 1f;
	public float dashSpeed = 1f;
	/// <summary>
	/// Time before which fly cannot turn on; raised 1.5 s ahead when fly ends, 3 s ahead by
	/// ConsumeKiFly when ki runs out, and reset to 0 while dodging.
	/// </summary>
	protected float speedingAt = 0f;
	/// <summary>
	/// Set once speed drops and only cleared on a frame where speed equals the previous frame's, so
	/// a speed rise right after a drop skips the easing.
	/// </summary>
	protected bool decreasingSpeed;
	/// <summary>
	/// One-frame facing request filled by FaceTarget and LookAt and consumed by the rotation block
	/// in Update, which resets both afterwards. An alternativeRotation equal to Quaternion.identity
	/// is read as no stored rotation.
	/// </summary>
	protected bool forceRotation;
	protected Quaternion alternativeRotation = Quaternion.identity;
	/// <summary>
	/// Tag of the ground collider last stood on, so step sounds are only looked up again when the
	/// tag changes.
	/// </summary>
	protected string lastStepTag = "Untagged";
	/// <summary>
	/// startJumpHeight saved on the first jump so GetCameraHeight measures from the original ground
	/// during a double jump.
	/// </summary>
	protected float firstJumpHeight;
	/// <summary>
	/// One-shot cost multiplier: DecreaseNextCost sets it to 0.5, and ConsumeCosts applies it once
	/// and puts it back to 1.
	/// </summary>
	protected float costsMult = 1.0f;
    protected PlayerAttributes playerAttr;
    protected PlayerBehaviour pBehaviour;
    protected IA movingToEnemy = null;
    public LayerMask bossCollLayer;
	public LayerMask groundLayer;
	[HideInInspector]
	public bool block;
    protected GameObject FixedCameraPos;
	/// <summary>
	/// Scales the air camera offset in GetCameraHeight; SetLauncherHeight sets 2 and
	/// RestoreJumpCamHeight sets 1.
	/// </summary>
	private float camHeightMult = 1.0f;
    /// <summary>
    /// When set, replaces the main camera as the frame that stick input is expressed in, both in
    /// TransformCamDirection and in air steering; SetInputCamPos destroys the previous object
    /// before replacing it.
    /// </summary>
    public GameObject inputCameraPos = null;
    /// <summary>
    /// Skill button held to charge a beam, or -1 for none; values above 3 stand for the
    /// transformation key instead of an index into skillCmd.
    /// </summary>
    private int chargingButton = -1;
    /// <summary>
    /// 0 when not charging, 1 for a normal charge, 2 for the charge ChargelikeDive starts in
    /// deathstate; UpdateLayer keeps value 2 on the layer that ignores enemies even when grounded.
    /// </summary>
    protected int isCharging = 0;
    protected bool isLaunching = false;
    public bool updateLayer = true;
    /// <summary>
    /// Smoothed camera height returned by GetCameraHeight; each call eases from this value, so it
    /// must persist between frames.
    /// </summary>
    protected float lastAlteredHeight = 0f;
    protected StepSoundManager stepMgr;

    /// <summary>
    /// Left-stick value from the previous dizzy frame, compared against the current one to detect
    /// stick wiggling.
    /// </summary>
    protected Vector2 lastDizzyPad = Vector2.zero;
    protected Transform lastFacedTarget = null;
    /// <summary>
    /// Final displacement passed to Move last frame, already scaled by deltaTime; its x and z are
    /// fed back, decayed, as air momentum.
    /// </summary>
    protected Vector3 lastGravityPos = Vector3.zero;
    /// <summary>
    /// Set half a second ahead while sliding, blocking air steering until it passes.
    /// </summary>
    protected float inputBlockedUntil = 0f;

    /// <summary>
    /// Enemies found by Update's near, middle and far sweeps; rebuilt as new arrays every frame and
    /// read through EnemiesInCube1-3.
    /// </summary>
    protected EnemyAttributes[] cubeEnemies1 = new EnemyAttributes[0];
    protected EnemyAttributes[] cubeEnemies2 = new EnemyAttributes[0];
    protected EnemyAttributes[] cubeEnemies3 = new EnemyAttributes[0];

    /// <summary>
    /// Command names for the consumable slots, indexed by position in pData.assignedConsumable;
    /// only four slots are defined here.
    /// </summary>
    protected string[] useCmd = new string[] { "use1", "use2", "use3", "use4" };
    /// <summary>
    /// Whether each right-stick axis was past 0.3 last frame, so a target switch fires only when
    /// the stick is freshly flicked out of the centre.
    /// </summary>
    private bool lastRStickX;
    private bool lastRStickY;

    /// <summary>
    /// Result of CanTransform, combined with allowedSkill0 in TransformationAllowed.
    /// </summary>
    private bool transformationIsAllowed = false;
    private bool doubleJAvailable = false;
    private bool init = false;
    /// <summary>
    /// Beam power counted up by CheckBeam and reset by SetBeamState.
    /// </summary>
    private int chargedButtonPower = 0;

    /// <summary>
    /// Gates root motion in ApplyRootMotion; SetActive changes it.
    /// </summary>
    protected bool isActive = true;

    //Funciones de inicio, chequeos previos

    private void Awake()
    {
        // playerAttr is fetched before LoadSkills because LoadSkill reads playerAttr.isTheBearer
        // to pick which stored skills to load.
        base.Awake();
        cam = Camera.main;
        // Helper object used in ApplyGravity: it is placed at the camera's x/z but the player's
        // height and given the camera's rotation, so its TransformDirection turns air input into
        // camera-relative world directions.
        FixedCameraPos = new GameObject("FixedCameraPos");
        playerAttr = GetComponent<PlayerAttributes>();
        pBehaviour = GetComponent<PlayerBehaviour>();
        init = true;
        LoadSkills();
        doubleJAvailable = true;
        stepMgr = StepSoundManager.GetStepSoundManager();
        CanTransform();
    }

    /// <summary>
    /// Pushes doubleJAvailable to the animator whenever the component is enabled; on the first
    /// enable Awake has already set it to true.
    /// </summary>
    private void OnEnable()
    {
        CheckDoubleJump();
    }

    public void CheckDoubleJump()
    {
        SetConditionState("doubleJAvailable", doubleJAvailable);
    }

    /// <summary>
    /// Passing Vector3.zero cancels any pending walk, since Update only walks while movingPos is
    /// non-zero.
    /// </summary>
    public void SetMovingPos(Vector3 movPos)
    {
        inPositionToMove = false;
        movingPos = movPos;
    }

    /// <summary>
    /// True while a walk to a push spot is still in progress.
    /// </summary>
    public bool PlayerWalkingToPos()
    {
        return !inPositionToMove && movingPos != Vector3.zero;
    }

    /// <summary>
    /// Calling again with the object already being pushed does nothing, so repeated triggers do not
    /// restart the walk.
    /// </summary>
    public void StartPush(PushObject pushObj)
    {
        if (pushObj != movingObject)
        {
            movingObject = pushObj;
            SetMovingPos(movingObject.GetPlayerMovePosition());
        }
    }

    /// <summary>
    /// Only acts when pushObj is the current object, so a stale stop from another object leaves the
    /// push alone; the animator is only written while the object is active.
    /// </summary>
    public void StopPush(PushObject pushObj)
    {
        if (IsMovingObject(pushObj))
        {
            inPositionToMove = false;
            movingObject = null;
            if (gameObject.activeSelf) { animator.SetBool("pushing", false); }
        }
    }

    public bool IsMovingObject(PushObject pushObj)
    {
        return movingObject == pushObj;
    }

    /// <summary>
    /// Scales stick input so the larger axis becomes ±1 and the other keeps its ratio, giving full
    /// speed for any non-zero deflection. Example: (0.5, 0.25) gives (1, 0, 0.5); equal axes such
    /// as (0.3, -0.3) give (1, 0, -1); no input gives zero.
    /// </summary>
    private Vector3 GetDir(float h, float v)
    {
        float aH = Mathf.Abs(h);
        float aV = Mathf.Abs(v);
        if (aH > aV)
        {
            return new Vector3(1 * Mathf.Sign(h), 0, aV / aH * Mathf.Sign(v));
        }
        else if (aH < aV)
        {
            return new Vector3(aH / aV * Mathf.Sign(h), 0, 1 * Mathf.Sign(v));

        }
        return new Vector3(aH > 0 ? Mathf.Sign(h) : 0, 0, aV > 0 ? Mathf.Sign(v) : 0);
    }

    /// <summary>
    /// Flattened camera-relative input direction, or transform.forward when there is none; used for
    /// the enemy sweeps and by FaceTarget's PressNClosest check.
    /// </summary>
    private Vector3 inputDir;
    /// <summary>
    /// Enemy a DLC charge started against, used by ForceStopCharge to tell ground from air
    /// finishers.
    /// </summary>
    private EnemyAnimationController chargedEnemy;
    /// <summary>
    /// FractureTrigger found for lastFracture; the parent lookup only reruns when the ground
    /// collider changes.
    /// </summary>
    private FractureTrigger fractureObj;
    private Transform lastFracture;

    void Update()
    {
        // A blocked controller skips the whole frame, base.Update included.
        if (block) return;
        base.Update();
        float h = GetAxis("Horizontal");
        float v = GetAxis("Vertical");
        // Input is squared through GetDir before anything else, so later code sees each axis at ±1
        // or a ratio of it.
        Vector3 stickDir = GetDir(h, v);
        h = stickDir.x;
        v = stickDir.z;

        // The enemy sweeps use the main camera even when inputCameraPos is set, unlike
        // TransformCamDirection.
        inputDir = cam.transform.TransformDirection(h, 0, v);
        inputDir.y = 0;
        inputDir.Normalize();
        // A zero flattened direction, as with no input, falls back to the player's facing so the
        // sweeps still look ahead.
        if (inputDir == Vector3.zero)
        {
            inputDir = transform.forward;
        }
        // Three vertical capsules, 16 units tall, centred 2.05, 6.65 and 15.14 units ahead with
        // radius 2, 5 and 10, are swept along inputDir for maxTargetRangedDistance. Hits are kept
        // only when tagged Enemy and carrying EnemyAttributes; the arrays grow by one per hit with
        // no check for duplicates.
        cubeEnemies1 = new EnemyAttributes[0];
        RaycastHit[] raycastDir = Physics.CapsuleCastAll(transform.position + new Vector3(0, 8, 0) + (inputDir * 2.05f), transform.position + new Vector3(0, -8, 0) + (inputDir * 2.05f), 2f, inputDir, lvlEnemies.maxTargetRangedDistance, (int)lvlEnemies.enemiesWithoutAlwaysLayer);
        foreach (RaycastHit enemyFound in raycastDir)
        {
            if (enemyFound.collider.CompareTag("Enemy"))
            {
                EnemyAttributes eAtr = enemyFound.transform.GetComponent<EnemyAttributes>();
                if (eAtr != null)
                {
                    Array.Resize(ref cubeEnemies1, cubeEnemies1.Length + 1);
                    cubeEnemies1[cubeEnemies1.Length - 1] = eAtr;
                }
            }
        }
        
        cubeEnemies2 = new EnemyAttributes[0];
        raycastDir = Physics.CapsuleCastAll(transform.position + new Vector3(0, 8, 0) + (inputDir * 6.65f), transform.position + new Vector3(0, -8, 0) + (inputDir * 6.65f), 5f, inputDir, lvlEnemies.maxTargetRangedDistance, (int)lvlEnemies.enemiesWithoutAlwaysLayer);
        foreach (RaycastHit enemyFound in raycastDir)
        {
            if (enemyFound.collider.CompareTag("Enemy"))
            {
                EnemyAttributes eAtr = enemyFound.transform.GetComponent<EnemyAttributes>();
                if (eAtr != null)
                {
                    Array.Resize(ref cubeEnemies2, cubeEnemies2.Length + 1);
                    cubeEnemies2[cubeEnemies2.Length - 1] = eAtr;
                }
            }
        }

        cubeEnemies3 = new EnemyAttributes[0];
        raycastDir = Physics.CapsuleCastAll(transform.position + new Vector3(0, 8, 0) + (inputDir * 15.14f), transform.position + new Vector3(0, -8, 0) + (inputDir * 15.14f), 10f, inputDir, lvlEnemies.maxTargetRangedDistance, (int)lvlEnemies.enemiesWithoutAlwaysLayer);
        foreach (RaycastHit enemyFound in raycastDir)
        {
            if (enemyFound.collider.CompareTag("Enemy"))
            {
                EnemyAttributes eAtr = enemyFound.transform.GetComponent<EnemyAttributes>();
                if (eAtr != null)
                {
                    Array.Resize(ref cubeEnemies3, cubeEnemies3.Length + 1);
                    cubeEnemies3[cubeEnemies3.Length - 1] = eAtr;
                }
            }
        }

        //Reducir el mareo si se está moviendo el stick izq
        if (gameObject.activeSelf && IsAnimCondition("dizzy"))
        {
            // Dizziness is reduced once per frame when either axis moved more than 0.65 since the
            // last frame; flicking h from -1 to 1 differs by 2 and counts, holding the stick still
            // does not.
            if (Mathf.Abs(lastDizzyPad.x - h) > 0.65f)
            {
                playerAttr.ReduceDizzy();
            }
            else if (Mathf.Abs(lastDizzyPad.y - v) > 0.65f)
            {
                playerAttr.ReduceDizzy();
            }
            lastDizzyPad = new Vector2(h, v);
        }
        else
        {
            // Resetting to zero when not dizzy makes the first dizzy frame compare against a
            // centred stick.
            lastDizzyPad = Vector2.zero;
        }

        if(!inPositionToMove && movingPos != Vector3.zero)
        {
            // Height is copied from the player so the 0.3 arrival test measures horizontal
            // distance only.
            movingPos.y = transform.position.y;
            if(Vector3.Distance(transform.position, movingPos) < 0.3f)
            {
                transform.position = movingPos;
                // On arrival the player faces the push object's centre at its own height and input
                // is zeroed so this frame does not move them off the spot.
                if (movingObject != null)
                {
                    Vector3 objPos = new Vector3(movingObject.transform.position.x, transform.position.y, movingObject.transform.position.z);
                    transform.rotation = Quaternion.LookRotation(objPos - transform.position);
                }
                v = h = 0;
                // SetMovingPos clears inPositionToMove, which is why the flag is set back to true
                // after it.
                SetMovingPos(Vector3.zero);
                inPositionToMove = true;
            }
            else
            {
                // Until arrival the player is turned toward the spot and fake stick input is made
                // by expressing that direction in camera space, so the normal movement code below
                // walks them there.
                Vector3 tempDir = movingPos - transform.position;
                tempDir.Normalize();
                transform.rotation = Quaternion.LookRotation(tempDir);
                tempDir = cam.transform.InverseTransformDirection(tempDir);
                h = tempDir.x;
                v = tempDir.z;
            }
        }

        if(movingObject && inPositionToMove)
        {
            // While in position the player is locked facing the object every frame; pushing only
            // reacts in the pushloop state, where getPressedDirection 0 pushes, 1 pulls, and any
            // other value does neither.
            animator.SetBool("pushing", true);
            if (movingObject != null)
            {
                Vector3 movPos = movingObject.GetPlayerMovePosition();
                movPos.y = transform.position.y;
                Vector3 objPos = new Vector3(movingObject.transform.position.x, transform.position.y, movingObject.transform.position.z);
                transform.rotation = Quaternion.LookRotation(objPos - transform.position);
                if (v != 0 || h != 0)
                {
                    if (isInState("pushloop"))
                    {
                        int dir = movingObject.getPressedDirection(cam.transform.TransformDirection(new Vector3(h, 0, v)));
                        if (dir == 0)
                        {
                            movingObject.Push();
                        }
                        else if (dir == 1)
                        {
                            movingObject.UnPush();
                        }
                        // Input is consumed so the push does not also move or turn the player
                        // later in this frame.
                        v = h = 0;
                    }
                }
            }
        }

        if (IsCharging())
        {
            // DLC charges steer straight at the target each frame, up to 4 units per frame.
            // Example: target 10 away moves 4; at 3 away a type 1 charge moves 2.5 and stops, at
            // 0.8 away it stops without moving; a type 2 charge closes the full distance before
            // stopping.
            if (pData.IsDlc && currentTarget != null)
            {
                float targetDist = Mathf.Min(DistanceWithoutY(transform.position, currentTarget.position), 4f);
                if (targetDist < 4f)
                {
                    if(isCharging == 1 && targetDist > 1f)
                    {
                        charController.Move(Direction2Target() * (targetDist - 0.5f));
                    }
                    else if(isCharging == 2)
                    {
                        charController.Move(Direction2Target() * targetDist);
                    }
                    ForceStopCharge();
                }
                else
                {
                    charController.Move(Direction2Target() * targetDist);
                }
            }

            RaycastHit hit;
            // Something on the enemy layer within 4 units ahead, at one unit above the feet, ends
            // the charge unless its tag has a step sound assigned, so walkable surfaces on that
            // layer do not stop it.
            if(Physics.Raycast(transform.position + Vector3.up, transform.forward, out hit, 4f, (int)lvlEnemies.enemiesLayer) && stepMgr.hasAsignedTag(hit.collider.tag) == -1)
            {
                ForceStopCharge();
            }
        }

        if (chargingButton >= 0)
        {
            // Once the held beam button (or the transformation key for values above 3) is
            // released, the animator gets endbeam and the button is cleared.
            if (chargingButton > 3 ? !lvlEnemies.GetKey("transformation") : !lvlEnemies.GetKey(skillCmd[chargingButton]))
            {
                SetConditionState("endbeam", true);
                chargingButton = -1;
            }
        }

		// With GetDir input this is 1 whenever the stick is moved and 0 otherwise; only the
		// walk-to-push-spot path produces values in between.
		float moveSpeed = Mathf.Max(Mathf.Abs(h), Mathf.Abs(v));
        target = GetTarget();
        // A closest target is only looked up when standing still or auto-rotating, preferring
        // whatever FaceTarget last faced; otherwise it is cleared.
        closestTarget = (moveSpeed == 0f || autoRotates)? lastFacedTarget != null? lastFacedTarget : lvlEnemies.GetClosestEnemy(transform, false, lvlEnemies.maxTargetMeleeDistance, false, false, false, true) : null;

		Vector3 moveDir = TransformCamDirection(h, v);
		moveDir.y = 0;
		moveDir.Normalize();
		// Any movement input discards a stored alternativeRotation, so with forceRotation still
		// set the player snaps to the stick direction instead.
		if (moveDir != Vector3.zero) { alternativeRotation = Quaternion.identity; }
        if (!movingObject || inPositionToMove)
		{
			if(moveDir != Vector3.zero || alternativeRotation != Quaternion.identity || autoRotates)
			{
                if (allowsRotation || forceRotation)
                {
                    if (!autoRotates)
                    {
                        // A forced facing is applied instantly (stored rotation, else the move
                        // direction); normal movement eases toward the move direction at
                        // rotationSpeed times animRotationMult per second.
                        transform.rotation = forceRotation ? alternativeRotation != Quaternion.identity ? alternativeRotation : Quaternion.LookRotation(moveDir) : Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(moveDir), Time.deltaTime * rotationSpeed * animRotationMult);
                    }
                    else if (target != null && !TargetFly(currentTarget))
                    {
                        if (Vector3.Distance(new Vector3(target.position.x, transform.position.y, target.position.z), transform.position) < 1f)
                        {
                            autoRotates = false;
                        }
                        else
                        {
                            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(TransformToSelfY(target.position) - transform.position), Time.deltaTime * rotationSpeed * animRotationMult);
                        }
                    }
                    else if (autoRotates && closestTarget != null && !TargetFly(closestTarget))
                    {
                        if (Vector3.Distance(new Vector3(closestTarget.position.x, transform.position.y, closestTarget.position.z), transform.position) < 1f)
                        {
                            autoRotates = false;
                        }
                        else
                        {
                            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(TransformToSelfY(closestTarget.position) - transform.position), Time.deltaTime * rotationSpeed * animRotationMult);
                        }
					}
                }
			}
		}
        // Cleared every frame, so a facing stored by FaceTarget or LookAt lasts for exactly one
        // Update.
        forceRotation = false;
        alternativeRotation = Quaternion.identity;

        if (gameObject.activeSelf)
        {
            // Fraction of the gap closed per frame, kept within 0 to 1; with acceleration 2 at 60
            // fps it is about 0.033.
            float t = acceleration * Time.deltaTime;
            if(t > 1f)
            {
                t = 1f;
            }
            else if(t < 0f)
            {
                t = 0f;
            }
            // Rising speed eases from lastSpeed (0 to 1 goes 0.033, 0.065, ...); a drop turns fly
            // off and eases only when heading to 0, otherwise it jumps. After a drop, returning to
            // 1 from 0.5 also jumps because decreasingSpeed is still set.
            if(moveSpeed != lastSpeed)
            {
                if(moveSpeed < lastSpeed)
                {
                    decreasingSpeed = true;
                    animator.SetBool("fly", false);
                }
                if(Mathf.Abs(moveSpeed - lastSpeed) >= 0.001f && (!decreasingSpeed || moveSpeed == 0f))
                {
                    moveSpeed = Mathf.Lerp(lastSpeed, moveSpeed, t);
                }
            }
            else
            {
                decreasingSpeed = false;
            }
            animator.SetFloat("Speed", moveSpeed);
            // Dodging clears any wait before fly may restart.
            if (playerAttr.IsDodging) { speedingAt = 0f; }
            if (!pData.IsDlc)
            {
                // Outside the DLC, holding dodge while moving at steady or rising speed turns on
                // "fly". When fly ends it cannot restart for 1.5 s, or for the longer wait
                // ConsumeKiFly set, and dodging clears that wait.
                bool isSpeedingUp = Time.time > speedingAt && moveSpeed > 0f && moveSpeed >= lastSpeed && commandController.GetKey("dodge");
                if(!isSpeedingUp && animator.GetBool("fly"))
                {
                    speedingAt = Mathf.Max(speedingAt, Time.time + 1.5f);
                }
                animator.SetBool("fly", isSpeedingUp);
            }
            else
            {
                // In the DLC the deathstate parameter simply follows whether the transformation
                // key is held.
                animator.SetBool("deathstate", commandController.GetKey("transformation"));
            }
            
        }
        lastSpeed = moveSpeed;

        if (gameObject.activeSelf)
        {
            animator.SetFloat("Direction", h, DirectionDampTime, Time.deltaTime);
        }

		float rStickxAxis = InputManager.GetRStickXAxis();
		float rStickyAxis = InputManager.GetRStickYAxis();
		bool rStickX = Mathf.Abs(rStickxAxis) > 0.3f;
		bool rStickY = Mathf.Abs(rStickyAxis) > 0.3f;
		// Target switching priority: nexttarget toggles the lock; otherwise a fresh right-stick
		// flick picks the neighbouring enemy, passing only the axes past 0.3 (x 0.8, y 0.2 gives
		// 0.8, 0); otherwise restorecamera cycles to the next enemy.
		if(commandController.GetKey("nexttarget", PressStyle.DOWN))
        {
            LockTarget();
        }
        else if((rStickX || rStickY) && !lastRStickY && !lastRStickX)
        {
			LookForTarget(rStickX != lastRStickX? rStickxAxis : 0f, rStickY != lastRStickY? rStickyAxis : 0f);
        }
        else if (commandController.GetKeyWithoutPad("restorecamera", PressStyle.DOWN))
        {
            LookForTarget();
        }
		lastRStickX = rStickX;
		lastRStickY = rStickY;

		// A slot fires on press, or while held if lvlEnemies.usingItem is within the last 1.5 s;
		// the third argument says whether the slot has an item with a positive amount. If an item
		// use is active but no slot fired this frame, it is ended with a false call.
		bool usingItemThisFrame = false;
        if (!lvlEnemies.IsPaused && lvlEnemies.playerHasControl)
        {
            for (int i = 0; i < pData.assignedConsumable.Length; i++)
            {
                bool usingDown = commandController.GetKey(useCmd[i], PressStyle.DOWN);
                if (usingDown || (lvlEnemies.usingItem > Time.time - 1.5f && commandController.GetKey(useCmd[i], PressStyle.ANY)))
                {
                    lvlEnemies.UseConsumable(true, i, pData.assignedConsumable[i] != -1 && pData.getGear(pData.assignedConsumable[i]).amount > 0, usingDown);
                    usingItemThisFrame = true;
                }
            }
            if (lvlEnemies.usingItem > 0 && !usingItemThisFrame)
            {
                lvlEnemies.UseConsumable(false, -1, true, false);
            }
        }
    }

    /// <summary>
    /// Returns the condition unchanged; any name starting with "skill" must be followed by an
    /// integer, as in "skill2", or int.Parse throws a FormatException.
    /// </summary>
    protected override string GetSkillCondition(string cancelCond)
    {
        if(cancelCond.StartsWith("skill"))
        {
            int skillNum = int.Parse(cancelCond.Substring(5));
        }
        return cancelCond;
    }

    /// <summary>
    /// Same camera choice as air steering: inputCameraPos when set, otherwise the main camera.
    /// </summary>
    protected Vector3 TransformCamDirection(float h, float v)
    {
        if(inputCameraPos != null)
        {
            return inputCameraPos.transform.TransformDirection(new Vector3(h, 0 , v));
        }
        return cam.transform.TransformDirection(new Vector3(h, 0, v));
    }

	/// <summary>
	/// The locked target lives in LevelEnemies, so every controller reading it through GetTarget
	/// shares the same lock.
	/// </summary>
	public void SetTarget(Transform newTarget)
    {
        lvlEnemies.SetTarget(newTarget);
    }

    public Transform GetTarget()
    {
        return lvlEnemies.GetTarget();
    }

    /// <summary>
    /// Only cycles while a target is locked; with no lock it does nothing.
    /// </summary>
    public void LookForTarget()
    {
        if(GetTarget() != null) { SetTarget(lvlEnemies.GetNextEnemy(GetTarget(), transform, lvlEnemies.maxTargetRangedDistance, true)); }
    }

    public void LookForTarget(float xInput, float yInput)
    {
        if(GetTarget() != null) { SetTarget(lvlEnemies.PadNextEnemy(GetTarget(), transform, xInput, yInput)); }
    }

    /// <summary>
    /// Toggles the lock: clears it when set, otherwise locks onto the closest enemy within ranged
    /// distance.
    /// </summary>
    public void LockTarget()
    {
        if(GetTarget() != null) 
        { 
            SetTarget(null); 
        }
        else
        {
            SetTarget(lvlEnemies.GetClosestEnemy(transform, true, lvlEnemies.maxTargetRangedDistance, false, true, true, true));
		}
	}
	
	/// <summary>
	/// With ranged facing and a locked target the player turns to it at once; otherwise the
	/// Movement mode decides. The forced modes store alternativeRotation for the next Update, the
	/// others set transform.rotation directly, and each mode records lastFacedTarget, which Update
	/// and StartCharge prefer.
	/// </summary>
	public override void FaceTarget(Movement mov, bool hasRangedFacing)
	{
		// Enemies under the crosshair are found with a 0.75-radius sphere cast from the main
		// camera along its view, up to 20 units.
		float sphereRadius = 0.75f;
		float sphereRange = 20f;

		if(hasRangedFacing && GetTarget() != null)
		{
			target = GetTarget();
			transform.rotation = Quaternion.LookRotation(Direction2Target());
			SetLastFacedTarget(target);
		}
		else
		{
			switch (mov)
			{
				case Movement.PointedPressedClosest: //Pulsado apuntando a un enemigo
					GameObject objetivo = null;
					RaycastHit targetHit = new RaycastHit();
					if (Physics.SphereCast(Camera.main.transform.position, sphereRadius, Camera.main.transform.forward, out targetHit, sphereRange, (int)lvlEnemies.enemiesLayer))
					{
						EnemyAttributes hitEAtr = targetHit.collider.gameObject.GetComponent<EnemyAttributes>();
						// Only colliders tagged Enemy or Both count, and they must be lockable
						// when they carry EnemyAttributes.
						if ((targetHit.collider.CompareTag("Enemy") || targetHit.collider.CompareTag("Both")) && (hitEAtr == null || hitEAtr.Lockable()))
						{
							objetivo = targetHit.collider.gameObject;
						}
					}
					forceRotation = true;
					// Nothing under the crosshair falls back to the locked target, or else the
					// closest enemy within melee or ranged range.
					if (objetivo == null)
					{
						if(target == null)
						{
							target = lvlEnemies.GetClosestEnemy(transform, true, hasRangedFacing? lvlEnemies.maxTargetRangedDistance : lvlEnemies.maxTargetMeleeDistance, hasRangedFacing, true);
						}
						if(target != null)
						{
							alternativeRotation = Quaternion.LookRotation(Direction2Target());
						}
						SetLastFacedTarget(target);
					}
					else
					{
						alternativeRotation = Quaternion.LookRotation(Direction2(objetivo));
						SetLastFacedTarget(objetivo.transform);
					}
					break;
				case Movement.PointedPressed: //Pulsado apuntando a un enemigo. Si no hay objetivo se queda como está
					GameObject pointedEnemy = null;
					RaycastHit hit = new RaycastHit();
					if (Physics.SphereCast(Camera.main.transform.position, sphereRadius, Camera.main.transform.forward, out hit, sphereRange, (int)lvlEnemies.enemiesLayer))
					{
						EnemyAttributes hitEAtr = hit.collider.gameObject.GetComponent<EnemyAttributes>();
						if ((hit.collider.CompareTag("Enemy") || hit.collider.CompareTag("Both")) && (hitEAtr == null || hitEAtr.Lockable()))
						{
							pointedEnemy = hit.collider.gameObject;
						}
					}
					forceRotation = true;
					if (pointedEnemy != null)
					{
						alternativeRotation = Quaternion.LookRotation(Direction2(pointedEnemy));
					}
					SetLastFacedTarget(pointedEnemy != null? pointedEnemy.transform : null);
					break;
				case Movement.PressNToward: //Pulsado N frames a la dirección del jugador
					forceRotation = true;
					if (target != null)
					{
						alternativeRotation = Quaternion.LookRotation(Direction2Target());
					}
					SetLastFacedTarget(target);
					break;
				case Movement.PressNClosest: //Pulsado N frames al enemigo más cercano
					forceRotation = true;
					// The closest enemy is only sought when inputDir equals the player's forward,
					// its value with no stick input; with input the player keeps the stick
					// direction.
					if (inputDir == transform.forward)
					{
						if(target == null)
						{
							target = lvlEnemies.GetClosestEnemy(transform, true, hasRangedFacing? lvlEnemies.maxTargetRangedDistance : lvlEnemies.maxTargetMeleeDistance, hasRangedFacing, true);
						}
						if(target != null)
						{
							alternativeRotation = Quaternion.LookRotation(Direction2Target());
						}
					}
					SetLastFacedTarget(target);
					break;
				case Movement.Pressed: //Pulsado hasta el final de la animación en la dirección que apunte el jugador
					forceRotation = true;
					SetLastFacedTarget(null);
					break;
				case Movement.TowardsClosest: //Siempre al enemigo más cercano
					Transform closestEnemy = lvlEnemies.GetClosestEnemy(transform, true, hasRangedFacing? lvlEnemies.maxTargetRangedDistance : lvlEnemies.maxTargetMeleeDistance, hasRangedFacing, true, !hasRangedFacing, true);
					if(closestEnemy != null)
					{
						transform.rotation = Quaternion.LookRotation(Direction2(closestEnemy.gameObject));
					}
					SetLastFacedTarget(closestEnemy);
					break;
				case Movement.PointedClosest: //Apuntando y, si no hay objetivo, al más cercano
					if (target != null)
					{
						transform.rotation = Quaternion.LookRotation(Direction2Target());
						SetLastFacedTarget(target);
					}
					else
					{
						Transform closestEnemy2 = lvlEnemies.GetClosestEnemy(transform, true, hasRangedFacing? lvlEnemies.maxTargetRangedDistance : lvlEnemies.maxTargetMeleeDistance, hasRangedFacing, true, !hasRangedFacing, true);
						if(closestEnemy2 != null)
						{
							transform.rotation = Quaternion.LookRotation(Direction2(closestEnemy2.gameObject));
						}
						SetLastFacedTarget(closestEnemy2);
					}
					break;
				default:
					// The mode's integer value scales the direction to the target, so a negative
					// value turns the player away from it.
					if(target != null && mov != Movement.None)
					{
						transform.rotation = Quaternion.LookRotation(Direction2Target() * (int)(mov));
						SetLastFacedTarget(target);
					}
					break;
			}
        }
    }

    private void SetLastFacedTarget(Transform lastFaced)
    {
        lastFacedTarget = lastFaced;
    }

    public Transform GetLastFaced()
    {
        return lastFacedTarget;
    }

    /// <summary>
    /// Stored only; the next Update applies it and then clears it.
    /// </summary>
    public void LookAt(GameObject lookThisGob)
    {
        forceRotation = true;
        alternativeRotation = Quaternion.LookRotation(Direction2(lookThisGob));
    }


    //Direcciones

    protected Vector3 Direction2Closest(bool hasRangedFacing)
    {
		Vector3 directionTo = transform.forward;
		Transform closestEnemy = lvlEnemies.GetClosestEnemy(transform, true, hasRangedFacing? lvlEnemies.maxTargetRangedDistance : lvlEnemies.maxTargetMeleeDistance, hasRangedFacing, true);
		if(closestEnemy != null)
		{
			float dirX = closestEnemy.position.x - transform.position.x;
			float dirZ = closestEnemy.position.z - transform.position.z;
			if(dirX != 0 && dirZ != 0)
			{
				if(Mathf.Abs(dirX) > Mathf.Abs(dirZ))
				{
					directionTo.x = 1 * (dirX < 0? -1 : 1);
					directionTo.z = Mathf.Abs(dirZ) / Mathf.Abs(dirX) * (dirZ < 0? -1 : 1);
				}
				else
				{
					directionTo.z = 1 * (dirZ < 0? -1 : 1);
					directionTo.x = Mathf.Abs(dirX) / Mathf.Abs(dirZ) * (dirX < 0? -1 : 1);
				}
			}
		}
		return directionTo;
	}
	
	/// <summary>
	/// Walks up the parent chain until a FractureTrigger is found, returning null past the root.
	/// </summary>
	protected FractureTrigger GetFracture(Transform gob)
	{
		FractureTrigger temp = gob.GetComponent<FractureTrigger>();
		if(temp != null)
		{
			return temp;
		}
		else if(gob.parent != null)
		{
			return GetFracture(gob.parent);
		}
		else
		{
			return null;
		}
	}
	
	public void UpdateLayer()
	{
		// Dodging uses the missile-ignoring layer; grounded and not in a type 2 charge uses the
		// normal player layer; anything else ignores enemies. The layer is only written when
		// updateLayer is set and it differs.
		int destLayer = playerAttr.IsDodging ? (int)CollisionLayers.PlayerIgnoreMissiles : IsGrounded && isCharging < 2? (int)CollisionLayers.Player : (int)CollisionLayers.PlayerIgnoreEnemies;
		if(updateLayer && gameObject.layer != destLayer)
		{
			gameObject.layer = destLayer;
		}
	}

    public void SetActive(bool b)
    {
        isActive = b;
    }

    //Override Funciones comunes
    protected override void ApplyRootMotion(bool bRoot)
    {
        // Root motion needs both the animation's request and SetActive(true).
        animator.applyRootMotion = isActive && bRoot;
    }

    protected override void ApplyGravity()
	{
		if(charController)
		{
			// Starts as the controller's grounded flag and is later forced true on moving
			// platforms, on solid non-enemy ground while already grounded, and on fracture
			// triggers that do not break on jump.
			bool lastGrounded = charController.isGrounded;
			bool groundedLike = IsGrounded;
			bool pushing = false;
			bool onPlatform = false;
			float deltaTime = Time.deltaTime;
            // Layer is refreshed before moving so this frame's Move uses the right collisions.
            UpdateLayer();

            // Ends the rise when the height limit is reached or the ceiling is touched. With
            // defaults, starting at 0 with firstJump false: holding jump switches to GoingDown at
            // 11, releasing at 9 switches at once since 9 is past 8.
            if (!firstJump ? (startJumpHeight + maxJumpWithoutInput <= transform.position.y && (startJumpHeight + maxJumpWithInput <= transform.position.y || !commandController.IsKey("jump"))) || IsTouchingCeiling : (startJumpHeight + doubleJump <= transform.position.y || IsTouchingCeiling))
			{
				if(jumpState != JumpState.GoingDown)
				{
					jumpState = JumpState.GoingDown;
				}
			}
			// Speed is integrated and limited to -maxFallSpeed, but held at jumpSpeed for as long
			// as the state is GoingUp.
			verticalSpeed -= gravity * deltaTime;
			float speed = Mathf.Max(-maxFallSpeed, verticalSpeed);
			if (jumpState == JumpState.GoingUp)
			{
				speed = jumpSpeed;
			}
			verticalSpeed = speed;

			RaycastHit hit = new RaycastHit();
			// Ground probe: a sphere of the controller's radius cast down from one unit above the
			// feet, for the controller's centre height less 0.1, on groundLayer only.
			if (Physics.SphereCast(transform.position + Vector3.up, charController.radius, -Vector3.up, out hit, charController.center.y - 0.1f, (int)groundLayer))
            {
                //Comprobaciones necesarias para superficies que tienen un sonido específico al pisar, como los lagos si se tocan en Tropa del frío, o nubes.
                if (stepMgr != null && lastStepTag != hit.collider.tag)
                {
                    // Clips are only swapped when the sound type changes, so two tags mapped to
                    // the same type keep the current clips.
                    int currentType = stepMgr.hasAsignedTag(hit.collider.tag);
                    int lastType = stepMgr.hasAsignedTag(lastStepTag);
                    if (currentType != lastType)
                    {
                        SetStepSounds(stepMgr.GetAudioClip(currentType), stepMgr.GetDodgeClip(currentType));
                    }
                    lastStepTag = hit.collider.tag;
                }

				// Standing on a moving platform parents the player to it so it is carried along;
				// not while rising, so a jump can leave it.
				if (hit.collider.CompareTag("PlataformaMovil") && jumpState != JumpState.GoingUp)
				{
					lvlEnemies.PlayerGObj.transform.parent = hit.transform;
					lastGrounded = true;
					onPlatform = true;
				} 
				else
				{
					if(lastFracture != hit.collider.transform)
					{
						lastFracture = hit.collider.transform;
						fractureObj = GetFracture(lastFracture);
					}
					// Slide applies while falling or dodging; SuperSlide applies while falling or
					// grounded, and grounded on SuperSlide is turned into a fall first.
					if (hit.collider.CompareTag("Slide") && (jumpState == JumpState.GoingDown || playerAttr.IsDodging) || hit.collider.CompareTag("SuperSlide") && (jumpState == JumpState.GoingDown || jumpState == JumpState.Grounded))
					{
						if(hit.collider.CompareTag("SuperSlide") && jumpState == JumpState.Grounded)
						{
							jumpState = JumpState.GoingDown;
							ActivateAnimCondition("fall");
						}
						// Slide push speed, in units per second before the deltaTime scaling
						// below.
						float slideSpeed = 15f;
						pushing = true;
						// Air steering is blocked for half a second and the slide object becomes
						// pushRef for the boss-collider check later this frame.
						inputBlockedUntil = Time.time + 0.5f;
						pushRef = lastFracture.gameObject;
						// The push points away from the contact point, with the larger horizontal
						// axis at ±1. Example: contact offset (0.2, -0.4) gives (0.5, 0, -1) and a
						// push of (-7.5, 0, 15). Exact zeros get a tiny random value so the sign
						// is defined.
						if(pushMov == Vector3.zero)
						{
							float dirX = hit.point.x - transform.position.x;
							float dirZ = hit.point.z - transform.position.z;
							if(dirX == 0)
							{
								dirX = UnityEngine.Random.Range(-0.001f, 0.001f);
							}
							if(dirZ == 0)
							{
								dirZ = UnityEngine.Random.Range(-0.001f, 0.001f);
							}
							Vector3 normalSlide = new Vector3();
							if(Mathf.Abs(dirX) > Mathf.Abs(dirZ))
							{
								normalSlide.x = 1 * (dirX < 0? -1 : 1);
								normalSlide.z = Mathf.Abs(dirZ) / Mathf.Abs(dirX) * (dirZ < 0? -1 : 1);
							}
							else
							{
								normalSlide.z = 1 * (dirZ < 0? -1 : 1);
								normalSlide.x = Mathf.Abs(dirX) / Mathf.Abs(dirZ) * (dirX < 0? -1 : 1);
							}
							pushMov = normalSlide * slideSpeed * -1f;
						}
					}
					else if(!hit.collider.CompareTag("Enemy") && !hit.collider.CompareTag("Both") && jumpState == JumpState.Grounded)
					{
						lastGrounded = true;
					}
					// Landing on a fracture trigger while falling calls aplastamiento on it; only
					// triggers that do not break on jump also count as ground.
					if(fractureObj != null && jumpState == JumpState.GoingDown)
					{
						fractureObj.aplastamiento();
						if(!fractureObj.breaksOnJump)
						{
							lastGrounded = true;
						}
					}
					// Any ground that is not a moving platform releases the player from a platform
					// parent.
					if(transform.parent != null)
					{
						lvlEnemies.PlayerGObj.transform.parent = null;
					}
				}
			} 
			else if(transform.parent != null)
			{
				lvlEnemies.PlayerGObj.transform.parent = null;
			}

			float hori = GetAxis("Horizontal");
			float vert = GetAxis("Vertical");
			Vector3 inputDir = GetDir(hori, vert);
			hori = inputDir.x;
			vert = inputDir.z;
			float lastPushX = pushMov.x;
			float lastPushZ = pushMov.z;

			// Starts from last frame's horizontal displacement shrunk by the factor (1 -
			// deltaTime), plus this frame's vertical speed.
			Vector3 movement = new Vector3(Mathf.Lerp(lastGravityPos.x, 0f, deltaTime), speed, Mathf.Lerp(lastGravityPos.z, 0f, deltaTime));
            // Air steering only happens in animations that allow input movement and once the slide
            // block has passed.
            if (currAnimInfo != null && currAnimInfo.allowsInputMovement && Time.time >= inputBlockedUntil)
			{
				FixedCameraPos.transform.position = new Vector3(inputCameraPos != null? inputCameraPos.transform.position.x : cam.transform.position.x, transform.position.y, inputCameraPos != null? inputCameraPos.transform.position.z : cam.transform.position.z);
				FixedCameraPos.transform.rotation = inputCameraPos != null? inputCameraPos.transform.rotation : cam.transform.rotation;
				// A released axis keeps the remembered input, decaying by jumpSlowdown per second
				// and snapping to 0 under 0.1; from 1 at 50 fps with jumpSlowdown 1 it reaches 0
				// after about 45 frames.
				if(hori == 0 && lastGravityH != 0)
				{
					hori = lastGravityH - jumpSlowdown * deltaTime * Mathf.Sign(lastGravityH);
					if(Mathf.Abs(hori) < 0.1f) { hori = 0; }
				}
				if (vert == 0 && lastGravityV != 0)
				{
					vert = lastGravityV - jumpSlowdown * deltaTime * Mathf.Sign(lastGravityV);
					if(Mathf.Abs(vert) < 0.1f) { vert = 0; }
				}
				float tempSpeed = movement.y;
				// Steering against the slide push on an axis is dropped for that axis.
				if(lastPushX != 0 && Mathf.Sign(hori) != Mathf.Sign(lastPushX)) { hori = 0; }
				if(lastPushZ != 0 && Mathf.Sign(vert) != Mathf.Sign(lastPushZ)) { vert = 0; }
                Vector3 temp = FixedCameraPos.transform.TransformDirection(new Vector3(hori, 0f, vert).normalized);
				temp.y = 0;
				temp.Normalize();
				movement += temp * jumpMovementSpeed;
				// Mathf.Sign treats 0 as positive, so during a push an axis with no push component
				// also zeroes negative movement on that axis.
				if(pushMov != Vector3.zero)
				{
					if(Mathf.Sign(movement.x) != Mathf.Sign(pushMov.x)) { movement.x = 0; }
					if(Mathf.Sign(movement.z) != Mathf.Sign(pushMov.z)) { movement.z = 0; }
				}
				movement.y = tempSpeed;
				lastGravityH = hori;
				lastGravityV = vert;
			}
            // Gravity can be held off by pinning the vertical displacement to a tiny positive
            // value.
            if (blockGravity) { movement.y = 0.001f; }
			// While falling with altered gravity the whole vector is scaled, then the vertical
			// part eases from 0.05 to the scaled value over half a second after alteredGravityAt;
			// at 0.25 s it is halfway.
			if(movement.y < 0 && gravityMult != 1f)
			{
				movement *= gravityMult;
				float lerpedSpeed = Mathf.Lerp(0.05f, movement.y, (Time.time - alteredGravityAt) / 0.5f);
				movement.y = lerpedSpeed;
			}
			// The slide push is added after steering, and only then is everything turned into this
			// frame's displacement.
			movement.x += lastPushX;
			movement.z += lastPushZ;
			movement *= deltaTime;

			RaycastHit hitCollisionPoint = new RaycastHit();
			// If a boss collider lies within this frame's travel along the push direction, x and z
			// are reflected about the hit point and kept between the current and intended
			// positions; y is untouched.
			if(Physics.SphereCast(transform.position, charController.radius, pushMov.normalized, out hitCollisionPoint, Vector3.Distance(transform.position, transform.position + movement), (int)bossCollLayer))
			{
				float tempY = movement.y;
				Vector3 intendedNewPos = transform.position + movement;
				movement = intendedNewPos - hitCollisionPoint.point + transform.position;
				movement.x = (transform.position.x >= intendedNewPos.x)? Mathf.Max(intendedNewPos.x, Mathf.Min(transform.position.x, movement.x)) : Mathf.Min(intendedNewPos.x, Mathf.Max(transform.position.x, movement.x));
				movement.x -= transform.position.x;
				movement.z = (transform.position.z >= intendedNewPos.z)? Mathf.Max(intendedNewPos.z, Mathf.Min(transform.position.z, movement.z)) : Mathf.Min(intendedNewPos.z, Mathf.Max(transform.position.z, movement.z));
				movement.z -= transform.position.z;
				movement.y = tempY;
			}

			// A boss collider between the new position and the slide object moves the player to
			// just short of it (at most 1 unit back), only when that lands farther from the slide
			// object than now but nearer than intended.
			if(pushRef != null)
			{
				RaycastHit hitCollisionPoint2 = new RaycastHit();
				Vector3 newDirection = (transform.position + movement - pushRef.transform.position) * (-1);
				newDirection.Normalize();
				float lastDistance = Vector3.Distance(transform.position + movement, pushRef.transform.position);
				if(Physics.Raycast(transform.position + movement, newDirection, out hitCollisionPoint2, lastDistance, (int)bossCollLayer))
				{
					float slidingAmmount = Mathf.Min(Mathf.Abs(Vector3.Distance(hitCollisionPoint2.point, transform.position + movement)), 1f);
					float newDistance = Vector3.Distance(hitCollisionPoint2.point - (newDirection * slidingAmmount), pushRef.transform.position);
					if(newDistance < Vector3.Distance(transform.position + movement, pushRef.transform.position) && newDistance > Vector3.Distance(transform.position, pushRef.transform.position))
					{
						float tempY = movement.y;
						movement = (transform.position - (hitCollisionPoint2.point - (newDirection * slidingAmmount))) * (-1);
						movement.y = tempY;
					}
				}
			}

			// Slide state lasts one frame; the ground check must set it again next frame to keep
			// sliding.
			pushMov = Vector3.zero;
			if(gameObject.activeSelf)
			{
				collisionFlags = charController.Move(movement);
			}
			// Recorded even when the object is inactive and Move was skipped, and read back next
			// frame as momentum.
			lastGravityPos = movement;
			pushRef = null;
			// Landing resets vertical speed and air momentum and records the landing height; not
			// while rising or sliding.
			if (lastGrounded || groundedLike)
            {
                if (jumpState != JumpState.GoingUp && !pushing)
                {
                    verticalSpeed = minVerticalSpeed;
                    if (jumpState != JumpState.Grounded)
                    {
                        startJumpHeight = transform.position.y;
                    }
                    jumpState = JumpState.Grounded;
                    lastGravityH = lastGravityV = 0f;
                }
            }
            // While on the ground and not rising, startJumpHeight follows the player, so fall
            // distance is measured from the last ground.
            if (lastGrounded && jumpState != JumpState.GoingUp)
            {
                startJumpHeight = transform.position.y;
            }
			// Dropping more than fallDistance below that height starts a fall; walking off a ledge
			// at 5 reaches 3.9 and triggers it with the default 1.
			if (startJumpHeight - transform.position.y > fallDistance && !isInState("Base Layer.Tocar suelo"))
			{
				jumpState = JumpState.GoingDown;
				ActivateAnimCondition("fall");
			}
            if (gameObject.activeSelf)
            {
                // Grounded or riding a platform, but never while sliding.
                animator.SetBool("grounded", (groundedLike || onPlatform) && !pushing);
            }
		}
	}

    /// <summary>
    /// Clamps currPos to at most pushMax for a positive or zero dir, and to at least pushMax for a
    /// negative dir.
    /// </summary>
    private float LimitPos(float currPos, float dir, float pushMax)
    {
        if(Mathf.Sign(dir) == 1)
        {
            return Mathf.Min(currPos, pushMax);
        }
        return Mathf.Max(currPos, pushMax);
    }

    private float GetAxis(string orientation)
    {
        // Confused flips both axes.
        float dir = playerAttr.Confused ? -1 : 1; //objetos con efecto mareo

        if (orientation == "Horizontal")
        {
            // Each side adds the pad axis and a keyboard key (±1); pressing both sides gives 0,
            // otherwise the first non-zero side wins. The result is not limited to ±1, since
            // GetDir only keeps the ratio.
            float padAxis1 = commandController.PadAxis("left") + (commandController.GetKeyWithoutPad("left", PressStyle.ANY) ? -1 : 0);
            float padAxis2 = commandController.PadAxis("right") + (commandController.GetKeyWithoutPad("right", PressStyle.ANY) ? 1 : 0);
            if(padAxis1 != 0 && padAxis2 != 0) { return 0f; }
            if (padAxis1 != 0) { return padAxis1 * dir; }
            else if (padAxis2 != 0) { return padAxis2 * dir; }
        }
        else if (orientation == "Vertical")
        {
            float padAxis1 = commandController.PadAxis("up") + (commandController.GetKeyWithoutPad("up", PressStyle.ANY) ? 1 : 0);
            float padAxis2 = commandController.PadAxis("down") + (commandController.GetKeyWithoutPad("down", PressStyle.ANY) ? -1 : 0);
            if(padAxis1 != 0 && padAxis2 != 0) { return 0f; }
            if (padAxis1 != 0) { return padAxis1 * dir; }
            else if (padAxis2 != 0) { return padAxis2 * dir; }
        }
        
        return 0f;
    }

    /// <summary>
    /// Shows the bar warning for each resource the animation costs when it is sealed and sealable
    /// or the player cannot afford it; unknown animations show nothing.
    /// </summary>
    protected override void NotEnoughVisuals(string animRef)
    {
        PlayerAttributes playerAttributes = lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>();
        AnimInfo animAttributes = FindListItem(animRef);
        if (animAttributes != null)
        {
            if (KiCost(animAttributes) > 0)
            {
                if ((playerAttributes.Sealed && animAttributes.canBeSealed) || !CheckEnoughKi(playerAttributes, animAttributes, 0))
                {
                    BarManager.Instance.NotEnoughKi();
                }
            }
            if (ZeonCost(animAttributes) > 0)
            {
                if ((playerAttributes.Sealed && animAttributes.canBeSealed) || !CheckEnoughZeon(playerAttributes, animAttributes, 0))
                {
                    BarManager.Instance.NotEnoughZeon();
                }
            }
        }
    }

    /// <summary>
    /// With ignoreCosts the check passes outright, unless the cost can be reduced by a sphere; then
    /// owning that sphere passes and otherwise the ki must be there. extraKi is truncated, so 2.7
    /// adds 2.
    /// </summary>
    private bool CheckEnoughKi(PlayerAttributes player, AnimInfo animInfo, float extraKi)
    {
        if (animInfo.ignoreCosts)
        {
            if (animInfo.costReducedBy != ImproveSkill.None)
            {
                return pData.FindSphere(animInfo.costReducedBy).nivel > 0 || player.CheckEnoughKi(KiCost(animInfo) + (int)extraKi);
            }
            return true;
        }
        return player.CheckEnoughKi(KiCost(animInfo) + (int)extraKi);
    }

    private bool CheckEnoughZeon(PlayerAttributes player, AnimInfo animInfo, float extraZeon)
    {
        if (animInfo.ignoreCosts)
        {
            if (animInfo.costReducedBy != ImproveSkill.None)
            {
                return pData.FindSphere(animInfo.costReducedBy).nivel > 0 || player.CheckEnoughZeon(ZeonCost(animInfo) + (int)extraZeon);
            }
            return true;
        }
        return player.CheckEnoughZeon(ZeonCost(animInfo) + (int)extraZeon);
    }

    /// <summary>
    /// Unknown animations are always allowed. Otherwise a sealed player cannot use sealable
    /// animations with a positive total cost, both resources must suffice, and the cooldown must be
    /// over.
    /// </summary>
    protected override bool meetsRequeriments(string animRef, float extraKi, float extraZeon)
    {
        AnimInfo animAttributes = FindListItem(animRef);
        if (animAttributes == null)
        {
            return true;
        }
        PlayerAttributes playerAttributes = lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>();
        return ((!playerAttributes.Sealed || ((KiCost(animAttributes) + extraKi) <= 0f && (ZeonCost(animAttributes) + extraZeon) <= 0f) || !animAttributes.canBeSealed) && CheckEnoughKi(playerAttributes, animAttributes, extraKi) && CheckEnoughZeon(playerAttributes, animAttributes, extraZeon) && animAttributes.ReadyIn() <= 0f);
    }

    protected override float getComboMult()
    {
        // An owned Combo sphere halves the combo multiplier.
        return pData.FindSphere(playerAttr.isTheBearer ? ImproveSkill.BCombo : ImproveSkill.ECombo).nivel > 0 ? 0.5f : 1f;
    }

    /// <summary>
    /// Checks the other form's controller (Ergo for the bearer, the bearer otherwise) against the
    /// current animation's transform-window state, with the same extra costs.
    /// </summary>
    protected override bool otherRequeriments(string animRef, float extraKi, float extraZeon)
    {
        return playerAttr.isTheBearer ? lvlEnemies.GetErgo().GetComponent<PlayerAnimationController>().meetsRequeriments(currAnimInfo.transformWindow.forcedState, extraKi, extraZeon) : lvlEnemies.GetBearer().GetComponent<PlayerAnimationController>().meetsRequeriments(currAnimInfo.transformWindow.forcedState, extraKi, extraZeon);
    }

    public void DecreaseNextCost()
    {
        costsMult = 0.5f;
    }

    /// <summary>
    /// Example: after DecreaseNextCost a 40-ki cost takes 20, and the next 40-ki cost takes the
    /// full 40; the current animation's cooldown then starts.
    /// </summary>
    public override void ConsumeCosts(int ki, int zeon)
    {
        playerAttr.ConsumeKi(ki * costsMult);
        playerAttr.ConsumeZeon(zeon * costsMult);
        costsMult = 1.0f;
        if(currAnimInfo != null) { currAnimInfo.ApplyCooldown(); }
    }
	
	public void MakeJump()
	{
		// Altered gravity is cleared before the jump so it starts from normal gravity.
		RestoreGravity();
		base.MakeJump();
		if(firstJump)
		{
			firstJumpHeight = startJumpHeight;
		}
		else
		{
			animator.SetBool("doubleJDone", true);
		}
        firstJump = false;
	}
	
	/// <summary>
	/// Eases lastAlteredHeight toward a target offset. Grounded before any jump it tracks height
	/// above start, rounded to 4 places, floored at 0, at rate 10. Otherwise the offset is capped
	/// at ±2.5, reduced by the controller's centre height, scaled by camHeightMult and 1.5, floored
	/// at 0, at rate 5. Example: 2 above start, centre 1, mult 1 gives 1.5.
	/// </summary>
	public float GetCameraHeight()
	{
		float startJump = firstJump? startJumpHeight : firstJumpHeight;
		float timeMult = 5f;
		if(jumpState == JumpState.Grounded && firstJump)
		{
            timeMult = 10f;
            lastAlteredHeight = Mathf.SmoothStep(lastAlteredHeight, Mathf.Max((float)(System.Math.Round((double)transform.position.y, 4) - System.Math.Round((double)startJump, 4)), 0f), Time.deltaTime * timeMult);
		}
		else
		{
			lastAlteredHeight = Mathf.SmoothStep(lastAlteredHeight, Mathf.Max(0f, ((transform.position.y - startJump > 0? Mathf.Min(2.5f, transform.position.y - startJump) - charController.center.y : Mathf.Max(-2.5f, transform.position.y - startJump) - charController.center.y) * camHeightMult) * 1.5f), Time.deltaTime * timeMult);
		}
		return lastAlteredHeight;
	}

    public bool inHardHurt()
    {
        return isInState("Base Layer.hardhurt") || isInState("Base Layer.hardhurtreco1") || isInState("Base Layer.hardhurtreco2") || isInState("Base Layer.hardhurtfloor") || isInState("Base Layer.airHardHurt");
    }

    /// <summary>
    /// Teleports next to the closest enemy within ranged distance; with none in range nothing
    /// happens.
    /// </summary>
    public void MoveToEnemy()
    {
        Transform closestEnemy = lvlEnemies.GetClosestEnemy(transform, false, lvlEnemies.maxTargetRangedDistance);
        if(closestEnemy != null)
        {
            TeleportTo(closestEnemy);
        }
    }

    /// <summary>
    /// The jump reference is reset at the new spot and the state set to falling, so the player
    /// drops from there instead of counting a fall from the old height.
    /// </summary>
    public void TeleportTo(Transform enemy)
    {
        target = enemy;
        transform.position = GetPlayerMovePosition(enemy);
        transform.LookAt(new Vector3(enemy.transform.position.x, transform.position.y, enemy.transform.position.z));
        startJumpHeight = transform.position.y;
        jumpState = JumpState.GoingDown;
    }

    /// <summary>
    /// The stand spot lies beside the enemy along the enemy-to-player direction, 2 units beyond its
    /// radius. Enemies with IA use its direction and controller radius at 0.6 of its centre height;
    /// others use the larger horizontal bounds size, 0.375 below the pivot. Example: direction (1,
    /// 0, 0.5), size 3 gives an offset of (5, 0, 2.5).
    /// </summary>
    public Vector3 GetPlayerMovePosition(Transform enemyRef)
    {
        Vector3 dir;
        float rad;
        Vector3 refPos;
        IA enemyAI = enemyRef.GetComponent<IA>();
        if (enemyAI != null)
        {
            dir = enemyAI.Direction3Player();
            rad = enemyAI.charCtrl.radius;
            refPos = enemyRef.position + new Vector3(0, enemyAI.charCtrl.center.y * 0.6f, 0);
        }
        else
        {
            dir = Direction2Player(enemyRef);
            Vector3 enemySize = enemyRef.GetComponent<Collider>().bounds.size;
            rad = (enemySize.x > enemySize.z? enemySize.x : enemySize.z);
            refPos = enemyRef.position + new Vector3(0, -0.375f, 0);
        }
        rad += 2f;
        return refPos + (dir * rad);
    }

    /// <summary>
    /// Same axis scaling as GetDir, but returns zero when either horizontal offset is exactly 0, in
    /// which case GetPlayerMovePosition returns the reference point itself.
    /// </summary>
    private Vector3 Direction2Player(Transform enemyRef)
    {
        Vector3 directionTo = Vector3.zero;
        float dirX = transform.position.x - enemyRef.position.x;
        float dirZ = transform.position.z - enemyRef.position.z;
        if(dirX != 0 && dirZ != 0)
        {
            if(Mathf.Abs(dirX) > Mathf.Abs(dirZ))
            {
                directionTo.x = 1 * (dirX < 0? -1 : 1);
                directionTo.z = Mathf.Abs(dirZ) / Mathf.Abs(dirX) * (dirZ < 0? -1 : 1);
            }
            else
            {
                directionTo.z = 1 * (dirZ < 0? -1 : 1);
                directionTo.x = Mathf.Abs(dirX) / Mathf.Abs(dirZ) * (dirX < 0? -1 : 1);
            }
        }
        return directionTo;
    }

    public void StartCharge() { StartCharge(1); }

    /// <summary>
    /// Outside the DLC this only records the charge type. In the DLC a charge needs an
    /// EnemyAnimationController on the last faced or closest melee target; without one the charge
    /// ends at once via assaultend.
    /// </summary>
    private void StartCharge(int chargeValue)
    {
        if(!pData.IsDlc)
        {
            isCharging = chargeValue;
        }
        else
        {
            chargedEnemy = null;
			closestTarget = lastFacedTarget != null? lastFacedTarget : lvlEnemies.GetClosestEnemy(transform, false, lvlEnemies.maxTargetMeleeDistance, false, false, false, true);
            chargedEnemy = closestTarget != null? closestTarget.GetComponent<EnemyAnimationController>() : null;
            if (chargedEnemy == null)
            {
                ActivateAnimCondition("assaultend");
            }
            else
            {
                isCharging = chargeValue;
                pBehaviour.InstantFadeOut();
            }
        }
    }

    /// <summary>
    /// Type 2 makes ForceStopCharge finish with dive instead of a normal assault end.
    /// </summary>
    public void ChargelikeDive() { StartCharge(IsAnimCondition("deathstate")? 2 : 1); }

    /// <summary>
    /// Outside the DLC the end animation matches the assault variant being played. In the DLC a
    /// type 1 charge against an airborne enemy lifts the player to its height plus 0.5 for an air
    /// combo; otherwise it ends on the ground, and type 2 ends with dive.
    /// </summary>
    public override void ForceStopCharge()
    {
        if (IsCharging())
        {
            if(!pData.IsDlc)
            {
                TransformationForceState((isInState("Base Layer.assault2begin") || isInState("Base Layer.assault2loop"))? "assault2end" : "assaultend");
            }
            else
            {
                if(isCharging == 1)
                {
                    if (chargedEnemy != null && chargedEnemy.OnAir())
                    {
                        charController.Move(Vector3.up * (chargedEnemy.GetYDiff(transform) + 0.5f));
                        jumpState = JumpState.GoingUp;
                        SetConditionState("grounded", false);
                        TransformationForceState("aircombo2");
                    }
                    else
                    {
                        TransformationForceState("assaultend");
                    }
                }
                else if(isCharging == 2)
                {
                    TransformationForceState("dive");
                }
            }
            StopCharge();
        }
    }

    public void StopCharge() { isCharging = 0; }

    public bool IsCharging() { return isCharging > 0; }

    public void StartLauncher() { isLaunching = true; }

    public void StopLauncher() { isLaunching = false; }

    public bool IsLaunching() { return isLaunching; }

    public bool IsInvulnerable
    {
        get { return playerAttr.bIsInvulnerable; }
        set { playerAttr.bIsInvulnerable = value; }
    }

    private void SetLauncherHeight() { camHeightMult = 2f; }

    private void RestoreJumpCamHeight() { camHeightMult = 1f; }

    /// <summary>
    /// Last animation with each name wins. run and land must exist since they are used without a
    /// check; fly, dodgefloor and dodge are optional. Dodge windows keep dodgeSound and otherwise
    /// take dodgeClip, or newClip when there is none.
    /// </summary>
    private void SetStepSounds(AudioClip newClip, AudioClip dodgeClip)
    {
        AnimInfo runAnim = null;
        AnimInfo landAnim = null;
        AnimInfo flyAnim = null;
        AnimInfo dodgeFloorAnim = null;
        AnimInfo dodgeAnim = null;
        foreach(AnimInfo anim in arrAnimInfo)
        {
            if(anim.name == "run")
            {
                runAnim = anim;
            }
            if(anim.name == "land")
            {
                landAnim = anim;
            }
            if(anim.name == "fly")
            {
                flyAnim = anim;
            }
            if(anim.name == "dodgefloor")
            {
                dodgeFloorAnim = anim;
            }
            if(anim.name == "dodge")
            {
                dodgeAnim = anim;
            }
        }
        foreach(SoundAnimWindow sndAnim in runAnim.arrSoundWnds)
        {
            sndAnim.acSound = newClip;
        }
        foreach(SoundAnimWindow sndAnim in landAnim.arrSoundWnds)
        {
            sndAnim.acSound = newClip;
        }
        if(flyAnim != null)
        {
            foreach (SoundAnimWindow sndAnim in flyAnim.arrSoundWnds)
            {
                sndAnim.acSound = newClip;
            }
        }
        if (dodgeFloorAnim != null)
        {
            foreach (SoundAnimWindow sndAnim in dodgeFloorAnim.arrSoundWnds)
            {
                sndAnim.acSound = newClip;
            }
        }
        if (dodgeAnim != null)
        {
            foreach (SoundAnimWindow sndAnim in dodgeAnim.arrSoundWnds)
            {
                if (sndAnim.acSound != dodgeSound)
                {
                    sndAnim.acSound = dodgeClip != null ? dodgeClip : newClip;
                }
            }
        }
    }

    /// <summary>
    /// The controller owns this object: a replacement destroys the previous one, and
    /// OnApplicationQuit destroys the last.
    /// </summary>
    public void SetInputCamPos(GameObject inputCamPosGob)
    {
        if(inputCameraPos != null)
        {
            Destroy(inputCameraPos);
        }
        inputCameraPos = inputCamPosGob;
    }

    private void OnApplicationQuit()
    {
        if(inputCameraPos != null)
        {
            Destroy(inputCameraPos);
        }
    }

    public GameObject GetInputCamPos()
    {
        return inputCameraPos;
    }
	
	public override void Transformation(string forcedAnim, float kiCost, float zeonCost)
    {
        gameObject.GetComponent<PlayerBehaviour>().Transformation(forcedAnim, kiCost, zeonCost);
    }

    /// <summary>
    /// Copies jump, push, camera, targeting and gravity state from the other form so a
    /// transformation continues mid-motion. The cube arrays and inputCameraPos end up shared by
    /// reference. The source's charge is stopped, and RestoreDefaultValues runs last, after
    /// everything is copied.
    /// </summary>
    public void copyJumpState(PlayerAnimationController refAnimCtrl, string forceState)
    {
        collisionFlags = refAnimCtrl.collisionFlags;
        lastAlteredHeight = refAnimCtrl.lastAlteredHeight;
        jumpState = refAnimCtrl.getJumpState();
        inputCameraPos = refAnimCtrl.inputCameraPos;
        camHeightMult = refAnimCtrl.camHeightMult;
        startJumpHeight = refAnimCtrl.startJumpHeight;
        firstJump = refAnimCtrl.firstJump;
        firstJumpHeight = refAnimCtrl.firstJumpHeight;
        inPositionToMove = refAnimCtrl.inPositionToMove;
        pushRef = refAnimCtrl.pushRef;
        pushMov = refAnimCtrl.pushMov;
        verticalSpeed = refAnimCtrl.verticalSpeed;
        minVerticalSpeed = refAnimCtrl.minVerticalSpeed;
        movingObject = refAnimCtrl.movingObject;
        lastGravityH = refAnimCtrl.lastGravityH;
        lastGravityV = refAnimCtrl.lastGravityV;
        lastDizzyPad = refAnimCtrl.lastDizzyPad;
        alternativeRotation = refAnimCtrl.alternativeRotation;
        justJumped = refAnimCtrl.justJumped;
        acumSlow = refAnimCtrl.acumSlow;
        alteredGravityAt = refAnimCtrl.alteredGravityAt;
        gravityMult = refAnimCtrl.gravityMult;
        cubeEnemies1 = refAnimCtrl.cubeEnemies1;
        cubeEnemies2 = refAnimCtrl.cubeEnemies2;
        cubeEnemies3 = refAnimCtrl.cubeEnemies3;
        transformationIsAllowed = refAnimCtrl.transformationIsAllowed;
        SetLastFacedTarget(refAnimCtrl.GetLastFaced());
        animator.SetBool("doubleJDone", refAnimCtrl.animator.GetBool("doubleJDone"));
        animator.SetBool("grounded", refAnimCtrl.animator.GetBool("grounded"));
        animator.SetBool("pushing", refAnimCtrl.animator.GetBool("pushing"));
        animator.SetBool("fall", refAnimCtrl.animator.GetBool("fall"));
        refAnimCtrl.StopCharge();
        RestoreDefaultValues();
    }

    protected override bool TransformationAllowed()
    {
        return allowedSkill0 && transformationIsAllowed;
    }

    public void CanTransform()
    {
        if (pData == null) { pData = PersistentData.FindPersistenData(); }
        if (lvlEnemies == null) { lvlEnemies = LevelEnemies.GetLevelEnemies(); }
        // pData and lvlEnemies are found lazily because this runs from Awake and from outside.
        // Transforming needs the level's permission plus demo mode, the appearance cutscene
        // switch, New Game Plus, or slot -1.
        transformationIsAllowed = (pData.isDemo || pData.Switchs.IsActive(E_PSwitchs.CUTSCENE_ERGOAPPEARS) || pData.IsNewGamePlus || pData.Slot == -1) && lvlEnemies.CanTransform();
    }

    private void SetChargeGravity()
    {
        if (lvlEnemies.chargeHasMassiveGravity) { MassiveGravity(); }
    }

    /// <summary>
    /// Three groups of four slots, stored at pData indexes 0-3, 4-7 and 8-11.
    /// </summary>
    public void LoadSkills()
    {
        //basic skills
        LoadSkill(InventoryManager.neutralSkills, 0);
        LoadSkill(InventoryManager.comboSkills, 4);
        LoadSkill(InventoryManager.airSkills, 8);
    }

    /// <summary>
    /// The first animation of the group supplies the allowed skill list; each stored condition name
    /// is matched in it, and a name with no match is saved back as empty by AssignSkill. A group
    /// with no animation loads nothing.
    /// </summary>
    private void LoadSkill(string[] skillNames, int pDataIndex)
    {
        SkillWindow skillToSet = null;
        AnimInfo skillAnim = null;
        foreach (AnimInfo anim in arrAnimInfo)
        {
            if (NameInArray(skillNames, anim.name))
            {
                skillAnim = anim;
                break;
            }
        }
        if (skillAnim != null)
        {
            for (int skillNum = 0; skillNum < 4; skillNum++)
            {
                string ogCondName = pData.getSkill(skillNum + pDataIndex, playerAttr.isTheBearer);
                skillToSet = GetSkillWindow(ogCondName, skillAnim.allowedSkills);
                AssignSkill(skillNames, skillToSet, skillNum, pDataIndex);
            }
        }
    }

    /// <summary>
    /// Persists the choice, then in every animation of the group makes sure there are four filled
    /// slots and stores a new window built from newSkill, taking its frame range from that
    /// animation's first allowed skill.
    /// </summary>
    public void AssignSkill(string[] skillNames, SkillWindow newSkill, int slot, int pDataIndex)
    {
        int maxSkills = 4;
        pData.setSkill(newSkill != null? newSkill.condition : String.Empty, slot + pDataIndex, playerAttr.isTheBearer);
        foreach (AnimInfo anim in arrAnimInfo)
        {
            if (NameInArray(skillNames, anim.name))
            {
                if (anim.assignedSkills == null) { anim.assignedSkills = new SkillWindow[maxSkills]; }
                if(anim.assignedSkills.Length != maxSkills) { Array.Resize(ref anim.assignedSkills, maxSkills); }
                for(int i = 0; i < anim.assignedSkills.Length; i++)
                {
                    if(anim.assignedSkills[i] == null)
                    {
                        anim.assignedSkills[i] = new SkillWindow();
                    }
                }
                anim.assignedSkills[slot] = new SkillWindow(newSkill);
                if(anim.allowedSkills.Length > 0)
                {
                    anim.assignedSkills[slot].frameRange.onFrame = anim.allowedSkills[0].frameRange.onFrame;
                    anim.assignedSkills[slot].frameRange.offFrame = anim.allowedSkills[0].frameRange.offFrame;
                }
            }
        }
    }
	
	private bool NameInArray(string[] arrayNames, string wantedName)
	{
		foreach(string name in arrayNames)
		{
			if(name == wantedName)
			{
				return true;
			}
		}
		return false;
	}
    /// <summary>
    /// First window with a matching condition, or null.
    /// </summary>
    private SkillWindow GetSkillWindow(string conditionName, SkillWindow[] allowedSkills)
    {
        foreach (SkillWindow anSkill in allowedSkills)
        {
            if (anSkill.condition == conditionName)
            {
                return anSkill;
            }
        }
        return null;
    }
	
	private void ConsumeKiFly()
	{
		// Flying costs 750 ki with the Run sphere, 1000 without. When ki runs out, flying is
		// blocked for 3 s.
		if(!playerAttr.TryConsumeKi(pData.FindSphere(playerAttr.isTheBearer ? ImproveSkill.BRun : ImproveSkill.ERun).nivel > 0? 750f : 1000f)) { speedingAt = Time.time + 3f; }
	}

    private Vector3 TransformToSelfY(Vector3 refPos)
    {
        return new Vector3(refPos.x, transform.position.y, refPos.z);
    }

    /// <summary>
    /// Flying enemies are not turned toward unless they set chargeAlwaysFollows; targets without an
    /// EnemyAnimationController never count as flying.
    /// </summary>
    private bool TargetFly(Transform targetTr)
    {
        EnemyAnimationController ec = targetTr.GetComponent<EnemyAnimationController>();
        if(ec == null) { return false; }
        return ec.flyEnemy  && !ec.chargeAlwaysFollows;
    }

    public override void ResetDoubleJump()
    {
        base.ResetDoubleJump();
        // Keeps the animator's double-jump flag in line with firstJump after the base reset.
        animator.SetBool("doubleJDone", !firstJump);
    }

    public void Skill0State(bool turnOn)
    {
        allowedSkill0 = turnOn;
    }

    /// <summary>
    /// Starts beam charging: power back to 0, endbeam cleared, and the held button recorded for
    /// Update's release check.
    /// </summary>
    protected override void SetBeamState(int skillNumButton)
    {
        chargedButtonPower = 0;
        SetIntState("beampower", chargedButtonPower);
        SetConditionState("endbeam", false);
        chargingButton = skillNumButton;
    }

    /// <summary>
    /// Each call raises beam power by one while the button is held; once released it triggers
    /// endbeam instead.
    /// </summary>
    private void CheckBeam()
    {
        if (chargingButton >= 0)
        {
            SetIntState("beampower", ++chargedButtonPower);
        }
        else
        {
            ActivateAnimCondition("endbeam");
        }
    }

    private void ForceDown()
    {
        jumpState = JumpState.GoingDown;
    }

    /// <summary>
    /// Snapshot from the latest Update; since each Update builds new arrays, a caller keeping one
    /// holds that frame's result.
    /// </summary>
    public EnemyAttributes[] EnemiesInCube1()
    {
        return cubeEnemies1;
    }

    public EnemyAttributes[] EnemiesInCube2()
    {
        return cubeEnemies2;
    }

    public EnemyAttributes[] EnemiesInCube3()
    {
        return cubeEnemies3;
    }

    private void StartDodge()
    {
        // Dodging out of a hurt animation recovers: in the air it also restores camera, jump
        // camera height, double jump and gravity and removes the fall. The recovery effect spawns
        // in both cases, so recuperationEffect must be set.
        if (NameInArray(new string[] { "minorhurt", "hardhurt", "hardhurtfloor", "hardhurtreco1", "hardhurtreco2"}, previousAnim))
        {
            if(jumpState != JumpState.Grounded)
            {
                PlayerBehaviour pBehaviour = GetComponent<PlayerBehaviour>();
                pBehaviour.RestoreCamera();
                RestoreJumpCamHeight();
                pBehaviour.RemoveFall();
                ResetDoubleJump();
                RestoreGravity();
                Disolve temp = GetComponent<Disolve>();
                if (temp != null) { temp.DesapareceLibro(); }
            }
            SpawnEffect(recuperationEffect, GetRefTransform().position, GetRefTransform().rotation * recuperationEffect.transform.rotation, null, false);
        }
    }
}
