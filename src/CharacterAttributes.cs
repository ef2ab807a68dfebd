/*
 * Abstract base for character health and damage handling. ApplyDamage2 checks CanBeDamaged and
 * rolls a crit, then computes the total through CalculateTotalDamage and the subclass's
 * multiplier, armor and buff factors. It subtracts the total through the Health setter, which
 * refreshes the bar, and then runs effects, the damage number and the death check. Awake records
 * the starting health as full health and caches the persistent data, bar manager and level enemy
 * lookups those steps use. Boss helpers report the health ratio and name to the bar manager.
 */
using UnityEngine;
using System.Collections;

public abstract class CharacterAttributes : MonoBehaviour
{
	public float iHealth;
	public bool isBoss;
	public float bossDistance;
	
	
	public bool bIsInvulnerable;
	public bool temporalInvulnerability;
	public void becomeInvulnerable(float duration)
	{
		StartCoroutine(activeInvul(duration));
	}
	
	private IEnumerator activeInvul(float duration)
	{
		// A second call waits until the current window ends and then starts its own, so windows
		// run back to back rather than overlapping.
		while(temporalInvulnerability)
			yield return 0;//el juego derribira despues del efecto activo
		temporalInvulnerability = true;
		yield return new WaitForSeconds(duration);
		temporalInvulnerability = false;
	}
	protected float iFullHealth;
	[HideInInspector]
	public UIFloatingNumber currDmgNumber;
	protected float lastHP;
	
	protected bool bIsDead;
	private bool bIsHurt;
	private bool delayingAttack;
	
	protected PersistentData pData;
	
	public UnityEngine.Transform hitRefPoint;
	
	protected BarManager barMgr;
	public Vector3 hitOffset = Vector3.zero;
	
	protected LevelEnemies lvlEnemies;
	
	#region ABSTRACTMETHODS
	
	abstract public float ArmorReduction(DamageType dmgType);
	
	abstract public float DamageMultiplier(DamageType dmgType, float messengerMult);
	
	abstract public float GetReductionBuffs(DamageType dmgType); //for debuffs -> 2 debuffs to defense = -40%
	
	abstract public void UpdateBarValue();
	#endregion
	
	private bool diedByDamage;
	public bool DeathByDamage
	{
		get{ return diedByDamage; }
		set{ diedByDamage = value; }
	}
	
	
	[HideInInspector]
	public bool suicided;
	
	[HideInInspector]public BarInfo minibarRef;
		
	#region PUBLIC INTERFACE

	public bool IsDead
	{
		// Health at or below zero counts as dead even before bIsDead is set.
		get { return bIsDead || iHealth <= 0f; }
	}
	
	public bool IsHurt
	{
		get { return bIsHurt; }
		set { bIsHurt = value; }
	}
	
	public float Health
	{
		get { return iHealth; }
		set 
		{ 
			iHealth = value; 
			// The bar refresh is skipped while the object is inactive.
			if(gameObject.activeSelf)
				UpdateBarValue(); 
		}
	}
			
	public float FullHealth
	{
		get { return iFullHealth; }
		set { iFullHealth = value; }
	}
	
	public float Clamped01Health
	{
		// A plain ratio: 30 of 120 gives 0.25.
		get { return iHealth/iFullHealth; }
	}
	#endregion
	
	#region GAMELOOP
	public virtual void Awake()
	{
		// The starting health set in the inspector becomes full health.
		iFullHealth = iHealth;
		pData = PersistentData.FindPersistenData();
		barMgr = BarManager.FindBarManager();
		lvlEnemies = LevelEnemies.GetLevelEnemies();
	}
	
	public void RestoreFullHealth()
	{
		Health = iFullHealth;
	}
	
	#endregion
	
	private IEnumerator DelayAttack()
	{
		// delayingAttack stops repeat bomb hits from queuing more explosions while one is pending.
		// After 8 s the character takes 50 TRUE damage that passes invulnerability.
		delayingAttack = true;
		yield return new WaitForSeconds(8f);
		
		DamageInfo explosion = new DamageInfo();
		explosion.Damage = 50f;
		explosion.bApplyAlways = true;
		explosion.damageType = DamageType.TRUE;
		explosion.attackType = AttackType.HARD;
		SendMessage("ApplyDamage", explosion);
		
		delayingAttack = false;
	}
	

	public int CalculateTotalDamage(DamageInfo stDamageInfo)
	{
		return CalculateTotalDamage(stDamageInfo, 0);
	}
	
	public int CalculateTotalDamage(DamageInfo stDamageInfo, float criticalMult)
	{
		bool IsEnemy = tag!="Player";
		// Reduced damage is divided by 100 only on non-Player targets. Example: 200 reduced on an
		// enemy gives 2; times multiplier 1 plus crit 0.5, armor 0.8 and buffs 1 that is 2.4,
		// truncated to 2.
		return (int)((stDamageInfo.Damage/(stDamageInfo.reducedDmg && IsEnemy?100:1))*(DamageMultiplier(stDamageInfo.damageType, stDamageInfo.messengerMult)+criticalMult)*ArmorReduction(stDamageInfo.damageType)* GetReductionBuffs(stDamageInfo.damageType));
	}
	
	public bool CanBeDamaged(DamageInfo dmInfo)
	{
		// bApplyAlways gets past invulnerability, but a character at zero health takes no damage
		// at all.
		return !((bIsInvulnerable && !dmInfo.bApplyAlways) || iHealth <= 0);
	}
	
