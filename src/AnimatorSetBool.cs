using UnityEngine;

/// <summary>
/// Trigger area that sets a bool of an animator while the player is inside (an NPC shows itself
/// as the player comes near) and clears it when the player leaves.
/// </summary>
public class AnimatorSetBool : MonoBehaviour {

	public Animator animator;
	public string boolName = "visible";

	private bool blocked;

	void OnTriggerEnter(Collider other) {
		if (other.tag == "Player")
			SetBool();
	}

	void OnTriggerExit(Collider other) {
		if (other.tag == "Player")
			ForceExit();
	}

	/// <summary>
	/// Does nothing once ExitAndBlock has run.
	/// </summary>
	public void SetBool() {
		if (!blocked)
			animator.SetBool(boolName, true);
	}

	public void ForceExit() {
		animator.SetBool(boolName, false);
	}

	/// <summary>
	/// Clears the bool for good: later entries no longer set it.
	/// </summary>
	public void ExitAndBlock() {
		blocked = true;
		ForceExit();
	}
}
