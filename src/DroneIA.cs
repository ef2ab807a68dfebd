/*
 * Drives a drone enemy through the integer action and condition interface. DoAction starts
 * attacks, or walk and strafe flags, only from a locomotion state. CheckCondition answers
 * distance, health, grounding and nearby-enemy tests, and _IsCommand finds conditions by name.
 * Start keeps the drone invulnerable until Aparece has played the spawn animation, then starts the
 * AI loop. bInAction is set while heavily hurt or dead and blocks every action and condition until
 * Action_HardHurt clears it for a survivor.
 */
using UnityEngine;
using System.Collections;

public class DroneIA : IA 
{
    /// <summary>
    /// Cast from ints by order: Idle is 0 and RotarInv is 7.
    /// </summary>
    enum ActionTypes
    {
        Idle,
        Acercarse,
        Alejarse,
        Attack,
        JumpAttack,
        Beam,
        Rotar,
        RotarInv
    };

    enum ConditionTypes
    {
        Distancia0,
        Distancia1,
        Distancia2,
        Distancia3,
        EnemyClose,
        Vida25Percent,
        Vida50Percent,
        PlayerHardHurt,
        Grounded,
        EnemyInDist0,
        EnemyInDist1,
        EnemyInDist2,
        EnemyInDist3
    };

    /// <summary>
    /// Accepts actions only from the idle, walk, strafe or run states while not busy; otherwise
    /// returns false with fSleepTime left at 0.
    /// </summary>
    public override bool DoAction(int iAction)
    {
        fSleepTime = 0;
        if (!(animController.isInState("Base Layer.idle") ||
            animController.isInState("Base Layer.walk") ||
            animController.isInState("Base Layer.movlateral") ||
            animController.isInState("Base Layer.movlateralmirror") ||
            animController.isInState("Base Layer.run")) || bInAction)
            return false;

        animController.SetMovementDirection(Movement.Towards);
        switch ((ActionTypes)iAction)
        {
            case ActionTypes.Idle:
                StopMovement();
                fDirection = 0;
                return true;
            // Zeroing both the lateral and depth directions makes the attack play in place.
            case ActionTypes.Attack:
                ActivateAnimCondition("attack");
                fDirection = 0; fZDirection = 0;
                return true;
            case ActionTypes.JumpAttack:
                animController.ActivateAnimCondition("jumpattack");
                return true;
            case ActionTypes.Beam:
                animController.ActivateAnimCondition("beam");
                return true;
            // Each movement case clears the other two locomotion flags so only one is on. The
            // sleep is 0.5 seconds to approach, 1 to retreat and 2 to strafe.
            case ActionTypes.Acercarse:
                animController.SetConditionState("movlateral", false);
                animController.SetConditionState("movlateralmirror", false);
                animController.SetConditionState("walk", true);
                fSleepTime = 0.5f;
                return true;
            // Same walk flag as Acercarse, with the direction flipped to Against so the walk leads
            // away from the player.
            case ActionTypes.Alejarse:
                animController.SetConditionState("movlateral", false);
                animController.SetConditionState("movlateralmirror", false);
                animController.SetConditionState("walk", true);
				UpdateDirections(Movement.Against);
                SetDirection(Movement.Against);
                fSleepTime = 1f;
                return true;
            case ActionTypes.Rotar:
                animController.SetConditionState("walk", false);
                animController.SetConditionState("movlateralmirror", false);
                animController.SetConditionState("movlateral", true);
                fSleepTime = 2f;
                return true;
            // Strafes the other way round the player, using the mirrored animation.
            case ActionTypes.RotarInv:
                animController.SetConditionState("walk", false);
                animController.SetConditionState("movlateral", false);
                animController.SetConditionState("movlateralmirror", true);
                fSleepTime = 2f;
                return true;
            default:
                return false;
        }
    }

    public override bool CheckCondition(int iCondition)
    {
        // While hurt or dying, every condition reads false.
        if (bInAction)
            return false;
        switch ((ConditionTypes)iCondition)
        {
            case ConditionTypes.Distancia0:
                return Distance2Player() < distances[0];
            case ConditionTypes.Distancia1:
                return Distance2Player() < distances[1];
            case ConditionTypes.Distancia2:
                return Distance2Player() < distances[2];
            case ConditionTypes.Distancia3:
                return Distance2Player() < distances[3];
            // The thresholds nest: at 0.2 health both Vida25Percent and Vida50Percent are true, at
            // 0.3 only Vida50Percent is.
            case ConditionTypes.Vida25Percent:
                return enemyAttributes.Clamped01Health < 0.25f;
            case ConditionTypes.Vida50Percent:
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
            default:
                return false;
        }
    }

