/*
 * Drives a boss enemy on top of the IA base class. DoAction turns an action index into animator
 * conditions or a teleport, and CheckCondition turns a condition index (or, through _IsCommand,
 * its enum name) into a yes/no test. Many parameterless private methods here have no caller inside
 * the class; they adjust shared fields such as currKaiser, apocalypseState, state/desiredState,
 * colorState and wantsToBeamTp. Stage changes happen in two steps: IncreaseState raises
 * desiredState, and ActivateState later applies it through SetState. The beam phase runs
 * TeleportBeam, then Teleport2Beam, then BeamPhase/BeamCoro, and finishes in EndBeamPhase.
 */
using UnityEngine;
using System.Collections;
public class BaalHumanIA : IA {
    public InteractArea deathCut;
    public LayerMask chargeLayer;
    public GameObject kaiserPrefab;
    public NcTrailTexture[] trailsRight;
    public NcTrailTexture[] trailsLeft;
    public InteractArea preBeamSequence;
    public Transform beamPos, returnPos, forcedLockPos;
    public GameObject upBeamObj;
    public float[] beamWait;
    public Vector3 upBeamOffset;
    public GameObject rayRemover;
    /// <summary>
    /// Set by TeleportBeam and reported by the Ready2TpBeam condition; only EndBeamPhase clears it.
    /// </summary>
    private bool wantsToBeamTp;
    public GameObject tpEffect;
    public Vector3 tpEffectOffset = new Vector3(0,1.5f,0);
    public float randomTpPos = 5.0f;
    public Transform mapCenter;
    /// <summary>
    /// Time.time before which AoEAvailable stays false; Darkness moves it forward by aoePause.
    /// </summary>
    private float aoeAvailableAt;
    public float aoePause = 11.5f;
    /// <summary>
    /// Current stage. SetState only ever raises it. While desiredState is above it,
    /// WantsMessengerState holds and IsBreakable and canBeInterrupted return false.
    /// </summary>
    private int state;
    private int desiredState;
    public InteractArea changeStateCut;
    public Material[] pilarMaterials;
    public Renderer pilarRenderer;
    public EnemiesWave clonesWave;
    public ParticleSystem[] colorParticles;
    /// <summary>
    /// Magic armor recorded in Start; UpdateState restores it for every stage except 1.
    /// </summary>
    private float origMResist;
    public float stateMArmor = 0.8f;

    /// <summary>
    /// DoAction casts its int argument to this enum, so each member's position is the index a
    /// caller passes; inserting or reordering members shifts every later index.
    /// </summary>
    private enum ActionTypes
    {
        Idle,
        Acercarse,
        Alejarse,
        Combo1,
        Combo2,
        AoE,
        Kaiser,
        RapidBeam,
        SlowBeam,
        Carga,
        MovLateral,
        MovLateralInv,
        Spell,
        JumpPunch,
        TripleJumpPunch,
        TeleportBeam,
        ColumnAttack,
        Skill1,
        Skill2,
        ReturnToCenter,
        DashTp,
        ActivateMessengerState,
    }

    /// <summary>
    /// Indexed by position like ActionTypes, and also matched by name in _IsCommand, so renaming a
    /// member changes which command strings resolve.
    /// </summary>
    private enum ConditionTypes
    {
        Distancia0,
        Distancia1,
        Distancia2,
        Distancia3,
        EnemyClose,
        Vida20Percent,
        Vida50Percent,
        PlayerHardHurt,
        Grounded,
        EnemyInDist0,
        EnemyInDist1,
        EnemyInDist2,
        EnemyInDist3,
        Ready2TpBeam,
        OutsideCombatZone,
        WantsMessengerState,
        Vida5Percent,
        AoEAvailable
    }

    public float minorCounterChance = 0.15f;
    
    /// <summary>
    /// The single live beam instance. destroyingKaiser is true from DestroyKaiser until dieKaiser
    /// finishes, and charging guards StartCharge against starting twice.
    /// </summary>
    protected GameObject currKaiser;
    protected bool destroyingKaiser;
    protected bool charging;

