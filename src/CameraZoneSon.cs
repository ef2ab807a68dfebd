/*
 * Forwards every trigger entry on this collider to its parent's OnChildrenEnter, passing the
 * collider.
 */
using UnityEngine;

public class CameraZoneSon : MonoBehaviour {

    void OnTriggerEnter(Collider c)
    {
        transform.parent.SendMessage("OnChildrenEnter", c);
    }
}
