/*
 * Spins the object every frame around the world left axis or the world up axis, by fAngularSpeed
 * scaled by frame time.
 */
using UnityEngine;

public class ClosedAreaAnimation : MonoBehaviour
{
	public float fAngularSpeed = 0.8f;
	public bool bRotLeft = true;

	private void Start()
	{
	}

	private void Update()
	{
		if (bRotLeft)
		{
			base.transform.RotateAround(Vector3.left, fAngularSpeed * Time.deltaTime);
		}
		else
		{
			base.transform.RotateAround(Vector3.up, fAngularSpeed * Time.deltaTime);
		}
	}
}
