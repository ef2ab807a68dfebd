/*
 * Each frame, sets the camera distance on the main camera's MouseCamera from the player's
 * horizontal distance to a set of zone points. maxZoomZone, gradualZoomZone and newDistance are
 * read at the same index as maxZoomPoints, so they must be at least as long. The largest distance
 * among all zones containing the player is sent. After the player leaves every zone, or if the
 * component is disabled while inside, OrigDistance is sent once to restore it.
 */
using UnityEngine;

public class DistanceCamera : MonoBehaviour {

    public float[] maxZoomZone, gradualZoomZone, newDistance;
    public Transform[] maxZoomPoints;

    protected MouseCamera camAttr;
    protected LevelEnemies lvlEnemies;
    protected bool wasInside = false;
    protected float closestDistance = -1f, origDistance = -1f;

	// Use this for initialization
	void Start () {
        camAttr = Camera.main.GetComponent<MouseCamera>();
        lvlEnemies = LevelEnemies.GetLevelEnemies();
        getOriginals();
	}
	
	// Update is called once per frame
	void Update () {
        SetCameraDistance();
	}

    void SetCameraDistance()
    {
        closestDistance = 0f;
        Vector3 playerPos = lvlEnemies.PlayerGObj.transform.position;
        bool inside = false;
        getOriginals();
        for (int i = 0; i < maxZoomPoints.Length; i++)
        {
            // The point is moved to the player's height, so only horizontal distance counts.
            float dist = Vector3.Distance(new Vector3(maxZoomPoints[i].position.x, playerPos.y, maxZoomPoints[i].position.z), playerPos);
            if (dist < gradualZoomZone[i])
            {
                // Maps the ring between the two radii onto 0 to 1. With radii 2 and 6 and dist 4,
                // pct is 1 - 0.5 = 0.5, which gives a distance halfway between origDistance and
                // newDistance. Inside radius 2, pct is 1.
                float pct = Mathf.Max((dist - maxZoomZone[i])/(gradualZoomZone[i] - maxZoomZone[i]), 0f);
                pct = 1 - pct;
                float currDist = Mathf.Lerp(origDistance, newDistance[i], pct);
                // Only positive results count, because closestDistance starts at 0 each frame.
                if (currDist > closestDistance)
                {
                    inside = true;
                    closestDistance = currDist;
                }
            }
        }
        if (inside)
        {
            camAttr.SetCameraDistance(closestDistance);
        }
        else if (wasInside)
        {
            camAttr.SetCameraDistance(origDistance);
        }
        

        wasInside = inside;
    }

    void OnDisable() {
        if (wasInside)
        {
            if (camAttr != null && camAttr.isActiveAndEnabled)
            {
                camAttr.SetCameraDistance(origDistance);
            }
        }
    }

    void getOriginals()
    {
        origDistance = camAttr.OrigDistance;
    }

    
    public void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        if (maxZoomPoints != null)
        {
            for (int i = 0; i < maxZoomPoints.Length; i++)
            {
                if (maxZoomPoints[i] != null)
                {
                    Vector3 distPoint = maxZoomPoints[i].position;
                    Gizmos.DrawWireSphere(distPoint, maxZoomZone[i]);
                    Gizmos.DrawWireSphere(distPoint, gradualZoomZone[i]);
                }
            }
            
        }
    }
}
