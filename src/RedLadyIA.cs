/*
 * Runs a boss enemy on top of the IA base class. DoAction turns integer action ids into animator
 * triggers and state, and CheckCondition answers integer condition ids, which _IsCommand can also
 * look up by name. Hits pass through ApplyDamage2, Impact and OnHitEffects, where health
 * thresholds drop a hat prop, start a cutscene, end buffs, switch AI phases and summon enemy
 * waves. TeleportSpecial picks an air or ground point and takes a used point out of the allowed
 * list for a while. A companion receives one of three buffs, tracked in particlesOn and requested
 * through the LadyXBuff methods, and SetActive hides or restores the boss.
 */
using UnityEngine;
using System.Collections;

public class RedLadyIA : IA
{
	public GameObject 	minorHurtEffect;
	/// <summary>
	/// Offset and extra rotation for minorHurtEffect, applied in a temporary frame that faces the
	/// player (see ApplyDamage2).
	/// </summary>
	public Vector3 		hurtEffectPos = Vector3.zero;
	public Quaternion 	hurtEffectRot = Quaternion.identity;
	public ParticleSystem auraParticles;
	
	public FollowCamera upCamera;
	public Transform[] upTpPoints;
	public Transform[] groundTpPoints;
	
	/// <summary>
	/// Seconds that a point used by a random teleport stays out of the allowed lists before
	/// DisableTpPoint puts it back.
	/// </summary>
	public float timeToRestoreTp = 4f;
	/// <summary>
	/// currentBalls is set to one of these counts, and the matching duration sets how long the up
	/// camera stays on.
	/// </summary>
	public int amountOfFewBalls = 2;
	public int amountOfLotsOfBalls = 5;
	public float fewBallsDuration = 5f;
	public float lotsOfBallsDuration = 12.5f;
	
	/// <summary>
	/// oleadas[i] is summoned once health falls below porcentajeVida[i], so porcentajeVida needs at
	/// least as many entries as oleadas.
	/// </summary>
	public EnemiesWave[] oleadas;
	public float[] porcentajeVida;
	
	/// <summary>
	/// Per entry: a value above 0 selects secondary IA (value - 1), 0 restores the main IA and -1
	/// marks the entry as used; hpPercentToChangeIa and upCameraInPhase are read by the same index.
	/// </summary>
	public int[] changeToPhase;
	public float[] hpPercentToChangeIa;
	public bool[] upCameraInPhase;
	public bool upCamOnUpTp = false;
	
	public GameObject 	hatPos;
	public GameObject 	hatPhys;
	public PhysicMaterial hatPMaterial;
	public float 		massTrozo = 0.4f;
	
	public float 		fForce = 250f;
	public float 		fRadius = 100f;
	public Vector3 		vOffsetExplosion = Vector3.zero;
	
	public float		fRandom;
	/// <summary>
	/// Teleport points closer than this to the player are skipped in random mode, and
	/// AvailablePoints ignores them.
	/// </summary>
	public float 		minDistancePlayerFromTpPoint = 4f;
	
	/// <summary>
	/// Index of the next point in ordered mode; it starts at -1 so the first ordered teleport uses
	/// index 0.
	/// </summary>
	private int 		tpOrder = -1;
	public bool 		tpInOrder;
	public bool			startsInAir;
	/// <summary>
	/// Sent to targetMsg on death; RedLadyRunsAway swaps in runAwayMsg, so a run-away death sends
	/// that message instead.
	/// </summary>
	public string 		onDeathMsg = "RedLadyDerrotada";
	public string		runAwayMsg = "RedLadyRunaway";
	/// <summary>
	/// Seconds without a teleport (or, in ordered mode, without a hit) after which TimeToRunAway
	/// holds and an ordered teleport makes the boss run away.
	/// </summary>
	public float		time2Disappear = 60f;
	public GameObject	targetMsg;
	public InteractArea romeoTalkbox;
	public RomeoIA		romeo;
	public Light 		redLight;
	
	/// <summary>
	/// Setting one entry to true through SetBuffState stops the other two, so at most one is on
	/// through that path.
	/// </summary>
	private bool[] 		particlesOn = new bool[3]; //aura de dmg, hp y invulnerabilidad [false por defecto]
	public ParticleSystem[] particlesDmg;
	public ParticleEmitter[] emitterDmg;
	public ParticleSystem[] particlesHeal;
	public ParticleEmitter[] emitterHeal;
	public ParticleSystem[] particlesInvul;
	public ParticleEmitter[] emitterInvul;

	/// <summary>
	/// Share of normalized health the boss may lose before a damage or heal buff ends: starting at
	/// 0.6 health, buffEndsAt is 0.45.
	/// </summary>
	public float hpBuffDuration = 0.15f; 
	public float healFactor = 10f; 
	/// <summary>
	/// Normalized health threshold checked in OnHitEffects; 0 means no hit can end the buff,
	/// because health is never below 0.
	/// </summary>
	private float buffEndsAt;
	/// <summary>
	/// Buff index waiting to start (0 damage, 1 heal, 2 invulnerability), or -1 when none is
	/// pending.
	/// </summary>
	private int forceBuff = -1;
	