    // Override of the DoAction function
    // It is passed indices of which action to take
    public override bool DoAction(int iAction)
    {
        // Reset on every call, even a rejected one, so only the walking and teleport actions leave
        // a sleep time behind.
        fSleepTime = 0;

        // New actions are accepted only from the idle or walk animator states and outside an
        // action; the false return tells the caller nothing was started.
        if (!(animController.isInState("Base Layer.idle") || animController.isInState("Base Layer.walk")) || bInAction)
            return false;

        // Towards is the default for every action; only Alejarse switches to Against afterwards.
        animController.SetMovementDirection(Movement.Towards);

        switch ((ActionTypes)iAction)
        {
            case ActionTypes.Idle:
                StopMovement();
                fDirection = 0.0f;
                return true;
            case ActionTypes.Acercarse:
                animController.SetConditionState("walk", true);
                fSleepTime = 1.0f;

				return true;
            case ActionTypes.Alejarse:
                animController.SetConditionState("walk", true);
                UpdateDirections(Movement.Against);
                SetDirection(Movement.Against);
                fSleepTime = 1.0f;
				return true;
            case ActionTypes.MovLateral:
                ActivateAnimCondition("movlateral");
                return true;
            case ActionTypes.MovLateralInv:
                ActivateAnimCondition("movlateralmirror");
                return true;
            case ActionTypes.Carga:
                animController.SetConditionState("charge", true);
                return true;
            case ActionTypes.Combo1:
                ActivateAnimCondition("combo1");
                return true;
            case ActionTypes.Combo2:
                ActivateAnimCondition("combo2");
                return true;
            case ActionTypes.AoE:
                ActivateAnimCondition("aoe");
                return true;
            case ActionTypes.Kaiser:
                animController.SetConditionState("beam", true);
                return true;
            case ActionTypes.RapidBeam:
                ActivateAnimCondition("rapidbeam");
                return true;
            case ActionTypes.SlowBeam:
                ActivateAnimCondition("slowbeam");
                return true;
            case ActionTypes.Spell:
                ActivateAnimCondition("spell");
                return true;
            // jumpattack holds the number of punches left, 1 or 3; JumpPunch counts it down.
            case ActionTypes.JumpPunch:
                animController.SetIntState("jumpattack", 1);
                return true;
            case ActionTypes.TripleJumpPunch:
                animController.SetIntState("jumpattack", 3);
                return true;
            case ActionTypes.TeleportBeam:
                animController.SetConditionState("upperTeleport", true);
                return true;
            case ActionTypes.ColumnAttack:
                ActivateAnimCondition("columnattack");
                return true;
            case ActionTypes.Skill1:
                ActivateAnimCondition("skill1");
                return true;
            case ActionTypes.Skill2:
                ActivateAnimCondition("skill2");
                return true;
            // ReturnToCenter and DashTp share BaalBlockTp, and tpToPlayer decides where EndTp
            // lands: false means mapCenter, true means near the target.
            case ActionTypes.ReturnToCenter:
                fSleepTime = 0.75f;
                tpToPlayer = false;
                BaalBlockTp();
                return true;
            case ActionTypes.DashTp:
                fSleepTime = 0.75f;
                tpToPlayer = true;
                BaalBlockTp();
                return true;
            case ActionTypes.ActivateMessengerState:
                ActivateAnimCondition("jumpback");
                return true;
        }
        // An index outside the enum performs nothing.
        return false;
    }

