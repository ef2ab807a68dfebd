/*
 * Hitbox component that turns trigger contacts into damage messages. A DamageInfo is either built
 * in Awake from inspector values or handed in by ActiveWeapon, and the force flags are merged into
 * it either way. OnTriggerEnter then fills in hit point, direction and sender, and sends it as
 * ApplyDamage to each matching collider once, tracked in enemiesHit. ResetHits clears that list
 * and reseeds it with ignoredSelfParts, so those are never struck. Wall contacts and
 * removeAfterDamage go through DestroyThis, which may delay destruction and target a resolved
 * parent object.
 */
using UnityEngine;
using System.Collections;

public class AttackInfo : MonoBehaviour
{
	public enum PushStyle { Directional, Area };

	public string Tag;
	public float Damage;
	
	/// <summary>
	/// Seconds to wait before DestroyThis destroys the object resolved by GetParentGob; any
	/// negative value makes DestroyThis destroy only this object, at once.
	/// </summary>
	public float removesAlsoParent = -1;
	public int comboScore;
	public AttackType AttackType;
	public DamageType damageType;

	public bool removeAfterDamage;
	
	public GameObject manualParent;
	public bool diesOnWallHit;
	public bool teleportOnHit;
	
	public string OnHitSelfMessage = string.Empty;
	public GameObject onHitExplosion;
	public GameObject alternativeHitEffect;
	public GameObject invulnerableHitEffect;
	public Kame stopKameOnHit;
	public PushStyle pushStyle;
	
	//Flags
	public bool onlyGrounded;
	public bool ignoresDodging;
	public bool reducedToEnemies;
	public bool forceHpPoison;
	public bool forceKiPoison;
	public bool forceZeonPoison;
	public bool forceConfuses;
	public bool forceSeals;
	public bool forceDelayedBomb;
	public float forceDizzy;
	
	public GameObject[] ignoredSelfParts;
	public bool keepEnemiesOnActive;
	
	public Vector3 offsetHit = Vector3.zero;
	
	/// <summary>
	/// Seconds after the latest hit at which OnTriggerEnter clears the hit list so targets can be
	/// struck again; a negative value disables this. hitAt stays -1 until the first hit.
	/// </summary>
	public float resetHitsEvery = -1;
	private float hitAt = -1;
	private GameObject[] enemiesHit;
	private bool alreadyTeleported;
	private DamageInfo _damageInfo;
	private LevelEnemies lvlEnemies;
	
	void Awake()
	{
		// Only built when no DamageInfo has been assigned yet, so one passed in by ActiveWeapon
		// earlier is kept.
		if(_damageInfo == null)
			_damageInfo = new DamageInfo(Damage, AttackType, damageType);
		
		_damageInfo.alternativeHitEffect = alternativeHitEffect;
		_damageInfo.invulnerableHitEffect = invulnerableHitEffect;
		_damageInfo.onlyGrounded = onlyGrounded;
		_damageInfo.ignoresDodging = ignoresDodging;
		// The force flags are ORed in, so they can add an effect but never clear one the
		// DamageInfo already carries; dizzy keeps the larger of the two values.
		_damageInfo.hpPoison = _damageInfo.hpPoison || forceHpPoison;
		_damageInfo.kiPoison = _damageInfo.kiPoison || forceKiPoison;
		_damageInfo.zeonPoison = _damageInfo.zeonPoison || forceZeonPoison;
		_damageInfo.confuses = _damageInfo.confuses || forceConfuses;
		_damageInfo.seals = _damageInfo.seals || forceSeals;
		_damageInfo.delayedBomb = _damageInfo.delayedBomb || forceDelayedBomb;
		_damageInfo.dizzy = Mathf.Max(_damageInfo.dizzy, forceDizzy);
		// Reapplies a hit number stored by SetHitNum before any DamageInfo existed.
		if(hitNum > -1)
			SetHitNum(hitNum);
		// Skipped when CopyEnemiesHit already supplied a list.
		if(enemiesHit == null)
			ResetHits();
		lvlEnemies = LevelEnemies.GetLevelEnemies();
	}
	
