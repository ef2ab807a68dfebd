/*
 * Controls one enemy wave zone. Entering it starts every child SpawnPointEnemy and registers the
 * wave with LevelEnemies, and can close the zone, change music and move the camera. Each spawn
 * point reports completion through EndEnemiesWave. Once all have reported, the wave reopens the
 * zone, records the clear under a code built from its name and floored position, raises its switch
 * and reverts the wave objects. Leaving an open zone early resets the wave. The static pausingWave
 * lets one wave pause the others, and it blocks other waves from starting while it is set.
 */
using UnityEngine;
using System.Collections;

public class EnemiesWave : MonoBehaviour {

	public E_PSwitchs waveSwitch = E_PSwitchs.PS_NULL;
	public int switchValue = 1;
	public GameObject GObjClosedZone;
	public PlayerInsider[] alternativeTriggers;
	public bool triggerAllowed = true;
	public bool openZoneFinishes;
	public bool changeMusic = true;
	public AudioClip alternativeMusic;
	public float alternativeMusicVolume = 1f;
	public FollowCamera waveCamera;
	public EnemiesWave secondaryWave;
	public bool bStarted;
	public bool destroysPreviousEnemiesOnStart;
	public bool pausesPreviousWaves;
	public bool IsInfinite;
	public bool bMuteMusic;
	public AudioClip clipOleada;
	public bool slowAlFinal = true;
	public bool fraseAlFinal;
	public string msgOnStart = string.Empty;
	public string msgOnFinish = string.Empty;
	public SelloDesaparece[] waveSeals; 
	public GameObject[] waveGobs;
	public float preWait = 0f;
	public bool revertGobActivation;
	public ParticleSystem[] waveEmitters;
	public bool revertEmitterActivation;
	public bool msgStartForceEnable;
	public GameObject msgTargetStart;
	public GameObject msgTarget;
	public bool markEnemiesAsBoss;
	public bool autoTargetOnSpawn;

	public float camDistance, camDistLerpDuration = 1.5f;
	/// <summary>
	/// Camera base distance saved before this wave zoomed in; zero means there is nothing to
	/// restore.
	/// </summary>
	private float prevCamDist;

	public PlayerInsider playerInZone;

	/// <summary>
	/// While this holds another wave, InitEnemiesWave returns without starting.
	/// </summary>
	public static EnemiesWave pausingWave = null;

	/// <summary>
	/// iClosedSpawnPoints counts EndEnemiesWave calls against iTotalSpawnPoints, the child spawn
	/// point count taken at start.
	/// </summary>
	protected int iTotalSpawnPoints;
	protected int iClosedSpawnPoints;
	protected LevelEnemies lvlEnemies;
	protected PersistentData pData;
	protected MouseCamera cam;
	/// <summary>
	/// Set by RemoveEnemies; a wave that ends while it is set is not recorded as cleared, raises no
	/// switch and sends no finish message.
	/// </summary>
	protected bool forcedExit;
	protected bool isInside;
	protected string waveCode = string.Empty;
	public float specialWait = 0.5f;
	protected MusicHandler music;

	protected PlayerAttributes playerAttributes {
		get {
			return lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>();
		}
	}

	void OnTriggerEnter (Collider other) {
		if (other.tag=="Player") {
			OnInsiderEnter();
		}
	}

	public void OnInsiderEnter () {
		isInside = true;
		forcedExit = false;
		InitEnemiesWave();
	}

	string GetWaveCode () {
		if (string.IsNullOrEmpty(waveCode)) {
			// The code is the object name plus floored coordinates, so an object named Wave1 at
			// (10.7, -0.2, 3) gives "Wave1:10,-1,3".
			waveCode = gameObject.name + ":" + Mathf.FloorToInt(transform.position.x) + "," + 
				Mathf.FloorToInt(transform.position.y) + "," + Mathf.FloorToInt(transform.position.z);
		}
		return waveCode;
	}

	void Awake () {
		waveCode = gameObject.name + ":" + Mathf.FloorToInt(transform.position.x) + "," + 
			Mathf.FloorToInt(transform.position.y) + "," + Mathf.FloorToInt(transform.position.z);

		// A DestroyBySwitch that wants destruction marks the wave as already started, so
		// InitEnemiesWave will refuse to run it.
		foreach(DestroyBySwitch dbs in GetComponents<DestroyBySwitch>()) {
			if (dbs.WantsToBeDestroyed()) {
				bStarted = true;
			}
		}
	}