    // Override of the CheckCondition function
    // It is passed indices of which conditions to check
    public override bool CheckCondition(int iCondition)
    {
        // While an action runs, every condition reads false, the health checks included.
        if (bInAction)
			return false;
        switch ((ConditionTypes)iCondition)
        {
            case ConditionTypes.Distancia0:
                return (Distance2Player() < distances[0]);
            case ConditionTypes.Distancia1:
                return (Distance2Player() < distances[1]);
            case ConditionTypes.Distancia2:
                return (Distance2Player() < distances[2]);
            case ConditionTypes.Distancia3:
                return (Distance2Player() < distances[3]);
            case ConditionTypes.Vida20Percent:
                // Clamped01Health is a 0..1 ratio; for example, 0.15 satisfies both Vida20Percent
                // and Vida50Percent but not Vida5Percent.
                return (enemyAttributes.Clamped01Health < 0.2f);
            case ConditionTypes.Vida50Percent:
                return (enemyAttributes.Clamped01Health < 0.5f);
            case ConditionTypes.Vida5Percent:
                return (enemyAttributes.Clamped01Health < 0.05f);
            case ConditionTypes.EnemyClose:
                return lvlEnemies.CheckOtherClose(gameObject);
            case ConditionTypes.PlayerHardHurt:
                return (lvlEnemies.playerHardHurt());
            case ConditionTypes.Grounded:
                return charCtrl.isGrounded;
            case ConditionTypes.EnemyInDist0:
                return EnemyInDistance(distances[0]);
            case ConditionTypes.EnemyInDist1:
                return EnemyInDistance(distances[1]);
            case ConditionTypes.EnemyInDist2:
                return EnemyInDistance(distances[2]);
            case ConditionTypes.EnemyInDist3:
                return EnemyInDistance(distances[3]);
            case ConditionTypes.Ready2TpBeam:
                return wantsToBeamTp;
            case ConditionTypes.OutsideCombatZone:
                // A fixed radius of 187 units around mapCenter; without a mapCenter the boss never
                // counts as outside.
                return (mapCenter != null ? Vector3.Distance(transform.position, mapCenter.position) > 187.0f : false);
            case ConditionTypes.WantsMessengerState:
                return desiredState > state;
            case ConditionTypes.AoEAvailable:
                return Time.time > aoeAvailableAt;
        }

        return false;
    }

    // Override of the _IsCommand function
    protected override bool _IsCommand(string sCommand, bool useOnPressAndRelease)
    {
        // Checks for the first match in 'ConditionTypes'
        foreach (ConditionTypes condition in System.Enum.GetValues(typeof(ConditionTypes)))
        {
            if (condition.ToString() == sCommand)
                return CheckCondition((int)condition);
        }
        return false;
    }

    public override void StopMovement()
    {
        animController.SetConditionState("walk", false);
    }


    public override void Start()
    {
        // In the scene named "Loading" nothing is initialised or registered, and the AI loop is
        // never started.
        if (Application.loadedLevelName == "Loading")
            return;
        base.Start();
        SpawnEffect();
        lvlEnemies.AddEnemy(gameObject, enemyAttributes.SubWave);
        bInAction = false;
        // Captured before any UpdateState can replace mArmor with stateMArmor.
        origMResist = enemyAttributes.mArmor;
        StartIALoop();
    }

    /// <summary>
    /// Re-triggers spawn every frame until the animator leaves idle, then waits for it to return to
    /// idle plus one more frame before starting the AI loop.
    /// </summary>
    public IEnumerator Aparece()
    {
        do
        {
            ActivateAnimCondition("spawn"); yield return 0;
        } while (animController.isInState("Base Layer.idle"));
        do { yield return 0; } while (!animController.isInState("Base Layer.idle"));
        yield return null;
        StartIALoop();
    }

    /// <summary>
    /// Dying reuses Action_HardHurt, which plays the death effect once it sees IsDead; bInAction
    /// stays true, so no further actions are accepted.
    /// </summary>
    protected override void StartDead()
    {
        base.StartDead();
        trailoff();
        bInAction = true;
        CanControl = false;
        StopCoroutine("Action_LauncherHurt");
        StopCoroutine("Action_HarAirHurt");
        StartCoroutine(Action_HardHurt());
    }

    #region Reacciones a golpes

    protected override void HardHurt()
    {
        bInAction = true;
        // An airborne hard hit speeds up gravity so the boss lands, while an airborne minor hit
        // slows gravity instead.
        if (!animController.IsGrounded)
            animController.SpeedUpGravity();
        StartCoroutine(Action_HardHurt());
    }

    void JumpPunch()
    {
        // Counts the remaining punches down, for example 3 → 2 → 1 → 0.
        animController.SetIntState("jumpattack", animController.GetInt("jumpattack") - 1);
    }

    protected override void MinorHurt()
    {
        // A minor hit does not set bInAction, so the boss can act again once the animation returns
        // to idle or walk.
        if (animController.IsGrounded)
            ForceAnimCondition("minorhurt");
        else
        {
            animController.SlowGravity();
        }
    }

    protected override void LauncherHurt()
    {
        HardHurt();
    }