	private int hitNum = -1;
	public void SetHitNum(int newHitNum)
	{
		hitNum = newHitNum;
		if(_damageInfo != null)
			_damageInfo.hitNum = newHitNum;
	}
	
	void OnDisable()
	{
		// Cleared so that, once the object is re-enabled, ActiveWeapon resets the hit list unless
		// the flag is set again.
		keepEnemiesOnActive = false;
	}
		
	// Check if we already have hit this guy
	bool alreadyHit( GameObject newHit  ) {
		foreach( GameObject g in enemiesHit )
			if( g == newHit )
				return true;
		return false;		
	}
	
	public void ActiveWeapon(DamageInfo damageInfo)
	{
		// The caller's DamageInfo is kept by reference, so the fields written here and on each hit
		// land in that same object.
		_damageInfo = damageInfo;
		_damageInfo.alternativeHitEffect = alternativeHitEffect;
		_damageInfo.invulnerableHitEffect = invulnerableHitEffect;
		_damageInfo.onlyGrounded = onlyGrounded;
		_damageInfo.ignoresDodging = ignoresDodging;
		_damageInfo.hpPoison = _damageInfo.hpPoison || forceHpPoison;
		_damageInfo.kiPoison = _damageInfo.kiPoison || forceKiPoison;
		_damageInfo.zeonPoison = _damageInfo.zeonPoison || forceZeonPoison;
		_damageInfo.confuses = _damageInfo.confuses || forceConfuses;
		_damageInfo.seals = _damageInfo.seals || forceSeals;
		_damageInfo.delayedBomb = _damageInfo.delayedBomb || forceDelayedBomb;
		_damageInfo.dizzy = Mathf.Max(_damageInfo.dizzy, forceDizzy);
		Damage = damageInfo.Damage;
		if(!keepEnemiesOnActive)
			ResetHits();
		// Teleporting may happen once per activation.
		alreadyTeleported = false;
	}
	
	public void ResetHits()
	{
		// Rebuilt from scratch with the non-null ignoredSelfParts seeded in, so alreadyHit treats
		// them as already struck.
		enemiesHit = new GameObject[0];
		foreach(GameObject ignored in ignoredSelfParts)
		{
			if(ignored != null)
			{
				System.Array.Resize(ref enemiesHit,  enemiesHit.Length+1 );
				enemiesHit[enemiesHit.Length-1] = ignored;
			}
		}
	}
	
	private void  SetOrigen(GameObject origenGob)
	{
		origen = origenGob;
	}
	
	private GameObject GetOrigen()
	{
		if(origen != null)
			return origen;
		else
			return gameObject;
	}
	
