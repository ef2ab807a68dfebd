/*
 * Moves the character relative to the main camera from axis input, leaving movement to the
 * animation whenever root motion applies. Update turns root motion on when a listed clip plays or
 * the Magic or Combo animator bools are set, and only otherwise moves and turns the transform
 * itself.
 */
using UnityEngine;

public class MoveChar : MonoBehaviour {

	protected Camera cam;
	protected Animator animator;
	protected string lastAnim;
	public float moveSpeed = 0.5f;
	public float rotationSpeed = 5.0f;
	public string[] animationsWithRootMotion;

	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator>();
		cam = Camera.main;
	}
	
	// Update is called once per frame
	void Update () {
		float horizontal = Input.GetAxis("Horizontal");
		float vertical = Input.GetAxis("Vertical");

		float speed = (horizontal * horizontal) + (vertical * vertical);
		bool magic = animator.GetBool("Magic");
		bool combo = animator.GetBool("Combo");

		animator.applyRootMotion = usingAnimationsWithRootMotion() || magic || combo; 

		// The 0.01 threshold on squared input skips tiny input, which also keeps LookRotation from
		// getting a zero vector.
		if (speed > 0.01f && !magic && !combo && !usingAnimationsWithRootMotion()) { 
			// Turning the input by the camera's yaw makes forward on the stick mean away from the
			// camera.
			Vector3 forward = Quaternion.Euler(0, cam.transform.eulerAngles.y, 0) * new Vector3(horizontal, 0, vertical);

			// Lerp with moveSpeed 0.5 moves half the input vector each frame, so full forward
			// input moves 0.5 units per frame.
			transform.position = Vector3.Lerp(transform.position,  transform.position + forward, moveSpeed);
			transform.LookAt(transform.position + forward);

			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(forward), Time.deltaTime * rotationSpeed);
		}
	}

	public bool usingAnimationsWithRootMotion() {
		foreach (string anim in animationsWithRootMotion) {
			if (usingClip(anim)) { return true; }
		}
		return false;
	}

	/// <summary>
	/// Returns the first clip name on layer 0, or an empty string when none plays.
	/// </summary>
	private string getCurrAnim() {
		AnimatorClipInfo[] animInfo = animator.GetCurrentAnimatorClipInfo(0);
		foreach (AnimatorClipInfo info in animInfo) {
			return info.clip.name;
		}
		return string.Empty;
	}

	private bool usingClip(string clipName) {
		AnimatorClipInfo[] animInfo = animator.GetCurrentAnimatorClipInfo(0);
		foreach (AnimatorClipInfo info in animInfo) {
			if (info.clip.name == clipName) { return true; }
		}
		return false;
	}


}