    /// <summary>
    /// Turns off enemy collisions, forces hardhurt and waits for the animator to enter that state.
    /// If dead, it waits deathEffectWait, plays the death effect and starts DropSoulsNDie, but
    /// still waits for hardhurt to end. Only a living boss gets bInAction and collisions back.
    /// </summary>
    public IEnumerator Action_HardHurt()
    {
        CollideWithEnemies = false;
        ForceAnimCondition("hardhurt");
        do { yield return 0; } while (!animController.isInState("Base Layer.hardhurt"));
        if (enemyAttributes.IsDead)
        {
            yield return new WaitForSeconds(deathEffectWait);
            UseDeathEffect();
            StartCoroutine(DropSoulsNDie());
        }
        do { yield return 0; } while (animController.isInState("Base Layer.hardhurt"));
        if (!enemyAttributes.IsDead)
        {
            bInAction = false;
            CollideWithEnemies = true;
        }
    }

    #endregion

    #region Muerte

    /// <summary>
    /// Waits a frame, drops the tag and tells every trail to destroy itself; a missing receiver is
    /// tolerated. After afterEffectDeathIn, a boss also enables rayRemover and the death cutscene
    /// before leaving lvlEnemies.
    /// </summary>
    public override IEnumerator OnDeath()
    {
        yield return 0;
        CollideWithEnemies = false;
        tag = "Untagged";

        foreach (GameObject trail in trailGob)
        {
            trail.SendMessage("DestroyThis", SendMessageOptions.DontRequireReceiver);
        }

        yield return new WaitForSeconds(afterEffectDeathIn);
        if (enemyAttributes.isBoss)
        {
            rayRemover.SetActive(true);
            deathCut.ActivateCutscene();
        }
        lvlEnemies.RemoveEnemy(gameObject);
    }

	#endregion

    /// <summary>
    /// Any hit cancels a pending teleport placement, fades out a running beam and ends a charge.
    /// </summary>
    protected override void OnHit()
    {
        base.OnHit();
        tpPlace = TeleportPlace.None;
        DestroyKaiser();
        StopCharge();
    }

    #region Uso de habilidades

    public float chargeDuration = 2.0f;

    /// <summary>
    /// Started by string name so that StopCharge can stop it with StopCoroutine(string).
    /// </summary>
    void StartCharge()
    {
        if (!charging)
        {
            charging = true;
            StartCoroutine("ChargeCoro");
        }
    }

    /// <summary>
    /// Ends the charge automatically after chargeDuration, 2 s by default.
    /// </summary>
    IEnumerator ChargeCoro()
    {
        yield return new WaitForSeconds(chargeDuration);
        StopCharge();
    }

    /// <summary>
    /// Also clears the animator's charge condition; called with no charge running, it just resets
    /// the flags.
    /// </summary>
    void StopCharge()
    {
        StopCoroutine("ChargeCoro");
        animController.SetConditionState("charge", false);
        charging = false;
    }

    void StartKaiser()
    {
        // A beam that is still fading is destroyed at once so a new one can spawn; a live beam
        // that is not fading blocks a new one.
        if (destroyingKaiser)
        {
            StopCoroutine("dieKaiser");
            Destroy(currKaiser);
            currKaiser = null;
            destroyingKaiser = false;
        }

        if (currKaiser == null)
        {
            StartCoroutine("UseKaiser");
        }
    }

    void StartKaiserFollow()
    {
        if (destroyingKaiser)
        {
            StopCoroutine("dieKaiser");
            Destroy(currKaiser);
            currKaiser = null;
            destroyingKaiser = false;
        }

        if (currKaiser == null)
        {
            StartCoroutine("UseKaiserFollow");
        }
    }

    public float kaiserDuration = 3.0f;
    public float kaiserSpeed = 5.0f;
    public float kaiserDestroyWait = 1.2f;
    public float kaiserWaitBeforeRotation = 0.5f;

