using UnityEngine;

/// <summary>
/// Attaching this script to a panel allows drag&drop items to be dropped onto it.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Drag and Drop Container")]
public class UIDragDropContainer : MonoBehaviour
{
	public Transform reparentTarget;

	protected virtual void Start ()
	{
		// Without a target, dropped items are reparented to this container itself.
		if (reparentTarget == null) reparentTarget = transform;
	}
}
