using UnityEngine;

/// <summary>
/// Turns its object every frame by speed, in degrees per second around each local axis.
/// </summary>
public class rotateThis : MonoBehaviour {

	public Vector3 speed = new Vector3(0f, 90f, 0f);

	void Update() {
		transform.Rotate(speed * Time.deltaTime);
	}
}
