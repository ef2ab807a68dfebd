using UnityEngine;
using System.Collections;

/**
 * Creature attributes class. Extends the CharacterAttributes in order to properly use the data limits.
 * Also add a few more attributes (different colors, resistances and physics).
 */
[AddComponentMenu("Celia/Enemy/Attributes")]
public class EnemyAttributes : CharacterAttributes {

	/* Inspector variables */
	public int				nivel = 1;			// Level
	public int				nivelPlus = 4;	
	public float			fArmor;				// Physical armor
	public float			mArmor;				// Magic armor
	public float[]			messengersDefense;
	public float[]			messengersAttack;
	public bool				hpChangedByKilledMessengers = true;
	public bool				hpChangedByDifficulty = true;
	public bool				invulnerableToProjectiles = false;
	public SoulScript		healthPrefab;
	public SoulScript		kiPrefab;
	public SoulScript		zeonPrefab;
	public SoulScript		expPrefab;
	public int				experiencia;
	public Vector3			soulOffset = new Vector3(0, 0, 0);
	public Vector2			fHealthFactor;
	public Vector2			fKiFactor;
	public Vector2			fZeonFactor;
	public Vector2			fExpFactor;
	public DropInfo[]		allDrops;
	public bool				hasSelfBar = true;
	public Vector3			selfBarOffset = new Vector3(0, 3.4f, 0);
	public bool				targetOnSpawn = false;
	public bool				secondaryCameraTarget ; // Alternative target to the main camera
	public Transform		targetPos;
	public Transform		selfBarRef; // BarInfo ref
	public EnemyListType	listType;
	public string			name = string.Empty;
	public bool				HasCollision = true; // Shall the cc check for collition?
	public bool				MarkAsEnemy = true; // Shall the object tag be "Enemy"?
	public bool				canBeLocked = true;
	
	/* Varíaveis internas */
	private SpawnPointSubWave	subwave;
	private IA					enemyIA;
	private CharacterController	charCtrl;
	private TextManager			txtMgr;

	public int GetLevel
	{
		get 
		{
			// A negative level is returned unchanged. Otherwise the level rises with dead
			// messengers and with New Game Plus, e.g. a level of 3 with 2 dead messengers in NG+
			// gives 3 + 2 + 4 = 9.
			return nivel < 0 ? nivel : (nivel + pData.DeadMessengers() + (pData.IsNewGamePlus ? nivelPlus: 0));
		} 
	}
	
	/* Retorna data para algum player */
	public PlayerAttributes TargetPlayerAttributes
	{
		get
		{
			return lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>();
		}
	}
	
	/* Retorna a IA do inimigo */
	public IA GetIA
	{
		get
		{
			if( enemyIA == null )
				enemyIA = GetComponent<IA>();
			return enemyIA;
		}
	}
	
	/* Indica se está visível na renderização padrão de prioridade delicada */
	public bool isVisible
	{
		get
		{
			// Counts as visible when any child renderer is seen by any camera.
			foreach( Renderer r in gameObject.GetComponentsInChildren<Renderer>() )
				if( r.isVisible )
					return true;
			return false;
		}
	}
	
	public Vector3 GetCenter()
	{
		return charCtrl != null ? charCtrl.center : transform.position;
	}
	
	public override void Awake()
	{		
		base.Awake();
		charCtrl = GetComponent<CharacterController>();
		txtMgr = TextManager.FindTextManager();
		
		/* Cálculos das stats: */
		SetMaxHP(Health); // Also inits health
	}
	
	void Start()
	{
		/* Verifica se não é um boss */
		if( isBoss )
		{
			if( bossDistance <= 0 || Vector3.Distance(lvlEnemies.PlayerGObj.transform.position, transform.position) < bossDistance )
			{
				barMgr = BarManager.FindBarManager();	// Só pode ser fora do awake, pois o EnemyAttributes também é instanciado antes do manager, no level
				if( hasSelfBar )
					barMgr.setBossHP( Clamped01Health, name );
			}
		}
		
		CreateMinibar();
	}
	
	public void CreateMinibar()
	{
		// The null check on minibarRef keeps Resurrection, which calls Start again, from adding a
		// second bar.
		if(!isBoss && hasSelfBar && minibarRef == null)
		{
			if(selfBarRef == null)
				selfBarRef = transform;
			minibarRef = (NGUITools.AddChild(txtMgr.dmgNum.transform.parent.gameObject, lvlEnemies.minibarPrefab) as GameObject).GetComponent<BarInfo>();
			minibarRef.Reposition();
			minibarRef.SetEnemy(this, txtMgr.guiCam);
		}
	}
	
