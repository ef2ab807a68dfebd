/*
 * Supplies footstep and dodge clips through an index found by tag. hasAsignedTag turns a tag into
 * an index in soundTags, and that index selects the clip in soundClips or dodgeClips.
 * GetStepSoundManager caches the first instance it finds in the scene.
 */
using UnityEngine;

public class StepSoundManager : MonoBehaviour{
	public AudioClip defaultClip;
	public AudioClip[] soundClips;
	public AudioClip[] dodgeClips;
	public string[] soundTags;
	
	public static StepSoundManager Instance;
	
	public static StepSoundManager GetStepSoundManager() {
		if(Instance == null) { 	
			Instance = FindObjectOfType(typeof(StepSoundManager)) as StepSoundManager;
		}
		return Instance;
	}
	
	/// <summary>
	/// Returns the first matching position, so with duplicate tags the earlier one wins; -1 means
	/// the tag is not listed.
	/// </summary>
	public int hasAsignedTag(string newTag){
		for(int i=0; i<soundTags.Length; i++){
			string tag = soundTags[i];
			if (tag == newTag)
				return i;
			}
		return -1;
		}
	
	public AudioClip GetAudioClip(int index) {
		// An index of -1 or one out of range falls back to defaultClip.
		if(index >= 0 && index < soundClips.Length) {
			return soundClips[index];
		} else {
			return defaultClip;
		}
	}
	
	public AudioClip GetDodgeClip(int index) {
		if(index >= 0 && index < dodgeClips.Length) {
			return dodgeClips[index];
		}
		// Unlike step sounds, an index that is out of range has no default and returns null.
		return null;
	}
}
