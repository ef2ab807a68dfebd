/*
 * Drives a flying scythe enemy's AI through a fixed action list and condition list. Both are
 * addressed by integer index and mapped onto animator conditions. Spawning runs as a coroutine
 * that keeps the enemy invulnerable and out of enemy collision until the spawn animation returns
 * to idle, and only then starts the AI loop. The zig-zag attack is a chain of alternating lateral
 * dashes counted down in currJumps, with the animator's inZigZag flag marking the chain. Hurt and
 * death paths set bInAction, which makes both DoAction and CheckCondition refuse to act.
 */
using UnityEngine;
using System.Collections;

public class CherubIA : IA 
{
	/// <summary>
	/// Dashes still allowed in the zig-zag; NextZigZag decrements it once per call.
	/// </summary>
	int currJumps;
	public int zigZagJumps = 4;
	/// <summary>
	/// Name of the last dash condition fired, used by NextZigZag to alternate sides.
	/// </summary>
	string lastZigZag = string.Empty;
	
	private enum ActionTypes {
		Idle = 0,
		Acercarse = 1,
		Alejarse = 2,
		BackDash = 3,
		Combo = 4,
		Double = 5,
		Throw = 6,
		Rotar = 7,
		RotarInv = 8,
		StartZigZag = 9,
		Charge = 10
	}
	
	private enum ConditionTypes {
		Distancia0 = 0,
		Distancia1 = 1,
		Distancia2 = 2,
		Distancia3 = 3,
		EnemyClose = 4,
		PocaVida = 5, 
		PlayerHardHurt = 6,
		AlturaBaja = 7,
		AlturaPlus = 8,
		Grounded = 9,
		EnemyInDist0 = 10,
		EnemyInDist1 = 11,
		EnemyInDist2 = 12,
		EnemyInDist3 = 13,
		InZigZag = 14
	}
	
	/// <summary>
	/// Returns true when the action was accepted. fSleepTime is reset first, so a refused action
	/// leaves no sleep time behind. Actions are only accepted in idle or walk, or mid lateral dash
	/// while inZigZag is on, so a zig-zag can chain into its next step. Nothing is accepted while
	/// bInAction is set.
	/// </summary>
	public override bool DoAction(int iAction) 
	{
		fSleepTime = 0.0f;
		
		if(!(animController.isInState("Base Layer.idle") || 
			animController.isInState("Base Layer.walk") ||
			((animController.isInState("Base Layer.lateraldash") ||
			animController.isInState("Base Layer.lateraldashmirror")) && animController.IsAnimCondition("inZigZag"))) || 
					bInAction) 
		{
			return false;
		}
		
		animController.SetMovementDirection(Movement.Towards);
		switch((ActionTypes)iAction) {
			case ActionTypes.Idle:
				StopMovement();
				return true;
			case ActionTypes.Combo:
				ActivateAnimCondition("combo");
				return true;
			case ActionTypes.Acercarse:
				animController.SetConditionState("walk", true);
				fSleepTime = 0.5f;
				return true;
			case ActionTypes.Alejarse:
				animController.SetConditionState("walk", true);
				// Direction is flipped to Against after the Towards set above, so this walk moves
				// away from the player.
				UpdateDirections(Movement.Against);
				SetDirection(Movement.Against);
				fSleepTime = 1.0f;
				return true;
			case ActionTypes.BackDash:
				ActivateAnimCondition("backdash");
				return true;
			case ActionTypes.Rotar:
				// Clearing inZigZag makes this a one-off dash, so the mid-dash exception in the
				// state check no longer admits new actions.
				animController.SetConditionState("inZigZag", false);
				ActivateAnimCondition("lateraldash");
				return true;
			case ActionTypes.RotarInv:
				animController.SetConditionState("inZigZag", false);
				ActivateAnimCondition("lateraldashmirror");
				return true;
			case ActionTypes.Double:
				ActivateAnimCondition("doublescythe");
				return true;
			case ActionTypes.Throw:
				ActivateAnimCondition("throwscythe");
				return true;
			case ActionTypes.StartZigZag:
				lastZigZag = (Random.Range(0,1) == 0) ? "movlateral" : "movlateralmirror";
				fSleepTime = Random.Range(0.5f,2.0f);
				// The countdown starts at zigZagJumps. With the default 4, calls to NextZigZag at
				// 4, 3, 2, 1 and 0 each fire a dash, which is five dashes, and the sixth call
				// clears inZigZag.
				currJumps = zigZagJumps;
				
				NextZigZag();
				return true;
			case ActionTypes.Charge:
				ActivateAnimCondition("charge");
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Every condition reads false while bInAction is set, so no branch of the AI fires during hurt
	/// or death. Distance checks are strict, so a distance equal to the threshold fails. Indexes
	/// outside the enum also return false.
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
			case ConditionTypes.PocaVida:
				// For example, a health fraction of 0.4 passes and 0.5 does not.
				return (enemyAttributes.Clamped01Health < 0.5f);
			case ConditionTypes.EnemyClose:
				return lvlEnemies.CheckOtherClose(gameObject);
			case ConditionTypes.PlayerHardHurt:
				return lvlEnemies.playerHardHurt();
			case ConditionTypes.AlturaBaja:
				return (animController.GetFly() == FlyPosition.Altura_Inicial || animController.GetFly() == FlyPosition.Altura_Jugador);
			case ConditionTypes.AlturaPlus:
				return (animController.GetFly() == FlyPosition.Altura_InicialPlus || animController.GetFly() == FlyPosition.Altura_JugadorPlus);
			case ConditionTypes.Grounded:
				return (charCtrl.isGrounded);
			case ConditionTypes.EnemyInDist0:
				return EnemyInDistance(distances[0]);
			case ConditionTypes.EnemyInDist1:
				return EnemyInDistance(distances[1]);
			case ConditionTypes.EnemyInDist2:
				return EnemyInDistance(distances[2]);
			case ConditionTypes.EnemyInDist3:
				return EnemyInDistance(distances[3]);
			case ConditionTypes.InZigZag:
				return animController.IsAnimCondition("inZigZag");
		}
		return false;
	}
	