	/* Atualiza o máximo de HP, e calcula o valor atual de HP após a mudança */
	public void SetMaxHP(float newValue)
	{
		// The difficulty level is 1-based, so it is shifted by one for the array. The messenger
		// bonus is added to the difficulty factor, and both arrays are indexed by the
		// dead-messenger count. For example, 100 * (1.0 + 0.2) = 120. The result is never below 1.
		float hpValue = Mathf.Max( 1f, newValue * ( (hpChangedByDifficulty ? DifficultyIndexes.EnemiesHpModifier[(int)pData.getDificultyLevel() - 1] : 1f) + (hpChangedByKilledMessengers
			? (messengersDefense.Length > 0 ? messengersDefense[pData.DeadMessengers()] : DifficultyIndexes.DeadMessengersEnemyDefense[pData.DeadMessengers()])
			: 0f) ) );
		
		FullHealth = hpValue;
		Health = hpValue;
	}
	
	/* Set offset para self bar componente */
	public void SetMinibarHeight(Transform parent, Vector3 newPos)
	{
		selfBarOffset = newPos;
	}
	
	public void Heal( float amount )
	{
		iHealth += amount;
		// The boss bar is refreshed only while this enemy is the boss the bar shows.
		if(isBoss && barMgr.IsCurrentBoss(name))
			UpdateBarValue();
	}
	
	/* Open and retrieve weak spots list */
	public WeakSpot[] weakSpots
	{
		get
		{
			return GetIA.weakSpots; 
		}
	}
	
	/* Encaminha a pergunta para o Sub Wave manager */
	public SpawnPointSubWave SubWave
	{
		get
		{
			return subwave;
		}
		set
		{
			subwave = value;
		}	
	}
	
	/* Returna o REST ZONE */
	public RestZone GetRestZone()
	{
		if( subwave == null )
			return null;
		return subwave.restZone;
	}
	
	/* START to drop the valuables */
	public void DropSouls()
	{
		StartCoroutine(DroppingSouls());
	}
	
	/* Solta um tipo específico de soul */
	protected IEnumerator DropSpecificSoul(SoulScript prefab, int amount)
	{
		for(int i = 0; i < amount; i++)
		{
			/* Calcula direção inicial */
			Vector3 vDirection = Random.insideUnitSphere*2;
			if(vDirection.y < 0)
				vDirection.y = -vDirection.y;
			vDirection.y += 0.25f;
			
			Vector3 vDropPosition = transform.position + soulOffset;
			Quaternion rot = Quaternion.identity;
			SoulScript dropped = (SoulScript)Instantiate(prefab, vDropPosition, rot);
			dropped.SetUp();
			// The speed factor runs from 0.2 to 1.2 times 0.25 of the direction, so no soul starts
			// at rest.
			dropped.initVel = vDirection*0.25f*(Random.value+0.2f);
			// Spawns are spread over frames instead of all at once.
			yield return new WaitForSeconds(0.01f);
		}
	}
	
	/**
	 * This is used by PlayerData.CalculateFinalDamage to get how 'semi-armored' this creature
	 * is. Note that semi-armored means that this can be damaged with buffs such as Elemental Resist down.
	 * For totally armored, totally invulnerable creatures just use ArmorReduction (below)
	 */
	public override float GetReductionBuffs(DamageType dmgType)
	{
		return 1f;	// Nenhum debuff aqui
	}
	
	/* Calcula com base nos buffs/debuffs o quanto a redução de defesa vai trazer */
	public override float ArmorReduction(DamageType dmgType)
	{
		switch(dmgType)
		{
		case DamageType.PHYSICAL:
			// Armor is the fraction of damage removed. An fArmor of 0.3 gives a multiplier of 0.7,
			// and true damage ignores armor.
			return 1f - fArmor;	// Físico
		case DamageType.MAGICAL:
			return 1f - mArmor;	// Mágico
		case DamageType.TRUEPHYSICAL:
		case DamageType.TRUEMAGICAL:
			return 1f;	// Nenhuma armadura, total
		default:
			return 1f;
		}
	}
	
	/* Retorna o multiplicador de dano do player (importante para usar o PlayerData, que
	 * leva em consideração os bonus/malus para ele) */
	public override float DamageMultiplier(DamageType dmgType, float messengerMult)
	{
		switch(dmgType)
		{
		case DamageType.PHYSICAL:
		case DamageType.TRUEPHYSICAL:
			return pData.PDamage(pData.usingBearer);
		case DamageType.MAGICAL:
		case DamageType.TRUEMAGICAL:
			return pData.MDamage(pData.usingBearer);
		default:
			return 1f;
		}
	}
	
