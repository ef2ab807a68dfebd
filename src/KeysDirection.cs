using UnityEngine;

/// <summary>
/// Component attached to every keyTrigger in the Game Menu for the keys. It connects to another key to determine
/// the direction of the key pressed to focus.
/// </summary>
public class KeysDirection : MonoBehaviour {

    public KeysDirection up, right, down, left, upright, upleft, downright, downleft;

	private void OnClick()
	{
		// Clicking a key trigger also selects it, so directional focus moves from here.
		UICamera.Notify(gameObject, "OnSelect", true); 
	}
}
