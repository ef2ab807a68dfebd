using UnityEngine;

public class FollowModel : MonoBehaviour {

	public Transform target;

	// Update is called once per frame
	void Update () {
		// Copies position only; rotation is left alone.
		transform.position = target.transform.position;
	}
}
