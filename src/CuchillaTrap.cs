/*
 * Runs a blade trap loop. StartTraps launches TrapCoro once; after previousWait it shows the
 * spikes, then repeatedly plays the small or big blade animation, resets the hit boxes and pauses
 * for waitTime. StopTraps only sets a flag, and the loop ends after the current pause, hiding the
 * spikes.
 */
using System.Collections;
using UnityEngine;

public class CuchillaTrap : MonoBehaviour
{
	public bool small = true;
	public float waitTime = 2f;
	public bool removesWaitOnExit = true;
	public float previousWait;
	public string smallAnim = "cuchilla-corta";
	public string bigAnim = "cuchilla-larga";
	public GameObject[] pinchos;
	public bool alternateSmallBig;
	public AudioClip triggerSound;
	private AttackInfo[] hitBoxes;
	private bool trapsActive;
	private bool wantsToStop;

	private void Start()
	{
		hitBoxes = GetComponentsInChildren<AttackInfo>();
	}

	private void StartTraps()
	{
		// Clearing a pending stop lets a restart during the pause keep the running loop alive
		// instead of starting a second one.
		wantsToStop = false;
		if (!trapsActive)
		{
			trapsActive = true;
			StartCoroutine("TrapCoro");
		}
	}

	private void StopTraps()
	{
		wantsToStop = true;
	}

	private IEnumerator TrapCoro()
	{
		yield return new WaitForSeconds(previousWait);
		foreach (GameObject pincho in pinchos)
		{
			pincho.SetActive(true);
		}
		while (trapsActive)
		{
			if (GetComponent<AudioSource>() != null && triggerSound != null)
			{
				GetComponent<AudioSource>().volume = GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes;
				GetComponent<AudioSource>().PlayOneShot(triggerSound);
			}
			GetComponent<Animation>().Play((!small) ? bigAnim : smallAnim);
			if (alternateSmallBig)
			{
				// Flipping after each play alternates small and big swings.
				small = !small;
			}
			while (GetComponent<Animation>().isPlaying)
			{
				yield return 0;
			}
			foreach (AttackInfo hitBox in hitBoxes)
			{
				// Hits are reset after each swing so the same target can be hit again on the next
				// one.
				hitBox.ResetHits();
			}
			float timeToReset = Time.time + waitTime;
			// With removesWaitOnExit, a stop request cuts the pause short; otherwise the full
			// waitTime always elapses.
			while (Time.time < timeToReset && (!removesWaitOnExit || !wantsToStop))
			{
				yield return 0;
			}
			if (!wantsToStop)
			{
				continue;
			}
			trapsActive = false;
			foreach (GameObject pincho in pinchos)
			{
				pincho.SetActive(false);
			}
		}
	}
}
