/*
 * Drives a teleporting boss that casts beams and a rotating kaiser attack from its idle state.
 * Start detaches animController.alternativeRefPoint from its parent, so the kaiser can sweep that
 * point independently. Teleports and effects then move or read it explicitly. Kaiser actions set
 * bInAction, which blocks further actions and conditions until dieKaiser has destroyed the spawned
 * object. Update drops and restores boss status as the player leaves or re-enters
 * enemyAttributes.bossDistance.
 */
using UnityEngine;
using System.Collections;

public class DarkstarIA : IA 
{		
	private enum ActionTypes {
		Idle = 0,
		MagicBeam = 1,
		FollowBeam = 2,
		TeleportRandom = 3,
		TeleportFarest = 4,
		TeleportNearest = 5,
		Kaiser = 6,
		KaiserFollow = 7,
		MagicBeam2 = 8,
		MagicBeam3 = 9
	}
	
	private enum ConditionTypes {
		Distancia0 = 0,
		Distancia1 = 1,
		Distancia2 = 2,
		Distancia3 = 3,
		EnemyClose = 4,
		Vida50Percent = 5,
		PlayerHardHurt = 6,
		AlturaBaja = 7,
		AlturaPlus = 8,
		EnemyInDist0 = 9,
		EnemyInDist1 = 10,
		EnemyInDist2 = 11,
		EnemyInDist3 = 12,
		Vida25Percent = 13,
		PlayerInsideZone = 14
	}
	
	/// <summary>
	/// Prefab spawned for both kaiser variants; the live instance is kept in currKaiser.
	/// </summary>
	public GameObject kaiserPrefab = null;
	public GameObject effectOnPlace = null;
	public PlayerInsider playerInsideZone = null;
	
	/// <summary>
	/// Non-null from spawn until the destroyed object reads as null, which blocks a second kaiser
	/// in the meantime.
	/// </summary>
	protected GameObject currKaiser = null;
	
	/// <summary>
	/// Set once death begins, so MinorHurt plays no further reactions.
	/// </summary>
	protected bool deathStarted = false;
	
	public float kaiserDuration = 3.0f;
	public float kaiserSpeed = 5.0f;
	public float kaiserDestroyWait = 1.2f;
	public float kaiserWaitBeforeRotation = 0.5f;
	
	/// <summary>
	/// Offset added to the reference point for the on-place effect; the default puts it seven units
	/// below.
	/// </summary>
	public Vector3 effectOffset = new Vector3(0.0f,-7.0f,0.0f);
	
	public float bossDistance = 80.0f;
	/// <summary>
	/// Whether the player was within boss range on the last check; it makes each crossing fire only
	/// once.
	/// </summary>
	protected bool closeEnough = true;
	
	public bool hasMinorHurt = true;
	
