/*
 * Drives a flying soul enemy that acts only from its chase animation state, picking one of four
 * side variants or a get-back move. Start sets its flight height and starts the AI loop at once,
 * without a spawn sequence. Ordinary hurts have no effect, and death disables the attack collider
 * and sets bInAction. Death and despawn both end by fading the enemy's light to zero over one
 * second through the DropLight coroutine. Despawn also removes boss status, stops the listed
 * particle emitters and waits out any fade or dissolve.
 */
using UnityEngine;
using System.Collections;

public class DarkSoulIA : IA 
{			
	/// <summary>
	/// Emitters switched off during despawn.
	/// </summary>
	public ParticleSystem[] despawnParticles = null;
	
	/// <summary>
	/// Light faded out by DropLight on death and despawn.
	/// </summary>
	public Light selfLight = null;
	/// <summary>
	/// Attack hitbox, disabled as soon as death starts.
	/// </summary>
	public BoxCollider attackCollider = null;
	
	protected bool isCharging = false;
	protected float chargeDistance = 0.0f;
	protected bool restoringXZrotation = false;
	
	protected Vector3 chargeDirection = Vector3.zero;
	protected Vector3 preChargePos = Vector3.zero;
	protected Vector3 targetChargePos = Vector3.zero;
	
	protected CapsuleCollider secondaryColl = null;
	
	protected bool mordiendo = false;
	
	/// <summary>
	/// Flight height applied in Start before anything else runs.
	/// </summary>
	public FlyPosition alturaInicial = FlyPosition.Altura_JugadorPlus;
	/// <summary>
	/// Extra seconds despawn waits after afterEffectDeathIn.
	/// </summary>
	public float despawnWait = 1.0f;
	
	private enum ActionTypes {
		Chase = 0,
		SideVar0 = 1,
		SideVar1 = 2,
		SideVar2 = 3,
		SideVar3 = 4,
		GetBack = 5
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
		AlturaSuelo = 14
	}
	
	/// <summary>
	/// Accepts actions only in the chase state and not while bInAction is set. Each variant just
	/// fires its animator condition, and the result is true when accepted.
	/// </summary>
	public override bool DoAction(int iAction) 
	{
		fSleepTime = 0.0f;
		
		if(!animController.isInState("Base Layer.chase") || 
					bInAction) 
		{
			return false;
		}
		
		animController.SetMovementDirection(Movement.Towards);
		switch((ActionTypes)iAction) {
			case ActionTypes.Chase:
				// StopMovement is empty in this class, so Chase only confirms the current chase.
				StopMovement();
				return true;
			
			case ActionTypes.SideVar0:
				ActivateAnimCondition("sidevar0");
				return true;
			
			case ActionTypes.SideVar1:
				ActivateAnimCondition("sidevar1");
				return true;
			
			case ActionTypes.SideVar2:
				ActivateAnimCondition("sidevar2");
				return true;
			
			case ActionTypes.SideVar3:
				ActivateAnimCondition("sidevar3");
				return true;
			
			case ActionTypes.GetBack:
				ActivateAnimCondition("getback");
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Same gate as DoAction: nothing is true while bInAction is set. AlturaSuelo is the only
	/// height check here for the low initial flight position.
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
				return (enemyAttributes.Clamped01Health < 0.5f);
			case ConditionTypes.EnemyClose:
				return lvlEnemies.CheckOtherClose(gameObject);
			case ConditionTypes.PlayerHardHurt:
				return lvlEnemies.playerHardHurt();
			case ConditionTypes.AlturaSuelo:
				return (animController.GetFly() == FlyPosition.Altura_InicialBaja);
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
		}
		return false;
	}
	
	/// <summary>
	/// Looks up a condition by its exact enum name; an unknown string yields false.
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
	
