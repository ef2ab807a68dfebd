/*
 * Drives a summoning enemy through an integer action and condition interface. DoAction turns an
 * action index into animator triggers or movement flags. CheckCondition turns a condition index
 * into a test on distance, health, height, other enemies or the player, and _IsCommand finds a
 * condition by its enum name. Start keeps the enemy invulnerable and out of enemy collisions until
 * Aparece has played the appear animation, and only then starts the AI loop. The shared bInAction
 * flag blocks new actions and every condition while the enemy is hurt or dead.
 */
using UnityEngine;
using System.Collections;

public class DjinIA : IA {
	
	/// <summary>
	/// Cap tested by the MaxSummoned condition: with the default 4, that condition turns true once
	/// four enemies share the summon's AI class.
	/// </summary>
	public int maxSummoned = 4;
	public GameObject summonPrefab;
	/// <summary>
	/// Offsets in this enemy's local space, one per summon. Summon1 and Summon2 read entries 0 and
	/// 1, so both need at least two entries.
	/// </summary>
	public Vector3[] summonOffset;
	
	/// <summary>
	/// Actions arrive as plain ints and are cast, so this order fixes their numbers: Guardia is 0
	/// and JumpBack is 8.
	/// </summary>
	enum ActionTypes {
		Guardia,
		Acercarse,
		Alejarse,
		Combo1,
		Rotar,
		Magic,
		ApareceAtaque,
		GuidedAttack,
		JumpBack	
	};
	
	/// <summary>
	/// Conditions use the same int mapping by order, for example Grounded is 9. _IsCommand also
	/// matches these names as exact strings, so renaming one changes which command string reaches
	/// it.
	/// </summary>
	enum ConditionTypes {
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
		StickyOnPlayer,
		PlayerAlteredState,
		MaxSummoned
	};

    /// <summary>
    /// Returns true when the action was started. Returns false when the animator is busy, bInAction
    /// is set, or the index is unknown.
    /// </summary>
    public override bool DoAction(int iAction)
    {
        // Reset first so a rejected or instant action leaves no pause; only the movement cases set
        // a new one.
        fSleepTime = 0;
        // Actions are accepted only from the idle, advance or strafe states, so attack and hurt
        // animations are never cut short here.
        if (!(animController.isInState("Base Layer.idle") ||
            animController.isInState("Base Layer.avanza") ||
            animController.isInState("Base Layer.movlateral")) || bInAction)
            return false;

        // Every action starts facing towards the player; Alejarse turns this around below.
        animController.SetMovementDirection(Movement.Towards);
        switch ((ActionTypes)iAction)
        {
            // Stands still by clearing both movement flags and the lateral direction.
            case ActionTypes.Guardia:
                StopMovement();
                fDirection = 0;
                return true;
            case ActionTypes.Combo1:
                ActivateAnimCondition("attack1");
                return true;
            case ActionTypes.Magic:
                ActivateAnimCondition("magic");
                return true;
            case ActionTypes.ApareceAtaque:
                ActivateAnimCondition("apareceataque");
                return true;
            case ActionTypes.GuidedAttack:
                ActivateAnimCondition("guidedattack");
                return true;
            case ActionTypes.JumpBack:
                ActivateAnimCondition("jumpback");
                return true;
            // Flags are switched as a pair so only one locomotion state is on; the 1 second sleep
            // holds the move before the next decision.
            case ActionTypes.Acercarse:
                animController.SetConditionState("movlateral", false);
                animController.SetConditionState("avanza", true);
                fSleepTime = 1f;
                return true;
            // Uses the same forward walk flag as Acercarse, with the direction flipped to Against
            // so the walk leads away from the player.
            case ActionTypes.Alejarse:
                animController.SetConditionState("movlateral", false);
                animController.SetConditionState("avanza", true);
                UpdateDirections(Movement.Against);
                SetDirection(Movement.Against);
                fSleepTime = 1f;
                return true;
            // Strafes around the player instead of walking forward.
            case ActionTypes.Rotar:
                animController.SetConditionState("avanza", false);
                animController.SetConditionState("movlateral", true);
                fSleepTime = 1f;
                return true;
            default:
                return false;
        }
    }

