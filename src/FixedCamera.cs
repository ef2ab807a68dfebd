/*
 * While the player stands inside a box of size focusZone centred on this object, hides the main
 * camera's object and shows a camera instantiated from cameraPrefab. That camera's position maps
 * the player's place within the focus box linearly onto a second box of size camZone, centred
 * camPos away from here. It looks at a point alturaJugador above the player. With hasTransition,
 * it first slides from the main camera's position over transitionTime. On leaving the box, control
 * goes back only once any transition has finished.
 */
using UnityEngine;

public class FixedCamera : MonoBehaviour {

    public Vector3 focusZone;
    public Vector3 camZone;
    public Vector3 camPos;
    public GameObject cameraPrefab;
    public float alturaJugador = 1.5f;
    public bool hasTransition = false;
    public float transitionTime = 1f;

    private float transitionStartedAt = -1f;
    private bool transitionCompleted = true;
    private GameObject camera;
    private AutoCamera cam;
    private LevelEnemies lvlEnemies;
    private bool movedCamera = false;
    private Vector3 initialCamPosition;
    private Quaternion initialCamRotation;

	// Use this for initialization
	void Start () {
        cam = Camera.main.GetComponent<AutoCamera>();
        lvlEnemies = LevelEnemies.GetLevelEnemies();
        camera = (GameObject)Instantiate(cameraPrefab);
        // This start position is overwritten in the same LateUpdate that first activates the
        // camera.
        camera.transform.position = hasTransition ? cam.transform.position: transform.position + camZone/2;
        camera.SetActive(false);
	}
	
	// Update is called once per frame
	void LateUpdate () {
        if (playerIsInCoords())
        {
            if (!movedCamera)
            {
                movedCamera = true;
                // Restoring first means the transition starts from the main camera's standard
                // follow position rather than wherever it had drifted.
                cam.RestorePosition();
                cam.gameObject.SetActive(false);
                camera.SetActive(true);
                if (hasTransition) {
                    transitionStartedAt = Time.time;
                    initialCamPosition = cam.transform.position;
                    transitionCompleted = false;
                }
            }


            // The player at the focus box's minimum edge maps to the camera box's minimum, and the
            // maximum edge maps to the maximum. For example, focusZone.x 10, camZone.x 4 and the
            // player 2.5 right of centre give t 0.75 and x = centre + camPos.x + 1. Lerp clamps t
            // to 0 to 1.
            float xLerp = Mathf.Lerp(transform.position.x - camZone.x / 2 + camPos.x, transform.position.x + camZone.x / 2 + camPos.x, (lvlEnemies.PlayerGObj.transform.position.x - transform.position.x + focusZone.x / 2) / focusZone.x);
            float yLerp = Mathf.Lerp(transform.position.y - camZone.y / 2 + camPos.y, transform.position.y + camZone.y / 2 + camPos.y, (lvlEnemies.PlayerGObj.transform.position.y - transform.position.y + focusZone.y / 2) / focusZone.y);
            float zLerp = Mathf.Lerp(transform.position.z - camZone.z / 2 + camPos.z, transform.position.z + camZone.z / 2 + camPos.z, (lvlEnemies.PlayerGObj.transform.position.z - transform.position.z + focusZone.z / 2) / focusZone.z);
            
            if (hasTransition && !transitionCompleted) {
                
                // Fraction of transitionTime elapsed. Vector3.Lerp clamps it, so the camera stops
                // at the target once it reaches 1.
                float lerpPct = (Time.time - transitionStartedAt) / transitionTime;
                camera.transform.position = Vector3.Lerp(initialCamPosition, new Vector3(xLerp, yLerp, zLerp), lerpPct);

                if (lerpPct >= 1) {
                    transitionCompleted = true;
                }
            }
            else {
                camera.transform.position = new Vector3(xLerp, yLerp, zLerp);
            }
            camera.transform.LookAt(lvlEnemies.PlayerGObj.transform.position + new Vector3(0f, alturaJugador, 0f));
        }
        else
        {
            // Leaving mid-transition still waits out transitionTime before switching back. Until
            // then, the prefab camera stays frozen where it was.
            if (hasTransition && !transitionCompleted && Time.time - transitionStartedAt >= transitionTime)
            {
                transitionCompleted = true;
            }
            if (movedCamera && transitionCompleted)
            {
                finishCamera();
            }
        }
	}

    /// <summary>
    /// Re-enables the main camera's object, snaps it behind the target and hides the prefab camera.
    /// </summary>
    void finishCamera()
    {
        movedCamera = false;
        cam.gameObject.SetActive(true);
        cam.RestorePosition();
        camera.SetActive(false);
    }

    /// <summary>
    /// Uses strict comparisons on all three axes, so a player exactly on a face counts as outside.
    /// </summary>
    bool playerIsInCoords()
    {
        if (lvlEnemies.PlayerGObj.transform.position.x < transform.position.x + focusZone.x / 2 && lvlEnemies.PlayerGObj.transform.position.x > transform.position.x - focusZone.x / 2 && lvlEnemies.PlayerGObj.transform.position.y < transform.position.y + focusZone.y / 2 && lvlEnemies.PlayerGObj.transform.position.y > transform.position.y - focusZone.y / 2 && lvlEnemies.PlayerGObj.transform.position.z < transform.position.z + focusZone.z / 2 && lvlEnemies.PlayerGObj.transform.position.z > transform.position.z - focusZone.z / 2)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Green marks the focus box and red the camera box, both drawn filled.
    /// </summary>
    void OnDrawGizmos() {
        Gizmos.color = Color.green;
        Gizmos.DrawCube(transform.position, focusZone);
        Gizmos.color = Color.red;
        Gizmos.DrawCube(transform.position + camPos, camZone);
    }
}
