/*
 * Scene marker holding specialValue and allowedDistance, which the editor draws as a green wire
 * sphere of that radius.
 */
using UnityEngine;

public class TeleportPoint : MonoBehaviour {
	public int specialValue;
	public float allowedDistance = 5;

	public void OnDrawGizmos () {
		Vector3 pos = this.transform.position;
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere (pos, allowedDistance);
	}
}
