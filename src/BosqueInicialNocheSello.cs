/*
 * Reads the persistent watchSeal counter and the seal triggers to decide which enemy waves,
 * checkpoints and cutscene areas stay live in the forest scene. It also animates the seal's tinted
 * mesh and particles to match. Awake builds the scene state once through CheckSwitchs with visuals
 * ignored, so the seal alpha is set at once instead of faded. Each seal activation persists its
 * trigger, saves at the red lady checkpoint and re-runs CheckSwitchs. When the active trigger
 * count has changed, CheckSwitchs starts CameraWatch to show the seal fading. The red lady methods
 * update the counter and enable the post-fight waves and the checkpoint.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Drives the forest seal from the persistent watchSeal counter: from 2 the seal fight is on,
/// at 1 the boss has fled, at 0 the seal is hidden.
/// </summary>
public class BosqueInicialNocheSello : MonoBehaviour
{
	public E_PSwitchs[] sealTriggers;
	public EnemiesWave[] oleadasSeal;
	public EnemiesWave[] preRedLadyWaves;
	public EnemiesWave[] postRedLadyWaves;
	public InteractArea[] sealTexts;
	public Activator waterActivator;
	public SwitchState switchCutscene;
	public ParticleEmitter[] particles;
	public ParticleSystem wallParticle;
	public MeshRenderer selloFade;
	public Collider wallCollider;
	public Transform camPos;
	public float camDuration = 3f;
	public float waitOnSealDestruction = 2f;
	public GameObject[] interactAreasPreSeal;
	public InteractArea redLadySequence;
	public InteractArea runawaySequence;
	public GameObject redLadyEnemy;
	public GameObject redLadyActivator;
	public CheckPoint redLadyCheckpoint;
	public E_PSwitchs watchSeal;
	/// <summary>
	/// Active seal trigger count from the previous CheckSwitchs run; it starts at 0, so the first
	/// run that finds any active trigger counts as a change.
	/// </summary>
	private int lastActiveTriggers;
	private PersistentSwitchs Switchs;
	private MouseCamera cam;
	private LevelEnemies lvlEnemies;

	public BosqueInicialNocheSello()
	{
		// Default only; a value serialized on the component replaces it after construction.
		watchSeal = E_PSwitchs.PS_BOSQUENOCHE_WATCHSEAL;
	}

	private void Awake()
	{
		lvlEnemies = LevelEnemies.GetLevelEnemies();
		Switchs = PersistentData.FindPersistenData().Switchs;
		// Passing true applies seals that are already destroyed instantly, without the camera
		// sequence.
		CheckSwitchs(true);
		// Below the fight stage the seal waves stay in the scene, but their trigger colliders are
		// off until ActivateWaves turns them on.
		if (!Switchs.GreaterThan(watchSeal, 2))
		{
			for (int i = 0; i < oleadasSeal.Length; i++)
			{
				EnemiesWave enemiesWave = oleadasSeal[i];
				enemiesWave.GetComponent<Collider>().enabled = false;
			}
		}
		else
		{
			DestroyInteractAreasPreSeal();
		}
		// Past this stage the red lady activator and her lead-up waves are removed. Otherwise the
		// post-fight waves and the checkpoint stay inert until RedLadyRunaway or EndSealCutscene
		// enables them.
		if (Switchs.GreaterThan(watchSeal, 1))
		{
			UnityEngine.Object.Destroy(redLadyActivator);
			for (int j = 0; j < preRedLadyWaves.Length; j++)
			{
				EnemiesWave preRedLadyWave = preRedLadyWaves[j];
				UnityEngine.Object.Destroy(preRedLadyWave.gameObject);
			}
		}
		else
		{
			redLadyCheckpoint.GetComponent<Collider>().enabled = false;
			for (int k = 0; k < postRedLadyWaves.Length; k++)
			{
				EnemiesWave postRedLadyWave = postRedLadyWaves[k];
				postRedLadyWave.GetComponent<Collider>().enabled = false;
			}
		}
		// Cached for CameraWatch, which reads it without a null check.
		cam = Camera.main.GetComponent<MouseCamera>();
	}

	private void ActivateSealOne()
	{
		// Indices 0, 1 and 2 stand for the three seals; CheckSwitchs reads sealTriggers and
		// oleadasSeal with the same index, so the two arrays must line up.
		Switchs.Active(sealTriggers[0]);
		redLadyCheckpoint.SaveGame();
		CheckSwitchs();
	}

	private void ActivateSealTwo()
	{
		Switchs.Active(sealTriggers[1]);
		redLadyCheckpoint.SaveGame();
		CheckSwitchs();
	}

	private void ActivateSealThree()
	{
		Switchs.Active(sealTriggers[2]);
		redLadyCheckpoint.SaveGame();
		CheckSwitchs();
	}

	private void ActivateWaves()
	{
		for (int i = 0; i < oleadasSeal.Length; i++)
		{
			EnemiesWave enemiesWave = oleadasSeal[i];
			// Entries can read as null here because CheckSwitchs destroys the parent of a finished
			// seal's wave.
			if (enemiesWave != null)
			{
				enemiesWave.GetComponent<Collider>().enabled = true;
			}
		}
		for (int j = 0; j < postRedLadyWaves.Length; j++)
		{
			EnemiesWave postRedLadyWave = postRedLadyWaves[j];
			postRedLadyWave.GetComponent<Collider>().enabled = true;
		}
	}

	private void StartSealCutscene()
	{
		ActivateWaves();
		DestroyInteractAreasPreSeal();
		// Paired with ForceExit in EndSealCutscene.
		waterActivator.ForceEnter();
	}

	private void EndSealCutscene()
	{
		waterActivator.ForceExit();
		runawaySequence.GetComponent<Collider>().enabled = false;
		redLadyCheckpoint.GetComponent<Collider>().enabled = true;
		redLadyCheckpoint.SaveGame();
	}

	private void CheckSwitchs()
	{
		CheckSwitchs(false);
	}

	private void CheckSwitchs(bool ignoreVisuals)
	{
		int activeTriggers = 0;
		// Stages are tested from the highest down, so a value that passes the 2 test never reaches
		// the runaway branch.
		if (Switchs.GreaterThan(watchSeal, 2))
		{
			ActivateWaves();
			// selloFade.enabled acts as the flag that the seal is already shown, so SealAppear
			// starts only once even when CheckSwitchs runs repeatedly.
			if (!selloFade.enabled)
			{
				StartCoroutine(SealAppear());
			}
		}
		else if (Switchs.GreaterThan(watchSeal, 1))
		{
			if (runawaySequence != null)
			{
				runawaySequence.GetComponent<Collider>().enabled = true;
			}
			if (!selloFade.enabled)
			{
				StartCoroutine(SealAppear());
			}
		}
		else
		{
			// At the lowest stage the seal mesh, the wall particles and the seal particles are all
			// switched off.
			selloFade.enabled = false;
			wallParticle.enableEmission = false;
			foreach (ParticleEmitter particleEmitter in particles)
			{
				particleEmitter.emit = false;
			}
		}
		// An active trigger destroys the whole parent of its wave, so that wave cannot run again;
		// an inactive one makes sure the parent is active. This needs oleadasSeal to have at least
		// as many entries as sealTriggers.
		for (int j = 0; j < sealTriggers.Length; j++)
		{
			if (Switchs.IsActive(sealTriggers[j]))
			{
				activeTriggers++;
				if (oleadasSeal[j] != null)
				{
					UnityEngine.Object.Destroy(oleadasSeal[j].transform.parent.gameObject);
				}
			}
			else if (oleadasSeal[j] != null)
			{
				oleadasSeal[j].transform.parent.gameObject.SetActive(true);
			}
		}
		if (activeTriggers != lastActiveTriggers)
		{
			if (ignoreVisuals)
			{
				Color color = selloFade.material.GetColor("_TintColor");
				// Alpha drops by an equal share per active trigger: with 3 triggers and 2 active
				// it is 1 - 2/3, about 0.33; with all 3 active it reaches 0.
				color.a = 1f - (float)activeTriggers / (float)sealTriggers.Length;
				selloFade.material.SetColor("_TintColor", color);
				// Particles are matched to seals by index, so the first activeTriggers emitters
				// are stopped.
				for (int k = 0; k < activeTriggers; k++)
				{
					if (k < particles.Length && particles[k] != null)
					{
						particles[k].emit = false;
					}
				}
				// The wall loses its effect and its collider, letting the player through, only
				// once the active count equals the particle count.
				if (activeTriggers == particles.Length)
				{
					wallParticle.enableEmission = false;
					wallCollider.enabled = false;
				}
			}
			else
			{
				// Changes after startup go through CameraWatch, which repeats the particle and
				// wall steps but fades the alpha over time.
				StartCoroutine(CameraWatch(activeTriggers));
			}
			lastActiveTriggers = activeTriggers;
		}
	}

	private IEnumerator CameraWatch(int totalActive)
	{
		if (camPos != null)
		{
			// The delay lets the seal destruction play out before the camera is taken over.
			yield return new WaitForSeconds(waitOnSealDestruction);
			cam.GetCameraControl();
			cam.transform.position = camPos.position;
			cam.transform.rotation = camPos.rotation;
		}
		if (totalActive > 0)
		{
			// sealTexts is indexed by count minus one, so the text for the n-th destroyed seal
			// plays.
			StartCoroutine(sealTexts[totalActive - 1].PlayCutscene());
		}
		float startTime = Time.time;
		int i = 0;
		while (i < totalActive)
		{
			if (i < particles.Length && particles[i] != null)
			{
				particles[i].emit = false;
			}
			i++;
		}
		if (totalActive == particles.Length)
		{
			wallParticle.enableEmission = false;
			wallCollider.enabled = false;
		}
		Color toFade = selloFade.material.GetColor("_TintColor");
		do
		{
			// Fades from full alpha to the new target over camDuration; with camDuration 3 and 2
			// of 3 seals active, alpha is about 0.67 after 1.5 s. Mathf.Lerp clamps once time runs
			// past the end.
			toFade.a = Mathf.Lerp(1f, 1f - (float)totalActive / (float)sealTriggers.Length, (Time.time - startTime) / camDuration);
			selloFade.material.SetColor("_TintColor", toFade);
			yield return 0;
		}
		while (!(Time.time >= startTime + camDuration) || (totalActive > 0 && sealTexts[totalActive - 1].UsingItem));
		if (totalActive == particles.Length)
		{
			// Once every seal is gone the mesh object is destroyed instead of being left at zero
			// alpha.
			UnityEngine.Object.Destroy(selloFade.gameObject);
		}
		if (camPos != null)
		{
			cam.RestoreCameraControl();
		}
	}

	private IEnumerator SealAppear()
	{
		// The seal fades in from alpha 0 to 1 over camDuration, and its particles start emitting
		// only after the fade completes.
		wallParticle.enableEmission = false;
		Color toFade = selloFade.material.GetColor("_TintColor");
		selloFade.enabled = true;
		float startTime = Time.time;
		do
		{
			toFade.a = Mathf.Lerp(0f, 1f, (Time.time - startTime) / camDuration);
			selloFade.material.SetColor("_TintColor", toFade);
			yield return 0;
		}
		while (!(Time.time >= startTime + camDuration));
		foreach (ParticleEmitter particleEmitter in particles)
		{
			particleEmitter.emit = true;
		}
	}

	private void OnDrawGizmos()
	{
		if (camPos != null)
		{
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(camPos.position, 1f);
			Gizmos.DrawRay(camPos.position, camPos.forward * 50f);
		}
	}

	private void DestroyInteractAreasPreSeal()
	{
		foreach (GameObject interactArea in interactAreasPreSeal)
		{
			UnityEngine.Object.Destroy(interactArea);
		}
	}

	private void RedLadyDerrotada()
	{
		switchCutscene.ForceTriggers();
		redLadySequence.ActivateCutscene();
	}

	private void ApareceRedLady()
	{
		// Runs only while watchSeal is not active. The lead-up waves lose their trigger permission
		// and are reset, so they do not fire during the red lady entrance.
		if (!Switchs.IsActive(watchSeal))
		{
			for (int i = 0; i < preRedLadyWaves.Length; i++)
			{
				EnemiesWave enemiesWave = preRedLadyWaves[i];
				enemiesWave.triggerAllowed = false;
				enemiesWave.ResetWave();
			}
			StartCoroutine(RedLadyAppears());
		}
	}

	private IEnumerator RedLadyAppears()
	{
		lvlEnemies.StopControl();
		// Player control stays blocked until the nexttarget input is pressed; only then is the red
		// lady enemy activated.
		while (!lvlEnemies.GetKey("nexttarget", PressStyle.DOWN, true))
		{
			yield return 0;
		}
		lvlEnemies.RestoreControl();
		UnityEngine.Object.Destroy(redLadyActivator);
		TextManager.FindTextManager().HideTutorialText();
		redLadyEnemy.SetActive(true);
	}

	private void RedLadyRunaway()
	{
		// The counter is updated before CheckSwitchs, so the re-check sees the new stage.
		Switchs.IncreaseUpTo(watchSeal, 1);
		CheckSwitchs();
		runawaySequence.GetComponent<Collider>().enabled = true;
		for (int i = 0; i < postRedLadyWaves.Length; i++)
		{
			EnemiesWave enemiesWave = postRedLadyWaves[i];
			enemiesWave.GetComponent<Collider>().enabled = true;
		}
		redLadyCheckpoint.GetComponent<Collider>().enabled = true;
	}
}
