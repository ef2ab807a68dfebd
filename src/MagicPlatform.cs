/*
 * Cycles a platform through appear, stand, disappear and hidden phases on a timer, and lets other
 * code start the cycle or cut it short. The AppearNDisappear coroutine only raises one-shot flags,
 * and Update consumes each flag on the next frame to run the matching animation, particle or
 * visibility step. isActive stays true until the loop ends or TurnOff finishes. TurnOff stops the
 * loop and, if the platform is visible, plays the disappear clip and waits for it and any sound
 * fade before hiding it. A ForceActive made during a turn-off restarts the cycle when the turn-off
 * ends.
 */
using System.Collections;
using UnityEngine;

public class MagicPlatform : MonoBehaviour
{
	public GameObject platform;

	public GameObject particles;

	public AudioClip activateSound;

	private bool aparece;

	private bool espera;

	private bool desaparece;

	private bool apagar;

	public float reaparitionTime = 1f;

	public float duration = 1f;

	/// <summary>
	/// A negative value means no separate first delay: Start replaces it with reaparitionTime.
	/// </summary>
	public float firstTimeDelay = -1f;

	private float apareceDuracion;

	private float desapareceDuracion;

	public bool playOnlyOnce;

	public bool startTriggered = true;

	private bool keepPlaying = true;

	private bool playingCoro;

	public bool turnOffGob;

	private bool turningOn;

	private bool isVisible;

	private bool turningOff;

	private void Start ()
	{
		// The cached clip lengths set the wait times in AppearNDisappear, so both named clips must
		// exist on the platform's Animation.
		this.apareceDuracion = this.platform.GetComponent<Animation> () ["plataforma aparece"].length;
		this.desapareceDuracion = this.platform.GetComponent<Animation> () ["plataforma desaparece"].length;
		this.particles.GetComponent<ParticleSystem>().enableEmission = false;
		this.platform.SetActive (false);
		if (this.firstTimeDelay < 0f) {
			this.firstTimeDelay = this.reaparitionTime;
		}
		if (this.startTriggered) {
			this.playingCoro = true;
			base.StartCoroutine ("AppearNDisappear");
		}
	}

	private void PlayAparece ()
	{
		this.platform.SetActive (true);
		this.isVisible = true;
		if (this.activateSound != null) {
			base.GetComponent<AudioSource>().volume = GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes;
			base.GetComponent<AudioSource>().PlayOneShot (this.activateSound);
		}
		this.platform.GetComponent<Animation> ().Play ("plataforma aparece");
		this.particles.GetComponent<ParticleSystem>().enableEmission = true;
	}

	private void Standing ()
	{
		this.particles.GetComponent<ParticleSystem>().enableEmission = false;
	}

	private void PlayDesaparece ()
	{
		this.platform.GetComponent<Animation> ().Play ("plataforma desaparece");
	}

	public void Apagar ()
	{
		this.isVisible = false;
		this.platform.SetActive (false);
	}

	private IEnumerator AppearNDisappear ()
	{
		this.turningOn = false;
		yield return new WaitForSeconds (this.firstTimeDelay);
		while (this.keepPlaying) {
			// With playOnlyOnce, the loop body still runs once in full before the loop exits.
			if (this.playOnlyOnce) {
				this.keepPlaying = false;
			}
			this.aparece = true;
			// The appear wait is shortened by 0.7 s and the standing wait lengthened by the same
			// amount, so a cycle still spans both full durations. For example, an appear clip of
			// 1.5 and a duration of 1 give waits of 0.8 s then 1.7 s.
			yield return new WaitForSeconds (this.apareceDuracion - 0.7f);
			this.espera = true;
			yield return new WaitForSeconds (this.duration + 0.7f);
			this.desaparece = true;
			yield return new WaitForSeconds (this.desapareceDuracion);
			this.apagar = true;
			yield return new WaitForSeconds (this.reaparitionTime);
		}
		this.playingCoro = false;
		yield break;
	}

	/// <summary>
	/// Ignored while a cycle or turn-off holds playingCoro. keepPlaying is set again because a
	/// playOnlyOnce run leaves it false.
	/// </summary>
	public void Activate ()
	{
		if (!this.playingCoro) {
			this.playingCoro = true;
			this.keepPlaying = true;
			base.StartCoroutine ("AppearNDisappear");
		}
	}

	public void Deactivate ()
	{
		this.turningOn = false;
		if (!this.turningOff) {
			base.StartCoroutine ("TurnOff");
		}
	}

	public void ForceActive ()
	{
		if (!this.playingCoro) {
			this.Activate ();
		} else {
			// While busy, the request is stored in turningOn, and TurnOff calls Activate when it
			// ends. Deactivate clears this request.
			this.turningOn = true;
		}
	}

	public IEnumerator TurnOff ()
	{
		// Clearing the phase flags after stopping the loop keeps Update from running a step the
		// loop had already queued.
		base.StopCoroutine ("AppearNDisappear");
		this.turningOff = true;
		this.aparece = false;
		this.espera = false;
		this.desaparece = false;
		this.apagar = false;
		if (this.isVisible) {
			this.Standing ();
			this.PlayDesaparece ();
			AudioSource audio = base.GetComponent<AudioSource>();
			Animation anim = this.platform.GetComponent<Animation> ();
			if (audio != null && audio.isPlaying) {
				base.StartCoroutine (this.LowSound (0.5f));
			}
			// Waits first for the disappear clip to start, then for the sound fade to finish, then
			// for the clip to end. The do-while yields at least one frame.
			while (!anim.IsPlaying("plataforma desaparece")) {
				yield return 0;
			}
			while (audio != null && audio.isPlaying && audio.volume > 0f) {
				yield return 0;
			}
			do {
				yield return 0;
			} while (anim.IsPlaying("plataforma desaparece"));
		}
		this.Apagar ();
		this.turningOff = false;
		this.playingCoro = false;
		if (this.turningOn) {
			this.Activate ();
		} else if (this.turnOffGob) {
			// The whole GameObject is disabled only when no restart was requested.
			base.gameObject.SetActive(false);
		}
		yield break;
	}

	private IEnumerator LowSound (float duration)
	{
		float startTime = Time.time;
		float currVolume = GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes;
		// Volume falls linearly from the configured level to zero over duration seconds; with 0.5
		// s it is halved after 0.25 s. The source is stopped once the volume reaches zero.
		while (base.GetComponent<AudioSource>().volume > 0) {
			base.GetComponent<AudioSource>().volume = Mathf.Lerp (currVolume, 0, (Time.time - startTime) / duration);
			yield return 0;
		}
		base.GetComponent<AudioSource>().Stop ();
	}

	/// <summary>
	/// True from Activate (or a triggered Start) until the loop or TurnOff ends.
	/// </summary>
	public bool isActive
	{
		get {
			return this.playingCoro;
		}
	}

	// Update is called once per frame
	private void Update ()
	{
		// Each flag runs its step once and is then cleared, so a phase set by the coroutine takes
		// effect on the following frame.
		if (this.aparece) {
			this.aparece = false;
			this.PlayAparece ();
		}
		if (this.espera) {
			this.espera = false;
			this.Standing ();
		}
		if (this.desaparece) {
			this.desaparece = false;
			this.PlayDesaparece ();
		}
		if (this.apagar) {
			this.apagar = false;
			this.Apagar ();
		}
	}
}
