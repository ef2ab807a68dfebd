/*
 * Each frame puts the main camera distanceToObject away from rotateAroundObject, along the
 * direction toward playerPos and altura above the player, aims it at a point altura above the
 * object, and logs an error.
 */
using UnityEngine;

public class RotateAroundCamera : MonoBehaviour 
{
	public Transform rotateAroundObject;
	public Transform playerPos;
	public float distanceToObject = 15;
	public float altura = 3.5f;
	Camera cam;
	// Use this for initialization
	void Start () 
	{
		cam = Camera.main;
	}
	
	// Update is called once per frame
	void Update () 
	{
        Debug.LogError("El script RotateAroundCamera esta siendo usado por el game object " + gameObject + ", pero no esta preparado para el cambio entre ergo y la portadora, arreglalo!!!");
        Vector3 pos = (playerPos.position - rotateAroundObject.position).normalized * distanceToObject + rotateAroundObject.position;
		pos.y = playerPos.position.y + altura;
		cam.transform.position = pos;
		
		cam.transform.LookAt(rotateAroundObject.position + new Vector3(0,altura,0));
	}
}
