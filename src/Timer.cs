/*
 * Runs a countdown shown by a clock sprite whose fill goes from 0 to 1 over duration seconds.
 * StartTiming launches the coroutine, which first sends an optional start message. It ends early
 * if ObjectiveCompleted sets objective; otherwise it sends the finish message when time runs out.
 */
using UnityEngine;
using System.Collections;

public class Timer : MonoBehaviour {
    public float duration = 60f;
    public bool resetObjectiveOnRestart;
    public GameObject clock;
    public UISprite clockTimer;
    public string OnStartMsg = string.Empty;
    public GameObject OnStartTarget;
    public string OnFinishMsg = string.Empty;
    public GameObject OnFinishTarget;
    /// <summary>
    /// Once true, it ends the running countdown on the next frame and blocks later StartTiming
    /// calls unless resetObjectiveOnRestart clears it.
    /// </summary>
    bool objective = false;

    public SelloDesaparece[] sellos;
    public void StartTiming() {
        if (resetObjectiveOnRestart)
            objective = false;
        if (!objective)
            StartCoroutine("TimeCoro");
    }

    IEnumerator TimeCoro() {
        float startTime = Time.time;
        clockTimer.fillAmount = 0f;
        clock.SetActive(true);
        if (!string.IsNullOrEmpty(OnStartMsg) && OnStartTarget != null) {
            OnStartTarget.SetActive(true);
            OnStartTarget.SendMessage(OnStartMsg);
        }
        while (!objective && Time.time < startTime + duration) {
            yield return 0;
            // Example: with duration 60 and 15 seconds elapsed, fillAmount is 0.25.
            clockTimer.fillAmount = (Time.time - startTime) / duration;
        }
        clock.SetActive(false);
        if (!objective && !string.IsNullOrEmpty(OnFinishMsg) && OnFinishTarget != null) {
            OnFinishTarget.SetActive(true);
            OnFinishTarget.SendMessage(OnFinishMsg);
        }
    }

    public void ObjectiveCompleted() {
        // Only counts while the clock is shown, which is while a countdown runs.
        if (clock.activeSelf) {
            objective = true;
            foreach (SelloDesaparece sello in sellos) {
                sello.FadeOut();
            }
        }
    }
	
}
