/*
 * Runs the activation of one seal. It triggers the player's activate animation and waits for the
 * animator to enter that state. It then fades the rotator's material colour towards bearerColor or
 * ergoColor, picked by whether the player object is the bearer. Finally it plays a sound, stores 1
 * or 2 in state, starts the rotator and asks the manager to check its columns. GetState returns 0
 * until an activation has finished.
 */
using UnityEngine;
using System.Collections;

public class ColorChargeSeal : MonoBehaviour {

	public RuinasFolkloreManager manager;
	public Color bearerColor = Color.blue, ergoColor = Color.red;
	public float activationDuration = 1.5f;
	public rotateThis rotator;
	public AudioClip activationSound;
	public InteractArea selfTalkBox;
	private int state;
	private LevelEnemies lvlEnemies;

	public int GetState () {
		return state;
	}

	void Awake() {
		lvlEnemies = LevelEnemies.GetLevelEnemies();
	}

	void ActivateSeal () {
		StartCoroutine(ActivationCoro());
	}

	IEnumerator ActivationCoro() {
		lvlEnemies.playerInfo.SetConditionState("activate", true);

		// Waits while the activate condition is still set and the animator has not yet reached the
		// activate state, so the colour fade starts only once the animation has begun.
		while(lvlEnemies.playerInfo.IsAnimCondition("activate")
			&& !lvlEnemies.playerInfo.isInState("activate")) {
			yield return 0;
		}

		lvlEnemies.playerInfo.SetConditionState("activate", false);

		float initTime = Time.time;
		Material mat = rotator.GetComponent<Renderer>().material;
		bool isBearer = lvlEnemies.PlayerGObj == lvlEnemies.GetBearer();

		Color initColor = mat.GetColor("_Color");
		do {
			// The lerp factor is elapsed time over activationDuration; 0.75 s into a 1.5 s
			// duration gives 0.5. The loop exits on the first frame past the end, so the last
			// colour written can fall just short of the target.
			mat.SetColor("_Color", Color.Lerp(initColor, isBearer ? bearerColor : ergoColor, (Time.time - initTime)/activationDuration));
			yield return 0;
		} while(Time.time < initTime + activationDuration);

		GetComponent<AudioSource>().PlayOneShot(activationSound, GameConfig.Instance.SfxVolume);
		state = isBearer ? 1 : 2;
		rotator.enabled = true;
		manager.CheckColumns();
	}
}
