/*
 * Serves as a base component for characters that read named input commands and take hits described
 * by DamageInfo. Input queries are gated by CanControl and answered by the PersistentData input
 * layer; a command matches when every key of any one of its conditions is reported. Hits enter
 * through ApplyDamage, either directly, from WeakSpotDamage or via SendMessage. They are filtered
 * by invulnerability, weak spots, parry, block, character and damage type before subclasses
 * receive ApplyDamage2, OnHitEffects, StartDead or a hurt reaction chosen by Impact. The Fade, Rim
 * and Dissolve helpers forward to the matFader array, which Awake fills from child objects when
 * nothing is assigned.
 */
using UnityEngine;
using System.Collections;

public abstract class CommandController : MonoBehaviour
{
	/// <summary>
	/// Sentinels returned by GiveMeInt and GiveMeFloat when a subclass does not answer the
	/// requested query.
	/// </summary>
	public const int	NOT_DEFINED_INT			= -666;
	public const float	NOT_DEFINED_FLOAT		= -666.0f;
	/// <summary>
	/// While false, command, key and axis queries answer false or 0, except GetKey called with
	/// ignoreIfControlable set.
	/// </summary>
	public bool CanControl	= true;
	
	public enum FloatCommandType
	{
		H_AXIS_RAW,
		V_AXIS_RAW
	}
	
	/// <summary>
	/// Searched by name in _IsCommand; with duplicate names only the first entry is ever tested.
	/// </summary>
	public ActionCommand[]  			commands;
	
	//ATTACK RELATED VARIABLES

	public GameObject					damageParticle;
	public GameObject 					parryParticle;
	public bool 						parryParticleCentered					= false;
	public Vector3						parryCenteredOffset						= Vector3.zero;

	/// <summary>
	/// Probability from 0 to 1 used by BlockedAttack only while blocking is set; with 0.3, a roll
	/// of 0.25 blocks and 0.4 does not.
	/// </summary>
	public float						blockChance;
	public bool							bNoInterrupt;
	/// <summary>
	/// When false, a BREAKER hit on a breakable target skips HardHurt and ends in MinorHurt inside
	/// Impact.
	/// </summary>
	public bool							breakerIsHard							= true;
	/// <summary>
	/// Lets LAUNCHER hits on a breakable target reach Impact even when canBeInterrupted is false.
	/// </summary>
	public bool							launcherCanBreak						= false;
	public WeakSpot[]					weakSpots;
	public bool							ignoreWeakSpots;
	/// <summary>
	/// Seconds between StartAcumSlow and StopAcumSlow in restoreAcumSpeed.
	/// </summary>
	public float						acumSlowDuration						= 0.2f;
	/// <summary>
	/// When false, WeakSpotDamage drops any DamageInfo whose hitNum equals the previous one, so one
	/// attack touching several weak spots counts once.
	/// </summary>
	public bool							weakSpotsMultiHit						= true;
	public PlayableCharacters			vulnerableToChar;
	public bool							vulnerableToMagic						= true;
	public bool							vulnerableToPhysical					= true;

	/// <summary>
	/// Set in Awake; while true, WeakSpotHit only accepts hits carrying an unblocked fromWeakPoint.
	/// </summary>
	protected bool 						damageFromWeakSpotsOnly;
	protected bool 						parrying;
	protected LevelEnemies 				lvlEnemies;
	protected MouseCamera 				mouseCam;
	/// <summary>
	/// While set, hits restart the slow coroutine and canBeInterrupted answers false.
	/// </summary>
	protected bool						acumulaDanyo;
	protected bool						breakable				= true;
	protected PersistentData 			pData;

	protected bool						forceHard;
	protected int						lastHitNum				= -1;

	//RIM FADE
	public MaterialFader[] 				matFader;

	//INVULNERABLE SPOT PARTICLE
	protected GameObject				invulSpotEff;

	protected bool						blocking;

	public abstract void SetInvulnerable( bool b );
	public abstract bool IsInvulnerable();

	public abstract bool IsDead();
	protected abstract void StartDead();
	
	protected abstract void HardHurt();
	protected abstract void MinorHurt();
	protected abstract void LauncherHurt();
	protected abstract void ApplyDamage2( DamageInfo dmInfo);
	protected abstract void ActivateAnimCondition( string condition );
	protected abstract AnimationController GetAnimController();
	protected abstract bool InvulnerableToProjectiles();

	protected abstract void OnHitEffects(DamageInfo dmInfo);