	private GameObject origen;
	void OnTriggerEnter( Collider other  ) {
		// Example: with resetHitsEvery 0.5 and the last hit at 3.0 s, a contact at 3.6 s clears
		// the list and lets the same target be hit again.
		if(resetHitsEvery >= 0 && hitAt != -1 && Time.time >= hitAt + resetHitsEvery)
			ResetHits();
		// Matches when the collider's tag equals Tag, when the collider is tagged Both, or when
		// Tag is Both and the collider is a Player or Enemy.
		if( other.tag == Tag || other.tag == "Both" || (Tag == "Both" && ( other.tag == "Player" || other.tag == "Enemy" )) )
		{
			if(alreadyHit(other.gameObject))
				return;
			// Find the attributes between all components (possibly multiple attributes in different types)			
			var attri = other.GetComponent<PlayerAttributes>();
			// A dodging PlayerAttributes target is spared unless the damage ignores dodging or
			// bApplyAlways is set; colliders without PlayerAttributes are always hit.
			if( attri == null || !attri.IsDodging || _damageInfo.ignoresDodging || _damageInfo.bApplyAlways )
			{
				// HIT! Apply Damage
				if(comboScore > 0)
					_damageInfo.comboScore = comboScore;
				_damageInfo.cubeHit = this.gameObject;
				_damageInfo.hitPoint = other.ClosestPointOnBounds(transform.position) + offsetHit;
				// Directional pushes take the origin's forward vector; Area pushes instead set the
				// sender to the origin, keeping a sender that is already set.
				if(pushStyle == PushStyle.Directional)
					_damageInfo.hitDirection = GetOrigen().transform.forward;
				else if(_damageInfo.gobjSender == null)
					_damageInfo.gobjSender = GetOrigen();
					
				_damageInfo.reducedDmg = reducedToEnemies;
				
				// The target is recorded before the message goes out, so it is not hit again until
				// the list is reset.
				System.Array.Resize(ref enemiesHit, enemiesHit.Length+1);
				enemiesHit[enemiesHit.Length-1] = other.gameObject;
				hitAt = Time.time;
				other.SendMessage("ApplyDamage", _damageInfo);
				
				if(onHitExplosion) 
				{
					Instantiate(onHitExplosion, transform.position, onHitExplosion.transform.rotation);
				}
				if(stopKameOnHit != null)
					stopKameOnHit.BlockMovementAndRotation();
					
				if(teleportOnHit && !alreadyTeleported)
				{
					// Teleporting happens only for hitboxes whose Tag targets enemies.
					if(Tag == "Enemy" || Tag == "Both")
					{
						alreadyTeleported = true;
						lvlEnemies.PlayerGObj.SendMessage("PrepareTeleport", other.gameObject);
					}
				}
					
				if(!string.IsNullOrEmpty(OnHitSelfMessage))
					SendMessageUpwards(OnHitSelfMessage, other, SendMessageOptions.DontRequireReceiver);
				if(removeAfterDamage)
					DestroyThis();
			}
		}
		else if(other.tag != "Player" && other.tag != "Enemy" && other.tag != "Both" && diesOnWallHit)
		{
			if(onHitExplosion) 
			{
				Instantiate(onHitExplosion, transform.position, onHitExplosion.transform.rotation);
			}
			if(stopKameOnHit != null)
				stopKameOnHit.BlockMovementAndRotation();
			DestroyThis();
		}
		
	}
	
	private void DestroyThis()
	{
		if(removesAlsoParent>=0 )
		{
			// The collider is turned off so that no more hits register during the wait.
			GetComponent<Collider>().enabled = false;
			StartCoroutine(DestroyIn(GetParentGob(this.gameObject), removesAlsoParent));
		}
		else
			Destroy(gameObject);
	}
	
	IEnumerator DestroyIn(GameObject target, float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		Destroy(target);
	}
	
	GameObject GetParentGob(GameObject son)
	{
		if (manualParent != null)
			return manualParent;
		Transform parent = son.transform.parent;
		// Climbs ancestors until one is on layer 8 or there is no parent. For example, a cube
		// under an arm under a layer-8 body returns the arm. manualParent skips the climb.
		if (parent != null && parent.gameObject.layer != 8)
			return GetParentGob(parent.gameObject);
		else
			return son;
	}
	
	public GameObject[] GetEnemiesHit()
	{
		return enemiesHit;
	}
	
	public void CopyEnemiesHit(GameObject[] refEnemiesHit)
	{
		// Takes the array reference. Each new hit replaces the array through Array.Resize, so the
		// two holders stop sharing once either records a hit.
		enemiesHit = refEnemiesHit;
	}
	
	// Some of our cubes will destroy our kaisers on collision
	void DestroyKaiser( Collider other ) {
		GameObject parent;
		parent = GetParentGob( gameObject );
		// Sent to the resolved parent; nothing fails if no component receives it.
		parent.SendMessage( "DestroyKaiser", SendMessageOptions.DontRequireReceiver );
	}
}
