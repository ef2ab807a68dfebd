/*
 * Mouse-look that sets the target's local rotation from the rotation it had at Start plus
 * accumulated, clamped yaw and pitch. A left click switches luces from one entry to the next,
 * wrapping back to the first.
 */
using UnityEngine;

public class CameraViewer : MonoBehaviour
{

    public GameObject target;
    public float sensitivityX = 15f;
    public float sensitivityY = 15f;
    public float minimumX = -360f;
    public float maximumX = 360f;
    public float minimumY = -60f;
    public float maximumY = 60f;
    public GameObject[] luces;

    public enum RotationAxes
    {
        MouseXAndY = 0,
        MouseX = 1,
        MouseY = 2
    }
    public RotationAxes axes = RotationAxes.MouseXAndY;

    private float rotationX;
    private float rotationY;
    private Quaternion originalRotation;
    /// <summary>
    /// Index of the current entry in luces. It starts at 0, which matches Start disabling every
    /// other entry.
    /// </summary>
    private int lightNum;

    void Update()
    {
        if (axes == RotationAxes.MouseXAndY)
        {
            // Horizontal movement is inverted only in this mode; MouseX mode below uses the raw
            // direction.
            rotationX += Input.GetAxis("Mouse X") * sensitivityX * -1;
            rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
            rotationX = CameraViewer.ClampAngle(rotationX, minimumX, maximumX);
            rotationY = CameraViewer.ClampAngle(rotationY, minimumY, maximumY);

            Quaternion xQuaternion = Quaternion.AngleAxis(rotationX, Vector3.up);
            Quaternion yQuaternion = Quaternion.AngleAxis(rotationY, Vector3.left);
            // The target's local rotation is overwritten every frame from originalRotation, so
            // rotations set elsewhere don't persist.
            target.transform.localRotation = originalRotation * xQuaternion * yQuaternion;
        }
        else if (axes == RotationAxes.MouseX)
        {
            rotationX += Input.GetAxis("Mouse X") * sensitivityX;
            rotationX = ClampAngle(rotationX, minimumX, maximumX);
            Quaternion xQuaternion = Quaternion.AngleAxis(rotationX, Vector3.up);
            target.transform.localRotation = originalRotation * xQuaternion;
        }
        else
        {
            rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
            rotationY = ClampAngle(rotationY, minimumY, maximumY);
            Quaternion yQuaternion = Quaternion.AngleAxis(rotationY, Vector3.left);
            target.transform.localRotation = originalRotation * yQuaternion;
        }

        // With one light or none, there is nothing to cycle.
        if (luces.Length > 1)
        {
            if (Input.GetMouseButtonDown(0))
            {
                luces[lightNum].SetActive(false);
                lightNum++;
                if (lightNum >= luces.Length)
                {
                    lightNum = 0;
                }
                luces[lightNum].SetActive(true);
            }
        }

    }

    void Start()
    {
        if (GetComponent<Rigidbody>())
        {
            GetComponent<Rigidbody>().freezeRotation = true;
        }
        originalRotation = target.transform.localRotation;
        if (luces.Length >= 1)
        {
            for (int i = 1; i < luces.Length; i++)
            {
                luces[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Wraps the angle by at most one turn before clamping. For example, with limits -60 to 60, 370
    /// becomes 10, while 100 clamps to 60.
    /// </summary>
    public static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360F)
            angle += 360F;
        if (angle > 360F)
            angle -= 360F;
        return Mathf.Clamp(angle, min, max);
    }
}
