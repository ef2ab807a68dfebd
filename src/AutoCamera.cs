/*
 * Keeps Camera.main behind a target at an offset given in the target's local space. It updates in
 * LateUpdate, so the target has already moved that frame. Start places the camera and records
 * origDistance, the length of that offset. LateUpdate pulls the camera back to that distance when
 * it falls behind, lets E and Q orbit it, and eases its yaw toward the target. Another script can
 * take over with getCameraControl, which pauses LateUpdate's work until the same object hands
 * control back through returnCameraControl.
 */
using UnityEngine;

public class AutoCamera : MonoBehaviour
{

    private Camera cam;
    public GameObject target;          //El personaje sobre el que girar la cámara
    public Vector3 distance; //La distancia inicial de la cámara
    public Quaternion cameraRotation;
    public float speed = 5f;
    public float rotationSpeed = 2.5f;
    public float stoppedCameraSpeed = 0.5f;
    private float degrees = 0f;
    private Vector3 lastDesiredPosition; 
    private Vector3 lastTargetPos;
    private float origDistance;
    private Transform fakeTransf;
    /// <summary>
    /// Set by orbiting with E or Q. While it is set, the camera is not eased back to
    /// lastDesiredPosition; it is cleared only after the keys are released and the target has
    /// moved.
    /// </summary>
    private bool rotatedCamera = false;
    private bool anotherScriptMovingCamera = false;
    private Object scriptUsingCamera;

	// Use this for initialization
	void Start ()
	{
        cam = Camera.main;
        RestorePosition();
        // TransformDirection ignores scale, so this equals distance.magnitude; for (0, 3, -4) it
        // is 5.
        origDistance = Vector3.Distance(target.transform.position, target.transform.position + target.transform.TransformDirection(distance));

	}
    //Métodos para los script que piden la cámara.
    public void getCameraControl(Object script)
    {
        scriptUsingCamera = script;
        anotherScriptMovingCamera = true;
    }
    /// <summary>
    /// Calls from any object other than the current holder are ignored, so control can't be
    /// released by a different script.
    /// </summary>
    public void returnCameraControl(Object script)
    {
        if (script == scriptUsingCamera)
        {
            anotherScriptMovingCamera = false;
        }
    }
    
    public void RestorePosition()
    {
        RestorePosition(target.transform.position + target.transform.TransformDirection(distance));
    }

    /// <summary>
    /// Snaps the camera to the target's rotation and the given position. It also resets
    /// lastDesiredPosition and lastTargetPos, so easing and the orbit reset start from here.
    /// </summary>
    public void RestorePosition(Vector3 startCameraPos)
    {
        cam.transform.rotation = target.transform.rotation;
        lastDesiredPosition = cam.transform.position = startCameraPos;
        lastTargetPos = target.transform.position;
        
    }

	// Si queremos un seguimiento más notorio de la cámara usaremos FixedUpdate en vez de Update
	void LateUpdate ()
	{
        if (!anotherScriptMovingCamera)
        {
            Vector3 desiredPosition = target.transform.position + target.transform.TransformDirection(distance);    //Queremos mirar siempre hacia el personaje
            float currDistance = Vector3.Distance(transform.position, target.transform.position);

            // E orbits at +35 and Q at -35 degrees per second around the world vertical through
            // the target. E wins when both are held.
            if (Input.GetKey(KeyCode.E))
            {
                rotatedCamera = true;
                degrees = 35f;
            }
            else if (Input.GetKey(KeyCode.Q))
            {
                rotatedCamera = true;
                degrees = -35f;
            }
            else
            {
                degrees = 0;
            }
            // When farther than the starting distance, the camera jumps to the pulled-in point
            // from goingToCam and remembers it as the resting position.
            if (origDistance < currDistance)
            {
                Vector3 goToCam = goingToCam();
                lastDesiredPosition = goToCam;
                cam.transform.position = goToCam;
                if (degrees != 0)
                {
                    cam.transform.RotateAround(target.transform.position, Vector3.up, degrees * Time.deltaTime);
                    // Orbiting keeps only the y of desiredPosition, holding the camera at the
                    // offset's height.
                    cam.transform.position = new Vector3(cam.transform.position.x, desiredPosition.y, cam.transform.position.z);
                }

                // Yaw only: the vertical difference is dropped, so the camera never pitches toward
                // the target.
                Quaternion targetRotation = Quaternion.LookRotation(new Vector3(target.transform.position.x - transform.position.x, 0, target.transform.position.z - transform.position.z));
                cam.transform.rotation = Quaternion.Lerp(cam.transform.rotation, targetRotation, Time.deltaTime * rotationSpeed);


            }
            else
            {
                // Within range and not orbiting, the camera drifts toward the last remembered
                // position at stoppedCameraSpeed.
                if (degrees == 0 && !rotatedCamera)
                {
                    cam.transform.position = Vector3.Lerp(cam.transform.position, lastDesiredPosition, Time.deltaTime * stoppedCameraSpeed);

                }
                else
                {
                    cam.transform.RotateAround(target.transform.position, Vector3.up, degrees * Time.deltaTime);
                    cam.transform.position = new Vector3(cam.transform.position.x, desiredPosition.y, cam.transform.position.z);
                }
                cam.transform.rotation = Quaternion.Lerp(cam.transform.rotation, Quaternion.LookRotation(new Vector3(target.transform.position.x - transform.position.x, 0, target.transform.position.z - transform.position.z)), Time.deltaTime * rotationSpeed);
            }


            if (degrees == 0 && rotatedCamera && lastTargetPos != target.transform.position)
            {
                rotatedCamera = false;
            }
            
            lastTargetPos = target.transform.position;
        }

	}

    /// <summary>
    /// Keeps the camera's current direction from the target but sets its length to origDistance. It
    /// then replaces the height with the target's y plus distance.y, so the result is not exactly
    /// origDistance away when the offset has height.
    /// </summary>
    public Vector3 goingToCam()
    {
        Vector3 direccion = (cam.transform.position - target.transform.position).normalized * origDistance + target.transform.position;
        direccion.y = target.transform.position.y + distance.y;
        return direccion;
    }

}