	//AWAKE
	void Awake()
	{
		pData = PersistentData.FindPersistenData();
		lvlEnemies = LevelEnemies.GetLevelEnemies();
		mouseCam = MouseCamera.GetMouseCamera();
		
		damageFromWeakSpotsOnly = (weakSpots.Length > 0 && !ignoreWeakSpots);

		if(matFader == null || matFader.Length == 0)
			matFader = gameObject.GetComponentsInChildren<MaterialFader>();

	}
	
	public virtual void Start()
	{
		// Running Awake again here repeats the singleton lookups and recomputes
		// damageFromWeakSpotsOnly from field values as they stand once Start runs.
		Awake();
	}
	
	public bool IsCommand( string sCommand )
	{
		// Goes through the virtual _IsCommand so subclasses can add names, but CanControl still
		// blocks all of them.
		return CanControl ? _IsCommand(sCommand) : false;
	}

	public bool IsKey( string keyName )
	{
		return GetKey( keyName, PressStyle.ANY);
	}

	public bool GetKey( string keyName, PressStyle pressStyle = PressStyle.ANY)
	{
		return GetKey( keyName, pressStyle, false );
	}
	/// <summary>
	/// ignoreIfControlable set to true reads the key even while CanControl is false.
	/// </summary>
	public bool GetKey( string keyName, PressStyle pressStyle, bool ignoreIfControlable )
	{
		return CanControl || ignoreIfControlable ? pData.GetKey( keyName, pressStyle ) : false;
	}
	
	public float PadAxis(string keyName)
	{
		return CanControl ? pData.PadAxis( keyName ) : 0f;
	}
	
	public bool GetKeyWithoutPad(string keyName, PressStyle pressStyle)
	{
		return CanControl ? pData.GetKeyWithoutPad(keyName, pressStyle) : false;
	}
	
	public virtual bool  ProcessCommand( string sCommand )
	{
		return false;
	}
	protected virtual bool _IsCommand( string sCommand )
	{
		// These two literal names always match, giving condition tables a command that is always
		// on.
		if ( sCommand == "true" || sCommand == "verdad" )
			return true;
		
		return _IsCommand(sCommand, true);
	}
	
	protected virtual bool  _IsCommand( string sCommand, bool useOnPressAndRelease )
	{
		// Linear scan by name; an unknown name returns false.
		foreach( ActionCommand cmd in commands )
			if( cmd.name == sCommand)
				return checkCmdConditions(cmd);
		
		return false;
	}
	
	//usileis en vez de _IsCommand si queréis que un comando solo se compruebe en una fracción de tiempo (ideal para combinar combos o que algo suceda en varios pasos)
	public bool  checkCmdConditions(ActionCommand cmd)
	{
		// Conditions are ORed and the keys inside one condition are ANDed: with condition A
		// {"attack","jump"} and B {"special"}, pressing only "special" returns true through B. A
		// condition with no keys never matches, because allActionsDone starts false. A missing
		// pressStyle entry defaults to ANY. Keys are read from pData directly, so calling this on
		// its own ignores CanControl.
		foreach(CmdCondition condition in cmd.condition)
		{
			bool allActionsDone = condition.keyNames.Length > 0;
			for(int i = 0; i < condition.keyNames.Length; i++)
			{ 
				PressStyle style = PressStyle.ANY;
				if(condition.pressStyle.Length > i)
					style = condition.pressStyle[i];

				if(!pData.GetKey(condition.keyNames[i], style))
				{
					allActionsDone = false;
					break;
				}
			}
			if(allActionsDone)
				return true;
		}
		return false;
	}

	/// <summary>
	/// The base returns null, so callers have to accept a null array.
	/// </summary>
	public virtual string[] GetQueryCommands()
	{
		return null;
	}
	
	//ATEMPO: Para que los scripts de los enemigos puedan acceder a y comparar sus valores de vida con cadañe por ejemplo	
	public virtual int GiveMeInt( string sType )
	{
		return NOT_DEFINED_INT;
	}

	//RIM FADE

	//returns true if at least one is still fading
	protected bool IsFading(){
		// Checks every fader, including ones on inactive objects, unlike IsFaded.
		foreach(MaterialFader mf in matFader)
			if(mf.IsFading()) return true;
		return false;
	}

	protected bool IsDissolving(){
		foreach(MaterialFader mf in matFader)
			if(mf.IsDissolving()) return true;
		return false;
	}