	/// <summary>
	/// Unlike spawn-animated enemies, this one is vulnerable and runs its AI from its first frame.
	/// </summary>
	public override void Start()
	{
		if(Application.loadedLevelName == "Loading")
		{
			return;
		}
		
		base.Start();	
		
		animController.SetFly(alturaInicial);
		
		SpawnEffect();
		
		bInAction = false;
		
		StartIALoop();
	}
	
	protected override void StartDead()
	{
		base.StartDead();
		
		trailoff();
		
		bInAction = true;
		CanControl = false;
		
		attackCollider.enabled = false;
		
		StartCoroutine(DropSoulsNDie());
		
		StopCoroutine("Action_HarAirHurt");
		
		StartCoroutine(Action_HardHurt());
	}
	
	/// <summary>
	/// Both hard and launcher hurts end in the empty MinorHurt, so hits cause no reaction or
	/// interruption.
	/// </summary>
	protected override void HardHurt()
	{
		MinorHurt();
	}
	
	protected override void MinorHurt()
	{
	}
	
	protected override void LauncherHurt()
	{
		HardHurt();
	}
	
	/// <summary>
	/// Only a dead enemy becomes invulnerable and stops colliding with enemies; for a living one
	/// this coroutine ends at once.
	/// </summary>
	public IEnumerator Action_HardHurt()
	{
		if(enemyAttributes.IsDead)
		{
			SetInvulnerable(true);
			CollideWithEnemies = false;
			
			yield return null;
		}
	}

	/// <summary>
	/// Waits deathEffectWait, then plays the death effect and starts the light fade together. The
	/// enemy is removed from lvlEnemies after afterEffectDeathIn.
	/// </summary>
	public override IEnumerator OnDeath()
	{		
		yield return new WaitForSeconds(deathEffectWait);
		
		UseDeathEffect();
		DestroyLight();
		
		CollideWithEnemies = false;	
		tag = "Untagged";
		
		foreach(GameObject trail in trailGob)
		{
			trail.SendMessage("DestroyThis");
		}
		
		yield return new WaitForSeconds(afterEffectDeathIn);
		
		lvlEnemies.RemoveEnemy(gameObject);
	}
	
	/// <summary>
	/// Strips boss status, control and collision up front so nothing interacts with the enemy while
	/// it fades. The waits add up: afterEffectDeathIn plus despawnWait, then however long fading or
	/// dissolving lasts.
	/// </summary>
	protected override IEnumerator DespawnCoro()
	{
		SetInvulnerable(true);
		bInAction = true;
		CanControl = false;
		CollideWithEnemies = false;
		tag = "Untagged";
		
		enemyAttributes.RemoveBoss();
		
		foreach(GameObject trail in trailGob)
		{
			// DontRequireReceiver lets trails without a DestroyThis handler pass without an error.
			trail.SendMessage("DestroyThis", SendMessageOptions.DontRequireReceiver);
		}
		UseDespawnEffect();
		
		DestroyLight();
		
		foreach(ParticleSystem part in despawnParticles)
		{
			part.enableEmission = false;
		}
		
		yield return new WaitForSeconds(afterEffectDeathIn);
		
		yield return new WaitForSeconds(despawnWait);
		
		while(IsFading() || IsDissolving()) {
			yield return 0;
		}
	}
	
	void DestroyLight()
	{
		StartCoroutine(DropLight());
	}
	
	/// <summary>
	/// Fades linearly from the starting intensity to zero over one second. For example, starting at
	/// 2, half a second in the intensity is 1. The lerp runs after the yield, so the last step can
	/// pass t = 1, which Mathf.Lerp clamps to zero.
	/// </summary>
	IEnumerator DropLight() 
	{
		float startTime = Time.time;
		float startIntensity = selfLight.intensity;
		
		while(Time.time < startTime + 1.0f)
		{
			yield return 0.0f;
			selfLight.intensity = Mathf.Lerp(startIntensity, 0.0f, (Time.time - startTime) / 1.0f);
		}
	}
}