	void Start () {
		pData = PersistentData.FindPersistenData();

		if (pData.Switchs.GreaterThan(waveSwitch, switchValue)) {
			Destroy(gameObject);
		}

		lvlEnemies = LevelEnemies.GetLevelEnemies();

		// A wave that LevelEnemies already lists as cleared under this code starts blocked and
		// marked as started.
		if (lvlEnemies.StartsCleared(GetWaveCode())) {
			triggerAllowed = false;
			bStarted = true;
		}
		cam = MouseCamera.GetMouseCamera();

		// InitEnemiesWave plays clipOleada through this object's AudioSource, so one is added if
		// it is missing.
		if (GetComponent<AudioSource>() == null) {
			gameObject.AddComponent(typeof(AudioSource));
		}

		music = MusicHandler.GetMusicHandler();
	}

	void OnTriggerExit(Collider other) {
		if (other.tag=="Player") {
			// Only waves without a closed zone reset on exit. With openZoneFinishes, a wave that
			// has already finished stays finished.
			if (GObjClosedZone == null) {
				if (!openZoneFinishes || !IsFinished) {
					isInside = false;
					ResetWave();
				}
			}
		}
	}

	void OnInsiderExit () {
		bool allOutside = true;

		// The reset happens only if every non-null alternative trigger reports the player outside;
		// null entries are ignored.
		foreach (PlayerInsider pi in alternativeTriggers) {
			if (pi != null)
			if (pi.IsInside()) {
				allOutside = false;
				break;
			}
		}

		if (allOutside) {
			if (GObjClosedZone == null) {
				if (!openZoneFinishes || !IsFinished) {
					isInside = false;
					ResetWave();
				}
			}
		}
	}

	public void ResetWave () {
		RemoveEnemies();
		RemoveThisWave();
	}

	/// <summary>
	/// Removes the enemies and marks the exit as forced
	/// </summary>
	void RemoveEnemies () {
		forcedExit = true;
		// Spawn coroutines are stopped before the enemies are destroyed, so no new enemy appears
		// afterwards.
		foreach(SpawnPointEnemy spe in transform.GetComponentsInChildren(typeof(SpawnPointEnemy))) {
			spe.StopAllCoroutines();
		}
		SpawnPointEnemy.LevelEnemies.DestroyAllEnemies(this);
		// Clearing bStarted lets InitEnemiesWave run this wave again.
		bStarted = false;
	}

	/// <summary>
	/// Removes the wave from the controller, and if paused, resumes the paused wave
	/// </summary>
	void RemoveThisWave() {
		// Remove wave
		SpawnPointEnemy.LevelEnemies.RemoveWave(this);

		// Restore camdist
		if (prevCamDist > 0f) {
			cam.DistanceCamIn(prevCamDist, camDistLerpDuration);
			prevCamDist = 0f;
		}

		// Restore previous waves if exist
		if (pausesPreviousWaves) {
			SpawnPointEnemy.LevelEnemies.RestoreWaves();
		}
	}

	public void RestartWave () {
		ResetWave();
		// ResetWave set forcedExit, so clearing it here lets a later finish count as a clear.
		forcedExit = false;
		InitEnemiesWave();
	}

	public void DisableWave () {
		triggerAllowed = false;
		if (bStarted) {
			ResetWave();
		}
	}

	/// <summary>
	/// Keeps the first enemy met for each distinct name across all child spawn points, checking
	/// each one against the list gathered so far.
	/// </summary>
	public EnemyAnimationController[] GetDifferentEnemies () {
		EnemyAnimationController[] differentEnemies = new EnemyAnimationController[0];

		foreach (SpawnPointEnemy spawn in transform.GetComponentsInChildren<SpawnPointEnemy>()) {
			foreach (EnemyAnimationController enemy in spawn.GetAllEnemies()) {
				bool isAdded = false;
				foreach (EnemyAnimationController added in differentEnemies) {
					if (enemy.name == added.name) {
						isAdded = true;
						break;
					}
				}

				if (!isAdded) {
					System.Array.Resize(ref differentEnemies, differentEnemies.Length+1);
					differentEnemies[differentEnemies.Length-1] = enemy;
				}
			}
		}

		return differentEnemies;
	}

