/*
 * Turns a chosen key into press and click messages on this object while no input field has focus.
 */
using UnityEngine;

[AddComponentMenu("Game/UI/Button Key Binding")]
public class UIButtonKeyBinding : MonoBehaviour
{
	public KeyCode keyCode;

	void Update ()
	{
		if (!UICamera.inputHasFocus)
		{
			if (keyCode == KeyCode.None) return;
			if (Input.GetKeyDown(keyCode)) SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			// Releasing the key sends both the unpress and the click.
			if (Input.GetKeyUp(keyCode))
			{
				SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