	/// <summary>
	/// Accepts actions only from idle and not while bInAction is set. Teleports only choose tpPlace
	/// here, and the teleport animation acts on it. Kaiser actions set bInAction themselves, so the
	/// AI stays busy until dieKaiser clears it.
	/// </summary>
	public override bool DoAction(int iAction) 
	{
		fSleepTime = 0.0f;
				
		if(!animController.isInState("Base Layer.idle") || 
					bInAction) 
		{
			return false;
		}
		
		animController.SetMovementDirection(Movement.Towards);
		switch((ActionTypes)iAction) {
			case ActionTypes.Idle:
				StopMovement();
				fDirection = 0.0f;
				return true;
			case ActionTypes.MagicBeam:
				ActivateAnimCondition("magicbeam");
				return true;
			case ActionTypes.FollowBeam:
				ActivateAnimCondition("followbeam");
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
			case ActionTypes.Kaiser:
				ActivateAnimCondition("kaiser");
				bInAction = true;
				return true;
			case ActionTypes.KaiserFollow:
				ActivateAnimCondition("kaiserfollow");
				bInAction = true;
				return true;
			case ActionTypes.MagicBeam2:
				ActivateAnimCondition("magicbeam2");
				return true;
			case ActionTypes.MagicBeam3:
				ActivateAnimCondition("magicbeam3");
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns false for everything while bInAction is set, so the whole kaiser run suppresses
	/// conditions. PlayerInsideZone is false when the enemy belongs to no sub-wave.
	/// </summary>
	public override bool CheckCondition(int iCondition)
	{		
		if(bInAction) 
		{
			return false;
		}
		
		switch((ConditionTypes)iCondition) {
			case ConditionTypes.Distancia0:
				return (Distance2Player() < distances[0]);
			
			case ConditionTypes.Distancia1:
				return (Distance2Player() < distances[1]);
			
			case ConditionTypes.Distancia2:
				return (Distance2Player() < distances[2]);
			
			case ConditionTypes.Distancia3:
				return (Distance2Player() < distances[3]);
			
			case ConditionTypes.Vida50Percent:
				return (enemyAttributes.Clamped01Health < 0.5f);
			
			case ConditionTypes.EnemyClose:
				return lvlEnemies.CheckOtherClose(gameObject);
			
			case ConditionTypes.PlayerHardHurt:
				return lvlEnemies.playerHardHurt();
			
			case ConditionTypes.AlturaBaja:
				return (animController.GetFly() == FlyPosition.Altura_Inicial || animController.GetFly() == FlyPosition.Altura_Jugador);
			
			case ConditionTypes.AlturaPlus:
				return (animController.GetFly() == FlyPosition.Altura_InicialPlus || animController.GetFly() == FlyPosition.Altura_JugadorPlus);
			
			case ConditionTypes.EnemyInDist0:
				return EnemyInDistance(distances[0]);
			
			case ConditionTypes.EnemyInDist1:
				return EnemyInDistance(distances[1]);
			
			case ConditionTypes.EnemyInDist2:
				return EnemyInDistance(distances[2]);
			
			case ConditionTypes.EnemyInDist3:
				return EnemyInDistance(distances[3]);
			case ConditionTypes.Vida25Percent:
				return (enemyAttributes.Clamped01Health < 0.25f);
			case ConditionTypes.PlayerInsideZone:
				return enemyAttributes.SubWave != null && enemyAttributes.SubWave.GetWave.PlayerInZone();
		}
		
		return false;
	}
	
	/// <summary>
	/// Runs only for bosses. Leaving range removes boss status only if this enemy is the current
	/// boss. Coming back within range calls SetHP once with the stored health, and closeEnough
	/// keeps either branch from repeating every frame.
	/// </summary>
	void Update() 
	{
		if(enemyAttributes.isBoss)
		{
			if(closeEnough)
			{
				if(Vector3.Distance(transform.position, lvlEnemies.PlayerGObj.transform.position) > enemyAttributes.bossDistance && enemyAttributes.IsCurrentBoss())
				{
					closeEnough = false;
					enemyAttributes.RemoveBoss();
				}
			}
			else
			{
				
				if(Vector3.Distance(transform.position, lvlEnemies.PlayerGObj.transform.position) <= enemyAttributes.bossDistance)
				{
					closeEnough = true;
					enemyAttributes.SetHP(enemyAttributes.Health);
				}
			}
		}
	}
	
	/// <summary>
	/// Matches the command against condition enum names exactly; anything else yields false.
	/// </summary>
	protected override bool _IsCommand(string sCommand, bool useOnPressAndRelease)
	{
		foreach(ConditionTypes conditionType in System.Enum.GetValues(typeof(ConditionTypes))) {
			if(conditionType.ToString() == sCommand) {
				return CheckCondition((int)conditionType);
			}
		}		
		return false;
	}
	
	public override void StopMovement()
	{	
	}
	
	public override void Start()
	{
		if(Application.loadedLevelName == "Loading")
		{
			return;
		}
		
		base.Start();	
		
		SpawnEffect();
		
		bInAction = false;
		
		SetInvulnerable(true);
		
		CollideWithEnemies = false;

		// Detaching the reference point lets kaiser rotation turn it without turning the enemy;
		// from here its position must be updated by hand, as TeleportToPlace does.
		animController.alternativeRefPoint.parent = null;
		
		// Seeds closeEnough from the starting distance so Update's first check reflects where the
		// player is.
		closeEnough = (Vector3.Distance(transform.position, lvlEnemies.PlayerGObj.transform.position) <= enemyAttributes.bossDistance);
		
		StartCoroutine("Aparece");
	}
	
	/// <summary>
	/// Re-fires spawn until the animator leaves idle, then clears the spawn condition every frame
	/// until idle returns. This leaves the trigger from re-firing the spawn. Invulnerability lasts
	/// until then, and the AI loop starts last.
	/// </summary>
	public IEnumerator Aparece()
	{
		do 
		{
			ActivateAnimCondition("spawn");
			yield return 0;
		} while(animController.isInState("Base Layer.idle"));
		
		do 
		{
			animController.SetConditionState("spawn", false);
			yield return 0;
		} while(!animController.isInState("Base Layer.idle"));
		
		yield return null;
		
		SetInvulnerable(false);
		CollideWithEnemies = true;
		StartIALoop();
	}
	
	/// <summary>
	/// Both hurt coroutines are stopped by name before the death version starts, so only one drives
	/// the animator.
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
		
		StartCoroutine(Action_HardHurt());
	}
	
	protected override void HardHurt()
	{
		MinorHurt();
	}
	
	/// <summary>
	/// Grounded hits play minorhurt. Airborne hits only slow gravity. After death starts, or when
	/// hasMinorHurt is off, hits do nothing.
	/// </summary>
	protected override void MinorHurt()
	{
		if(!deathStarted && hasMinorHurt)
		{
			if(animController.IsGrounded)
			{
				ForceAnimCondition("minorhurt");
			}
			else
			{
				animController.SlowGravity();
			}
		}
	}
	
	protected override void LauncherHurt()
	{
		HardHurt();
	}
	
	/// <summary>
	/// Despite the name, this runs the death sequence: it sets the death condition and waits for
	/// the scaledown state. A dead enemy gets its death effect after deathEffectWait and then
	/// DropSoulsNDie. bInAction and collision come back only if the enemy is still alive once
	/// scaledown ends.
	/// </summary>
	public IEnumerator Action_HardHurt()
	{
		SetInvulnerable(true);
		CollideWithEnemies = false;
		
		animController.SetConditionState("death", true);
		
		do {
			yield return 0;
		} while(!animController.isInState("Base Layer.scaledown"));
		
		if(enemyAttributes.IsDead)
		{
			yield return new WaitForSeconds(deathEffectWait);
			UseDeathEffect();
			
			StartCoroutine(DropSoulsNDie());
		}
		
		do {
			yield return 0;
		} while(animController.isInState("Base Layer.scaledown"));

		if(!enemyAttributes.IsDead) {
			bInAction = false;
			CollideWithEnemies = true;
		}
	}

	public override IEnumerator OnDeath()
	{	
		yield return 0;
		CollideWithEnemies = false;	
		
		tag = "Untagged";
		
		foreach(GameObject trail in trailGob)
		{
			trail.SendMessage("DestroyThis", SendMessageOptions.DontRequireReceiver);
		}
		
		yield return new WaitForSeconds(afterEffectDeathIn);
		
		lvlEnemies.RemoveEnemy(gameObject);
	}
	
	/// <summary>
	/// Does nothing while a kaiser still exists, including one that is waiting to be destroyed.
	/// </summary>
	void StartKaiser() 
	{
		if(currKaiser == null)
		{
			StartCoroutine("UseKaiser");
		}
	}
	
	void StartKaiserFollow() 
	{
		if(currKaiser == null)
		{
			StartCoroutine("UseKaiserFollow");
		}
	}
	
	/// <summary>
	/// Spawns the kaiser one unit ahead of the reference point and parents it, so it turns with the
	/// point. endsAt is fixed before the kaiserWaitBeforeRotation pause, so the pause eats into
	/// kaiserDuration: with the defaults the sweep lasts about 2.5 of the 3 seconds.
	/// </summary>
	IEnumerator UseKaiser() 
	{
		Quaternion rotateToTarget = Quaternion.identity;
		rotateToTarget.eulerAngles = new Vector3(0.0f,-90.0f,0.0f);
		
		currKaiser = Instantiate(kaiserPrefab, animController.alternativeRefPoint.position + animController.alternativeRefPoint.TransformDirection(new Vector3(0.0f,0.0f,1.0f)), animController.alternativeRefPoint.rotation*rotateToTarget) as GameObject;
		
		currKaiser.transform.parent = animController.alternativeRefPoint;

		float endsAt = Time.time + kaiserDuration;
		
		// Vector from the player to the reference point, flattened to the ground plane.
		Vector3 relativePos = animController.alternativeRefPoint.position - target.transform.position;
       	relativePos.y = 0;
		
		relativePos.Normalize();
		
		Quaternion rotationToPlayer = Quaternion.LookRotation(relativePos, Vector3.up);
		
		// A level vector has only a yaw, so the normalized angles usually reduce to (0, 1, 0).
		// Their y component then sets the sweep to kaiserSpeed degrees per second, about 12.5
		// degrees over the default run.
		Vector3 normalizedEuler = rotationToPlayer.eulerAngles.normalized;
		
		// The sweep direction is fixed once here. It is negated when the player lies on the
		// reference point's left, since relativePos then lies closer to its right.
		if(Vector3.Distance(relativePos, animController.alternativeRefPoint.right) < Vector3.Distance(relativePos, -animController.alternativeRefPoint.right))
		{
			normalizedEuler *= -1;
		}
		
		yield return new WaitForSeconds(kaiserWaitBeforeRotation);
		
		// Stops movement so the boss stays put while the point turns.
		animController.SetDirection(Vector3.zero, Movement.None);
		
		while(Time.time < endsAt)
		{			
			animController.alternativeRefPoint.Rotate(new Vector3(0.0f, normalizedEuler.y, 0.0f) * kaiserSpeed * Time.deltaTime);
			
			yield return 0;
		}
		
		DestroyKaiser();
		ActivateAnimCondition("kaiserends");
	}
	
	/// <summary>
	/// Like UseKaiser, but recomputes the turn direction every frame to track the player. It does
	/// nothing once the reference point faces the player exactly.
	/// </summary>
	IEnumerator UseKaiserFollow() 
	{
		Quaternion rotateToTarget = Quaternion.identity;
		rotateToTarget.eulerAngles = new Vector3(0.0f, 266.4f, 0.0f);
		
		currKaiser = Instantiate(kaiserPrefab, animController.alternativeRefPoint.position + animController.alternativeRefPoint.TransformDirection(new Vector3(0.0f,0.0f,1.0f)), animController.alternativeRefPoint.rotation*rotateToTarget) as GameObject;
		
		currKaiser.transform.parent = animController.alternativeRefPoint;

		float endsAt = Time.time + kaiserDuration;
		
		yield return new WaitForSeconds(kaiserWaitBeforeRotation);
		
		animController.SetDirection(Vector3.zero, Movement.None);
		
		while(Time.time < endsAt)
		{			
			Vector3 relativePos = animController.alternativeRefPoint.position - target.transform.position;
	       	relativePos.y = 0;
			
			relativePos.Normalize();
			
			Quaternion rotationToPlayer = Quaternion.LookRotation(relativePos, Vector3.up);
		
			Vector3 normalizedEuler = rotationToPlayer.eulerAngles.normalized;
		
			if(Vector3.Distance(relativePos, animController.alternativeRefPoint.right) < Vector3.Distance(relativePos, -animController.alternativeRefPoint.right))
			{
				normalizedEuler *= -1;
			}
			
			if(relativePos*-1 != animController.alternativeRefPoint.forward)
			{
				Vector3 negativeRelative = relativePos * -1;
				Quaternion test;
				test = new Quaternion();
				test.eulerAngles = negativeRelative;
				
				float deltaTime = Time.deltaTime;
			
				Vector3 toRotate = new Vector3(0.0f, normalizedEuler.y, 0.0f) * kaiserSpeed * deltaTime;
				
				// If this frame's step would pass the remaining yaw gap, the point snaps to face
				// the player at its own height instead. For example, a 0.1-degree step with 0.05
				// degrees left triggers the snap.
				if(Mathf.Abs(toRotate.y) > Mathf.Abs(animController.alternativeRefPoint.rotation.eulerAngles.y - Quaternion.LookRotation(negativeRelative, Vector3.up).eulerAngles.y))
				{
					animController.alternativeRefPoint.LookAt(new Vector3(target.transform.position.x, animController.alternativeRefPoint.position.y, target.transform.position.z));
				}
				else
				{
					animController.alternativeRefPoint.Rotate(toRotate);
				}
			}
			 
			
			yield return 0;
		}
		
		DestroyKaiser();
		ActivateAnimCondition("kaiserends");
	}
	
	/// <summary>
	/// Safe to call when no kaiser exists. The two sweep coroutines can be stopped by name because
	/// they were started by name. dieKaiser does the rest of the cleanup.
	/// </summary>
	void DestroyKaiser()
	{
		if(currKaiser != null)
		{
			StopCoroutine("UseKaiser");
			StopCoroutine("UseKaiserFollow");
			ActivateAnimCondition("kaiserends");
			StartCoroutine(dieKaiser());
		}
	}
	
	/// <summary>
	/// Unparents the kaiser so it stays put, stops its emitters and disables its colliders so it no
	/// longer hits. Only after kaiserDestroyWait is it destroyed and bInAction cleared. Unity then
	/// reports the destroyed reference as null, which frees StartKaiser again.
	/// </summary>
	IEnumerator dieKaiser()
	{
		currKaiser.transform.parent = null;
		
		foreach(ParticleEmitter emitter in currKaiser.GetComponentsInChildren<ParticleEmitter>())
		{
			emitter.emit = false;
		}
		
		foreach(Collider coll in currKaiser.GetComponentsInChildren<Collider>())
		{
			coll.enabled = false;
		}
		
		yield return new WaitForSeconds(kaiserDestroyWait);
		
		Destroy(currKaiser);
		
		bInAction = false;
	}
	
	/// <summary>
	/// A hit cancels any chosen teleport target and ends a running kaiser.
	/// </summary>
	protected override void OnHit()
	{
		base.OnHit();
		tpPlace = TeleportPlace.None;
		DestroyKaiser();
	}
	
	protected override void TeleportToPlace() 
	{
		base.TeleportToPlace();
		// The detached reference point does not follow the teleport, so it is moved onto the new
		// position.
		animController.alternativeRefPoint.position = transform.position;
	}
	
	void UseEffectOnPlace() 
	{
		// The effect's rotation is the reference point's rotation combined with the prefab's own
		// rotation.
		animController.SpawnEffect(effectOnPlace, animController.alternativeRefPoint.position + effectOffset, animController.alternativeRefPoint.rotation * effectOnPlace.transform.rotation,null,true);
	}
}
