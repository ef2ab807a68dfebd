/*
 * Runs an enemy's behaviour from a decision tree parsed from text assets, and handles its magic
 * shield, damage, hit-driven talk and actions, teleports, death and despawn. Awake gets components
 * and persistent data and may swap in the new-game-plus tree. Start then sets the evaluation
 * period from the difficulty, loads and registers the trees through loadIAInfo, and sorts the
 * health thresholds. After StartIALoop, IALoop hands this enemy to the root node at each interval.
 * Damage goes through ApplyDamage2, which either drains the shield or forwards the hit and then
 * checks the talk and action thresholds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;


/// <summary>
/// Subclasses supply DoAction, CheckCondition, StopMovement and OnDeath; the rest of the enemy
/// lifecycle is shared here.
/// </summary>
public abstract class IA : CommandController
{
    [HideInInspector]
    public int LinkRandomNumber;
    [HideInInspector]
    public int LinkRandomExplored;
    /// <summary>
    /// Seconds RestoreMagicShield waits before refilling currentMShield from magicShield.
    /// </summary>
    public float magicShieldRestoreIn = 6.0f;
    public float counterChance;
    /// <summary>
    /// Shield capacity copied into currentMShield in Start; at zero, magical hits always take the
    /// normal damage path.
    /// </summary>
    public float magicShield;
    public bool showMShieldDmg;
    public float deathPartWait = 0.1f;
    /// <summary>
    /// Seconds between tree evaluations; IALoop waits the larger of this and fSleepTime.
    /// </summary>
    public float fEvaluatePeriod = 1.0f;
	/// <summary>
	/// Indexed by difficulty level minus one, so only levels 1 to 4 are valid; an entry of zero or
	/// less keeps fEvaluatePeriod.
	/// </summary>
	public float[] EvaluateByDifficulty = new float[4];
	public float farFromStartDistance = 20f;
	[HideInInspector]
	public float fSleepTime;
	[HideInInspector]
	public float fDirection;
	[HideInInspector]
	public float fZDirection;
	public bool untargetOnTp = true;
	/// <summary>
	/// Used here only as radii of the editor gizmo rings.
	/// </summary>
	public float[] distances = new float[]{2.50f, 5.0f, 8.0f, 10.0f};
    public float deathEffectWait = 0.2f;
    public float deathEffectSpeed = -2.5f;
    public float afterEffectDeathIn = 0.2f;
    public float spawnEffectSpeed = 1.0f;
    public float despawnEffectSpeed = 1.0f;
	public bool softShakeOnHit;
    protected float currentMShield;
    public GameObject deathParticle;
    public CollisionLayers tangibleLayer = CollisionLayers.Tangible;
    public CollisionLayers intangibleLayer = CollisionLayers.Intangible;

    /// <summary>
    /// Tree evaluated on each tick; replaced by RestoreMainIA, LoadFromStream or SetSecondaryIA.
    /// </summary>
    private IANode rootNode;
	public TextAsset treeAsset;
	public TextAsset[] secondaryTrees;
	public TextAsset newGamePlusTree;
    public InteractArea[] combatTalk = new InteractArea[1];
	/// <summary>
	/// Parallel to combatTalk; Start sorts both ascending together and Talk trims this array as
	/// thresholds are used.
	/// </summary>
	public float[] hpPercentToTalk = new float[0];
	public float talkChance = 0.05f;
	public bool canBeLockedOnFade = false;
    /// <summary>
    /// Starts at negative infinity so the 4-second gap in Talk never blocks the first talk.
    /// </summary>
    protected float lastTalkAt = Mathf.NegativeInfinity;
	public float ignoredNearTpDist = 0.0f;

	[HideInInspector]
	public EnemyAttributes enemyAttributes;
	protected EnemyAnimationController animController;
	[HideInInspector]
	public CharacterController charCtrl;
	protected bool bInAction;
    public GameObject[] trailGob;
	public DeathEffect deathEffect;
	public DeathEffect spawnEffect;
	public DeathEffect despawnEffect;

	public Collider[] collActivators;
	
	/// <summary>
	/// Message names sent through SendMessage, parallel to hpPercentToAction.
	/// </summary>
	public string[] hpPercentAction;
	public float[] hpPercentToAction;
	
	protected TeleportPlace tpPlace;
	protected int lastTpPoint;
	protected int tpValue = -1;
	protected bool shouldRespawn;
	protected bool droppingSouls;
	/// <summary>
	/// Set once a tree is loaded so loadIAInfo does not reparse treeAsset over a tree already in
	/// place.
	/// </summary>
	protected bool loadedIA;
    private SkinnedMeshRenderer[] hiddenMeshes = new SkinnedMeshRenderer[0];

	/// <summary>
	/// Resolves lvlEnemies lazily, so it also works before anything else has set it.
	/// </summary>
	public GameObject target{
		get{
			if (lvlEnemies == null)
				lvlEnemies = LevelEnemies.GetLevelEnemies();
			return lvlEnemies.PlayerGObj;
		}
	}

	/// <summary>
	/// An empty root so EvaluateTree has a node to call before any asset is parsed.
	/// </summary>
	public IA ()
	{
		rootNode = new IANode(string.Empty, string.Empty);
	}

	#region IA tree
	public IANode RootNode{
		get{
			return rootNode;
		}
	}

	public void EvaluateTree(){
		if (rootNode != null){
			rootNode.EvaluateNode(this);
		}
	}

	/// <summary>
	/// A negative index reloads the main tree; a null result keeps the current tree.
	/// </summary>
	public void SetSecondaryIA(int treeIndex){
		if (treeIndex < 0){
			RestoreMainIA();
			return;
		}
		IANode tree = GetSecondaryIA(treeIndex);
		if (tree != null){
			rootNode = tree;
			loadedIA = true;
		}
	}
    /// <summary>
    /// Parameterless wrappers that fit a by-name call such as the SendMessage in CheckAction.
    /// </summary>
    private void SetSecondaryIA0()
    {
        SetSecondaryIA(0);
        
    }

    private void SetSecondaryIA1()
    {
        SetSecondaryIA(1);
    }
    private void SetSecondaryIA2()
    {
        SetSecondaryIA(2);
    }
    private void SetSecondaryIA3()
    {
        SetSecondaryIA(3);
    }
    private void SetSecondaryIA4()
    {
        SetSecondaryIA(4);
    }
    private void SetSecondaryIA5()
    {
        SetSecondaryIA(5);
    }

	/// <summary>
	/// A null treeAsset leaves rootNode and loadedIA unchanged.
	/// </summary>
	public void RestoreMainIA(){

		if (treeAsset != null){
			MemoryStream mem = new MemoryStream(treeAsset.bytes);
			StreamReader sr = new StreamReader(mem);
			LoadFromStream(sr);
			sr.Close();
			mem.Close();
			loadedIA = true;
		}
	}
	
	/// <summary>
	/// A filled asset slot is parsed fresh; an empty one falls through to the persistent-data
	/// lookup.
	/// </summary>
	private IANode GetSecondaryIA(int treeIndex){
		
		if (secondaryTrees != null){
			IANode root = null;
			// root is always null here, so any non-null asset at treeIndex is parsed fresh each call;
			// otherwise the tree comes from persistent data by stored index.
			if (root == null && secondaryTrees[treeIndex] != null){
				MemoryStream mem = new MemoryStream(secondaryTrees[treeIndex].bytes);
				StreamReader sr = new StreamReader(mem);
				IANode node = LoadSecondaryFromStream(sr);
				sr.Close();
				mem.Close();
				return node;
			}
		}
		
		// secondaryIaNums must hold an entry for treeIndex here or this throws.
		return pData.GetIA(secondaryIaNums[treeIndex]);
	}
	
	/// <summary>
	/// Registers a tree with persistent data; the returned number is not kept by loadIAInfo.
	/// </summary>
	private int SetIA(IANode bTree){
		return pData.SetIA(bTree);
	}
	
    /// <summary>
    /// Grown one slot per secondary tree in loadIAInfo, each new slot set to -1, and read as the
    /// key for pData.GetIA.
    /// </summary>
    private int[] secondaryIaNums = null;
    /// <summary>
    /// Parses the main tree unless already loaded, registers it, then goes through every secondary
    /// slot and registers any tree parsed there.
    /// </summary>
    public void loadIAInfo()
    {
        if (pData == null)
            pData = PersistentData.FindPersistenData();

		IANode root = null;
		if (root != null){
			this.rootNode = root;
		}else if (treeAsset != null){
			if (!loadedIA)
				RestoreMainIA();
			SetIA(rootNode);
		}

		if (secondaryTrees != null){
			for(int i = 0; i < secondaryTrees.Length; i++){
				if (secondaryIaNums == null)
					secondaryIaNums = new int[0];
                // Grows the array by one so GetSecondaryIA can index slot i without going out of
                // range.
                if (secondaryIaNums.Length < (i + 1))
                {
                    Array.Resize(ref secondaryIaNums, (i + 1));
                    secondaryIaNums[i] = -1;
                }
				// For an empty asset slot this queries persistent data with the -1 just stored.
				root = GetSecondaryIA(i);
				if (root == null && secondaryTrees[i] != null){
					MemoryStream mem = new MemoryStream(secondaryTrees[i].bytes);
					StreamReader sr = new StreamReader(mem);
					IANode node = LoadSecondaryFromStream(sr);
					sr.Close();
					mem.Close();
					SetIA(node);
				}
			}
		}
	}

	/// <summary>
	/// Guard flag set by DropSoulsNDie so the death sequence runs once.
	/// </summary>
	public bool isDroppingSouls{
		get{
			return droppingSouls;
		}
		set{
			droppingSouls = value;
		}
	}

	#endregion
	
	#region animation functions
	
	/// <summary>
	/// Any effect other than the three handled cases does nothing.
	/// </summary>
	protected void UseDeathEffect(){
		switch(deathEffect){
		case DeathEffect.Fade:
			Fade(deathEffectSpeed);
			break;
		case DeathEffect.Dissolve:
			Dissolve(deathEffectSpeed, false);
			break;
		case DeathEffect.Rim:
			Rim (deathEffectSpeed);
			break;
		}
	}
	
	protected void UseDespawnEffect(){
		switch(despawnEffect){
		case DeathEffect.Fade:
			Fade(despawnEffectSpeed);
			break;
		case DeathEffect.Dissolve:
			Dissolve(despawnEffectSpeed, false);
			break;
		case DeathEffect.Rim:
			Rim (despawnEffectSpeed);
			break;
		}
	}

    protected override void ActivateAnimCondition(string condition)
    {
        animController.ActivateAnimCondition(condition);
    }

    protected override AnimationController GetAnimController()
    {
        return animController;
    }
	
	#endregion

    /// <summary>
    /// The new-game-plus swap must happen before Start calls loadIAInfo so the alternate tree
    /// becomes the main one.
    /// </summary>
    void Awake()
    {
        animController = GetComponent<EnemyAnimationController>();
        charCtrl = GetComponent<CharacterController>();
        enemyAttributes = GetComponent<EnemyAttributes>();

        if (pData == null)
            pData = PersistentData.FindPersistenData();

        if (pData.IsNewGamePlus && newGamePlusTree != null)
            treeAsset = newGamePlusTree;

        AwakeSon();
    }

	protected virtual void AwakeSon(){}

    public override void Start()
    {
        base.Start();
		// The level is 1-based, so level 2 selects index 1.
		int currentDifficulty = (int)(pData.getDificultyLevel()-1);
		if (EvaluateByDifficulty[currentDifficulty] > 0f)
			fEvaluatePeriod = EvaluateByDifficulty[currentDifficulty];
		loadIAInfo();
		// Insertion sort into ascending order, moving combatTalk entries with their thresholds;
		// CheckTalk relies on this order, and combatTalk must be at least as long.
		if (hpPercentToTalk.Length > 0)
		{
			for (int i = 0; i < hpPercentToTalk.Length; i++)
			{
				// Moves element i down through the earlier slots, swapping neighbours while the
				// later one is smaller, e.g. {0.5, 0.2} becomes {0.2, 0.5}.
				for (int j = (i-1); j >= 0; j--)
				{
					if (hpPercentToTalk[j+1] < hpPercentToTalk[j])
					{
						float f = hpPercentToTalk[j+1];
						InteractArea ia = combatTalk[j+1];
						hpPercentToTalk[j+1] = hpPercentToTalk[j];
						combatTalk[j+1] = combatTalk[j];
						hpPercentToTalk[j] = f;
						combatTalk[j] = ia;
					}
				}
			}
		}
		
		
		// Same sort for action thresholds; hpPercentAction must be at least as long as
		// hpPercentToAction.
		if (hpPercentToAction.Length > 0)
		{
			for (int i = 0; i < hpPercentToAction.Length; i++)
			{
				for (int j = (i-1); j >= 0; j--)
				{
					if (hpPercentToAction[j+1] < hpPercentToAction[j])
					{
						float f = hpPercentToAction[j+1];
						string s = hpPercentAction[j+1];
						hpPercentToAction[j+1] = hpPercentToAction[j];
						hpPercentAction[j+1] = hpPercentAction[j];
						hpPercentToAction[j] = f;
						hpPercentAction[j] = s;
					}
				}
			}
		}

		// Trails start without emitting until trailon is called.
		trailoff();
		currentMShield = magicShield;
    }	
	
	/// <summary>
	/// Stops the loop before starting it, so calling twice leaves one loop; the string form is
	/// needed so StopCoroutine can find it.
	/// </summary>
	public void StartIALoop(){
		StopCoroutine("IALoop");
		StartCoroutine("IALoop");
	}

    public IEnumerator IALoop()
    {
        // Waits one frame before the first evaluation.
        yield return 0;
        while (true)
        {
			// While control is off the tree is skipped but the loop keeps waiting.
			if (CanControl)
            	EvaluateTree();
			float fWait = (fEvaluatePeriod > fSleepTime)?fEvaluatePeriod:fSleepTime;
            yield return new WaitForSeconds(fWait);
        }
    }

	#region file functions
	
	public void SaveToFile(string fileName){
		StreamWriter sr = new StreamWriter(fileName);
		rootNode.ParseNode(sr);
		
		sr.Close();
	}
	
	public void LoadFromFile(string fileName){
		StreamReader sr = new StreamReader(fileName);
		LoadFromStream(sr);
		sr.Close();
	}
	
	/// <summary>
	/// The first character must be '#' and is consumed; otherwise NotSupportedException is thrown
	/// and rootNode keeps its old tree.
	/// </summary>
	public void LoadFromStream(StreamReader sr){
		if (sr.Read() != ((int)'#'))
			throw new NotSupportedException();
		rootNode = new IANode(String.Empty, String.Empty);
		rootNode.ParseNode(sr);
	}
	
	/// <summary>
	/// Same format check as LoadFromStream, but the parsed tree is returned and rootNode is left
	/// alone.
	/// </summary>
	public IANode LoadSecondaryFromStream(StreamReader sr){

		if (sr.Read() != ((int)'#'))
			throw new NotSupportedException();
		IANode newNode = new IANode(String.Empty, String.Empty);
		newNode.ParseNode(sr);
		return newNode;
	}
	
	#endregion
	
	protected void UpdateDirections()
	{
		UpdateDirections(Movement.Towards);
	}
	
	/// <summary>
	/// The integer value of the Movement scales both components, so a negative value reverses the
	/// direction.
	/// </summary>
	protected void UpdateDirections(Movement direction)
	{
		Vector2 vDirec = Direction2Player();
		fDirection = vDirec.x * ((int)direction);
		fZDirection = vDirec.y * ((int)direction);
	}
	
	protected void SetDirection()
	{
		SetDirection(Movement.Towards);
	}
	
	protected void SetDirection(Movement movDir)
	{
		animController.SetDirection(new Vector3(fDirection, 0.0f, fZDirection), movDir);
	}

    /// <summary>
    /// Horizontal distance: the enemy's height is replaced by the player's, e.g. enemy (0,5,0) and
    /// player (3,0,4) give 5.
    /// </summary>
    public float Distance2Player()
    {
		Vector3 vec = new Vector3(transform.position.x, target.transform.position.y, transform.position.z);
        float dist = (vec - target.transform.position).magnitude;
        return Mathf.Abs(dist);
    }
	
	/// <summary>
	/// Uses lvlEnemies directly, so it must already be set.
	/// </summary>
	public bool EnemyInDistance(float distance){

		return lvlEnemies.EnemyInDistance(gameObject, distance);
	}

	public abstract bool DoAction(int iAction);
	
	public abstract bool CheckCondition(int iCondition);
	
	/// <summary>
	/// Scales so the larger axis is exactly ±1, e.g. xDif 4 and zDif -2 give (1, -0.5); if either
	/// difference is exactly zero the result is (0,0).
	/// </summary>
	public virtual Vector2 Direction2Player(){
		Vector2 vec = new Vector2();
		float xDif = target.transform.position.x - gameObject.transform.position.x;
		float zDif = target.transform.position.z - gameObject.transform.position.z;
		
		if (xDif != 0f && zDif != 0f){
			if (Mathf.Abs(xDif) > Mathf.Abs(zDif)){
				vec.x = 1.0f * ((xDif<0f)?-1:1);
				vec.y = Mathf.Abs(zDif)/Mathf.Abs(xDif) * ((zDif<0f)?-1:1);
			}else{
				vec.y = 1.0f * ((zDif<0f)?-1:1);
				vec.x = Mathf.Abs(xDif)/Mathf.Abs(zDif) * ((xDif<0f)?-1:1);
			}
		}
		
		return vec;
	}

    public Vector3 Direction3Player()
    {
        Vector2 vDirec = Direction2Player();
        return new Vector3(vDirec.x, 0.0f, vDirec.y);
    }
	
	/// <summary>
	/// Point 1.75 up and toward the player, at the longer horizontal bound plus 0.5; bounds 2 by 1
	/// give 2.5 times a direction whose larger axis is 1.
	/// </summary>
	public Vector3 GetPlayerMovePosition()
	{
		Vector3 dir = Direction3Player();
		Vector3 enemySize = charCtrl.bounds.size;
		float longest = (enemySize.x>enemySize.z) ? enemySize.x : enemySize.z;
		longest += 0.5f;
		return transform.position + new Vector3(0.0f, 1.75f, 0.0f) + dir * longest;
	}

    public abstract void StopMovement();

    public override void SetInvulnerable(bool b)
    {
        enemyAttributes.bIsInvulnerable = b;
    }

    public override bool IsInvulnerable()
    {
        return enemyAttributes.bIsInvulnerable;
    }

	/// <summary>
	/// Turning collision on is ignored while dead; turning it off always applies to the flag, layer
	/// and activator colliders.
	/// </summary>
	public bool CollideWithEnemies{
		set{
			if ((value && !enemyAttributes.IsDead) || !value){
				enemyAttributes.HasCollision = value;
				gameObject.layer = (int)(value?tangibleLayer : intangibleLayer);
				foreach(Collider coll in collActivators){
					coll.enabled = value;
				}
			}
		}
	}
	
	public virtual void Tangible()
	{
		CollideWithEnemies = true;
	}
	
	public virtual void Intangible()
	{
		CollideWithEnemies = false;
	}

    /// <summary>
    /// Magical damage with shield left is computed with crits and taken off the shield only; damage
    /// beyond the shield is not carried to health, and no talk or action check runs.
    /// </summary>
    protected override void ApplyDamage2(DamageInfo dmInfo)
    {
        if (dmInfo.damageType == DamageType.MAGICAL && currentMShield > 0.0f){
			float critMult = enemyAttributes.GetCritMult(true);
			int totalDamage = enemyAttributes.CalculateTotalDamage(dmInfo, critMult);
			if (critMult > 0)
				enemyAttributes.CritAction(dmInfo, totalDamage, true);
            currentMShield -= totalDamage;
			if (showMShieldDmg)
				enemyAttributes.ShowDamage(true, dmInfo, totalDamage, critMult);
            // Starts one restore per depletion, since further magical hits take the normal path
            // until the refill.
            if (currentMShield <= 0.0f)
                StartCoroutine(RestoreMagicShield());
        }
        else 
        {
            enemyAttributes.ApplyDamage2(dmInfo);
            if (!this.IsDead())
            {
                CheckTalk();
                CheckAction();
            }
        }
    }

    /// <summary>
    /// With ascending thresholds, the first one above current health triggers, e.g. {0.25, 0.5} at
    /// health 0.4 picks index 1.
    /// </summary>
    protected void CheckTalk()
    {
        if (hpPercentToTalk.Length > 0){
			for (int i = 0; i < hpPercentToTalk.Length; i++){
				if ((hpPercentToTalk[i]) > enemyAttributes.Clamped01Health){
					Talk(i);
                    break;
				}
			}
		}
    }

    /// <summary>
    /// Walks from the highest threshold down, firing each one above health and trimming the array
    /// to that index; {0.3, 0.6} at health 0.25 sends both messages, high first, and leaves it
    /// empty.
    /// </summary>
    protected void CheckAction()
    {
        if (hpPercentAction.Length > 0)
        {
			for (int i = (hpPercentToAction.Length - 1); i >= 0; i--){
				if ((hpPercentToAction[i]) > enemyAttributes.Clamped01Health){
					SendMessage(hpPercentAction[i]);
					Array.Resize(ref hpPercentToAction, i);
				}
			}
		}
    }

	protected virtual void MagicShieldEffects(bool b){
		
	}

    /// <summary>
    /// Effects go off at once; the shield refills even if dead, but its effects return only if
    /// alive.
    /// </summary>
    IEnumerator RestoreMagicShield()
    {
		MagicShieldEffects(false);
        yield return new WaitForSeconds(magicShieldRestoreIn);
        currentMShield = magicShield;
        if (!enemyAttributes.IsDead)
        {
			MagicShieldEffects(true);
        }
    }


    public void selfdestroy()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Particles and soul drop are awaited in order, with the soul drop skipped after a suicide;
    /// OnDeath is started without waiting.
    /// </summary>
    protected IEnumerator DropSoulsNDie()
    {
		if (!droppingSouls){
			droppingSouls = true;
			if (deathParticle != null){
				yield return StartCoroutine(InstantiateDeathParticles());
			}
			
			if (!enemyAttributes.suicided){
				yield return StartCoroutine(enemyAttributes.DroppingSouls());
			}
	        StartCoroutine(OnDeath());
		}
    }

    public abstract IEnumerator OnDeath();

    /// <summary>
    /// The controller centre is scaled per axis by local scale and added in world axes, without the
    /// object's rotation.
    /// </summary>
    public virtual IEnumerator InstantiateDeathParticles()
    {
        yield return new WaitForSeconds(deathPartWait);
		Vector3 center = charCtrl.center;
		if (transform.localScale != Vector3.one){
			center.x *= transform.localScale.x;
			center.y *= transform.localScale.y;
			center.z *= transform.localScale.z;
		}
        GameObject.Instantiate(deathParticle, transform.position + center, transform.rotation * deathParticle.transform.rotation);
    }
	
	/// <summary>
	/// Turns to face the player when hit.
	/// </summary>
	protected override void Reencararse(DamageInfo dmgInfo){
		UpdateDirections();
		SetDirection();
	}

    public override bool IsDead()
    {
        return enemyAttributes.IsDead;
    }

    protected override void StartAcumSlow()
    {
        if (animController)
        {
            animController.StartAcumSlow();
        }
    }

    protected override void StopAcumSlow()
    {
        if (animController)
        {
            animController.StopAcumSlow();
        }
    }
	
	/// <summary>
	/// Inactive or null trail objects are skipped.
	/// </summary>
	public void trailon(){
		foreach(GameObject trail in trailGob){
			if (trail != null && trail.activeSelf){
				trail.SendMessage("SetEmit", true);
			}
		}
	}
	
	public void trailoff(){
		foreach(GameObject trail in trailGob){
			if (trail != null && trail.activeSelf){
				trail.SendMessage("SetEmit", false);
			}
		}
	}
	
	/// <summary>
	/// tpPlace is reset on every call; a zero destination is treated as none and leaves the
	/// position unchanged.
	/// </summary>
	protected void TeleportTo(Vector3 destination){
		tpPlace = DefaultTpPlace(); //reset

		if (destination != Vector3.zero){
			if (untargetOnTp && IsTargeted())
				lvlEnemies.Untarget(transform);
			transform.position = destination;
		}
	}

    protected virtual TeleportPlace DefaultTpPlace()
    {
        return TeleportPlace.None;
    }

    /// <summary>
    /// The initial height is reset after any case, including when no teleport happens.
    /// </summary>
    protected virtual void TeleportToPlace()
    {
        switch (tpPlace)
        {
            case TeleportPlace.RandomPoint:
                TeleportRandom();
                break;
            case TeleportPlace.NearestPoint:
                TeleportNearest();
                break;
            case TeleportPlace.FarestPoint:
                TeleportFarest();
                break;
			case TeleportPlace.Closest2Player:
				TeleportNearest2Player();
			break;
			case TeleportPlace.Farest2Player:
				TeleportFarest2Player();
			break;
            case TeleportPlace.Special:
                TeleportSpecial();
                break;
			case TeleportPlace.Another:
				TeleportAnother();
			break;
        }
        animController.SetInitialY();
    }
	
	/// <summary>
	/// Keeps the chosen point index in lastTpPoint for the next lookup.
	/// </summary>
	protected virtual void TeleportAnother(){
		lastTpPoint = lvlEnemies.AnotherTpPoint(lastTpPoint, GetWave(), tpValue);
		TeleportTo(lvlEnemies.GetAnotherPointPos(lastTpPoint, GetWave()));
	}
	
	protected virtual void TeleportRandom()
	{
		TeleportTo(lvlEnemies.RandomTpPoint(GetWave(), tpValue));
	}
	
	protected void TeleportNearest()
	{
		TeleportTo(lvlEnemies.NearestTpPoint(transform, GetWave(), tpValue, ignoredNearTpDist));
	}
	
	protected void TeleportFarest()
	{
		TeleportTo(lvlEnemies.FarestTpPoint(transform, GetWave(), tpValue));
	}
	
	protected void TeleportNearest2Player()
	{
		TeleportTo(lvlEnemies.NearestTpPoint(target.transform, GetWave(), tpValue, ignoredNearTpDist));
	}
	
	protected void TeleportFarest2Player()
	{
		TeleportTo(lvlEnemies.FarestTpPoint(target.transform, GetWave(), tpValue));
	}
	
    protected virtual void TeleportSpecial()
    {
        TeleportRandom();
    }

    /// <summary>
    /// Returns null when the enemy has no sub-wave.
    /// </summary>
    protected virtual EnemiesWave GetWave()
    {
		if (enemyAttributes.SubWave != null)
	        return enemyAttributes.SubWave.GetWave;
		return null;
    }
	
	/// <summary>
	/// Red drops by 0.2 per ring, so rings after the fifth have no red.
	/// </summary>
	public void OnDrawGizmos(){
		Vector3 pos = transform.position;
		Color c = Color.red;
		for(int i = 0; i < distances.Length; i++){
			Gizmos.color = c;
			Gizmos.DrawWireSphere(pos, distances[i]);
			c.r -= 0.2f;
		}		
	}

    protected override void OnHit()
    {
        base.OnHit();
    }

    protected override void OnHitEffects(DamageInfo dmInfo)
    {
		Rim(10.0f);
		if (softShakeOnHit)
			SoftShakeCamera();
    }

    /// <summary>
    /// The wave-end sound and pause run only when this death finishes the waves.
    /// </summary>
    protected override void StartDead()
    {
        lvlEnemies.Untarget(transform);

        if (enemyAttributes.minibarRef != null)
            enemyAttributes.minibarRef.gameObject.SetActive(false);
		bool checkFinishedWave = (enemyAttributes.SubWave != null)?lvlEnemies.CheckFinishedWaves(this.GetWave()):false;
		if (checkFinishedWave)
        {
            if (lvlEnemies.PlayWaveSound(this.GetWave()))
                target.SendMessage("PlayEndWaveSound", lvlEnemies.GetEndWaveSound());
            if (lvlEnemies.SlowAtWaveEnd(GetWave()))
            {
                lvlEnemies.PauseAndRestore();
            }
        }
    }

	public virtual void EnvironmentDeath(){
		enemyAttributes.OnDeath();
		StartDead();
	}
	
	protected override bool InvulnerableToProjectiles(){
		return enemyAttributes.invulnerableToProjectiles;
	}
	
	protected void RespawnMe(){
		StartCoroutine(RespawnCoro());
	}
	
	/// <summary>
	/// Clearing shouldRespawn also stops a running RespawnCoro from respawning.
	/// </summary>
	protected virtual void InstantDespawn(){
		bInAction = true;
		shouldRespawn = false;
		animController.TransformationForceState("despawn");
	}
	
	/// <summary>
	/// Respawns only if shouldRespawn is set after the despawn; the enemy is removed from the level
	/// either way.
	/// </summary>
	IEnumerator RespawnCoro(){
		yield return StartCoroutine(DespawnCoro());

        if (enemyAttributes != null && enemyAttributes.SubWave != null && shouldRespawn)
        {
            enemyAttributes.SubWave.Respawn(enemyAttributes);
        }
        lvlEnemies.RemoveEnemy(gameObject);
	}
	
	/// <summary>
	/// Waits for any fade or dissolve in progress before starting the despawn effect, then waits
	/// afterEffectDeathIn and for that effect to end.
	/// </summary>
	protected virtual IEnumerator DespawnCoro(){
		SetInvulnerable(true);
		bInAction = true;
		CanControl = false;
		CollideWithEnemies = false;
		tag = "Untagged";
		enemyAttributes.RemoveBoss();
		
		foreach(GameObject trail in trailGob){
			trail.SendMessage("DestroyThis", SendMessageOptions.DontRequireReceiver);
		}
		
			
		while(IsFading() || IsDissolving()){
			yield return 0;
		}
		
		UseDespawnEffect();
		
		yield return new WaitForSeconds(afterEffectDeathIn);
	
		while(IsFading() || IsDissolving()){
			yield return 0;
		}
		
	}
	
	/// <summary>
	/// Walks up recursively and returns the topmost transform.
	/// </summary>
	protected Transform GetParent(Transform son){
		if (son.parent != null){
			return GetParent(son.parent);
		}
		return son;
	}
	
	/// <summary>
	/// True when the lock-on target is this transform or one of its weak spots.
	/// </summary>
	protected bool IsTargeted(){
		if (lvlEnemies == null)
			lvlEnemies = LevelEnemies.GetLevelEnemies();
		
		Transform target = lvlEnemies.GetTarget();
		if (target == transform)
			return true;
		
		foreach(WeakSpot ws in weakSpots){
			if (target == ws.transform)
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// A negative speed blocks locking or hides an active lock-on, and may untarget; other speeds
	/// restore either one.
	/// </summary>
	protected override void Fade (float speed, bool onlyIfSameStart)
	{
		base.Fade(speed, onlyIfSameStart);
		if (speed < 0f){
			if(!canBeLockedOnFade)
				enemyAttributes.canBeLocked = false;
			else if (IsTargeted())
				lvlEnemies.HideLockOn();
				
			if(untargetOnTp && IsTargeted())
				lvlEnemies.Untarget(transform);
		}else{
			if(!canBeLockedOnFade)
				enemyAttributes.canBeLocked = true;
			else if (IsTargeted())
				lvlEnemies.RestoreLockOn();
		}
	}
	
	/// <summary>
	/// suicided is set before KillMe so DropSoulsNDie skips the soul drop.
	/// </summary>
	protected void Kamikaze(){
		if (!enemyAttributes.IsDead){
			enemyAttributes.suicided = true;
			KillMe();
			enemyAttributes.RemoveBossNow();
		}
	}
	
	protected void SetUntargetable(){
		enemyAttributes.canBeLocked = false;
		lvlEnemies.Untarget(transform);
	}
	
	protected void SetTargetable(){
		enemyAttributes.canBeLocked = true;
	}
	

    protected void SpawnEffect()
    {
		switch (spawnEffect){
		case DeathEffect.Fade:
			Fade(spawnEffectSpeed, false);
			break;
		case DeathEffect.Dissolve:
			Dissolve(spawnEffectSpeed, true);
			break;
		case DeathEffect.Rim:
			Rim (spawnEffectSpeed);
			break;
		}
    }
	
	private void Talk(){
		this.Talk(-1);
	}
	
	/// <summary>
	/// Damage calls use slot fromDamage once, then drop that threshold and all higher ones and
	/// clear the slot; -1 calls use slot 0 at random and keep it. Both wait 4 seconds since
	/// lastTalkAt.
	/// </summary>
	private void Talk(int fromDamage){
		if (!IsDead()){
            float minTimeBetweenTalks = 4.0f;
			if (fromDamage >= 0 && combatTalk[fromDamage] != null && (lastTalkAt+minTimeBetweenTalks) < Time.time){
                lastTalkAt = Time.time;
				combatTalk[fromDamage].ActivateCutscene();
				Array.Resize(ref hpPercentToTalk, fromDamage);
				combatTalk[fromDamage] = null;
			}else if (fromDamage == -1 && combatTalk.Length > 0 && combatTalk[0] != null && (lastTalkAt+minTimeBetweenTalks) < Time.time && talkChance > UnityEngine.Random.Range(0f, 1f)){
                lastTalkAt = Time.time;
				combatTalk[0].ActivateCutscene();
			}
		}
	}
	
	/// <summary>
	/// Restarts the effect coroutine on the level object so a repeat call starts it over.
	/// </summary>
	private void ConfusePlayer(){
		this.lvlEnemies.StopCoroutine("ConfusionCoroutine");
		this.lvlEnemies.StartCoroutine("ConfusionCoroutine");
	}
	
	private void PoisonPlayer(){
		this.lvlEnemies.StopCoroutine("HPPoisonCoro");
		this.lvlEnemies.StartCoroutine("HPPoisonCoro");
	}
	
	private void KiPoisonPlayer(){
		this.lvlEnemies.StopCoroutine("KiPoisonCoro");
		this.lvlEnemies.StartCoroutine("KiPoisonCoro");
	}
	
	private void ZeonPoisonPlayer(){
		this.lvlEnemies.StopCoroutine("ZeonPoisonCoro");
		this.lvlEnemies.StartCoroutine("ZeonPoisonCoro");
	}
	
	private void SealPlayer(){
		this.lvlEnemies.StopCoroutine("SealedCoroutine");
		this.lvlEnemies.StartCoroutine("SealedCoroutine");
	}
	
	/// <summary>
	/// Stops any running inversion first so it restarts with the new time.
	/// </summary>
	private void InvertCamera10(){
		this.mouseCam.StopCoroutine("InvertCoro");
		this.mouseCam.invertTime = 5.0f;
		this.mouseCam.StartCoroutine("InvertCoro");
	}
	
	private void InvertCamera20(){
		this.mouseCam.StopCoroutine("InvertCoro");
		this.mouseCam.invertTime = 10.0f;
		this.mouseCam.StartCoroutine("InvertCoro");
	}
	
	private void InvertCamera(){
		this.mouseCam.StopCoroutine("InvertCoro");
		this.mouseCam.InverseCamera(true);
	}
	
	private void RestoreInvertCamera(){
		this.mouseCam.StopCoroutine("InvertCoro");
		this.mouseCam.InverseCamera(false);
	}

    /// <summary>
    /// Renderers are appended on each call, so hiding twice records them twice.
    /// </summary>
    public virtual void HideMesh()
    {
        foreach (SkinnedMeshRenderer renderer in this.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            renderer.enabled = false;
            Array.Resize(ref hiddenMeshes, hiddenMeshes.Length + 1);
            hiddenMeshes[hiddenMeshes.Length - 1] = renderer;
        }
    }

    /// <summary>
    /// Re-enables each recorded renderer and forgets the list.
    /// </summary>
    public virtual void RestoreMesh()
    {
        foreach (SkinnedMeshRenderer renderer in hiddenMeshes)
        {
            renderer.enabled = true;
        }
        hiddenMeshes = new SkinnedMeshRenderer[0];
    }


}
