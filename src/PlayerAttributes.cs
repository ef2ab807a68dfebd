/*
 * Player-side attribute component layered on CharacterAttributes. It keeps ki and zeon pools
 * beside the inherited health, tracks status flags and a dizzy deadline, and hands timed buffs to
 * pData while mirroring every value onto barMgr. Awake loads maximum and current pools from pData,
 * or refills them when lvlEnemies asks for full HP, and assigns barMgr. Every pool method later
 * writes to barMgr, so they all depend on Awake having run. Update clears expired buffs each
 * frame. ApplyDamage2 runs the base damage and then restarts status coroutines held by lvlEnemies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerAttributes : CharacterAttributes
{
    public PlayerAttributes()
        : base()
    { 
    }

    private int iScore;

    public int Score
    {
        get { return iScore; }
        set { iScore = value; }
    }

	public bool bIsInClosedArea;
    
    private bool dodging;
	
	public Transform handBone;
	
	/// <summary>
	/// Ki and zeon pools. The maximums come from pData for the bearer or the other character. AddKi
	/// and AddZeon keep the current value within 0..max.
	/// </summary>
	protected float iKiPower;
	protected float iKiMaxPower;
    protected float iZeon;
    protected float iZeonMax;
    protected bool bIsMagic;
    
    private PlayerBehaviour pBehaviour;

	protected PlayerAnimationController animController;

	protected bool confused;
	protected bool poisoned;
	protected bool zeonDrain;
	protected bool kiDrain;
	protected bool muted;
	/// <summary>
	/// Time.time at which dizziness ends. A value of 0 or any past time means not dizzy, as InDizzy
	/// and InAlteredState compare it against the clock.
	/// </summary>
	protected float dizzyEndsAt;
	protected GameObject dizzyInstance;

	/// <summary>
	/// Subtracted from dizzyEndsAt on each ReduceDizzy call made while the dizzy animation plays.
	/// For example, 20 calls shorten the effect by 1.
	/// </summary>
	public float dizzyReducedWithKey = 0.05f;
    /// <summary>
    /// Chooses which stat set pData returns, which spheres OnDamageEffect checks, and which
    /// animation state ReduceDizzy tests.
    /// </summary>
    public bool isTheBearer = true;
	

	/// <summary>
	/// Pickup multipliers exposed only through getters; nothing in this class changes them from 1.
	/// </summary>
	protected float healthPickUp = 1f;
	protected float kiPickUp = 1f;
	protected float zeonPickUp = 1f;

    public bool Magic
    {
        get { return bIsMagic; }
    }

	public bool Confused
	{
		get
		{
			return confused;
		}
		set
		{
			confused = value;
		}
	}

	public bool Sealed
	{
		get
		{
			return muted;
		}
		set
		{
			muted = value;
		}
	}

	public bool Poisoned
	{
		get
		{
			return poisoned;
		}
		set
		{
			poisoned = value;
		}
	}

	public bool ZeonDrain
	{
		get
		{
			return zeonDrain;
		}
		set
		{
			zeonDrain = value;
		}
	}

	public bool KiDrain
	{
		get
		{
			return kiDrain;
		}
		set
		{
			kiDrain = value;
		}
	}

	public float HealthPickUp
	{
		get
		{
			return healthPickUp;
		}
	}
	
	public float KiPickUp
	{
		get
		{
			return kiPickUp;
		}
	}
	
	public float ZeonPickUp
	{
		get
		{
			return zeonPickUp;
		}
	}

    public bool IsDodging
    {
        get
        {
            return dodging;
        }
        set
        {
            dodging = value;
			// animController is only fetched in Start, so the dodge flag can be set earlier
			// without refreshing the layer.
			if(animController != null)
			{
				animController.UpdateLayer();
			}
        }
    }

    public float MaxKi
    {
        get { return iKiMaxPower; }
    }

    public float KiPower
    {
        get { return iKiPower; }
    }

    public float MaxZeon
    {
        get { return iZeonMax; }
    }

    public float Zeon
    {
        get { return iZeon; }
    }

    /// <summary>
    /// A plain ratio for the bar: 30 of 120 gives 0.25. It stays within 0..1 only while the current
    /// value stays within 0..max.
    /// </summary>
    public float Clamped01KiPower
    {
        get { return KiPower / iKiMaxPower; }
    }

    public float Clamped01Zeon
    {
        get { return Zeon / iZeonMax; }
    }

	/// <summary>
	/// Fraction of damage that gets through armor. With FArmor at 0.2, 0.8 passes. The true damage
	/// types skip armor entirely.
	/// </summary>
	public override float ArmorReduction(DamageType dmgType)
	{
		switch(dmgType)
		{
			case DamageType.PHYSICAL:
				return 1f - pData.FArmor(isTheBearer);
			case DamageType.MAGICAL:
				return 1f - pData.MArmor(isTheBearer);
			case DamageType.TRUEMAGICAL:
			case DamageType.TRUEPHYSICAL:
				return 1f;
			default:
				return 1f;
		}
	}

	/// <summary>
	/// Turns a buff multiplier into a reduction factor: a 1.3 buff gives 0.7, and the neutral 1
	/// gives 1. Unlike ArmorReduction, the true damage types still use their buff here.
	/// </summary>
	public override float GetReductionBuffs(DamageType dmgType)
	{
		switch(dmgType)
		{
			case DamageType.PHYSICAL:
			case DamageType.TRUEPHYSICAL:
				return 2f - pData.GetFArmorBuff;
			case DamageType.MAGICAL:
			case DamageType.TRUEMAGICAL:
				return 2f - pData.GetMArmorBuff;
			default:
				return 1f;
        }
    }

    /// <summary>
    /// Each power-up passes a strength, a second value and a flag to pData. The Plus variants use
    /// the larger strength and pass true. Update resets the effect once its bar icon timer runs
    /// out.
    /// </summary>
    public void PowerUpAttack()
    {
        pData.PhysicalDamageBuff(1.25f, 30f, false);
    }
    public void PowerUpAttackPlus()
    {
        pData.PhysicalDamageBuff(1.5f, 30f, true);
    }
    public void PowerUpMAttack()
    {
        pData.MagicalDamageBuff(1.25f, 30f, false);
    }

    public void PowerUpMAttackPlus()
    {
        pData.MagicalDamageBuff(1.5f, 30f, true);
    }
    public void PowerUpArmor()
    {
        pData.PhysicalArmorBuff(1.3f, 30f, false);
    }

    public void PowerUpMArmor()
    {
        pData.MagicalArmorBuff(1.3f, 30f, false);
    }

    /// <summary>
    /// Uses the same 1.3 strength as the armor power-ups, but with 1.5 as the second value in place
    /// of 30.
    /// </summary>
    public void DodgeArmors()
    {
        pData.PhysicalArmorBuff(1.3f, 1.5f, false);
        pData.MagicalArmorBuff(1.3f, 1.5f, false);
    }
    public void DodgeDamages()
    {
        pData.PhysicalDamageBuff(1.5f, 1.5f, false);
        pData.MagicalDamageBuff(1.5f, 1.5f, false);
    }
	
	public void HardHurtArmors()
	{
		pData.PhysicalArmorBuff(1.3f, 2.5f, false);
        pData.MagicalArmorBuff(1.3f, 2.5f, false);
	}
	
    public void PowerUpCrit()
    {
        pData.CriticalChanceBuff(0.15f, 30f, false);
    }
    public void PowerUpCritPlus()
    {
        pData.CriticalChanceBuff(0.25f, 30f, true);
    }
    public void PowerUpCritDam()
    {
        pData.CriticalDamageBuff(0.5f, 30f, false);
    }

    public void PowerUpLife()
    {
        pData.HealthRegenerationBuff(0.4f, 20f, false);
    }
    public void PowerUpKi()
    {
        pData.KiRegenerationBuff(0.5f, 30f, false);
    }
    public void PowerUpZeon()
    {
        pData.ZeonRegenerationBuff(0.5f, 30f, false);
    }

    public void LifeSteal()
    {
        pData.LifeStealBuff(3f, 30f, false);
    }

    /// <summary>
    /// Each check pairs a buff that is off its neutral value with its icon timer. Once Time.time
    /// passes the timer, the icon is hidden and the buff is reset: the multipliers go back to 1 and
    /// the additive buffs to 0.
    /// </summary>
    private void Update()
    {
        if (pData.GetFArmorBuff != 1f && barMgr.GetIconTimer(BarManager.IconTypes.PDef) < Time.time)
        {
            barMgr.ShowIcon(BarManager.IconTypes.PDef, false, false);
            pData.GetFArmorBuff = 1f;
        }
        if (pData.GetMArmorBuff != 1f && barMgr.GetIconTimer(BarManager.IconTypes.MDef) < Time.time)
        {
            barMgr.ShowIcon(BarManager.IconTypes.MDef, false, false);
            pData.GetMArmorBuff = 1f;
        }
        if (pData.GetFDamageBuff != 1f && barMgr.GetIconTimer(BarManager.IconTypes.PDmg) < Time.time)
        {
            barMgr.ShowIcon(BarManager.IconTypes.PDmg, false, false);
            pData.GetFDamageBuff = 1f;
        }
        if (pData.GetMDamageBuff != 1f && barMgr.GetIconTimer(BarManager.IconTypes.MDmg) < Time.time)
        {
            barMgr.ShowIcon(BarManager.IconTypes.MDmg, false, false);
            pData.GetMDamageBuff = 1f;
        }
        if (pData.GetCritDmgBuff != 0f && barMgr.GetIconTimer(BarManager.IconTypes.CritDmg) < Time.time)
        {
            barMgr.ShowIcon(BarManager.IconTypes.CritDmg, false, false);
            pData.GetCritDmgBuff = 0f;
        }
        if (pData.GetCritChanceBuff != 0f && barMgr.GetIconTimer(BarManager.IconTypes.CritChance) < Time.time)
        {
            barMgr.ShowIcon(BarManager.IconTypes.CritChance, false, false);
            pData.GetCritChanceBuff = 0f;
        }
        if (pData.GetHealthRegenBuff != 0f && barMgr.GetIconTimer(BarManager.IconTypes.LifeRegen) < Time.time)
        {
            barMgr.ShowIcon(BarManager.IconTypes.LifeRegen, false, false);
            pData.GetHealthRegenBuff = 0f;
        }
        if (pData.GetKiRegenBuff != 0f && barMgr.GetIconTimer(BarManager.IconTypes.KiRegen) < Time.time)
        {
            barMgr.ShowIcon(BarManager.IconTypes.KiRegen, false, false);
            pData.GetKiRegenBuff = 0f;
        }
        if (pData.GetZeonRegenBuff != 0f && barMgr.GetIconTimer(BarManager.IconTypes.ZeonRegen) < Time.time)
        {
            barMgr.ShowIcon(BarManager.IconTypes.ZeonRegen, false, false);
            pData.GetZeonRegenBuff = 0f;
        }
        if (pData.GetLifeStealBuff != 0f && barMgr.GetIconTimer(BarManager.IconTypes.LifeSteal) < Time.time)
        {
            barMgr.ShowIcon(BarManager.IconTypes.LifeSteal, false, false);
            pData.GetLifeStealBuff = 0f;
        }
    }

    public override float DamageMultiplier(DamageType dmgType, float messengerMult)
    {
        // Adds, not multiplies, the difficulty modifier to the messenger term. The index is
        // dificultyLevel minus 1, so level 1 reads entry 0. A positive messengerMult replaces the
        // lookup by pData.DeadMessengers().
        return DifficultyIndexes.DificultyDamageModifier[(int)PersistentData.dificultyLevel-1] + (messengerMult > 0 ? messengerMult : DifficultyIndexes.DeadMessengersEnemyDamage[pData.DeadMessengers()]);
    }

    public override void Awake()
    {
		// The base Awake runs first, since pData and lvlEnemies used below are read through the
		// base class.
		base.Awake();
        pBehaviour = GetComponent<PlayerBehaviour>();
        bIsInClosedArea = false;
        bIsMagic = false;
		// With no lvlEnemies present, current values are restored from pData rather than refilled.
		bool reloadMax = (lvlEnemies != null && lvlEnemies.reloadFullHP);
        
        iKiMaxPower = pData.GetKi(isTheBearer);
        iKiPower = reloadMax ? iKiMaxPower : pData.GetCurrKi();
        iZeonMax = pData.GetZeon(isTheBearer);
        iZeon = reloadMax ? iZeonMax : pData.GetCurrZeon();
        barMgr = BarManager.FindBarManager();
		// FullHealth must be set before Health so that the reloadMax branch copies the new
		// maximum. Active cheats scale it by 100.
		FullHealth = pData.GetHealth(isTheBearer) * (pData.cheatsActive ? 100f : 1f);
		Health = reloadMax ? FullHealth : pData.GetCurrHealth(isTheBearer);
    }
	public void reloadSpheres()
	{
	}
    public void Start()
    {
        animController = GetComponent<PlayerAnimationController>();
		reloadSpheres();
		// Deactivates any player object that is not the level's registered player, except in the
		// scene named "Loading".
		if(lvlEnemies.PlayerGObj != gameObject && Application.loadedLevelName != "Loading")
		{
			gameObject.SetActive(false);
		}
    }


    #region Life function

    public void AddHealth(float iPoints)
    {
        AddHealth(iPoints, true);
    }

    /// <summary>
    /// Caps at FullHealth: 90 plus 25 with a maximum of 100 gives 100. Negative points lower
    /// Health, with no lower bound here.
    /// </summary>
    public void AddHealth(float iPoints, bool updateBar)
    {
        if (Health + iPoints <= FullHealth)
        {
            Health += iPoints;
        }
        else
        {
            Health = FullHealth;
        }
        if (updateBar)
        {
            barMgr.setHP(Clamped01Health);
        }
    }

	public void usePotion(Potion p)
	{
		lvlEnemies.usePotion(p);
	}

//ALTERED STATES
	
	IEnumerator DizzyCoro()
	{
		animController.SetConditionState("dizzy", true);
		// Holds the dizzy condition until the deadline passes or something else clears the
		// condition, and then clears it.
		while(Time.time < dizzyEndsAt && animController.IsAnimCondition("dizzy"))
		{
			yield return 0;
		}
		animController.SetConditionState("dizzy", false);
	}
	
	public void ReduceDizzy()
	{
		// The bearer checks the "dizzy" state, while the other character checks "dizzyloop".
		if(isTheBearer ? animController.isInState("dizzy") : animController.isInState("dizzyloop"))
		{
			dizzyEndsAt -= dizzyReducedWithKey;
		}
	}
	
	public void ShowDizzy()
	{
		barMgr.ShowDizzy(true);
	}
	
	public bool InDizzy()
	{
		return (dizzyEndsAt > Time.time);
	}
	
	public void RemoveDizzy()
	{
		HideDizzy();
        dizzyEndsAt = 0;
		// A string-based StopCoroutine only halts coroutines started by name, which is how
		// ApplyDamage2 starts DizzyCoro.
		StopCoroutine("DizzyCoro");
		animController.SetConditionState("dizzy", false);
	}
	
	public void HideDizzy()
	{
		barMgr.ShowDizzy(false);
	}
	
    // Esta situada aquí para poder realizar las acciones específicas del player
    public override void ApplyDamage2(DamageInfo stDamageInfo)
    {
		
        // Each status is stopped before it is started again, so a repeat hit restarts its
        // coroutine instead of running two at once.
        base.ApplyDamage2(stDamageInfo);
		if(stDamageInfo.confuses)
		{
			lvlEnemies.StopCoroutine("ConfusionCoroutine");
			lvlEnemies.StartCoroutine("ConfusionCoroutine");
		}
		if(stDamageInfo.hpPoison)
		{
			lvlEnemies.StopCoroutine("HPPoisonCoro");
			lvlEnemies.StartCoroutine("HPPoisonCoro");
		}
		if(stDamageInfo.kiPoison)
		{
			lvlEnemies.StopCoroutine("KiPoisonCoro");
			lvlEnemies.StartCoroutine("KiPoisonCoro");
		}
		if(stDamageInfo.zeonPoison)
		{
			lvlEnemies.StopCoroutine("ZeonPoisonCoro");
			lvlEnemies.StartCoroutine("ZeonPoisonCoro");
		}
		if(stDamageInfo.seals)
		{
			lvlEnemies.StopCoroutine("SealedCoroutine");
			lvlEnemies.StartCoroutine("SealedCoroutine");
		}
		// Every hit clears any current dizziness first. A new one begins only if this hit carries
		// a dizzy duration and the player survived.
		RemoveDizzy();
		if(stDamageInfo.dizzy > 0 && !IsDead)
		{
			dizzyEndsAt = Time.time + stDamageInfo.dizzy;
			if(!animController.IsAnimCondition("dizzy"))
				StartCoroutine("DizzyCoro");
		}
    }



    protected override void OnDamageEffect(int dmgReceived, DamageInfo dmInfo)
    {
        // With the sphere learned, 80% of the damage taken is refunded as zeon, and the second
        // line refunds it as ki. For example, 50 damage gives 40.
        if (pData.FindSphere(isTheBearer ? ImproveSkill.BMagBlood : ImproveSkill.EMagBlood).nivel > 0) { AddZeon((float)dmgReceived * 0.8f); }
        if (pData.FindSphere(isTheBearer ? ImproveSkill.ZEON2 : ImproveSkill.SUMMON).nivel > 0) { AddKi((float)dmgReceived * 0.8f); }
        // The combo bar only reacts when the behaviour allows an on-hit reaction for this hit and
        // its weak-spot result.
        if (pBehaviour.OnHitAllowed(dmInfo, pBehaviour.WeakSpotHit(dmInfo)))
        {
            barMgr.ComboDamaged(dmgReceived / iFullHealth, dmInfo);
        }
    }
    #endregion

    /// <summary>
    /// Copies both current and maximum health, so the receiver's ratio matches the source.
    /// </summary>
    public void CopyHP( PlayerAttributes refAttr )
    {
        Health = refAttr.Health;
        iFullHealth = refAttr.iFullHealth;
    }

    public void SetFace()
    {
        if (barMgr == null)
        {
            // Calling Awake here also reloads every pool from pData, not just barMgr.
            Awake();
        }
        barMgr.SetFace(isTheBearer);
    }

    #region Ki function

    /// <summary>
    /// Clamps to 0..max. Ki at 90 of 100 plus 20 gives 100, and minus 100 gives 0. The bar is
    /// always refreshed.
    /// </summary>
    public void AddKi(float iPoints)
    {
        if (iKiPower + iPoints < 0)
        {
            iKiPower = 0f;
        }
        else if (iKiPower + iPoints <= iKiMaxPower)
        {
            iKiPower += iPoints;
        }   
        else
        {
            iKiPower = iKiMaxPower;
        }
        barMgr.setKi(Clamped01KiPower);
    }

    public void CopyKi( PlayerAttributes refAttr )
    {
        iKiPower = refAttr.iKiPower;
        iKiMaxPower = refAttr.iKiMaxPower;
    }

    #endregion

    #region Zeon function

    public void AddZeon(float iPoints)
    {
        if (iZeon + iPoints < 0)
        {
            iZeon = 0f;
        }
        else if (iZeon + iPoints <= iZeonMax)
        {
            iZeon += iPoints;
        }
        else
        {
            iZeon = iZeonMax;
        }

        barMgr.setZeon(Clamped01Zeon);
    }

    public void CopyZeon( PlayerAttributes refAttr )
    {
        iZeon = refAttr.iZeon;
        iZeonMax = refAttr.iZeonMax;
    }
    #endregion

    #region Ki power funcitons

    /// <summary>
    /// Returns what was actually taken. Asking for 25 with 10 available returns 10 and leaves 0.
    /// Equal amounts take the second branch and return the same value.
    /// </summary>
    public float ConsumeKi(float iPoints)
    {
        if (iKiPower > iPoints)
        {
            iKiPower -= iPoints;
            barMgr.setKi(Clamped01KiPower);
        }
        else
        {
            iPoints = iKiPower;
            iKiPower = 0f;
            barMgr.setKi(Clamped01KiPower);
        }

        return iPoints;
    }

    /// <summary>
    /// All or nothing: ki and the bar change only when enough is available.
    /// </summary>
    public bool TryConsumeKi(float iPoints)
    {
        if (iKiPower >= iPoints)
        {
            iKiPower -= iPoints;
            barMgr.setKi(Clamped01KiPower);
            return true;
        }

        return false;
    }

    public bool CheckEnoughKi(float iPoints)
    {
        return iKiPower >= iPoints ? true : false;
    }

    public void zeroKi()
    {
        iKiPower = 0;
        barMgr.setKi(Clamped01KiPower);
    }

    public void RestoreFullKi()
    {
        iKiPower = iKiMaxPower;
        barMgr.setKi(Clamped01KiPower);
    }
    #endregion

    #region Zeon power funcitons

    /// <summary>
    /// Same partial-drain rule as ConsumeKi: the return value is the amount removed.
    /// </summary>
    public float ConsumeZeon(float iPoints)
    {
        if (iZeon > iPoints)
        {
            iZeon -= iPoints;
        }
        else
        {
            iPoints = iZeon;
            iZeon = 0f;
        }

        barMgr.setZeon(Clamped01Zeon);

        return iPoints;
    }

    /// <summary>
    /// The amount is an int, compared against the float pool.
    /// </summary>
    public bool TryConsumeZeon(int iPoints)
    {
        if (iZeon >= iPoints)
        {
            iZeon -= iPoints;
            barMgr.setZeon(Clamped01Zeon);
            return true;
        }

        return false;
    }

    public bool CheckEnoughZeon(int iPoints)
    {
        return iZeon >= iPoints ? true : false;
    }

    public void zeroZeon()
    {
        iZeon = 0;

        barMgr.setZeon(Clamped01Zeon);
    }

    public void RestoreFullZeon()
    {
        iZeon = iZeonMax;

        barMgr.setZeon(Clamped01Zeon);
    }
	
	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset, which tags the object
	/// as the player.
	/// </summary>
	private void Reset()
	{
		gameObject.tag = "Player";
	}
	#endregion

	public void PlaySound(AudioClip sound, float volume, float pitch)
	{
		animController.PlaySound(sound, volume, pitch);
	}

	public bool InAlteredState()
	{
		// True for any status flag, an unexpired dizzy deadline, or the inverted camera set on
		// lvlEnemies.
		return (Confused || Sealed || Poisoned || KiDrain || ZeonDrain || Time.time < dizzyEndsAt || lvlEnemies.InvertedCam);
	}
	
	public override void UpdateBarValue()
	{
		// Pushes the current health ratio to the bar without changing health.
		barMgr.setHP(Clamped01Health);
	}
}
