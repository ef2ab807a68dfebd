/*
 * Steps a platform through the animations in animNames in a loop. With triggerBySwitch set, a
 * change in the saved switch plays onTriggerActiveStartWith when it turns on and the next
 * animation in the loop when it turns off; otherwise each CheckSwitchs call moves one step on.
 * Start saves, in firstPosBlocker, whether the platform begins active. PlayAnim0 and PlayAnim1
 * jump to a fixed entry. Each request is ignored while an animation is playing.
 */
using UnityEngine;
using System.Collections;

public class NextAnimPlatformTrigger : MonoBehaviour {
	public E_PSwitchs trigger, firstPosBlocker;
	public string[] animNames;
	public bool triggerBySwitch = false;
	public AudioClip movementSound, finishSound;
	public GameObject camPos;
	
	private PersistentSwitchs Switchs;
	private AudioSource audio;
	private Animation anim;
	private MouseCamera cam;
	private LevelEnemies lvlEnemies;
	
	protected bool isActive = false;
	protected bool wasActive = false;
	protected int currAnim = 0;
	/// <summary>
	/// value is the threshold passed to GreaterThan for trigger.
	/// </summary>
	private int value = 1, firstPosTriggerValue = 1;
	
	public string onTriggerActiveStartWith = "state On";

	void Start (){
		Switchs = PersistentData.FindPersistenData().Switchs;
		cam = Camera.main.GetComponent<MouseCamera>();
		lvlEnemies = LevelEnemies.GetLevelEnemies();
		
		isActive = Switchs.GreaterThan(trigger, value);
		wasActive = isActive;
		anim = GetComponent<Animation>();
		audio = GetComponent<AudioSource>();
		foreach(string animation in animNames) {
			anim[animation].wrapMode = WrapMode.Once;
		}
		
		// Saves 1 or 0 so that other switch checks can see whether the platform started away from
		// its first position.
		Switchs.SetValue(firstPosBlocker, isActive ? 1 : 0);
		if(isActive) {
			// Moves the index one step on without playing that animation. For example, with
			// [A,B,C] and the switch active, currAnim becomes 1, so the next plain step plays B.
			GetNextAnim();
			anim.Play(onTriggerActiveStartWith);
		}
	}
	
	IEnumerator PlaySoundNCamera (){
		audio.clip = movementSound;
		audio.loop = true;
		audio.volume = GameConfig.Instance.SfxVolume;
		audio.Play();
		if(camPos != null) {
			lvlEnemies.StopControl();
			cam.GetCameraControl();
			cam.transform.position = camPos.transform.position;
			cam.transform.rotation = camPos.transform.rotation;
		}
		do {
			yield return 0;
		} while(anim.isPlaying);
		if(camPos != null) {
			cam.RestoreCameraControl();
			lvlEnemies.RestoreControl();
			Destroy(camPos);
		}
		StopAudio();
		audio.loop = false;
		audio.PlayOneShot(finishSound);
	}
	
	void StopAudio (){
		if(audio != null && audio.isPlaying) {
			audio.Stop();
		}
	}
	
	void CheckSwitchs (){
		// Calls that arrive while an animation is running are dropped, not queued.
		if(!anim.isPlaying) {
			if(triggerBySwitch) {
				isActive = Switchs.GreaterThan(trigger, value);
				if(isActive != wasActive) {
					if(isActive) {
						anim.Play(onTriggerActiveStartWith);
					} else {
						anim.Play(GetNextAnim());
					}
					StartCoroutine(PlaySoundNCamera());
					wasActive = isActive;
				}
			} else {
				anim.Play(GetNextAnim());
				StartCoroutine(PlaySoundNCamera());
			}
		}
	}
	
	/// <summary>
	/// Returns the entry at currAnim and then moves the index on, wrapping round. For example, with
	/// three entries and currAnim 2, it returns animNames[2] and resets currAnim to 0.
	/// </summary>
	string GetNextAnim (){
		string animToReturn = animNames[currAnim];
		currAnim++;
		if(currAnim >= animNames.Length) {
			currAnim = 0;
		}
		return animToReturn;
	}
	
	void PlayAnim0 (){
		if(!anim.isPlaying) {
			anim.Play(animNames[0]);
			// The next step goes to entry 1, or back to 0 when there is only one animation.
			currAnim = 1;
			if(currAnim >= animNames.Length) {
				currAnim = 0;
			}
			StartCoroutine(PlaySoundNCamera());
		}
	}
	
	void PlayAnim1 (){
		if(!anim.isPlaying) {
			// Needs at least two entries in animNames.
			anim.Play(animNames[1]);
			currAnim = 2;
			if(currAnim >= animNames.Length) {
				currAnim = 0;
			}
			StartCoroutine(PlaySoundNCamera());
		}
	}

	void OnDrawGizmos (){// just to signalize where the camera is set to be placed with the cameraPosition
		if(camPos != null) {
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(camPos.transform.position, 1f);
			Gizmos.DrawRay(camPos.transform.position, camPos.transform.forward * 50f);
		}
	}
}
