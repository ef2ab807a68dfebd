/*
 * Drives a non-combat enemy whose only action is standing idle. Its conditions compare the
 * player's distance against the inherited `distances` thresholds and also check health, nearby
 * enemies, ground contact and distance from the rest zone. `_IsCommand` resolves those same
 * conditions by enum name. `Start` turns the enemy straight off through `Kamikaze` if its
 * persistent switch is already set. `Aparece` reveals the enemy and starts the AI loop.
 * `StartDead` sets that switch, shuts the talk area and visibility collider, and fades the body
 * out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ElienaiIA : IA
{
    private enum ConditionTypes
    {
        Distancia0,
        Distancia1,
        Distancia2,
        Distancia3,
        EnemyClose,
        PocaVida,
        PlayerHardHurt,
        Grounded,
        EnemyInDist0,
        EnemyInDist1,
        EnemyInDist2,
        EnemyInDist3,
        FarFromStart,
    }

    private enum ActionTypes
    {
        Idle = 0
    }

    public bool shakeCameraOnDead;
    public InteractArea talkBox;
    public AnimatorSetBool visibleController;
    public Renderer[] allMeshes; //meshes we want to deactivate in the end (since can't deactivate the whole thing)

    public override bool DoAction(int iAction)
    {
        fSleepTime = 0f;
        // Refuses the action and returns false unless the animator is in one of these five
        // locomotion states and no other action is running; `fSleepTime` has already been reset to
        // zero either way.
        if ((!animController.isInState("Base Layer.idle") && !animController.isInState("Base Layer.walk") && !animController.isInState("Base Layer.movlateral") && !animController.isInState("Base Layer.movlateralmirror") && !animController.isInState("Base Layer.run")) || bInAction)
            return false;

        animController.SetMovementDirection(Movement.Towards);
        ActionTypes action = (ActionTypes)iAction;

        switch (action)
        {
            case ActionTypes.Idle:
                StopMovement();
                return true;
            default: return false;
        }
    }
    public override bool CheckCondition(int iCondition)
    {
        if (bInAction)
            return false;

        switch ((ConditionTypes)iCondition)
        {
            // Each `Distancia` condition is true only when the player is strictly nearer than that
            // threshold, so `distances` needs at least four entries or indexes 0 to 3 throw.
            case ConditionTypes.Distancia0: return Distance2Player() < distances[0];
            case ConditionTypes.Distancia1: return Distance2Player() < distances[1];
            case ConditionTypes.Distancia2: return Distance2Player() < distances[2];
            case ConditionTypes.Distancia3: return Distance2Player() < distances[3];
            // Strictly below half: a clamped health of 0.49 is true and 0.5 is false.
            case ConditionTypes.PocaVida: return enemyAttributes.Clamped01Health < 0.5f;
            case ConditionTypes.EnemyClose: return lvlEnemies.CheckOtherClose(gameObject);
            case ConditionTypes.PlayerHardHurt: return lvlEnemies.playerHardHurt();
            case ConditionTypes.Grounded: return charCtrl.isGrounded;
            case ConditionTypes.EnemyInDist0: return EnemyInDistance(distances[0]);
            case ConditionTypes.EnemyInDist1: return EnemyInDistance(distances[1]);
            case ConditionTypes.EnemyInDist2: return EnemyInDistance(distances[2]);
            case ConditionTypes.EnemyInDist3: return EnemyInDistance(distances[3]);
            // Without a rest zone this is always false, whatever the position.
            case ConditionTypes.FarFromStart: return (enemyAttributes.GetRestZone() != null && Vector3.Distance(enemyAttributes.GetRestZone().transform.position, transform.position) > farFromStartDistance);
            default: return false;
        }
    }

    protected override bool _IsCommand(string sCommand, bool useOnPressAndRelease)
    {
        // Compares the command with each enum name exactly and case-sensitively, then evaluates
        // the first match by its numeric value; an unmatched command gives false.
        foreach (ConditionTypes condition in (ConditionTypes[])System.Enum.GetValues(typeof(ConditionTypes)))
            if (condition.ToString() == sCommand)
                return CheckCondition((int)condition);

        return false;
    }

    public override void StopMovement()
    {
    }

    public override void Start()
    {
        if (Application.loadedLevelName == "Loading") return;//load enemies from other scenes
        base.Start();
        SpawnEffect();
        // Clears any action flag left by the base start so `DoAction` and `CheckCondition` can
        // run.
        bInAction = false;

        //if we are already dead, just turn off
        if (pData.Switchs.IsActive(elienaiSwitch))
            Kamikaze();
    }

    /// <summary>
    /// Persistent switch recording this enemy's death; `StartDead` activates it and `Start` checks
    /// it.
    /// </summary>
    public E_PSwitchs elienaiSwitch = E_PSwitchs.PS_NULL;

    public IEnumerator Aparece()
    {
        // Re-sets the visible condition every frame until the animator leaves idle, so the request
        // keeps being made until the state machine reacts.
        do
        {
            ActivateAnimCondition("visible");
            yield return 0;
        } while (animController.isInState("Base Layer.idle"));

        // Then waits for the reveal animation to finish and return to idle.
        do
            yield return 0;
        while (!animController.isInState("Base Layer.idle"));
        yield return null; //wait 1 frame to apply idle configuration (talking animation)

        // Damage and enemy collisions come back only after the reveal, and the AI loop starts
        // last.
        SetInvulnerable(false);
        CollideWithEnemies = true;
        StartIALoop();
    }

    protected override void StartDead()
    {
        base.StartDead();
        if (shakeCameraOnDead)
            ShakeCamera();
        trailoff();
        bInAction = true;
        CanControl = false;
        // Setting the switch makes later loads call `Kamikaze` from `Start` instead of showing the
        // enemy again.
        pData.Switchs.Active(elienaiSwitch);

        // Disables the talk area's collider and cutscene, then forces an exit so no interaction
        // stays open.
        talkBox.GetComponent<Collider>().enabled = false;
        talkBox.canPlayCutscene = false;
        talkBox.ForceExit();

        visibleController.GetComponent<Collider>().enabled = false;
        charCtrl.enabled = false;
        FadeOut();

    }

    protected override void HardHurt()
    {

    }
    protected override void MinorHurt()
    {

    }
    protected override void LauncherHurt()
    {
        ForceAnimCondition("launcherhurt", "launchstart");
    }

    /// <summary>
    /// Holds invulnerability for the whole hurt animation. If health is already gone once the state
    /// is entered, it waits `deathEffectWait`, plays the death effect and starts dropping souls.
    /// Only a survivor is returned to action after the state ends.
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
            yield return new WaitForSeconds(deathEffectWait);
            UseDeathEffect();
            StartCoroutine(DropSoulsNDie());
        }
        do
        {
            yield return 0;
        } while (animController.isInState("Base Layer.hardhurt"));


        if (!enemyAttributes.IsDead)
        {
            bInAction = false;
            SetInvulnerable(false);
            CollideWithEnemies = true;
        }
    }
    /// <summary>
    /// Waits one frame, untags the object and asks each trail to destroy itself. After
    /// `afterEffectDeathIn` seconds it removes the enemy from the level list.
    /// </summary>
    public override IEnumerator OnDeath()
    {
        yield return 0;
        CollideWithEnemies = false;
        tag = "Untagged";
        foreach (GameObject trail in trailGob)
            trail.SendMessage("DestroyThis", SendMessageOptions.DontRequireReceiver);

        yield return new WaitForSeconds(afterEffectDeathIn);
        lvlEnemies.RemoveEnemy(gameObject);
    }

    protected override void OnHit()
    {
        base.OnHit();
        // Any hit clears the pending teleport place.
        tpPlace = TeleportPlace.None;
    }

    private void Appear()
    {
        // `Appear` and `Disappear` pair a fade in one direction with the matching invulnerability
        // setting.
        Fade(1f);
        SetInvulnerable(false);
    }
    private void Disappear()
    {
        Fade(-1f);
        SetInvulnerable(true);
    }
    private void TurnOff()
    {
        // Blocks the visibility controller and deactivates the whole object one second later.
        visibleController.ExitAndBlock();
        StartCoroutine(TurnOffCoro());
    }
    private IEnumerator TurnOffCoro()
    {
        yield return new WaitForSeconds(1f);
        gameObject.SetActive(false);
    }
    private void ApagaMesh()
    {
        // Toggles only the renderers listed in `allMeshes`, leaving the object and its components
        // active.
        foreach (Renderer r in allMeshes)
            r.enabled = false;
    }
    private void EnciendeMesh()
    {
        foreach (Renderer r in allMeshes)
            r.enabled = true;
    }
}
