/*
 * Runs a melee boss enemy by driving its animator. DoAction turns an action index into animator
 * conditions, and CheckCondition turns a condition index into a test on distance, health or level
 * state. Start keeps the enemy invulnerable while Aparece plays the spawn animation, and only then
 * starts the AI loop. Hits are routed through HardHurt, MinorHurt and LauncherHurt, and they share
 * the flags inWeakState, canFinishWeak, forceHard and bInAction. With explosionOnDeath set, death
 * plays an explosion sequence instead of the hard-hurt fall.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AngelGolemIA : IA
{
	/// <summary>
	/// The values are implicit 0..12 and DoAction casts the raw index to this enum, so reordering
	/// or inserting members changes which action each index selects.
	/// </summary>
	private enum ActionTypes
	{
		Idle = 0,
		Acercarse,
		Alejarse,
		SwordAttack,
		Carga,
		SwordAttack1,
		Beam,
		Explosion,
		Rotar,
		RotarInv,
		JumpBack,
		MeleeSingle,
		MeleeCombo,
	}

	/// <summary>
	/// CheckCondition casts by index and _IsCommand matches by member name, so renaming a member
	/// changes the command string that selects it.
	/// </summary>
	private enum ConditionTypes
	{
		Distancia0 = 0,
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
		EnemyInDist3,
	}

	public bool explosionOnDeath;
	public CapsuleCollider repeller;
	public ParticleSystem fire;
	public MaterialFader goldenBarrier;
	public float vulnerableDuration = 3f;
	public float explosionDuration = 1.5f;
	public Color goldColor = new Color(0.75f, 0.635f, 0f);
	public Color originalColor = Color.black;

	/// <summary>
	/// inWeakState is set by WeakCoro and cleared by WeakFinished. canFinishWeak turns true
	/// explosionDuration seconds after WeakWait, which lets CheckWeakFinished trigger recovery.
	/// </summary>
	protected bool inWeakState, canFinishWeak;
	protected Vector3 capsuleCenter;
	/// <summary>
	/// Number of hits still inside MaxHit's 3.5-second window.
	/// </summary>
	private int totalHits;

	/// <summary>
	/// Refuses with false unless the animator is in idle or walk and no action is running.
	/// fSleepTime is cleared first, so only the walking actions leave a one-second sleep.
	/// </summary>
	public override bool DoAction(int iAction)
	{
		fSleepTime = 0;
		if ((!animController.isInState("Base Layer.idle") && !animController.isInState("Base Layer.walk")) || bInAction)
		{
			return false;
		}
		// Every accepted action starts out facing towards the player, and Alejarse then overrides
		// this with Against.
		animController.SetMovementDirection(Movement.Towards);
		switch ((ActionTypes)iAction)
		{
		case ActionTypes.Idle:
			{
				StopMovement();
				fDirection = 0;
				return true;
			}
		case ActionTypes.SwordAttack:
			{
				ActivateAnimCondition("sword");
				fDirection = 0;
				fZDirection = 0;
				return true;
			}

		case ActionTypes.Acercarse:
			{
				animController.SetConditionState("walk", true);
				fSleepTime = 1;
				return true;
			}
		case ActionTypes.Alejarse:
			{
				animController.SetConditionState("walk", true);
				UpdateDirections(Movement.Against);
				SetDirection(Movement.Against);
				fSleepTime = 1;
				return true;
			}
		case ActionTypes.Rotar:
			{
				ActivateAnimCondition("movlateral");
				return true;
			}
		case ActionTypes.RotarInv:
			{
				ActivateAnimCondition("movlateralmirror");
				return true;
			}
		case ActionTypes.Carga:
			{
				animController.ActivateAnimCondition("charge");
				return true;
			}
		case ActionTypes.SwordAttack1:
			{
				animController.ActivateAnimCondition("sword1");
				return true;
			}
		case ActionTypes.Beam:
			{
				animController.ActivateAnimCondition("beam");
				return true;
			}
		case ActionTypes.Explosion:
			{
				animController.ActivateAnimCondition("explosion");
				return true;
			}
		case ActionTypes.JumpBack:
			{
				ActivateAnimCondition("jumpback");
				return true;
			}
		case ActionTypes.MeleeCombo:
			{
				ActivateAnimCondition("meleecombo");
				ActivateAnimCondition("melee");
				return true;
			}
		case ActionTypes.MeleeSingle:
			{
				ActivateAnimCondition("melee");
				return true;
			}
		// An index outside the enum reports that no action was taken.
		default:
			{
				return false;
			}
		}
	}

	/// <summary>
	/// Every condition reads false while an action runs. Distances use strict less-than against
	/// distances[0..3], and health uses strict below: a Clamped01Health of 0.25 fails Vida25Percent
	/// but passes Vida50Percent.
	/// </summary>
	public override bool CheckCondition(int iCondition)
	{
		if (bInAction)
		{
			return false;
		}
		switch ((ConditionTypes)iCondition)
		{
		case ConditionTypes.Distancia0:
			{
				return Distance2Player() < distances[0];
			}
		case ConditionTypes.Distancia1:
			{
				return Distance2Player() < distances[1];
			}
		case ConditionTypes.Distancia2:
			{
				return Distance2Player() < distances[2];
			}
		case ConditionTypes.Distancia3:
			{
				return Distance2Player() < distances[3];
			}

		case ConditionTypes.Vida25Percent:
			{
				return enemyAttributes.Clamped01Health < 0.25f;
			}
		case ConditionTypes.Vida50Percent:
			{
				return enemyAttributes.Clamped01Health < 0.5f;
			}

		case ConditionTypes.EnemyClose:
			{
				return lvlEnemies.CheckOtherClose(gameObject);
			}
		case ConditionTypes.PlayerHardHurt:
			{
				return lvlEnemies.playerHardHurt();
			}

		case ConditionTypes.Grounded:
			{
				return charCtrl.isGrounded;
			}
		case ConditionTypes.EnemyInDist0:
		{
			return EnemyInDistance(distances[0]);
		}
		case ConditionTypes.EnemyInDist1:
		{
			return EnemyInDistance(distances[1]);
		}
		case ConditionTypes.EnemyInDist2:
		{
			return EnemyInDistance(distances[2]);
		}
		case ConditionTypes.EnemyInDist3:
		{
			return EnemyInDistance(distances[3]);
		}
		default:
			{
				return false;
			}
		}
	}

	/// <summary>
	/// Does a linear search over the enum names, and an unknown string gives false just like a
	/// failing condition. useOnPressAndRelease is not read.
	/// </summary>
	protected override bool _IsCommand(string sCommand, bool useOnPressAndRelease)
	{
		foreach (ConditionTypes condition in Enum.GetValues(typeof(ConditionTypes)))
		{
			if (condition.ToString() == sCommand)
			{
				return CheckCondition((int)condition);
			}
		}
		return false;
	}

	public override void StopMovement()
	{
		animController.SetConditionState("walk", false);
	}

	public override void Start()
	{
		// Does nothing in the "Loading" scene.
		if (Application.loadedLevelName == "Loading") return;

		base.Start();
		SpawnEffect();

		bInAction = false;
		SetInvulnerable(true);
		// Stores the controller's centre at start-up, before anything can change it.
		capsuleCenter = charCtrl.center;
		CollideWithEnemies = false;
		StartCoroutine("Aparece");
	}

	/// <summary>
	/// The first loop raises "spawn" again each frame until the animator leaves idle, so the
	/// trigger is not missed. The second loop waits for the return to idle, and after one more
	/// frame the AI loop starts.
	/// </summary>
	public IEnumerator Aparece()
	{
		// Wait for the spawn state to start.
		do
		{
			ActivateAnimCondition("spawn");
			yield return 0;
		}
		while (animController.isInState("Base Layer.idle"));
		// Wait for the spawn state to end.
		do
		{
			yield return 0;
		}
		while (!animController.isInState("Base Layer.idle"));

		yield return null;

		StartIALoop();
	}

	/// <summary>
	/// Stops the hurt coroutines by name, then picks either the explosion path (MinorHurt) or the
	/// falling path (HardHurt).
	/// </summary>
	protected override void StartDead()
	{
		base.StartDead();

		trailoff();
		bInAction = true;
		CanControl = false;
		StopCoroutine("Action_LauncherHurt");
		StopCoroutine("Action_HarAirHurt");

		if (explosionOnDeath)
		{
			MinorHurt();
		}
		else
		{
			HardHurt();
		}
	}

	/// <summary>
	/// A dead enemy with explosionOnDeath is sent to the explosion path. Stopping MaxHit by name
	/// drops its pending decrements, which is why totalHits and forceHard are reset by hand.
	/// </summary>
	protected override void HardHurt()
	{
		if (IsDead() && explosionOnDeath)
		{
			MinorHurt();
			return;
		}

		StopCoroutine("MaxHit");
		totalHits = 0;
		forceHard = false;
		bInAction = true;
		if (!animController.IsGrounded)
		{
			animController.SpeedUpGravity();
		}
		StartCoroutine(Action_HardHurt());
	}

	/// <summary>
	/// When dead with explosionOnDeath, this raises "explosiondeath", and WaitBoom sets
	/// "explosionrecover" explosionDuration seconds later. Otherwise a weak enemy also gets "weak";
	/// on the ground it flinches, and in the air gravity is slowed.
	/// </summary>
	protected override void MinorHurt()
	{
		if (explosionOnDeath && IsDead())
		{
			SetInvulnerable(true);
			CollideWithEnemies = false;

			ForceAnimCondition("minorhurt");
			animController.SetConditionState("explosiondeath", true);

			StartCoroutine(WaitBoom());
		}
		else
		{
			if (inWeakState)
			{
				ActivateAnimCondition("weak");
			}
			if (animController.IsGrounded)
			{
				ForceAnimCondition("minorhurt");
			}
			else
			{
				animController.SlowGravity();
			}
		}
	}
	
	/// <summary>
	/// A grounded enemy is launched, and an airborne one takes a hard hurt instead.
	/// </summary>
	protected override void LauncherHurt()
	{
		if(animController.IsGrounded)
		{
			ForceAnimCondition("launcherhurt", "launchstart");
		}
		else
		{
			HardHurt();
		}
	}

	/// <summary>
	/// Waits until the hardhurt state is entered. Only a death without explosion plays the death
	/// effect here, and control and collisions come back only if the enemy is still alive when the
	/// state ends.
	/// </summary>
	public IEnumerator Action_HardHurt()
	{
		SetInvulnerable(true);
		CollideWithEnemies = false;

		ForceAnimCondition("hardhurt");

		do
		{
			yield return 0;
		}
		while (!animController.isInState("Base Layer.hardhurt"));

		if (enemyAttributes.IsDead && !explosionOnDeath)
		{
			yield return new WaitForSeconds(deathEffectWait);
			UseDeathEffect();
			StartCoroutine(DropSoulsNDie());
		}

		if (inWeakState)
		{
			ActivateAnimCondition("weak");
		}

		do
		{
			yield return 0;
		}
		while (animController.isInState("Base Layer.hardhurt"));

		if (!enemyAttributes.IsDead)
		{
			bInAction = false;
			CollideWithEnemies = true;
		}
	}

	/// <summary>
	/// Waits a frame, untags the object and asks each trail to destroy itself, then removes the
	/// enemy from the level after afterEffectDeathIn.
	/// </summary>
	public override IEnumerator OnDeath()
	{
		yield return 0;
		CollideWithEnemies = false;
		tag = "Untagged";
		foreach (GameObject trail in trailGob)
		{
			trail.SendMessage("DestroyThis", SendMessageOptions.DontRequireReceiver);
		}
		yield return new WaitForSeconds(afterEffectDeathIn);
		lvlEnemies.RemoveEnemy(this.gameObject);
	}

	/// <summary>
	/// canFinishWeak is cleared before the timer starts, so CheckWeakFinished does nothing for the
	/// first explosionDuration seconds.
	/// </summary>
	private void WeakWait()
	{
		canFinishWeak = false;
		StartCoroutine("WeakCoro");
	}

	private IEnumerator WeakCoro()
	{
		inWeakState = true;
		yield return new WaitForSeconds(explosionDuration);
		canFinishWeak = true;
	}

	private IEnumerator WaitBoom()
	{
		yield return new WaitForSeconds(explosionDuration);
		animController.SetConditionState("explosionrecover", true);
	}

	private void CheckWeakFinished()
	{
		if (canFinishWeak)
		{
			ActivateAnimCondition("explosionrecover");
		}
	}

	private void WeakFinished()
	{
		inWeakState = false;
		canFinishWeak = false;
	}

	/// <summary>
	/// Hits taken while weak are not counted towards forcing a hard hurt.
	/// </summary>
	protected override void OnHit()
	{
		base.OnHit();
		if (!inWeakState)
		{
			StartCoroutine("MaxHit");
		}
	}

	/// <summary>
	/// Works as a sliding window, where each hit adds one for 3.5 seconds. For example, with eight
	/// hits by t=2 forceHard holds until the first hit expires at t=3.5 and the count drops to 7.
	/// </summary>
	private IEnumerator MaxHit()
	{
		totalHits++;
		if (totalHits >= 8)
		{
			forceHard = true;
		}
		yield return new WaitForSeconds(3.5f);
		totalHits--;
		if (totalHits < 8)
		{
			forceHard = false;
		}
	}

	private IEnumerator ActivateConditionAfterSeconds(string condition, float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		ActivateAnimCondition(condition);
	}

	private void StartVulnerableState()
	{
		StartCoroutine(BeVulnerable());
	}

	/// <summary>
	/// Turns parry off for at most vulnerableDuration seconds. The loop also ends once parrying
	/// starts, or once a hurt or launch state has been seen and then left, and parry is always
	/// restored on exit.
	/// </summary>
	private IEnumerator BeVulnerable()
	{
		bool damaged = false;
		float vulnerableTime = Time.time + vulnerableDuration;
		SetParry(false);
		while (Time.time < vulnerableTime && ((damaged == false ||
			animController.isInState("Base Layer.minorhurt") ||
			animController.isInState("Base Layer.launchstart") ||
			animController.isInState("Base Layer.launchloop")) && !parrying))
		{
			if (animController.isInState("Base Layer.minorhurt") ||
				animController.isInState("Base Layer.minorhurt") ||
				animController.isInState("Base Layer.launchstart") ||
				animController.isInState("Base Layer.launchloop"))
			{
				damaged = true;
			}
			yield return 0;
		}
		SetParry(true);
	}

	private void FireOn()
	{
		fire.enableEmission = true;
	}

	private void FireOff()
	{
		fire.enableEmission = false;
	}

	/// <summary>
	/// Sets the base rim colour and also forces the current rim and outline colours, so the change
	/// shows at once.
	/// </summary>
	private void GoldRimOn()
	{
		goldenBarrier.SetBaseRimColor(goldColor);
		goldenBarrier.ForceColor("_RimColor", goldColor);
		goldenBarrier.ForceColor("_OutlineColor", goldColor);
	}

	private void GoldRimOff()
	{
		goldenBarrier.SetBaseRimColor(originalColor);
		goldenBarrier.ForceColor("_RimColor", originalColor);
		goldenBarrier.ForceColor("_OutlineColor", originalColor);
	}

	private void BoomDeath()
	{
		StartCoroutine(DropSoulsNDie());
	}

	/// <summary>
	/// LaunchMode and GroundMode switch breakerIsHard on and off.
	/// </summary>
	private void LaunchMode()
	{
		breakerIsHard = true;
	}

	private void GroundMode()
	{
		breakerIsHard = false;
	}
}