	public virtual void ApplyDamage2( DamageInfo dmInfo )
	{
		if(!CanBeDamaged(dmInfo))
			return;
		
		if(!bIsHurt)
			bIsHurt = true;
		
		if(dmInfo.delayedBomb)
		{
			if(!delayingAttack)
				StartCoroutine(DelayAttack());
		}
		
		bool IsEnemy = tag!="Player";
		// TRUE damage never crits.
		float critMult = dmInfo.damageType != DamageType.TRUE? GetCritMult(IsEnemy): 0;
		int totalDamage = CalculateTotalDamage(dmInfo, critMult);
		if(critMult > 0)
			CritAction(dmInfo, totalDamage, IsEnemy);
		
		// Subtracted before effects and display, so they see the new health.
		Health -= totalDamage;
		
		OnDamageEffect(totalDamage, dmInfo);
						
		ShowDamage(IsEnemy, dmInfo, totalDamage, critMult);

		CheckDeathAfterDamage();
	}
	
	//method virtualized to allow changes
	protected virtual void OnDamageEffect(int dmgReceived, DamageInfo dmInfo)
	{
		//comprobamos la ulti 2 piezas
		if (dmgReceived > 0 && pData.GetLifeStealBuff > 0) { //curacion del player si recibimos dano
			// Heals the player by the damage received times the lifesteal buff, whichever
			// character was hit.
			lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().AddHealth(dmgReceived * pData.GetLifeStealBuff);
		}
		barMgr.Combo(dmgReceived, dmInfo);
	}
	
	public void CritAction(DamageInfo dmInfo, int totalDamage, bool IsEnemy)
	{
		if(IsEnemy)
			HitManager.GetHitManager().CriticalHit(dmInfo.hitPoint);
	}
	
	public void ShowDamage(bool IsEnemy, DamageInfo dmInfo, int totalDamage, float critMult)
	{
		if((IsEnemy && GameConfig.Instance.showEnemyDamages) || (!IsEnemy && GameConfig.Instance.showPlayerDamages))
		{
			if(!suicided && dmInfo.showsDamage)
			{
				// Player-side numbers are shown divided by 100, so 250 shows as 2 and anything
				// under 100 shows nothing.
				if((IsEnemy?totalDamage:totalDamage/100)>0)
						barMgr.ShowDamage( dmInfo.fromWeakPoint!=null?dmInfo.fromWeakPoint.transform :(hitRefPoint!=null?hitRefPoint:transform), hitOffset, IsEnemy?totalDamage:totalDamage/100, GetColor(IsEnemy, dmInfo.damageType),this as CharacterAttributes
					, critMult > 0);
				
			}
		}
	}
	
	public float GetCritMult(bool IsEnemy)
	{
		// For enemies, a roll at or below the critical chance gives the critical damage bonus,
		// otherwise 0. For the player there is no roll, and the level's extraCritMult always
		// applies.
		return IsEnemy && Random.value <= pData.CriticalChance(pData.usingBearer)?pData.CriticalDamage(pData.usingBearer):(IsEnemy?0:lvlEnemies.extraCritMult);
	}
	
	public void CheckDeathAfterDamage()
	{
		// Suicided characters are not flagged as dead here.
		if(!bIsDead && iHealth <= 0f && !suicided)
		{
			bIsDead = true;
			diedByDamage = true;
		}
	}
	
	Color GetColor(bool isEnemy, DamageType dmgType)
	{
		if(!isEnemy)
		{
			switch(dmgType)
			{
				case DamageType.MAGICAL:
					return new Color(0.58f, 0, 0.54f);
				case DamageType.PHYSICAL:
					return new Color(1, 0.14f, 0.14f);
				default:
					return Color.white;
			}
		}
		else
		{
			switch(dmgType)
			{
				case DamageType.MAGICAL:
					return new Color(0, 0.5f, 1);
				case DamageType.PHYSICAL:
					return Color.yellow;
				default:
					return Color.white;
			}
		}
	}
	
	public void DamageOverTime( int dmg , DamageType dmgType )
	{
		int dmgReceived = (int)(dmg * DamageMultiplier(dmgType, 0) * ArmorReduction(dmgType) * GetReductionBuffs(dmgType));
	
		// Damage over time never kills a living character: health 10 taking 15 is left at 1.
		if( !bIsDead && iHealth - dmgReceived <= 0)
			Health = 1;
		else
			Health-=dmgReceived;
	}
	
	public void OnDeath()
	{
		Health = 0;
		bIsDead = true;
	}
	
	public void checkIsDead()
	{
		if(iHealth <= 0)
			OnDeath();
	}
	
	public void EnvironmentKill()
	{
		bIsDead = true;
	}
	
	#region BossFunctions
	public void SetHP( float newHP )
	{
		Health = newHP;
		// Only bosses report their health ratio to the boss bar, keyed by BossName.
		if(isBoss)
			barMgr.setBossHP(Clamped01Health, BossName());
	}
	
	public void RemoveBoss()
	{
		if(isBoss)
			barMgr.RemoveBoss(BossName());
	}
	
	public void RemoveBossNow()
	{
		if(isBoss && IsCurrentBoss())
			barMgr.RemoveBossNow();
	}
	
	public bool IsCurrentBoss()
	{
		if(isBoss)
			return barMgr.IsCurrentBoss(BossName());
		return false;
	}
	
	//Para cosas como los vivre cards o el Golden Feather
	public void PhoenixDown()
	{
		bIsDead = false;
	}
	
	protected virtual string BossName()
	{
		return gameObject.name;
	}
	#endregion
}