    /// <summary>
    /// Spawns the beam 2.5 up and 1 forward in local space, turned -90° around Y and parented so it
    /// turns with the boss. The turn sign is chosen once: relativePos points from the target to the
    /// boss, and if it lies nearer transform.right the rate is negated. endsAt is counted from the
    /// spawn, so the wait counts toward the duration: with 3 s and 0.5 s the boss rotates for about
    /// 2.5 s.
    /// </summary>
    IEnumerator UseKaiser()
    {
        Quaternion rotateToTarget = Quaternion.identity;
        rotateToTarget.eulerAngles = new Vector3(0.0f, -90.0f, 0.0f);
        currKaiser = (GameObject)Instantiate(kaiserPrefab, 
            transform.position + transform.TransformDirection(new Vector3(0, 2.5f, 1.0f)), transform.rotation * rotateToTarget);
        currKaiser.transform.parent = gameObject.transform;
        float endsAt = Time.time + kaiserDuration;
        Vector3 relativePos = transform.position - target.transform.position;
        relativePos.y = 0.0f;
        relativePos.Normalize();
        Quaternion rotationToPlayer = Quaternion.LookRotation(relativePos, Vector3.up);
        Vector3 normalizedEuler = rotationToPlayer.eulerAngles.normalized;
        if (Vector3.Distance(relativePos, transform.right) < Vector3.Distance(relativePos, -transform.right))
        {
            normalizedEuler *= -1.0f;
        }
        yield return new WaitForSeconds(kaiserWaitBeforeRotation);
        animController.SetDirection(Vector3.zero, Movement.None);
        while (Time.time < endsAt)
        {
            transform.Rotate(new Vector3(0, normalizedEuler.y, 0) * kaiserSpeed * Time.deltaTime);
            yield return 0;
        }
        // Only the animator condition is cleared here; the beam object stays until DestroyKaiser.
        animController.SetConditionState("beam", false);
    }

    /// <summary>
    /// Like UseKaiser, but the direction is recomputed every frame. The rotation snaps with LookAt
    /// at the boss's own height once this frame's step would overshoot the remaining yaw
    /// difference.
    /// </summary>
    IEnumerator UseKaiserFollow()
    {
        Quaternion rotateToTarget = Quaternion.identity;
        rotateToTarget.eulerAngles = new Vector3(0.0f, 269.67f, 0.0f);
        currKaiser = (GameObject)Instantiate(kaiserPrefab,
            transform.position + transform.TransformDirection(new Vector3(0, 2.5f, 1.0f)), transform.rotation * rotateToTarget);
        currKaiser.transform.parent = gameObject.transform;
        float endsAt = Time.time + kaiserDuration;
        yield return new WaitForSeconds(kaiserWaitBeforeRotation);
        animController.SetDirection(Vector3.zero, Movement.None);

        while (Time.time < endsAt)
        {
            Vector3 relativePos = transform.position - target.transform.position;
            relativePos.y = 0.0f;
            relativePos.Normalize();
            Quaternion rotationToPlayer = Quaternion.LookRotation(relativePos, Vector3.up);
            Vector3 normalizedEuler = rotationToPlayer.eulerAngles.normalized;

            if (Vector3.Distance(relativePos, transform.right) < Vector3.Distance(relativePos, -transform.right))
            {
                normalizedEuler *= -1.0f;
            }

            // No rotation is applied when the boss already faces the target exactly.
            if (relativePos*-1.0f != transform.forward)
            {
                Vector3 negativeRelative = relativePos * -1.0f;
                Quaternion test = new Quaternion();
                test.eulerAngles = negativeRelative;
                float deltaTime = Time.deltaTime;
                Vector3 toRotate = new Vector3(0, normalizedEuler.y, 0) * kaiserSpeed * deltaTime;
                if (Mathf.Abs(toRotate.y) > Mathf.Abs(transform.rotation.eulerAngles.y - Quaternion.LookRotation(negativeRelative, Vector3.up).eulerAngles.y))
                {
                    transform.LookAt(new Vector3(target.transform.position.x, transform.position.y, target.transform.position.z));
                }
                else
                {
                    transform.Rotate(toRotate);
                }
            }

            yield return 0;
        }
        animController.SetConditionState("beam", false);
    }

    /// <summary>
    /// Does nothing without a beam. Otherwise it stops both rotation coroutines by name, clears the
    /// beam condition and starts the fade.
    /// </summary>
    void DestroyKaiser()
    {
        if (currKaiser != null)
        {
            destroyingKaiser = true;
            StopCoroutine("UseKaiser");
            StopCoroutine("UseKaiserFollow");
            animController.SetConditionState("beam", false);
            StartCoroutine("dieKaiser");
        }
    }

