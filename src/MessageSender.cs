/*
 * Sends the named message to target each time the key is first pressed, and draws a 5-pixel point
 * texture centred on screen.
 */
using UnityEngine;

public class MessageSender : MonoBehaviour {

	public GameObject target;

	public string msg = string.Empty;

	public KeyCode key = KeyCode.Q;

	private Texture2D point;
	private float pointWidth = 5.0f;

	void Start () {
		point = (Texture2D)Resources.Load("Textures/point");
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(key)) {
			target.SendMessage(msg);
		}
	}

	void OnGUI() {
		GUI.DrawTexture(new Rect(Screen.width/2f - (pointWidth / 2), Screen.height/2f - (pointWidth/2), pointWidth, pointWidth),point, ScaleMode.StretchToFill);
	}
}
