using UnityEngine;
using System;

[Serializable]
public class PushDirection{
	/// <summary>
	/// Only x and z are used to test whether a position lies on the path; y matters only for the
	/// rotation.
	/// </summary>
	public Vector3 fromPosition;
	public Vector3 toPosition;
}

public class PushMap : MonoBehaviour {

	public float distanceMove = 2.0f;	// how far can we push

	public PushDirection[] allowedPaths;

	// checks if the give position is in any of the path
	public bool IsInPath(Vector3 pos){
		// A position is on a path when it lies inside the path's x/z bounding box, and for sloped
		// paths also near the diagonal.
		foreach (PushDirection path in allowedPaths) {
			// first we try to get a line that is unbound by x or z
			float slope = GetLineSlope(path.fromPosition, path.toPosition);
			// A vertical segment in x gives an infinite slope, so only the bounding box test is
			// used for it.
			bool  result = (slope == Mathf.NegativeInfinity || slope == Mathf.Infinity);

			if (!result) {	// if there's no indetermination or divergence we can calculate the line
				// lineX
				float minSegX = Mathf.Min (path.fromPosition.x, path.toPosition.x);
				float maxSegX = Mathf.Max (path.fromPosition.x, path.toPosition.x);
				if (minSegX != maxSegX) {
					float segmentLengthX = maxSegX - minSegX;
					// radiusX and radiusZ give the position as 0..1 fractions along each axis; on
					// the segment they are roughly equal.
					float radiusX = (pos.x - path.fromPosition.x) / (path.toPosition.x - path.fromPosition.x);

					// lineZ
					float minSegZ = Mathf.Min (path.fromPosition.z, path.toPosition.z);
					float maxSegZ = Mathf.Max (path.fromPosition.z, path.toPosition.z);
					float segmentLengthZ = maxSegZ - minSegZ;

					if (segmentLengthZ>0.0f) {
						float radiusZ = (pos.z - path.fromPosition.z) / (path.toPosition.z - path.fromPosition.z);

						
						float dist = Mathf.Abs (radiusX - radiusZ) * segmentLengthX * segmentLengthZ / Mathf.Sqrt (segmentLengthX * segmentLengthX + segmentLengthZ * segmentLengthZ);
						// dist is the distance in world units from the diagonal line; under 1
						// counts as on the path.
						result = dist < 1.0f;
					}else{
						result = true;
					}
				}else{
					result = true;
				}
			}

			if (result) {	// the line is either with unlimited x or z or inside the segment
				if ( 
				    pos.z >= Mathf.Min (path.fromPosition.z, path.toPosition.z) && pos.z <= Mathf.Max (path.fromPosition.z, path.toPosition.z)
				    &&
				    pos.x >= Mathf.Min (path.fromPosition.x, path.toPosition.x) && pos.x <= Mathf.Max (path.fromPosition.x, path.toPosition.x)
				    ) {
					return true;
				}	
			}
		}
		return false;
	}

	// gets the path if the give position is in any of the path
	PushDirection GetPath(Vector3 pos){
		foreach (PushDirection path in allowedPaths) {
			if ( 
				pos.z >= Mathf.Min (path.fromPosition.z, path.toPosition.z) && pos.z <= Mathf.Max (path.fromPosition.z, path.toPosition.z)
				&&
				pos.x >= Mathf.Min (path.fromPosition.x, path.toPosition.x) && pos.x <= Mathf.Max (path.fromPosition.x, path.toPosition.x)
				) {
				return path;	// we found the path
			}	
		}

		return null;
	}

	// gets the rotation to be placed if there's a path, the current rotation if not
	public Quaternion GetAllowedRotation(Transform pushTransform){
		Vector3 pos = pushTransform.position;
		PushDirection path = GetPath(pos);
		Quaternion rot = pushTransform.rotation; // default rotation
		if (path != null) {
            // A temporary object is used only to get the LookAt rotation from fromPosition toward
            // toPosition.
            GameObject auxGameObject = new GameObject("Tmp");
			auxGameObject.transform.position = path.fromPosition;
			auxGameObject.transform.LookAt(path.toPosition);
			rot = auxGameObject.transform.rotation;
            Destroy(auxGameObject);
		}
		return rot;
	}


	private float GetLineSlope(Vector3 pointA, Vector3 pointB) {
		float denominador = pointA.x - pointB.x;
		
		float numerador = pointA.z - pointB.z;
		
		// Equal x gives division by zero, which yields infinity, or NaN when z is also equal.
		return (numerador / denominador);
	}

	void OnDrawGizmos() {
		Gizmos.color = Color.green;
		foreach (PushDirection path in allowedPaths) {
			Gizmos.DrawLine(path.fromPosition, path.toPosition);
		}
	}

}
