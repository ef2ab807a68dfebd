using UnityEngine;

/// <summary>
/// Child trigger of a character that pushes other characters out of its space. A rooted
/// character (bigBoy) cannot be pushed back, so its repeller pushes twice as hard to keep them
/// apart.
/// </summary>
public class Repeller : MonoBehaviour {

	public float repelSpeed = 5f;

	private AnimationController owner;
	private bool bigBoy;

	void Awake() {
		Transform t = transform;
		while (owner == null && t != null) {
			owner = t.GetComponent<AnimationController>();
			t = t.parent;
		}
		bigBoy = owner.bigBoy;
	}

	public void UpdateBigBoy(bool toBigBoy) {
		bigBoy = toBigBoy;
	}

	/// <summary>
	/// The push is flat and points away from this repeller; PushPosition must be sent every frame.
	/// </summary>
	void OnTriggerStay(Collider other) {
		AnimationController pushed = other.GetComponent<AnimationController>();
		if (pushed != null && pushed != owner) {
			Vector3 away = other.transform.position - transform.position;
			away.y = 0f;
			pushed.PushPosition(away.normalized * repelSpeed * (bigBoy ? 2f : 1f), owner.gameObject);
		}
	}
}