	protected virtual void Fade(float speed){
		Fade(speed, true);
	}
	protected virtual void Fade(float speed, bool onlyIfSameStart)
	{
		Fade(speed, onlyIfSameStart, false, false);
	}
	
	protected virtual void Fade(float speed, bool onlyIfSameStart, bool includeAll, bool forced)
	{
		// A positive speed runs only while the character is alive unless forced; zero or negative
		// speeds always pass. Fade(1) on a dead character does nothing, while Fade(-1) still runs.
		if ((speed <= 0 || !IsDead() || forced)  )
		{
			if(matFader == null || matFader.Length == 0)
				matFader = gameObject.GetComponentsInChildren<MaterialFader>();

			// Only faders on active objects are touched, and only those flagged useOnFadeOut
			// unless includeAll is set.
			foreach(MaterialFader mf in matFader)
				if (mf.gameObject.activeSelf)
					if(mf.useOnFadeOut || includeAll)
					mf.Fade(speed, onlyIfSameStart);
		}
	}

	/// <summary>
	/// True as soon as any active fader reports faded, not when all of them do.
	/// </summary>
	public bool IsFaded(){
		foreach(MaterialFader mf in matFader)
			if(mf.gameObject.activeSelf)
				if(mf.IsFaded()) return true;
		return false;
	}

	/// <summary>
	/// This helper and the ones below differ only in the speed passed to Fade: positive values are
	/// skipped once IsDead is true, negative ones always run.
	/// </summary>
	protected void FadeIn()
	{
		Fade(1);
	}

	protected void FullFadeOut(){
		// includeAll also sends faders without useOnFadeOut.
		Fade(-1, true, true, false);
	}


	protected void FadeOut()
	{
		Fade(-1.0f);
	}
	protected void FastFadeIn()
	{
		Fade(3.0f);
	}

	protected void FastFadeOut()
	{
		Fade(-3.0f);
	}

	protected void ReallyFastFadeIn()
	{
		Fade(6.0f);
	}

	protected void ReallyFastFadeOut()
	{
		Fade(-6.0f);
	}

	protected void MassivelyFastFadeOut()
	{
		Fade(-10.0f);
	}

	public void InstantFadeIn()
	{
		Fade(100f);
	}

	public void InstantFadeOut()
	{
		Fade(-100f);
	}


	protected void Rim(float speed, int matNum)
	{
		// Only faders on active objects receive the rim call.
		foreach(MaterialFader mf in matFader)
			if(mf.gameObject.activeSelf)
				mf.Rim(speed, matNum);
	}

	protected void Rim(float speed)
	{
		Rim(speed, -1);
	}
		
	public void Rim()
	{
		Rim(10f);
	}

	protected void Dissolve(float speed){
		Dissolve(speed, true);
	}
	protected void Dissolve(float speed, bool restoreMat)
	{
		// Reaches every fader, active or not, unlike Fade and Rim.
		foreach(MaterialFader mf in matFader)
			mf.Dissolve(speed, restoreMat);
	}

	public void Dissolve()
	{
		Dissolve(-2.5f);
	}

	//KILLME
	public void KillMe()
	{
		// Invulnerability is cleared first. bApplyAlways then carries the hit past IsVulnerable
		// and the ApplyDamage2 condition, regardless of parry, block, weak spots or character.
		// SendMessage reaches every component on this object that defines ApplyDamage.
		SetInvulnerable(false);
		DamageInfo dmInfo = new DamageInfo(8000000, AttackType.HARD);
		dmInfo.bApplyAlways = true;
		SendMessage("ApplyDamage", dmInfo);
	}
	
	//__Invulnerabilidad/flash|__Vulnerabilidad/normal
	public void Invulnerable()
	{
		SetInvulnerable( true );
	}
	public void Vulnerable()
	{
		SetInvulnerable( false );
	}
	
	protected virtual void BlockAttack()
	{
		// Forces the "block" condition and names "parry" as the animation it triggers.
		ForceAnimCondition( "block", "parry" );
	}
	
	protected void ForceAnimCondition( string condition )
	{		
		GetAnimController().ForceAnimCondition( condition );
	}
	protected void ForceAnimCondition( string condition, string animTriggered )
	{		
		GetAnimController().ForceAnimCondition( condition, animTriggered );
	}
	
	//__INTERRUPCIONES
	public void SetIninterruptible()
	{
		bNoInterrupt = true;
	}

