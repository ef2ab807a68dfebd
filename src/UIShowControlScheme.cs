/*
 * Shows or hides target according to NGUI's current control scheme, using the mouse, touch and
 * controller flags; OnEnable subscribes to scheme changes and applies the current scheme at once,
 * and OnDisable unsubscribes.
 */
using UnityEngine;

public class UIShowControlScheme : MonoBehaviour
{
	public GameObject target;
	public bool mouse = false;
	public bool touch = false;
	public bool controller = true;

	void OnEnable ()
    {
		UICamera.onSchemeChange += OnScheme;
		OnScheme();
	}

	void OnDisable () { UICamera.onSchemeChange -= OnScheme; }

	void OnScheme ()
    {
		if (target != null)
        {
			UICamera.ControlScheme scheme = UICamera.currentScheme;

			if (scheme == UICamera.ControlScheme.Mouse)
            {
				target.SetActive(mouse);
			}
            else if (scheme == UICamera.ControlScheme.Touch)
            {
				target.SetActive(touch);
			}
            else if (scheme == UICamera.ControlScheme.Controller)
            {
				target.SetActive(controller);
			}
		}
	}
}
