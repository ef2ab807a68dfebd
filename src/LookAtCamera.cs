/*
 * Keeps this object's rotation matched to the main camera, removing itself if no main camera
 * exists.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour {
    private Transform cam;

	void Start(){
        if (Camera.main == null){
			Destroy(this);
			return;
		}
        cam = Camera.main.transform;
	}

	void LateUpdate(){
		if (cam != null){
			transform.rotation = cam.rotation;
		}
	}

}