    public override bool CheckCondition(int iCondition)
    {
		// While hurt or dying, every condition reads false, so no branch of the AI fires.
		if (bInAction)
			return false;
        switch ((ConditionTypes)iCondition)
        {
            // Each DistanciaN is true when the player is closer than distances[N]; with
            // distances[1] = 5 and the player 3 units away, Distancia1 is true.
            case ConditionTypes.Distancia0:
                return Distance2Player() < distances[0];
            case ConditionTypes.Distancia1:
                return Distance2Player() < distances[1];
            case ConditionTypes.Distancia2:
                return Distance2Player() < distances[2];
            case ConditionTypes.Distancia3:
                return Distance2Player() < distances[3];
            // Health is a 0..1 fraction, so 40 of 100 gives 0.4 and PocaVida is true.
            case ConditionTypes.PocaVida:
                return enemyAttributes.Clamped01Health < 0.5f;
            case ConditionTypes.EnemyClose:
                return lvlEnemies.CheckOtherClose(gameObject);
            case ConditionTypes.PlayerHardHurt:
                return lvlEnemies.playerHardHurt();
            case ConditionTypes.AlturaBaja:
				// Height bands come from the FlyPosition the animator reports; each band covers
				// both the initial-height and the player-height variant.
				return animController.GetFly() == FlyPosition.Altura_Inicial
					|| animController.GetFly() == FlyPosition.Altura_Jugador;
            case ConditionTypes.AlturaPlus:
				return animController.GetFly() == FlyPosition.Altura_InicialPlus
					|| animController.GetFly() == FlyPosition.Altura_JugadorPlus;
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
                // False when no rest zone is set. Otherwise compares the straight-line distance to
                // the rest zone against farFromStartDistance.
                return enemyAttributes.GetRestZone() != null 
					&& Vector3.Distance(enemyAttributes.GetRestZone().transform.position, transform.position) > farFromStartDistance;
			case ConditionTypes.StickyOnPlayer:
				return lvlEnemies.GetSticky() != null;
			case ConditionTypes.PlayerAlteredState:
				return lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().InAlteredState();
			case ConditionTypes.MaxSummoned:
				// Counts enemies whose AI component is the same class as the prefab's, so an enemy
				// of that class counts whether or not this Djin summoned it.
				return (lvlEnemies.CountEnemies(summonPrefab.GetComponent<IA>().GetType()) >= maxSummoned);
            default:
                return false;
        }
    }

    /// <summary>
    /// Clears both locomotion flags; Guardia relies on this to stand still.
    /// </summary>
    public override void StopMovement()
    {
        animController.SetConditionState("avanza", false);
        animController.SetConditionState("movlateral", false);
    }

    /// <summary>
    /// We check if the command is a state.
    /// </summary>
    /// <returns><c>true</c>, if command was _ ised, <c>false</c> otherwise.</returns>
    /// <param name="sCommand">S command.</param>
    protected override bool _IsCommand(string sCommand, bool useOnPressAndRelease)
    {
        // Finds the condition by enum name and evaluates it, so "Grounded" resolves to
        // CheckCondition(9). A name not in the enum returns false.
        ConditionTypes[] conditionTypesArray = (ConditionTypes[])System.Enum.GetValues(typeof(ConditionTypes));
        foreach (ConditionTypes condition in conditionTypesArray)
        {
            if (condition.ToString() == sCommand)
                return CheckCondition((int)condition);
        }
        return false;
    }

    public override void Start() 
	{
		// Nothing is set up in the Loading scene, and the AI loop is not started there.
		if(Application.loadedLevelName == "Loading") return;
		base.Start();
		SpawnEffect();
		bInAction = false;
		// The enemy stays invulnerable and out of enemy collisions until Aparece finishes the
		// appear animation.
		SetInvulnerable(true);
		CollideWithEnemies = false;
		StartCoroutine("Aparece");
	}
	
	public IEnumerator Aparece() 
	{
		// Fires the appear trigger again each frame until the animator leaves idle, so a trigger
		// that did not take in one frame is retried.
		do
		{
			ActivateAnimCondition("aparece");
			yield return 0;
		}while(animController.isInState("Base Layer.idle"));
		
		// Then waits for the appear animation to return to idle before the enemy becomes hittable
		// and the AI loop starts.
		do
		{
			yield return 0;
		}while(!animController.isInState("Base Layer.idle"));
		SetInvulnerable(false);
		CollideWithEnemies = true;
		StartIALoop();
	}
	