    IEnumerator dieKaiser()
    {
        // Detached so the beam stays in place while the boss moves; its emitters stop and its
        // colliders are disabled before the delayed Destroy.
        currKaiser.transform.parent = null;
        foreach (ParticleEmitter emitter in currKaiser.GetComponentsInChildren<ParticleEmitter>())
        {
            emitter.emit = false;
        }
        foreach (Collider coll in currKaiser.GetComponentsInChildren<Collider>())
        {
            coll.enabled = false;
        }
        yield return new WaitForSeconds(kaiserDestroyWait);
        // currKaiser is not set to null, but Unity's overloaded == treats a destroyed object as
        // null, so StartKaiser can spawn again.
        Destroy(currKaiser);
        destroyingKaiser = false;
    }

    void CheckCounter()
    {
        // Random.Range(0,1) on floats includes both ends; with counterChance 0.3 about 30% of
        // calls trigger a counter.
        if (!IsDead() && Random.Range(0.0f, 1.0f) <= counterChance)
            ActivateAnimCondition("counter");
    }


    void CheckMinorCounter()
    {
        // Also requires the player to be within distances[0]; the default chance is 0.15.
        if (!IsDead() && Random.Range(0.0f, 1.0f) <= minorCounterChance && Distance2Player() < distances[0])
        {
            ActivateAnimCondition("counter");
        }
    }

    #endregion

    #region Apocalipsis
    /// <summary>
    /// 0 = normal, 1 = transitioning, 2 = dark. Darkness acts only from 0 and Lightness only from
    /// 2, so calls made during a transition are ignored.
    /// </summary>
    protected int apocalypseState;
    public float apocalypseDurationIn = 1.0f,apocalypseDurationOut = 0.5f;
    void Darkness()
    {
        if (apocalypseState == 0)
        {
            // The AoE cooldown starts here: Darkness at Time 40 makes AoE available after 51.5
            // with the default pause.
            aoeAvailableAt = Time.time + aoePause;
            apocalypseState = 1;
            mouseCam.gameObject.SendMessage("ApocalypseEffect", apocalypseDurationIn);
            StartCoroutine("WaitApocalypse", 2);
        }
    }

    void Lightness()
    {
        if (apocalypseState == 2)
        {
            apocalypseState = 1;
            // The two ApocalypseEffect calls differ only in the sign of the duration.
            mouseCam.gameObject.SendMessage("ApocalypseEffect", -apocalypseDurationOut);
            StartCoroutine("WaitApocalypse", 0);
        }
    }

    IEnumerator WaitApocalypse(int newState)
    {
        // Waits the in or out duration that matches the target state, then settles apocalypseState
        // to it.
        yield return new WaitForSeconds(newState == 0 ? apocalypseDurationOut : apocalypseDurationIn);
        apocalypseState = newState;
    }

	#endregion

    #region Garras de la derecha
    /// <summary>
    /// Applied as the trail tip size each time a set of claws is turned on.
    /// </summary>
    public float clawSize = 2.0f;
    void RightClawsOn()
    {
        foreach (NcTrailTexture trail in trailsRight)
        {
            trail.m_fTipSize = clawSize;
            trail.InitTrailObject();
        }
    }

    void RightClawsOff()
    {
        foreach (NcTrailTexture trail in trailsRight)
        {
            trail.OnDisable();
        }
    }
	#endregion

	#region Garras de la izquierda
    void LeftClawsOn()
    {
        foreach (NcTrailTexture trail in trailsLeft)
        {
            trail.m_fTipSize = clawSize;
            trail.InitTrailObject();
        }
    }

    void LeftClawsOff()
    {
        foreach (NcTrailTexture trail in trailsLeft)
        {
            trail.OnDisable();
        }
    }

	#endregion

    void ActivateGob()
    {
        gameObject.SetActive(true);
    }

    void IncreaseState()
    {
        // Only records the wish; the stage itself changes when ActivateState runs.
        ++desiredState;
    }

