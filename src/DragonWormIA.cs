/*
 * Runs a teleporting hydra enemy in two roles, chosen by isGreater. In Start, a greater hydra
 * finds the TeleportPoints marked with specialValue 1 in its wave and schedules a minor hydra at
 * each one; minorHydras and minorHydraPoints are parallel arrays indexed by that slot. Each minor
 * links back through SetParentHydra. When a minor dies, it asks the parent to refill its slot,
 * which also damages the parent; when the greater dies, its minors are sent to Kamikaze. Move
 * actions pick a TeleportPlace, play the disappear animation and trigger spawn again after
 * waitChangePos.
 */
using UnityEngine;
using System.Collections;

public class DragonWormIA : IA {
	
	/// <summary>
	/// Cast from ints by order: Idle is 0, Attack5 is 6 and Move2Another is 10.
	/// </summary>
	private enum ActionTypes {
		Idle,
		Roar,
		Attack1,
		Attack2,
		Attack3,
		Attack4,
		Attack5,
		MoveClosest2Player,
		MoveFarest2Player,
		MoveRandom,
		Move2Another
	};
	
	private enum ConditionTypes {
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
    /// returns false.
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
            case ActionTypes.Attack1:
                ActivateAnimCondition("attack1");
                return true;
            case ActionTypes.Attack2:
                ActivateAnimCondition("attack2");
                return true;
            case ActionTypes.Attack3:
                ActivateAnimCondition("attack3");
                return true;
            case ActionTypes.Attack4:
                ActivateAnimCondition("attack4");
                return true;
            case ActionTypes.Attack5:
                ActivateAnimCondition("attack5");
                return true;
			// All four moves share one pattern and differ only in the TeleportPlace they store
			// before disappearing.
			case ActionTypes.MoveRandom:
				tpPlace = TeleportPlace.RandomPoint;
				ActivateAnimCondition("disappear");
                StartCoroutine(waitAndMove());
				return true;
			case ActionTypes.MoveClosest2Player:
				tpPlace = TeleportPlace.Closest2Player;
				ActivateAnimCondition("disappear");
                StartCoroutine(waitAndMove());
				return true;
			case ActionTypes.MoveFarest2Player:
				tpPlace = TeleportPlace.Farest2Player;
				ActivateAnimCondition("disappear");
                StartCoroutine(waitAndMove());
				return true;
			case ActionTypes.Move2Another:
				tpPlace = TeleportPlace.Another;
				ActivateAnimCondition("disappear");
                StartCoroutine(waitAndMove());
				return true;
            default:
                return false;
        }
    }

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
            case ConditionTypes.Vida25Percent:
                // The two health thresholds nest: at 0.2 both Vida25Percent and Vida50Percent are
                // true, at 0.3 only Vida50Percent is.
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
        ConditionTypes[] conditionTypesArray = (ConditionTypes[])System.Enum.GetValues(typeof(ConditionTypes));
        foreach (ConditionTypes condition in conditionTypesArray)
        {
            if (condition.ToString() == sCommand)
                return CheckCondition((int)condition);
        }
        return false;
    }

    /// <summary>
    /// Left empty because this enemy moves by teleporting and has no walk flags to clear.
    /// </summary>
    public override void StopMovement() { }
	
	public override void Start() 
	{
		if(Application.loadedLevelName == "Loading") return;
		base.Start();
		SpawnEffect();
		// Teleport points are collected from the whole wave object, nested children included.
		TeleportPoint[] tpPoints = enemyAttributes.SubWave.GetWave.GetComponentsInChildren<TeleportPoint>();
		// Both arrays start empty on every hydra, so a minor hydra has no slots to kill in
		// OnDeath.
		minorHydras = new DragonWormIA[0];
		minorHydraPoints = new Transform[0];
		tpValue = (isGreater)? 0 : 1;
		
		if(isGreater)
		{
			// Built only on the greater hydra, which is the one RespawnHydra runs on. It carries
			// minorHydraDeathDamage (150 by default) as hard, true-type damage with showsDamage
			// off.
			minorHydraDamageInfo = new DamageInfo((float)minorHydraDeathDamage, AttackType.HARD, DamageType.TRUE, true);
			minorHydraDamageInfo.showsDamage =  false;
			for(int i = 0; i < tpPoints.Length; i++)
			{
				// Each marked point grows both arrays by one, so three marked points give slots 0,
				// 1 and 2.
				if(tpPoints[i].specialValue == 1)
				{
					Direction2Player();
					int minorHydraPos = minorHydras.Length;
					System.Array.Resize(ref minorHydras, minorHydraPos+ 1);
					System.Array.Resize(ref minorHydraPoints, minorHydraPos + 1);
					minorHydraPoints[minorHydraPos] = tpPoints[i].transform;
					Quaternion rot = Quaternion.identity;
					rot.eulerAngles = animController.Direction2(lvlEnemies.PlayerGObj.transform.position, minorHydraPoints[minorHydraPos].position);
					// Each slot appears after its own random delay within minorAppearsIn, 0 to 5
					// seconds by default; until then its minorHydras entry is null.
					StartCoroutine(SpawnHydra(minorHydraPos, Random.Range(minorAppearsIn.x, minorAppearsIn.y)));
				}
			}
		}
		
		bInAction = false;
		// Starts invulnerable, intangible and untargetable; Aparece makes it targetable again when
		// it appears.
		SetInvulnerable(true);
		Intangible();
		SetUntargetable();
		StartCoroutine("Aparece");
	}
	
	public IEnumerator Aparece() 
	{
		// The greater hydra stays hidden for greaterHydraAppearsIn seconds, 10 by default; minor
		// hydras appear at once.
		if(isGreater)
		{
			yield return new WaitForSeconds(greaterHydraAppearsIn);
		}
		// appeared decides whether InstantDespawn plays the despawn animation or respawns straight
		// away.
		appeared = true;
		SetTargetable();
		// Repeats the spawn trigger each frame until the animator leaves the hidden state, then
		// waits for idle and one more frame before the AI loop starts.
		do
		{
			ActivateAnimCondition("spawn");
			yield return 0;
		}while(animController.isInState("Base Layer.hidden"));
		
		do
		{
			yield return 0;
		}while(!animController.isInState("Base Layer.idle"));
		yield return null;
		StartIALoop();
	}
	
	#region Muerte
	/// <summary>
	/// Trails are switched off and bInAction blocks further actions before Action_HardHurt plays
	/// out the death.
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
	/// <summary>
	/// Clears the teleport destination chosen by the Move actions each time this hydra is hit.
	/// </summary>
	protected override void OnHit()
	{
		base.OnHit();
		tpPlace = TeleportPlace.None;
	}
	
	/// <summary>
	/// Fires the reappear trigger waitChangePos seconds (0.25 by default) after a Move action
	/// triggered disappear.
	/// </summary>
	private IEnumerator waitAndMove() 
	{
		yield return new WaitForSeconds(waitChangePos);
		ActivateAnimCondition("spawn");
	}
	
	protected
	override void HardHurt()
	{
		bInAction = true;
		if(!animController.IsGrounded) animController.SpeedUpGravity();
		StartCoroutine(Action_HardHurt());
	}
	
	protected
	override void MinorHurt()
	{
		ForceAnimCondition("minorhurt");
	}
	
	protected
	override void LauncherHurt()
	{
		// Launching hits are handled as light flinches.
		MinorHurt();
	}
	
	public IEnumerator Action_HardHurt()
	{
		SetInvulnerable(true);
		CollideWithEnemies = false;
		ForceAnimCondition("hardhurt");
		do
		{
			yield return 0;
		}while(!animController.isInState("Base Layer.hardhurt"));
		
		// When dead, the death effect waits deathEffectWait seconds, then souls drop and the
		// disappear flag is set.
		if(enemyAttributes.IsDead)
		{
			yield return new WaitForSeconds(deathEffectWait);
			UseDeathEffect();
			StartCoroutine(DropSoulsNDie());
			animController.SetConditionState("disappear", true);
		}
		do
		{
			yield return 0;
		}while(animController.isInState("Base Layer.hardhurt"));
		// A survivor gets control and enemy collisions back once the hardhurt state ends.
		if(!enemyAttributes.IsDead)
		{
			bInAction = false;
			CollideWithEnemies = true;
		}
	}
	#endregion
	
	public override IEnumerator OnDeath() 
	{
		yield return 0;
        CollideWithEnemies = false;
        tag = "Untagged";
		// Each trail is told to destroy itself; a trail without a DestroyThis handler ignores the
		// message.
		foreach(GameObject trail in trailGob)
			trail.SendMessage("DestroyThis", SendMessageOptions.DontRequireReceiver);
		// A minor hydra hands its slot back to the parent, which schedules the respawn and takes
		// the damage.
		if(parentHydra != null)
		{
			parentHydra.RespawnHydra(this);
		}
		// A greater hydra sends every minor in its slots to Kamikaze.
		foreach (DragonWormIA minorHydra in minorHydras)
		{
			minorHydra.Kamikaze();
		}
		yield return new WaitForSeconds(afterEffectDeathIn);
        lvlEnemies.RemoveEnemy(gameObject);
	}
	
	/// <summary>
	/// Runs right after Instantiate and before the new hydra's own Start, so lvlEnemies may still
	/// be unset and is fetched here. The new hydra is registered under the parent's sub-wave.
	/// </summary>
	public void SetParentHydra(DragonWormIA parent)
	{
		parentHydra = parent;
		if(lvlEnemies == null)
			lvlEnemies = LevelEnemies.GetLevelEnemies();
		lvlEnemies.AddEnemy(gameObject, parentHydra.enemyAttributes.SubWave);
	}
	
	/// <summary>
	/// Finds the dead hydra's slot by reference; a hydra in no slot changes nothing. The parent
	/// only takes the damage while alive, and break stops at the first match.
	/// </summary>
	public void RespawnHydra(DragonWormIA previousHydra)
	{
		for(int i = 0; i < minorHydras.Length; i++)
		{
			if(minorHydras[i] == previousHydra)
			{
				StartCoroutine(SpawnHydra(i, minorHydraRespawnTime));
				if(!IsDead())
					SendMessage("ApplyDamage", minorHydraDamageInfo);
				break;
			}
		}
	}
	
    /// <summary>
    /// After the delay, a new hydra fills slot hydraPos at that point's position and rotation. If
    /// the greater hydra died meanwhile, nothing spawns and the slot keeps its old entry.
    /// </summary>
    IEnumerator SpawnHydra(int hydraPos, float spawnTime)
	{
		yield return new WaitForSeconds(spawnTime);
		if(!enemyAttributes.IsDead)
		{
			GameObject spawnedHydra = Instantiate(minorHydraPrefab, minorHydraPoints[hydraPos].position,
				minorHydraPoints[hydraPos].rotation) as GameObject;
			minorHydras[hydraPos] = spawnedHydra.GetComponent<DragonWormIA>();
			minorHydras[hydraPos].SetParentHydra(this);
		}
	}
	
	/// <summary>
	/// Environment deaths are ignored for this enemy.
	/// </summary>
	public override void EnvironmentDeath(){}
	
	/// <summary>
	/// Blocks actions and turns respawning off. A hydra that has appeared plays its despawn
	/// animation; one still hidden respawns straight away.
	/// </summary>
	protected override void InstantDespawn()
	{
		bInAction = true;
		shouldRespawn = false;
		if(appeared)
		{
			animController.SetConditionState("despawn", true);
		}
		else
			RespawnMe();
	}
	
	//Animation event
	void Despawning() { appeared = false; }
	
	#region Variables
	public GameObject minorHydraPrefab;
	/// <summary>
	/// Spawn positions, parallel to minorHydras: slot i always spawns at minorHydraPoints[i].
	/// </summary>
	private Transform[] minorHydraPoints;
	bool appeared = false;
	public float waitChangePos = 0.25f;
	int greaterPos;
	
	private DragonWormIA[] minorHydras;
	/// <summary>
	/// Set only on minor hydras, through SetParentHydra.
	/// </summary>
	private DragonWormIA parentHydra = null;
	public bool isGreater = false;
	
	public int minorHydraDeathDamage = 150;
	/// <summary>
	/// Seconds between a minor hydra's death and its slot being refilled.
	/// </summary>
	public float minorHydraRespawnTime = 15f;
	DamageInfo minorHydraDamageInfo;
	public float greaterHydraAppearsIn = 10f;
	/// <summary>
	/// Minimum (x) and maximum (y) seconds before each minor hydra first appears.
	/// </summary>
	public Vector2 minorAppearsIn = new Vector2(0, 5);
	#endregion
}
