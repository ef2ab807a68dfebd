/*
 * Drives an Animator from keyboard and axis input and spawns up to five effect prefabs tied to
 * named animation clips. Each frame Update feeds input into animator parameters, decides whether
 * root motion is on, and compares the current layer 0 clip with the one seen last frame. A change
 * into a slot's configured clip whose cooldown has passed starts a coroutine that spawns that
 * slot's prefab after its wait time.
 */
using UnityEngine;
using System.Collections;

public class MoveAndAnim : MonoBehaviour {

	/// <summary>
	/// Set in Start, so Update needs an Animator on this object before the first frame runs.
	/// </summary>
	protected Animator animator;
	public string[] animationsWithRootMotion;
	public GameObject effectPrefab;
	public float effectCooldown = 1f;
	public float effectWaitTime;
	public string animationUsingEffect;
	public Vector3 effectPosition;

	public GameObject effectPrefab2;
	public float effectCooldown2 = 1f;
	public float effectWaitTime2;
	public string animationUsingEffect2;
	public Vector3 effectPosition2;

	public GameObject effectPrefab3;
	public float effectCooldown3 = 1f;
	public float effectWaitTime3;
	public string animationUsingEffect3;
	public Vector3 effectPosition3;

	public GameObject effectPrefab4;
	public float effectCooldown4 = 1f;
	public float effectWaitTime4;
	public string animationUsingEffect4;
	public Vector3 effectPosition4;

	public GameObject effectPrefab5;
	public float effectCooldown5 = 1f;
	public float effectWaitTime5;
	public string animationUsingEffect5;
	public Vector3 effectPosition5;

	/// <summary>
	/// Paired by index with keyConditions: the bool named at index i follows whether key i is held,
	/// so keyConditions needs at least as many entries.
	/// </summary>
	public string[] nameConditions;
	public KeyCode[] keyConditions;

	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
		float horizontal = Input.GetAxis("Horizontal");
		float vertical = Input.GetAxis("Vertical");

		// Squared magnitude, not length: input 0.6 and 0.8 gives 0.36 + 0.64 = 1.0, while 0.5 and
		// 0.5 gives 0.5.
		float speed = (horizontal * horizontal) + (vertical * vertical);
		animator.SetFloat("Speed", speed); 

		bool shoot = Input.GetKey(KeyCode.Return);
		bool aimatk = Input.GetKey(KeyCode.Space);
		// Root motion is on while a listed clip plays or while Return or Space is held.
		animator.applyRootMotion = usingAnimationsWithRootMotion() || shoot || aimatk;

		for (int i = 0; i < nameConditions.Length; i++) {
			animator.SetBool(nameConditions[i], Input.GetKey(keyConditions[i]));
		}

		// Fires only on the frame the clip changes into the configured one, because lastAnim is
		// updated at the end of Update. The timer resets when the coroutine starts, so with
		// cooldown 1 at time 10 the next trigger needs a time above 11, whatever effectWaitTime
		// is.
		if (lastAnim != getCurrAnim() && Time.time > effectTimer && getCurrAnim() == animationUsingEffect) {
			effectTimer = effectCooldown + Time.time;
			StartCoroutine(useEffect());
		}

		if (lastAnim != getCurrAnim() && Time.time > effectTimer2 && getCurrAnim() == animationUsingEffect2) {
			effectTimer2 = effectCooldown2 + Time.time;
			StartCoroutine(useEffect2());
		}

		if (lastAnim != getCurrAnim() && Time.time > effectTimer3 && getCurrAnim() == animationUsingEffect3) {
			effectTimer3 = effectCooldown3 + Time.time;
			StartCoroutine(useEffect3());
		}

		if (lastAnim != getCurrAnim() && Time.time > effectTimer4 && getCurrAnim() == animationUsingEffect4) {
			effectTimer4 = effectCooldown4 + Time.time;
			StartCoroutine(useEffect4());
		}

		if (lastAnim != getCurrAnim() && Time.time > effectTimer5 && getCurrAnim() == animationUsingEffect5) {
			effectTimer5 = effectCooldown5 + Time.time;
			StartCoroutine(useEffect5());
		}
		// Recorded last so every slot check above compares against the previous frame's clip.
		lastAnim = getCurrAnim();
	}

	protected string lastAnim;

	protected float effectTimer = 0;
	IEnumerator useEffect() {
		yield return new WaitForSeconds(effectWaitTime);

		// effectPosition is a local offset: TransformDirection turns it with the object, ignoring
		// scale, so (0,0,1) always lands one unit in front.
		Instantiate(effectPrefab, transform.position + transform.TransformDirection(effectPosition), transform.rotation);
	}

	protected float effectTimer2 = 0;
	IEnumerator useEffect2() {
		yield return new WaitForSeconds(effectWaitTime2);

		Instantiate(effectPrefab2, transform.position + transform.TransformDirection(effectPosition2), transform.rotation);
	}

	protected float effectTimer3 = 0;
	IEnumerator useEffect3() {
		yield return new WaitForSeconds(effectWaitTime3);

		Instantiate(effectPrefab3, transform.position + transform.TransformDirection(effectPosition3), transform.rotation);
	}

	protected float effectTimer4 = 0;
	IEnumerator useEffect4() {
		yield return new WaitForSeconds(effectWaitTime4);

		Instantiate(effectPrefab4, transform.position + transform.TransformDirection(effectPosition4), transform.rotation);
	}

	protected float effectTimer5 = 0;
	IEnumerator useEffect5() {
		yield return new WaitForSeconds(effectWaitTime5);

		Instantiate(effectPrefab5, transform.position + transform.TransformDirection(effectPosition5), transform.rotation);
	}

	public bool usingAnimationsWithRootMotion() {
		foreach (string anim in animationsWithRootMotion) {
			if (usingClip(anim)) { return true; }
		}
		return false;
	}

	/// <summary>
	/// Returns the first clip on layer 0, or an empty string when none plays; during a blend only
	/// the first entry counts.
	/// </summary>
	private string getCurrAnim() {
		AnimatorClipInfo[] animInfo = animator.GetCurrentAnimatorClipInfo(0);
		foreach (AnimatorClipInfo info in animInfo) {
			return info.clip.name;
		}
		return string.Empty;
	}

	/// <summary>
	/// Checks every clip on layer 0, so a clip that is only part of a blend still counts, unlike
	/// getCurrAnim.
	/// </summary>
	private bool usingClip(string clipName) {
		AnimatorClipInfo[] animInfo = animator.GetCurrentAnimatorClipInfo(0);
		foreach (AnimatorClipInfo info in animInfo) {
			if (info.clip.name == clipName) { return true; }
		}
		return false;
	}
}