	#region Muerte
	/// <summary>
	/// On death, bInAction blocks all actions and conditions. Then the soul drop and the heavy-hurt
	/// sequence both start; the heavy-hurt sequence plays the death effect and runs OnDeath.
	/// </summary>
	protected override void StartDead()
	{
		base.StartDead();
		bInAction = true;
		CanControl = false;
		StartCoroutine(DropSoulsNDie());
		StopCoroutine("Action_LauncherHurt");
		StopCoroutine("Action_HarAirHurt");
		StartCoroutine(Action_HardHurt());
	}
	
	#endregion
	#region Heridas
	/// <summary>
	/// Marks the enemy busy and hands control to Action_HardHurt, which clears bInAction again only
	/// if the enemy survives.
	/// </summary>
	protected
	override void HardHurt()
	{
		bInAction = true;
		StartCoroutine(Action_HardHurt());
	}
	
	/// <summary>
	/// Light hits only play a flinch on the ground; in the air they change nothing here.
	/// </summary>
	protected
	override void MinorHurt()
	{
		if(animController.IsGrounded)
			ForceAnimCondition("hurtlvl1");
	}
	
	protected
	override void LauncherHurt()
	{
		ForceAnimCondition("launcherhurt", "launchstart");
	}
	
	/// <summary>
	/// First waits for the ground or air heavy-hurt state, so the later checks run against the hurt
	/// animation and not the state it was forced from.
	/// </summary>
	public IEnumerator Action_HardHurt()
	{
		SetInvulnerable(true);
		CollideWithEnemies = false;
		ForceAnimCondition("hurtlvl2");
		do
		{
			yield return 0;
		}while(!animController.isInState("Base Layer.hurtlvl2") &&
			!animController.isInState("Base Layer.hurtlvl2air"));
		
		// When dead, the death effect waits deathEffectWait seconds, and OnDeath then runs
		// alongside the rest of this coroutine.
		if(enemyAttributes.IsDead)
		{
			yield return new WaitForSeconds(deathEffectWait);
			UseDeathEffect();
			StartCoroutine(OnDeath());
		}
		// Invulnerability lasts for the whole heavy-hurt animation.
		do
		{
			yield return 0;
		}while(animController.isInState("Base Layer.hurtlvl2") ||
			animController.isInState("Base Layer.hurtlvl2air"));
		// Only a survivor gets control and vulnerability back; a dead enemy stays busy and
		// invulnerable.
		if(!enemyAttributes.IsDead)
		{
			bInAction = false;
			SetInvulnerable(false);
			CollideWithEnemies = true;
		}
	}
	#endregion
	
	#region Otros
	/// <summary>
	/// Waits one frame, drops enemy collisions and the tag, then leaves lvlEnemies after
	/// afterEffectDeathIn seconds.
	/// </summary>
	public override IEnumerator OnDeath() 
	{
		yield return 0;
		CollideWithEnemies = false;
		tag = "Untagged";
		yield return new WaitForSeconds(afterEffectDeathIn);
		lvlEnemies.RemoveEnemy(gameObject);
	}
	#endregion
	
	#region Magia
	/// <summary>
	/// Spawns one summon per offset; an empty array spawns none.
	/// </summary>
	void SummonAll(){
		foreach(Vector3 sOffset in this.summonOffset){
			this.SummonAt(sOffset);	
		}
	}
	
	void Summon1(){
		this.SummonAt(this.summonOffset[0]);
	}
	
	void Summon2(){
		this.SummonAt(this.summonOffset[1]);
	}
	
	/// <summary>
	/// TransformDirection rotates the offset by this enemy's facing without scaling it, so an
	/// offset of (0, 0, 2) always lands two units in front of it.
	/// </summary>
	void SummonAt(Vector3 summonPos)
	{
		GameObject spawnedEnemy = Instantiate(summonPrefab, transform.position +
    		transform.TransformDirection(summonPos), transform.rotation) as GameObject;
		// The summon is registered under the summoner's own sub-wave.
		lvlEnemies.AddEnemy(spawnedEnemy, enemyAttributes.SubWave);
	}
	#endregion
}
