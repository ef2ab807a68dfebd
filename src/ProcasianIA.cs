using UnityEngine;
using System.Collections;

public class ProcasianIA : IA
{
    // Charge settings
    public float chargeDuration = 4.0f;
    private float chargeEndsAt;
    private bool isCharging = false;
    public LayerMask chargeLayer;
    
    // Dizzy settings
    public float dizzyDuration = 3.0f;
    private float dizzyEndsAt;
    
    // Punch settings
    public int fewPunches = 2;
    public int lotsOfPunches = 4;
    private int currentPunches;
    
    // Flamethrower
    public ParticleSystem[] flamethrower;
    
    // Actions
    private enum ActionTypes { Idle, Acercarse, Alejarse, SinglePunch, FireBreath, FewPunches, LotsOfPunches, HeavyClaw, Charge };
    
    // Conditions
    private enum ConditionTypes { Distancia0, Distancia1, Distancia2, Distancia3, EnemyClose, PocaVida, PlayerHardHurt, Grounded, EnemyInDist0, EnemyInDist1, EnemyInDist2, EnemyInDist3, FarFromStart };
    
    #region Actions
    
    public override bool DoAction(int iAction)
    {
        // Reset before the state check so a refused action leaves no sleep time; each accepted
        // action other than Idle sets its own.
        fSleepTime = 0f;
        
        // New actions are only accepted from idle or walk and while no hurt or death sequence
        // holds bInAction.
        if((!animController.isInState("Base Layer.idle") && !animController.isInState("Base Layer.walk")) || bInAction)
            return false;

        // Every action starts facing the player; Alejarse then flips both to Against.
        animController.SetMovementDirection(Movement.Towards);
        
        // IA actions
        switch((ActionTypes)iAction)
        {
        case ActionTypes.Idle:
            StopMovement();
            return true;
        case ActionTypes.Acercarse:
            animController.SetConditionState("walk",true);
            fSleepTime = 1f;
            return true;
        case ActionTypes.Alejarse:
            animController.SetConditionState("walk",true);
            UpdateDirections(Movement.Against);
            SetDirection(Movement.Against);
            fSleepTime = 1f;
            return true;
        case ActionTypes.SinglePunch:
            ActivateAnimCondition("singlepunch");
            fSleepTime = 1f;
            return true;
        case ActionTypes.FireBreath:
            ActivateAnimCondition("breath");
            fSleepTime = 1f;
            return true;
        case ActionTypes.FewPunches:
            // The punch series is driven only by the "punches" integer; PunchGround counts it down
            // and StopPunches zeroes it.
            currentPunches = fewPunches;
            animController.SetIntState("punches", currentPunches);
            fSleepTime = 1f;
            return true;
        case ActionTypes.LotsOfPunches:
            currentPunches = lotsOfPunches;
            animController.SetIntState("punches", currentPunches);
            fSleepTime = 1f;
            return true;
        case ActionTypes.HeavyClaw:
			ActivateAnimCondition("heavyclaw");
            fSleepTime = 1f;
            return true;
        case ActionTypes.Charge:
            animController.SetConditionState("charge", true);
            fSleepTime = 1f;
            return true;
        }
        return false;
    }
    #endregion

    #region Conditions
    public override bool CheckCondition(int iCondition)
    {
        // During hurt or death every condition reads false, so the decision logic cannot pick
        // branches based on them.
        if(bInAction)
            return false;
        
        switch((ConditionTypes)iCondition)
        {
        case ConditionTypes.Distancia0:
            return Distance2Player() < distances[0];
        case ConditionTypes.Distancia1:
            return Distance2Player() < distances[1];
        case ConditionTypes.Distancia2:
            return Distance2Player() < distances[2];
        case ConditionTypes.Distancia3:
            return Distance2Player() < distances[3];
        case ConditionTypes.PocaVida:
            // True below half health, e.g. 0.49 of max.
            return enemyAttributes.Clamped01Health < 0.5f;
        case ConditionTypes.EnemyClose:
            return lvlEnemies.CheckOtherClose(gameObject);
        case ConditionTypes.PlayerHardHurt:
            return lvlEnemies.playerHardHurt();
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
        case ConditionTypes.FarFromStart:
            // False when there is no rest zone; it never counts as far from start.
            return enemyAttributes.GetRestZone() != null && Vector3.Distance(enemyAttributes.GetRestZone().transform.position, transform.position) > farFromStartDistance;
        }
        
        return false;
    }
    
