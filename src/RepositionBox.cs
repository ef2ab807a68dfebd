/*
 * Trigger volume that sends entering objects tagged Enemy a MsgRepositionBox message carrying
 * eRepositionType, and sends NULL when they leave; a receiver is optional. Editor gizmos show an
 * icon for NULL, RIGHT or LEFT plus a coloured box.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class RepositionBox : MonoBehaviour {

    public enum RepositionType {NULL, LEFT, RIGHT, UP, DOWN};
    public RepositionType eRepositionType;

    public Color gizmoColor;
    
    public class MsgParam
    {
        public RepositionType type;
        public MsgParam(RepositionType init) { type = init; }
    }

    public void Start()
    {
        // Forces the required collider into trigger mode so OnTriggerEnter and OnTriggerExit fire.
        GetComponent<Collider>().isTrigger = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Enemy"))
            return;

        other.gameObject.SendMessage("MsgRepositionBox", eRepositionType, SendMessageOptions.DontRequireReceiver);
    }

    private void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Enemy"))
            return;

        other.gameObject.SendMessage("MsgRepositionBox", RepositionType.NULL, SendMessageOptions.DontRequireReceiver);
    }

    private void OnDrawGizmosSelected()
    {
        if (this.eRepositionType == RepositionType.NULL)
            Gizmos.DrawIcon(transform.position, "zona cerrada prohibido.psd");
        else if (eRepositionType == RepositionType.RIGHT)
            Gizmos.DrawIcon(transform.position, "zona cerrada derecha.psd");
        else if (eRepositionType == RepositionType.LEFT)
            Gizmos.DrawIcon(transform.position, "zona cerrada izquierda.psd");
        // Drawing a unit cube in local space shows it with the object's position, rotation and
        // scale; resetting the matrix keeps later gizmos in world space.
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = gizmoColor;
        Gizmos.DrawCube(Vector3.zero, Vector3.one);
        Gizmos.matrix = Matrix4x4.identity;
    }
}