	/// <summary>
	/// Started by name so that EndEnemiesWave can stop it; this keeps a late activation after
	/// preWait from overriding the end-of-wave revert.
	/// </summary>
	IEnumerator InitWaveGobs () {

		if (preWait > 0f) {
			yield return new WaitForSeconds(preWait);
		}

		if (waveGobs != null)
		foreach (GameObject go in waveGobs) {
			go.SetActive(!revertGobActivation);
		}
	}

	public void InitEnemiesWave ()
	{
		// A wave runs only once per start and never while another wave is the pausing one.
		if (bStarted || !triggerAllowed) return;
		if (pausingWave != null && pausingWave != this) {
			return;
		}

		if (destroysPreviousEnemiesOnStart) {
			// Uses the overload without a wave, unlike RemoveEnemies, which passes this wave.
			SpawnPointEnemy.LevelEnemies.DestroyAllEnemies();
		}

		if (!string.IsNullOrEmpty(msgOnStart) && msgTargetStart != null) {
			if (msgStartForceEnable && !msgTargetStart.activeSelf) {
				msgTargetStart.SetActive(true);
			}

			msgTargetStart.SendMessage(msgOnStart);
		}

		StartCoroutine("InitWaveGobs");

		if (waveEmitters != null)
		foreach (ParticleSystem es in waveEmitters) {
			es.enableEmission = !revertEmitterActivation;
		}
		
		// Pause previous waves and save
		if (pausesPreviousWaves) {
			// pausingWave is set before PauseWaves, so this wave's own PauseWave and RestoreWave
			// calls skip it.
			pausingWave = this;
			SpawnPointEnemy.LevelEnemies.PauseWaves();
		}

		if (camDistance > 0f) {
			// The current base distance is kept so RemoveThisWave can lerp back to it.
			prevCamDist = cam.GetBaseDistance();
			cam.DistanceCamIn(camDistance, camDistLerpDuration);
		}

		// The secondary wave goes through its own guards, so it may not start.
		if (secondaryWave != null) secondaryWave.InitEnemiesWave();
		
		SpawnPointEnemy.LevelEnemies.AddWave(this);
		
		bStarted = true;
		// Counters are reset before the spawn points start, and infinite waves reuse them on every
		// restart.
		iClosedSpawnPoints = 0;
		iTotalSpawnPoints = transform.GetComponentsInChildren(typeof(SpawnPointEnemy)).Length;

		foreach(SpawnPointEnemy spe in transform.GetComponentsInChildren(typeof(SpawnPointEnemy))) {
			spe.InitSpawnEnemies();
		}
		
		// Sound, music, the closed-area flag and the CloseZone message apply only when a
		// closed-zone object is set.
		if(GObjClosedZone != null) {
			if(clipOleada != null) {
				GetComponent<AudioSource>().pitch = 1f;
				GetComponent<AudioSource>().PlayOneShot(clipOleada, 1f * GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes);
			}

			if (changeMusic) {
				if (alternativeMusic != null) {
					music.SetMusic(alternativeMusic, alternativeMusicVolume);
				} else {
					music.SetBattleTheme();
				}
			}

			playerAttributes.bIsInClosedArea = true;
			GObjClosedZone.SendMessage("CloseZone");
		}

		if (waveCamera != null) {
			if (!waveCamera.gameObject.activeSelf) waveCamera.gameObject.SetActive(true);
			waveCamera.ForceEnter();
		}
	}

