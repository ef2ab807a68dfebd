using UnityEngine;

/// <summary>
/// Goes back from a menu: Esc or the pad cancel button clicks backButton. Sub-windows and key
/// capture turn this off while they own Esc, and it also waits while the menu's animations play.
/// </summary>
public class MenuBack : MonoBehaviour {

	public GameObject backButton;

	private bool escEnabled = true;
	/// <summary>
	/// The press that opened the menu or closed a sub-window is not taken as a second back.
	/// </summary>
	private int ignoreUntilFrame;

	void OnEnable() {
		ignoreUntilFrame = Time.frameCount;
	}

	public void DisableEsc() {
		escEnabled = false;
	}

	public void EnableEsc() {
		escEnabled = true;
		ignoreUntilFrame = Time.frameCount;
	}

	/// <summary>
	/// True while any NGUI-played animation of this menu is running.
	/// </summary>
	public bool PlayingAnims() {
		foreach (ActiveAnimation anim in GetComponentsInChildren<ActiveAnimation>()) {
			if (anim.isPlaying)
				return true;
		}
		return false;
	}

	void Update() {
		if (escEnabled && Time.frameCount > ignoreUntilFrame && !PlayingAnims()
			&& (Input.GetKeyDown(KeyCode.Escape) || InputManager.CancelPadPressed())) {
			UICamera.Notify(backButton, "OnClick", null);
		}
	}
}
