/*
 * Runs a timed intro by counting down totalDuration and timeToFadeSound every frame. After the
 * fade point it lowers the global audio volume to zero over fadeDuration. On timeout, or on Escape
 * or pad cancel, it stops the sound, stores logoStateNeeded as LogoState and enters the next scene
 * once.
 */
using UnityEngine;

public class IntroManager : MonoBehaviour {
	public ChangeScene nextLevel;
	public PlaySound soundPlayed;
	public float totalDuration = 84;
	public float timeToFadeSound = 82.5f, fadeDuration = 1.5f;
	public int logoStateNeeded;
	bool endReached = false, canSkip = true;
	private PersistentData pData;
	
	// Use this for initialization
	void Awake () {
		pData = PersistentData.FindPersistenData();
		pData.SetCursorVisibility(false);
		// The volume is global, and this script leaves it at 0 after a fade or a skip, so it is
		// reset here.
		AudioListener.volume = 1f;
	}
	
	// Update is called once per frame
	void Update () {
		if(!endReached) {
			bool forceSkip = canSkip && (Input.GetKeyDown(KeyCode.Escape) || InputManager.CancelPadPressed());
			
			totalDuration -= Time.deltaTime;
			timeToFadeSound -= Time.deltaTime;

			if (forceSkip) {
				AudioListener.volume = 0f;
			} else if (timeToFadeSound < 0f) {
				// At 0.75 s past the fade point with fadeDuration 1.5, the volume is 0.5; Lerp
				// clamps, so it stays 0 after 1.5 s.
				AudioListener.volume = Mathf.Lerp(1f, 0f, (Mathf.Abs(timeToFadeSound)/fadeDuration));
			}

			if (totalDuration < 0 || forceSkip) {
				endReached = true;
				if (soundPlayed != null) {
					soundPlayed.StopSound();
				}
				pData.LogoState = logoStateNeeded;
				nextLevel.ForceEnter();
			}
		}
	}
}
