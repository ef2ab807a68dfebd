/*
 * Runs one of two linked forms of a boss enemy; each instance holds the other in otherForm. The
 * form whose activeAgainst matches the player's current character (pData.usingBearer) is shown,
 * tangible and free to act, while the other is faded out, intangible, invulnerable and held with
 * bInAction. DoAction and CheckCondition turn integer ids into animator triggers and into
 * distance, health or player-state checks. A hard hit cancels combo counters and plays hardhurt; a
 * form whose health reaches zero enters regen mode and, if the other form still lives, RegenMode
 * can revive it through a cutscene. The fight ends only when both forms are dead, and then each
 * form drops souls.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MalachiIA : IA
{
	private enum ActionTypes
	{
		Idle,
		SaltoLateral,
		SaltoLateralInv,
		JumpBack,
		OneTwo,
		Rage,
		Stomp,
		Column,
		Howling,
		JumpPunch,
		TripleJumpPunch,
		Dash,
		Howling2
	}
	
	private enum ConditionTypes
	{
		Distancia0,
		Distancia1,
		Distancia2,
		Distancia3,
		Vida30Percent,
		Vida50Percent,
		Vida75Percent,
		PlayerHardHurt
	}
	
	public MalachiIA otherForm;
	public PlayerNames activeAgainst;
	public int rageHits = 5;
	public Transform[] onTransformationPos;
	public InteractArea deathCut;
	public InteractArea resurrectionCut;
	public float regenModeDuration = 15f;
	public GameObject regenEffect;
	public Vector3 regenEffectOffset = new Vector3( 0f, 4f, 0.7f );
	
	private bool inRegenMode;
	private bool deathEffectStarted;
	private GameObject currRegenEffect;
	public int tpPos = -1;
	
	#region IA Implementation
	
	/// <summary>
	/// Returns false, so nothing is triggered, unless the animator is in Base Layer.idle and no
	/// action is running; ids outside ActionTypes also return false.
	/// </summary>
	public override bool DoAction( int iAction )
	{
		fSleepTime = 0f;
		
		//Esperar a que Maláquías esté en un estado en el que se pueda actuar
		if( !(animController.isInState( "Base Layer.idle") )
			|| bInAction )
			return false;

		animController.SetMovementDirection( Movement.Towards );
		
		switch( ((ActionTypes)iAction) )
		{
		case ActionTypes.Idle:
			StopMovement();
			fDirection = 0f;
			break;
			
		case ActionTypes.SaltoLateral:
			ActivateAnimCondition( "lateralwalk" );
			break;
			
		case ActionTypes.SaltoLateralInv:
			ActivateAnimCondition( "lateralwalkmirror" );
			break;
			
		case ActionTypes.OneTwo:
			animController.SetIntState( "onetwo", 1 );
			break;
			
		case ActionTypes.Rage:
			ActivateAnimCondition( "rage" );
			break;
			
		case ActionTypes.JumpBack:
			ActivateAnimCondition( "jumpback" );
			break;
			
		case ActionTypes.Stomp:
			ActivateAnimCondition( "stomp" );
			break;
			
		case ActionTypes.Column:
			ActivateAnimCondition( "column" );
			break;
			
		case ActionTypes.Howling:
			ActivateAnimCondition( "howling" );
			break;
			
		// The jumppunch counter is decremented by JumpPunch, so a value of 3 gives three punches
		// (3, 2, 1, 0) and a value of 1 gives one.
		case ActionTypes.JumpPunch:
			animController.SetIntState( "jumppunch", 1 );
			break;
			
		case ActionTypes.TripleJumpPunch:
			animController.SetIntState( "jumppunch", 3 );
			break;
			
		case ActionTypes.Dash:
			ActivateAnimCondition( "dash" );
			break;
			
		case ActionTypes.Howling2:
			ActivateAnimCondition( "howling2" );
			break;
			
		default:
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Every condition reads as false while an action is running.
	/// </summary>
	public override bool CheckCondition( int iCondition )
	{
		if( bInAction )
			return false;
		
		switch( ((ConditionTypes)iCondition) )
		{
		case ConditionTypes.Distancia0:
			return Distance2Player() < distances[0];
			
		case ConditionTypes.Distancia1:
			return Distance2Player() < distances[1];
			
		case ConditionTypes.Distancia2:
			return Distance2Player() < distances[2];
			
		case ConditionTypes.Distancia3:
			return Distance2Player() < distances[3];
			
		case ConditionTypes.Vida30Percent:
			return enemyAttributes.Clamped01Health < 0.3f;
			
		case ConditionTypes.Vida50Percent:
			return enemyAttributes.Clamped01Health < 0.5f;
			
		case ConditionTypes.Vida75Percent:
			return enemyAttributes.Clamped01Health < 0.75f;

		case ConditionTypes.PlayerHardHurt:
			return lvlEnemies.playerHardHurt();
			
		default: 
			return false;
		}
	}
	
	protected override void ApplyDamage2(DamageInfo stDamageInfo)
	{
		base.ApplyDamage2(stDamageInfo);
		
		// Runs after each damage event, but CheckDeath acts only once both forms are dead.
		StartCoroutine(CheckDeath());
		
	}
	
	IEnumerator CheckDeath()
	{
		// deathEffectStarted stops a second run once the wait has begun.
		if (enemyAttributes.IsDead && otherForm.IsDead() && !deathEffectStarted)
		{
			deathEffectStarted = true;
			yield return new WaitForSeconds(this.deathEffectWait);
			this.UseDeathEffect();
			otherForm.enemyAttributes.suicided = true;
			StartCoroutine(otherForm.DropSoulsNDie());
			StartCoroutine( DropSoulsNDie() );
		}
		yield break;
	}

	/// <summary>
	/// Matches sCommand against ConditionTypes names, so "Vida50Percent" checks condition 5 (health
	/// below half); unknown names give false.
	/// </summary>
	protected override bool _IsCommand( string sCommand, bool useOnPressAndRelease )
	{
		foreach( ConditionTypes condition in Enum.GetValues( typeof(ConditionTypes) ) )
		{
			if( condition.ToString() == sCommand )
				return CheckCondition( (int)condition );
		}
		return false;
	}
	
	public override void StopMovement()
	{
	}
	
	/// <summary>
	/// Nothing runs in the scene named "Loading". The form is hidden or shown to match the
	/// character the player is using before the action loop starts.
	/// </summary>
	public override void Start ()
	{
		if( Application.loadedLevelName == "Loading" )
			return;
		
		base.Start();
		
		bInAction = false;
		
		SpawnEffect();
		LevelEnemies.GetLevelEnemies().AddEnemy( gameObject, null );
		
		if (pData.usingBearer)
		{
			this.ForceBearer();
		}
		else
		{
			ForceErgo();
		}

		StartIALoop();
	}
	
	/// <summary>
	/// Keeps firing spawn until the animator leaves idle, then waits for it to return to idle
	/// before restarting the loop.
	/// </summary>
	public IEnumerator Aparece()
	{
		do
		{
			ActivateAnimCondition( "spawn" );
			yield return 0;
			
		} while( (animController.isInState( "Base Layer.idle")) );
		
		do
		{
			yield return 0;
			
		} while( !(animController.isInState( "Base Layer.idle")) );
		
		yield return null;
		
		StartIALoop();
	}
	
	/// <summary>
	/// Base death handling is delayed: a lethal hit is handled as a hard hurt, and RealDead calls
	/// base.StartDead later from OnDeath.
	/// </summary>
	protected override void StartDead()
	{
		HardHurt();
	}
	
	private void RealDead()
	{
		base.StartDead();
		trailoff();
		bInAction = true;
		CanControl = false;
		Fade( -2.5f );
	}
	
	/// <summary>
	/// Hits are ignored while regenerating; otherwise both combo counters are cleared before the
	/// hurt animation.
	/// </summary>
	protected override void HardHurt()
	{
		if( !inRegenMode )
		{
			animController.SetIntState( "jumppunch", 0 );
			animController.SetIntState( "onetwo", 0 );
			ZasEnTodaLaBoca();
			StartCoroutine(Action_HardHurt());
		}
	}
	
	protected override void MinorHurt()
	{
		if( !inRegenMode )
			AcumulaOnHit();
	}
	
	protected override void LauncherHurt()
	{
		HardHurt();
	}
	
	/// <summary>
	/// Waits until the animator has entered hardhurt before checking death, then waits again until
	/// it leaves that state.
	/// </summary>
	public IEnumerator Action_HardHurt()
	{
		ForceAnimCondition( "hardhurt" );
		
		do
		{
			yield return 0;
			
		} while( !animController.isInState( "Base Layer.hardhurt" ) );
		
		//Si el efecto fue mortal para Malaquias...
		if( enemyAttributes.IsDead )
		{
			if( otherForm.IsDead() && !deathEffectStarted )
			{
				deathEffectStarted = true;
				yield return new WaitForSeconds(this.deathEffectWait);
				this.UseDeathEffect();
				otherForm.droppingSouls = true;
				StartCoroutine(DropSoulsNDie());
			}
			
			// This branch is also reached when the other form is still alive, so a dead form is
			// held in regen mode until it is revived or both forms die.
			if( !inRegenMode )
			{
				inRegenMode = true;
				animController.SetConditionState( "regenmode", true );
			}
		}
		
		do
		{
			yield return 0;
			
		} while( animController.isInState( "Base Layer.hardhurt" ) );
	}
	
	private void StartRegenMode()
	{
		StartCoroutine( "RegenMode" );
	}
	
	/// <summary>
	/// Fires 0.5 s before regenModeDuration ends; if the other form has died in the meantime,
	/// nothing happens.
	/// </summary>
	private IEnumerator RegenMode()
	{	
		yield return new WaitForSeconds( regenModeDuration - 0.5f );
		
		if( !otherForm.IsDead() )
		{
			resurrectionCut.ActivateCutscene();
			otherForm.CanControl = false;

			bool wasActive = false;
			if( (pData.usingBearer && activeAgainst == PlayerNames.Bearer)
			|| (!pData.usingBearer && activeAgainst == PlayerNames.Ergo) )
				wasActive = true;
			else
			{
				wasActive = false;
				// A form not matched to the current character stays hidden after the revival, and
				// the other form is hidden too.
				Fade( -100f, true, false, true );
				otherForm.InstantFadeOut();
			}

			yield return new WaitForSeconds( 0.2f );
			animController.SetConditionState( "regenmode", false );
			
			do
			{
				yield return 0;
			
			} while( resurrectionCut.UsingItem );
			
			// For example, a FullHealth of 400 leaves the revived form with 100.
			enemyAttributes.Health = 0.25f * enemyAttributes.FullHealth;
			enemyAttributes.PhoenixDown();
			otherForm.CanControl = true;
			inRegenMode = false;
		}
	}

	public void HideIfNotActive()
	{
		if( (pData.usingBearer && activeAgainst ==  PlayerNames.Bearer )
		||  (!pData.usingBearer && activeAgainst == PlayerNames.Ergo) )
		{
			InstantFadeIn();
		}
		else
			Fade( -100f, true, false, true );
	}

	/// <summary>
	/// Regen effects of both forms are destroyed both before and after the afterEffectDeathIn wait.
	/// </summary>
	public override IEnumerator OnDeath()
	{
		pData.Switchs.Active( E_PSwitchs.NAMELESS_DEFEATED );
		deathCut.ActivateCutscene();
		DestroyRegenEffect();
		otherForm.DestroyRegenEffect();
		
		bInAction = true;
		yield return 0;
		
		RealDead();
		Intangible();
		
		this.tag = "Untagged";
		foreach( GameObject trail in trailGob )
			trail.SendMessage( "DestroyThis", SendMessageOptions.DontRequireReceiver );
		
		yield return new WaitForSeconds( afterEffectDeathIn );
		DestroyRegenEffect();
		otherForm.DestroyRegenEffect();
		lvlEnemies.RemoveEnemy( gameObject );
	}
	
	protected override void OnHit()
	{
		base.OnHit();
		tpPlace = TeleportPlace.None;
	}
	
	protected override void OnHitEffects( DamageInfo dmInfo )
	{
		Rim(10f);
	}
	
	private void CheckCounter()
	{
		// counterChance is a probability; 0.3 triggers a counter on about 30% of calls.
		if( !inRegenMode && counterChance > UnityEngine.Random.Range( 0f, 1f ) )
			ActivateAnimCondition( "counter" );
	}
	
	private void CheckPlayerInDizzy()
	{
		animController.SetConditionState( "playerInDizzy", lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().InDizzy() );
	}
	
	/// <summary>
	/// Invulnerability is cleared first, and bApplyAlways with TRUE damage lets the 100-point hard
	/// hit through.
	/// </summary>
	public override void EnvironmentDeath()
	{
		SetInvulnerable( false );
		DamageInfo dmInfo = new DamageInfo( 100, AttackType.HARD );
		dmInfo.bApplyAlways = true;
		dmInfo.damageType = DamageType.TRUE;
		SendMessage( "ApplyDamage", dmInfo );
	}
	
	private void ZasEnTodaLaBoca()
	{
		ActivateAnimCondition( "three" );
		animController.SetIntState( "jumppunch", 0 );
		animController.SetIntState( "onetwo", 0 );
	}
	
	#endregion

	/// <summary>
	/// Each call uses up one punch from the jumppunch counter set in DoAction.
	/// </summary>
	private void JumpPunch()
	{
		animController.SetIntState( "jumppunch", animController.GetInt( "jumppunch" ) - 1 );
	}
	
	private void OneTwo()
	{
		animController.SetIntState( "onetwo", animController.GetInt( "onetwo" ) - 1 );
	}
	
	/// <summary>
	/// Sets onetwo to rageHits (5 by default), and OneTwo then decrements it one hit at a time.
	/// </summary>
	private void Rage()
	{
		animController.SetIntState( "onetwo", rageHits );
	}

	
	public void ForceBearer()
	{
		ForceCharacter( PlayerNames.Bearer );
	}
	
	public void ForceErgo()
	{
		ForceCharacter( PlayerNames.Ergo );
	}
	
	/// <summary>
	/// A tpPos of -1 leaves the transform where it is; any other value must index
	/// onTransformationPos. enemyAttributes is fetched here when missing, because this can run
	/// before it is set. The inactive branch untargets the form, makes it invulnerable and hidden,
	/// and resets it to idle unless it is regenerating.
	/// </summary>
	private void ForceCharacter( PlayerNames forcedPlayer )
	{
		if( activeAgainst == forcedPlayer )
		{
			if( tpPos > -1 )
			{
				transform.position = onTransformationPos[ tpPos ].position;
				transform.rotation = onTransformationPos[ tpPos ].rotation;
			}
			
			if( enemyAttributes == null )
				enemyAttributes = GetComponent<EnemyAttributes>();
			
			enemyAttributes.canBeLocked = true;
			enemyAttributes.temporalInvulnerability = false;
			InstantFadeIn();
			Tangible();
			ReloadBar();
			bInAction = false;
		}
		else
		{
			enemyAttributes.canBeLocked = false;

			if( IsTargeted() )
				lvlEnemies.Untarget( transform );
			
			enemyAttributes.temporalInvulnerability = true;
			InstantFadeOut();
			Intangible();
			bInAction = true;
			ZasEnTodaLaBoca();
			
			if( !inRegenMode )
				animController.TransformationForceState( "idle" );
		}
		
	}
	
	public override bool IsInvulnerable()
	{
		return enemyAttributes.bIsInvulnerable || enemyAttributes.temporalInvulnerability;
	}
	
	/// <summary>
	/// A form with temporalInvulnerability (the hidden one) stays intangible even if Tangible is
	/// called.
	/// </summary>
	public override void Tangible()
	{
		if( !enemyAttributes.temporalInvulnerability )
		{
			base.Tangible();
		}
	}
	
	public override void Intangible()
	{
		base.Intangible();
	}
	
	public void ReloadBar()
	{
		enemyAttributes.UpdateBarValue();
	}
	
	/// <summary>
	/// The spawned effect is stored so DestroyRegenEffect can remove it later; nothing spawns once
	/// the other form is dead.
	/// </summary>
	public void RegenEffect()
	{
		if( !otherForm.IsDead() )
		{
			currRegenEffect = animController.SpawnEffect( regenEffect, transform.position + regenEffectOffset, transform.rotation, null, false ).gameObject;
		}
	}
	
	public void DestroyRegenEffect()
	{
		if( currRegenEffect != null )
			Destroy( currRegenEffect );
	}
	
	/// <summary>
	/// Parry particles show only while regenerating, when hits are ignored.
	/// </summary>
	protected override bool ShowParryParticle()
	{
		return inRegenMode;
	}
}