    private void SetState(int i)
    {
        // Lower or equal stages are ignored. State i uses pilarMaterials[i - 1], so stage 1 takes
        // element 0 and the array needs at least i entries.
        if (i > state)
        {
            state = i;
            pilarRenderer.material = pilarMaterials[i - 1];
            // A clones wave that is still running is killed when the stage rises.
            if (clonesWave.bStarted && !clonesWave.IsFinished)
            {
                lvlEnemies.KillAllEnemies(clonesWave);
            }
            // The change-state cutscene starts only if it is not already in use, and lvlEnemies'
            // target is cleared first.
            if (!changeStateCut.UsingItem)
            {
                lvlEnemies.SetTarget(null);
                changeStateCut.ActivateCutscene();
            }
        }
    }

    void ActivateState()
    {
        SetState(desiredState);
    }

    public float beamPhaseDuration = 15.0f;
    /// <summary>
    /// Holds bInAction, waits for the pre-beam cutscene to start and then to end, and then spawns
    /// upBeamObj after each beamWait entry in turn. With {1,2} spawns come at 1, 3, 4, 6 s. The
    /// time check follows each spawn, so a wait started before beamPhaseDuration still ends in one
    /// more spawn. beamWait must not be empty.
    /// </summary>
    IEnumerator BeamCoro()
    {
        bInAction = true;
        while (!preBeamSequence.UsingItem)
        {
            yield return 0;
        }

        while (preBeamSequence.UsingItem)
        {
            yield return 0;
        }
        float initTime = Time.time;
        int orderBeam = 0;
        do
        {
            yield return new WaitForSeconds(beamWait[orderBeam]);
            if (upBeamObj != null)
                animController.SpawnEffect(upBeamObj, transform.position + transform.TransformDirection(upBeamOffset), transform.rotation * upBeamObj.transform.rotation, null, true);
            orderBeam++;
            if (orderBeam >= beamWait.Length)
                orderBeam = 0;
        } while (initTime + beamPhaseDuration > Time.time);
        animController.SetConditionState("upperTeleport", false);
    }

    void RepositionBaal() 
    {
        transform.position = returnPos.position;
        transform.rotation = returnPos.rotation;
    }

    public void BeamPhase()
    {
        // Locks the camera onto forcedLockPos. Restarting the coroutine by name keeps only one
        // BeamCoro running.
        lvlEnemies.forcedSecondaryCamTarget = forcedLockPos;
        mouseCam.HardLock(true);
        mouseCam.DefaultRotSpeed();
        StopCoroutine("BeamCoro");
        StartCoroutine("BeamCoro");
    }

    public void EndBeamPhase()
    {
        // The secondary camera target is cleared only if it is still the one BeamPhase set.
        if (lvlEnemies.forcedSecondaryCamTarget == forcedLockPos)
        {
            lvlEnemies.forcedSecondaryCamTarget = null;
        }
        mouseCam.HardLock(false);
        mouseCam.DefaultRotSpeed();
        animController.SetConditionState("upperTeleport", false);
        wantsToBeamTp = false;
        StopCoroutine("BeamCoro");
        bInAction = false;
    }

    public void Teleport2Beam()
    {
        // The upperTeleport condition picks the direction: while it is set, the pre-beam cutscene
        // starts and the boss moves to beamPos; once cleared, the phase ends and the boss moves to
        // returnPos.
        bool toBeam = animController.IsAnimCondition("upperTeleport");
        if (toBeam)
        {
            lvlEnemies.SetTarget(null);
            preBeamSequence.ActivateCutscene();
        }
        else
        {
            EndBeamPhase();
        }
        Transform destination = toBeam ? beamPos : returnPos;
        transform.position = destination.position;
        transform.rotation = destination.rotation;
    }

    public override bool IsInvulnerable()
    {
        return enemyAttributes.bIsInvulnerable || enemyAttributes.temporalInvulnerability;
    }

    public override bool IsBreakable
    {
        // The boss cannot be broken or interrupted while a stage change is pending.
        get { return base.IsBreakable && !(desiredState > state); }
    }

    protected override bool canBeInterrupted()
    {
        return base.canBeInterrupted() && !(desiredState > state);
    }

