/*
 * Moves a platform between two animation states to follow a saved switch. Start plays the state
 * that matches the switch and records it, and later CheckSwitchs calls (for example, messages sent
 * by switch objects) play the other state only when the switch has changed. PlaySoundNCamera loops
 * the movement sound while the animation runs. When camPos is set, it also takes over the camera,
 * player control and pause until the animation ends.
 */
using UnityEngine;
using System.Collections;

public class DualAnimPlatformTrigger : MonoBehaviour {
	public E_PSwitchs trigger;
	public string stateOn = "UpAnim", stateOff = "DownAnim";
	public AudioClip movementSound, finishSound;
	public GameObject camPos;
	
	protected bool isActive = false;
	protected bool wasActive = false;
	
	private PersistentSwitchs Switchs;
	private MouseCamera cam;
	private LevelEnemies lvlEnemies;

	void Start (){
		Switchs = PersistentData.FindPersistenData().Switchs;
		cam = Camera.main.GetComponent<MouseCamera>();
		lvlEnemies = LevelEnemies.GetLevelEnemies();
		
		isActive = Switchs.IsActive(trigger);
		// Recording the current state means the CheckSwitchs call at the end of Start finds no
		// change and plays no sound.
		wasActive = isActive;
		GetComponent<Animation>()[stateOn].wrapMode = WrapMode.Once;
		GetComponent<Animation>()[stateOff].wrapMode = WrapMode.Once;
		string stateShouldPlay = isActive ? stateOn : stateOff;
		GetComponent<Animation>().Play(stateShouldPlay);
		CheckSwitchs();
	}
	
	IEnumerator PlaySoundNCamera (){
		GetComponent<AudioSource>().clip = movementSound;
		GetComponent<AudioSource>().loop = true;
		GetComponent<AudioSource>().volume = GameConfig.Instance.SfxVolume;
		GetComponent<AudioSource>().Play();
		
		if(camPos != null) {
			lvlEnemies.StopControl();
			lvlEnemies.DisablePause();
			cam.GetCameraControl();
			cam.transform.position = camPos.transform.position;
			cam.transform.rotation = camPos.transform.rotation;
		}
		// Waits at least one frame so that isPlaying reflects the animation that has just started.
		do {
			yield return 0;
		} while(GetComponent<Animation>().isPlaying);
		if(camPos != null) {
			cam.RestoreCameraControl();
			lvlEnemies.EnablePause();
			lvlEnemies.RestoreControl();
			// camPos is destroyed after use, so later movements run without the camera cut.
			Destroy(camPos);
		}
		GetComponent<AudioSource>().Stop();
		GetComponent<AudioSource>().loop = false;
		// The finish sound plays once, after the looping movement sound has stopped.
		GetComponent<AudioSource>().PlayOneShot(finishSound);
	}
	
	void CheckSwitchs (){
		isActive = Switchs.IsActive(trigger);
		if(isActive != wasActive) {
			if(isActive) {
				GetComponent<Animation>().Play(stateOn);
			} else {
				GetComponent<Animation>().Play(stateOff);
			}
			StartCoroutine(PlaySoundNCamera());
			wasActive = isActive;
		}
	}

	void OnDrawGizmos (){ // just to signalize where the camera is set to be placed with the cameraPosition
		if(camPos != null) {
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(camPos.transform.position, 1f);
			Gizmos.DrawRay(camPos.transform.position, camPos.transform.forward * 50f);
		}
	}
}
