/*
 * Plays background music on this object's AudioSource and switches between main, battle and
 * caller-supplied clips through a FadeMusic coroutine, which fades the current track to silence,
 * then starts the new clip and fades it up. The target volume is MusicVolume times the soundHalved
 * factor set by CutSound, and UpdateVolume pushes it to the source and to each PlaySound
 * registered through AddSound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MusicHandler : MonoBehaviour {
	
	public AudioClip mainTheme;
	public AudioClip battleTheme;
	
	List<PlaySound> soundsList;
	
	enum AllThemes{
		Main,
		Battle,
		Alternative
	}
	
	public static MusicHandler instance;
	
	AllThemes themeSelected;
	
	public float mainFadeIn = 1f; // seconds to lerp to new clip
	public float mainFadeOut = 1f; // seconds to lerp to zero audio
    public float mainThemeVolume = 1f;
	public float battleFadeIn = 1f; // seconds to lerp to new clip
	public float battleFadeOut = 1f; // seconds to lerp to zero audio
    public float battleThemeVolume = 1f;
    private float alternativeMusicVolume = 1f;
	
	public bool loopMusic = true;
	
	public static MusicHandler GetMusicHandler(){
		//no pot haver-hi mes d'un manager
		if(instance == null){
			instance = FindObjectOfType(typeof(MusicHandler)) as MusicHandler;
		}
		return instance;
	}
	
	void Start () {
		if(soundsList == null){
			soundsList = new List<PlaySound>();
		}
		GetComponent<AudioSource>().bypassReverbZones = true;
		GetComponent<AudioSource>().clip = mainTheme; // set the main theme
		themeSelected = AllThemes.Main; // we are asuming we are in the main theme
		// The starting main theme records its own fade-out time here, because FadeMusic fades the
		// playing clip out over this value.
		currFadeOutDuration = mainFadeOut; // the fadeout of the theme that is playing now
        GetComponent<AudioSource>().volume = Mathf.Min(MusicVolume(), 1f);
		GetComponent<AudioSource>().Play();
	}
	
	public void SetBattleTheme(){
		// Calls made while the battle theme is already selected do nothing, so a fade that is
		// running is not restarted.
		if(themeSelected != AllThemes.Battle){
			loopMusic = true;
			themeSelected = AllThemes.Battle;
			// Stopping by name works because FadeMusic is always started by name, and the new fade
			// continues from whatever volume the interrupted one reached.
			StopCoroutine("FadeMusic");
			StartCoroutine("FadeMusic", new MusicInfo(battleTheme, battleFadeIn, battleFadeOut));
		}
	}
	
	public void SetMainTheme(){
		if(themeSelected != AllThemes.Main){
			loopMusic = true;
			themeSelected = AllThemes.Main;
			StopCoroutine("FadeMusic");
			StartCoroutine("FadeMusic", new MusicInfo(mainTheme, mainFadeIn, mainFadeOut));
		}
	}
	
	public void SetMusic(AudioClip newClip, float volume){
		// This method has no guard like the theme setters, so each call restarts the fade, and
		// loopMusic keeps its current value.
		themeSelected = AllThemes.Alternative;
        alternativeMusicVolume = volume;
        StopCoroutine("FadeMusic");
        StartCoroutine("FadeMusic", new MusicInfo(newClip, 0.5f, 0.5f));
	}
	
	private class MusicInfo{
		public AudioClip newClip;
		public float fadeInDuration = 1;
		public float fadeOutDuration = 1;
		public MusicInfo(AudioClip clip, float fadeIn, float fadeOut){
			newClip = clip;
			fadeInDuration = fadeIn;
			fadeOutDuration = fadeOut;
		}
	}
	
	private float currFadeOutDuration = 1f;
    private float soundHalved = 1f;
	/// <summary>
	/// Lerping from the current volume with a growing t reaches exactly 0 once t hits 1, which is
	/// after currFadeOutDuration seconds. Switching from main to battle fades out over mainFadeOut
	/// and fades in over battleFadeIn, then stores battleFadeOut for the next switch.
	/// </summary>
	IEnumerator FadeMusic(MusicInfo music){
		//busquem zero utilitzant el temps desitjat
		float startTime = Time.time;
		AudioSource audio = GetComponent<AudioSource>();
		while(audio.volume != 0f){
			audio.volume = Mathf.Lerp(audio.volume, 0f, (Time.time - startTime) / currFadeOutDuration);
			yield return 0;
		}
		
		//un cop el so actual es a zero i el existent és vàlid, comencem a pujar-lo
		if(music.newClip != null){
			audio.clip = music.newClip;
			currFadeOutDuration = music.fadeOutDuration;
			audio.loop = loopMusic;
			audio.Play();
			startTime = Time.time;
            float targetVolume = Mathf.Min(MusicVolume() * soundHalved, 1f);
			while(audio.volume != targetVolume){
				audio.volume = Mathf.Lerp(audio.volume, targetVolume, (Time.time - startTime) / music.fadeInDuration);
				yield return 0;
                // The target is recomputed every frame, so volume settings changed mid-fade are
                // followed, and the loop exits once t reaches 1.
                targetVolume = Mathf.Min(MusicVolume() * soundHalved, 1f);
			}
		}
	}

    private float MusicVolume()
    {
        float themeVolume = 1f;
        if(themeSelected == AllThemes.Main)
        {
            themeVolume = mainThemeVolume;
        }
        else if (themeSelected == AllThemes.Battle)
        {
            themeVolume = battleThemeVolume;
        }
        else if (themeSelected == AllThemes.Alternative)
        {
            themeVolume = alternativeMusicVolume;
        }
        // Music 0.8, sfx/music 0.5 and theme volume 1 give 0.4, and callers clamp the product to
        // at most 1.
        return GameConfig.Instance.MusicVolume * GameConfig.Instance.SfxMusicVolumes * themeVolume;
    }
	
	//Fadeout de totes les fonts de so:
	public void FadeOutLevel(){
		StartCoroutine(FadeSound());
	}
	
    IEnumerator FadeSound()
    {
        // Real time keeps the fade advancing while Time.timeScale is 0, and the global listener
        // volume falls linearly from 1 to 0, for example to 0.5 after 0.25 s.
        float startTime = Time.realtimeSinceStartup;
        const float duration = 0.5f;//seconds
        float lerpTime;
        while (AudioListener.volume > 0)
        {
            lerpTime = (Time.realtimeSinceStartup - startTime) / duration;
            AudioListener.volume = Mathf.Max(1 - lerpTime, 0);
            yield return 0f;
        }
    }
	
	public void CutSound(float newVolume){
        soundHalved = newVolume;
        UpdateVolume();
	}

    public void UpdateVolume()
    {
        GetComponent<AudioSource>().volume = Mathf.Min(MusicVolume() * soundHalved, 1f);
        foreach (PlaySound sound in soundsList)
        {
            if (sound != null)
            {
                sound.UpdateVolume();
            }
        }
    }
	
	public void StopMusic(){
		GetComponent<AudioSource>().Stop();
		GetComponent<AudioSource>().clip = null;
	}
	
	public void AddSound(PlaySound sound){
		// The list is created lazily because sounds may register before Start runs, and null or
		// duplicate sounds are ignored.
		if(soundsList == null){
			soundsList = new List<PlaySound>();
		}
		if(sound != null && !soundsList.Contains(sound)){
			soundsList.Add(sound);
		}
	}
}
