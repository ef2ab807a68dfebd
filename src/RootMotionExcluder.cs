/*
 * Trigger volume that, while the player's RootMotion is inside, adds its stop flags so root motion
 * cannot push the player in the chosen direction, and removes them on exit. In the editor it draws
 * an icon for the stop type and a cube matching its transform.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class RootMotionExcluder : MonoBehaviour
{
	public RootMotion.RootMotionStopType eStopType = RootMotion.RootMotionStopType.BOTH;
	protected RootMotion rootMotionPlayer;
	
	public Color gizmoColor;
	
	public void Start()
	{
		// The player is found once at Start, by the Player tag.
		this.rootMotionPlayer = GameObject.FindWithTag("Player").GetComponent(typeof(RootMotion)) as RootMotion;
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject == this.rootMotionPlayer.gameObject)
		{
			this.rootMotionPlayer.EnterExcluder(eStopType);
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (other.gameObject == this.rootMotionPlayer.gameObject)
		{
			this.rootMotionPlayer.ExitExcluder(eStopType);
		}
	}

    void OnDrawGizmosSelected()
	{
		if (eStopType == RootMotion.RootMotionStopType.BOTH)
		{
			Gizmos.DrawIcon(transform.position, "rootMotionExcluder_both.psd");
		} 
		else if (eStopType == RootMotion.RootMotionStopType.RIGHT)
		{
			Gizmos.DrawIcon(transform.position, "rootMotionExcluder_right.psd");
		}
		else if (eStopType == RootMotion.RootMotionStopType.LEFT)
		{
			Gizmos.DrawIcon(transform.position, "rootMotionExcluder_left.psd");
		}
		
        // Drawing a unit cube in local space makes it follow the object's position, rotation and
        // scale; the matrix is reset afterwards for other gizmos.
        Gizmos.matrix = this.transform.localToWorldMatrix;
        Gizmos.color = this.gizmoColor;
        Gizmos.DrawCube(Vector3.zero, Vector3.one);
        Gizmos.matrix = Matrix4x4.identity;
	}
}
