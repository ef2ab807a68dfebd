using UnityEngine;
using System.Collections;

/// <summary>
/// Fades a UI element and, once it is done, sends finishMessage to target (the main menu's
/// StartGame buttons use OnSelect to start or continue the game).
/// </summary>
public class UIFade : MonoBehaviour {

	public UIRect fadeWidget;
	public float finalAlpha = 1f;
	public float duration = 0.5f;
	public GameObject target;
	public string finishMessage = "OnSelect";

	public void SendFinishMessage() {
		StartCoroutine(FadeAndNotify());
	}

	/// <summary>
	/// Real time, so the fade also runs while the time scale is 0.
	/// </summary>
	IEnumerator FadeAndNotify() {
		float startAt = Time.realtimeSinceStartup;
		float startAlpha = fadeWidget.alpha;
		while (Time.realtimeSinceStartup < startAt + duration) {
			fadeWidget.alpha = Mathf.Lerp(startAlpha, finalAlpha, (Time.realtimeSinceStartup - startAt) / duration);
			yield return 0;
		}
		fadeWidget.alpha = finalAlpha;

		target.SendMessage(finishMessage, SendMessageOptions.DontRequireReceiver);
	}
}
