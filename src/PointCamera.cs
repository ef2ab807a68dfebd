using UnityEngine;
using System.Collections;

public class PointCamera : MonoBehaviour {
	
	MouseCamera cam;
	LevelEnemies lvlEnemies;
	
	public bool lookAtPlayer;
	public float lerpSpeed;
	GameObject camera;
	
	public bool triggersWithButton;
	bool movedCamera;
	bool isLerping;
	bool isInside;
    float alturaJugador = 4f;
	
	public GameObject camPosition; // si està buit llavors apuntará als personatges, sino a la posició que hagis assignat
	
	bool takeCamControl;
    Vector3 lastPos = Vector3.zero;
	
	void Start(){
		lvlEnemies = LevelEnemies.GetLevelEnemies();
		cam = Camera.main.GetComponent<MouseCamera>();
        alturaJugador = cam.normalHeight;
	}
	
	/// <summary>
	/// Ignored while a lerp runs or the player is already counted inside, so a second character
	/// entering does not restart the camera move.
	/// </summary>
	void OnChildrenEnter(Collider other) {
		if(CorrectTagOnParent(other.gameObject) && !isLerping && !isInside){ // comprovem que l'objecte es un dels nostres character
            isInside = true;
			if(!triggersWithButton){				
				GetCameraControl();
				lvlEnemies.ForceCurrCamPos(6f, gameObject);
                cam.forceBackPos = true;
				CameraPositioning();
			}
		}
	}
	
	void GetCameraControl(){
		if(!takeCamControl){
			takeCamControl = true;
			cam.GetCameraControl();
		}
	}
	
	void RestoreCameraControl(){
		takeCamControl = false;
		cam.RestoreCameraControl();
	}
	
	void CameraPositioning(){
		StopAllCoroutines();
		GetCameraControl();
		lvlEnemies.ForceCurrCamPos(6f, gameObject);
		if(lerpSpeed > 0){
			// Started by name so it can be passed a bool argument.
			StartCoroutine("LerpCam", true);
		}else{
			StartCoroutine(MoveToStart());
		}
	}
	
	IEnumerator MoveToStart(){
		//movem la camera instantaneament apuntant a la posició del objectiu
        yield return 0;
		// Keeps snapping each frame until the camera stays at the target, in case other code moved
		// it in the meantime.
		do{
			movedCamera = true;
			cam.transform.position = camPosition.transform.position;
			Quaternion camRot = camPosition.transform.rotation;
			cam.transform.rotation = camRot;
        yield return 0;
		}while(cam.transform.position != camPosition.transform.position);
	}
	
	void CameraRestore(){
		StopAllCoroutines();
		if(lerpSpeed > 0){
			StartCoroutine("LerpCam", false);
		}else{
			RestoreCameraControl();
		}
	}
	
	IEnumerator LerpCam(bool lerpIn){
		isLerping = true;
		
		yield return 0;
		
		// Leaving aims back at the position the MouseCamera wants, which can change each frame, so
		// it is re-read in the loop.
		Vector3 desiredPos = lerpIn? camPosition.transform.position : cam.desiredPos;
		Quaternion desiredRotation = Quaternion.identity;//la rotacio no es fa servir per si lookAtPlayer es false, per aixo estem igualant-la a qualsevol valor
		// Stops within 0.5 units, then snaps, because the frame-rate-scaled lerp only approaches
		// the target asymptotically.
		while(Vector3.Distance(cam.transform.position, desiredPos) > 0.5f){
			//si no hem d'apuntar al jugador, hem d'apuntar a la rotacio desitjada
			desiredPos = lerpIn? camPosition.transform.position : cam.desiredPos;
			cam.transform.position = Vector3.Lerp(cam.transform.position, desiredPos, lerpSpeed * Time.deltaTime);
			
			if(lookAtPlayer){
				cam.transform.LookAt(lvlEnemies.PlayerGObj.transform.position + new Vector3(0, alturaJugador, 0));
			}else{
                desiredRotation = lerpIn ? camPosition.transform.rotation : Quaternion.LookRotation(cam.target.position - cam.transform.position);
				cam.transform.rotation = Quaternion.Lerp(cam.transform.rotation, desiredRotation, lerpSpeed * Time.deltaTime);
			}
			yield return 0;
		}
		//igualem posicio final a la desitjada per a posar-ho exacte i ínica
        cam.transform.position = desiredPos;
		if(!lerpIn){
			RestoreCameraControl();
		}else{
			// From here Update keeps the camera aimed while the player stays inside.
			movedCamera = true; // per que el moviment de camera es controlará des de update()
		}
		isLerping = false;
	}
	
	void OnTriggerExit(Collider other) {
		if(CorrectTagOnParent(other.gameObject) && isInside){ // comprovem que l'objecte es un dels nostres character
            isInside = false;
            cam.forceBackPos = false;
			lvlEnemies.ForceCurrCamPos(6f, gameObject);
			// Stops any running lerp before restoring; isLerping may stay true if a lerp was
			// interrupted.
			StopAllCoroutines();
			movedCamera = false;
			CameraRestore();
		}
	}
	
	bool CorrectTagOnParent(GameObject son){
		return son == lvlEnemies.GetErgo() || son == lvlEnemies.GetBearer();
	}
	
	void Update () {
		//sustituim el fixed update perqué per pausar necessitem que l'objecte estigui desactivat com a mínim, cosa que passaria amb el fixedupdate que nomes es cridava per objectes que cap dins el trigger
		if(isInside){
			if(triggersWithButton){
				bool keyPressed = lvlEnemies.IsKey("restorecamera");
				// Acts only when the key state changes, so holding the key does not restart the
				// move each frame.
				if(movedCamera != keyPressed){
					if(keyPressed){
						CameraPositioning();
					}else{
						CameraRestore();
					}
					movedCamera = keyPressed;
				}
			}
			if(movedCamera){
				if(lookAtPlayer){
					cam.transform.LookAt(lvlEnemies.PlayerGObj.transform.position + new Vector3(0, alturaJugador, 0));
				}else{
					Quaternion camRot = camPosition.transform.rotation;
					cam.transform.rotation = camRot;
				}
			}
		}
	}
	
	/// <summary>
	/// Treats localScale as half-extents of a box around the position, ignoring rotation.
	/// </summary>
	bool playerIsInCoords(){
		return lvlEnemies.PlayerGObj.transform.position.x < transform.position.x + transform.localScale.x &&
			   lvlEnemies.PlayerGObj.transform.position.x > transform.position.x - transform.localScale.x &&
			   lvlEnemies.PlayerGObj.transform.position.y < transform.position.y + transform.localScale.y &&
			   lvlEnemies.PlayerGObj.transform.position.y > transform.position.y - transform.localScale.y &&
			   lvlEnemies.PlayerGObj.transform.position.z < transform.position.z + transform.localScale.z &&
			   lvlEnemies.PlayerGObj.transform.position.z > transform.position.z - transform.localScale.z;
	}
	
	void OnDrawGizmos(){
		if(camPosition != null){
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(camPosition.transform.position, 1f);
			Quaternion camRot = camPosition.transform.rotation;
			// Assigning the rotation to itself has no effect.
			camPosition.transform.rotation = camRot;
			Gizmos.DrawRay(camPosition.transform.position, camPosition.transform.forward * 50);
		}
	}
}