    protected override bool _IsCommand(string sCommand, bool useOnPressAndRelease)
    {
        // Matches the command text against the enum names exactly, e.g. "PocaVida"; unknown names
        // fall through to false.
        foreach (ConditionTypes condition in System.Enum.GetValues(typeof(ConditionTypes)))
        {
            if(condition.ToString() == sCommand)
                return CheckCondition((int)condition);
        }

        return false;
    }
    #endregion

    /* MOVEMENT & LOGIC */
    #region Movement & Logic
    public override void StopMovement() {
        animController.SetConditionState("walk",false);
    }
    
    // Muestra al personaje en pantalla con un efecto de aparición.
    public override void Start() {

        // Nothing is set up in the loading scene, so the IA loop never starts there.
        if(Application.loadedLevelName == "Loading")
            return;

        base.Start();
                    SpawnEffect();
        bInAction = false;
        SetInvulnerable(false);
        CollideWithEnemies = true;
        StartIALoop();
    }

    public IEnumerator Aparece() {
        // Ejecuto la animación del comienzo.

        do
        {
            ActivateAnimCondition("spawntype1");
            yield return 0;
        }
        while(animController.isInState("Base Layer.idle")); // nos aseguramos de que entra en el estado correcto
        
        // Una vez que sabemos que está en la animación correcta, nos esperamos a que acabe.
        do {
            yield return 0;
        }
        while(!animController.isInState("Base Layer.idle")); // se que la condición es inversa, pero para entender mejor lo que hago es así.
        
        yield return null;
        
        // Cuando la animación acaba, lo dejamos ya en un estado normal.
        SetInvulnerable(false);
        CollideWithEnemies = true;
        StartIALoop();
    }

    protected override void StartDead()
    {
        base.StartDead();
        trailoff();
        // Blocks DoAction and CheckCondition for good, since only Action_HardHurt clears it, and
        // only for a living boss.
        bInAction = true;
        CanControl = false;
        StartCoroutine(Action_Die());
    }
    
    protected override void HardHurt()
    {
        bInAction = true;
        
        // Stronger gravity brings a boss hit in the air down faster, before the hurt animation
        // runs.
        if (!animController.IsGrounded)
            animController.SpeedUpGravity();
        
        StartCoroutine(Action_HardHurt());
    }
    
    protected override void MinorHurt() {
        // No hay pupa menor.
    }
    
    protected override void LauncherHurt() {
        // No hay lanzamiento.
    }
    
    public IEnumerator Action_Die()
    {
        SetInvulnerable(true);
        CollideWithEnemies = false;
        ForceAnimCondition("death");
        
        // Nos esperamos a estar en el estado deseado
        do { yield return 0; } while (!animController.isInState("Base Layer.death"));
        
        // Nos esperamos toda la animación
        yield return new WaitForSeconds(deathEffectWait);
        
        // Sacamos el efecto de partículas
        UseDeathEffect();
        
        StartCoroutine(DropSoulsNDie());
    }
    
    public IEnumerator Action_HardHurt()
    {
        SetInvulnerable(true);
        CollideWithEnemies = false;
        ForceAnimCondition("hardhurt");
        
        // Nos esperamos a estar en el estado deseado
        do { yield return 0; } while (!animController.isInState("Base Layer.hardhurt"));
        
        // When this hit killed the boss, the death effect and soul drop start here, while the hurt
        // animation is still playing; Action_Die is not used in that case.
        if(enemyAttributes.IsDead) {
            // Nos esperamos toda la animación
            yield return new WaitForSeconds(deathEffectWait);
            
            // Sacamos el efecto de partículas
            UseDeathEffect();
            
            StartCoroutine(DropSoulsNDie());
        }
        
        // Nos esperamos a disparar el evento de fin de animación
        do { yield return 0; } while (animController.isInState("Base Layer.hardhurt"));
        
        // bInAction and enemy collision are only restored for a living boss, so a dead one never
        // takes actions or collides again.
        if(!enemyAttributes.IsDead) {
            bInAction = false;
            CollideWithEnemies = true;
        }
    }
    #endregion

