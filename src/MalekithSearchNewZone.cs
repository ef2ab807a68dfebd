/*
 * When an object tagged Player enters this trigger, passes the close and far teleport points,
 * their wait ranges and the two flags to the referenced MalekithIA.
 */
using UnityEngine;

public class MalekithSearchNewZone : MonoBehaviour {

	public MalekithIA malekith;
	public bool movesOnEnter = true;
	public TeleportPoint closePoint;
	public TeleportPoint farPoint;
	public Vector2 closeWaitRange;
	public Vector2 farWaitRange;
	public bool startsClose;

	void OnTriggerEnter(Collider other) {
		if ( other.tag == "Player"){
			this.malekith.SetNewSearchSpot(this.closePoint, this.farPoint, this.closeWaitRange, this.farWaitRange, this.startsClose, this.movesOnEnter);
		}
	}
}
