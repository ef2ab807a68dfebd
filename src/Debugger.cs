/*
 * Appends lines to the label of the most recently awoken instance; Log does nothing while no
 * instance or label is set.
 */
using UnityEngine;

public class Debugger : MonoBehaviour {
	public UILabel label;
	private static Debugger instance;
	void Awake () {
		instance = this;
	}

	public static void Log (string text) {
		if (instance != null && instance.label != null) {
			instance.label.text += text + '\n';
		}
	}
}
