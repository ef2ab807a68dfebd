/*
 * A breakable object whose fragments (trozos) come loose one at a time as damage arrives.
 * ApplyDamage takes damage from a per-fragment pool (currLife) and an overall pool (fullLife). For
 * each fragment released it adds a rigidbody, a collider, an optional fading material and an
 * explosion push. When the last fragment goes, DropSouls grants experience, spawns soul pickups,
 * sends the optional messages, waits for the fragments to vanish and destroys this object. A
 * persistent switch records the break, so Start hides every fragment when the level is loaded
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FractureTrigger : MonoBehaviour {
	protected float currLife;
	
	public 	Vector3		vParticleOffset		= Vector3.zero;
	public GameObject	impactParticleObj;
	public GameObject	destroyedParticle;
	public bool		particleAtHitpoint;
	public float	massTrozo	= 0.4f;
	public int		nParticles	= 3;
	public GameObject	blockCollider;
	public GameObject[]	trozos;
	public bool		trozosUsanBoxCollider;
	
	public float	particleRandom;
	
	public bool	breaksOnJump;
	
	/// <summary>
	/// Index of the next fragment to release; once it reaches trozos.Length the object counts as
	/// broken and ApplyDamage returns early.
	/// </summary>
	protected int	fractureIndx;
	
	public	GameObject defaultAnimObj;
	
	// Experience Particle
	public	SoulScript healthPrefab;
	public	SoulScript kiPrefab;
	public	SoulScript zeonPrefab;
	public	SoulScript expPrefab;
	
	public	int experiencia;
	/// <summary>
	/// x and y are the inclusive minimum and maximum number of health souls, truncated to int; for
	/// example (1,3) drops 1 to 3.
	/// </summary>
	public	Vector2 fHealthFactor;
	public	Vector2 fKiFactor;
	public	Vector2 fZeonFactor;
	public	Vector2 fExpFactor;
	public	DropInfo[] allDrops;
	/// <summary>
	/// Name prefixes of the hit cube or its parent that can damage this object; an empty array
	/// accepts every hit.
	/// </summary>
	public	string[] affectedBy;
	public	float trozoLife = 100f;
	public	float fullLife = 120f;
	public float fForce = 150f;
	public float fRadius = 100f;
	public	float fRandom;
	public Vector3	vOffsetExplosion	= Vector3.zero;
	public Material matBlend;
	public Material[] matsBlend;
	
	public float blendSpeed = 0.6f;
	
	/// <summary>
	/// Layer given to each released fragment's collider object.
	/// </summary>
	public CollisionLayers trozosLayer	=	CollisionLayers.TangibleEnemiesWall;
	
	// Sound
	public AudioClip soundHit;
	
	public	AudioClip	soundDestroy;
	public	AudioClip[]	randomDestroySounds;
	public  float		randomPitch;
	
	public E_PSwitchs			persistentSwitch = E_PSwitchs.PS_NULL;
	
	public PhysicMaterial		pMaterial;
	
	public GameObject	preTargetMsg;
	public string		msgPreDestroy = string.Empty;
	public GameObject	targetMsg;
	public	string		msgOnDestroy = string.Empty;
	
	
	PersistentSwitchs	pSwitchsInstance;
	
	PersistentData			pData;
	
	protected	LevelEnemies	lvlEnemies;
	// Use this for initialization
	void Start () {
		lvlEnemies		= LevelEnemies.GetLevelEnemies();
		
		currLife = trozoLife;
		fractureIndx = 0;
		
		// One destroy sound is picked at random, once per instance.
		if(randomDestroySounds.Length>0)
			soundDestroy	= randomDestroySounds[Random.Range(0,randomDestroySounds.Length)];
		
		pData	=	PersistentData.FindPersistenData();
		
		pSwitchsInstance	=	pData.Switchs;
		
		// Already broken in saved data: fractureIndx is set to the end so later damage is ignored,
		// and the fragments and blocker are hidden.
		if(pSwitchsInstance.IsActive(persistentSwitch))
		{
			this.fractureIndx = this.trozos.Length;
			for(int i=0, j=this.trozos.Length; i<j; i++) {
				this.trozos[i].SetActive(false);
			}
			blockCollider.SetActive(false);
		}
	}
	
	public void aplastamiento()
	{
		if(breaksOnJump)
		{
			BreakIt();
		}
	}
	
	public void BreakIt() {
		// Deals the whole remaining fullLife as damage, which drives fullLife to zero and so
		// releases every remaining fragment in one call.
		ApplyDamage( new DamageInfo( fullLife, AttackType.BREAKER) );
	}
	
	private	bool IsAffected( DamageInfo info )
	{
		// Hits with no cubeHit always count.
		if(affectedBy.Length == 0 || info.cubeHit == null)
			return true;
		
		foreach(string prefix in affectedBy)
		{
			if(info.cubeHit.transform.name.StartsWith(prefix) || (info.cubeHit.transform.parent != null && info.cubeHit.transform.parent.name.StartsWith(prefix)))
				return true;
		}
		return false;
	}
	
	public void ApplyDamage (DamageInfo info)
	{
		if(this.fractureIndx>=this.trozos.Length || !IsAffected(info))
			return;
		
		if(defaultAnimObj != null) defaultAnimObj.GetComponent<Animation>().Play();
		
		fullLife		-=	info.Damage;
		currLife -= info.Damage;
		// Leftover damage carries over to the next fragment. Example with trozoLife 100: currLife
		// at -20 becomes 80 after one fragment is released. Once fullLife is at or below zero the
		// loop keeps releasing fragments until none are left.
		while(currLife <= 0 || fullLife <= 0 ) {
			currLife = trozoLife + currLife;
			GameObject fractura = trozos[this.fractureIndx++];
			GameObject helpCollider = fractura;
			Rigidbody physicsObject 	= (Rigidbody)fractura.AddComponent(typeof(Rigidbody));
			if(fractura.GetComponent<MeshCollider>()) { 
				MeshCollider newCollider = fractura.GetComponent<MeshCollider>();
				if(newCollider == null) {
					Transform newColliderTransform = new GameObject("Fragment Collider").transform;
					newColliderTransform.parent = fractura.transform;
					newColliderTransform.localPosition = Vector3.zero;
					newColliderTransform.localRotation = Quaternion.identity;
					newColliderTransform.localScale = new Vector3(1,1,1);
					newCollider = (MeshCollider)newColliderTransform.gameObject.AddComponent(typeof(MeshCollider));
					newCollider.sharedMesh	= fractura.GetComponent<MeshFilter>().mesh;
					helpCollider				= newColliderTransform.gameObject;
				}
				newCollider.convex			= true;
				newCollider.material		= pMaterial;
				if(!newCollider.enabled)
					newCollider.enabled = true;
				// Released fragments pass through the blocking collider, which stays active until
				// the last fragment is released.
				Physics.IgnoreCollision(newCollider, blockCollider.GetComponent<Collider>(), true);
			} else {
				BoxCollider newCollider = fractura.GetComponent<BoxCollider>();
				if(newCollider == null) {
					Transform newColliderTransform = new GameObject("Fragment Collider").transform;
					newColliderTransform.parent = fractura.transform;
					newColliderTransform.localPosition = Vector3.zero;
					newColliderTransform.localRotation = Quaternion.identity;
					newColliderTransform.localScale = new Vector3(1,1,1);
					newCollider = (BoxCollider)newColliderTransform.gameObject.AddComponent(typeof(BoxCollider));
					// The box is the mesh bounds grown to include the local origin, since
					// encapsulation starts from a zero-size box at the origin.
					Bounds totalBounds = new Bounds( Vector3.zero, Vector3.zero );
					totalBounds.Encapsulate( fractura.GetComponent<MeshFilter>().sharedMesh.bounds );
					newCollider.center = totalBounds.center;
					newCollider.size = totalBounds.size;
					helpCollider				= newColliderTransform.gameObject;
				}
				newCollider.material		= pMaterial;
				if(!newCollider.enabled)
					newCollider.enabled = true;
				Physics.IgnoreCollision(newCollider, blockCollider.GetComponent<Collider>(), true);
			}
			MaterialFader mf = null;
			// A blendSpeed of 0 disables fading. Otherwise matsBlend is copied if it has entries,
			// else matBlend alone is used, and the fader removes the fragment when it finishes.
			if(blendSpeed != 0) {
				mf = (MaterialFader)fractura.AddComponent(typeof(MaterialFader));
				mf.SetRenderer(fractura.GetComponent<Renderer>());
				if(matsBlend.Length > 0)
				{
					mf.matBlend	= new Material[matsBlend.Length];
					for(int i=0;i<matsBlend.Length;i++)
						mf.matBlend[i] = matsBlend[i];
				}
				else
				{
					mf.matBlend	= new Material[1];
					mf.matBlend[0] = matBlend;
				}
				mf.bSelfDestruct = true;
			}
			physicsObject.isKinematic = false;
			physicsObject.mass = massTrozo;
			// The explosion centre is the fragment's own position plus vOffsetExplosion and a
			// random jitter of up to fRandom.
			physicsObject.AddExplosionForce(fForce, vOffsetExplosion + physicsObject.transform.position + Random.insideUnitSphere*fRandom, fRadius);
			if(blendSpeed != 0) {
				mf.Fade(-blendSpeed);
			}
			helpCollider.layer = (int)trozosLayer;
			// The last fragment is gone: the trigger and blocker are switched off, the drop
			// sequence starts and the switch is saved.
			if(this.fractureIndx>=this.trozos.Length) {
				if(this.GetComponent<Collider>())
				{
					this.GetComponent<Collider>().enabled = false;
				}
				if(blockCollider) blockCollider.SetActive(false);
				StartCoroutine(DropSouls());
				pSwitchsInstance.Active(persistentSwitch);
				break;
			}
		}
		// Pitch is random within 1 ± randomPitch; with randomPitch 0.1 it lies between 0.9 and
		// 1.1.
		GetComponent<AudioSource>().pitch	= 1 + Random.Range(-randomPitch,randomPitch);
		GetComponent<AudioSource>().PlayOneShot( (this.fractureIndx>=this.trozos.Length)?soundDestroy:soundHit, GameConfig.Instance.SfxVolume );
		if(impactParticleObj != null) {
			// destroyedParticle is spawned only when impactParticleObj is also set, because both
			// share this guard.
			for(int i=0;i<nParticles;i++) {
				Vector3 vRandomSphere = Random.insideUnitSphere * particleRandom;
				GameObject particleSystem = (this.fractureIndx>=this.trozos.Length)?destroyedParticle:impactParticleObj;
				if(particleSystem != null)
				{
					GameObject pd = GameObject.Instantiate(particleSystem) as GameObject;
					pd.transform.position = particleAtHitpoint?info.hitPoint:this.transform.position;
					pd.transform.localPosition += new Vector3(vRandomSphere.x,vRandomSphere.y,vRandomSphere.z) + vParticleOffset;
				}
			}
		}
	}
	
	protected IEnumerator DropSouls() {
		// Base experience is scaled by the gear multiplier for the form currently in use.
		float totalExp	= experiencia * pData.getGearsMult(MultType.Exp, pData.usingBearer);
		if(totalExp>0){
			lvlEnemies.ShowExp(totalExp);
		}
		if(pData.Exp( totalExp )) 
		{
			
		}
		
		
		
		// Random.Range with ints excludes its maximum, so the +1 makes the y bound inclusive.
		yield return StartCoroutine(this.DropSpecificSoul(healthPrefab, UnityEngine.Random.Range((int)fHealthFactor.x, (int)fHealthFactor.y+1)));
		yield return StartCoroutine(this.DropSpecificSoul(kiPrefab, UnityEngine.Random.Range((int)fKiFactor.x, (int)fKiFactor.y+1)));
		yield return StartCoroutine(this.DropSpecificSoul(zeonPrefab, UnityEngine.Random.Range((int)fZeonFactor.x, (int)fZeonFactor.y+1)));
		yield return StartCoroutine(this.DropSpecificSoul(expPrefab, UnityEngine.Random.Range((int)fExpFactor.x, (int)fExpFactor.y+1)));
		
		yield return new WaitForSeconds(0.1f);
		if(this.preTargetMsg!=null && !string.IsNullOrEmpty(this.msgPreDestroy))
		{
			preTargetMsg.SendMessage(msgPreDestroy);
		}
		
		// A blendSpeed of 0 or below waits a fixed 3 seconds. Otherwise the loop polls each frame
		// until every fragment object has been destroyed.
		if(blendSpeed<=0.0f)
			yield return new WaitForSeconds(3f);
		else {
			bool trozosVivos = true;
			while(trozosVivos)
			{
				yield return 0;
				trozosVivos = false;
				foreach(GameObject cacho in trozos)
				{
					if(cacho!=null){
						trozosVivos = true;
						break;
					}
				}
			}
		}
		
		if(this.targetMsg != null && !string.IsNullOrEmpty(this.msgOnDestroy)) {
			this.targetMsg.SendMessage(this.msgOnDestroy);
		}
		Destroy(this.gameObject);
	}
	protected IEnumerator DropSpecificSoul(SoulScript prefab, int amount) {
		if(prefab!=null) {
			for(int i=0;i<amount;i++) {
				// The launch direction is forced upward: y is mirrored to positive and raised by
				// 0.25. Speed is scaled by 0.25 times a factor between 0.2 and 1.2, and one soul
				// spawns every 0.01 seconds.
				Vector3 vDirection = Random.insideUnitSphere * 2;
				if(vDirection.y < 0) {
					vDirection.y = -vDirection.y;
				}
				vDirection.y+=0.25f;
				Vector3 vDropPosition = this.transform.position;
				Quaternion rot = Quaternion.identity;
				SoulScript dropped = (SoulScript)Instantiate(prefab, vDropPosition, rot);
				dropped.SetUp();
				dropped.initVel = vDirection * 0.25f * (Random.value + 0.2f);
				yield return new WaitForSeconds(0.01f);
			}
		}
	}
}
