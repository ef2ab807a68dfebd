/*
 * Runs a stationary chain-throwing boss. Start merges the throwable and static chains into
 * allChains, builds a reusable chain damage record, and starts both SpawnChains and the AI loop.
 * SpawnChains drops a free throwable chain under the grounded player every few seconds while
 * ChainsActive has enabled it, and LaunchChain grounds each chain by raycast, keeps chains apart
 * and schedules its despawn. The chain-destroyed handlers damage the boss through ApplyDamage, and
 * the Tier methods raise currTier, which decides how many destructibles Scream breaks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BaalGateIA : IA
{
	/// <summary>
	/// DoAction casts the raw index to this enum, so member order defines the action indices.
	/// </summary>
	private enum ActionTypes
	{
		Idle = 0,
		HandBeam,
		SoloBeam,
		MegaBeam,
		Scream,
		Punch,
		LaunchAllChains,
		PunchMirror,
		LaunchSomeChains,
		TripleBeam,
		HandExplosion,
		Columnas,
	}

	/// <summary>
	/// Indices follow the declaration order, so Vida25Percent is index 15 even though it is listed
	/// after the other health checks.
	/// </summary>
	private enum ConditionTypes
	{
		Distancia0 = 0,
		Distancia1,
		Distancia2,
		Distancia3,
		EnemyClose,
		Vida50Percent,
		Vida75Percent,
		PlayerHardHurt,
		Grounded,
		EnemyInDist0,
		EnemyInDist1,
		EnemyInDist2,
		EnemyInDist3,
		AllChainsAvailable,
		AllChainsDestroyed,
		Vida25Percent,
	}

	/// <summary>
	/// Its cutscene is played by OnDeath just before the boss is removed from the level.
	/// </summary>
	public InteractArea deathCut;
	public EnemyAttributes[] throwableChains, staticChains;
	private EnemyAttributes[] allChains;
	public Vector2 chainWaitRange;
	public Vector3 chainSpawnPos1, chainSpawnPos2;
	public Transform baalChainmasterPos;
	public Transform[] allChainsTargets;
	public Vector2[] vulnerableHeadFromXToY;
	public FractureTrigger[] destructibles;
	/// <summary>
	/// tiers[currTier] is how many destructibles, counted from index 0, Scream breaks. It must not
	/// exceed destructibles.Length.
	/// </summary>
	public int[] tiers;
	public LayerMask groundLayer;
	public float chainDestroyedDamage = 200f;
	public float minChainSeparation = 6f;
	public float chainDespawnIn = 12f;
	public float allChainsWait = 5f;
	/// <summary>
	/// currTier of -1 means no tier is reached yet. launchingChains caps how many chains
	/// LaunchAllChains throws, and staticChainsDestroyed only grows.
	/// </summary>
	private int currTier = -1, launchingChains = 1, staticChainsDestroyed = 0;
	private DamageInfo chainDestroyedDamageInfo;
	private bool launchingAllChains, canLaunchChains = false;

	/// <summary>
	/// Uses the same gate as the other enemies: it acts only from idle or walk when no action is
	/// running.
	/// </summary>
	public override bool DoAction(int iAction)
	{
		fSleepTime = 0;
		if ((!animController.isInState("Base Layer.idle") && !animController.isInState("Base Layer.walk")) || bInAction)
		{
			return false;
		}
		animController.SetMovementDirection(Movement.Towards);
		switch ((ActionTypes)iAction)
		{
		case ActionTypes.Idle:
			{
				StopMovement();
				fDirection = 0;
				return true;
			}
		case ActionTypes.HandBeam:
			{
				ActivateAnimCondition("handbeam");
				return true;
			}

		case ActionTypes.SoloBeam:
			{
				ActivateAnimCondition("solobeam");
				return true;
			}
		case ActionTypes.MegaBeam:
			{
				ActivateAnimCondition("megabeam");
				return true;
			}
		case ActionTypes.Scream:
			{
				ActivateAnimCondition("scream");
				return true;
			}

		case ActionTypes.Punch:
			{
				ActivateAnimCondition("punch");
				return true;
			}
		case ActionTypes.PunchMirror:
			{
				ActivateAnimCondition("punchmirror");
				return true;
			}

		case ActionTypes.LaunchAllChains:
			{
				// Both chain actions play "chainrain" and differ only in the cap that
				// LaunchAllChains later reads.
				launchingChains = throwableChains.Length;
				ActivateAnimCondition("chainrain");
				return true;
			}
		case ActionTypes.LaunchSomeChains:
			{
				// The integer Range excludes its maximum, so with 4 throwable chains this picks 1
				// to 3 and never all of them.
				launchingChains = UnityEngine.Random.Range(1, throwableChains.Length);
				ActivateAnimCondition("chainrain");
				return true;
			}

		case ActionTypes.TripleBeam:
			{
				ActivateAnimCondition("triplebeam");
				return true;
			}
		case ActionTypes.HandExplosion:
			{
				ActivateAnimCondition("handexplosion");
				return true;
			}
		case ActionTypes.Columnas:
			{
				ActivateAnimCondition("columnas");
				return true;
			}

		default:
			{
				return false;
			}
		}
	}

	/// <summary>
	/// Health thresholds here are inclusive, so exactly 0.5 satisfies Vida50Percent.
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

		case ConditionTypes.Vida75Percent:
			{
				return enemyAttributes.Clamped01Health <= 0.75f;
			}
		case ConditionTypes.Vida50Percent:
			{
				return enemyAttributes.Clamped01Health <= 0.5f;
			}
		case ConditionTypes.Vida25Percent:
			{
				return enemyAttributes.Clamped01Health <= 0.25f;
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
		// CountAvailableChains counts chains that are null, dead or inactive, so this holds when
		// no throwable chain is currently out and alive.
		case ConditionTypes.AllChainsAvailable:
			{
				return CountAvailableChains() == throwableChains.Length;
			}
		case ConditionTypes.AllChainsDestroyed:
			{
				return CountDestroyedChains() == throwableChains.Length;
			}
		default:
			{
				return false;
			}
		}
	}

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

	/// <summary>
	/// Does nothing: there is no walk state to clear.
	/// </summary>
	public override void StopMovement()
	{
	}

	/// <summary>
	/// Registers with the level under its SubWave. The chain damage is a multiple of FullHealth;
	/// for example, 200 × 1000 health gives 200000 true hard damage, with its number hidden.
	/// </summary>
	public override void Start()
	{
		if (Application.loadedLevelName == "Loading") return;

		base.Start();
		SpawnEffect();
		lvlEnemies.AddEnemy(gameObject, enemyAttributes.SubWave);
		chainDestroyedDamageInfo = new DamageInfo(chainDestroyedDamage * enemyAttributes.FullHealth, AttackType.HARD, DamageType.TRUE, true);
		chainDestroyedDamageInfo.showsDamage = false;

		// Throwable chains fill the first slots and static chains follow, so ChainNearby checks
		// both kinds.
		allChains = new EnemyAttributes[throwableChains.Length + staticChains.Length];
		for (int i = 0; i < throwableChains.Length; i++)
		{
			allChains[i] = throwableChains[i];
		}
		for (int i = 0; i < staticChains.Length; i++)
		{
			allChains[i + throwableChains.Length] = staticChains[i];
		}

		bInAction = false;
		StartCoroutine(SpawnChains());
		StartIALoop();
	}

	/// <summary>
	/// Start here calls StartIALoop directly rather than starting this spawn sequence.
	/// </summary>
	public IEnumerator Aparece()
	{
		do
		{
			// Wait for the spawn state to start.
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
	/// Unlike the golem, every death goes through Action_HardHurt, which also starts the soul drop.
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

	protected override void HardHurt()
	{
		bInAction = true;
		if (!animController.IsGrounded)
		{
			animController.SpeedUpGravity();
		}
		StartCoroutine(Action_HardHurt());
	}

	protected override void MinorHurt()
	{
		if (animController.IsGrounded)
		{
			ForceAnimCondition("minorhurt");
		}
		else
		{
			animController.SlowGravity();
		}
	}
		
	/// <summary>
	/// A launching hit is treated as a hard hurt.
	/// </summary>
	protected override void LauncherHurt()
	{
		HardHurt();
	}

	/// <summary>
	/// Turns off enemy collisions but not invulnerability, then waits for the hardhurt state to
	/// start and end. Control comes back only if the boss is still alive.
	/// </summary>
	public IEnumerator Action_HardHurt()
	{
		CollideWithEnemies = false;
		ForceAnimCondition("hardhurt");

		do
		{
			yield return 0;
		}
		while (!animController.isInState("Base Layer.hardhurt"));

		if (enemyAttributes.IsDead)
		{
			yield return new WaitForSeconds(deathEffectWait);
			UseDeathEffect();
			StartCoroutine(DropSoulsNDie());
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
		deathCut.ActivateCutscene();
		lvlEnemies.RemoveEnemy(this.gameObject);
	}

	/// <summary>
	/// Each hit resets the teleport choice to None.
	/// </summary>
	protected override void OnHit()
	{
		base.OnHit();
		tpPlace = TeleportPlace.None;
	}

	/// <summary>
	/// Waits for the spawn state to end, then loops until death. Each pass waits a random time
	/// within chainWaitRange, then waits for the player to be grounded. A chain is picked even when
	/// launching is off, but it is only launched when launching is allowed.
	/// </summary>
	private IEnumerator SpawnChains()
	{
		while (animController.isInState("Base Layer.spawn"))
		{
			yield return 0;
		}
		while (!IsDead())
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(chainWaitRange.x, chainWaitRange.y));
			while (lvlEnemies.playerInfo.getJumpState() != JumpState.Grounded)
			{
				yield return 0;
			}
			Transform choosenChain = GetFreeChain();
			if (!launchingAllChains && canLaunchChains)
			{
				LaunchChain(choosenChain, lvlEnemies.PlayerGObj.transform.position, chainDespawnIn, false);
			}
		}
	}

	public void ChainsActive(bool active)
	{
		canLaunchChains = active;
	}

	/// <summary>
	/// Casts a ray down from one unit above refPos, up to 30 units, against groundLayer. Nothing
	/// happens with no ground hit or a null chain. Unless ignoreDistance is set, the drop is also
	/// skipped when a live, active chain lies within minChainSeparation.
	/// </summary>
	private void LaunchChain(Transform choosenChain, Vector3 refPos, float wait, bool ignoreDistance)
	{
		if (choosenChain != null && !IsDead())
		{
			RaycastHit hit = new RaycastHit();
			if (Physics.Raycast(refPos + Vector3.up, -Vector3.up, out hit, 30, groundLayer))
			{
				if (ignoreDistance || !ChainNearby(hit.point, true, true))
				{
					choosenChain.position = hit.point;
					// Faces the chain along the line from a random point near the boss to the
					// chain.
					choosenChain.rotation = Quaternion.LookRotation(choosenChain.position - GetChainRandomPos());
					choosenChain.gameObject.SetActive(true);

					StartCoroutine(DespawnChain(choosenChain, wait));
				}
			}
		}
	}

	/// <summary>
	/// The null check covers a chain destroyed during the wait, since destroyed Unity objects
	/// compare equal to null.
	/// </summary>
	private IEnumerator DespawnChain(Transform choosenChain, float wait)
	{
		yield return new WaitForSeconds(wait);
		if (choosenChain != null)
		{
			choosenChain.GetComponent<EnemyAnimationController>().SetConditionState("away", true);
		}
	}

	/// <summary>
	/// Candidates are chains that are alive and inactive, and one is picked uniformly. Returns null
	/// when there are none, which LaunchChain ignores.
	/// </summary>
	private Transform GetFreeChain()
	{
		List<EnemyAttributes> deadChains = new List<EnemyAttributes>();
		foreach (EnemyAttributes chain in throwableChains)
		{
			if (chain != null && !chain.IsDead && !chain.gameObject.activeSelf)
			{
				deadChains.Add(chain);
			}
		}
		if (deadChains.Count > 0)
		{
			return deadChains[UnityEngine.Random.Range(0, deadChains.Count)].transform;
		}
		return null;
	}
	private int CountAvailableChains()
	{
		int count = 0;
		foreach (EnemyAttributes chain in throwableChains)
		{
			if (chain == null || chain.IsDead || !chain.gameObject.activeSelf)
			{
				count++;
			}
		}
		return count;
	}
	private int CountDestroyedChains()
	{
		int count = 0;
		foreach (EnemyAttributes chain in throwableChains)
		{
			if (chain == null || chain.IsDead)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// The offset box is added in world axes to the boss position without being rotated.
	/// </summary>
	private Vector3 GetChainRandomPos()
	{
		return transform.position + new Vector3(UnityEngine.Random.Range(chainSpawnPos1.x, chainSpawnPos2.x), 
				UnityEngine.Random.Range(chainSpawnPos1.y, chainSpawnPos2.y),
				UnityEngine.Random.Range(chainSpawnPos1.z, chainSpawnPos2.z));
	}

	private bool ChainNearby(Vector3 desiredPos, bool onlyAlive, bool onlyActive)
	{
		foreach (EnemyAttributes chain in allChains)
		{
			if (chain != null && Vector3.Distance(desiredPos, chain.transform.position) < minChainSeparation &&
				(!onlyAlive || !chain.IsDead) && (!onlyActive || chain.gameObject.activeSelf))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Reuses the shared damage record at 0.1 damage. DestroyedChain resets the amount before each
	/// use, so the order of calls does not matter. The destroyed count is recomputed and kept only
	/// if it is higher.
	/// </summary>
	private void DestroyedStaticChain()
	{
		if (!IsDead())
		{
			chainDestroyedDamageInfo.Damage = 0.1f;
			SendMessage("ApplyDamage", chainDestroyedDamageInfo);
		}
		int destroyed = 0;
		foreach (EnemyAttributes chain in staticChains)
		{
			if (chain == null || chain.IsDead)
			{
				destroyed++;
			}
		}
		if (staticChainsDestroyed < destroyed)
		{
			staticChainsDestroyed = destroyed;
		}
	}

	private void DestroyedChain()
	{
		if (!IsDead())
		{
			chainDestroyedDamageInfo.Damage = chainDestroyedDamage * enemyAttributes.FullHealth;
			SendMessage("ApplyDamage", chainDestroyedDamageInfo);
		}
	}

	/// <summary>
	/// Works on a copy of the targets and removes each used one by moving the last entry into its
	/// slot and shrinking the copy, so no two chains share a target. For example, with [A,B,C] and
	/// pick 0 the copy becomes [C,B]. It needs at least as many targets as chains it launches, and
	/// a launch counts even if its raycast misses.
	/// </summary>
	private void LaunchAllChains()
	{
		Transform[] targets = new Transform[allChainsTargets.Length];
		for(int i = 0; i < targets.Length; i++)
		{
			targets[i] = allChainsTargets[i];
		}
		int spawned = 0;
		for (int i = 0; i < throwableChains.Length; i++)
		{
			EnemyAttributes chain = throwableChains[i];
			if (chain != null && !chain.IsDead)
			{
				int choosenIndex = UnityEngine.Random.Range(0, targets.Length);
				LaunchChain(chain.transform, targets[choosenIndex].position, allChainsWait, true);
				targets[choosenIndex] = targets[targets.Length-1];
				Array.Resize(ref targets, targets.Length - 1);
				spawned++;
				if (spawned == launchingChains)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Deals the chain damage, then unblocks the head weak spot.
	/// </summary>
	private void PreHeadChainDestroyed()
	{
		DestroyedChain();
		HeadOn();
	}

	/// <summary>
	/// These toggles set blockedSpot on weakSpots 0, 1 and 2, so the array needs at least three
	/// entries.
	/// </summary>
	private void HeadOn()
	{
		weakSpots[0].blockedSpot = false;
	}

	private void HeadOff()
	{
		weakSpots[0].blockedSpot = true;
	}

	private void HandOn()
	{
		weakSpots[1].blockedSpot = false;
	}

	private void HandOff()
	{
		weakSpots[1].blockedSpot = true;
	}

	private void OtherHandOn()
	{
		weakSpots[2].blockedSpot = false;
	}

	private void OtherHandOff()
	{
		weakSpots[2].blockedSpot = true;
	}

	/// <summary>
	/// True damage always counts as a weak-spot hit, and that includes the chain-destroyed damage.
	/// </summary>
	public override bool WeakSpotHit(DamageInfo dmInfo)
	{
		return base.WeakSpotHit(dmInfo) || dmInfo.damageType == DamageType.TRUE;
	}

	protected override void ApplyDamage2(DamageInfo dmInfo)
	{
		base.ApplyDamage2(dmInfo);
	}

	/// <summary>
	/// Does nothing before any tier is set. For example, with tiers {2,5} and currTier 1 it breaks
	/// destructibles 0 to 4 and skips null entries.
	/// </summary>
	private void Scream()
	{
		if (currTier >= 0)
		{
			for (int i = 0; i < tiers[currTier]; i++)
			{
				if (destructibles[i] != null)
				{
					destructibles[i].BreakIt();
				}
			}
		}
	}

	/// <summary>
	/// Only ever raises the tier. TierN sets N-1, so calling Tier3 and then Tier1 leaves currTier
	/// at 2.
	/// </summary>
	private void SetTier(int newValue)
	{
		if (currTier < newValue)
		{
			currTier = newValue;
		}
	}

	private void Tier1()
	{
		SetTier(0);
	}

	private void Tier2()
	{
		SetTier(1);
	}

	private void Tier3()
	{
		SetTier(2);
	}

	private void Tier4()
	{
		SetTier(3);
	}

	private void Tier5()
	{
		SetTier(4);
	}

	private void Tier6()
	{
		SetTier(5);
	}

	private void Tier7()
	{
		SetTier(6);
	}

	private void Tier8()
	{
		SetTier(7);
	}

	private void Tier9()
	{
		SetTier(8);
	}

	private void Tier10()
	{
		SetTier(9);
	}

	private void Tier11()
	{
		SetTier(10);
	}

	private void Tier12()
	{
		SetTier(11);
	}

	private void Tier13()
	{
		SetTier(12);
	}

	private void Tier14()
	{
		SetTier(13);
	}

	private void Tier15()
	{
		SetTier(14);
	}

	private void Tier16()
	{
		SetTier(15);
	}

	private void Tier17()
	{
		SetTier(16);
	}

	private void Tier18()
	{
		SetTier(17);
	}

	private void Tier19()
	{
		SetTier(18);
	}

	private void Tier20()
	{
		SetTier(19);
	}

	private void Tier21()
	{
		SetTier(20);
	}

	private void Tier22()
	{
		SetTier(21);
	}

	private void Tier23()
	{
		SetTier(22);
	}

	private void Tier24()
	{
		SetTier(23);
	}

	/// <summary>
	/// Snaps the boss to the stored chainmaster position and rotation.
	/// </summary>
	private void BaalChainmaster()
	{
		transform.position = baalChainmasterPos.position;
		transform.rotation = baalChainmasterPos.rotation;
	}
}
