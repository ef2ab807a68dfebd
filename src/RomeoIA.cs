/*
 * Drives a boss enemy: the IA loop asks CheckCondition and DoAction, and animator states gate
 * every action. Teleport actions store a destination in tpPlace and a follow-up state in afterTp;
 * StartTeleport later runs TpCoro or AirIdleCoro from that value. StartSwordAttacks switches the
 * back swords off, Update then spawns timed beam effects picked by health phase and, once
 * beamSwordsDuration has passed, forces the next action to RecoverSwords. The buff methods keep
 * the damage, heal and invulnerability particle sets in step with particlesOn, and the
 * invulnerability buff makes every hit count as blocked.
 */
using UnityEngine;
using System.Collections;

public class RomeoIA : IA
{
	public GameObject invulParticle;
	
	/// <summary>
	/// Counter attacks use "counter"/"counter2" inside this range and a swords dive beyond it.
	/// </summary>
	public float distance2Counter=5;
	/// <summary>
	/// Indexed by the FadeInSwordN/FadeOutSwordN methods: Sword1 is element 0, so at least eight
	/// entries are needed for all of them to work.
	/// </summary>
	public MaterialFader[] backSwords;
	public float swordFadeSpeed=1;
	public GameObject targetMsg;
	public float tpWait=.5f;
	public string onDeathMsg=string.Empty;
	public EnemiesWave fakeWave;
	public RedLadyIA redLady; 
	public float airIdleDuration=10;
	public GameObject airIdleEffect;
	/// <summary>
	/// Set by Update when the sword downtime ends; DoAction then replaces any requested action with
	/// RecoverSwords until that action runs.
	/// </summary>
	private bool forceRecoverSwords;
	/// <summary>
	/// Shared by CheckDeath and Action_Death so only one of them starts the death effect and soul
	/// drop.
	/// </summary>
	private bool deathEffectStarted;
	/// <summary>
	/// Ascending health thresholds; the first one at or above current health picks the beam phase,
	/// e.g. health 0.4 selects index 1 (phase1Effects).
	/// </summary>
	public float[] beamPhaseHealth=new float[]{0.25f,0.5f,0.75f,1};
	public GameObject[] phase0Effects;
	/// <summary>
	/// Parallel to phase0Effects: the wait at the same random index sets the delay to the next
	/// beam.
	/// </summary>
	public float[] phase0Waits;
	public GameObject[] phase1Effects;
	public float[] phase1Waits;
	public GameObject[] phase2Effects;
	public float[] phase2Waits;
	public GameObject[] phase3Effects;
	public float[] phase3Waits;
	public float beamSwordsDuration=20;
	/// <summary>
	/// False during the beam attack window; while false, blocked hits trigger an escape teleport
	/// instead of a block.
	/// </summary>
	private bool swordsActive=true;
	private float swordReactivateAt;
	private float nextSwordEffectAt;
	public float[] defensiveMoveHealth;
	public float[] defensiveMoveChance;
	public AudioClip recoverSwordsSound;	
	public GameObject tpEffect;
	public GameObject swordTpEffect;
	
	bool counterState;
	/// <summary>
	/// Animator state forced after the teleport; "airidle" instead routes StartTeleport to
	/// AirIdleCoro.
	/// </summary>
	string afterTp="spawn";
	
	public ParticleSystem[] particlesDmg;
	public ParticleEmitter[] emitterDmg;
	public ParticleSystem[] particlesHeal;
	public ParticleEmitter[] emitterHeal;
	public ParticleSystem[] particlesInvul;
	public ParticleEmitter[] emitterInvul;
	/// <summary>
	/// Index 0 is damage, 1 heal and 2 invulnerability, matching the StartBuff/StopBuff indices.
	/// </summary>
	private bool[] particlesOn=new bool[3];
	
	public RedLadyIA lady;
	private int magicHits;
	
	private enum ActionTypes
	{
		Idle,
		Acercarse,
		Alejarse,		
		Rotar,
		RotarInv,
		SwordSphere,
		SwordThrust,
		Multislash,
		SwordsDive,
		TeleportRandom,
		TeleportNearest,
		TeleportFarest,
		RecoverSwords,
		AirIdle,
		Spell,
		Spell2,
	}
	
