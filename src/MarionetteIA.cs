/*
 * Controls a spawning, flying, teleporting enemy by turning the integer action and condition codes
 * of its IA base into animator flags, fly heights, teleport targets and a spinning attack object.
 * DoAction and CheckCondition are the two entry points, and _IsCommand maps a condition's name
 * onto CheckCondition. Start runs Aparece, which waits for the spawn animation to play and return
 * to idle before it starts the AI loop. The spinning attack shares currKaiser and destroyingKaiser
 * across its start, spin and fade routines. When weakCore is set, isWeak and coreInstance drive a
 * weak phase that the magic shield toggles. Several parameterless methods such as CheckWeak,
 * StartKaiser and ParticlesOff are not called inside the class.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0618

public class MarionetteIA : IA
{
    /// <summary>
    /// DoAction casts its integer straight to this enum, so member order is the external code: Idle
    /// is 0, RotarInv 23, ChargeSpell 27. Inserting or reordering members changes what every
    /// caller's number means.
    /// </summary>
    enum ActionTypes
    {
        Idle,
        Acercarse,
        Alejarse,
        Combo1,
        Carga,
        Rotar,
        JumpBack,
        Taunt,
        Kick,
        PunchGround,
        MagicBeam,
        VerticalSlash,
        Block,
        AlturaInicial,
        AlturaInicialPlus,
        AlturaPlayer,
        AlturaPlayerPlus,
        TeleportRandom,
        TeleportFarest,
        TeleportNearest,
        DivingPunch,
        Kaiser,
        FloatMagic,
        RotarInv,
        RunAcercarse,
        RunAlejarse,
        Respawn,
        ChargeSpell,
    };

    /// <summary>
    /// CheckCondition casts to this enum and _IsCommand matches member names as text, so both order
    /// and spelling are part of the contract (Grounded is 9, StickyOnPlayer 16). Distancia0 to
    /// Distancia3 and EnemyInDist0 to EnemyInDist3 read distances[0] to distances[3].
    /// </summary>
    enum ConditionTypes
    {
        Distancia0,
        Distancia1,
        Distancia2,
        Distancia3,
        EnemyClose,
        PocaVida,
        PlayerHardHurt,
        AlturaBaja,
        AlturaPlus,
        Grounded,
        EnemyInDist0,
        EnemyInDist1,
        EnemyInDist2,
        EnemyInDist3,
        FarFromStart,
        WeakState,
        StickyOnPlayer,
    };

    /// <summary>
    /// Chooses the spawn trigger in Aparece: spawntype1 when set, spawntype2 otherwise.
    /// </summary>
    public bool isNinja;
    public bool isGayFly;

    /// <summary>
    /// Instantiated by UseKaiser and UseKaiserFollow and parented to this enemy so it turns with
    /// it.
    /// </summary>
    public GameObject kaiserPrefab;
    public bool shakeCameraOnDead;
    /// <summary>
    /// Live spin-attack instance; StartKaiser and StartKaiserFollow spawn a new one only while this
    /// is null, and destroyingKaiser stays true while dieKaiser fades it out.
    /// </summary>
    protected GameObject currKaiser;
    protected bool destroyingKaiser;

    /// <summary>
    /// endsAt is computed before the kaiserWaitBeforeRotation delay, so the actual spinning lasts
    /// the difference: with defaults 3 - 0.5 = 2.5 seconds.
    /// </summary>
    public float kaiserDuration = 3;
    public float kaiserSpeed = 5;
    public float kaiserDestroyWait = 1.2f;
    public float kaiserWaitBeforeRotation = 0.5f;

    /// <summary>
    /// Replaces the zero sleep time that DoAction sets for every action, but only for MagicBeam.
    /// </summary>
    public float sleepTimeMagicBeam = 2;

    public MarionetteBomb bomb;

    public Collider fireCollider;
    public bool disableFireOnDeath;
    public ParticleSystem[] fireParticles;
    /// <summary>
    /// When set, physical vulnerability follows the fire state: Start turns it off, and
    /// SetFireParticles sets it to the opposite of the fire flag.
    /// </summary>
    public bool invul2PhysicalWithMagicShield;


    /// <summary>
    /// Template for the weak-point object; its presence switches StartDead, MagicShieldEffects and
    /// SetFireParticles to core handling, and coreInstance holds the clone.
    /// </summary>
    public GameObject weakCore;
    GameObject coreInstance;
    public bool launcherIsHardHurt;
    public GameObject[] ojos;

    /// <summary>
    /// Captured in Start; WeakMinibarPosCoro blends the health bar between this and weakMinibarPos.
    /// </summary>
    Vector3 origMinibarPos;
    public Vector3 weakMinibarPos = new Vector3(0, 3.4f, 0);
    bool isWeak;

    /// <summary>
    /// Refuses any action unless the animator sits in one of the listed locomotion or weak states
    /// and no action runs. fSleepTime is zeroed first, so rejected and instant actions add no wait;
    /// only movement and MagicBeam set one.
    /// </summary>
    public override bool DoAction(int iAction)
    {
        fSleepTime = 0;
        // && binds tighter than ||, so bInAction being true rejects the call whatever state the
        // animator is in.
        if (!animController.isInState("Base Layer.idle")
        && !animController.isInState("Base Layer.walk")
        && !animController.isInState("Base Layer.movlateral")
        && !animController.isInState("Base Layer.movlateralmirror")
        && !animController.isInState("Base Layer.run")
        && !animController.isInState("Base Layer.weak")
        || bInAction) return(false);

        // Default heading is toward the player; the retreat branch overrides it below.
        animController.SetMovementDirection(Movement.Towards);


        switch ((ActionTypes)iAction)
        {
            case ActionTypes.Idle:
                StopMovement();
                break;
            case ActionTypes.Combo1:
                ActivateAnimCondition("combo1");
                break;
            case ActionTypes.Acercarse:
            case ActionTypes.RunAcercarse:

                // Strafe flags are cleared so walk or run never combines with lateral movement.
                animController.SetConditionState("movlateral", false);
                animController.SetConditionState("movlateralmirror", false);
                if ((ActionTypes)iAction == ActionTypes.Acercarse)
                {
                    animController.SetConditionState("walk", true);
                    animController.SetConditionState("run", false);
                }
                else
                {
                    animController.SetConditionState("walk", false);
                    animController.SetConditionState("run", true);

                }
                fSleepTime = 1;
                break;
            case ActionTypes.RunAlejarse:
            case ActionTypes.Alejarse:

                animController.SetConditionState("movlateral", false);
                animController.SetConditionState("movlateralmirror", false);

                if ((ActionTypes)iAction == ActionTypes.Alejarse)
                {
                    animController.SetConditionState("walk", true);
                    animController.SetConditionState("run", false);
                }
                else
                {
                    animController.SetConditionState("walk", false);
                    animController.SetConditionState("run", true);

                }


                // Reversing the direction is what turns the same walk and run flags into
                // retreating.
                UpdateDirections(Movement.Against);
                SetDirection(Movement.Against);
				fSleepTime = 1;

			
                break;

            case ActionTypes.Rotar:
            case ActionTypes.RotarInv:
                animController.SetConditionState("walk", false);
                animController.SetConditionState("run", false);
                animController.SetConditionState("movlateralmirror", false);
                animController.SetConditionState("movlateral", false);

                // Both strafe flags were cleared above, so exactly one is set here: the mirrored
                // one for RotarInv.
                if ((ActionTypes)iAction == ActionTypes.RotarInv)
                    animController.SetConditionState("movlateralmirror", true);
                else
                    animController.SetConditionState("movlateral", true);


                fSleepTime = 2;
                break;
            case ActionTypes.Carga:
                animController.ActivateAnimCondition("dashattack");

                break;
            case ActionTypes.JumpBack:
                ActivateAnimCondition("jumpback");
                break;
            case ActionTypes.Taunt:
                ActivateAnimCondition("taunt");
                break;
            case ActionTypes.Kick:
                ActivateAnimCondition("kick");
                break;
            case ActionTypes.PunchGround:
                ActivateAnimCondition("punchground");
                break;
            case ActionTypes.MagicBeam:
                fSleepTime = sleepTimeMagicBeam;
                ActivateAnimCondition("magicbeam");
                break;
            case ActionTypes.VerticalSlash:
                ActivateAnimCondition("verticalslash");
                break;
            case ActionTypes.Block:
                ActivateAnimCondition("block");
                break;
            case ActionTypes.AlturaInicial:
                animController.SetFly(FlyPosition.Altura_Inicial);
                break;
            case ActionTypes.AlturaInicialPlus:
                animController.SetFly(FlyPosition.Altura_InicialPlus);
                break;
            case ActionTypes.AlturaPlayer:
                animController.SetFly(FlyPosition.Altura_Jugador);
                break;
            case ActionTypes.AlturaPlayerPlus:
                animController.SetFly(FlyPosition.Altura_JugadorPlus);
                break;
            // tpPlace is stored before the trigger so the teleport reads the chosen kind of point;
            // OnHit later resets it to None.
            case ActionTypes.TeleportRandom:
                tpPlace = TeleportPlace.RandomPoint;
                ActivateAnimCondition("teleport");
                break;
            case ActionTypes.TeleportNearest:
                tpPlace = TeleportPlace.NearestPoint;
                ActivateAnimCondition("teleport");
                break;
            case ActionTypes.TeleportFarest:
                tpPlace = TeleportPlace.FarestPoint;
                ActivateAnimCondition("teleport");
                break;
            // Fires both triggers; the DivingPunch method below moves the enemy 7 units above the
            // target.
            case ActionTypes.DivingPunch:
                ActivateAnimCondition("divingpunch");
                ActivateAnimCondition("teleport");
                break;
            case ActionTypes.Kaiser:
                ActivateAnimCondition("kaiser");
                break;
            // shouldRespawn is set before the despawn trigger so the flag is already in place when
            // despawn plays.
            case ActionTypes.Respawn:
                shouldRespawn = true;
                ActivateAnimCondition("despawn");
                break;

            case ActionTypes.FloatMagic:
                ActivateAnimCondition("floatmagicfull");
                break;
            case ActionTypes.ChargeSpell:
                ActivateAnimCondition("flyspell");
                break;
            // Unknown codes report false so the caller treats the action as not performed.
            default:
                return(false);
        }

        return(true);
    }

    /// <summary>
    /// Every condition reads false while an action runs, even one that would otherwise hold.
    /// </summary>
    public override bool CheckCondition(int iCondition)
    {
        if (bInAction) return(false);

        switch ((ConditionTypes)iCondition)
        {
            case ConditionTypes.Distancia0:
                // Strict less-than: with distances[0] = 3, a player at exactly 3.0 does not
                // qualify.
                return(Distance2Player() < distances[0]);
            case ConditionTypes.Distancia1:
                return(Distance2Player() < distances[1]);
            case ConditionTypes.Distancia2:
                return(Distance2Player() < distances[2]);
            case ConditionTypes.Distancia3:
                return(Distance2Player() < distances[3]);
            case ConditionTypes.PocaVida:
                // True below half health, for example at 0.49 but not at 0.5.
                return(enemyAttributes.Clamped01Health < 0.5f);

            case ConditionTypes.EnemyClose:
                return(lvlEnemies.CheckOtherClose(this.gameObject));

            case ConditionTypes.PlayerHardHurt:
                return(lvlEnemies.playerHardHurt());

            case ConditionTypes.AlturaBaja: //verdadero si esta en Altura_Inicial o Altura_Jugador
                return(animController.GetFly() == FlyPosition.Altura_Inicial || animController.GetFly() == FlyPosition.Altura_Jugador);

            case ConditionTypes.AlturaPlus:
                return(animController.GetFly() == FlyPosition.Altura_InicialPlus || animController.GetFly() == FlyPosition.Altura_JugadorPlus);
            case ConditionTypes.Grounded:
                return(charCtrl.isGrounded);

            case ConditionTypes.EnemyInDist0:
                return(EnemyInDistance(distances[0]));
            case ConditionTypes.EnemyInDist1:
                return(EnemyInDistance(distances[1]));
            case ConditionTypes.EnemyInDist2:
                return(EnemyInDistance(distances[2]));
            case ConditionTypes.EnemyInDist3:
                return(EnemyInDistance(distances[3]));
            // False when no rest zone is assigned, so the distance is never measured against a
            // missing object.
            case ConditionTypes.FarFromStart:
                return(enemyAttributes.GetRestZone() != null &&
                    (Vector3.Distance(enemyAttributes.GetRestZone().transform.position, transform.position) > farFromStartDistance));
            // True from either the isWeak flag or the animator's weakstate flag, so it holds
            // between MagicShieldEffects and CheckWeak as well.
            case ConditionTypes.WeakState:
                return(isWeak || animController.IsAnimCondition("weakstate"));
            case ConditionTypes.StickyOnPlayer:
                return (lvlEnemies.GetSticky() != null);
        }


        // Codes outside the enum fall through to false.
        return(false);
    }

    /// <summary>
    /// Scans the condition names in order and evaluates the first exact, case-sensitive match;
    /// "Grounded" becomes CheckCondition(9). Unknown names return false, and useOnPressAndRelease
    /// is not read.
    /// </summary>
    protected override bool _IsCommand(string sCommand, bool useOnPressAndRelease)
    {
       
        foreach (ConditionTypes condition in (ConditionTypes[])Enum.GetValues(typeof(ConditionTypes)))
        {
            if (condition.ToString() == sCommand)
            {
                return CheckCondition((int)condition);
            }
        }

        return false;
    }


    /// <summary>
    /// Clearing all four locomotion flags leaves the animator free to settle into idle.
    /// </summary>
    public override void StopMovement()
    {
        animController.SetConditionState("walk", false);
        animController.SetConditionState("run", false);
        animController.SetConditionState("movlateral", false);
        animController.SetConditionState("movlateralmirror", false);
    }

    /// <summary>
    /// In the "Loading" scene it returns before base.Start, so no spawn or AI loop runs there.
    /// Enemy collision stays off until Aparece finishes.
    /// </summary>
    public override void Start()
    {
        if (Application.loadedLevelName == "Loading") return;
        base.Start();
        SpawnEffect();
        bInAction = false;
        SetBreakable(false);
        SetIninterruptible();
        CollideWithEnemies = false;
        if (invul2PhysicalWithMagicShield) vulnerableToPhysical = false;

        StartCoroutine("Aparece");

        // With a core, the minibar is re-applied at its current offset before that offset is saved
        // as origMinibarPos.
        if (weakCore != null)
        {
            enemyAttributes.SetMinibarHeight(enemyAttributes.targetPos, enemyAttributes.selfBarOffset);
        }
        origMinibarPos = enemyAttributes.selfBarOffset;

    }

    /// <summary>
    /// The first loop re-sends the spawn trigger every frame while the animator is still idle, so
    /// the trigger cannot be missed. The second loop waits for the return to idle, then one more
    /// frame passes before collisions and the AI loop start.
    /// </summary>
    public IEnumerator Aparece()
    {
        do
        {
            if (isNinja)
                ActivateAnimCondition("spawntype1");
            else
                ActivateAnimCondition("spawntype2");

            yield return 0;
        } while (animController.isInState("Base Layer.idle"));

        do
        {
            yield return 0;
        } while (!animController.isInState("Base Layer.idle"));

        yield return null;
        CollideWithEnemies = true;
        StartIALoop();

    }

    /// <summary>
    /// bInAction set true here blocks both DoAction and CheckCondition from then on. Hurt
    /// coroutines are stopped by name, which only affects ones that were started by name.
    /// </summary>
    protected override void StartDead()
    {
        base.StartDead();

        if (shakeCameraOnDead)
        {
            ShakeCamera();
        }

        trailoff();

        bInAction = true;
        CanControl = false;
        StopCoroutine("Action_LauncherHurt");
        StopCoroutine("Action_HarAirHurt");
        // Core enemies die directly: invulnerable, death flag, effect, core removed, souls
        // dropped. Others play the hard-hurt sequence, whose IsDead check runs the death effect.
        if (weakCore != null)
        {

            SetInvulnerable(true);
            animController.SetConditionState("death", true);
            UseDeathEffect();
            if (coreInstance != null) Destroy(coreInstance);
            StartCoroutine(DropSoulsNDie());
        }
        else StartCoroutine(Action_HardHurt());


    }




    /// <summary>
    /// In the air gravity is sped up first so the hurt enemy falls while the hard-hurt sequence
    /// plays.
    /// </summary>
    protected override void HardHurt()
    {
        if (!animController.IsGrounded)
        {
            animController.SpeedUpGravity();
        }
        StartCoroutine(Action_HardHurt());
    }
    /// <summary>
    /// Only a grounded enemy plays the minor-hurt animation; an airborne one just gets slower
    /// gravity and no animation.
    /// </summary>
    protected override void MinorHurt()
    {
        if (animController.IsGrounded)
        {
            ForceAnimCondition("minorhurt");
        }
        else
        {
            animController.SlowGravity();
        }
    }
    /// <summary>
    /// launcherIsHardHurt turns launch hits into the hard-hurt path, including its gravity change.
    /// </summary>
    protected override void LauncherHurt()
    {
        if (launcherIsHardHurt) HardHurt();
        else ForceAnimCondition("launcherhurt", "launchstart");
    }


    /// <summary>
    /// Invulnerability and loss of enemy collision are set first, then it waits until the animator
    /// reaches hardhurt. If the enemy is dead by then, it cancels the spin attack, waits
    /// deathEffectWait, plays the effect and drops souls; either way it waits until the animator
    /// leaves hardhurt.
    /// </summary>
    public IEnumerator Action_HardHurt()
    {

        SetInvulnerable(true);
        CollideWithEnemies = false;
        ForceAnimCondition("hardhurt");

        do
        {
            yield return 0;
        } while (!animController.isInState("Base Layer.hardhurt"));

        if (enemyAttributes.IsDead)
        {
            DestroyKaiser();
            yield return new WaitForSeconds(deathEffectWait);
            UseDeathEffect();
            StartCoroutine(DropSoulsNDie());
        }


        do
        {
            yield return 0;
        } while (animController.isInState("Base Layer.hardhurt"));



    }

    /// <summary>
    /// Waits one frame, untags the object and asks each trail to destroy itself;
    /// DontRequireReceiver ignores trails without a handler. After afterEffectDeathIn it leaves the
    /// level's enemy list.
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

        if (disableFireOnDeath)
        {
            // Null entries in the array are skipped.
            foreach (ParticleSystem firePart in fireParticles)
            {
                if (firePart) firePart.enableEmission = false;

            }

        }

        yield return new WaitForSeconds(afterEffectDeathIn);
        lvlEnemies.RemoveEnemy(this.gameObject);
    }

    /// <summary>
    /// Teleports to 7 units straight above the target's position.
    /// </summary>
    void DivingPunch()
    {

        TeleportTo(target.transform.position + new Vector3(0, 7, 0));
    }

    /// <summary>
    /// A spin object still fading is cancelled and destroyed at once so a fresh one can spawn.
    /// While one is active, the null check makes further calls do nothing.
    /// </summary>
    void StartKaiser()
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
            StartCoroutine("UseKaiser");
        }

    }

    /// <summary>
    /// Same guard as StartKaiser, but it starts the version that keeps turning toward the target.
    /// </summary>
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




    /// <summary>
    /// Spawns the spin object 2.5 up and 1 forward in local space, turned -90 degrees about Y
    /// relative to the body. Spin direction is fixed once from the target's side: the y of the
    /// normalized Euler vector, scaled by kaiserSpeed and deltaTime, is the per-frame yaw, negated
    /// when the flattened offset lies nearer transform.right than its opposite.
    /// </summary>
    IEnumerator UseKaiser()
    {
        Quaternion rotateToTarget = Quaternion.identity;
        rotateToTarget.eulerAngles = new Vector3(0, -90, 0);
        currKaiser = (GameObject)Instantiate(kaiserPrefab,
            transform.position + transform.TransformDirection(new Vector3(0, 2.5f, 1)),
            transform.rotation * rotateToTarget);
        currKaiser.transform.parent = gameObject.transform;
        float endsAt = Time.time + kaiserDuration;

        // Offset from target to this enemy, flattened to the ground plane before it is normalized.
        Vector3 relativePos = transform.position - target.transform.position;
        relativePos.y = 0;
        relativePos.Normalize();
        Quaternion rotationToPlayer = Quaternion.LookRotation(relativePos, Vector3.up);
        Vector3 normalizedEuler = rotationToPlayer.eulerAngles.normalized;

        if (Vector3.Distance(relativePos, transform.right) < Vector3.Distance(relativePos, -transform.right))
            normalizedEuler *= -1;
        yield return new WaitForSeconds(kaiserWaitBeforeRotation);

        animController.SetDirection(Vector3.zero, Movement.None);
        // Spinning stops early on death; kaiserends fires in both cases.
        while (Time.time < endsAt && !enemyAttributes.IsDead)
        {

            transform.Rotate(new Vector3(0, normalizedEuler.y, 0) * kaiserSpeed * Time.deltaTime);

            yield return 0;
        }
        ActivateAnimCondition("kaiserends");


    }


    /// <summary>
    /// Like UseKaiser, but it recomputes direction and step every frame. When this frame's step
    /// exceeds the remaining yaw gap, LookAt snaps to the target at the enemy's own height instead
    /// of rotating past it.
    /// </summary>
    IEnumerator UseKaiserFollow()
    {
        Quaternion rotateToTarget = Quaternion.identity;
        rotateToTarget.eulerAngles = new Vector3(0, 269.67f, 0);
        currKaiser = (GameObject)Instantiate(kaiserPrefab,
            transform.position + transform.TransformDirection(new Vector3(0, 2.5f, 1)),
            transform.rotation * rotateToTarget);
        currKaiser.transform.parent = gameObject.transform;
        float endsAt = Time.time + kaiserDuration;
        yield return new WaitForSeconds(kaiserWaitBeforeRotation);

        animController.SetDirection(Vector3.zero, Movement.None);
        while (Time.time < endsAt && !enemyAttributes.IsDead)
        {
            Vector3 relativePos = transform.position - target.transform.position;
            relativePos.y = 0;
            relativePos.Normalize();
            Quaternion rotationToPlayer = Quaternion.LookRotation(relativePos, Vector3.up);
            Vector3 normalizedEuler = rotationToPlayer.eulerAngles.normalized;

            if (Vector3.Distance(relativePos, transform.right) < Vector3.Distance(relativePos, -transform.right))
                normalizedEuler *= -1;

            // No rotation while the enemy already faces the target exactly.
            if ((relativePos * -1) != transform.forward)
            {
                Vector3 negativeRelative = relativePos * -1;
                Quaternion test = new Quaternion();
                test.eulerAngles = negativeRelative;

                float deltaTime = Time.deltaTime;
                Vector3 toRotate = new Vector3(0, normalizedEuler.y, 0) * kaiserSpeed * deltaTime;
                if (Mathf.Abs(toRotate.y) >
                    Mathf.Abs(transform.rotation.eulerAngles.y - Quaternion.LookRotation(negativeRelative, Vector3.up).eulerAngles.y))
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
        ActivateAnimCondition("kaiserends");


    }

    /// <summary>
    /// Does nothing without a live instance. Both spin coroutines were started by name, so stopping
    /// them by name works; then kaiserends fires and the fade starts. Called from OnHit and the
    /// hard-hurt death path.
    /// </summary>
    void DestroyKaiser()
    {
        if (currKaiser != null)
        {
            destroyingKaiser = true;
            StopCoroutine("UseKaiser");
            StopCoroutine("UseKaiserFollow");
            ActivateAnimCondition("kaiserends");
            StartCoroutine("dieKaiser");
        }

    }

    /// <summary>
    /// Detaching leaves the object where it was as the enemy moves. Emitters stop and colliders
    /// turn off so it cannot hit during the kaiserDestroyWait fade. Once destroyed, Unity's null
    /// comparison on currKaiser succeeds, which lets StartKaiser spawn again.
    /// </summary>
    IEnumerator dieKaiser()
    {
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
        Destroy(currKaiser);
        destroyingKaiser = false;
    }

    /// <summary>
    /// A hit cancels any pending teleport target and the spin attack.
    /// </summary>
    protected override void OnHit()
    {
        base.OnHit();
        tpPlace = TeleportPlace.None;
        DestroyKaiser();
    }

    /// <summary>
    /// The bomb explodes only after the base death particles finish.
    /// </summary>
    public override IEnumerator InstantiateDeathParticles()
    {
        yield return StartCoroutine(base.InstantiateDeathParticles());
        if (bomb != null)
        {
            bomb.Explode();
        }
    }

    /// <summary>
    /// Counters with probability counterChance, so 0.3 succeeds about 30% of calls. meleeCounter
    /// comes from Distancia0, which reads false while an action runs.
    /// </summary>
    void CheckCounter()
    {
        if (UnityEngine.Random.Range(0.0f, 1.0f) <= counterChance)
        {
            animController.SetConditionState("meleeCounter", CheckCondition((int)ConditionTypes.Distancia0));
            ActivateAnimCondition("counter");
        }
    }

    /// <summary>
    /// With a core, shield up clears weakness and plays the core's destruction, while shield down
    /// only marks isWeak, leaving the visuals for CheckWeak. Without a core, fire simply follows
    /// the shield.
    /// </summary>
    protected override void MagicShieldEffects(bool b)
    {
        if (weakCore != null)
        {
            isWeak = !b;
            if (b) DestroyCore();
        }
        else
        {
            SetFireParticles(b);
        }

    }

    /// <summary>
    /// Plays the first Animation found under the core, then clears weakstate and relights the fire.
    /// </summary>
    void DestroyCore()
    {
        if (coreInstance != null)
        {

            Animation core = coreInstance.GetComponentInChildren<Animation>();
            core.Play();

        }

        animController.SetConditionState("weakstate", false);
        SetFireParticles(true);
    }

    /// <summary>
    /// true lights fire, enables the fire collider and shows the eyes; false does the reverse. With
    /// a core, false also replaces any earlier clone with a fresh active copy at the template's
    /// local position under the same parent.
    /// </summary>
    void SetFireParticles(bool b)
    {
        if (invul2PhysicalWithMagicShield) vulnerableToPhysical = !b;
        if (fireCollider) fireCollider.enabled = b;
        foreach (ParticleSystem particles in fireParticles)
        {
            if (particles) particles.enableEmission = b;
        }
        if (weakCore != null && b == false)
        {
            if (coreInstance != null) Destroy(coreInstance);
            coreInstance = (GameObject)GameObject.Instantiate(weakCore.gameObject);
            coreInstance.transform.parent = weakCore.transform.parent;
            coreInstance.transform.localPosition = weakCore.transform.localPosition;
            coreInstance.gameObject.SetActive(true);

        }

        foreach (GameObject eye in ojos)
        {
            if (eye) eye.SetActive(b);
        }
    }

    /// <summary>
    /// Acts only when MagicShieldEffects has marked the enemy weak: sets weakstate, puts out the
    /// fire, which spawns the core, and starts moving the minibar.
    /// </summary>
    void CheckWeak()
    {
        if (isWeak)
        {
            animController.SetConditionState("weakstate", true);
            SetFireParticles(false);
            StartCoroutine(WeakMinibarPosCoro());
        }

    }
    /// <summary>
    /// Lerp clamps its factor at 1, so the bar reaches weakMinibarPos after 0.5 seconds (halfway at
    /// 0.25) and stays while weakstate holds. It then returns over 0.5 seconds and ends with an
    /// exact set.
    /// </summary>
    IEnumerator WeakMinibarPosCoro()
    {
        float startTime = Time.time;
        float relocationTime = 0.5f;
        while (animController.IsAnimCondition("weakstate"))
        {
            enemyAttributes.SetMinibarHeight(enemyAttributes.targetPos, Vector3.Lerp(origMinibarPos, weakMinibarPos, (Time.time - startTime) / relocationTime));
            yield return 0;
        }

        startTime = Time.time;
        while (Time.time - startTime < relocationTime)
        {
            enemyAttributes.SetMinibarHeight(enemyAttributes.targetPos, Vector3.Lerp(weakMinibarPos, origMinibarPos, (Time.time - startTime) / relocationTime));
            yield return 0;
        }
        enemyAttributes.SetMinibarHeight(enemyAttributes.targetPos, origMinibarPos);
    }

    /// <summary>
    /// Clears both hurt flags so neither hurt animation stays queued.
    /// </summary>
    void RemoveDmgConds()
    {
        animController.SetConditionState("minorhurt", false);
        animController.SetConditionState("hardhurt", false);
    }

    /// <summary>
    /// Parameterless wrappers around SetFireParticles for callers that cannot pass an argument.
    /// </summary>
    void ParticlesOn()
    {
        SetFireParticles(true);
    }
    void ParticlesOff()
    {
        SetFireParticles(false);
    }
}
