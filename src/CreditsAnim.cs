/*
 * Plays the credits animation and lets attack or jump speed it up eightfold. It leaves when the
 * animation stops, when the optional time limit passes, or when cancel or Escape is pressed. It
 * then enters lastScene if the true-ending switch is active, and saveAfterCredits otherwise.
 */
using UnityEngine;
using System.Collections;

public class CreditsAnim : MonoBehaviour {

	public Animation creditsAnim;

	public ChangeScene saveAfterCredits, lastScene;

	public float exitByTime = -1f;

	private PersistentData pData;

	void Start () {
		pData = PersistentData.FindPersistenData();

		if (creditsAnim != null) {
			creditsAnim.Play();
		}

		StartCoroutine(WaitForAnim());
	}

	IEnumerator WaitForAnim () {
		float startsAt = Time.time;

		do {
			if (creditsAnim != null) {
				creditsAnim[creditsAnim.clip.name].speed = (FastForwardInput() ? 8f : 1f);
			}

			yield return 0;
		} while (!(creditsAnim != null && creditsAnim.isPlaying == false)
			&& !(exitByTime >= 0f && Time.time >= (startsAt+exitByTime))
			&& !InputManager.CancelPadPressed()
			&& !Input.GetKeyDown(KeyCode.Escape));

		if (pData.Switchs.IsActive(E_PSwitchs.ENDING_TRUE)) {
			lastScene.ForceEnter();
		} else {
			saveAfterCredits.ForceEnter();
		}
	}

	bool FastForwardInput () {
		return pData.GetKey("attack") || pData.GetKey("jump");
	}
}