	/// <summary>
	/// Resolves a condition by its exact, case-sensitive enum name; a string matching no name
	/// returns false.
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
		animController.SetConditionState("walk", false);
		animController.SetConditionState("inZigZag", false);
	}
	
	public override void Start()
	{
		// In the scene named Loading the enemy does no setup, and the AI never starts.
		if(Application.loadedLevelName == "Loading")
		{
			return;
		}
		
		base.Start();	
		
		SpawnEffect();
		
		bInAction = false;
		
		SetInvulnerable(true);
		
		CollideWithEnemies = false;
		
		StartCoroutine("Aparece");
	}
	
	/// <summary>
	/// The first loop re-triggers spawn every frame until the animator leaves idle, so the trigger
	/// cannot be missed. The second loop then waits for the return to idle. Only after one more
	/// frame are damage and enemy collision restored and the AI loop started.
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
			yield return 0;
		} while(!animController.isInState("Base Layer.idle"));
		
		yield return null;
		
		SetInvulnerable(false);
		CollideWithEnemies = true;
		StartIALoop();
	}
	
	/// <summary>
	/// bInAction stays true from here on, so the AI stops choosing actions and conditions for the
	/// rest of the death sequence.
	/// </summary>
	protected override void StartDead()
	{
		base.StartDead();
		
		trailoff();
		
		bInAction = true;
		CanControl = false;
		
		StartCoroutine(DropSoulsNDie());
		
		StopCoroutine("Action_HarAirHurt");
		
		StartCoroutine(Action_HardHurt());
	}
	
	protected override void HardHurt()
	{
		// Holds off AI decisions until Action_HardHurt clears the flag again, which it does only
		// if the enemy survives.
		bInAction = true;
		
		if(!animController.IsGrounded)
		{
			animController.SpeedUpGravity();
		}
		
		// The float overload of Random.Range includes both ends, so a counterChance of 0.25
		// counters on about a quarter of hard hits and 1.0 always counters.
		if(!IsDead() && UnityEngine.Random.Range(0,1.0f) <= counterChance)
		{
			ActivateAnimCondition("counter");
		}
		StartCoroutine(Action_HardHurt());
	}
	
	protected override void MinorHurt()
	{		
		if(!IsDead() && UnityEngine.Random.Range(0,1.0f) <= counterChance)
		{
			ActivateAnimCondition("counter");
		}
		
		ForceAnimCondition("minorhurt");
	}
	
	protected override void LauncherHurt()
	{
		HardHurt();
	}
	
	/// <summary>
	/// Keeps the enemy invulnerable for the whole hardhurt state. The first loop waits for the
	/// animator to enter that state. If the enemy is dead by then, the death effect and OnDeath
	/// start after deathEffectWait. Once the state is left, control and vulnerability come back
	/// only to a living enemy.
	/// </summary>
	public IEnumerator Action_HardHurt()
	{
		SetInvulnerable(true);
		CollideWithEnemies = false;
		
		ForceAnimCondition("hardhurt");
		
		do {
			yield return 0;
		} while(!animController.isInState("Base Layer.hardhurt"));
		
		if(enemyAttributes.IsDead)
		{
			yield return new WaitForSeconds(deathEffectWait);
			
			UseDeathEffect();
			StartCoroutine(OnDeath());
		}
		
		do {
			yield return 0;
		} while(animController.isInState("Base Layer.hardhurt"));
		
		if(!enemyAttributes.IsDead) {
			bInAction = false;
			SetInvulnerable(false);
			CollideWithEnemies = true;
		}
	}

	/// <summary>
	/// The one-frame wait runs before the tag is cleared and the trails are destroyed. The enemy
	/// leaves lvlEnemies only after afterEffectDeathIn.
	/// </summary>
	public override IEnumerator OnDeath()
	{	
		yield return 0;
		CollideWithEnemies = false;	
		
		tag = "Untagged";
		
		foreach(GameObject trail in trailGob)
		{
			trail.SendMessage("DestroyThis");
		}
		
		yield return new WaitForSeconds(afterEffectDeathIn);
		
		lvlEnemies.RemoveEnemy(gameObject);
	}
	
	protected override void OnHit() 
	{
		base.OnHit();
		// A hit ends any running zig-zag, since DoAction stops accepting mid-dash actions once the
		// flag is off.
		animController.SetConditionState("inZigZag", false);
	}
	
	/// <summary>
	/// Anything in lastZigZag other than lateraldash leads to lateraldash, and lateraldash leads to
	/// its mirror, so consecutive dashes alternate sides.
	/// </summary>
	void NextZigZag() 
	{
		if(currJumps >= 0) 
		{	
			animController.SetConditionState("inZigZag", true);
			
			string animZigZag = (lastZigZag == "lateraldash") ? "lateraldashmirror" : "lateraldash";
			
			lastZigZag = animZigZag;
			
			ActivateAnimCondition(animZigZag);
		}
		else
		{
			animController.SetConditionState("inZigZag", false);
		}
		
		currJumps--;
	}
	
}
