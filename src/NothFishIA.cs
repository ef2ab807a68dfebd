/*
 * A flying enemy that an outside decision loop drives through integer codes mapped to ActionTypes
 * and ConditionTypes. Its actions set movement animator conditions, start attacks or pick a flight
 * altitude through SetFly. A charge runs from StartCharge through the ChargeLoop coroutine and
 * ends in chargerecover; it is cut short by hitting the player, by a hit, by an obstacle, by
 * closing in, or after one second. Start keeps the enemy unbreakable and out of enemy collisions
 * until the Aparece coroutine finishes spawning and starts the loop.
 */
using UnityEngine;
using System.Collections;

public class NothFishIA : IA {

	/// <summary>
	/// The altitude set in Start and by RestoreDefaultFly; alturaPostCharge is the altitude
	/// StopCharge returns to.
	/// </summary>
	public FlyPosition	alturaInicial = FlyPosition.Altura_JugadorPlus;
	public FlyPosition	alturaPostCharge = FlyPosition.Altura_Inicial;
	/// <summary>
	/// The layers ChargeLoop sphere-casts against; a hit within 0.5 units ahead ends the charge.
	/// </summary>
	public LayerMask	chargeLayer;

	/// <summary>
	/// DoAction casts its integer argument to this enum, so member order defines the codes the
	/// caller uses.
	/// </summary>
	protected enum ActionTypes {
		Idle,
		Acercarse,
		Alejarse,
		AttackMaw1,
		Beam,
		Carga,
		Rotar,
		RotarInv,
		AlturaInicial,
		AlturaInicialPlus,
		AlturaPlayer,
		AlturaPlayerPlus,
		Dive,
	};

	protected enum ConditionTypes {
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
		AlturaSuelo
	};

	protected bool	isCharging;
	protected float	chargeDistance;
	protected bool	restoringXZrotation;
	protected Vector3 chargeDirection = Vector3.zero;
	protected Vector3 targetChargePos;
	protected Vector3 preChargePos = Vector3.zero;
	protected CapsuleCollider secondaryColl;
	protected bool mordiendo;

	/// <summary>
	/// An action is refused when the animator is outside idle, forward and the two lateral states,
	/// or while bInAction is set.
	/// </summary>
	public override bool DoAction (int iAction) {
		fSleepTime = 0;
		if(	!animController.isInState("Base Layer.idle") && 
			!animController.isInState("Base Layer.forward") &&
			!animController.isInState("Base Layer.movlateral") &&
			!animController.isInState("Base Layer.movlateralmirror") || bInAction) {
			return false;
		}

		animController.SetMovementDirection(Movement.Towards);

		switch((ActionTypes)iAction) {
			case ActionTypes.Idle:
				StopMovement();
				return true;
			case ActionTypes.AttackMaw1:
				StopMovement();
				ActivateAnimCondition("attackmaw1");
				return true;
			case ActionTypes.Acercarse:
				animController.SetConditionState("movlateral", false);
				animController.SetConditionState("movlateralmirror", false);
				animController.SetConditionState("forward", true);
				SetDirection(Movement.Towards);
				fSleepTime = 1f;
				return true;
			case ActionTypes.Alejarse:
				animController.SetConditionState("movlateral", false);
				animController.SetConditionState("movlateralmirror", false);
				animController.SetConditionState("forward", true);
				SetDirection(Movement.Against);
				fSleepTime = 1f;
				return true;
			case ActionTypes.Rotar:
				animController.SetConditionState("forward", false);
				animController.SetConditionState("movlateralmirror", false);
				animController.SetConditionState("movlateral", true);
				fSleepTime = 2f;
				return true;
			case ActionTypes.RotarInv:
				animController.SetConditionState("forward", false);
				animController.SetConditionState("movlateral", false);
				animController.SetConditionState("movlateralmirror", true);
				fSleepTime = 2f;
				return true;
			case ActionTypes.Carga:
				animController.ActivateAnimCondition("chargebegin");
				return true;
			case ActionTypes.Beam:
				ActivateAnimCondition("beam");
				return true;
			// The altitude actions only set the target flight position and return at once, without
			// any sleep time.
			case ActionTypes.AlturaInicial:
				animController.SetFly(FlyPosition.Altura_Inicial);
				return true;
			case ActionTypes.AlturaInicialPlus:
				animController.SetFly(FlyPosition.Altura_InicialPlus);
				return true;
			case ActionTypes.AlturaPlayer:
				animController.SetFly(FlyPosition.Altura_Jugador);
				return true;
			case ActionTypes.AlturaPlayerPlus:
				animController.SetFly(FlyPosition.Altura_JugadorPlus);
				return true;
			case ActionTypes.Dive:
				ActivateAnimCondition("dive");
				return true;
		}

		return false;
	}

