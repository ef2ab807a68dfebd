/*
 * Drives a gate-guarding boss that only idles and teleports, with its hurt reactions and turning
 * left empty. While it lives, a fire wall emits and a collider blocks the pass; Start resets both
 * and registers the boss with the level's enemies. On death, OnDeath plays the death effect and
 * notifies targetMsg unless enemyAttributes.suicided is set. After timed waits it opens the pass,
 * then removes the boss bar and the enemy entry. InstantDespawn opens the pass through the
 * OpenPass coroutine started by name, which Reset can stop to restore the gate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GateIA : IA
{
    #region Variables
    /// <summary>
    /// Order fixes which int given to DoAction selects each move.
    /// </summary>
    enum ActionTypes { Idle, TeleportRandom, TeleportFarest, TeleportNearest }
    /// <summary>
    /// Order maps the ints in CheckCondition, and _IsCommand matches command strings against these
    /// names.
    /// </summary>
    enum ConditionTypes
    {
        Distancia0, Distancia1, Distancia2, Distancia3, EnemyClose, PocaVida,
        PlayerHardHurt, EnemyInDist0, EnemyInDist1, EnemyInDist2, EnemyInDist3
    }
    public GameObject targetMsg;    //! Target to receive messages.
    public string onDeathMsg = "StopGate";

    public ParticleSystem fireWall;
    public Collider passBlock;
    public EnemiesWave otherEnemiesWave;

    protected bool deathStarted = false;
    #endregion

    #region Methods
	
	/// <summary>
	/// Only starts an action from the idle animator state with no action running. Teleports set
	/// tpPlace and fire the teleport condition, and unknown values return false.
	/// </summary>
	public override bool DoAction(int iAction)
	{
        fSleepTime = 0.0f;
        if (!animController.isInState("Base Layer.idle") || bInAction)
            return false;
		animController.SetMovementDirection(Movement.Towards);
        switch ((ActionTypes)iAction)
        { 
            case ActionTypes.Idle:
                StopMovement();
                fDirection = 0.0f;
                return true;
            case ActionTypes.TeleportRandom:
                    tpPlace = TeleportPlace.RandomPoint;
                    ActivateAnimCondition("teleport");
                    return true;
            case ActionTypes.TeleportNearest:
                    tpPlace = TeleportPlace.NearestPoint;
                    ActivateAnimCondition("teleport");
                    return true;
            case ActionTypes.TeleportFarest:
                    tpPlace = TeleportPlace.FarestPoint;
                    ActivateAnimCondition("teleport");
                return true;
        }
        return false;
	}
	
	/// <summary>
	/// All checks fail while an action runs. The distances array needs four entries, and PocaVida
	/// means below half health.
	/// </summary>
	public override bool CheckCondition(int iCondition)
	{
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
            case ConditionTypes.PocaVida:
                return enemyAttributes.Clamped01Health < 0.5f;
            case ConditionTypes.EnemyClose:
                return lvlEnemies.CheckOtherClose(gameObject);
            case ConditionTypes.PlayerHardHurt:
                return lvlEnemies.playerHardHurt();
            case ConditionTypes.EnemyInDist0:
                return EnemyInDistance(distances[0]);
            case ConditionTypes.EnemyInDist1:
                return EnemyInDistance(distances[1]);
            case ConditionTypes.EnemyInDist2:
                return EnemyInDistance(distances[2]);
            case ConditionTypes.EnemyInDist3:
                return EnemyInDistance(distances[3]);
        }
        return false;
	}
	
	/// <summary>
	/// Evaluates the condition whose enum name equals sCommand exactly; any other string gives
	/// false.
	/// </summary>
	protected override bool _IsCommand(string sCommand, bool useOnPressAndRelease)
	{
		foreach (var value in Enum.GetValues(typeof(ConditionTypes)))
		{
			if (value.ToString() == sCommand)
			{
				return CheckCondition((int)value);
			}
		}
        return false;
	}

    public override void StopMovement()  
    {
        
    }
	
	public override void Start()
	{
		if (Application.loadedLevelName == "Loading")
            return;

        // Reset runs before base.Start and restores health, the fire wall and the blocking
        // collider.
        Reset();

        base.Start();

        // Registers with the level's enemies, passing null for the second argument.
        lvlEnemies.AddEnemy(gameObject, null);
	}
	
	/// <summary>
	/// Freezes the boss, makes it invulnerable and stops enemy collisions before OnDeath runs the
	/// timed teardown.
	/// </summary>
	protected override void StartDead()
	{
		base.StartDead();
        deathStarted = true;
        trailoff();
        bInAction = true;
        CanControl = false;
        StopCoroutine("Action_LauncherHurt");
        StopCoroutine("Action_HarAirHurt");
        SetInvulnerable(true);
        CollideWithEnemies = false;

        StartCoroutine(OnDeath());
    }
	
	protected override void HardHurt()
	{
	}
	
	protected override void MinorHurt()
	{
	}
	
	protected override void LauncherHurt()
	{
	}
	
	/// <summary>
	/// Runs in timed steps. After deathEffectWait, the effect plays and the fire wall stops. After
	/// afterEffectDeathIn more, the pass collider turns off. Three seconds later, the boss bar and
	/// the enemy entry are removed.
	/// </summary>
	public override IEnumerator OnDeath()
	{
        yield return new WaitForSeconds(deathEffectWait);
        CollideWithEnemies = false;
        tag = "Untagged";
        foreach (var trail in trailGob)
            trail.SendMessage("DestroyThis", SendMessageOptions.DontRequireReceiver);

        UseDeathEffect();
        fireWall.enableEmission = false;

        // The message is only sent when suicided is false.
        if (!enemyAttributes.suicided)
            targetMsg.SendMessage(onDeathMsg);

        yield return new WaitForSeconds(afterEffectDeathIn);
        passBlock.enabled = false;
        yield return new WaitForSeconds(3f);
        BarManager.FindBarManager().RemoveCurrentBoss();
        lvlEnemies.RemoveEnemy(gameObject);
	}

    protected override void OnHit()
    {
        base.OnHit();
        // Clears the teleport target chosen in DoAction, after the base hit handling.
        tpPlace = TeleportPlace.None;
    }

    protected override void TeleportToPlace()
    {
        base.TeleportToPlace();
        // Keeps the animator's alternative reference point on the new position after a teleport.
        animController.alternativeRefPoint.position = transform.position;
    }

    protected override void Reencararse(DamageInfo dmgInfo)
    {

    }

    #endregion

    /// <summary>
    /// MaterialFader children are cached on the first call only. Stopping by name only affects an
    /// OpenPass started by name, as InstantDespawn does, so a pending pass opening and deactivation
    /// is cancelled before the gate is rebuilt.
    /// </summary>
    public void Reset()
    {
        if (matFader == null)
            matFader = gameObject.GetComponentsInChildren<MaterialFader>();

        StopCoroutine("OpenPass");

        enemyAttributes.Resurrection();
        SpawnEffect();
        fireWall.enableEmission = true;
        passBlock.enabled = true;
    }

    public void InstantDestroy()
    {
        // Removes the boss bar at once and drops the enemy entry, without an effect and without
        // opening the pass.
        BarManager.FindBarManager().RemoveBossNow();
        lvlEnemies.RemoveEnemy(gameObject);
    }

    protected override void InstantDespawn()
    {
        fireWall.enableEmission = false;
        UseDeathEffect();
        BarManager.FindBarManager().RemoveCurrentBoss();

        // Started by string so that Reset can stop it by name.
        StartCoroutine("OpenPass");
    }

    /// <summary>
    /// After one second it opens the pass, stops the other wave from triggering and resets that
    /// wave, then hides this object three seconds later.
    /// </summary>
    IEnumerator OpenPass()
    {
        yield return new WaitForSeconds(1f);
        passBlock.enabled = false;
        otherEnemiesWave.triggerAllowed = false;
        otherEnemiesWave.ResetWave();
        yield return new WaitForSeconds(3f);
        gameObject.SetActive(false);
    }
}