    void UpdateState()
    {
        // Stage n selects secondary AI n - 1, for example stage 2 → index 1; stage 0 leaves it
        // unchanged.
        if (state > 0)
        {
            SetSecondaryIA(state - 1);
        }
        // Ends the cut state begun by OnCut, giving back control and vulnerability.
        CutOver();
        enemyAttributes.mArmor = state == 1 ? stateMArmor : origMResist;
        // Only stage 3 shows the color particles and starts the cycle at 0; every other stage
        // turns the cycle off.
        if (state == 3)
        {
            colorState = 0;
            foreach (ParticleSystem system in colorParticles)
            {
                system.gameObject.SetActive(true);
            }
        }
        else
        {
            colorState = -1;
        }
        UpdateColorParticles();
    }

    void CheckMalekithWave()
    {
        // The clones wave is entered only in stage 5.
        if (state == 5)
        {
            clonesWave.OnInsiderEnter();
        }
    }

    void TeleportBeam()
    {
        wantsToBeamTp = true;
    }

    /// <summary>
    /// -1 means the color cycle is off; otherwise it is an index into colorParticles.
    /// </summary>
    int colorState = -1;

    void ChangeColor()
    {
        if (colorState != -1)
        {
            // Wraps around: with three systems, 0 → 1 → 2 → 0.
            ++colorState;
            if (colorState >= colorParticles.Length)
                colorState = 0;
            UpdateColorParticles();
        }
    }

    void UpdateColorParticles()
    {
        if (colorState > -1)
        {
            for (int i = 0; i < colorParticles.Length; ++i)
            {
                // Only the selected system emits.
                colorParticles[i].enableEmission = (i == colorState);
            }
        }
        // Offset by one, so -1 maps to enum value 0 and colorState 0 maps to value 1.
        vulnerableToChar = (PlayableCharacters)(colorState + 1);
    }

    void OnCut()
    {
        // Hides the color particles and makes the boss temporarily invulnerable and busy until
        // CutOver, called from UpdateState.
        foreach (ParticleSystem system in colorParticles)
        {
            system.gameObject.SetActive(false);
        }
        SetCutState(true);
    }

    void CutOver()
    {
        SetCutState(false);
    }

    void SetCutState(bool inCut)
    {
        enemyAttributes.temporalInvulnerability = inCut;
        bInAction = inCut;
    }

    /// <summary>
    /// Read by EndTp; set by DashTp (true) and ReturnToCenter (false).
    /// </summary>
    bool tpToPlayer = true;

    /// <summary>
    /// Plays the departure effect, takes away control, turns invulnerable, fades out, stops walking
    /// and forces the dash state; EndTp undoes the control and invulnerability.
    /// </summary>
    void BaalBlockTp()
    {

        if (tpEffect != null)
        {
            Instantiate(tpEffect, transform.position + tpEffectOffset, transform.rotation);
        }
        CanControl = false;
        SetInvulnerable(true);
        InstantFadeOut();
        StopMovement();
        animController.TransformationForceState("dash");
    }

    void EndTp()
    {
        Vector3 fwd = mouseCam.transform.forward;
        fwd.y = 0;
        // Aims 3 × randomTpPos along the flattened camera forward from the target, then adds
        // 0..randomTpPos on X and Z with Y from GetInitialY. With 5, that is about 15 units ahead
        // plus up to 5 on each axis. ReturnToCenter goes to mapCenter instead when one is set.
        Vector3 pos = target.transform.position + fwd * (randomTpPos*3.0f);
        Vector3 desiredPos = tpToPlayer || mapCenter == null ? new Vector3(pos.x + Random.Range(0, randomTpPos), animController.GetInitialY(), pos.z + Random.Range(0, randomTpPos)) : mapCenter.position;
        transform.position = desiredPos;
        if (tpEffect != null)
        {
            Instantiate(tpEffect, transform.position + tpEffectOffset, transform.rotation);
        }
        CanControl = true;
        SetInvulnerable(false);
    }

    void FarCamera10()
    {
        // Pulls the camera to distance 9 over 0.75 s and restores OrigDistance 10 s later through
        // Invoke.
        mouseCam.DistanceCamIn(9.0f, 0.75f);
        Invoke("FarCameraDone", 10.0f);
    }

    void FarCameraDone()
    {
        mouseCam.DistanceCamIn(mouseCam.OrigDistance, 0.75f);
    }
}
