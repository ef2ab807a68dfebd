/*
 * Shows a tutorial text once the referenced talk box stops being in use. It checks every frame and
 * then waits previousWait seconds when that is positive.
 */
using UnityEngine;
using System.Collections;

public class TutorialDoubleJump : MonoBehaviour {
	public InteractArea refTalkbox;
	public float previousWait;
	public TutorialText tutorial;
	
	private void ShowDoubleJump() {
		StartCoroutine(ShowTutorial());
	}
	IEnumerator ShowTutorial() {
		while (refTalkbox.UsingItem) {
			yield return 0;
		}
		if (previousWait > 0f)
			yield return new WaitForSeconds(previousWait);
		tutorial.ForceEnter();
	}
	
}