	private enum ConditionTypes
	{
		Distancia0,
		Distancia1,
		Distancia2,
		Distancia3,
		Vida25Percent,
		Vida50Percent,
		Vida75Percent,
		PlayerHardHurt,
		StickyOnPlayer,
		SwordsActive,
		RedLadyAir,
		EnemyClose,		
	}
	
	/// <summary>
	/// Accepts an action only from a locomotion state while not in an action; otherwise returns
	/// false so the caller can retry. fSleepTime is how long a movement action holds before the
	/// next decision (1 s walking, 2 s strafing).
	/// </summary>
	public override bool DoAction (int iAction)
	{
		fSleepTime = 0;
		
		if((animController.isInState("Base Layer.idle")||animController.isInState("Base Layer.walk")||animController.isInState("Base Layer.movlateral")||animController.isInState("Base Layer.movlateralmirror"))&&!bInAction)
		{	
			if(forceRecoverSwords)
				iAction=(int)ActionTypes.RecoverSwords;
			
			animController.SetMovementDirection(Movement.Towards);
			switch ((ActionTypes)iAction) 
			{
			case ActionTypes.Idle: 					
				StopMovement();
				fDirection=0;
				return true;
			case ActionTypes.Acercarse:
				animController.SetConditionState("movlateral",false);				
				animController.SetConditionState("movlateralmirror",false);				
				animController.SetConditionState("walk",true);
				
				fSleepTime = 1.0f;					
				return true;
			case ActionTypes.Alejarse:
				animController.SetConditionState("movlateral",false);
				animController.SetConditionState("movlateralmirror",false);
				animController.SetConditionState("walk",true);
				
				UpdateDirections(Movement.Against);
				SetDirection(Movement.Against);
				
				fSleepTime = 1.0f;					
				return true;
			case ActionTypes.Rotar:
				animController.SetConditionState("walk",false);
				animController.SetConditionState("movlateralmirror",false);

				animController.SetConditionState("movlateral",true);
				fSleepTime = 2.0f;
				return true;
			case ActionTypes.RotarInv:
				animController.SetConditionState("walk",false);
				animController.SetConditionState("movlateral",false);				
				
				animController.SetConditionState("movlateralmirror",true);
				fSleepTime = 2.0f;
				return true;
			case ActionTypes.SwordSphere:
				ActivateAnimCondition("swordsphere");
				return true;
			case ActionTypes.SwordThrust:				
				ActivateAnimCondition("swordthrust");
				return true;
			case ActionTypes.Multislash:
				ActivateAnimCondition("multislash");
				return true;
			case ActionTypes.SwordsDive:				
				ActivateAnimCondition("swordsdive");
				return true;
			case ActionTypes.TeleportRandom:
				tpPlace=TeleportPlace.RandomPoint;
				afterTp="spawn";
				ActivateAnimCondition("tp");
				return true;
			case ActionTypes.TeleportNearest:
				// Only records the destination; no "tp" animation is triggered here.
				tpPlace=TeleportPlace.Closest2Player;
				return true;
			case ActionTypes.TeleportFarest:
				tpPlace=TeleportPlace.Farest2Player;
				afterTp="spawn";
				ActivateAnimCondition("tp");				
				return true;
			case ActionTypes.RecoverSwords:
				// Cleared here so the override in DoAction fires once; the teleport then plays
				// like TeleportFarest.
				forceRecoverSwords=false;
				tpPlace=TeleportPlace.Farest2Player;
				afterTp="spawn";
				ActivateAnimCondition("tp");
				return true;
			case ActionTypes.AirIdle:	
				tpPlace=TeleportPlace.Special;
				animController.SetConditionState("airidleend",false);
				afterTp="airidle";
				ActivateAnimCondition("tp");
				return true;
			case ActionTypes.Spell:
				ActivateAnimCondition("spell");
				return true;
			case ActionTypes.Spell2:
				ActivateAnimCondition("spell2");
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Runs the teleport coroutine chosen by the last teleport action, using its stored afterTp.
	/// </summary>
	public void StartTeleport()
	{
		if(afterTp=="airidle")
			StartCoroutine(AirIdleCoro());
		else
			StartCoroutine(TpCoro(afterTp));
	}
	
	public override bool CheckCondition (int iCondition) 
	{
		// No condition holds while an action runs, which blocks new decisions mid-teleport or
		// mid-hurt.
		if(bInAction) return false;
		
		switch ((ConditionTypes)iCondition) 
		{
		case ConditionTypes.Distancia0: 
			return Distance2Player()<distances[0];
		case ConditionTypes.Distancia1: 
			return Distance2Player()<distances[1];
		case ConditionTypes.Distancia2:
			return Distance2Player()<distances[2];
		case ConditionTypes.Distancia3: 
			return Distance2Player()<distances[3];
		case ConditionTypes.Vida25Percent: 
			// Health is read as a 0–1 fraction, so 0.2 satisfies Vida25Percent, Vida50Percent and
			// Vida75Percent at once.
			return enemyAttributes.Clamped01Health<0.25f;
		case ConditionTypes.Vida50Percent: 
			return enemyAttributes.Clamped01Health<0.5f;
		case ConditionTypes.Vida75Percent: 
			return enemyAttributes.Clamped01Health<0.75f;
		case ConditionTypes.PlayerHardHurt: 
			return lvlEnemies.playerHardHurt();
		case ConditionTypes.StickyOnPlayer: 
			return lvlEnemies.GetSticky()!=null;
		case ConditionTypes.SwordsActive: 
			return swordsActive;
		case ConditionTypes.RedLadyAir:
			return redLady!=null&&redLady.OnAir();
		case ConditionTypes.EnemyClose:
			return lvlEnemies.CheckOtherClose(gameObject);
		}
		return false;
	}
	
	protected override void ApplyDamage2(DamageInfo stDamageInfo) 
	{
		base.ApplyDamage2(stDamageInfo);
		// Checked after every damage application so a killing blow triggers the death effect even
		// outside the death animation path.
		StartCoroutine(CheckDeath());
	}
	
	protected IEnumerator CheckDeath()
	{
		// Does nothing if already started, so repeated lethal hits do not run the effect twice.
		if(enemyAttributes.IsDead && !deathEffectStarted)
		{		
			deathEffectStarted = true;
			yield return new WaitForSeconds(deathEffectWait);			
			UseDeathEffect();
			StartCoroutine(DropSoulsNDie());
		}
	}
	
	protected override bool _IsCommand(string sCommand, bool useOnPressAndRelease)
	{
		// Matches a command string to a condition name, e.g. "SwordsActive" evaluates that
		// condition; unknown names give false.
		foreach(ConditionTypes condition in System.Enum.GetValues(typeof(ConditionTypes)))
		{
			if(condition.ToString()==sCommand)
				return CheckCondition((int)condition);
		}
		return false;
	}
	
	public override void StopMovement() 
	{		
		animController.SetConditionState("walk",false);
		animController.SetConditionState("movlateral",false);
		animController.SetConditionState("movlateralmirror",false);
	}
	
	public override void Start()
	{	
		// Skips all setup in the scene named "Loading".
		if(Application.loadedLevelName=="Loading")
			return;
		
		base.Start();					
		bInAction = false;
		
		trailoff();			
		SpawnEffect();
		SetBlock(true);
		
		// Registers with the level's enemy list before the decision loop starts.
		LevelEnemies.GetLevelEnemies().AddEnemy(gameObject, null);
		StartIALoop();
	}
	
	/// <summary>
	/// Keeps requesting "spawn" until the animator leaves idle, then waits for the return to idle
	/// and one more frame before starting the IA loop.
	/// </summary>
	public IEnumerator Aparece()
	{
		do{
			ActivateAnimCondition("spawn");
			yield return 0;
		}while(animController.isInState("Base Layer.idle"));
		
		do{
			yield return 0;
		}while(!animController.isInState("Base Layer.idle"));
		
		yield return null;
		
		StartIALoop();
	}
	
	protected override void StartDead()
	{
		base.StartDead();
		trailoff();
		
		bInAction = true;
		CanControl = false;
		StartCoroutine(Action_Death());
	}
	
	IEnumerator Action_Death()
	{		
		animController.SetConditionState("death",true);
		
		// Waits until the death state is actually entered so the condition can be cleared without
		// the transition being lost.
		do{
			yield return 0;
		}while(!animController.isInState("Base Layer.death"));				
		
		animController.SetConditionState("death",false);		
		// CheckDeath may already have started the effect from the damage path.
		if(deathEffectStarted)
			yield break;
		deathEffectStarted = true;
		yield return new WaitForSeconds(deathEffectWait);
		
		UseDeathEffect();
		StartCoroutine(DropSoulsNDie());
	}
	
	protected override void HardHurt()
	{
		bInAction = true;
		StartCoroutine(Action_HardHurt());
	}
	
	protected override void MinorHurt()
	{
		ForceAnimCondition("minorhurt");
	}
		
	protected override void LauncherHurt()
	{
		HardHurt();
	}
	
	public IEnumerator Action_HardHurt()
	{
		// Invulnerability is set before the hurt animation and is not cleared in this coroutine.
		this.SetInvulnerable(true);
		ForceAnimCondition("hardhurt");
		
		do{
			yield return 0;
		}while(!animController.isInState("Base Layer.hardhurt"));
		
		if(enemyAttributes.IsDead)
		{
			yield return new WaitForSeconds(deathEffectWait);			
			UseDeathEffect();
			StartCoroutine(DropSoulsNDie());
		}
			
		// bInAction stays true until the hurt state is left, keeping DoAction and CheckCondition
		// idle.
		do{
			yield return 0;
		}while(animController.isInState("Base Layer.hardhurt"));
				
		if(!enemyAttributes.IsDead)
		{
			bInAction = false;
		}
	}
	
	public override IEnumerator OnDeath()
	{
		// Waits one frame before disabling collision and untagging.
		yield return 0;
		
		CollideWithEnemies=false;
		tag="Untagged";
		
		foreach(GameObject trail in trailGob)
			trail.SendMessage("DestroyThis",SendMessageOptions.DontRequireReceiver);
		
		yield return new WaitForSeconds(afterEffectDeathIn);
		
		// Both a message name and a receiver are needed before anything is sent.
		if(!string.IsNullOrEmpty(onDeathMsg)&&targetMsg!=null)
			targetMsg.SendMessage(onDeathMsg);
	}
	
	void RemoveEnemy()
	{
		lvlEnemies.RemoveEnemy(gameObject);
	}
	
	protected override void OnHit()
	{
		base.OnHit();
		// Getting hit clears any destination stored by a teleport action.
		tpPlace=TeleportPlace.None;
	}
	
	void CheckCounter()
	{
		// Only fires inside the window opened by CounterOn and closed by CounterOff, while alive
		// and with swords active.
		if(!IsDead()&&swordsActive&&counterState&&Random.Range(0.0f,1.0f)<=counterChance)		
		{
			if(Vector3.Distance(target.transform.position, transform.position) < distance2Counter)
				ActivateAnimCondition("counter"+(UnityEngine.Random.Range(0,1.0f)>0.5f?"2":string.Empty));
			else
			{
				// Far away, the swords dive is made unbreakable and interruptible before it is
				// triggered.
				SetBreakable(false);
				SetInterruptible();
				ActivateAnimCondition("swordsdive");
			}
		}
	}
	
	void CounterOn()
	{
		counterState=true;
	}
	
	void CounterOff()
	{
		counterState=false;	
	}
	
	void FadeInAllSwords()
	{
		foreach(MaterialFader back in backSwords)
			back.Fade(swordFadeSpeed);
	}
	
	void FadeOutAllSwords()
	{
		foreach(MaterialFader back in backSwords)
			back.Fade(-swordFadeSpeed);
	}
	
	void FadeInSword1()
	{
		backSwords[0].Fade(swordFadeSpeed);
	}
	
	void FadeOutSword1()
	{
		backSwords[0].Fade(-swordFadeSpeed);
	}
	
	void FadeInSword2()
	{		
		backSwords[1].Fade(swordFadeSpeed);
	}
	
	void FadeOutSword2()
	{
		backSwords[1].Fade(-swordFadeSpeed);
	}
	
	void FadeInSword3()
	{		
		backSwords[2].Fade(swordFadeSpeed);
	}
	
	void FadeOutSword3()
	{
		backSwords[2].Fade(-swordFadeSpeed);
	}
	
	void FadeInSword4()
	{		
		backSwords[3].Fade(swordFadeSpeed);
	}
	
	void FadeOutSword4()
	{
		backSwords[3].Fade(-swordFadeSpeed);
	}
	
	void FadeInSword5()
	{		
		backSwords[4].Fade(swordFadeSpeed);
	}
	
	void FadeOutSword5()
	{
		backSwords[4].Fade(-swordFadeSpeed);
	}
	
	void FadeInSword6()
	{		
		backSwords[5].Fade(swordFadeSpeed);
	}
	
	void FadeOutSword6()
	{
		backSwords[5].Fade(-swordFadeSpeed);
	}
	
	void FadeInSword7()
	{		
		backSwords[6].Fade(swordFadeSpeed);
	}
	
	void FadeOutSword7()
	{
		backSwords[6].Fade(-swordFadeSpeed);
	}
	
	void FadeInSword8()
	{		
		backSwords[7].Fade(swordFadeSpeed);
	}
	
	void FadeOutSword8()
	{
		backSwords[7].Fade(-swordFadeSpeed);
	}
	
	/// <summary>
	/// A set fakeWave replaces the inherited wave, which also changes the points TeleportSpecial
	/// picks from.
	/// </summary>
	protected override EnemiesWave GetWave()
	{
		if(fakeWave!=null)
			return fakeWave;
		else
			return base.GetWave();
	}
	
	void TeleportEffect()
	{
		// Effects spawn 1.5 units above the pivot; the sword variant only while the swords are
		// shown.
		animController.SpawnEffect(tpEffect,transform.position+Vector3.up*1.5f,transform.rotation*tpEffect.transform.rotation,null,false);
		
		if(swordsActive)
			animController.SpawnEffect(swordTpEffect,transform.position+Vector3.up*1.5f,transform.rotation*swordTpEffect.transform.rotation,null,false);
	}
	
	/// <summary>
	/// Hides and protects the enemy for tpWait seconds, moves it, then reverses each step.
	/// bInAction is true throughout so no decision runs while it is hidden.
	/// </summary>
	IEnumerator TpCoro(string forcedState)
	{	
		TeleportEffect();
		Intangible();
		bInAction=true;
		InstantFadeOut();		
		if(swordsActive)
			FadeOutAllSwords();
		
		Invulnerable();
		yield return new WaitForSeconds(tpWait);		
		TeleportToPlace();		
		TeleportEffect();
		
		bInAction=false;
		InstantFadeIn();
		if(swordsActive)
			FadeInAllSwords();
		
		Tangible();
		
		Vulnerable();
		if(!string.IsNullOrEmpty(forcedState))
			animController.TransformationForceState(forcedState);
	}
	
	/// <summary>
	/// The last trailGob entry is the main trail; the array needs at least one element.
	/// </summary>
	public void MainTrailOn()
	{
		if(trailGob[trailGob.Length-1]!=null)
			trailGob[trailGob.Length-1].SendMessage("SetEmit", true);
	}			
	
	public void MainTrailOff()
	{
		if(trailGob[trailGob.Length-1]!=null)
			trailGob[trailGob.Length-1].SendMessage("SetEmit", false);
	}
	
	public void AllSwordsTrailOn()
	{
		// Stops before the last index, so the main trail is left alone.
		for(int i=0;i<trailGob.Length-1;i++)
		{
			if(trailGob[i]!=null)
				trailGob[i].SendMessage("SetEmit", true);
		}
	}			
	
	public void AllSwordsTrailOff()
	{
		for(int i=0;i<trailGob.Length-1;i++)
		{
			if(trailGob[i]!=null)
				trailGob[i].SendMessage("SetEmit", false);
		}
	}
	
	/// <summary>
	/// Only acts during the sword downtime: it spawns a beam whenever its timer is due and flags
	/// recovery once beamSwordsDuration has passed.
	/// </summary>
	void Update()
	{
		if(!swordsActive)
		{		
			if(Time.time>=nextSwordEffectAt)
				InstantiateBeamFromCurrentPhase(true);
			
			if(Time.time>=swordReactivateAt)
				forceRecoverSwords=true;
		}
	}
	
	void InstantiateSwordEffect()
	{
		InstantiateBeamFromCurrentPhase(false);
	}
	
	private void InstantiateBeamFromCurrentPhase(bool updateWait)
	{
		// Scans thresholds in order and uses the first match; if none match, nothing spawns and
		// the timer is not advanced, so Update retries on the next frame.
		for(int i=0;i<beamPhaseHealth.Length;i++)
		{
			if(enemyAttributes.Clamped01Health<=beamPhaseHealth[i])
			{
				InstantiateBeamFromPhase(i,updateWait);
				break;			
			}
		}			
	}
	
	
	/// <summary>
	/// Phases outside 0–3 leave curEffects null and spawn nothing.
	/// </summary>
	private void InstantiateBeamFromPhase(int phase, bool updateTimer)
	{
		GameObject[] curEffects=null;
		float[] curWaits=null;
		if(phase==0)
		{
			curEffects=phase0Effects;
			curWaits=phase0Waits;
		}
		else if(phase==1)
		{
			curEffects=phase1Effects;
			curWaits=phase1Waits;
		}
		else if(phase==2)
		{
			curEffects=phase2Effects;
			curWaits=phase2Waits;
		}
		else if(phase==3)
		{
			curEffects=phase3Effects;
			curWaits=phase3Waits;
		}
		
		if(curEffects!=null)
		{
			// The int overload of Random.Range excludes the maximum, so index is a valid position
			// in curEffects; curWaits needs at least as many entries.
			int index=Random.Range(0,curEffects.Length);
			if(updateTimer)
				nextSwordEffectAt=Time.time+curWaits[index];
			
			animController.SpawnEffect(curEffects[index],transform.position,transform.rotation*curEffects[index].transform.rotation,null,true);
		}
	}
	
	/// <summary>
	/// Starts the downtime: first beam in 2.5 s and recovery after beamSwordsDuration (default 20
	/// s).
	/// </summary>
	void StartSwordAttacks()
	{
		nextSwordEffectAt=Time.time+2.5f;
		swordReactivateAt=Time.time+beamSwordsDuration;		
		swordsActive=false;
	}
	
	void RecoverSwords()
	{
		// Ignored before the downtime ends, so an early call keeps the swords off.
		if(Time.time>swordReactivateAt)
		{
			forceRecoverSwords=false;
			
			FadeInAllSwords();
			swordsActive=true;
		}
	}
	
	void SwordsSound()
	{
		if(swordsActive)
			animController.PlaySound(recoverSwordsSound,5,1);
	}
	
	protected override void TeleportSpecial()
	{
		TeleportTo(lvlEnemies.GetAnotherPointPos(8,GetWave()));
	}	
	
	IEnumerator AirIdleCoro()
	{				
		// Waits for the full teleport before showing the air idle effect and timing its duration.
		yield return StartCoroutine(TpCoro("airidle"));
		
		animController.SpawnEffect(airIdleEffect,transform.position+Vector3.up*1.5f,airIdleEffect.transform.rotation,null,true);
	
		yield return new WaitForSeconds(airIdleDuration);
		
		ActivateAnimCondition("airidleend");
	}
	
	private bool ChanceToNinjaDodge()
	{
		return false;
	}
	
	protected override void Impact (DamageInfo dmInfo, bool blockedAttack)
	{
		if(blockedAttack&&enemyAttributes.IsDead==false)
		{
			if(enemyAttributes.temporalInvulnerability==false)
			{
				// Counts consecutive magical hits; any other damage type resets the count to 0.
				magicHits=dmInfo.damageType==DamageType.MAGICAL?magicHits+1:0;	
							
				// Without swords the boss escapes instead: 50% teleport beside the player into
				// "respawn", otherwise to the farthest point into "spawn".
				if(!swordsActive||ChanceToNinjaDodge())
				{	
					if(Random.Range(0.0f,1.0f)<0.5f)
					{	
						tpPlace=TeleportPlace.Closest2Player;
						StartCoroutine(TpCoro("respawn"));
					}
					else
					{
						tpPlace=TeleportPlace.Farest2Player;
						StartCoroutine(TpCoro("spawn"));
					}	
				}
				else
					BlockAttack();
			}
		}
		else
			base.Impact(dmInfo, blockedAttack);
	}
	
	protected override void InstantiateParryParticle (DamageInfo dmInfo)
	{
		if(enemyAttributes.temporalInvulnerability)
		{
			// With the invulnerability buff, invulParticle replaces the normal parry effect,
			// placed at the centered offset or the hit point.
			invulSpotEff = Instantiate(invulParticle, parryParticleCentered==true? transform.position+transform.TransformDirection(parryCenteredOffset):dmInfo.hitPoint, transform.rotation*invulParticle.transform.rotation) as GameObject;
		}
		else
			base.InstantiateParryParticle(dmInfo);
	}
	
	public void DamageBuff(bool state)
	{
		foreach(ParticleSystem particle in particlesDmg)	
			particle.enableEmission=state;
			
		foreach(ParticleEmitter emitter in emitterDmg)	
			emitter.emit=state;
	}
	
	public void HealBuff(bool state)
	{
		foreach(ParticleSystem particle in particlesHeal)	
			particle.enableEmission=state;
			
		foreach(ParticleEmitter emitter in emitterHeal)	
			emitter.emit=state;
	}
	
	public void InvulBuff(bool state)
	{
		foreach(ParticleSystem particle in particlesInvul)	
			particle.enableEmission=state;
			
		foreach(ParticleEmitter emitter in emitterInvul)	
			emitter.emit=state;
	}
	
	/// <summary>
	/// Records the buff's state in particlesOn; when a buff turns on, the visuals of the other
	/// buffs are switched off.
	/// </summary>
	void SetBuffState(int buffIndex, bool state)
	{		
		particlesOn[buffIndex]=state;
		
		if(state)
		{
			for(int i=0;i<particlesOn.Length;i++)
			{
				if(i!=buffIndex&&particlesOn[buffIndex])
				{
					switch(i)
					{
						case 0: DamageBuff(false);break;
						case 1: HealBuff(false);break;
						case 2: InvulBuff(false);break;				
					}
				}
			}
		}
	}
	
	void LadyDmgBuff()
	{
		if(lady!=null)
			lady.LadyDmgBuff();
	}
	
	void LadyHealBuff()
	{
		if(lady!=null)
			lady.LadyHealBuff();
	}
	
	void LadyInvulBuff()
	{
		if(lady!=null)
			lady.LadyInvulBuff();
	}
	
	public void StartBuff(int buffIndex)
	{
		SetBuffState(buffIndex,true);
		switch(buffIndex)
		{
			case 0: DamageBuff(true);
				break;
			case 1: HealBuff(true);
				break;
			// The invulnerability buff also sets the attribute flag that BlockedAttack and Impact
			// read.
			case 2: enemyAttributes.temporalInvulnerability=true;
					InvulBuff(true);
				break;				
		}		
	}
	
	public void StopBuff(int buffIndex)
	{
		SetBuffState(buffIndex,false);
		switch(buffIndex)
		{
			case 0: DamageBuff(false);
				break;
			case 1: HealBuff(false);
				break;
			case 2: enemyAttributes.temporalInvulnerability=false;
					InvulBuff(false);
				break;				
		}
	}
	
	/// <summary>
	/// After the base fade, turns the active buff visuals off when fading out (negative speed) and
	/// back on when fading in; only the first flagged buff, in order damage, heal, invulnerability,
	/// is changed.
	/// </summary>
	protected override void Fade(float speed, bool onlyIfSameStart)
	{
		base.Fade(speed,onlyIfSameStart);				
		if(speed<0)
		{
			if(particlesOn[0])
			{
				DamageBuff(false);
			}
			else if(particlesOn[1])
			{
				HealBuff(false);
			}
			else if(particlesOn[2])
			{
				InvulBuff(false);
			}
		}
		else
		{
			if(particlesOn[0])
			{
				DamageBuff(true);
			}
			else if(particlesOn[1])
			{
				HealBuff(true);
			}
			else if(particlesOn[2])
			{
				InvulBuff(true);
			}
		}
	}
	
	#region Special methods	
	
	/// <summary>
	/// Invulnerability always blocks; otherwise a block needs blocking on and blockChance above 0,
	/// then succeeds with that probability, e.g. 0.3 gives about 30%.
	/// </summary>
	protected override bool BlockedAttack(DamageInfo dmInfo)
	{		
		if(enemyAttributes.temporalInvulnerability)
			return true;
		else
			return blocking&&blockChance>0?(Random.Range(0,1.0f)<=blockChance):false;
	}
	
	#endregion
	
}
