/*
 * Opens a door once pushable pillars all sit at their target coordinates. Each push-finished
 * message runs CheckPillarsPos until the puzzle is solved. Success persists doorSwitch, disables
 * the pillars and plays the door animation. It also moves the camera to camPos and suspends player
 * control and pause until the animation stops. If the switch is already set at Start, the pillars
 * snap into place and the door opens without the camera sequence.
 */
using System.Collections;
using UnityEngine;

public class Dungeon3BPuerta : MonoBehaviour
{
	public string animName = "Dungeon3B puerta";
	public E_PSwitchs doorSwitch = E_PSwitchs.PS_NULL;
	public PushObject[] allPillars;
	/// <summary>
	/// Matched to allPillars by index, so both arrays need the same order, and correctCoords needs
	/// at least as many entries.
	/// </summary>
	public Vector3[] correctCoords;
	public Transform camPos;
	public AudioClip openSound;
	public AudioClip finishSound;
	private LevelEnemies lvlEnemies;
	private PersistentSwitchs Switchs;
	private MouseCamera cam;
	private bool done;

	private void Start()
	{
		lvlEnemies = LevelEnemies.GetLevelEnemies();
		Switchs = PersistentData.FindPersistenData().Switchs;
		cam = Camera.main.GetComponent<MouseCamera>();
		if (Switchs.IsActive(doorSwitch))
		{
			SolvePuzzle();
		}
	}

	private void SolvePuzzle()
	{
		// done stops later push messages from re-running the check.
		done = true;
		for (int i = 0; i < allPillars.Length; i++)
		{
			allPillars[i].transform.position = correctCoords[i];
		}
		BlockPillars();
		OpenDoor();
	}

	private void CheckPillarsPos()
	{
		bool allInPlace = true;
		for (int i = 0; i < allPillars.Length; i++)
		{
			// A pillar within 0.1 units of its target counts as placed; the first pillar out of
			// range ends the check.
			if (Vector3.Distance(allPillars[i].transform.position, correctCoords[i]) > 0.1f)
			{
				allInPlace = false;
				break;
			}
		}
		if (allInPlace)
		{
			done = true;
			Switchs.Active(doorSwitch);
			BlockPillars();
			OpenDoor();
			WatchDoor();
		}
	}

	private void PushFinishedMsg()
	{
		if (!done)
		{
			CheckPillarsPos();
		}
	}

	private void BlockPillars()
	{
		foreach (PushObject pillar in allPillars)
		{
			pillar.enabled = false;
		}
	}

	private void WatchDoor()
	{
		cam.GetCameraControl();
		cam.transform.position = camPos.position;
		cam.transform.rotation = camPos.rotation;
		lvlEnemies.StopControl();
		lvlEnemies.DisablePause();
		StartCoroutine(RestoreCamNControl());
	}

	private IEnumerator RestoreCamNControl()
	{
		AudioSource audio = GetComponent<AudioSource>();
		audio.clip = openSound;
		audio.loop = true;
		audio.volume = GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes;
		audio.Play();
		Animation selfAnim = GetComponent<Animation>();
		// The looping open sound lasts as long as the door animation; then the finish sound plays
		// once before control returns.
		while (selfAnim.isPlaying)
		{
			yield return 0;
		}
		audio.Stop();
		audio.loop = false;
		audio.PlayOneShot(finishSound);
		cam.RestoreCameraControl();
		lvlEnemies.EnablePause();
		lvlEnemies.RestoreControl();
	}

	private void OpenDoor()
	{
		// WrapMode.Once stops the animation at its end, which is what lets RestoreCamNControl
		// detect completion through isPlaying.
		GetComponent<Animation>()[animName].wrapMode = WrapMode.Once;
		GetComponent<Animation>().Play();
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
}
