/*
 * Drives the main MouseCamera along a laid-out path while the player is inside this zone. Entry
 * through ForceEnter, reached from OnChildrenEnter, takes control from MouseCamera. Each
 * LateUpdate then projects the player onto the pathLines polyline in the XZ plane, picks the
 * nearest segment, and blends the matching camPos poses into desiredPos and desiredRot, which
 * UpdateCamPos eases toward. Exit through ForceExit, reached from OnTriggerExit, either runs
 * LerpCam back to MouseCamera's own desiredPos and then returns control, or returns it at once.
 * The isInside and hasCamControl flags stop enter, exit and the control hand-off from repeating.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FollowCamera : MonoBehaviour {
	private float alturaJugador = 4;
	public float lerpSpeed;
	/// <summary>
	/// Left at -1, Awake copies lerpSpeed into it; a value of zero or below makes exit instant.
	/// </summary>
	public float salidaSpeed = -1;
	public float minY = -10000.0f;
	public bool usePlayerY;
	public float extraHeight = 1.5f;
	public bool audioSourceOnCamera = true;
	public bool turnOffGobOnExit;

	public InteractArea[] cutsceneBlockers;
	public CameraZoneSon[] allSons;

	/// <summary>
	/// Time of the last entry; it starts far in the past so the first exit is never treated as
	/// happening in the entry frame.
	/// </summary>
	private float triggeredAt = -100;

	private MouseCamera cam;
	private LevelEnemies lvlEnemies;

	private bool isLerping;
	private bool isInside;
	private bool hasCamControl;

    // variable made for the new pathchaises
    public GameObject[] pathLines;
    public GameObject[] camPos;
    /// <summary>
    /// Index of the pathLines segment nearest the player, set by GetFakePlayerPos; while it is -1,
    /// LateUpdate leaves the camera alone.
    /// </summary>
    private int currPoint = -1;

    private Vector3 desiredPos;
    private Quaternion desiredRot;

	void Awake () {
		lvlEnemies = LevelEnemies.GetLevelEnemies();
		cam = Camera.main.GetComponent<MouseCamera>();
		alturaJugador = cam.normalHeight;
		if (salidaSpeed == -1) {
			salidaSpeed = lerpSpeed;
		}
	}

    private void OnChildrenEnter(Collider other){
		if (CorrectTagOnParent(other.gameObject)){
            ForceEnter();
        }
	}

    /// <summary>
    /// Does nothing while already inside. Stopping coroutines cancels an exit LerpCam still
    /// running, so re-entering mid-exit keeps control instead of losing it when that lerp ends. No
    /// movement starts here; LateUpdate moves the camera.
    /// </summary>
    public void ForceEnter() {
        if (!isInside) {
            isInside = true;
            triggeredAt = Time.time;
            StopAllCoroutines();
            if (!hasCamControl) {
                hasCamControl = true;
                cam.GetCameraControl(audioSourceOnCamera);
            }
            lvlEnemies.ForceCurrCamPos(6.0f, gameObject);
        }
    }

	private void CameraPositioning() {
		StopAllCoroutines();
		if (!hasCamControl) {
			hasCamControl = true;
			cam.GetCameraControl(audioSourceOnCamera);
		}
		lvlEnemies.ForceCurrCamPos(6.0f, gameObject);
		if (lerpSpeed > 0) {
			StartCoroutine("LerpCam", true);
		} else {
			cam.transform.position = desiredPos + cam.GetCamShake();
			cam.SetCamRot(desiredRot);
		}
	}

	private void CameraRestore() {
		StopAllCoroutines();
		// Lerps out only for a positive speed and only once more than a frame has passed since
		// entry; otherwise control returns at once.
		if (salidaSpeed > 0 && Time.time > triggeredAt + Time.deltaTime) {
			StartCoroutine("LerpCam", false);
		} else {
			ExitCamera();
		}
	}

	private void ExitCamera () {
		cam.RestoreCameraControl();
		hasCamControl = false;
	}

	/// <summary>
	/// Lerps the camera in (towards this zone's pose) or out (back towards the MouseCamera's own
	/// desiredPos) over a duration set by distance / speed. For example, 12 units at speed 4 take 3
	/// seconds. A speed of zero would make duration infinite, so it is started only above zero.
	/// </summary>
	private IEnumerator LerpCam(bool lerpIn){
        float usedSpeed = lerpIn ? lerpSpeed : salidaSpeed;
		isLerping = true;
        // Going in, desiredPos keeps the pose LateUpdate last computed; going out, it becomes
        // MouseCamera's target and is re-read each frame so a moving target is followed.
        desiredPos = lerpIn ? desiredPos : cam.desiredPos;
        float duration = Vector3.Distance(desiredPos, cam.transform.position) / usedSpeed;
        Vector3 origPos = cam.transform.position;
        Quaternion origRot = cam.transform.rotation;
        float startAt = Time.time;
        if (usePlayerY){
        	desiredPos.y = lvlEnemies.PlayerGObj.transform.position.y + extraHeight;
        }

        Quaternion desiredRotation = Quaternion.identity;
		float lerp = 0;
        while (lerp < 1) {
			// On the last frame lerp can pass 1; Lerp clamps it, and the snap after the loop lands
			// exactly on desiredPos.
			lerp = (Time.time - startAt) / duration;
            desiredPos = lerpIn ? desiredPos : cam.desiredPos;
            if (usePlayerY){
                desiredPos.y = lerpIn ? Mathf.Max(minY, Mathf.Lerp(cam.desiredPos.y, lvlEnemies.PlayerGObj.transform.position.y + extraHeight, lerp)) : 
                                        Mathf.Max(minY, Mathf.Lerp(lvlEnemies.PlayerGObj.transform.position.y + extraHeight, cam.desiredPos.y, lerp));
            }

            cam.transform.position = Vector3.Lerp(origPos, desiredPos, lerp) + cam.GetCamShake();
            desiredRotation = lerpIn ? desiredRot : Quaternion.LookRotation(cam.target.position - cam.transform.position);
            cam.SetCamRot(Quaternion.Lerp(origRot, desiredRotation, lerp));
            yield return 0;
        }

        if (usePlayerY){
        	desiredPos.y = lerpIn ? Mathf.Max(minY, Mathf.Lerp(cam.desiredPos.y, lvlEnemies.PlayerGObj.transform.position.y + extraHeight, lerp)) : 
        								Mathf.Max(minY, Mathf.Lerp(lvlEnemies.PlayerGObj.transform.position.y + extraHeight, cam.desiredPos.y, lerp));
        }
        cam.transform.position = desiredPos + cam.GetCamShake();
		if (!lerpIn) {
			cam.RestoreCameraControl();
			hasCamControl = false;
		}
		isLerping = false;
		if (!lerpIn && turnOffGobOnExit) {
			gameObject.SetActive(false);
		}
	}

	private void OnTriggerExit(Collider other) {
		if (CorrectTagOnParent(other.gameObject)){
            ForceExit();
        }
	}

    /// <summary>
    /// Unlike InstantExit, this goes through CameraRestore, so the camera may lerp back before
    /// control returns.
    /// </summary>
    public void ForceExit(){
        if (isInside) {
            isInside = false;
            lvlEnemies.ForceCurrCamPos(6.0f, gameObject);
            StopAllCoroutines();
            CameraRestore();
        }
    }

    /// <summary>
    /// Returns control immediately, with no lerp and no ForceCurrCamPos call.
    /// </summary>
    public void InstantExit() {
        if (isInside) {
            isInside = false;
            StopAllCoroutines();
            ExitCamera();
        }
    }

    void OnApplicationQuit() {
        isInside = false;
    }

    public void OnDisable() {
        // Skipped while a level is loading; the null checks guard against lvlEnemies or cam being
        // null.
        if (isInside && !Application.isLoadingLevel) {
            isInside = false;
            if (lvlEnemies != null) lvlEnemies.ForceCurrCamPos(6.0f, gameObject);
            StopAllCoroutines();
            if (cam != null) cam.RestoreCameraControl();
            hasCamControl = false;
        }
    }

    public bool IsInside {
        get { return isInside; }
    }

    /// <summary>
    /// Matches by object identity against the two objects LevelEnemies returns, not by tag.
    /// </summary>
    private bool CorrectTagOnParent (GameObject son) {
        return son == lvlEnemies.GetErgo() || son == lvlEnemies.GetBearer();
    }

    // New code to check where we should place the camera on the pathchaises
    private Vector3 GetFakePlayerPos(){
        // For each segment A to B, projects the player with t = (AP·AB)/|AB|², clamps the result
        // onto the segment and keeps the candidate nearest the player, storing its index in
        // currPoint. For A=(0,0,0), B=(10,0,0) and a player at (4,y,3): t = 40/100 = 0.4, giving
        // (4,0,0). The last point is a candidate on its own. Ties keep the earlier one, and the
        // zero vector means no candidate yet. An empty pathLines returns zero and leaves currPoint
        // unchanged.
        Vector3 fakePlayerPos = Vector3.zero;

        Vector3 playerPos = lvlEnemies.PlayerGObj.transform.position;
        playerPos.y = 0;

        for (int i = 0; i < pathLines.Length; i++){
            if (pathLines.Length > i + 1){

                Vector3 pointA = pathLines[i].transform.position;
                Vector3 pointB = pathLines[i + 1].transform.position;
                pointA.y = 0;
                pointB.y = 0;

                Vector3 AP = new Vector3(playerPos.x - pointA.x, 0, playerPos.z - pointA.z);
                Vector3 AB = new Vector3(pointB.x - pointA.x, 0, pointB.z - pointA.z);

                float sqrLenAB = Mathf.Pow(AB.x, 2) + Mathf.Pow(AB.z, 2);
                float dot = AP.x * AB.x + AP.z * AB.z;
                float sqrDist = dot / sqrLenAB;

                Vector3 newFakePlayerPos = new Vector3(pointA.x + AB.x * sqrDist, 0, pointA.z + AB.z * sqrDist);
                newFakePlayerPos = SetBetweenPoints(newFakePlayerPos, pointA, pointB);
                if (fakePlayerPos == Vector3.zero || Vector3.Distance(fakePlayerPos, playerPos) > Vector3.Distance(newFakePlayerPos, playerPos)){
                    fakePlayerPos = newFakePlayerPos;
                    currPoint = i;
                }
            }else{
                Vector3 lastPoint = pathLines[i].transform.position;
                lastPoint.y = 0;
                if (fakePlayerPos == Vector3.zero || Vector3.Distance(fakePlayerPos, playerPos) > Vector3.Distance(lastPoint, playerPos)){
                    fakePlayerPos = lastPoint;
                    currPoint = i;
                }
            }
        }

        return fakePlayerPos;
    }

    /// <summary>
    /// Clamps a point on line AB to the segment: farther from A than AB is long means past B, so B
    /// is returned, and likewise past A gives A. On a 10-unit segment, a point 14 from A returns B.
    /// </summary>
    private Vector3 SetBetweenPoints(Vector3 desiredPoint, Vector3 pointA, Vector3 pointB){
        desiredPoint.y = 0;
        pointA.y = 0;
        pointB.y = 0;

        float distToA = Vector3.Distance(desiredPoint, pointA);
        float distToB = Vector3.Distance(desiredPoint, pointB);
        float lineDist = Vector3.Distance(pointA, pointB);

        if (distToA > lineDist){
            return pointB;
        }
        if (distToB > lineDist){
            return pointA;
        }

        return desiredPoint;
    }

    /// <summary>
    /// Gives the fraction of segment currPoint covered by posInLine, so 4 units along a 10-unit
    /// segment gives 0.4. It returns -1 before any segment is chosen, and 0 at the last point or
    /// when the point lies before A.
    /// </summary>
    private float GetLerpDistance(Vector3 posInLine){
        if (currPoint == -1){
            return -1;
        }

        Vector3 pointA = pathLines[currPoint].transform.position;
        pointA.y = 0;

        if (pathLines.Length <= currPoint + 1){
            return 0;
        }

        Vector3 pointB = pathLines[currPoint + 1].transform.position;
        pointB.y = 0; 

        posInLine.y = 0;

        float maxDist = Vector3.Distance(pointA, pointB);
        float currDist = Vector3.Distance(pointA, posInLine);
        float otherDist = Vector3.Distance(pointB, posInLine);

        if (otherDist > maxDist){
            return 0;
        }

        return currDist / maxDist;
    }

    /// <summary>
    /// camPos needs at least currPoint + 1 entries; with exactly that many, the current pose is
    /// used without blending. minY floors the height whether or not it follows the player.
    /// </summary>
    void LateUpdate () {
        if (isInside){
            float lerp = GetLerpDistance(GetFakePlayerPos());
            if (currPoint != -1){
                desiredPos = camPos.Length <= currPoint + 1 ? camPos[currPoint].transform.position : 
                                                            Vector3.Lerp(camPos[currPoint].transform.position, camPos[currPoint + 1].transform.position, lerp);

                if (usePlayerY){
                    desiredPos.y = lvlEnemies.PlayerGObj.transform.position.y + extraHeight;
                }

                desiredRot = camPos.Length <= currPoint + 1 ? camPos[currPoint].transform.rotation :
                                                            Quaternion.Lerp(camPos[currPoint].transform.rotation, camPos[currPoint + 1].transform.rotation, lerp);

                desiredPos.y = Mathf.Max(minY, desiredPos.y);

		        UpdateCamPos();
	        }
        }
	}

    /// <summary>
    /// lerpSpeed acts as a per-frame fraction of the remaining gap: at 0.1 the camera covers a
    /// tenth of the distance each frame, and values of 1 or more snap. Nothing moves while any
    /// cutscene blocker is using its item.
    /// </summary>
    private void UpdateCamPos(){
        if (!InCutscene()){
            cam.transform.position = Vector3.Lerp(cam.transform.position, desiredPos, lerpSpeed) + cam.GetCamShake();
            cam.SetCamRot(Quaternion.Lerp(cam.transform.rotation, desiredRot, lerpSpeed));
        }
    }

    private bool InCutscene(){
        foreach (InteractArea audioArea in cutsceneBlockers){
            if (audioArea.UsingItem){
                return true;
            }
        }

        return false;
    }

    void OnDrawGizmos(){
        if (pathLines != null){
            Gizmos.color = Color.green;
            for (int i = 0; i < pathLines.Length; i++){
                GameObject point = pathLines[i];
                Gizmos.DrawSphere(point.transform.position, 0.25f);
                if (pathLines.Length > i + 1){
                    Gizmos.DrawLine(point.transform.position, pathLines[i + 1].transform.position);
                }
            }
        }

        if (camPos != null){
            Gizmos.color = Color.yellow;
            foreach (GameObject point in camPos){
                Gizmos.DrawSphere(point.transform.position, 0.5f);
                Gizmos.DrawRay(point.transform.position, point.transform.forward);
            }
        }
    }

    /// <summary>
    /// Toggles this zone's collider and every child zone's together, so entry and exit triggers
    /// stop or resume as one.
    /// </summary>
    public void SetColliders(bool newValue){
        foreach(CameraZoneSon son in allSons){
            son.GetComponent<Collider>().enabled = newValue;
        }
        GetComponent<Collider>().enabled = newValue;
    }

    public void DisableCollider(){
        SetColliders(false);
    }

}