	/// <summary>
	/// Called once per closed spawn point and acts only when the count reaches the total; with
	/// three spawn points, the third call finishes the wave. Infinite waves clear bStarted and
	/// start again instead, which skips all the cleanup below.
	/// </summary>
	public void EndEnemiesWave () {
		iClosedSpawnPoints++;
		if (iClosedSpawnPoints >= iTotalSpawnPoints) {
			if (IsInfinite) {
				bStarted = false;
				InitEnemiesWave();
				return;
			} else {
				if (GObjClosedZone != null) {
					if (changeMusic) music.SetMainTheme();
					// The closed-area flag stays true while OpenZone is sent and is cleared
					// afterwards.
					playerAttributes.bIsInClosedArea = true;
					GObjClosedZone.SendMessage("OpenZone");
					playerAttributes.bIsInClosedArea = false;
				}

				if (waveCamera != null) {
					waveCamera.ForceExit();
				}

				RemoveThisWave();

				// Only a wave that was not reset or paused records its clear and raises its
				// switch.
				if (!forcedExit) {
					lvlEnemies.ClearedWave(GetWaveCode());
					pData.Switchs.IncreaseUpTo(waveSwitch, switchValue);
				}

				if (!string.IsNullOrEmpty(msgOnFinish) && msgTarget != null && !forcedExit) {
					msgTarget.SendMessage(msgOnFinish);
				}

				if (secondaryWave != null) {
					// Makes a chained infinite wave end at its next completion instead of
					// restarting.
					secondaryWave.IsInfinite = false;
				}
			}

			// Stops a pending delayed activation, then applies the opposite activation to objects
			// and emitters.
			StopCoroutine("InitWaveGobs");
			if (waveGobs != null)
				foreach (GameObject go in waveGobs) {
					go.SetActive(revertGobActivation);
				}

			if (waveEmitters != null)
				foreach (ParticleSystem es in waveEmitters) {
					es.enableEmission = revertEmitterActivation;
			}

			if (waveSeals != null)
				foreach (SelloDesaparece go in waveSeals) {
					if (go != null) {
						go.FadeOut();
					}
				}
		}
	}

	public bool IsFinished {
		// False before start; a started wave with no spawn points counts as finished at once.
		get { return bStarted && iClosedSpawnPoints >= iTotalSpawnPoints; }
	}

	/// <summary>
	/// Allows spe to spawn sub-wave wave unless another spawn point, whose current sub-wave has
	/// activeWhen below wave, sits at a lower raw current wave. For lookup, a current wave below 0
	/// reads as 0 and 999 reads as finishedAtWave. For example, another point at wave 1 with
	/// activeWhen 0 gives lowerWave 1 when asked for 2, so the answer is false. Spawn points
	/// without sub-waves are ignored.
	/// </summary>
	public bool allowSpawn (SpawnPointEnemy spe, int wave) {
		int lowerWave = 999, totalWaves = 0;
		foreach(SpawnPointEnemy spw in transform.GetComponentsInChildren(typeof(SpawnPointEnemy))) {
			if (spw.arrSubWaves.Length > 0) {
				int currWave = spw.GetCurrentWave();
				if (currWave < 0) currWave = 0;
				if (currWave == 999) currWave = spw.finishedAtWave;
				if (spw != spe && spw.arrSubWaves[currWave].activeWhen < wave && spw.GetCurrentWave() < lowerWave) lowerWave = spw.GetCurrentWave();
				totalWaves++;
			}
		}
		
		return (lowerWave >= wave);
	}
	
	public void InterruptEnemiesWave () {
		Debug.Log("Entramos en el interrupt");
		// Counts each child spawn point as closed and destroys its component; EndEnemiesWave then
		// adds one more count and runs the finish.
		foreach(SpawnPointEnemy spe in this.transform.GetComponentsInChildren(typeof(SpawnPointEnemy))) {
			iClosedSpawnPoints++;
			DestroyObject(spe);
		}
		EndEnemiesWave();
	}

	public void PauseWave () {
		// The pausing wave itself keeps its enemies.
		if (pausingWave != this) {
			
			RemoveEnemies();
		}
	}
	
	public void RestoreWave () {
		// Unregisters this wave and starts it again only if the player is still inside.
		if (pausingWave != this) {
			RemoveThisWave();

			if (isInside) {
				// Activate
				InitEnemiesWave();
			}
		}
	}

	public bool CheckFinished () {
		// True only if every child spawn point reports finished, and also true when there are
		// none.
		bool retValue = true;
		foreach (SpawnPointEnemy spe in transform.GetComponentsInChildren(typeof(SpawnPointEnemy))) {
			if (!spe.CheckFinished())  {
				retValue = false;
			}
		}
		
		return retValue;
	}

	public void ActivateWaveGob () {
		gameObject.SetActive(true);
	}
	
	public bool PlayerInZone () {
		return playerInZone != null && playerInZone.IsInside();
	}

	public bool AliveEnemies () {
		return lvlEnemies.AliveEnemies(this);
	}

	public void StartInSeconds () {
		StartCoroutine("StartIn");
	}

	IEnumerator StartIn () {
		yield return new WaitForSeconds(specialWait);
		InitEnemiesWave();
	}

	void OnDisable () {
		// Clearing bStarted lets the wave trigger again after it is re-enabled.
		bStarted = false;
	}
}