	public void SetInterruptible()
	{
		bNoInterrupt = false;
	}
	//Acumulacion de danyo
	public void SetAcumulacion( bool b )
	{
		acumulaDanyo = b;
	}
	public void SetBreakable( bool b )
	{
		breakable = b;
	}

	public virtual bool IsBreakable
	{
		get{return breakable;}
	}

	//__PARRY
	public void SetParry( bool b)
	{
		parrying = b;
	}
	
	public void SetBlock(bool b)
	{
		blocking = b;
	}
	
	//__DAMAGE Commands
	public void AffectedByErgo()
	{
		vulnerableToChar = PlayableCharacters.Ergo;
	}
	
	public void AffectedByBearer()
	{
		vulnerableToChar = PlayableCharacters.Bearer;
	}
	
	public void AffectedByBoth()
	{
		vulnerableToChar = PlayableCharacters.Both;
	}

	public void AffectedByRandom(){
		// An even split between the two characters on each call.
		if(Random.Range(0f, 1f) < 0.5f)
			AffectedByBearer();
		else
			AffectedByErgo();
	}
	
	//__Reencararse / sacado/tiro de camara
	protected virtual void Reencararse( DamageInfo dmgInfo )
	{
		// Prefers hitDirection and turns to face against it, flattened to yaw. A hitDirection of
		// (1, 0.5, 0) becomes (-1, 0, 0), facing -X. Otherwise the character faces the sender at
		// its own height; with neither, rotation is unchanged.
		if( dmgInfo.hitDirection != Vector3.zero )
		{
			Vector3 dir = dmgInfo.hitDirection*-1f;
			dir.y = 0f;
			transform.rotation = Quaternion.LookRotation(dir);  
		}
		else if( dmgInfo.gobjSender != null )
		{
			Vector3 vSenderPos = dmgInfo.gobjSender.transform.position;
			vSenderPos.y = transform.position.y;
			transform.rotation = Quaternion.LookRotation(vSenderPos-transform.position);  
		}
	}
	
	//realmente controla tiempo para curar por ejemplo.
	protected virtual bool MinTimeToGetHurt( DamageInfo dmInfo )
	{
		return true;
	}

	protected virtual void AcumulaOnHit()
	{
		// Stopping before starting restarts the timer, so each hit in a chain extends the slow by
		// a full acumSlowDuration. The string form is needed because StopCoroutine by name only
		// stops coroutines started by name.
		StopCoroutine( "restoreAcumSpeed" );
		StartCoroutine( "restoreAcumSpeed" );
	}

	 IEnumerator restoreAcumSpeed()
	{
		StartAcumSlow();
		yield return new WaitForSeconds( acumSlowDuration );
		StopAcumSlow(); 
	}

	protected virtual void StartAcumSlow(){}
	protected virtual void StopAcumSlow(){}

	public virtual float GiveMeFloat( FloatCommandType sType )
	{
		return NOT_DEFINED_FLOAT;
	}

	private void BulletTime()
	{
		lvlEnemies.BulletTime(0.1f, 0.0f, 0.015f, 0.005f);
	}

	protected void MegaShakeCamera(){
		mouseCam.SendMessage("StartShake", 0.0001f);
	}

	protected void ShakeCamera()
	{
		mouseCam.SendMessage("StartShake", 0.05f);
	}

	protected void SoftShakeCamera()
	{
		mouseCam.SendMessage("StartShake", 0.4f);
	}
	
	protected virtual bool IsVulnerable( DamageInfo dmInfo )
	{
		// bApplyAlways overrides everything. Otherwise the target must not be invulnerable, and
		// onlyGrounded attacks also need a Grounded jump state.
		return (!IsInvulnerable() && (!dmInfo.onlyGrounded || GetAnimController().getJumpState() == JumpState.Grounded ))
				|| dmInfo.bApplyAlways;
	}
	
	public void WeakSpotDamage(DamageInfo dmInfo)
	{
		if(weakSpotsMultiHit || dmInfo.hitNum != lastHitNum)
			StartCoroutine(ApplyDamage(dmInfo));
		// Updated even when the hit is dropped, so a run of equal hitNum values stays suppressed.
		lastHitNum = dmInfo.hitNum;
	}
	