	public float romeoAppearsUnderHp = 0.5f;
	
	private bool isActive = true;
	/// <summary>
	/// Phase entry that WaveCompleted applies, chosen when a wave is summoned.
	/// </summary>
	private int nextPhaseAfterWave = -1;
	
	/// <summary>
	/// These start as the inspector arrays and are then shrunk and grown by DisableTpPoint.
	/// </summary>
	private Transform[] allowedUpPoints;
	private Transform[] allowedGroundPoints;

	/// <summary>
	/// Balls still to throw; while above 0, DoAction starts nothing new.
	/// </summary>
	private int currentBalls;
	private EnemiesWave currentWave;
	private float lastTpAt;
	/// <summary>
	/// FinishUpCam reads this every frame, so a later ball attack can push the camera's end time
	/// further out.
	/// </summary>
	private float upCamEndsAt;
	
	/// <summary>
	/// The level's ranged lock distance, saved in Start and restored when a phase or death turns
	/// off the up camera.
	/// </summary>
	private float origRangedDistance = 50f;
	
	/// <summary>
	/// Set when a hit ends a damage or heal buff; the next teleport or launcher hit then applies a
	/// hard hurt, and the teleport hides the boss.
	/// </summary>
	private bool disappearOnTp;
	private bool deathEffectStarted;
	
	/// <summary>
	/// Set by the Zone0 to Zone5 messages and compared with tpOrder.
	/// </summary>
	private int currPlayerZone = -1;
	
	/// <summary>
	/// The ordinal values are the integer ids passed to DoAction, so reordering the members changes
	/// which action an id selects.
	/// </summary>
	private enum ActionTypes {
		Idle,
		Beam,
		ChargeBeam,
		AoEAttack,
		SummonFirstWave,
		SummonSecondWave,
		TeleportToAir,
		TeleportToGround,
		AirFewBalls,
		AirLotsOfBalls,
		ChargeBeam2,
		Beam2,
		Beam3,
		UseBuff
	}
	
	/// <summary>
	/// Ordinals are the ids given to CheckCondition, and the member names are the command strings
	/// that _IsCommand matches.
	/// </summary>
	private enum ConditionTypes {
		Distancia0, Distancia1, Distancia2, Distancia3,
		Vida25Percent, Vida50Percent, Vida75Percent, PlayerHardHurt,
		Floating, AvailableAirPoints, AvailableGroundPoints, OleadaActiva,
		PlayerInNextZone, TimeToRunAway
	}
	
	/// <summary>
	/// Returns true when an action was started. A pending buff replaces the requested action with
	/// UseBuff while the companion is alive. Nothing starts unless the animator is in idle or
	/// idlefloat, no action is running and no balls remain.
	/// </summary>
	public override bool DoAction (int iAction)
	{
		fSleepTime = 0f; //para que siempre ristre
		
		if (romeo != null && romeo.gameObject.activeSelf && !romeo.IsDead() && forceBuff >= 0f) {
			iAction = (int)ActionTypes.UseBuff;
		}
		
		if ((!animController.isInState("Base Layer.idle") && !animController.isInState("Base Layer.idlefloat")) || bInAction || currentBalls > 0) {
			return false;
		}

		animController.SetMovementDirection(Movement.Towards);
		ActionTypes accion = (ActionTypes)iAction;
		switch (accion)
		{
		case ActionTypes.Idle:
			StopMovement();
			fDirection = 0f;
			return true;
		case ActionTypes.Beam:
			ActivateAnimCondition("beam");
			return true;
		case ActionTypes.ChargeBeam:
			ActivateAnimCondition("chargebeam");
			return true;
		case ActionTypes.AoEAttack:
			ActivateAnimCondition("aoeattack");
			return true;
		case ActionTypes.SummonFirstWave:
			// This only selects and interrupts waves; SummonCurrentWave starts the selected one.
			if (currentWave != null) {
				currentWave.InterruptEnemiesWave();
			}
			currentWave = oleadas[0];
			ActivateAnimCondition("summon");
			return true;
		case ActionTypes.SummonSecondWave:
			if (currentWave != null) {
				currentWave.InterruptEnemiesWave();
			}
			currentWave = oleadas[1];
			ActivateAnimCondition("summon");
			return true;
		// TeleportSpecial reads "floating" to choose between the up and ground lists, so it has to
		// be set before the teleport trigger.
		case ActionTypes.TeleportToAir:
			animController.SetConditionState("floating", true );
			ActivateAnimCondition("teleport");
			return true;
		case ActionTypes.TeleportToGround:
			animController.SetConditionState("floating", false );
			ActivateAnimCondition("teleport");
			return true;
		case ActionTypes.AirFewBalls:
			// FinishUpCam is started only when the camera is not already inside, so just one
			// watcher runs; an existing watcher picks up the new upCamEndsAt.
			currentBalls = amountOfFewBalls;
			animController.SetIntState("balls", currentBalls);
			if (upCamOnUpTp) {
				upCamEndsAt = Time.time + fewBallsDuration;
				if (!upCamera.IsInside) {
					StartCoroutine(FinishUpCam());
				}
				ActivateUpCamera();
			}
			ActivateAnimCondition("teleport");
			return true;
		case ActionTypes.AirLotsOfBalls:
			currentBalls = amountOfLotsOfBalls;
			animController.SetIntState("balls", currentBalls);
			if (upCamOnUpTp) {
				upCamEndsAt = Time.time + lotsOfBallsDuration;
				if (!upCamera.IsInside) {
					StartCoroutine(FinishUpCam());
				}
				ActivateUpCamera();
			}
			ActivateAnimCondition("teleport");
			return true;
		case ActionTypes.ChargeBeam2:
			ActivateAnimCondition("chargebeam2");
			return true;
		case ActionTypes.Beam2:
			ActivateAnimCondition("beam2");
			return true;
		case ActionTypes.Beam3:
			ActivateAnimCondition("beam3");
			return true;
		// Goes to the air; TeleportSpecial then sets the "buff" condition because forceBuff is
		// pending.
		case ActionTypes.UseBuff:
			animController.SetConditionState("floating", true );
			ActivateAnimCondition("teleport");
			return true;
		}
		return false;
	}
	
