/*
 * Shows a number that follows a world target through the GUI camera. It drifts upward and flashes
 * toward white on crits. It fades out after preFadeDuration and destroys itself once its alpha
 * reaches zero. With no target, Start destroys it at once. After updateAmount seconds it clears
 * the affected character's currDmgNumber link if that link still points here. UpdateAmount adds to
 * the integer shown in the label.
 */
using UnityEngine;

public class UIFloatingNumber : MonoBehaviour {
    public Vector3 offset = Vector3.zero;
    public Transform target;
    public Camera baseCamera;
    public Camera guiCamera;
    public float extraHeightByTime = .5f;
    public float preFadeDuration = 1;
    public float fadeDuration = 1;
    public float updateAmount = 0.5f;
    public bool disableIfInvisible = true;
    public CharacterAttributes affectedChar;
	public bool isCrit = false;
	public float critDown1stDuration = .15f;
	public float critDown2ndDuration = .3f;
	
    Vector3 lastPos = Vector3.zero;
    float startedAt;
    UILabel label;
    Color startColor;
	bool isVisible = false;
	float randomPos;

    void Start() {
        if (target != null) {
            if (baseCamera == null) baseCamera = Camera.main;
            if (guiCamera == null) guiCamera = TextManager.FindTextManager().guiCam;
            if (label == null) label = gameObject.GetComponent<UILabel>();
            startColor = label.color;
            SetVisible(false);
            // Each instance gets its own jitter: up to ±0.3 in rise height and ±50 local units
            // sideways.
            extraHeightByTime += Random.Range(-.3f, .3f);
			randomPos = Random.Range(-50f, 50f);
            startedAt = Time.time;
        } else {
            Destroy(gameObject);
        }
    }

    void SetVisible(bool newState) {
        if (newState != isVisible) {
            isVisible = newState;
            for (int i = 0; i < transform.childCount; i++) {
                NGUITools.SetActive(transform.GetChild(i).gameObject, newState);
            }
        }
    }


    void Update() {
        // A zero lastPos counts as unset. The target position is stored once, so the number stays
        // where the hit happened.
        if (target != null && lastPos == Vector3.zero) lastPos = target.position;
        // The rise grows linearly with time. With defaults of 0.5 over 2 s, at 1 s it is 0.25
        // units up.
        Vector3 targetPos = baseCamera.WorldToViewportPoint(lastPos + offset + new Vector3(0, extraHeightByTime * (Time.time - startedAt) / (preFadeDuration + fadeDuration), 0));
        // Visible when in front of a perspective camera, or for any orthographic camera. When
        // disableIfInvisible is set, it must also be strictly inside the 0–1 viewport.
        SetVisible((baseCamera.orthographic || targetPos.z > 0) && (!disableIfInvisible || (targetPos.x > 0 && targetPos.x < 1 && targetPos.y > 0 && targetPos.y < 1)));
        if (isVisible) {
            transform.position = guiCamera.ViewportToWorldPoint(targetPos);
            Vector3 localPos = transform.localPosition;
			// The position is floored to whole units before the random sideways offset is added.
			localPos.x = Mathf.FloorToInt(localPos.x) + randomPos;
			localPos.y = Mathf.FloorToInt(localPos.y);
            localPos.z = 0;
            transform.localPosition = localPos;
        }
        if (Time.time > startedAt + updateAmount && affectedChar != null && affectedChar.currDmgNumber == this) {
            affectedChar.currDmgNumber = null;
            affectedChar = null;
        }
		float criticalPercent = 0.0f;
		// With defaults .15 and .3: the value falls from 1 to 0 up to 0.15 s, jumps back near 1,
		// reaches 0.5 at 0.3 s, then stays 0.
		if (isCrit && Time.time > startedAt) {
			if (Time.time <= startedAt + critDown1stDuration)
				criticalPercent = 1.0f - ((Time.time - startedAt)/critDown1stDuration);
			else if (Time.time <= startedAt + critDown1stDuration*2)
				criticalPercent = 1.0f - ((Time.time - (startedAt + critDown1stDuration))/critDown2ndDuration);
		}
		
		Color targetColor = Color.Lerp(startColor, Color.white, criticalPercent);
		// Mathf.Lerp clamps its factor, so alpha stays 1 until preFadeDuration and reaches 0 at 2
		// s with the defaults.
		float targetAlfa = Mathf.Lerp(1, 0, (Time.time - (startedAt + preFadeDuration)) / fadeDuration);
		targetColor.a = isVisible ? targetAlfa : 0;
        if (targetAlfa <= 0) Destroy(gameObject);
		label.color = targetColor;
    }
	
	public void UpdateAmount(int newValue) {
		// The label text must parse as an int, or int.Parse throws.
		label.text = string.Empty+(int.Parse(label.text)+newValue);
	}
}