	public override bool CheckCondition (int iCondition) {
		if(bInAction) {
			return false;
		}
		// The checks below return false for any code outside this enum, and for every code while
		// an action runs.
		switch((ConditionTypes)iCondition) {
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
			// AlturaSuelo matches only Altura_InicialBaja; AlturaBaja and AlturaPlus each accept
			// the Inicial and Jugador variant of their level.
			case ConditionTypes.AlturaSuelo:
				return animController.GetFly() == FlyPosition.Altura_InicialBaja;
			case ConditionTypes.AlturaBaja:
				return animController.GetFly() == FlyPosition.Altura_Inicial || animController.GetFly() == FlyPosition.Altura_Jugador;
			case ConditionTypes.AlturaPlus:
				return animController.GetFly() == FlyPosition.Altura_InicialPlus || animController.GetFly() == FlyPosition.Altura_JugadorPlus;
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
		}
		return false;
	}

	protected override bool _IsCommand(string sCommand, bool useOnPressAndRelease) {
		foreach(ConditionTypes condition in System.Enum.GetValues(typeof(ConditionTypes))) {
			if(condition.ToString() == sCommand) {
				return CheckCondition((int)condition);
			}
		}
		return false;
	}

	public override void StopMovement () {
		animController.SetConditionState("forward", false);
		animController.SetConditionState("movlateral", false);
		animController.SetConditionState("movlateralmirror", false);
	}

	/// <summary>
	/// In the Loading scene nothing is initialised. Otherwise the enemy spawns unbreakable,
	/// uninterruptible and out of enemy collisions, and Aparece restores all three once the spawn
	/// animation returns to idle.
	/// </summary>
	public override void Start () {
		if(Application.loadedLevelName == "Loading") {
			return;
		}
		base.Start ();
		animController.SetFly(alturaInicial);

		SpawnEffect();
		bInAction = false;
		SetBreakable(false);
		SetIninterruptible();
		CollideWithEnemies = false;
		StartCoroutine("Aparece");
	}
	
	public IEnumerator Aparece() {
		do {
			ActivateAnimCondition("spawn");
			yield return 0;
		}while(animController.isInState("Base Layer.idle"));

		do {
			yield return 0;
		}while(!animController.isInState("Base Layer.idle"));

		yield return null;
		SetBreakable(true);
		SetInterruptible();
		CollideWithEnemies = true;
		StartIALoop();
	}

	protected override void StartDead () {
		base.StartDead ();
		trailoff();
		bInAction = true;
		CanControl = false;
		StartCoroutine(DropSoulsNDie());
		StopCoroutine("Action_HarAirHurt");
		StartCoroutine(Action_HardHurt());
	}

	protected override void HardHurt () {
		bInAction = true;
		// An enemy hard-hurt in mid-air gets faster gravity so it falls during the hurt animation.
		if(!animController.IsGrounded) {
			animController.SpeedUpGravity();
		}
		StartCoroutine(Action_HardHurt());
	}

	protected override void MinorHurt () {
		ForceAnimCondition("minorhurt");
	}
	
	protected override void LauncherHurt () {
		HardHurt();
	}

