using UnityEngine;

/// <summary>
/// Plays the Animation on its object; reloading a checkpoint can stop it or start it again from
/// the beginning.
/// </summary>
public class AnimationPlayer : MonoBehaviour {

	/// <summary>
	/// Stop rewinds the clip, so Play starts it from its first frame.
	/// </summary>
	public void RestoreAnim() {
		GetComponent<Animation>().Stop();
		GetComponent<Animation>().Play();
	}

	public void StopAnim() {
		GetComponent<Animation>().Stop();
	}
}