	public override bool CheckCondition (int iCondition)
	{
		// While an action runs, every condition reads false.
		if (bInAction) {
			return false;
		}
		ConditionTypes cond = (ConditionTypes)iCondition;
		switch (cond) {
		// Strictly less than: with distances[0] = 5, a player exactly 5 away fails Distancia0.
		case ConditionTypes.Distancia0:
			return Distance2Player() < distances[0];
		case ConditionTypes.Distancia1:
			return Distance2Player() < distances[1];
		case ConditionTypes.Distancia2:
			return Distance2Player() < distances[2];
		case ConditionTypes.Distancia3:
			return Distance2Player() < distances[3];
		case ConditionTypes.Vida25Percent:
			return enemyAttributes.Clamped01Health < 0.25f;
		case ConditionTypes.Vida50Percent:
			return enemyAttributes.Clamped01Health < 0.50f;
		case ConditionTypes.Vida75Percent:
			return enemyAttributes.Clamped01Health < 0.75f;
		case ConditionTypes.PlayerHardHurt:
			return lvlEnemies.playerHardHurt();
		case ConditionTypes.Floating:
			return OnAir();
		case ConditionTypes.AvailableAirPoints:
			return AvailablePoints(allowedUpPoints);
		case ConditionTypes.AvailableGroundPoints:
			return AvailablePoints(allowedGroundPoints);
		case ConditionTypes.OleadaActiva:
			return currentWave != null && currentWave.bStarted && !currentWave.IsFinished;
		// For example, tpOrder 1 and player zone 2 gives true, since the player has moved past the
		// boss's point.
		case ConditionTypes.PlayerInNextZone:
			return currPlayerZone > tpOrder;
		case ConditionTypes.TimeToRunAway:
			return lastTpAt + time2Disappear < Time.time;
		}
		return false;
	}
	
	private void ActivateUpCamera() 
	{
		upCamera.ForceEnter();
		if (IsTargeted()) {
			lvlEnemies.SetTarget(null);
		}
	}
	