    /// <summary>
    /// We check if the command is a state.
    /// </summary>
    /// <returns><c>true</c>, if command was _ ised, <c>false</c> otherwise.</returns>
    /// <param name="sCommand">S command.</param>
    protected override bool _IsCommand(string sCommand, bool useOnPressAndRelease)
    {
        // Name lookup by enum order, so "Vida50Percent" resolves to CheckCondition(6); unknown
        // names return false.
        ConditionTypes[] conditionTypesArray = (ConditionTypes[])System.Enum.GetValues(typeof(ConditionTypes));
        foreach (ConditionTypes condition in conditionTypesArray)
        {
            if (condition.ToString() == sCommand)
                return CheckCondition((int)condition);
        }
        return false;
    }

    /// <summary>
    /// Clears all three locomotion flags; Idle relies on this to stand still.
    /// </summary>
    public override void StopMovement()
    {
        animController.SetConditionState("walk", false);
        animController.SetConditionState("movlateral", false);
        animController.SetConditionState("movlateralmirror", false);
    }

    public override void Start()
    {
        // Nothing is set up in the Loading scene, and the AI loop is not started there.
        if(Application.loadedLevelName == "Loading") return;
        base.Start();
        SpawnEffect();
        bInAction = false;
        SetInvulnerable(true);
        CollideWithEnemies = false;
        StartCoroutine("Aparece");
    }

    public IEnumerator Aparece()
    {
        // Repeats the spawn trigger each frame until the animator leaves idle, then waits for idle
        // and one more frame before the drone becomes hittable.
        do
        {
            ActivateAnimCondition("spawn");
            yield return 0;
        } while (animController.isInState("Base Layer.idle"));

        do
        {
            yield return 0;
        } while (!animController.isInState("Base Layer.idle"));
        yield return null;
        SetInvulnerable(false);
        CollideWithEnemies = true;
        StartIALoop();
    }

    #region Muerte
    /// <summary>
    /// On death, trails are switched off and bInAction blocks further actions before
    /// Action_HardHurt plays out the death.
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

    #endregion
    #region Heridas
    protected override void HardHurt()
    {
        bInAction = true;
        StartCoroutine(Action_HardHurt());
    }

    protected
    override void MinorHurt()
    {
        ForceAnimCondition("minorhurt");
    }

    /// <summary>
    /// Launching hits take the full heavy-hurt path.
    /// </summary>
    protected
    override void LauncherHurt()
    {
        HardHurt();
    }

    public IEnumerator Action_HardHurt()
    {
        SetInvulnerable(true);
        CollideWithEnemies = false;
        // meleeCounter is cleared when a heavy hurt begins, whatever CheckDistance last set it to.
        ResetCounter();
        ForceAnimCondition("hardhurt");
        do
        {
            yield return 0;
        } while (!animController.isInState("Base Layer.hardhurt"));

        // When dead, the death effect waits deathEffectWait seconds, then the soul drop starts,
        // which runs OnDeath.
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
        // Only a survivor gets control, vulnerability and enemy collisions back.
        if (!enemyAttributes.IsDead)
        {
            bInAction = false;
            SetInvulnerable(false);
            CollideWithEnemies = true;
        }
    }
    #endregion

    #region Attack
    private void ResetCounter()
    {
        animController.SetConditionState("meleeCounter", false);
    }

    /// <summary>
    /// Sets meleeCounter to whether the player is closer than distances[0]: with distances[0] = 2
    /// and the player 1.5 away it is true. A dead drone leaves the flag as it was.
    /// </summary>
    private void CheckDistance()
    {
        if(!enemyAttributes.IsDead)
            animController.SetConditionState("meleeCounter",(Distance2Player() < distances[0]));
    }
    #endregion

    #region Otros
    public override IEnumerator OnDeath()
    {
        yield return 0;
        CollideWithEnemies = false;
        tag = "Untagged";
        // Each trail is told to destroy itself; a trail without a DestroyThis handler ignores the
        // message.
        foreach (GameObject trail in trailGob)
            trail.SendMessage("DestroyThis", SendMessageOptions.DontRequireReceiver);

        // The death animation flag is set before the afterEffectDeathIn wait, so it plays before
        // the drone leaves lvlEnemies.
        animController.SetConditionState("death", true);
        yield return new WaitForSeconds(afterEffectDeathIn);
        lvlEnemies.RemoveEnemy(gameObject);
    }

    protected override void OnHit()
    {
        base.OnHit();
    }
    #endregion
}
