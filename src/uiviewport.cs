using UnityEngine;

/// <summary>
/// Attaching this script to the camera will allow it to be parented to an anchor.
/// </summary>

[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;
	
	Camera mCam;

	// Use this for initialization
	void Start ()
	{
		mCam = GetComponent<Camera>();
		if (sourceCamera == null) 
		sourceCamera = Camera.main;
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			// Only topLeft's active state decides visibility; with either anchor unset the camera
			// keeps its last rect and enabled state.
			if (topLeft.gameObject.activeInHierarchy)
			{
				Vector3 sp1 = sourceCamera.WorldToScreenPoint(topLeft.position);
				Vector3 sp2 = sourceCamera.WorldToScreenPoint(bottomRight.position);
				
				// Screen y grows upward, so bottomRight gives the bottom edge. On a 1000x800
				// screen, corners at (100,600) and (500,200) give rect (0.1, 0.25, 0.4, 0.5).
				Rect rect = new Rect(sp1.x / Screen.width, sp2.y / Screen.height,
				                     (sp2.x - sp1.x) / Screen.width,
				                     (sp1.y - sp2.y) / Screen.height);

				// Half the screen height here gives an orthographic size of half fullSize.
				float size = fullSize * rect.height;
				if (rect != mCam.rect) mCam.rect = rect;
				if (mCam.orthographicSize != size) mCam.orthographicSize = size;
				mCam.enabled = true;
			}
			else
			{
				mCam.enabled = false;
			}
		}
	}
}
