using UnityEngine;

/// <summary>
/// A more broad usage of the OnEnable Send Message. The target can be a GameObject that is activated and then receiving 
/// a message. It can also send messages on disabling. It must be assigned manually, so it is extensively used
/// in NGUI buttons and become used on NGUI animations with their EventDelegates.
/// </summary>
public class OnEnableSendMessage : MonoBehaviour {

    public GameObject target;
	public GameObject disableTarget;
    public bool activateTargetIfInactive;
    public string message=string.Empty;
	public string disableMessage=string.Empty;

	void OnEnable () {

        // An unassigned target or empty message makes enabling do nothing.
        if (target && !string.IsNullOrEmpty(message))
        {
            // SendMessage does not reach an inactive object, so it may be switched on first.
            if (activateTargetIfInactive && !target.activeSelf)
                target.SetActive(true);

            target.SendMessage(message);
        }
	}

	void OnDisable () {
        // The same activation flag also applies to the disable target.
        if ( disableTarget && !string.IsNullOrEmpty(disableMessage))
        {
            if (activateTargetIfInactive && !disableTarget.activeSelf)
                disableTarget.SetActive(true);

            disableTarget.SendMessage ( disableMessage);
        }
	
	}
	
}