	public IEnumerator Action_HardHurt()
	{
		SetInvulnerable(true);
		CollideWithEnemies = false;
		ForceAnimCondition ("hardhurt");
		do{
			yield return 0;
		}while (!animController.isInState ("Base Layer.hardhurt"));
		// A dead enemy goes on to its death effect and OnDeath. A living one regains control,
		// vulnerability and enemy collision only after leaving the hardhurt state.
		if(enemyAttributes.IsDead) {
			yield return new WaitForSeconds(deathEffectWait);
			UseDeathEffect();
			StartCoroutine(OnDeath());
		}
		do{
			yield return 0;
		}while (animController.isInState ("Base Layer.hardhurt"));
		if(!enemyAttributes.IsDead) {
			bInAction = false;
			SetInvulnerable(false);
			CollideWithEnemies = true;
		}
	}
	
	public override IEnumerator OnDeath()
	{
		yield return 0;
		CollideWithEnemies = false;
		tag = "Untagged";
		foreach (GameObject trail in trailGob) {
			trail.SendMessage ("DestroyThis");
		}
		yield return new WaitForSeconds(afterEffectDeathIn);
		lvlEnemies.RemoveEnemy(gameObject);
	}

	/// <summary>
	/// The target position is flattened to the enemy's own height before the distance is measured.
	/// Enemy collisions are off for the duration of the charge, and ChargeLoop is started by name
	/// so StopCharge can stop it.
	/// </summary>
	private void StartCharge () {
		isCharging = true;
		chargeDirection = Direction3Player();
		preChargePos = transform.position;
		targetChargePos = target.transform.position;
		targetChargePos.y = preChargePos.y;
		Vector3 actTPos = transform.position;
		chargeDistance = Vector3.Distance(actTPos, targetChargePos);
		CollideWithEnemies = false;
		animController.SetFly(FlyPosition.Altura_Carga);

		StartCoroutine("ChargeLoop");
	}

	private void StopCharge () {
		// Does nothing unless a charge is running, so overlapping triggers such as a player
		// contact followed by a hit end it only once. It restores enemy collision and moves to the
		// post-charge altitude.
		if(isCharging) {
			ActivateAnimCondition("chargerecover");
			if(!restoringXZrotation) {
				StopCoroutine("ChargeLoop");
			}
			CollideWithEnemies = true;
			isCharging = false;
			chargeDistance = 0;
			animController.SetFly(alturaPostCharge);
		}
	}

	private void ChargeCollision (Collider other) {
		// Any collider carrying PlayerAttributes ends the charge.
		PlayerAttributes player = other.GetComponent<PlayerAttributes>();
		if(player != null) {
			StopCharge();
		}
	}

	private IEnumerator ChargeLoop () {
		float startTime = Time.time;
		float maxTime = startTime + 1;
		RaycastHit hit;
		// The charge continues while it is active, for at most one second, while the enemy is
		// airborne or not a flying enemy, with nothing in chargeLayer within 0.5 units ahead and
		// more than 0.5 units of horizontal distance left to the target.
		while(	isCharging &&
				Time.time < maxTime &&
				(	(	!animController.IsGrounded || 
						!animController.flyEnemy)&&
					!Physics.SphereCast(transform.position + charCtrl.center, charCtrl.radius, transform.forward, out hit, 0.5f, chargeLayer)&&
					animController.DistanceWithoutY(transform.position, target.transform.position) > 0.5f
				)
			) {
			yield return 0;
		}
		// chargerecover is requested every frame until the animator actually enters that state.
		while(!animController.isInState("Base Layer.chargerecover")) {
			ActivateAnimCondition("chargerecover");
			yield return 0;
		}
		isCharging = false;
	}

	private void RestoreDefaultFly() {
		// Returns to the inspector's starting altitude.
		animController.SetFly(alturaInicial);
	}

	protected override void OnHit () {
		base.OnHit ();
		// Any hit interrupts a charge in progress.
		StopCharge();
	}
}
