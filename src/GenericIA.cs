/*
 * Runs a simple enemy whose decision hooks always return false, so it never starts actions or
 * passes conditions on its own. Its behaviour is reacting to hits, dying and optionally joining
 * the level's enemy list. Every hurt type plays the minor hurt animation. StartDead launches
 * Action_HardHurt, which can play a hard hurt animation and, for a dead enemy, shows the death
 * effect and starts soul dropping. OnDeath sets the death animation, sends an optional message and
 * removes the enemy after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GenericIA : IA
{
    #region Variables
    enum ActionTypes { Idle, Acercarse, Alejarse, Attack, JumpAttack, Beam, Rotar, RotarInv }
    enum ConditionTypes
    {
        Distancia0, Distancia1, Distancia2, Distancia3, EnemyClose, Vida25Percent, Vida50Percent,
        PlayerHardHurt, Grounded,
        EnemyInDist0, EnemyInDist1, EnemyInDist2, EnemyInDist3
    }
    /// <summary>
    /// Method name that OnDeath sends through SendMessage to onDeathMsgTarget.
    /// </summary>
    public string onDeathMsg = string.Empty;
    public GameObject onDeathMsgTarget;    //! Target to receive messages.

    /// <summary>
    /// Turns on the hardhurt animation, invulnerability and the collision pause in Action_HardHurt.
    /// </summary>
    public bool hasHardHurt = false;

    public bool addToEnemiesOnStart;

    /// <summary>
    /// An empty value skips setting any death animation condition.
    /// </summary>
    public string deathAnimCond = "death";

    /// <summary>
    /// When false, Reencararse ignores every hit.
    /// </summary>
    public bool seReencara = true;
    #endregion

    #region Methods
	
	/// <summary>
	/// Always false, so no decision action ever runs.
	/// </summary>
	public override bool DoAction(int iAction)
	{
		return false;
	}
	
	/// <summary>
	/// Returns false in every case.
	/// </summary>
	public override bool CheckCondition(int iCondition)
	{
        if (bInAction)
            return false;
        return false;
	}
	
	protected override bool _IsCommand(string sCommand, bool useOnPressAndRelease)
	{
        return false;
	}

    public override void StopMovement()  
    {
    }
	
	/// <summary>
	/// bInAction is cleared after the base start, so the enemy starts free. init is set last, so an
	/// AddEnemyList call made inside Start does not write health back.
	/// </summary>
	public override void Start()
	{
		if (Application.loadedLevelName == "Loading")
            return;

		base.Start();

        SpawnEffect();
        bInAction = false;
        
        if (addToEnemiesOnStart)
            AddEnemyList();

        init = true;
	}
    bool init = false;
	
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
	
	/// <summary>
	/// Hard and launcher hits both end up in MinorHurt.
	/// </summary>
	protected override void HardHurt()
	{
        MinorHurt();
	}
	
	protected override void MinorHurt()
	{
        ForceAnimCondition("minorhurt");
	}
	
	protected override void LauncherHurt()
	{
        HardHurt();
	}

    /// <summary>
    /// Without hasHardHurt it only handles death. With it, the enemy turns invulnerable and waits
    /// until the animator reaches hardhurt. If the enemy is dead, it then waits deathEffectWait and
    /// spawns the death effect and soul drop. Finally it waits for hardhurt to end and returns
    /// control only to a living enemy.
    /// </summary>
    public IEnumerator Action_HardHurt()
    {
        if (hasHardHurt)
        {
            SetInvulnerable(true);
            CollideWithEnemies = false;
            ForceAnimCondition("hardhurt");

            // Polls once per frame; if the animator never reaches hardhurt, this loop never ends.
            do
            {
                yield return 0;
            }
            while (!animController.isInState("Base Layer.hardhurt"));
        }

        if (enemyAttributes.IsDead)
        {
            yield return new WaitForSeconds(deathEffectWait); 
            UseDeathEffect(); 
            StartCoroutine(DropSoulsNDie());
        }

        if (hasHardHurt)
        {
            do
            {
                yield return 0;
            }
            while (animController.isInState("Base Layer.hardhurt"));

            if (!enemyAttributes.IsDead)
            {
                bInAction = false;
                CollideWithEnemies = true;
            }
        }
    }

    /// <summary>
    /// Untags the enemy, asks each trail object to destroy itself, sets the death animation
    /// condition and message, then removes the enemy after afterEffectDeathIn seconds.
    /// </summary>
    public override IEnumerator OnDeath()
    {
        yield return 0;
        CollideWithEnemies = false;
        tag = "Untagged";
        foreach (var trail in trailGob)
            trail.SendMessage("DestroyThis", SendMessageOptions.DontRequireReceiver);

        if (!string.IsNullOrEmpty(deathAnimCond))
            animController.SetConditionState(deathAnimCond, true);

        if (onDeathMsgTarget != null)
            onDeathMsgTarget.SendMessage(onDeathMsg);

        yield return new WaitForSeconds(afterEffectDeathIn);
        lvlEnemies.RemoveEnemy(gameObject);
	}

    protected override void Reencararse(DamageInfo dmgInfo)
    {
        if (seReencara)
            base.Reencararse(dmgInfo);
    }

    #endregion

    #region Additional Code

    /// <summary>
    /// Fetches lvlEnemies and enemyAttributes lazily, so it works before Start has set them. Health
    /// is read before the minibar is created and the enemy registered, and is written back only
    /// when called after Start, with init true. The minibar is locked and shown if hidden.
    /// </summary>
    private void AddEnemyList()
    {
        if (lvlEnemies == null)
            lvlEnemies = LevelEnemies.GetLevelEnemies();

        if (enemyAttributes == null)
            enemyAttributes = GetComponent<EnemyAttributes>();

        var currentHealth = enemyAttributes.Health;
        enemyAttributes.CreateMinibar();

        if (enemyAttributes.minibarRef != null)
        {
            enemyAttributes.minibarRef.SetLocked();
            if (!enemyAttributes.minibarRef.gameObject.activeSelf)
                enemyAttributes.minibarRef.gameObject.SetActive(true);
        }

        lvlEnemies.AddEnemy(gameObject, enemyAttributes.SubWave);

        if (init)
            enemyAttributes.Health = currentHealth;

        enemyAttributes.canBeLocked = true;
    }

    /// <summary>
    /// Reverses AddEnemyList: takes the enemy off the list, removes its boss bar at once and
    /// disables lock-on.
    /// </summary>
    private void RemoveEnemyList()
    {
        if (lvlEnemies == null)
            lvlEnemies = LevelEnemies.GetLevelEnemies();

        lvlEnemies.RemoveFromList(gameObject);

        if (enemyAttributes == null)
            enemyAttributes = gameObject.GetComponent<EnemyAttributes>();

        enemyAttributes.RemoveBossNow();

        enemyAttributes.canBeLocked = false;
    }

    //! Spawn effect if died.
    public GameObject effIfDead;
    public Vector3 effIfDeadPos = Vector3.zero;
    public Vector3 effIfDeadRot = Vector3.zero;
    /// <summary>
    /// Only acts for a dead enemy. effIfDeadPos is a local offset turned into a world direction,
    /// e.g. (0, 1, 0) places the effect one unit along the enemy's up axis. The rotation stacks the
    /// enemy's, the prefab's and effIfDeadRot's.
    /// </summary>
    private void UseDeadEffect()
    {
        if (enemyAttributes.IsDead)
        {
            var rot = Quaternion.identity;
            rot.eulerAngles = effIfDeadRot;
            animController.SpawnEffect(effIfDead, transform.position + transform.TransformDirection(effIfDeadPos), transform.rotation * effIfDead.transform.rotation * rot, null, false);
        }
    }
    #endregion
}
