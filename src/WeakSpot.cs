using UnityEngine;

/// <summary>
/// A hittable and lockable point on an enemy body. A hit on its collider is passed to the body's
/// CommandController marked as coming from this spot, which WeakSpotHit needs when the body
/// takes damage only through its weak spots.
/// </summary>
public class WeakSpot : MonoBehaviour {

	public bool blockedSpot;
	public GameObject bodyGob;
	/// <summary>
	/// Compared between the spots of one enemy when choosing a lock-on target.
	/// </summary>
	public int priority;
	/// <summary>
	/// Material slot flashed when this spot is hit; a negative value flashes them all.
	/// </summary>
	public int rimMaterialOnHit = -1;
	/// <summary>
	/// Where the lock-on marker goes; null uses the spot's own position.
	/// </summary>
	public Transform targetPos;

	/// <summary>
	/// The attack's DamageInfo is shared by every target it hits, so a copy carries the spot.
	/// </summary>
	void ApplyDamage(DamageInfo dmInfo)
	{
		DamageInfo spotInfo = new DamageInfo(ref dmInfo);
		spotInfo.fromWeakPoint = this;
		bodyGob.GetComponent<CommandController>().WeakSpotDamage(spotInfo);
	}
}