	public IEnumerator ApplyDamage( DamageInfo dmInfo )
	{
		// When this branch is taken, only the effect spawns and the rest of the hit is skipped.
		// With no invulnerableHitEffect, the normal path runs instead.
		if(InvulnerableToProjectiles() && dmInfo.invulnerableHitEffect != null)
		{	
			Instantiate(dmInfo.invulnerableHitEffect, dmInfo.hitPoint, transform.rotation*dmInfo.invulnerableHitEffect.transform.rotation);
		}
		else if(IsVulnerable(dmInfo) && MinTimeToGetHurt(dmInfo))
		{
			bool weakSpotHit = WeakSpotHit(dmInfo);
			bool blockedAttack = BlockedAttack(dmInfo);

			// Damage needs no parry and no block, or a BREAKER on a breakable target, plus the
			// right character, an affecting damage type and a weak spot hit; bApplyAlways bypasses
			// all of it. Parrying a HARD hit deals nothing, while a BREAKER hit still lands while
			// breakable.
			if( ( (!parrying && !blockedAttack) || (dmInfo.attackType == AttackType.BREAKER && IsBreakable) )
			   && (CorrectCharacter() && IsAffectedByDamageType(dmInfo) && weakSpotHit )
			   || dmInfo.bApplyAlways)
				ApplyDamage2( dmInfo );
			
			if( acumulaDanyo ) //Si dmInfo es True significa que sigue acumulando
			{
				// A BREAKER on a breakable target skips the slow, so the break reaction is not
				// slowed.
				if(dmInfo.attackType != AttackType.BREAKER || !IsBreakable)
					AcumulaOnHit();
			}
		
			// -= ON HIT: Dentro o fuera del evento=-
			//Meter camara solo si no estamos parryeando o estamos breakeando (no acumulando)
			if(OnHitAllowed(dmInfo, weakSpotHit)) 
			{
				OnHit();		
				Reencararse( dmInfo );		
			}

			//y si damage hubiera sido superior a 0
			if( weakSpotHit && CorrectCharacter() )
			{		//EFECTOS DE SANGRE				
				if( dmInfo.attackType != AttackType.NONE || IsDead() )
					OnHitEffects( dmInfo );	
			}
			
			// se instancia la part la particular solo si son golpes "hard" (atacktype broke or launcher on breakable) o si están muertos y además no estamos parryeanado, o que se bloqueó
			if( dmInfo.attackType != AttackType.NONE || IsDead() )
			{
				//si es hit (no parry, ni curar, ni bloqueo por ejemplo) se instancia la sangre o efecto (siempre que no estemos muertos!)
				if(((!parrying && !blockedAttack) || (dmInfo.attackType == AttackType.BREAKER && IsBreakable))
				   && weakSpotHit && CorrectCharacter() && IsAffectedByDamageType(dmInfo) )
				{
					if(invulSpotEff != null) Destroy(invulSpotEff);

					if(dmInfo.alternativeHitEffect != null)
						Instantiate(dmInfo.alternativeHitEffect, dmInfo.hitPoint, transform.rotation*dmInfo.alternativeHitEffect.transform.rotation);
					else
						Instantiate(damageParticle, dmInfo.hitPoint, transform.rotation*damageParticle.transform.rotation);
				}
				else if(ShowParryParticle())
				{
					InstantiateParryParticle(dmInfo);
				}
			}

			// Death is checked after damage so the killing blow goes to StartDead instead of a
			// hurt reaction.
			if( IsDead() )
				StartDead();
			else if( canBeInterrupted() || ( (dmInfo.attackType == AttackType.BREAKER && IsBreakable) || (dmInfo.attackType == AttackType.LAUNCHER && launcherCanBreak && IsBreakable) ) )
			{
				//hago el activateAnimCondition excepto si no apply damage o no es la arma correcta, claro este mensaje solo euncia cuando se es vulnerable o go/stop No Bnterrupt por ejemplo
				if( weakSpotHit && CorrectCharacter() && IsAffectedByDamageType(dmInfo) && dmInfo.attackType != AttackType.NONE )
				{
					Impact(dmInfo, blockedAttack);
				}
			}
		}
		yield return 0;
	}

	protected virtual void InstantiateParryParticle(DamageInfo dmInfo)
	{
		// Stored in invulSpotEff so the next real hit can destroy it; the centered offset is given
		// in local space.
		invulSpotEff		= (GameObject)Instantiate(parryParticle, parryParticleCentered?transform.position + transform.TransformDirection(parryCenteredOffset):dmInfo.hitPoint, transform.rotation*parryParticle.transform.rotation);
	}
	
