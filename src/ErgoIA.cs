/*
 * Runs a fighting enemy that turns numbered actions into animator parameters. Movement sets the
 * `Speed` float and a sleep time, attacks set one or more triggers, and ultimates set an integer.
 * Actions are accepted only from `IdleRun` while no action is running. Conditions add health
 * bands, flight height, the combat zone and a cooldown for a ball attack. A blocked hit runs
 * `ErgoTp`: the enemy vanishes, waits, and reappears near the player or at `mapCenter`, and the
 * `inTp` flag suppresses fades until the teleport ends. The parameterless methods switch trails,
 * sparks, beam immunity, blocking, camera distance and the ball timestamp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ErgoIA : IA
{
    private enum ConditionTypes
    {
        Distancia0,
        Distancia1,
        Distancia2,
        Distancia3,
        EnemyClose,
        Vida50Percent,
        PlayerHardHurt,
        AlturaBaja,
        AlturaPlus,
        Grounded,
        EnemyInDist0,
        EnemyInDist1,
        EnemyInDist2,
        EnemyInDist3,
        FarFromStart,
        Vida35Percent,
        Vida75Percent,
        OutsideCombatZone,
        BallsAvailable,
    }

    private enum ActionTypes
    {
        Idle,
        Acercarse,
        Alejarse,
        RunAcercarse,
        RunAlejarse,
        Combo1,
        Combo2,
        Combo3,
        Combo4,
        Charge,
        Beam,
        MegaBeam,
        AreaClaw,
        MegaClaw,
        Sphere,
        Dodge,
        AirBeam,
        Dive,
        DoubleJumpDive,
        DoubleJumpBeam,
        LauncherDive,
        Combo2Dodge,
        Combo2Sphere,
        Combo2Beam,
        Combo2MegaClaw,
        Combo3LauncherDive,
        Combo3AreaClaw,
        Ultimate3,
        Ultimate5,
        ReturnToCenter,
        Void,
    }

    public InteractArea deathCut;
    public GameObject tpEffect;
    public GameObject[] alitas;
    public PlayerInsider combatZone;
    public Transform mapCenter;
    public NcTrailTexture[] trailsRight;
    public NcTrailTexture[] trailsLeft;
    public ParticleSystem[] sparksRight;
    public ParticleSystem[] sparksLeft;

    /// <summary>
    /// Added to the position wherever `tpEffect` is spawned, placing the effect 1.5 units above the
    /// pivot by default.
    /// </summary>
    public Vector3 tpEffectOffset = new Vector3(0f,1.5f,0f);
    public float tpWait = 0.5f;
    /// <summary>
    /// Upper bound of the random X and Z offset for a normal teleport near the player; three times
    /// this value is also the push along the camera's forward direction.
    /// </summary>
    public float randomTpPos = 5f;
    /// <summary>
    /// Replaces `randomTpPos` as the offset bound for charge teleports; the forward push still uses
    /// `randomTpPos`.
    /// </summary>
    public float randomChargeTpPos = 2.5f;
    public float counterDistance = 3f;

    /// <summary>
    /// While beam dodging is on, magical hits are ignored when the target is farther than this many
    /// units.
    /// </summary>
    public float distanceToIgnoreMagic = 26f;

    private bool dodgeBeams;

    public float sleepTimeWalk = 1f;
    public float sleepTimeRun = 0.3f;
    /// <summary>
    /// Seconds after `BolasLaunched` before `BallsAvailable` becomes true again.
    /// </summary>
    public float ballsWait = 7f;

    /// <summary>
    /// Number of pending `FarCameraDone` calls, so that overlapping far-camera requests restore the
    /// distance only once the last one expires.
    /// </summary>
    private int farCamTick;

    /// <summary>
    /// Starts at 0, so `BallsAvailable` first becomes true once `Time.time` passes `ballsWait`.
    /// </summary>
    private float launchedBallsAt;

    /// <summary>
    /// True from the start of a teleport until just before reappearing; `Fade` does nothing while
    /// it is set.
    /// </summary>
    private bool inTp;



    public override bool DoAction(int iAction)
    {
        fSleepTime = 0f;
        // Only the `IdleRun` state accepts actions; any other state, or a running action, returns
        // false.
        if (!animController.isInState("Base Layer.IdleRun") || bInAction)
            return false;

        animController.SetMovementDirection(Movement.Towards);
        ActionTypes action = (ActionTypes)iAction;

        switch(action)
        {
            case ActionTypes.Idle:
                StopMovement();
                return true;
            case ActionTypes.Acercarse:
                // Walking toward the player uses half speed, relying on the Towards direction set
                // above.
                animController.SetFloatState("Speed", 0.5f);
                fSleepTime = sleepTimeWalk;
                return true;
            case ActionTypes.Alejarse:
                animController.SetFloatState("Speed", 0.5f);
                // Retreating flips both the stored directions and the current direction to Against
                // before moving.
                UpdateDirections(Movement.Against);
                SetDirection(Movement.Against);
                fSleepTime = sleepTimeWalk;
                return true;
            case ActionTypes.RunAcercarse:
                animController.SetFloatState("Speed", 1f);
                fSleepTime = sleepTimeRun;
                return true;
            case ActionTypes.RunAlejarse:
                animController.SetFloatState("Speed", 1f);
                UpdateDirections(Movement.Against);
                SetDirection(Movement.Against);
                fSleepTime = sleepTimeRun;
                return true;
            case ActionTypes.Combo1:
                // Each longer combo sets its own trigger plus every lower combo trigger: `Combo3`
                // sets combo3, combo2 and combo1.
                ActivateAnimCondition("combo1");
                return true;
            case ActionTypes.Combo2:
                ActivateAnimCondition("combo2");
                ActivateAnimCondition("combo1");
                return true;
            case ActionTypes.Combo3:
                ActivateAnimCondition("combo3");
                ActivateAnimCondition("combo2");
                ActivateAnimCondition("combo1");
                return true;
            case ActionTypes.Combo4:
                ActivateAnimCondition("combo4");
                ActivateAnimCondition("combo3");
                ActivateAnimCondition("combo2");
                ActivateAnimCondition("combo1");
                return true;
            case ActionTypes.Charge:
                ActivateAnimCondition("assaultbegin");
                return true;
            case ActionTypes.Beam:
                ActivateAnimCondition("beam");
                return true;
            case ActionTypes.MegaBeam:
                ActivateAnimCondition("megabeam");
                return true;
            case ActionTypes.AreaClaw:
                ActivateAnimCondition("areaclaw");
                return true;
            case ActionTypes.MegaClaw:
                ActivateAnimCondition("megaclaw");
                return true;
            case ActionTypes.Sphere:
                ActivateAnimCondition("sphere");
                return true;
            case ActionTypes.Dodge:
                ActivateAnimCondition("dodge");
                return true;
            case ActionTypes.AirBeam:
                // Aerial attacks pair the attack trigger with jump; the double-jump variants also
                // add doublejump.
                ActivateAnimCondition("airbeam");
                ActivateAnimCondition("jump");
                return true;
            case ActionTypes.Dive:
                ActivateAnimCondition("dive");
                ActivateAnimCondition("jump");
                return true;
            case ActionTypes.DoubleJumpDive:
                ActivateAnimCondition("dive");
                ActivateAnimCondition("doublejump");
                ActivateAnimCondition("jump");
                return true;
            case ActionTypes.DoubleJumpBeam:
                ActivateAnimCondition("airbeam");
                ActivateAnimCondition("doublejump");
                ActivateAnimCondition("jump");
                return true;
            case ActionTypes.LauncherDive:
                // Uses the launcher trigger instead of jump to get airborne before the dive.
                ActivateAnimCondition("dive");
                ActivateAnimCondition("launcher");
                return true;
            case ActionTypes.Combo2Dodge:
                // These chains prefix another move to a two-hit combo by setting all of their
                // triggers at once.
                ActivateAnimCondition("combo2");
                ActivateAnimCondition("combo1");
                ActivateAnimCondition("dodge");
                return true;
            case ActionTypes.Combo2Sphere:
                ActivateAnimCondition("combo2");
                ActivateAnimCondition("combo1");
                ActivateAnimCondition("sphere");
                return true;
            case ActionTypes.Combo2Beam:
                ActivateAnimCondition("combo2");
                ActivateAnimCondition("combo1");
                ActivateAnimCondition("beam");
                return true;
            case ActionTypes.Combo2MegaClaw:
                ActivateAnimCondition("combo2");
                ActivateAnimCondition("combo1");
                ActivateAnimCondition("megaclaw");
                return true;
            case ActionTypes.Combo3LauncherDive:
                ActivateAnimCondition("dive");
                ActivateAnimCondition("combo3");
                ActivateAnimCondition("combo2");
                ActivateAnimCondition("combo1");
                ActivateAnimCondition("launcher");
                return true;
            case ActionTypes.Combo3AreaClaw:
                ActivateAnimCondition("combo3");
                ActivateAnimCondition("combo2");
                ActivateAnimCondition("combo1");
                ActivateAnimCondition("areaclaw");
                return true;
            case ActionTypes.Ultimate3:
                // Ultimates set the `ultimate` integer (1 or 2) instead of a trigger;
                // `DecreaseUltimate` lowers it and `Impact` resets it to 0.
                animController.SetIntState("ultimate", 1);
                return true;
            case ActionTypes.Ultimate5:
                animController.SetIntState("ultimate", 2);
                return true;
            case ActionTypes.ReturnToCenter:
                // Teleports to `mapCenter` after `tpWait` and sleeps 0.75 seconds.
                fSleepTime = 0.75f;
                ErgoTp(false,false);
                return true;
            case ActionTypes.Void:
                ActivateAnimCondition("void");
                return true;
            default: return false;
        }
    }
    public override bool CheckCondition(int iCondition)
    {
        if (bInAction) return false;

        switch((ConditionTypes)iCondition)
        {
            case ConditionTypes.Distancia0: return Distance2Player() < distances[0];
            case ConditionTypes.Distancia1: return Distance2Player() < distances[1];
            case ConditionTypes.Distancia2: return Distance2Player() < distances[2];
            case ConditionTypes.Distancia3: return Distance2Player() < distances[3];
            case ConditionTypes.Vida50Percent: return enemyAttributes.Clamped01Health < 0.5f;
            case ConditionTypes.Vida35Percent: return enemyAttributes.Clamped01Health < 0.35f;
            case ConditionTypes.Vida75Percent: return enemyAttributes.Clamped01Health < 0.75f;
            case ConditionTypes.EnemyClose: return lvlEnemies.CheckOtherClose(gameObject);
            case ConditionTypes.PlayerHardHurt: return lvlEnemies.playerHardHurt();
            // Low means the initial or the player height; `AlturaPlus` covers the two Plus
            // variants.
            case ConditionTypes.AlturaBaja: return animController.GetFly()==FlyPosition.Altura_Inicial || animController.GetFly() == FlyPosition.Altura_Jugador;
            case ConditionTypes.AlturaPlus: return animController.GetFly()==FlyPosition.Altura_InicialPlus || animController.GetFly() == FlyPosition.Altura_JugadorPlus;
            case ConditionTypes.Grounded: return charCtrl.isGrounded;
            case ConditionTypes.EnemyInDist0: return EnemyInDistance(distances[0]);
            case ConditionTypes.EnemyInDist1: return EnemyInDistance(distances[1]);
            case ConditionTypes.EnemyInDist2: return EnemyInDistance(distances[2]);
            case ConditionTypes.EnemyInDist3: return EnemyInDistance(distances[3]);
            case ConditionTypes.FarFromStart: return (enemyAttributes.GetRestZone()!=null&&Vector3.Distance(enemyAttributes.GetRestZone().transform.position, transform.position)>farFromStartDistance);
            case ConditionTypes.OutsideCombatZone: return !combatZone.IsInside();
            // Strict comparison: with balls launched at 20 s and `ballsWait` 7, this stays false
            // until time passes 27 s.
            case ConditionTypes.BallsAvailable: return Time.time > launchedBallsAt+ballsWait;
            default: return false;
        }
    }

    protected override bool _IsCommand(string sCommand, bool useOnPressAndRelease)
    {
        foreach (ConditionTypes conditionType in (ConditionTypes[])System.Enum.GetValues(typeof(ConditionTypes)))
            if (conditionType.ToString() == sCommand)
                return CheckCondition((int)conditionType);

        return false;
    }

    public override void StopMovement()
    {
        // A speed of zero halts locomotion; the direction is left unchanged.
        animController.SetFloatState("Speed", 0f);
    }

    public override void Start()
    {
        if (Application.loadedLevelName == "Loading") return;//load enemies from other scenes
        base.Start();
        // Begins with trails and sparks off. Unlike the other enemy, it registers itself with
        // `LevelEnemies`, turns blocking on and starts the AI loop immediately.
        StopAllTrails();
        StopAllSparks();
        SpawnEffect();
        bInAction = false;
        SetInvulnerable(false);
        CollideWithEnemies = true;
        LevelEnemies.GetLevelEnemies().AddEnemy(gameObject, null);
        SetBlock(true);
        StartIALoop();
    }


    public IEnumerator Aparece()
    {
        do
        {
            // Same reveal pattern as the idle enemy, driven by the `spawntype2` condition.
            ActivateAnimCondition("spawntype2");
            yield return 0;
        } while (animController.isInState("Base Layer.idle"));

        do
            yield return 0;
        while (!animController.isInState("Base Layer.idle"));
        yield return null; //wait 1 frame to apply idle configuration (talking animation)

        SetInvulnerable(false);
        CollideWithEnemies = true;
        StartIALoop();
    }

    protected override void StartDead()
    {
        base.StartDead();
        trailoff();
        bInAction = true;
        CanControl = false;
        // Stops the launcher and air hurt coroutines by name, then lets `Action_HardHurt` play the
        // death effect and drop souls.
        StopCoroutine("Action_LauncherHurt");
        StopCoroutine("Action_HarAirHurt");
        StartCoroutine(Action_HardHurt());
    }

    protected override void HardHurt()
    {
        bInAction = true;
        // When hit in the air, gravity is sped up so the enemy drops during the hurt animation.
        if (!animController.IsGrounded)
            animController.SpeedUpGravity();
        StartCoroutine(Action_HardHurt());
    }
    protected override void MinorHurt()
    {
        // On the ground a minor hit plays its animation; in the air it only slows gravity.
        if (animController.IsGrounded)
            ForceAnimCondition("minorhurt");
        else
            animController.SlowGravity();
    }
    protected override void LauncherHurt()
    {
        // Launcher hits are handled exactly like hard hits.
        HardHurt();
    }

    /// <summary>
    /// Sets invulnerability and waits to enter the hurt state; if dead, it plays the death effect
    /// after `deathEffectWait`. After the state ends only `bInAction` is cleared for a survivor,
    /// and this method does not turn invulnerability back off.
    /// </summary>
    public IEnumerator Action_HardHurt()
    {
        SetInvulnerable(true);

        ForceAnimCondition("hardhurt");
        do
        {
            yield return 0;
        } while (!animController.isInState("Base Layer.hardhurt"));
        if (enemyAttributes.IsDead)
        {
            yield return new WaitForSeconds(deathEffectWait);
            UseDeathEffect();
            StartCoroutine(DropSoulsNDie());
        }
        do
        {
            yield return 0;
        } while (animController.isInState("Base Layer.hardhurt"));


        if (!enemyAttributes.IsDead)
            bInAction = false;
    }
    public override IEnumerator OnDeath()
    {
        yield return 0;
        CollideWithEnemies = false;
        tag = "Untagged";
        foreach (GameObject trail in trailGob)
            trail.SendMessage("DestroyThis", SendMessageOptions.DontRequireReceiver);

        // Hides the body instantly and starts the death cutscene before the delayed removal from
        // the level list.
        InstantFadeOut();
        deathCut.ActivateCutscene();
        yield return new WaitForSeconds(afterEffectDeathIn);
        lvlEnemies.RemoveEnemy(gameObject);
    }

    public void RightTrails()
    {
        // Sets the tip size to 1, or 5 in the Big variants, and reinitializes each trail so the
        // new size applies.
        foreach (NcTrailTexture trail in trailsRight)
        {
            trail.m_fTipSize = 1f;
            trail.InitTrailObject();
        }
    }
    public void BigRightTrails()
    {
        foreach (NcTrailTexture trail in trailsRight)
        {
            trail.m_fTipSize = 5f;
            trail.InitTrailObject();
        }
    }
    public void LeftTrails()
    {
        foreach (NcTrailTexture trail in trailsLeft)
        {
            trail.m_fTipSize = 1f;
            trail.InitTrailObject();
        }
    }
    public void BigLeftTrails()
    {
        foreach (NcTrailTexture trail in trailsLeft)
        {
            trail.m_fTipSize = 5f;
            trail.InitTrailObject();
        }
    }

    public void StopAllTrails()
    {
        // Calls each trail's `OnDisable` directly to stop it without disabling the component.
        foreach (NcTrailTexture trail in trailsRight)
            trail.OnDisable();
        foreach (NcTrailTexture trail in trailsLeft)
            trail.OnDisable();
    }

    public void RightSparks()
    {
        // Sparks are switched by their emission flag, so particles already emitted finish their
        // lifetime.
        foreach (ParticleSystem spark in sparksRight)
            spark.enableEmission = true;
    }
    public void LeftSparks()
    {
        foreach (ParticleSystem spark in sparksLeft)
            spark.enableEmission = true;
    }

    public void StopAllSparks()
    {
        foreach (ParticleSystem spark in sparksRight)
            spark.enableEmission = false;
        foreach (ParticleSystem spark in sparksLeft)
            spark.enableEmission = false;
    }

    protected override bool BlockedAttack(DamageInfo dmInfo)
    {
        // Blocked when the hit qualifies for `IgnoreBeam`, or when blocking with a positive
        // `blockChance` and a roll in [0,1] is at most that chance; `blockChance` 0.3 blocks
        // roughly 30% of hits.
        return IgnoreBeam(dmInfo) || (blocking && blockChance>0 ? Random.Range(0f,1f) <= blockChance : false);
    }

    private void StartIgnoreBeams()
    {
        dodgeBeams = true;
    }
    private void StopIgnoreBeams()
    {
        dodgeBeams = false;
    }
    private bool IgnoreBeam(DamageInfo dmInfo)
    {
        // A ki-poison hit is always ignored. A magical hit is ignored only while dodging beams and
        // when the target stands beyond `distanceToIgnoreMagic`, measured from the target rather
        // than from the damage source.
        return (dodgeBeams && dmInfo.damageType == DamageType.MAGICAL && Vector3.Distance(transform.position,target.transform.position) > distanceToIgnoreMagic)
            || dmInfo.kiPoison;
    }

    protected override void Impact(DamageInfo dmInfo, bool blockedAttack)
    {
        // Any impact cancels a queued ultimate; a blocked impact teleports near the player instead
        // of hurting.
        animController.SetIntState("ultimate", 0);
        if (blockedAttack)
            ErgoTp(true,false);
        else
        {
            // Hard hits, forced hard reactions, and breakers on a breakable enemy with
            // `breakerIsHard` all count as hard hurt.
            if (dmInfo.attackType == AttackType.HARD || forceHard || (dmInfo.attackType == AttackType.BREAKER && breakable && breakerIsHard))
                HardHurt();
            else if (dmInfo.attackType == AttackType.LAUNCHER)
            {
                // Before the launch, stops the accumulated-speed restore and any accumulated slow.
                StopCoroutine("restoreAcumSpeed");
                StopAcumSlow();
                LauncherHurt();
            }
            else
                MinorHurt();
        }
    }

    private void ErgoTp(bool tpToPlayer, bool chargeTp)
    {
        // Locks control, marks an action and sets temporary invulnerability, which
        // `IsInvulnerable` also reports, for the length of the teleport.
        CanControl = false;
        bInAction = true;
        enemyAttributes.temporalInvulnerability = true;

        if (tpEffect != null)
            Instantiate(tpEffect, transform.position + tpEffectOffset, transform.rotation);
        InstantFadeOut();
        inTp = true;
        StopMovement();

        if (!chargeTp)
            animController.TransformationForceState("IdleRun");
        else
            ActivateAnimCondition("assaultend");
        StartCoroutine(EndTp(tpToPlayer,chargeTp));
    }
    private IEnumerator EndTp(bool tpToPlayer, bool chargeTp)
    {
        // Only a normal teleport waits `tpWait`; a charge teleport moves immediately.
        if (!chargeTp)
            yield return new WaitForSeconds(tpWait);
        Vector3 forward = mouseCam.transform.forward;
        // The camera's forward vector is flattened without renormalizing, so the 15-unit push (for
        // `randomTpPos` 5) shortens as the camera pitches.
        forward.y = 0;
        Vector3 targetPos = target.transform.position + (forward*(randomTpPos*3));
        // Toward the player, each of X and Z gets a random offset between 0 and the bound, so it
        // only ever lands on the positive side of the pushed point, with Y reset to the initial
        // height. Otherwise the enemy goes to `mapCenter`.
        Vector3 newPos = tpToPlayer ? new Vector3(targetPos.x + Random.Range(0, chargeTp ? randomChargeTpPos : randomTpPos), animController.GetInitialY(), targetPos.z + Random.Range(0, chargeTp ? randomChargeTpPos : randomTpPos)) : mapCenter.position;

        // Ground state is set before the move, and one frame passes before reappearing.
        animController.SetGrounded();
        transform.position = newPos;
        yield return 0;
        if (!chargeTp && tpEffect != null)
            Instantiate(tpEffect, transform.position + tpEffectOffset, transform.rotation);
        CanControl = true;
        bInAction = false;
        enemyAttributes.temporalInvulnerability = false;
        // After a normal teleport the animator is forced into `dodge`, and the arrival effect is
        // spawned only for that case.
        if (!chargeTp)
            animController.TransformationForceState("dodge");
        // `inTp` is cleared before fading in so later `Fade` calls take effect again.
        inTp = false;
        InstantFadeIn();
    }

    protected override void Fade(float speed, bool onlyIfSameStart = false, bool includeAll = false, bool forced = false)
    {
        // Ignored mid-teleport; otherwise the wing objects are shown for a positive speed and
        // hidden for zero or a negative speed.
        if (!inTp)
        {
            foreach (GameObject alita in alitas)
                alita.SetActive(speed > 0);
            base.Fade(speed, onlyIfSameStart, includeAll, forced);
        }
    }

    private void ChargeTp()
    {
        // Charge teleport: no wait, a smaller spread and no arrival effect.
        ErgoTp(true,true);
    }

    private void CheckCounter()
    {
        // Counters only when the roll is below `counterChance` and the target is within
        // `counterDistance`, which is 3 units by default.
        if (counterChance > Random.Range(0f, 1f) && Vector3.Distance(transform.position, target.transform.position) <= counterDistance)
            ActivateAnimCondition("counter");
    }

    private void RandomDodgeOn()
    {
        SetBlock(true);
    }
    private void RandomDodgeOff()
    {
        SetBlock(false);
    }

    private void DecreaseUltimate()
    {
        // Not clamped, so calling it at 0 gives -1.
        animController.SetIntState("ultimate", animController.GetInt("ultimate") - 1);
    }

    private void FarCamera10()
    {
        // Example: called at 0 s and 3 s, `farCamTick` reaches 2. At 6 s it drops to 1 and the
        // camera stays far; at 9 s it reaches 0 and the original distance returns.
        mouseCam.DistanceCamIn(10,0.75f);
        farCamTick++;
        Invoke("FarCameraDone", 6f);
    }

    private void FarCameraDone()
    {
        farCamTick--;
        if (farCamTick == 0)
            mouseCam.DistanceCamIn(mouseCam.OrigDistance, 0.75f);
    }

    private void BolasLaunched()
    {
        launchedBallsAt = Time.time;
    }

    public override bool IsInvulnerable()
    {
        // Also true during a teleport through the temporary flag set by `ErgoTp`.
        return enemyAttributes.bIsInvulnerable || enemyAttributes.temporalInvulnerability;
    }
}
