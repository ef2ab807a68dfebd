/*
 * Editor-only marker that draws a green wire sphere of allowedDistance around the object.
 */
using UnityEngine;

public class RestZone : MonoBehaviour {
	public float	allowedDistance = 5.0f;

	public void OnDrawGizmos(){
		Vector3 center = this.transform.position;
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(center, allowedDistance);	
	}

}
