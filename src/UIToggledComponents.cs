/*
 * Enables or disables listed components whenever the sibling UIToggle changes: the activate list
 * follows the toggle's value and the deactivate list its opposite.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/Interaction/Toggled Components")]
[RequireComponent(typeof(UIToggle))]
public class UIToggledComponents : MonoBehaviour
{
	[HideInInspector][SerializeField] MonoBehaviour target = null;
	[HideInInspector][SerializeField] bool inverse = false;
	public List<MonoBehaviour> activate;
	public List<MonoBehaviour> deactivate;

	void Awake ()
	{
		// A single serialized target is moved into one list, deactivate when inverse is set, only
		// if both lists are empty; otherwise it is dropped.
		if (target != null)
	    {
            if(activate.Count == 0 && deactivate.Count == 0)
            {
                if(inverse)
                {
                    deactivate.Add(target);
                }
                else
                {
                    activate.Add(target);
                }
            }
            else
            {
                target = null;
            }
		}

		UIToggle toggle = GetComponent<UIToggle>();
		EventDelegate.Add(toggle.onChange, Toggle);
	}

	public void Toggle ()
	{
		// Does nothing while this component is disabled; UIToggle.current is the toggle that
		// raised the change.
		if (enabled) {
			for (int i = 0; i < activate.Count; ++i)
			{
				MonoBehaviour comp = activate[i];
				comp.enabled = UIToggle.current.value;
			}
			
			for (int i = 0; i < deactivate.Count; ++i)
			{
				MonoBehaviour comp = deactivate[i];
				comp.enabled = !UIToggle.current.value;
			}
		}
	}
}