	/* Passa no dado de drop */
	public IEnumerator DroppingSouls()
	{
		float totalExp = experiencia * pData.getGearsMult(MultType.Exp, pData.usingBearer) ;
		if(totalExp > 0f)
			lvlEnemies.ShowExp(totalExp);
		if( pData.Exp(totalExp) )
			lvlEnemies.LevelUp();
		
		// The drop chances form back-to-back bands on 0..100. With chances of 10 and 30, a roll of
		// 25 falls in the second band. Rolls above the sum of the chances leave item at -1.
		float rnd = Random.Range (0f, 100f);
		float checkedPercent = 0;
		int item = -1;
		foreach(DropInfo possibleDrop in allDrops)
		{
			if( rnd <= possibleDrop.dropChance + checkedPercent)
				if( rnd > checkedPercent || checkedPercent == 0)
					item = possibleDrop.itemCode;
			checkedPercent += possibleDrop.dropChance;
		}
		
		// The integer Random.Range excludes its maximum, so the +1 makes y inclusive: a factor of
		// (2, 4) drops 2 to 4 souls.
		yield return StartCoroutine ( DropSpecificSoul(healthPrefab, Random.Range((int)fHealthFactor.x, (int)fHealthFactor.y + 1)) );
		yield return StartCoroutine ( DropSpecificSoul(kiPrefab, Random.Range((int)fKiFactor.x, (int)fKiFactor.y + 1)) );
		yield return StartCoroutine ( DropSpecificSoul(zeonPrefab, Random.Range((int)fZeonFactor.x, (int)fZeonFactor.y + 1)) );
		yield return StartCoroutine ( DropSpecificSoul(expPrefab, Random.Range((int)fExpFactor.x, (int)fExpFactor.y + 1)) );
		yield return new WaitForSeconds(0.1f);
	}
	
	/* Atualiza a inspire field, source: http://docs.unity3d.com/Documentation/ScriptReference/MonoBehaviour.Reset.html */
	void Reset()
	{
		// Unity calls Reset in the editor when the component is added or reset, so the tag follows
		// MarkAsEnemy at that point.
		gameObject.tag = MarkAsEnemy ? "Enemy" : "Untagged";
	}
	
	/* Ressurreição de inimigos que na verdade não morreram    */
	public void Resurrection()
	{
		// The old boss entry is removed before the bar is added again at full health. Start is
		// then run again to rebuild the bars.
		barMgr.RemoveBossNow();
		Health = FullHealth;
		barMgr.setBossHP(Clamped01Health, name);
		GetIA.isDroppingSouls = false;
		bIsDead = false;
		Start();
	}
	
	/* Desativa o objeto */
	private void TurnOffGob()
	{
		gameObject.SetActive(false);
	}
	
	/* Muda o texto caso necessário */
	public void ChangeLanguage()
	{		
		if(!isBoss && minibarRef != null && GameConfig.Instance.showEnemyLifebars)
			minibarRef.ChangeLanguage();	
	}
	
	/* Atualiza na HUD os valores iniciais caso mudança em  barras */
	public override void UpdateBarValue()
	{
		/* Mostra barra individual */
		if(!isBoss && minibarRef != null && GameConfig.Instance.showEnemyLifebars )
			minibarRef.setBarHP( Clamped01Health );
		
		/* Mostra boss bar */
		if(isBoss)
		{
			/* Mostra a barra de boss enquanto estiver perto */
			if( bossDistance <= 0 || Vector3.Distance(lvlEnemies.PlayerGObj.transform.position, transform.position) <= bossDistance )
			{
				if (!suicided) barMgr.setBossHP(Clamped01Health, name);
				else barMgr.RemoveBoss(name);
			}
		}
	}
	
	protected override string BossName()
	{
		return name;
	}
	
	public bool Lockable()
	{
		// An enemy with no weak spots can be locked whenever canBeLocked is set. Otherwise it
		// needs at least one weak spot that is not blocked.
		return canBeLocked && (weakSpots.Length == 0 || LockableWeakSpots());
	}

	public bool LockableWeakSpots()
	{		
		foreach( WeakSpot wSpot in weakSpots )	// Procura weakspots vazios na lista
		{
			if( wSpot != null && !wSpot.blockedSpot )
				return true;
		}
		
		/* Caso chegue aqui é pq não achou lock spots disponíveis, ou tem um spot bloqueado */
		return false;
	}
}
