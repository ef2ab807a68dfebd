using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlaySound : MonoBehaviour {
	
	public AudioClip playAudio;
	
	public float    volume = 1.0f;
	public float	pitch = 1.0f;
	public float	pitchRange = 0.0f;
	
	public bool     isSfx = true;
	public bool     isMusic = false;
	public bool     isVoice = false;

	public TriggerMode triggerMode = TriggerMode.Start;
	public bool		destroyAfterSound = false;
	public bool		destroyOnlyScript = false;
	public float	previousWait = 0.0f;

	public bool		ignorePauseInMenu = false;

	public bool		stopOnDisable = false;
	public bool		destroyOnDisable = false;

	public Vector2[] volumeAtTime = new Vector2[0];	// list of the volume value for the given times. First the original volume value
	float playingTime = 0.0f;

	bool playIt = true;
	AudioSource audio;

	// Use this for initialization
	void Awake () {
		// Nothing is ever played while the "Loading" level is the current one.
		playIt = Application.loadedLevelName != "Loading";

		audio = GetComponent<AudioSource>();
		if (audio == null)
			audio = gameObject.AddComponent<AudioSource>();
		// Playback is driven by triggerMode only, never by the AudioSource itself.
		audio.playOnAwake = false;
	}

	void Start() {
		if (playAudio == null)	// we get the clip if we stated it in the editor
			playAudio = audio.clip;
		TryToPlay(TriggerMode.Start);
	}

	void OnEnable(){
		if (playAudio == null)	// we get the clip if we stated it in the editor
			playAudio = audio.clip;
		TryToPlay(TriggerMode.Enable);
	}
	
	void OnDisable() {
		if (stopOnDisable && audio!= null && audio.isPlaying){
			audio.Stop();
		}
		if (destroyOnDisable){
			DestroyThis();
		}

	}

	/// <summary>
	/// Restarting Wait2Play means a second trigger during the wait resets the delay instead of
	/// queuing another play.
	/// </summary>
	void TryToPlay(TriggerMode triggeredMode) {
		if (triggeredMode == triggerMode) {
			if (previousWait>0.0f){
				StopCoroutine("Wait2Play");
				StartCoroutine("Wait2Play");
			}else{
				PlayTheSound();
			}
		}
	}
	

	IEnumerator Wait2Play(){
		yield return new WaitForSeconds(previousWait);
		PlayTheSound();
	}

	public void PlayTheSound(){
		// PlayTheSound may be called from outside before Awake has run, so Awake is run here to
		// get the AudioSource.
		if (audio == null) { // maybe the object we want to play two audos is in the same gameObject XD
			Awake();
		}
		if (audio != null) {
			// Volume is capped at 1, e.g. game volume 0.8 times volume 1.5 gives 1.0, not 1.2.
			audio.volume = Mathf.Min(GetGameVolume() * volume, 1.0f);
			audio.pitch = pitch + Random.Range(-pitchRange, pitchRange);
			if (playAudio != null && playIt) {
				if (ignorePauseInMenu){
					// PlayOneShot is used for ignorePauseInMenu, leaving audio.clip unchanged.
					audio.PlayOneShot(playAudio);
				}else{
					audio.clip = playAudio;
					audio.Play();
				}
				if (isMusic){
					if (MusicHandler.GetMusicHandler()!=null)
						MusicHandler.GetMusicHandler().AddSound(this);
				}

				// A volume curve needs the coroutine to update volume over time, so it starts even
				// when the object is not destroyed after the sound.
				if (destroyAfterSound || volumeAtTime.Length>0) {
					StartCoroutine(waitToDestroy());
				}
			}
		}
	}

	// PlaySound interface
	public void StopSound(){
		if (audio != null && audio.isPlaying) {
			audio.Stop();
		}
		StopCoroutine("Wait2Play");
	}

	// destroy the component or the gameobject (depends on the value destroyOnlyScript).
	
	IEnumerator waitToDestroy(){
		if (volumeAtTime.Length>0){
			// we wait and modify the volume
			float startTime = Time.time;
			// Loops over the clip length in real time, ignoring pitch.
			while(playingTime<playAudio.length){
				playingTime = Time.time - startTime;
				UpdateVolume();	// modify the volume depending of the actual playing time
				yield return 0;
			}	
		}else{
			// only wait for the sound duration
			yield return new WaitForSeconds(playAudio.length);
		}
		if (destroyAfterSound) DestroyThis();
	}

	// dynamic volume management
	public void UpdateVolume() {
		if (audio!=null) {
			audio.volume = Mathf.Min(GetGameVolume() * volume * GetTimeVolume(), 1.0f);
		} 
	}

	// function that retrieves the game volumes
	float GetGameVolume() {
		// The flags are checked in order, so a sound marked as both sfx and music takes the sfx
		// volume.
		if (isSfx){
			return GameConfig.Instance.SfxVolume*GameConfig.Instance.SfxMusicVolumes;
		}
		if (isMusic){
			return GameConfig.Instance.MusicVolume*GameConfig.Instance.SfxMusicVolumes;
		}
		if (isVoice){
			return GameConfig.Instance.VoiceVolume;
		}
		return 1.0f;
	}

	/// <summary>
	/// volumeAtTime holds (time, volume) pairs sorted by time. Before the first pair the volume
	/// goes from 1 toward the first volume; after the last it holds the last volume until the clip
	/// ends.
	/// </summary>
	float GetTimeVolume() {
		if (volumeAtTime.Length > 0) {
			// ok, we have to calculate the volume, Vector2 is time, volume 
			float timeLower = 0.0f;
			float timeUpper = volumeAtTime[0].x;
			float volLower = 1.0f;
			float volUpper = volumeAtTime[0].y;
			// Searches from the end for the last key before playingTime.
			for (int i=volumeAtTime.Length-1;i>=0;i--){
				if (volumeAtTime[i].x<playingTime){
					// ok, we have the two things we want to lerp
					timeLower = volumeAtTime[i].x;
					volLower = volumeAtTime[i].y;
					if (i+1<volumeAtTime.Length){
                		timeUpper = volumeAtTime[i+1].x;
                		volUpper = volumeAtTime[i+1].y;
             		}else{
                		timeUpper = playAudio.length;
                		volUpper = volLower;
             		}				
             		break;
				}
			}
            // Example: keys (1,0.5) and (3,0) at playingTime 2 give Lerp(0.5, 0, 0.5) = 0.25.
            return Mathf.Lerp(volLower, volUpper, (playingTime-timeLower)/(timeUpper-timeLower));
		}
        return 1.0f;
	}

	void DestroyThis() {
		if (destroyOnlyScript)
			Destroy(this);
		else 
			Destroy (this.gameObject);
	}

	// clean some memory for safety

	void OnDestroy () {
		if (audio != null)
			audio.clip = null;
		playAudio = null;
    }

}
