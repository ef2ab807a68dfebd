/*
 * Shows a one-off tutorial text at Start or when the player enters the trigger. It records the
 * showing in a persistent switch so that later loads remove the component in Awake. The text code
 * may get a console suffix, and the text lasts duration seconds or indefinitely.
 */
using UnityEngine;

public class TutorialText : MonoBehaviour {
    TextManager txtMgr;
    PersistentData pData;
    PersistentSwitchs switchs;

    public TriggerMode triggerMode = TriggerMode.TriggerEnter;
    public float duration = 6f;
    public bool isCanceledByTime = true;
    public bool destroyAfterTrigger;
    public string textCode = string.Empty;
    public E_PSwitchs switchText = E_PSwitchs.PS_NULL;
    public bool changeCodeInConsole = true;
    public bool alsoInGamePlus = true;

    void Awake() {
        txtMgr = TextManager.FindTextManager();
        pData = PersistentData.FindPersistenData();
        switchs = pData.Switchs;
        // && binds tighter than ||, so the component is removed when the switch is already set, or
        // in New Game Plus when alsoInGamePlus is false. Destroy(this) removes only this
        // component.
        if (switchs.IsActive(switchText) || !alsoInGamePlus && pData.IsNewGamePlus) {
            Destroy(this);
        }
    }

    void Start () {
        if (triggerMode == TriggerMode.Start) {
            ForceEnter();
        }
	}

    public void ForceEnter() {
        // When isCanceledByTime is false, Mathf.Infinity is passed as the duration.
        txtMgr.ShowTutorialText(textCode + ConsoleCode(), isCanceledByTime ? duration : Mathf.Infinity);
        if (switchText != E_PSwitchs.PS_NULL) {
            switchs.Active(switchText);
        }
		if (destroyAfterTrigger)
			Destroy (this);
    }

    void OnTriggerEnter(Collider other) {
        if (other.tag == "Player" && triggerMode == TriggerMode.TriggerEnter) {
            ForceEnter();
        }
    }

    /// <summary>
    /// Adds a fixed suffix when console is above zero, unless changeCodeInConsole is off.
    /// </summary>
    string ConsoleCode() {
        if (!changeCodeInConsole)
            return string.Empty;
        return PersistentData.FindPersistenData().console > 0 ? "xbone" : string.Empty;
    }
    
	public void HideTutorialText() {
        txtMgr.HideTutorialText();
    }
}