	public virtual bool WeakSpotHit( DamageInfo dmInfo )
	{
		// Without weak-spot-only mode every hit counts; otherwise it needs a fromWeakPoint that is
		// not blockedSpot.
		return ( !damageFromWeakSpotsOnly || 	//será vulnerable en todo el cuerpo
				(damageFromWeakSpotsOnly 
				&& dmInfo.fromWeakPoint != null
				&& !dmInfo.fromWeakPoint.blockedSpot)	//o le damos al spot con daño
			   );
	}
	
	protected virtual bool BlockedAttack( DamageInfo dmInfo )
	{
		if (blocking && blockChance > 0)
		{
			// Rolled anew on each call, so the damage test and Impact share one result only
			// through the blockedAttack local.
			float percentage = Random.Range(0.0f, 1.0f);
			return (percentage <= blockChance);
		}
		
		return false;
	}
	
	protected virtual bool IsAffectedByDamageType( DamageInfo dmInfo )
	{
		// Types other than PHYSICAL and MAGICAL always affect the target.
		return ( (dmInfo.damageType == DamageType.PHYSICAL && vulnerableToPhysical)
				|| (dmInfo.damageType == DamageType.MAGICAL && vulnerableToMagic)
				|| (dmInfo.damageType != DamageType.PHYSICAL && dmInfo.damageType !=  DamageType.MAGICAL) //usado para bullets aliados y enemigos para que solo dañen a quien les disparan
				);
	}
	
	//palabro asi similar... ShowParryParticle o ShowParryingEffect
	protected virtual bool ShowParryParticle()
	{
		return true;
	}

	protected virtual void Impact(DamageInfo dmInfo, bool blockedAttack)
	{
		// Checked in order: block first unless the hit breaks, then hard, then launcher, then
		// minor.
		if( blockedAttack && !( dmInfo.attackType == AttackType.BREAKER && IsBreakable ) && canBeInterrupted())
			BlockAttack();
		else if( dmInfo.attackType == AttackType.HARD || forceHard ||
			    ( dmInfo.attackType == AttackType.BREAKER && IsBreakable && breakerIsHard) )
		{
			HardHurt();
		}
		else if( dmInfo.attackType == AttackType.LAUNCHER)
		{
			// A launch ends any running accumulation slow immediately rather than waiting out
			// acumSlowDuration.
			StopCoroutine( "restoreAcumSpeed" );
			StopAcumSlow();

			LauncherHurt();
		}
		else
		{
			MinorHurt();
		}
	}

	protected bool CorrectCharacter()
	{
		// Both always matches; otherwise pData.usingBearer decides between Bearer and Ergo.
		return ( vulnerableToChar == PlayableCharacters.Both ||
				(vulnerableToChar == PlayableCharacters.Bearer && pData.usingBearer) ||
				(vulnerableToChar == PlayableCharacters.Ergo && !pData.usingBearer) 
				);
	}
	
	protected virtual bool canBeInterrupted()
	{
		return (!bNoInterrupt && !acumulaDanyo && !parrying);
	}

	protected virtual void OnHit()
	{
		// Reruns Awake when matFader was never set, filling it before any fade is used.
		if(matFader == null)
			Awake();
	}

	protected void SetInvulnerableToMagic(){
		vulnerableToMagic = false;
	}
	protected void SetVulnerableToMagic(){
		vulnerableToMagic = true;
	}
	protected void SetInvulnerableToPhysical(){
		vulnerableToPhysical = false;
	}
	protected void SetVulnerableToPhysical(){
		vulnerableToPhysical = true;
	}

	protected void FarCamera(){
		mouseCam.FarCamera(1);
	}

	protected void SummonCamera()
	{
		mouseCam.SummonCamera(1);
	}

	protected void NormalDistanceCamera()
	{
		mouseCam.RestoreDistance(1);
	}

	public bool OnHitAllowed(DamageInfo dmInfo, bool weakSpotHit)
	{
		// && binds tighter than ||, so bApplyAlways alone satisfies the first group. The final
		// clause still needs an attack other than NONE, or a dead target, even with bApplyAlways.
		return ( (canBeInterrupted() || (dmInfo.attackType == AttackType.BREAKER && IsBreakable) ) 
				&& (weakSpotHit && CorrectCharacter()) //No se pegan golpes que no afecten, como la cura o el spot blocked (o similares que se me ocurran ahora)
				||	dmInfo.bApplyAlways
				) &&
				(dmInfo.attackType != AttackType.NONE || IsDead() );

	}
}