	/// <summary>
	/// An empty array returns false, and so does an array whose points are all within
	/// minDistancePlayerFromTpPoint of the target.
	/// </summary>
	private bool AvailablePoints(Transform[] allPoints) 
	{
		foreach (Transform p in allPoints) {
			// Returns true when at least one point is at least minDistancePlayerFromTpPoint from the
			// player.
			if (Vector3.Distance(p.position, target.transform.position) >= minDistancePlayerFromTpPoint) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Records the first unused phase entry: with changeToPhase {-1, 2, 0}, nextPhaseAfterWave
	/// becomes 1. If every entry is used, the previous value stays.
	/// </summary>
	private void SummonCurrentWave() 
	{
		if (currentWave != null) {
			for (int i =0 ; i < changeToPhase.Length; i++) {
				if (changeToPhase[i] != -1) {
					nextPhaseAfterWave = i;
					break;
				}
			}
			currentWave.triggerAllowed = true;
			currentWave.RestartWave();
		}
	}
	
	/// <summary>
	/// Changes phase only if the recorded entry is still unused, so a phase that health has already
	/// reached is not applied twice.
	/// </summary>
	private void WaveCompleted() 
	{
		if (nextPhaseAfterWave >= 0 && nextPhaseAfterWave <= changeToPhase.Length) {
			if (changeToPhase[nextPhaseAfterWave] != -1) {
				ChangePhase(nextPhaseAfterWave);
			}
		}
	}
	
	/// <summary>
	/// For example, changeToPhase[i] = 3 calls SetSecondaryIA(2), and 0 calls RestoreMainIA. Either
	/// way the entry is marked -1. Phases flagged in upCameraInPhase turn on the up camera with
	/// unlimited ranged lock distance; other phases exit it and restore the saved distance.
	/// </summary>
	private void ChangePhase(int posInArray) 
	{
		if (changeToPhase[posInArray] > 0) {
			SetSecondaryIA(changeToPhase[posInArray] - 1);
		} else {
			RestoreMainIA();
		}
		changeToPhase[posInArray] = -1;
		if (upCamera != null) {
			if (upCameraInPhase.Length > posInArray && upCameraInPhase[posInArray] && !enemyAttributes.IsDead) {
				ActivateUpCamera();
				lvlEnemies.maxTargetRangedDistance = Mathf.Infinity;
			} else {
				upCamera.ForceExit();
				lvlEnemies.maxTargetRangedDistance = origRangedDistance;
			}
		}
	}

	/// <summary>
	/// Soft, launcher and missile hits spawn the hurt effect. A temporary object facing the player
	/// turns hurtEffectPos into a world offset and is destroyed right after.
	/// </summary>
	protected override void ApplyDamage2(DamageInfo stDamageInfo)
	{
		base.ApplyDamage2 (stDamageInfo);
		if (stDamageInfo.attackType == AttackType.SOFT || stDamageInfo.attackType == AttackType.LAUNCHER || IsMissile(stDamageInfo)) {
			GameObject lookAtPlayer = new GameObject("LookPlayerRef");
			lookAtPlayer.transform.position = transform.position;
			lookAtPlayer.transform.rotation = Quaternion.LookRotation(Direction3Player());
			Instantiate(minorHurtEffect, transform.position + lookAtPlayer.transform.TransformDirection(hurtEffectPos), lookAtPlayer.transform.rotation * minorHurtEffect.transform.rotation * hurtEffectRot);
			SoftShakeCamera();
            Destroy(lookAtPlayer);
		}
		// Every hit checks for death here; deathEffectStarted makes sure the death sequence runs
		// once even if Action_HardHurt sees the death too.
		StartCoroutine(CheckDeath());
	}
	
	private IEnumerator CheckDeath() 
	{
		if (enemyAttributes.IsDead && !deathEffectStarted){
			deathEffectStarted = true;
			yield return new WaitForSeconds(deathEffectWait);
			UseDeathEffect();
			StartCoroutine(DropSoulsNDie());
		}
	}
	
	/// <summary>
	/// Null damage, a null hit cube or a null parent counts as no missile; otherwise the object
	/// GetParent returns must be tagged "missile".
	/// </summary>
	private bool IsMissile(DamageInfo stDamageInfo) 
	{
		if (stDamageInfo == null) return false;
		if (stDamageInfo.cubeHit == null) return false;
		Transform hitObj = GetParent(stDamageInfo.cubeHit.transform);
		if (hitObj == null) return false;
		return hitObj.tag == "missile";
	}
	
	/// <summary>
	/// Matches the command against ConditionTypes names, so "Floating" evaluates CheckCondition(8);
	/// unknown names return false, and useOnPressAndRelease is ignored.
	/// </summary>
	protected override bool _IsCommand(string sCommand, bool useOnPressAndRelease)
	{
		ConditionTypes[] valores = (ConditionTypes[])System.Enum.GetValues(typeof(ConditionTypes)) ;
		foreach (ConditionTypes condition in valores) {
			if (condition.ToString() == sCommand) {
				return CheckCondition((int)condition);
			}
		}
		return false;
	}
	
	/// <summary>
	/// Overridden to do nothing, so the Idle action and any base-class call leave movement
	/// unchanged.
	/// </summary>
	public override void StopMovement () {
		return; //nunca quiero ristrar esto
	}
	
	protected override void AwakeSon() 
	{
		animController.CheckAnimator();
		if (startsInAir) {
			animController.SetConditionState("floating", true );
		}
	}
	
	public override void Start ()
	{
		// In the "Loading" level the boss does not register or start its loop.
		if (Application.loadedLevelName == "Loading") {
			return;
		}
		base.Start ();
		allowedUpPoints = upTpPoints;
		allowedGroundPoints = groundTpPoints;
		bInAction = false;
		LevelEnemies.GetLevelEnemies().AddEnemy(gameObject, null);
		tpPlace = TeleportPlace.Special;
		// Starts the run-away timer and keeps the level's ranged lock distance so it can be
		// restored later.
		lastTpAt = Time.time;
		origRangedDistance = lvlEnemies.maxTargetRangedDistance;
		StartIALoop();
	}
	
	protected override void StartDead() 
	{
		base.StartDead();
		trailoff();
		bInAction = true;
		CanControl = false;
		Fade(-2.5f);
		StartCoroutine(Action_HardHurt());
	}
	
	/// <summary>
	/// Resetting lastTpAt on every hit in ordered mode delays running away while the player keeps
	/// attacking.
	/// </summary>
	protected override void Impact(DamageInfo dmInfo, bool blockedAttack)
	{
		if (tpInOrder) {
			lastTpAt = Time.time;
		}
		// && binds tighter than ||, so HardHurt runs for a hard, forced or interruptible breaker
		// hit that is not a missile, or for any hit while tpInOrder or disappearOnTp is set. The
		// cubeHit parent's tag is read before those two flags are checked.
		if (
			(
			 dmInfo.attackType == AttackType.HARD || 
			 forceHard ||
			 (canBeInterrupted() && dmInfo.attackType == AttackType.BREAKER) 
			 ) 
			&& 
			(GetParent(dmInfo.cubeHit.transform).tag != "missile")
			||
			tpInOrder || disappearOnTp
		) {
			HardHurt();
		} 
	}
	
	protected override void HardHurt() 
	{
		bInAction = true;
		StartCoroutine(Action_HardHurt());
	}
	
	/// <summary>
	/// Overridden to do nothing, so minor hits get no hurt reaction.
	/// </summary>
	protected override void MinorHurt() 
	{
		return;
	}
	
	protected override void LauncherHurt() 
	{
		if (disappearOnTp) {
			HardHurt();
		} else {
			MinorHurt();
		}
	}
	
	/// <summary>
	/// Makes the boss invulnerable and stops enemy collisions, then waits until the animator enters
	/// hardhurt (or the boss suicided). It runs the death sequence if the boss is dead, waits until
	/// hardhurt ends, and then gives control back only to a living boss.
	/// </summary>
	public IEnumerator Action_HardHurt()
	{
		SetInvulnerable(true);
		CollideWithEnemies = false;
		if (!enemyAttributes.suicided) {
			ForceAnimCondition("hardhurt");
		}
		do {
			yield return 0 ;
		} while (!animController.isInState("Base Layer.hardhurt") && !enemyAttributes.suicided);
		if (enemyAttributes.IsDead && !deathEffectStarted){
			deathEffectStarted = true;
			yield return new WaitForSeconds(deathEffectWait);
			UseDeathEffect();
			StartCoroutine(DropSoulsNDie());
		}
		do {
			yield return 0 ;
		} while (animController.isInState("Base Layer.hardhurt") && !enemyAttributes.suicided);
		if (!enemyAttributes.IsDead) {
			// A boss hidden by SetActive(false) stays in action, so the AI does not act while it
			// is gone.
			if (isActive) {
				bInAction = false;
			}
			if (!animController.isInState("Base Layer.dive")) {
				CollideWithEnemies = true;
			}
		}
	}
	
	/// <summary>
	/// Resets any unfinished wave, drops the up camera and stops all three buffs first. After one
	/// frame it untags the boss, destroys its trails and sends the death message, and it leaves the
	/// level's enemy list only after afterEffectDeathIn.
	/// </summary>
	public override IEnumerator OnDeath() 
	{
		if (currentWave != null && !currentWave.IsFinished) {
			currentWave.ResetWave();
		}
		if (upCamera != null) {
			upCamera.InstantExit();
		}
		lvlEnemies.maxTargetRangedDistance = origRangedDistance;
		
		if (romeo != null) {
			StopBuff(0);
			StopBuff(1);
			StopBuff(2);
		}

		yield return 0;
		CollideWithEnemies = false;
		tag = "Untagged";
		foreach (GameObject trail in trailGob) {
			trail.SendMessage("DestroyThis", SendMessageOptions.DontRequireReceiver);
		}
		if (!string.IsNullOrEmpty(onDeathMsg) && targetMsg != null) {
			targetMsg.SendMessage(onDeathMsg);
		}
		yield return new WaitForSeconds(afterEffectDeathIn);
		
		lvlEnemies.RemoveEnemy(gameObject);
	}
	
	protected override void OnHit() 
	{
		base.OnHit();
	}
	
	protected override void OnHitEffects(DamageInfo dmInfo)
	{
		// Nothing in this block runs in ordered teleport mode. The else-if chain lets a hit drop
		// the hat, start the cutscene or end a buff, but only one of these per hit.
		if (!tpInOrder) {
			// The physics hat is a separate copy and ignores collisions with the boss's collider,
			// so it does not hit the boss as it falls.
			if (hatPos.activeSelf && (enemyAttributes.Clamped01Health < 0.5f)) {
				GameObject dropedHat = (GameObject)Instantiate(hatPhys, hatPos.transform.position, hatPos.transform.rotation);
				dropedHat.transform.parent = null;
				hatPos.SetActive(false);
				MeshCollider hatCollider = dropedHat.GetComponent<MeshCollider>();
				if (gameObject.activeSelf && gameObject.GetComponent<Collider>().enabled) {
					Physics.IgnoreCollision(hatCollider, gameObject.GetComponent<Collider>() ,true);
				}
			} else if (romeoTalkbox != null && (enemyAttributes.Clamped01Health < romeoAppearsUnderHp)) {
				romeoTalkbox.ActivateCutscene();
			} else if (romeo != null && romeo.gameObject.activeSelf && !romeo.IsDead() && (enemyAttributes.Clamped01Health < buffEndsAt)) { 
				if (particlesOn[0] || particlesOn[1]) {
					disappearOnTp = true;
				}
				StopBuff(ParticleOnIndex());
			}
			
			// Every unused phase whose threshold is passed fires in order, so one large hit can
			// apply several phases and the last one wins.
			for (int i =0 ; i < changeToPhase.Length; i++) {
				if (changeToPhase[i] != -1) {
					if (enemyAttributes.Clamped01Health < hpPercentToChangeIa[i]) {
						ChangePhase(i);
					}
				}
			}
			
			if (!enemyAttributes.IsDead) {
				for (int i = 0 ; i < oleadas.Length ; i++) {
					// Each wave is nulled after it is summoned so it fires once; a wave still
					// running is reset when a newer one starts.
					if (enemyAttributes.Clamped01Health < porcentajeVida[i] && oleadas[i] != null) {
						if (currentWave != null) {
							currentWave.ResetWave();
						}
						currentWave = oleadas[i];
						SummonCurrentWave();
						oleadas[i] = null;
					}
				}
			} else if (currentWave != null && !currentWave.IsFinished) {
				currentWave.ResetWave();
				currentWave = null;
			}
		}
		Rim(10f);
	}
	
	/// <summary>
	/// Heals healFactor per second, spread over frames (10 HP per second by default). It is started
	/// by name so StopBuff can stop it with StopCoroutine("HealRomeo"). When the loop ends it turns
	/// the heal buff off.
	/// </summary>
	private IEnumerator HealRomeo() 
	{
		while (romeo != null && romeo.gameObject.activeSelf && !romeo.IsDead() && particlesOn[1]) {
			romeo.enemyAttributes.Heal(Time.deltaTime * healFactor);
			yield return 0;
		}
		StopBuff(1);
	}
	
	/// <summary>
	/// Ordered mode walks the list and calls Kamikaze after the last point. Random mode steps
	/// forward from a random index, wrapping around, until it finds a point far enough from the
	/// player: with 4 points it tries 2, 3, 0, 1 and, back at 2, does not teleport at all.
	/// </summary>
	protected override void TeleportSpecial() 
	{
		if (romeo != null && romeo.gameObject.activeSelf && !romeo.IsDead()) {
			if (ParticleOnIndex() >= 0 || forceBuff >= 0f) {
				animController.SetConditionState("buff", true );
			}
		}

		bool floats = animController.IsAnimCondition("floating");
		int totalTps = (floats ? allowedUpPoints : allowedGroundPoints).Length;
		if (tpInOrder) { //si estoy siguiendo un orden, lo sigo
			tpOrder++;
			if (tpOrder >= totalTps) {
				Kamikaze();
				return;
			}
		}

		int random = tpInOrder ? tpOrder : Random.Range(0, totalTps);
		Transform teleportPoint = (floats ? allowedUpPoints : allowedGroundPoints)[random];
		int originalPos = random;
		bool stayInPlace = true;
		
		// Ordered mode ignores the player's distance and always uses tpOrder.
		while (Vector3.Distance(teleportPoint.position, target.transform.position) < minDistancePlayerFromTpPoint && !tpInOrder) {
			random ++;
			if (random >= totalTps) {
				random = 0;
			}
			if (originalPos == random) {
				stayInPlace = false;
				break;
			}
			teleportPoint = (floats ? allowedUpPoints : allowedGroundPoints)[random];
		}
		if (stayInPlace) {
			if (lastTpAt + time2Disappear < Time.time && tpInOrder) {
				RedLadyRunsAway();
			}
			lastTpAt = Time.time;
			TeleportTo(teleportPoint.position);
			if (!tpInOrder) {
				// In random mode the used point leaves the list for a while, so consecutive random
				// teleports do not reuse it.
				StartCoroutine(DisableTpPoint(teleportPoint, floats, random));
			}
			if (disappearOnTp) {
				// This hides the boss after it lands; the companion's bar is refreshed because the
				// companion is the one left targetable.
				disappearOnTp = false;
				enemyAttributes.canBeLocked = false;
				lvlEnemies.Untarget(transform);
				romeo.enemyAttributes.UpdateBarValue();
				SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Removes the point by copying the last entry into its slot and shrinking the array, then
	/// appends the point again after timeToRestoreTp. [A,B,C] without A becomes [C,B] and later
	/// [C,B,A], so indices change between teleports.
	/// </summary>
	private IEnumerator DisableTpPoint(Transform point, bool isFloatingPoint, int posInArray) 
	{
		int totalPoints = (isFloatingPoint ? allowedUpPoints : allowedGroundPoints).Length;
		(isFloatingPoint ? allowedUpPoints : allowedGroundPoints)[posInArray] = (isFloatingPoint ? allowedUpPoints : allowedGroundPoints)[totalPoints - 1] ;
		if (isFloatingPoint) {
			System.Array.Resize<Transform>(ref allowedUpPoints,  totalPoints - 1);
		} else {
			System.Array.Resize<Transform>(ref allowedGroundPoints,  totalPoints - 1);
		}
		
		yield return new WaitForSeconds(timeToRestoreTp);
		
		totalPoints = (isFloatingPoint ? allowedUpPoints : allowedGroundPoints).Length;
		
		if (isFloatingPoint) {
			System.Array.Resize<Transform>(ref allowedUpPoints,  totalPoints + 1);
		} else {
			System.Array.Resize<Transform>(ref allowedGroundPoints,  totalPoints + 1);
		}
		(isFloatingPoint ? allowedUpPoints : allowedGroundPoints)[totalPoints] = point;
	}
	
	private void DebugPoints(Transform[] debugPoints, string pointsName)
	{
		Debug.Log(pointsName + " haves a total of " + debugPoints.Length + " points");
		foreach(Transform t in debugPoints) {
			Debug.Log("Point " + t + " available in " + pointsName);
		}
	}
	
	/// <summary>
	/// Never goes below zero, and the animator's "balls" value always matches currentBalls.
	/// </summary>
	private void ThrowBall() 
	{
		if (currentBalls > 0) {
			currentBalls --;
		}
		animController.SetIntState("balls", currentBalls);
	}
	
	/// <summary>
	/// When the boss did not suicide, fading out turns off the aura and the active buff's
	/// particles; fading in turns the aura on only while active and brings back particles for the
	/// lowest active buff index.
	/// </summary>
	protected override void Fade(float speed, bool onlyIfSameStart)
	{
		if (!enemyAttributes.suicided) {
			base.Fade(speed, onlyIfSameStart);
			if (auraParticles != null) {
				if (speed < 0f) {
					auraParticles.enableEmission = false;
					if (particlesOn[0]) {
						DamageBuff(false);
					} else if (particlesOn[1]) {
						HealBuff(false);
					} else if (particlesOn[2]) {
						InvulBuff(false);
					}
				} else {
					auraParticles.enableEmission = isActive;
					if (particlesOn[0]) {
						DamageBuff(true);
					} else if (particlesOn[1]) {
						HealBuff(true);
					} else if (particlesOn[2]) {
						InvulBuff(true);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// charCtrl.center is scaled per axis by localScale: center (0,1,0) at scale (2,2,2) places the
	/// particles 2 units up.
	/// </summary>
	public override IEnumerator InstantiateDeathParticles()
	{
		if (!enemyAttributes.suicided) {
			yield return new WaitForSeconds(deathPartWait);
			Vector3 deathPartPos = charCtrl.center;
			if (transform.localScale != Vector3.one) {
				deathPartPos.x *= transform.localScale.x;
				deathPartPos.y *= transform.localScale.y;
				deathPartPos.z *= transform.localScale.z;
			}
			Instantiate(deathParticle, transform.position + deathPartPos, transform.rotation * deathParticle.transform.rotation);
		}
	}
	
	/// <summary>
	/// Zone0 to Zone5 take no arguments, so the zone is carried by which one is called.
	/// </summary>
	void Zone0() 
	{
		currPlayerZone = 0;
	}
	
	void Zone1() 
	{
		currPlayerZone = 1;
	}
	
	void Zone2() 
	{
		currPlayerZone = 2;
	}
	
	void Zone3() 
	{
		currPlayerZone = 3;
	}
	
	void Zone4() 
	{
		currPlayerZone = 4;
	}
	
	void Zone5() 
	{
		currPlayerZone = 5;
	}
	
	/// <summary>
	/// Swapping the message before Kamikaze makes OnDeath send runAwayMsg instead.
	/// </summary>
	void RedLadyRunsAway() 
	{
		if (!enemyAttributes.IsDead) {
			onDeathMsg = runAwayMsg;
			Kamikaze();
		}
	}
	
	/// <summary>
	/// Clearing balls on enable keeps a disabled mid-attack boss from being locked out of DoAction.
	/// </summary>
	void OnEnable()
	{
		currentBalls = 0;
		StartIALoop();
	}

	public override void HideMesh()
	{
		base.HideMesh();
		auraParticles.enableEmission = false;
	}

	public override void RestoreMesh()
	{
		base.RestoreMesh();
		auraParticles.enableEmission = isActive;
	}
	
	public bool OnAir() 
	{
		return animController.IsAnimCondition("floating");
	}
	
	/// <summary>
	/// Checks every frame and exits the camera once upCamEndsAt has passed, or as soon as the
	/// camera is no longer inside.
	/// </summary>
	private IEnumerator FinishUpCam()
	{
		do {
			yield return 0;
		} while (Time.time < upCamEndsAt && upCamera.IsInside);
		upCamera.ForceExit();
	}
	
	/// <summary>
	/// Indexes the inspector ground list, not the allowed list that DisableTpPoint reorders.
	/// </summary>
	public void MoveToGround(int index) 
	{
		animController.SetConditionState("floating", false);
		if (IsTargeted()) {
			lvlEnemies.Untarget(transform);
		}
		animController.TransformationForceState ("idle");
		animController.CancelCurrAnimEffectsAndSounds();
		TeleportTo(groundTpPoints[index].position);
	}
	
	private void DamageBuff(bool state) 
	{
		foreach (ParticleSystem p in particlesDmg) {
			p.enableEmission = state;
		}
		foreach (ParticleEmitter p in emitterDmg) {
			p.emit = state;
		}
	}

	private void HealBuff(bool state) 
	{
		foreach (ParticleSystem p in particlesHeal) {
			p.enableEmission = state;
		}
		
		foreach (ParticleEmitter p in emitterHeal) {
			p.emit = state;
		}
	}

	private void InvulBuff(bool state) 
	{
		foreach (ParticleSystem p in particlesInvul) {
			p.enableEmission = state;
		}
		
		foreach (ParticleEmitter p in emitterInvul) {
			p.emit = state;
		}
	}
	
	/// <summary>
	/// Turning a buff on stops the others; the particlesOn[buffIndex] check is already true at that
	/// point.
	/// </summary>
	private void SetBuffState(int buffIndex, bool state) 
	{
		particlesOn[buffIndex] = state;
		if (state) {
			for (int i = 0; i < particlesOn.Length; i++) {
				if(i != buffIndex && particlesOn[buffIndex]){
					StopBuff(i);
				}
			}
		}
	}
	
	/// <summary>
	/// The buff starts right away only if another buff is already on. Otherwise it stays pending,
	/// DoAction turns the next action into UseBuff, and the boss is shown again.
	/// </summary>
	public void LadyDmgBuff() 
	{
		if (romeo != null && romeo.gameObject.activeSelf && !romeo.IsDead()) {
			forceBuff = 0;
			if (particlesOn[0] || particlesOn[1] || particlesOn[2]) StartBuff();
			SetActive(true);
		}
	}
	
	public void LadyHealBuff() 
	{
		if (romeo != null && romeo.gameObject.activeSelf && !romeo.IsDead()) {
			forceBuff = 1;
			if (particlesOn[0] || particlesOn[1] || particlesOn[2]) StartBuff();
			SetActive(true);
		}
	}
	
	public void LadyInvulBuff() 
	{
		if (romeo != null && romeo.gameObject.activeSelf && !romeo.IsDead()) {
			forceBuff = 2;
			if (particlesOn[0] || particlesOn[1] || particlesOn[2]) StartBuff();
			SetActive(true);
		}
	}
	
	/// <summary>
	/// Clears the "buff" animator condition, starts the pending buff on both sides and clears the
	/// request. Damage adds 0.25 to extraCritMult, heal starts HealRomeo, and both end after
	/// hpBuffDuration of health is lost.
	/// </summary>
	private void StartBuff() 
	{
		if (forceBuff >= 0) {
			animController.SetConditionState("buff", false );
			SetBuffState(forceBuff, true);
			switch (forceBuff) {
			case 0:
				romeo.StartBuff(0);
				DamageBuff(true);
				lvlEnemies.extraCritMult = 0.25f;
				buffEndsAt = enemyAttributes.Clamped01Health - hpBuffDuration;
				break;
			case 1:
				romeo.StartBuff(1);
				HealBuff(true);
				StartCoroutine("HealRomeo");
				buffEndsAt = enemyAttributes.Clamped01Health - hpBuffDuration;
				break;
			case 2:
				romeo.StartBuff(2);
				InvulBuff(true);
				buffEndsAt = 0f;
				break;
			}
			forceBuff = -1;
		}
	}
	
	/// <summary>
	/// Returns the lowest active buff index, or -1 when none is active.
	/// </summary>
	private int ParticleOnIndex() 
	{
		for (int i = 0; i < particlesOn.Length; i++) {
			if (particlesOn[i]) return i;
		}
		return -1;
	}
	
	private void StopBuff(int buffIndex) 
	{
		// -1, the value ParticleOnIndex gives when no buff is active, is ignored. Any other index
		// also resets buffEndsAt to 0.
		if (buffIndex >= 0) {
			if (romeo != null && romeo.gameObject.activeSelf && !romeo.IsDead()) {
				romeo.StopBuff(buffIndex);
			}
			switch (buffIndex) {
			case 0:
				DamageBuff(false);
				lvlEnemies.extraCritMult = 0f;
				break;
			case 1:
				HealBuff(false);
				this.StopCoroutine("HealRomeo");
				break;
			case 2:
				InvulBuff(false);
				break;
			}
			SetBuffState(buffIndex, false);
			buffEndsAt = 0f;
		}
	}
	
	/// <summary>
	/// Normally the boss can always be interrupted; while it is blocked, not interruptible or
	/// parrying, it can only be interrupted when it is marked to vanish.
	/// </summary>
	protected override bool canBeInterrupted()
	{
		if (bNoInterrupt || acumulaDanyo || parrying) {
			return disappearOnTp;
		}
		return true;
	}
	
	protected override TeleportPlace DefaultTpPlace() 
	{
		return TeleportPlace.Special;
	}
	
	/// <summary>
	/// Hiding clears balls, fades the boss out instantly, makes it untargetable and intangible, and
	/// sets temporary invulnerability; showing reverses these. bInAction always ends up as the
	/// opposite of state.
	/// </summary>
	public void SetActive(bool state) 
	{
		isActive = state;
		if (state) {
			SetTargetable();
			Tangible();
		} else {
			currentBalls = 0;
			animController.SetIntState("balls", currentBalls);
			InstantFadeOut();
			SetUntargetable();
			Intangible();
		}
		if (redLight != null) {
			redLight.enabled = state;
		}
		charCtrl.enabled = state;
		CanControl = state;
		bInAction = !state;
		enemyAttributes.temporalInvulnerability = !state;
	}
	
	protected override void Fade(float speed, bool onlyIfSameStart, bool includeAll, bool forced) 
	{
		// While inactive, only fade-outs (negative speed) go through, so nothing can fade the
		// hidden boss back in.
		if (isActive || speed < 0f) {
			base.Fade(speed, onlyIfSameStart, includeAll, forced);
		}
	}
	
	public override bool IsInvulnerable()
	{
		// Temporary invulnerability from SetActive(false) counts as invulnerable too.
		return enemyAttributes.bIsInvulnerable || enemyAttributes.temporalInvulnerability;
	}
}
