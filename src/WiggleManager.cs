using UnityEngine;
using System.Collections;

public class WiggleManager : MonoBehaviour {
	public GameObject[] allWiggleMods;		//All wiggle spots
	public float detectionDistance = 25f;	//Max distance for wiggle

	private float minAmplitud;				//Set amplitud to this value iff not near a wiggle spot
	private float maxAmplitud = 0.01f;		//Max amplitude (when close to a wiggle spot)

	LevelEnemies lvlEnemies;
	PP_Wiggle wiggleEffect;				//Wiggle just one! XD

	// Called once on startup
	void Start () {
		//Find player
		lvlEnemies = LevelEnemies.GetLevelEnemies();

		//Find camera wiggle
		wiggleEffect = Camera.main.GetComponent<PP_Wiggle>();
	}
	
	// Update is called once per frame
	void Update () {
		// Starting at detectionDistance means only spots strictly closer count; if none is closer,
		// SetWiggleBasedOnDistance receives detectionDistance and switches the effect off.
		float minDistance = detectionDistance;

		//Search all wiggle objects, remember the closest one
		foreach (GameObject wiggle in allWiggleMods) {
			if (wiggle != null) {
				float currDistance = Vector3.Distance (wiggle.transform.position, lvlEnemies.PlayerGObj.transform.position);
				// Inactive spots are skipped even though their distance is measured.
				if (wiggle.activeSelf && currDistance < minDistance) {
					minDistance = currDistance;
				}
			}
		}

		//Update wiggle amplitude based on distance (or do nothing if currently fading out)
		if (fadingOut) {
			// While a fade runs, its value overrides the distance result, and the effect's enabled
			// state stays as it was.
			wiggleEffect.amplitude = fadingValue;
		} else {
			SetWiggleBasedOnDistance (minDistance);
		}
	}

	// Adjust the wiggle shake based on distance
	public void SetWiggleBasedOnDistance(float distance) {
		// minAmplitud keeps its default of 0, so at distance 5 of 25 the factor is (25-5)/25 = 0.8
		// and the amplitude is 0.8 * 0.01 = 0.008.
		if (distance < detectionDistance) {
			wiggleEffect.enabled = true;

			//Lerp is not the best name ... it's a value between the two provided
			wiggleEffect.amplitude = Mathf.Lerp (minAmplitud, maxAmplitud, (detectionDistance - distance) / detectionDistance);
		} else {
			wiggleEffect.amplitude = minAmplitud;
			wiggleEffect.enabled = false;
		}
	}


	//Fade-out control
	float fadingValue;
	bool fadingOut = false;
	// Starts a coroutine for fading out
	public void FadeOut (float duration) {

		//make sure it's not already fading out
		if (!fadingOut) {
			// A call made during a running fade is dropped, including its duration.
			StartCoroutine (FadeOutEffect (duration));
		}
	}

	// Returns an IEnumerator for other methods to use
	IEnumerator FadeOutEffect(float fadeDuration) {
		float startingValue = wiggleEffect.amplitude;
		float startAt = Time.time;

		//Remeber the current value
		fadingValue = startingValue;

		//Start fadingout
		fadingOut = true;
		// The do-while always yields at least one frame before the value is updated.
		do {
			//Just wait to next frame
			yield return 0;

			//Lerp the value back to zero
			fadingValue = Mathf.Lerp (startingValue, 0, (Time.time - startAt) / fadeDuration);

		} while (Time.time < startAt + fadeDuration);

		//Fix it so it's zero and stop fading out
		fadingValue = 0;
		// From the next frame Update goes back to distance-based amplitude, so the shake returns
		// if the player is still near a spot.
		fadingOut = false;
	}
}
