using UnityEngine;

/// <summary>
/// Used in the World Map to toggle between the transparent navigation and the full opacity one.
/// </summary>
public class OnEnableSelect : MonoBehaviour {

    public GameObject target;

	void OnEnable () {
        // Throws if target is unassigned.
        target.SendMessage("OnSelect", true);
	}
}
