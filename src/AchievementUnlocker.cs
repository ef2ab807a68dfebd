/*
 * Reads persistent switch state in Start, which must run before Unlock, and on Unlock reports
 * achievement progress as the count of listed switches passing their thresholds.
 */
using UnityEngine;

public class AchievementUnlocker : MonoBehaviour {

	public Achievements logro = Achievements.NONE;
	public SwitchTriggerType logroTrigger;
	public int maxSwitches = -1;
	public E_PSwitchs[] dependantSwitches;
	public int[] switchValues;
	
	private PersistentSwitchs Switchs;
	
	void Start() {
		PersistentData persistentData = PersistentData.FindPersistenData();
		Switchs = persistentData.Switchs;
		if (maxSwitches == -1) {
			// -1 means unset, e.g. three switches gives 3, none gives 1.
			maxSwitches = dependantSwitches.Length > 0 ? dependantSwitches.Length : 1;
		}
	}

	public void Unlock() {
		// With no dependant switches, progress is 1.
		int switchesCount = dependantSwitches.Length > 0 ? Mathf.Min(CountSwitches(), maxSwitches) : 1;
		Switchs.SetAchievement(logro, logroTrigger, switchesCount, maxSwitches);
	}

	private int CountSwitches() {
		int count = 0;
		for (int i = 0; i < dependantSwitches.Length; i++) {
			// Missing thresholds default to 1.
			if (Switchs.GreaterThan(dependantSwitches[i], switchValues.Length > i ? switchValues[i] : 1)) {
				count++;
			}
		}
		return count;
	}
}
