/*
 * Drives persistent switch values from a table of slots. Index i across switchNames, stateNeeded,
 * neededReq, stateTriggered, triggeredAction and triggerMode describes one rule. Each event runs
 * only the slots whose triggerMode matches: Start, OnEnable, a hit through ApplyDamage, the player
 * entering the trigger, or an ActivateTriggers call. A slot whose requirement holds writes its
 * switch, sends every configured message and may destroy the object. AllActive and AllReqsMet let
 * other code ask whether the whole table is satisfied.
 */
using UnityEngine;

public class SwitchState : SwitchTrigger {
    /// <summary>
    /// When true, the object is destroyed once every slot's switch already holds its triggered
    /// result and extraConds is not triggered. This is checked at Start and after each slot that
    /// fires.
    /// </summary>
    public bool destroyIfAllActive = true;
    public E_PSwitchs[] switchNames;
    public int[] stateNeeded;
    public SwitchValue[] neededReq;
    public int[] stateTriggered;
    public SwitchTriggerType[] triggeredAction;
    public TriggerMode[] triggerMode;
    public DestroyMultiOption extraConds;
    public string[] onTriggerMsg;
    public GameObject[] msgTarget;

    protected void Start() {
        base.Start();
        // Checked before any slot is tried, so an object whose results are already in place is
        // scheduled for removal at once.
        DestroyWhenActive();
        CheckSwitchsWithTrigger(TriggerMode.Start);
    }
	
    void CheckSwitchsWithTrigger(TriggerMode modeTriggered) {
        for (int i = 0; i < triggerMode.Length; i++) {
            if (triggerMode[i] == modeTriggered) {
                TryToTrigger(i);
            }
        }
    }
    public void ActivateTriggers() {
        CheckSwitchsWithTrigger(TriggerMode.Message);
    }
    public void ForceTriggers() {
        // Tries every slot regardless of its mode; each slot still needs its requirement to hold.
        for (int i = 0; i < triggerMode.Length; i++) {
            TryToTrigger(i);
        }
    }
    void ApplyDamage(DamageInfo dmInfo) {
        CheckSwitchsWithTrigger(TriggerMode.Hit);
    }

    void OnTriggerEnter(Collider other) {
        // PlayerTag walks up the parent chain, so a collider on any child of a Player-tagged
        // object counts.
        if (PlayerTag(other.gameObject)) {
            CheckSwitchsWithTrigger(TriggerMode.TriggerEnter);
        }
    }
	
    void TryToTrigger(int switchIndex) {
        if (ReqMet(switchNames[switchIndex], stateNeeded[switchIndex], neededReq[switchIndex])) {
            TriggerSwitch(switchNames[switchIndex], stateTriggered[switchIndex], triggeredAction[switchIndex]);

            // Messages go out for every slot that fires, so two slots firing in one event send the
            // whole list twice.
            SendTriggerMessages();
			
	        // Unity defers Destroy to the end of the frame, so the remaining slots of the current
	        // loop are still tried.
	        DestroyWhenActive();
        }
    }
	
    /// <summary>
    /// On first activation Unity calls OnEnable before Start, so Switchs can still be null here;
    /// ReqMet covers that by calling Start itself.
    /// </summary>
    void OnEnable() {
        CheckSwitchsWithTrigger(TriggerMode.Enable);
    }
	
    void TriggerSwitch(E_PSwitchs checkSwitch, int state, SwitchTriggerType triggerAction) {
        switch(triggerAction) {
            case SwitchTriggerType.DecreaseUpTo:
                Switchs.DecreaseUpTo(checkSwitch, state);
            break;
            case SwitchTriggerType.ForceValue:
                Switchs.SetValue(checkSwitch, state);
            break;
            case SwitchTriggerType.IncreaseUpTo:
                Switchs.IncreaseUpTo(checkSwitch, state);
            break;
        }
    }
	
    /// <summary>
    /// Tests the requirement side of the slots (stateNeeded with neededReq) over triggerMode.Length
    /// slots, while AllActive tests the result side. A triggered extraConds makes the answer false.
    /// </summary>
    public bool AllReqsMet() {
        if (Switchs == null)
            Start();
        for (int i = 0; i < triggerMode.Length; i++) {
            if (!ReqMet(switchNames[i], stateNeeded[i], neededReq[i])) {
                return false;
            }
        }
        if (extraConds != null && extraConds.ValueTriggered()) {
            return false;
        }
        return true;
    }
	
   /// <summary>
   /// Maps each SwitchValue to one query on the persistent store, and any other value returns
   /// false. Calling Start here runs all of Start, including the destroy check and the Start-mode
   /// slots, not just the store lookup.
   /// </summary>
   bool ReqMet(E_PSwitchs checkSwitch, int state, SwitchValue reqNeeded) {
        if (Switchs == null) {
            Start();
		}
        switch (reqNeeded) {
            case SwitchValue.Equal:
                return Switchs.EqualValue(checkSwitch, state);
            case SwitchValue.GreaterOrEqual:
                return Switchs.GreaterThan(checkSwitch, state);
            case SwitchValue.LesserOrEqual:
                return Switchs.LesserThan(checkSwitch, state);
            case SwitchValue.Different:
                return !Switchs.EqualValue(checkSwitch, state);
        }
        return false;
    }
	
    /// <summary>
    /// Recursive: true if this object or any ancestor is tagged Player, false once the root has
    /// been passed.
    /// </summary>
    bool PlayerTag(GameObject son) {
        if (son.tag == "Player") {
            return true;
        }
        if (son.transform.parent != null) {
            return PlayerTag(son.transform.parent.gameObject);
        }
        return false;
    }
	
    /// <summary>
    /// Checks whether a slot's switch already holds what its action would produce, using the same
    /// store query per action that ReqMet uses per requirement. Any other action counts as not
    /// active.
    /// </summary>
    bool IsActive(int index) {
        switch (triggeredAction[index]) {
            case SwitchTriggerType.ForceValue:
                return Switchs.EqualValue(switchNames[index], stateTriggered[index]);
            case SwitchTriggerType.IncreaseUpTo: 
                return Switchs.GreaterThan(switchNames[index], stateTriggered[index]);
            case SwitchTriggerType.DecreaseUpTo:
                return Switchs.LesserThan(switchNames[index], stateTriggered[index]);
        }
        return false;
    }
	
    void DestroyWhenActive() {
        if (destroyIfAllActive) {
            if (AllActive()) {
                Destroy(gameObject);
            }
        }
    }

    public bool AllActive() {
        if (Switchs == null)
            Start();
        // Loops over switchNames.Length slots, so the other parallel arrays must be at least that
        // long.
        for (int i = 0; i < switchNames.Length; i++) {
            if (!IsActive(i)) {
                return false;
            }
        }
        if (extraConds != null && extraConds.ValueTriggered()) {
            return false;
        }
        return true;
    }
    void SendTriggerMessages() {
        // Pairs onTriggerMsg[m] with msgTarget[m], so msgTarget needs at least as many entries as
        // onTriggerMsg.
        for (int m = 0; m < onTriggerMsg.Length; m++) {
            msgTarget[m].SendMessage(onTriggerMsg[m]);
        }
    }
}
