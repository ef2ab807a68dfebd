/*
 * Shows frames per second on the attached label, and turns itself off outside debug builds.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))] 
public class WhFPSCounter : MonoBehaviour
{
	private const float INTERVAL_SEC = 0.5f;
	
	// members ----------
	private UILabel _LblFps;
	private float	_LastUpdateTime = 0;
	private int 	_Frame = 0;
	
	// MonoBehaviour functions --------
	private void Awake() {
		_LblFps	 = GetComponent<UILabel>();
	}
	
	private void Start() {
		if(!Debug.isDebugBuild)
			gameObject.SetActive(false);
		_LastUpdateTime = Time.realtimeSinceStartup;
	}
	
	private void Update() {
		++_Frame;
		float time = Time.realtimeSinceStartup - _LastUpdateTime; 
		// Frames are counted until at least half a second of real time passes, then averaged; e.g.
		// 31 frames in 0.52 s shows 59 FPS.
		if (INTERVAL_SEC <= time) {
			float fps = (float)_Frame / time;
			_LblFps.text = ((int)fps).ToString() + " FPS";
			_LastUpdateTime = Time.realtimeSinceStartup;
			_Frame = 0;
		}
	}
}
