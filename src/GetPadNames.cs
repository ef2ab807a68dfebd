/*
 * Logs each connected joystick name with its index once at start.
 */
using UnityEngine;

public class GetPadNames : MonoBehaviour {

	// Use this for initialization
	void Start () {
		string[] padNames = Input.GetJoystickNames();
		for(int i=0;i<padNames.Length;i++)
		{
			Debug.Log("Pad "+i+" Name = "+padNames[i]);
		}
	}
}