    // Removes the boss from the level after dying
    public override IEnumerator OnDeath () {

        // Waits one frame before removing the tag and the trails.
        yield return 0;

        CollideWithEnemies = false;
        tag = "Untagged";
        
        foreach(GameObject trail in trailGob)
            trail.SendMessage ("DestroyThis", SendMessageOptions.DontRequireReceiver);
        yield return new WaitForSeconds(afterEffectDeathIn);
        
        // Removal from the level's enemy list comes only after afterEffectDeathIn, so the
        // after-death effects can play first.
        lvlEnemies.RemoveEnemy(gameObject);
    }

    protected override void OnHit()
    {
        base.OnHit();
        
        tpPlace = TeleportPlace.None;
        
        // Any hit cancels a charge and an unfinished punch series.
        StopCharge();
        StopPunches();
    }

    // Decreases the number of remaining punches
    private void PunchGround() {
        // Decrements the stored count before it is sent, so a series of 4 sends 3, 2, 1, 0 to the
        // "punches" parameter on four successive calls; nothing stops it going below zero if
        // called again after 0.
        animController.SetIntState("punches", currentPunches -= 1);
    }

    // Checks if the charge action should finish because it has passed its time
    private void CheckCharge() {
        if(Time.time > chargeEndsAt) {
            StopCharge();
        }
    }

    // Checks if the dizzy action should finish because it has passed its time
    private void CheckDizzy() {
        if(Time.time > dizzyEndsAt) {
            StopDizzy();
        }
    }

    // Starts the charging to another enemy
    private void StartCharge() {
        // Sets the time limit that CheckCharge compares against Time.time.
        chargeEndsAt = Time.time+chargeDuration;
        isCharging = true;
    }

    // Finishes the charging without stunning
    private void StopCharge() {
        isCharging = false;
        animController.SetConditionState("charge",false);
    }

    // Finishes the charging stunning the IA
    private void StopChargeWithDizzy() {
        // The end time is set before the dizzy condition, so CheckDizzy reads a current limit.
        dizzyEndsAt = Time.time+dizzyDuration;
        animController.SetConditionState("dizzy",true);
        StopCharge();
    }

    // Remove the dizzy condition
    private void StopDizzy() {
        animController.SetConditionState("dizzy",false);
    }

    // Stops punches
    private void StopPunches() {
        currentPunches = 0;
        animController.SetIntState("punches", currentPunches);
    }

    // Collision when charging. Stun when colliding with another enemy, but not with the player
    private void ChargeCollision(Collider other) {
        EnemyAnimationController eac = other.GetComponent<EnemyAnimationController>();
        PlayerAttributes player = other.GetComponent<PlayerAttributes>();

        // Only big enemies stun the boss; hitting the player ends the charge without stunning, and
        // other colliders are ignored.
        if(eac != null && eac.bigBoy) {
            StopChargeWithDizzy();
        }
        else if(player != null) {
            StopCharge();
        }
    }

    // Checks if the charging should collide with something in the charge layer
    void Update() {
        if(isCharging) {
            RaycastHit hit;
            // Sweeps a sphere of the controller's radius from its centre 2.5 units ahead; any hit
            // on chargeLayer ends the charge with dizziness, whatever the object is, unlike
            // ChargeCollision which only stuns on big enemies.
            bool value = Physics.SphereCast(transform.position+charCtrl.center, charCtrl.radius, transform.forward, out hit, 2.5f, (int)chargeLayer );
            if(value) {
                StopChargeWithDizzy();
            }
        }
    }

    #region Reencaramiento

    // Only turns around on hard hits or when dead
    protected override void Reencararse(DamageInfo dmgInfo) {
        // Light hits leave its facing as it is; hard hits and death turn it through the base
        // class.
        if (dmgInfo.attackType == AttackType.HARD || IsDead())
            base.Reencararse(dmgInfo);
    }
    #endregion

    // Fire on
    private void FireOn() {
        foreach(ParticleSystem ps in flamethrower)
            ps.enableEmission = true;
    }

    // Fire off
    private void FireOff() {
        foreach(ParticleSystem ps in flamethrower)
            ps.enableEmission = false;
    }
}
