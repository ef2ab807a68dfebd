/*
 * Writes a blend value to the skybox material's _Blend float, optionally ping-ponging it between 0
 * and 1 each second.
 */
using UnityEngine;

public class SkyboxInterpolator : MonoBehaviour {
	public float lerpInterpolation;
	public bool autoInterpolate = false;

	/// <summary>
	/// Starts at -1, so any value from 0 to 1 is sent on the first frame.
	/// </summary>
	private float lastInterpolation= -1;
	
	// Update is called once per frame
	void Update () {
		if (autoInterpolate) {
			lerpInterpolation = Mathf.PingPong(Time.time, 1.0f);
		}
		if( lerpInterpolation != lastInterpolation) {
			RenderSettings.skybox.SetFloat("_Blend", lerpInterpolation);
			lastInterpolation = lerpInterpolation;
		}
	}

}
